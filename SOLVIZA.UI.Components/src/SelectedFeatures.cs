using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Components
{
    /// <summary>The lists of this part put each item in a row of one column.</summary>
    internal static class SelectedFeatures
    {
        public static void SetSelectedFeatures(this ucBaseControl control, int row)
        {
            control.SetSelectedFeatures(row, 0);
        }
    }
}
