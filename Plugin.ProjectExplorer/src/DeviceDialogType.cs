namespace Plugin.ProjectExplorer
{
    /// <summary>
    /// Whether DeviceDialog adds a new device or edits one of the project's devices.
    /// </summary>
    public enum DeviceDialogType
    {
        Add,
        Edit
    }
}
