/*
 * Declares the callback signature used to report loading progress as a single float value.
 */
using System.Windows.Forms;
using SOLVIZA.Core;

namespace App.Updater
{
    public delegate void OnPMLoadingProgressChangedEventHandler(float percent);
}
