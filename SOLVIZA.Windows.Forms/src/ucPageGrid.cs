namespace SOLVIZA.Windows.Forms
{
    /// <summary>Page grid whose checked values are the items themselves.</summary>
    public class ucPageGrid<T> : ucGenericPageGrid<T, T>
    {
    }
}
