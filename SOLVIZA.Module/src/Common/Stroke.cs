namespace SOLVIZA.Module.Common
{
    /// <summary>
    /// The strokes of an auto test: up only, down only, or up and then down.
    /// </summary>
    public enum Stroke
    {
        NUp,
        Dn,
        NUpNDown
    }
}
