using System;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>A control that the cursor keys can select, at a row and column of its form.</summary>
    public interface ISelectable
    {
        IntPtr ControlHandle { get; }
        bool SelectEnable { get; }
        bool SelectVisible { get; }
        bool Selected { get; set; }
        int SelectRow { get; }
        int SelectColumn { get; }
        ISelectableContainer SelectionContainer { get; set; }
        void SetSelectedFeatures(int row, int column, bool selectEnable);
        bool ProcessKeyDown(XKeyEventArgs e);
        bool ProcessKeyUp(XKeyEventArgs e);
    }
}
