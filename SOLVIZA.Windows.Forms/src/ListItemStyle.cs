namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// The kind of a list item or page item: the mark drawn at its end (Next, Radio, Check) and
    /// how a tap acts on it. The callers name the same kind in several ways; those names are
    /// aliases of one value.
    /// </summary>
    public enum ListItemStyle
    {
        None,
        none = None, NoneStyle = None, OnlyInfo = None, Plain = None,
        Next,
        NormalWithArrowItem = Next, Click = Next, DetailArrow = Next, ArrowDetails = Next,
        Radio,
        Single = Radio, Selected = Radio,
        Check,
        CheckBox = Check, MultiSelectClick = Check, ImageAndButton = Check,
        Custom,
        Default, Normal, Text, Item, Edit, List, Bar, Huge, Middle, FLAT, GAP_FLAT, SolidLine,
        ListItem3, ListItem3_Disable, ListItem_Grid_2, OneSubTitle, DiagnosticClass,
        NormalWithViewItem, FullOfItemStyle, SDCStandardWithToggleRadio, tdesc, tlabel,
    }
}
