namespace SDCModule
{
    /// <summary>
    /// Error code of the engine's variable calls (uint in the callers).
    /// </summary>
    public enum ERROR_CODE : uint
    {
        SDC_ERR_NONE = 0,
        SDC_ERR_FAILURE = 1,
        SDC_ERR_INVALID_ITEM = 2,
        SDC_ERR_INVALID_VALUE = 3,
    }

    /// <summary>
    /// Return code of the engine's device calls.
    /// </summary>
    public enum RETURNCODE
    {
        SUCCESS = 0,
        RETURN_OK = SUCCESS,
        FAILURE = 1,
    }

    /// <summary>
    /// State of a variable's value in the engine.
    /// </summary>
    public enum instanceDataState
    {
        IDS_INITIAL = 0,
        InitialState = IDS_INITIAL,
        NotLoaded = IDS_INITIAL,
        IDS_VALID = 1,
        GOOD = IDS_VALID,
        Clean = IDS_VALID,
        IDS_STALE = 2,
        StaleState = IDS_STALE,
        STALE = IDS_STALE,
        IDS_INVALID = 3,
        INVALID = IDS_INVALID,
        FAILED = IDS_INVALID,
        EDITED = 4,
    }

    /// <summary>
    /// Data type of a variable; the engine's as_* names and the screens' names are one value each.
    /// </summary>
    public enum variableType
    {
        Unknown = 0,
        Integer = 1,
        Signed_Integer = Integer,
        as_Int = Integer,
        Unsigned = 2,
        Unsigned_Integer = Unsigned,
        as_Unsigned = Unsigned,
        Float = 3,
        SingleFloat = Float,
        as_Float = Float,
        Double = 4,
        DoubleFloat = Double,
        as_Double = Double,
        Enumerated = 5,
        BitEnumerated = 6,
        ASCII = 7,
        Ascii = ASCII,
        as_Ascii = ASCII,
        STRING = ASCII,
        PackedASCII = 8,
        Packed_Ascii = PackedASCII,
        Password = 9,
        as_Password = Password,
        EUC = 10,
        as_EUC = EUC,
        VisibleString = 11,
        as_VisibleString = VisibleString,
        ISO_Latin_1 = VisibleString,
        OctetString = 12,
        as_OctetString = OctetString,
        Index = 13,
        Date = 14,
    }

    /// <summary>
    /// One entry of an enumeration or bit enumeration.
    /// </summary>
    public class EnumData
    {
        public uint EnumValue { get; set; }

        public string DescriptionString { get; set; }

        public string HelpString { get; set; }
    }
}
