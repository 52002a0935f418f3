/*
 * Four index button styles: none, check, index or selections.
 */
namespace SOLVIZA.Windows.Forms
{
    public enum IndexButtonStyle
    {
        None,
        Check,
        Index,
        Selections,
    }
}
