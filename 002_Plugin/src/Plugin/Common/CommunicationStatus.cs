namespace Plugin.Common
{
    public enum CommunicationStatus
    {
        Ok,
        NoOPCLicense,
        OldDevice,
        Error,
        NotAvailable,
        InvalidTableHandle,
        CRCError,
        EORError,
        SORError,
        DbLocked,
        UnknownCondition,
        TableNotFound,
        FieldNotFound,
        DbError,
        FormatError,
        NoDataReceived,
        CmdReplyError,
        TelegramError
    }
}
