/*
 * Declares a delegate that takes a value text string and returns a bool.
 */
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;

using SDCModule;

namespace SOLVIZA.SDCControls.BaseComponent
{
    public delegate bool OnCopyValueTextEventHandler(string valueText);
}
