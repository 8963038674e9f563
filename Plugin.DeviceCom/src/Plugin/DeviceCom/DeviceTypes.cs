/*
 * Bit-flag values for table attributes and numeric codes for telegram types.
 */
namespace Plugin.DeviceCom
{
    public enum TableAttribute
    {
        CaseSensitiveRecordMember = 0x0000004,
        Hidden = 0x0000080,
        ReadOnly = 0x0020000,
        System = 0x0040000
    }

    public enum TelegramType
    {
        TT_DATA = 0,
        TT_ALIVE = 1,
        TT_CLOSE = 2,
    }
}
