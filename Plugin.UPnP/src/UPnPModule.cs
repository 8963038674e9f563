/*
 * Exposes the UPnP search as a named module whose commands are string keys bound to the static
 * facade methods. The handler the composition container passes to the constructor is stored on the
 * facade, and the constructor then registers every command. Other modules reach the search only by
 * executing these command names through the dispatcher.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Plugin.Common;
using Plugin.Common.Interfaces;

namespace Plugin.UPnP
{
    /// <summary>
    /// Marks the class as the module named "UPnP" for discovery.
    /// </summary>
    [ModuleAttibute("UPnP")]
    public class UPnPModule : IModule
    {
        public string Name
        {
            get { return "UPnP"; }
        }

        public ICommandDispatcher Commands
        {
            get { return _commands; }
        }

        public IModuleHandler ModuleHandler
        {
            // Reads the facade's static handler, so every instance sees whichever handler was
            // stored last.
            get { return UPnPCommandFacade.ModuleHandler; }
        }

        private ICommandDispatcher _commands = new ModuleCommandDispatcher();

        [ImportingConstructor]
        public UPnPModule([Import(typeof(IModuleHandler))] IModuleHandler moduleHandler)
        {
            UPnPCommandFacade.ModuleHandler = moduleHandler;
            RegisterCommands();
        }

        /// <summary>
        /// ModuleCommand type arguments give the parameter and result types;
        /// ModuleCommand&lt;List&lt;string&gt;, bool&gt; takes the model-name list and returns
        /// bool, while a single type argument means no parameter.
        /// </summary>
        public void RegisterCommands()
        {
            _commands.Register("UPnP.GetPluginName", new ModuleCommand<string>(UPnPCommandFacade.GetPluginName));
            _commands.Register("UPnP.StartSearch", new ModuleCommand<List<string>, bool>(UPnPCommandFacade.StartSearch));
            _commands.Register("UPnP.StopSearch", new ModuleCommand<bool>(UPnPCommandFacade.StopSearch));
            _commands.Register("UPnP.GetUPnPDevices", new ModuleCommand<List<Device>>(UPnPCommandFacade.GetUPnPDevices));
            _commands.Register("UPnP.GetUPnPDeviceByIpAddressOrUniqueId", new ModuleCommand<Device, Device>(UPnPCommandFacade.GetUPnPDeviceByIpAddressOrUniqueId));

            // The subscription commands take the delegate itself as their argument and add or
            // remove it from the facade's multicast delegates.
            _commands.Register("UPnP.AddSubscriptionRemoved", new ModuleCommand<UPnPDeviceRemovedEventHandler, bool>(UPnPCommandFacade.AddSubscriptionRemoved));
            _commands.Register("UPnP.AddSubscriptionAdded", new ModuleCommand<UPnPDeviceAddedEventHandler, bool>(UPnPCommandFacade.AddSubscriptionAdded));
            _commands.Register("UPnP.RemoveSubscriptionRemoved", new ModuleCommand<UPnPDeviceRemovedEventHandler, bool>(UPnPCommandFacade.RemoveSubscriptionRemoved));
            _commands.Register("UPnP.RemoveSubscriptionAdded", new ModuleCommand<UPnPDeviceAddedEventHandler, bool>(UPnPCommandFacade.RemoveSubscriptionAdded));

            _commands.Register("UPnP.Open", new ModuleCommand<WeifenLuo.WinFormsUI.Docking.IDockContent>(UPnPCommandFacade.Open));
            _commands.Register("UPnP.Close", new ModuleCommand<bool>(UPnPCommandFacade.Close));
        }

    }
}
