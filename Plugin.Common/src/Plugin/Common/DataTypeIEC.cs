namespace Plugin.Common
{
    public enum DataTypeIEC
    {
        VOID = 0, // no value: the field takes no bytes in a record
        BOOL = 1,
        BYTE,
        WORD,
        DWORD,
        LWORD,
        USINT,
        UINT,
        UDINT,
        ULINT,
        SINT,
        INT,
        DINT,
        LINT,
        REAL,
        LREAL,
        TIME,
        DATE,
        TOD, //= TIME OF DAY
        DT, //= DATE AND TIME
        STRING,
        WEIGHT, // 32 Bit format for all weight
        USTRING, // Unicode string
        WSTRING, // Valid Unicode string (convertable to ASCII)

        WEIGHT_UNIT = 100, // Unit as string ("KG", "LB", ...)
        WEIGHT_RAW, // Raw weight as INT
        WEIGHT_KG, // Weight in KG
        IGNORE,

        // Types of this program only: the device sends a type as a 16-bit number, so these lie above it.
        LULINT = 0x10000,
        LTIME,
        NULL,
        Error,
        INT_BCD_UNSIGNED,
        LINT_TORQUE,
        INT_TORQUE,
        DINT_TORQUE,
        SINT_TORQUE,
        UINT_HOURS,
        TIME_LONG
    }
}
