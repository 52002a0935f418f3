/*
 * Which way a flip goes; None means no flip.
 */
namespace SOLVIZA.Windows.Forms
{
    public enum FlipDirection
    {
        None,
        Left,
        Right,
    }
}
