namespace ZALNOMEX.ClipMon.Win32
{
    /// <summary>
    /// The window messages of the clipboard viewer chain.
    /// </summary>
    public enum Msgs
    {
        WM_DRAWCLIPBOARD = 0x0308,
        WM_CHANGECBCHAIN = 0x030D
    }
}
