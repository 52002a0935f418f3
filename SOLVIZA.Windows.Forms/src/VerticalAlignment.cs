/*
 * Three vertical alignments; Near and Center are aliases of Top and Middle.
 */
namespace SOLVIZA.Windows.Forms
{
    public enum VerticalAlignment
    {
        Top,
        Middle,
        Bottom,
        Near = Top,
        Center = Middle,
    }
}
