/*
 * Gives a module the host, the lazily created modules with their metadata, the shared menu items,
 * and lookup of a module by name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Plugin.Common.Interfaces
{
    public interface IModuleHandler
    {
        IHost Host { get; }

        List<Lazy<IModule, IModuleAttribute>> ModuleList { get; }

        List<ToolStripMenuItem> ToolStripMenuItems { get; set; }

        IModule GetModuleInstance(string moduleName);

        bool ContainsModule(string moduleName);
    }
}
