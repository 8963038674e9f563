/*
 * Finds modules through MEF composition and looks them up by the name in their metadata.
 * InitializeModules must run first. It builds a catalog from this assembly, the entry assembly and
 * every DLL in the Plugins folder under the application base directory, then composes this object,
 * which fills ModuleList and Host. Modules are held as Lazy entries, so a module is created only
 * when GetModuleInstance reads its Value.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using Plugin.Common.Interfaces;
using System.Reflection;


namespace Plugin.Common
{
    [Export(typeof(Interfaces.IModuleHandler))]
    public class ModuleHandler : IDisposable, IModuleHandler

    {
        /// <summary>
        /// AllowRecomposition lets MEF replace this list if the exports in the catalogs change
        /// after composition.
        /// </summary>
        [ImportMany(typeof(IModule), AllowRecomposition = true)]
        public List<Lazy<IModule, IModuleAttribute>> ModuleList { get; set; }

        [Import(typeof(Interfaces.IHost))]
        public IHost Host { get; set; }


        public void InitializeModules()
        {
            ModuleList = new List<Lazy<IModule, IModuleAttribute>>();


            var catalogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins");

            // A missing folder is created and FullControl is requested for it through
            // PermissionController; an existing folder is used with its rights unchanged.
            if (!Directory.Exists(catalogPath))
            {
                Directory.CreateDirectory(catalogPath);
                var permissionController = new PermissionController(catalogPath);
                permissionController.Allow(FileSystemRights.FullControl);
            }

            // The entry assembly is loaded again by its full name; because the identity matches,
            // the loader returns the assembly already in the domain.
            var appName = Assembly.GetEntryAssembly().FullName;
            var directoryCatalog = new DirectoryCatalog(catalogPath, "*.dll");
            catalog = new AggregateCatalog(new AssemblyCatalog(Assembly.GetExecutingAssembly().Location),
                                           new AssemblyCatalog(Assembly.Load(appName)),
                                           directoryCatalog);
            container = new CompositionContainer(catalog);
            // ComposeParts fills the imports on this instance and throws a CompositionException
            // when no export, or more than one, matches IHost.
            container.ComposeParts(this);

        }


        /// <summary>
        /// Reads only the metadata, so no module is created; names compare exactly and
        /// case-sensitively.
        /// </summary>
        public bool ContainsModule(string moduleName)
        {
            bool bFound = false;

            if (ModuleList == null)
            {
                return bFound;
            }

            foreach (var module in ModuleList)
            {
                if (module.Metadata.ModuleName == moduleName)
                {
                    bFound = true;
                    break;
                }
            }
            return bFound;
        }

        /// <summary>
        /// Returns the first module whose metadata name matches and creates it on first access. It
        /// returns null when no name matches, or when ModuleList is null because InitializeModules
        /// has not run or Dispose has cleared it.
        /// </summary>
        public IModule GetModuleInstance(string moduleName)
        {
            IModule module = null;

            if (ModuleList == null)
            {
                return null;
            }

            foreach (var mod in ModuleList)
            {
                if (mod.Metadata.ModuleName == moduleName)
                {
                    module = mod.Value;
                    break;
                }
            }
            return module;
        }


        public void Dispose()
        {
            container?.Dispose();
            container = null;
            catalog?.Dispose();
            catalog = null;
            ModuleList?.Clear();
            ModuleList = null;
        }

        AggregateCatalog catalog = new AggregateCatalog();
        CompositionContainer container;

        public List<ToolStripMenuItem> ToolStripMenuItems { get; set; }
    }
}
