using XmasCE.IO.Log;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Base;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.HART;
using SOLVIZA.UI.HART.HartCommunicatorPreConnection;
using SOLVIZA.UI.Components;
using SOLVIZA.Resources;
using SOLVIZA.App.Base;
using SOLVIZA.Core;
using SOLVIZA.Fieldbus.HART;
using SOLVIZA.UI.Calibrator;
using System.Windows.Forms;

namespace SOLVIZA.App.HARTCommunicator
{
    /// <summary>
    /// Declares no members. The flow shown starts in HARTCommunicatorApp.Open, which
    /// HARTCommunicatorLauncherForm calls once the HART channel has loaded.
    /// </summary>
    internal class Program
    {

    }
}
