/*
 * Exports a class as an IModule part for MEF and publishes the given module name as its
 * IModuleAttribute metadata, one such attribute per class.
 */
using System;
using System.ComponentModel.Composition;
using Plugin.Common.Interfaces;

namespace Plugin.Common
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class ModuleAttibute : ExportAttribute, IModuleAttribute
    {
        public string ModuleName { get; private set; }
        /// <summary>
        ///  IModule任务模块 Attribute
        /// </summary>
        /// <param name="moduleName">模块名</param>
        public ModuleAttibute(string moduleName)
            : base(typeof(IModule))
        {
            this.ModuleName = moduleName;           
        }
    }
}
