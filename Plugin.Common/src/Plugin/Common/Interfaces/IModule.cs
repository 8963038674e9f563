/*
 * A module exposes its command dispatcher and its module handler.
 */
namespace Plugin.Common.Interfaces
{
    public interface IModule
    {
        ICommandDispatcher Commands { get; }

        IModuleHandler ModuleHandler { get; }
    }
}
