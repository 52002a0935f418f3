using System;

namespace SOLVIZA.Windows.Forms
{
    public delegate void OnOptionsSelectedChangedHandler(object sender, EventArgs e);
    public delegate void OnCandidateClickEventHandler(string candidate);
    public delegate void ProgressRoundValueChangedHandler(int value);
    public delegate void OnValueChangedHandle(object sender, double value);
    /// <summary>Asked before a dialog opens; false keeps it closed.</summary>
    public delegate bool PermitShowDialogEventHandler();
}
