namespace Plugin.Common.Interfaces
{
    /// <summary>
    /// Marks a command that a ModuleCommandDispatcher stores under a key; the dispatcher casts it
    /// back to the ModuleCommand type it was registered as.
    /// </summary>
    public interface ICommand
    {
    }
}
