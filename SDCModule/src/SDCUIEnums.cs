namespace SDCModule
{
    /// <summary>
    /// Message IDs of the engine's UI notifications (NotifyUIUpdateAsync).
    /// </summary>
    public enum MessageList : uint
    {
        DDInsert = 1,
        DDUpdate = 2,
        DDDelete = 3,
        MenuHotKeyUpdate = 4,
    }

    /// <summary>
    /// What a drawn item refreshes: its label and structure, its value, or both. The screens'
    /// names for the same refresh are one value each.
    /// </summary>
    [System.Flags]
    public enum UpdateType : uint
    {
        None = 0,
        DDD_SDC_DATA_LABEL = 0x01,
        STRUCTURE_UPDATE = DDD_SDC_DATA_LABEL,
        VIEW = DDD_SDC_DATA_LABEL,
        UpdateView = DDD_SDC_DATA_LABEL,
        UpdateLabel = DDD_SDC_DATA_LABEL,
        ValueChanged = DDD_SDC_DATA_LABEL,
        DDD_SDC_DATA_RESPONSE_CODES = 0x02,
        VARIABLE_UPDATE = DDD_SDC_DATA_RESPONSE_CODES,
        VALUE = DDD_SDC_DATA_RESPONSE_CODES,
        RealTimeValue = DDD_SDC_DATA_RESPONSE_CODES,
        UpdateDisplayValue = DDD_SDC_DATA_RESPONSE_CODES,
        Refresh = DDD_SDC_DATA_RESPONSE_CODES,
        All = DDD_SDC_DATA_LABEL | DDD_SDC_DATA_RESPONSE_CODES,
        DRAWDATA_UPDATE = All,
        STRUCTURE = All,
        Initial = All,
        UpdateItem = All,
        Display_Block_Data_Changed = All,
        java_all = All,
        UpdateHighlight = 0x04,
        Bitmask = 0x08,
        java_question = 0x10,
    }

    /// <summary>
    /// What a method dialog's step asks for. The dialog's types name the step, the list item's
    /// (UIT_*) the input it edits: the three edit steps are the three edit inputs (the dialog
    /// builds each as ACK_TYPE_OR_DISMISS_TYPE, the list item edits it as UIT_EDIT), a choice is a
    /// combo box, and YES_NO_TYPE shows the message alone.
    /// </summary>
    public enum UI_DATA_TYPE
    {
        UIT_NONE = 0,
        BLANK_TYPE = UIT_NONE,
        UIT_EDIT,
        ACK_TYPE_OR_DISMISS_TYPE = UIT_EDIT,
        UIT_ASCII,
        YES_NO_OR_DISMISS_TYPE = UIT_ASCII,
        UIT_COMBOBOX,
        OPERATE_TYPE = UIT_COMBOBOX,
        UIT_ARRAY_TEXT,
        ACK_TYPE_OR_REJECT_TYPE = UIT_ARRAY_TEXT,
        UIT_WAVEFORM,
        YES_NO_TYPE,
    }

    public enum COMBO_BOX_TYPE
    {
        CBT_NOT_USED = 0,
        CBT_ENUMERATED,
        CBT_INDEXED,
    }

    /// <summary>
    /// What a method's edit box takes: decimal and hexadecimal numbers get the numeric pad.
    /// </summary>
    public enum EDIT_BOX_TYPE
    {
        EBT_NOT_USED = 0,
        EBT_DEC_IND,
        EBT_HEX_IND,
        EBT_ASCII,
    }

    /// <summary>
    /// Input style of an edit box.
    /// </summary>
    public enum SDCTextType
    {
        INVALID = 0,
        ASC_II,
        Integer,
        FLOATING,
        DATE_DDMMMYYYY,
    }
}
