/*
 * Defines constant resource keys for the SDC controls.
 */
namespace SOLVIZA.SDCControls.Resources
{
    /// <summary>Keys of SDCControlResourceManager.GetString.</summary>
    public static class SDCControlResourceKeys
    {
        /// <summary>
        /// The key string is spelled the same as the constant's name.
        /// </summary>
        public const string SDC_Title_Warn = "SDC_Title_Warn";
    }
}
