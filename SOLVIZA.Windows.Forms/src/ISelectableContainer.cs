namespace SOLVIZA.Windows.Forms
{
    /// <summary>What holds the selectable controls of a form and the one selected among them.</summary>
    public interface ISelectableContainer
    {
        ISelectable Selection { get; set; }
        void Add(ISelectable selection);
        void Remove(ISelectable selection);
    }
}
