namespace SOLVIZA.Module.Common
{
    /// <summary>
    /// Command codes that the modules use beside the common ones of TelegramCode.
    /// </summary>
    public static class Define
    {
        /// <summary>
        /// The current clamp's own commands. Its live data comes as answers and as auto uploads of
        /// the same code (CClampModuleCommands hands 31 to its dispatcher as the upload code).
        /// </summary>
        public static class CLAMP_CUSTOM_COMMAND_LIST
        {
            public const ushort GetLiveData = 31;
        }
    }
}
