namespace SDCModule.SDCDrawClass
{
    /// <summary>
    /// How a menu item is drawn. The engine's mds_* names, and the names the screens use for
    /// the same styles, are one value each.
    /// </summary>
    public enum menuItemDrawingStyles
    {
        mds_do_not_use = 0,
        Unknown = mds_do_not_use,
        INIT_0 = mds_do_not_use,
        mds_var = 1,
        Variable = mds_var,
        SDC_MENU_ITEM_DRAW_TEXT = mds_var,
        Variable_Drawing = mds_var,
        mds_index = 2,
        IndexItemArrayElement = mds_index,
        mds_enum = 3,
        Enumeration = mds_enum,
        SDC_MENU_ITEM_DRAW_LIST = mds_enum,
        mds_bitenum = 4,
        BitEnumeration = mds_bitenum,
        mds_bit = 5,
        Bit = mds_bit,
        mds_constString = 6,
        mds_method = 7,
        MethodInvoke = mds_method,
        STYLE_BUILT_METHOD = mds_method,
        mds_image = 8,
        Image = mds_image,
        STYLE_IMAGE = mds_image,
        mds_grid = 9,
        Grid = mds_grid,
        mds_scope = 10,
        mds_edDisp = 11,
        EditDisplay = mds_edDisp,
        STYLE_EDIT = mds_edDisp,
        mds_separator = 12,
        mds_newline = 13,
        mds_template = 14,
        mds_window = 15,
        mds_dialog = 16,
        mds_page = 17,
        Page = mds_page,
        mds_group = 18,
        Group = mds_group,
        mds_menu = 19,
        SDC_MENU_ITEM_DRAW_MENU = mds_menu,
        STYLE_MAIN = mds_menu,
        mds_table = 20,
        Table = mds_table,
        STYLE_LIST = mds_table,
        mds_tab = 21,
        SDC_MENU_ITEM_DRAW_TABBEDMENU = mds_tab,
        mds_parent = 22,
        mds_methDialog = 23,
        Method = mds_methDialog,
        // Styles of the screens that this engine does not draw.
        Home = 24,
        OpenPage = 25,
        Closepage = 26,
        Refresh = 27,
        IndexItemArray = 28,
        QUEUE = 29,
        Type2 = 30,
        UpLoadVar = 31,
        Enterable_Pulldown = 32,
        Misc_Enterable_Pulldown = 33,
        Current_Report_Pulldown = 34,
        Misc_Enterable_Status_Pulldown = 35,
        Code_Entry = 36,
        SDC_MENU_ITEM_DRAW_SLIDINGMENU = 37,
        SDC_MENU_ITEM_DRAW_ACTION = 38,
        SDC_MENU_ITEM_DRAW_DYNAMIC_CONTROL = 39,
        SDC_MENU_ITEM_DRAW_STACKED_BAR = 40,
        SDC_MENU_ITEM_DRAW_ATTRPAGELIST = 41,
        SDC_MENU_ITEM_DRAW_COLLECTION = 42,
        SDC_MENU_ITEM_DRAW_TRENDCURVELIVE = 43,
        SDC_MENU_ITEM_DRAW_TRENDHISTOGRAM = 44,
        SDC_MENU_ITEM_DRAW_DIALOG_TIMEPERIOD = 45,
        SDC_MENU_ITEM_DRAW_TRENDHISTORYDATADYNAMIC = 46,
        SDC_MENU_ITEM_DRAW_TRENDCURVEXYLIVEDYNAMIC = 47,
        SDC_MENU_ITEM_DRAW_TRENDCURVEXYHISTORYDYNAMIC = 48,
        SDC_MENU_ITEM_DRAW_RECORDHISTORYLIST = 50,
        SDC_MENU_ITEM_DRAW_EVENTLIST = 51,
    }

    /// <summary>
    /// The editor a variable takes: an edit box (numbers and text), a single choice, a multiple
    /// choice (bit enumerations) or a date.
    /// </summary>
    public enum VariableEditControlType
    {
        None = 0,
        eEditBox = 1,
        EDIT_BOX = eEditBox,
        SimpleEdit = eEditBox,
        EditNumeric = eEditBox,
        VariableEditControl_NumericEdit = eEditBox,
        eComboBox = 2,
        comboBoxType = eComboBox,
        ENUM = eComboBox,
        EditComboBox = eComboBox,
        SingleSelect = eComboBox,
        eCheckBox = 3,
        chkComboType = eCheckBox,
        MultiSelect = eCheckBox,
        EditBitEnumeration = eCheckBox,
        eDateBox = 4,
        DATE_BOX = eDateBox,
        EditDate = eDateBox,
        ConstantAndTimeEdit = 5,
    }

    /// <summary>
    /// Where a table is being filled from: the parent's style and the method dialog flags.
    /// </summary>
    public class menuHist
    {
        public menuItemDrawingStyles parentStyle;
        public bool inMethDlg;
        public bool expTblDlg;
        public bool dlgInPath;
        public bool grpDepthHit;
        public bool inPopMenu;
        public bool inReview;
    }
}
