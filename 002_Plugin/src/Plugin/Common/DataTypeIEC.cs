namespace Plugin.Common
{
    public enum DataTypeIEC
    {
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
        IGNORE
    }
}
