using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Windows.Controls;
using SOLVIZA.Resources.Themes.Default;
using SOLVIZA.Resources.Themes.Default.Common;
using SOLVIZA.Resources.Themes.Default.MainForm;

namespace App.Updater
{
    /// <summary>
    /// Progress is passed as a float percent, so fractional values can be reported.
    /// </summary>
    public delegate void OnPMLoadingProgressChangedEventHandler(float percent);
}
