namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>
    /// The bus that the fieldbus communication module drives. The code names each bus in several
    /// ways; names that mean the same bus are aliases of one value.
    /// </summary>
    public enum FieldbusType
    {
        None = 0,

        /// <summary>FOUNDATION fieldbus H1.</summary>
        FF = 1,
        FFH1 = FF,
        FF_H1 = FF,
        FOUNDATION_H1 = FF,
        FOUNDATIONFIELDBUS_H1 = FF,
        FieldbusType_FF = FF,
        HCFBUSTYPE_FF = FF,
        FFM001 = FF,
        FFModule = FF,

        /// <summary>PROFIBUS PA.</summary>
        PA = 2,
        PROFIBUS = PA,
        PROFIBUS_PA = PA,
        Profibus = PA,
        PWA001 = PA,
        PAModule = PA,
        HCFBUSTYPE_PA = PA,

        /// <summary>HART through the fieldbus module.</summary>
        HART = 3,
        Hart = HART,
        FieldbusType_HART = HART,
    }

    /// <summary>
    /// The fieldbus screen to open. 022 asks with the names on the left of each group, 006's
    /// FieldbusFormManager switches on the first name: they are aliases of one value.
    /// </summary>
    public enum FieldbusFormType
    {
        SEARCHING = 0,
        Polling = SEARCHING,
        SearchForm = SEARCHING,
        SearchDevice = SEARCHING,

        PROCESS_MENU = 1,
        Process = PROCESS_MENU,
        ProcessForm = PROCESS_MENU,

        DEVICE_BASIC_SETUP_MENU = 2,
        Setting = DEVICE_BASIC_SETUP_MENU,
        SettingForm = DEVICE_BASIC_SETUP_MENU,

        SERVICE_MENU = 3,
        Service = SERVICE_MENU,
        ServiceForm = SERVICE_MENU,
    }

    /// <summary>How many devices the service keeps connected at a time.</summary>
    public enum DeviceLinkMode
    {
        Single = 0,
        PointToPoint = Single,
        /// <summary>Several devices on the segment; a search rebuilds the list.</summary>
        FieldbusLinkMode_Master = 1,
    }
}
