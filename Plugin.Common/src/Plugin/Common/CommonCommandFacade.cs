/*
 * Holds the module's name string and a shared module handler, and loads the module's localization
 * resources into the localizer when the class is first used.
 */
using Plugin.Common.Interfaces;
using Plugin.Common.Localization;
using Plugin.Common.Properties;

namespace Plugin.Common
{
    public static class CommonCommandFacade
    {
        public static string Plugin = "CommonCommandFacade";
        private static IModuleHandler _moduleHandler;

        public static IModuleHandler ModuleHandler
        {
          get { return _moduleHandler; }
          set { _moduleHandler = value; }
        }

        /// <summary>
        /// Runs once, before the first access to any member; Plugin is already assigned here
        /// because field initializers run before the static constructor body.
        /// </summary>
        static CommonCommandFacade()
        {
          Localizer.Instance.Initialize(Plugin, Resources.Localization);
        }

        public static string GetPluginName()
        {
          return Plugin;
        }
        
    }
}
