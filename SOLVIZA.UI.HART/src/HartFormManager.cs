/*
 * Opens the HART dialog named by a string and returns what that dialog produced. Nothing opens
 * unless the ElectricityM entity has a HART channel. The process, service and setup forms open
 * only while HartService reports an online DD device, and each is given the matching child of that
 * device's menu. ProcessForm returns its output string on OK. PollingForm and SupplyConfig return
 * the DialogResult of a HartPreConnectionForm. Every other case, including an unknown name,
 * returns null.
 */
using System;

using SOLVIZA.FieldBus.HARTDD.Parser.Common;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.UI.HART.HartCommunicatorPreConnection;

namespace SOLVIZA.UI.HART
{
    /// <summary>
    /// A method to show different module. 
    /// </summary>
    public class HartFormManager
    {
        /// <summary>
        /// Callers must check the returned object's type, since it may be a string, a DialogResult
        /// or null.
        /// </summary>
        public static Object ShowHartForms(string formName)
        {
            Object result = null;
            EMHartChannel channel = Module.ElectricM.ElectricityM.Entity.HARTChannel;
            if (channel != null)
            {
                switch (formName)
                {
                    case "ProcessForm":
                        string sOutValue = string.Empty;
                        // The device check runs first, so the form is not shown without an online
                        // device. sOutValue is returned only when the dialog ends with OK.
                        if (HartService.Entity.HART.OnlineHartDDDevice != null && ProcessForm.ShowProcessForm(HartMenu.FindChildMenu("ProcessMenu", HartService.Entity.HART.OnlineHartDDDevice.Menu), false, out sOutValue) == System.Windows.Forms.DialogResult.OK)
                        {
                            result = sOutValue;
                        }
                        break;
                    case "ServiceForm":
                        if (HartService.Entity.HART.OnlineHartDDDevice != null)
                            ServiceForm.ShowServiceForm(HartMenu.FindChildMenu("ServiceMenu", HartService.Entity.HART.OnlineHartDDDevice.Menu), channel);
                        break;
                    case "PollingForm":
                        // The using block disposes the dialog as soon as ShowDialog returns, after
                        // its result is saved.
                        using (HartPreConnectionForm dlgExporter = new HartPreConnectionForm())
                        {
                            result = dlgExporter.ShowDialog();
                        }
                        break;
                    case "ItemList":
                        if (HartService.Entity.HART.OnlineHartDDDevice != null)
                            ItemList.ShowSetupForm(HartMenu.FindChildMenu("SetupMenu", HartService.Entity.HART.OnlineHartDDDevice.Menu));
                        break;
                    case "SupplyConfig":
                        using (HartPreConnectionForm dlgExporter = new HartPreConnectionForm(true,true))
                        {
                            result = dlgExporter.ShowDialog();
                            // Runs whatever the dialog returned, including Cancel. It reads
                            // process info when the connection is up and a DD device is online,
                            // and otherwise starts polling for a device.
                            if (HartService.Entity.IsHartConnected && HartService.Entity.HART.OnlineHartDDDevice != null)
                            {
                                HartService.Entity.StartToReadHartProcessInfo();
                            }
                            else
                            {
                                HartService.Entity.StartToPollDevice();
                            }
                        }

                        break;
                    default:
                        break;
                }
            }
            return result;
        }
    }
}
