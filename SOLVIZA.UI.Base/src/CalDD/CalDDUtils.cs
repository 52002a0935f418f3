/*
 * Routes the measurement menu's Search, Service, Process, Setting and Resolution buttons to device
 * forms and to reading services on one shared instance. The forms are shown through two delegates
 * the host assigns, ShowHartForms and ShowFFPAForms. Each handler picks its path from
 * currentFuctionType: HART goes to HartService, and FBPA or FFPA goes to FieldbusService. The HART
 * actions other than Search need a connected device, initialised process info and a device menu.
 * After a form closes, a handler usually restarts reading process info so that live values resume.
 */
using System;
using System.Text;
using System.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Fieldbus;

using XmasCE.IO.Log;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.Resources;

using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.BGM111;
using SOLVIZA.UI.Base.Channels;
using SOLVIZA.Module.ElectricM.Hart;


namespace SOLVIZA.UI.Base.CalDD
{
    public class CalDDUtils
    {
        private CalDDUtils()
        {

        }

        private static object syncObject = new object();

        private static CalDDUtils _entity = null;

        /// <summary>
        /// Lazily creates the single instance with a double check: the outer test skips the lock
        /// once the instance exists, and the inner test stops two threads that both waited on the
        /// lock from each creating one.
        /// </summary>
        public static CalDDUtils Entity
        {
            get
            {
                if (_entity == null)
                {
                    lock (syncObject)
                    {
                        if (_entity == null)
                        {
                            _entity = new CalDDUtils();
                        }
                    }
                }
                return _entity;
            }
        }
        /// <summary>
        /// Set by the host. Each handler tests these for null and silently shows no form while they
        /// are unset.
        /// </summary>
        public ShowHartFormsEventHandler ShowHartForms = null;
        public ShowPAFFFormEventHandler ShowFFPAForms = null;

        /// <summary>
        /// Decides which branch each handler takes. It starts at HART, so the HART paths run unless
        /// the value is changed.
        /// </summary>
        FunctionType currentFuctionType = FunctionType.HART;
        /// <summary>
        /// 响应搜索按钮的单击
        /// </summary>
        public void OnSearchClick()
        {

            if (currentFuctionType == FunctionType.HART)
            {
                // An OK result from the polling form means a device was picked, so a full HART
                // read starts. Any other result, or no delegate, only restarts reading process
                // info.
                if (ShowHartForms != null && (DialogResult)ShowHartForms("PollingForm") == System.Windows.Forms.DialogResult.OK)
                {
                    HartService.Entity.StartToReadHart(false);

                }
                else
                {
                    HartService.Entity.StartToReadHartProcessInfo();
                }
            }
            else if (currentFuctionType == FunctionType.FBPA)
            {
                // This branch calls the static delegate on ucMeasureMenu, not this instance's
                // ShowFFPAForms. After an OK it restarts fieldbus process reads and then starts
                // reading the first current channel, cast to FieldbusChannel.
                if (ucMeasureMenu.ShowFFPAForms != null && (DialogResult)ucMeasureMenu.ShowFFPAForms((FieldbusType.PWA001), FieldbusFormType.SearchForm) == System.Windows.Forms.DialogResult.OK)
                {
                    FieldbusService.Entity.StartToReadProcessInfo();
                    ((ChannelManager.Entity.CurrentChannels[0]) as FieldbusChannel).StartToRead();
                }
            }
            else if (currentFuctionType == FunctionType.FFPA)
            {
                if (ucMeasureMenu.ShowFFPAForms != null && (DialogResult)ucMeasureMenu.ShowFFPAForms((FieldbusType.FFM001), FieldbusFormType.SearchForm) == System.Windows.Forms.DialogResult.OK)
                {
                    FieldbusService.Entity.StartToReadProcessInfo();
                    ((ChannelManager.Entity.CurrentChannels[0]) as FieldbusChannel).StartToRead();
                }
            }
        }

        /// <summary>
        /// Returns silently when no device is connected: no HART link, or fieldbus address 0. It
        /// beeps an error when HART is connected but not ready, or after an exception has been
        /// logged.
        /// </summary>
        public void OnServiceClick()
        {
            try
            {

                if (currentFuctionType == FunctionType.HART)
                {
                    if (HartService.Entity.IsHartConnected)
                    {
                        // All three conditions must hold before the service form opens. If any
                        // fails, control leaves the if and reaches Sound.Error.
                        if (HartService.Entity.IsHartProcessInfoInitialled && HartService.Entity.HART.OnlineHartDDDevice != null && HartService.Entity.HART.OnlineHartDDDevice.Menu != null)
                        {
                            if (ShowHartForms != null)
                            {
                                ShowHartForms("ServiceForm");
                                // Runs only after ShowHartForms returns, so process reads resume
                                // once the service form has closed.
                                HartService.Entity.StartToReadHartProcessInfo();

                            }
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else if (currentFuctionType == FunctionType.FBPA || currentFuctionType == FunctionType.FFPA)
                {
                    if (FieldbusService.Entity.CurrentConnectDeviceAddr == 0)
                    {
                        return;
                    }

                    if (ShowFFPAForms != null)
                    {
                        // FBPA maps to PWA001 and FFPA to FFM001. The same mapping is used for the
                        // process and setting forms.
                        ShowFFPAForms(currentFuctionType == FunctionType.FBPA ? (FieldbusType.PWA001) : (FieldbusType.FFM001), FieldbusFormType.ServiceForm);
                        FieldbusService.Entity.StartToReadProcessInfo();
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteFatal(GetType(), ex.ToString());
            }
            // Reached only when no branch returned: HART is connected but not ready, an exception
            // was caught, or the function type is none of the three handled ones.
            Sound.Error();
        }
        //响应过程按钮
        public void OnProcessClick()
        {
            try
            {
                if (currentFuctionType == FunctionType.HART)
                {
                    if (!HartService.Entity.IsHartConnected) return;
                    if (HartService.Entity.IsHartProcessInfoInitialled && HartService.Entity.HART.OnlineHartDDDevice != null && HartService.Entity.HART.OnlineHartDDDevice.Menu != null)
                    {
                        string response = string.Empty;

                        if (ShowHartForms != null)
                        {
                            // The process form returns the chosen process item as a string, or
                            // null when nothing was chosen.
                            var returnValue = ShowHartForms("ProcessForm");
                            if (returnValue != null)
                            {
                                response = returnValue as string;
                                // The new item is passed to HartService. On the null path, only
                                // process reads restart.
                                HartService.Entity.SetProccessItem(response);
                            }
                            else
                            {
                                HartService.Entity.StartToReadHartProcessInfo();
                            }
                        }
                        return;
                    }
                }
                else if (currentFuctionType == FunctionType.FBPA || currentFuctionType == FunctionType.FFPA)
                {
                    if (FieldbusService.Entity.CurrentConnectDeviceAddr != 0)
                    {
                        string response = string.Empty;

                        if (ShowFFPAForms != null)
                        {
                            var returnValue = ShowFFPAForms(currentFuctionType == FunctionType.FBPA ? (FieldbusType.PWA001) : (FieldbusType.FFM001), FieldbusFormType.ProcessForm);
                            if (returnValue != null)
                            {
                                // Any non-null result from the fieldbus process form restarts
                                // process reads and the first channel's read.
                                FieldbusService.Entity.StartToReadProcessInfo();
                                ((ChannelManager.Entity.CurrentChannels[0]) as FieldbusChannel).StartToRead();
                            }
                        }
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Unlike the other handlers, this one logs at info level and writes only the stack
                // trace.
                LogHelper.WriteInfo(typeof(ucMeasureMenu), e.StackTrace);
            }
            Sound.Error();
        }

        /// <summary>
        /// The error beep sits inside the HART branch, so in the fieldbus branch a missing device
        /// or an unset delegate ends without any sound.
        /// </summary>
        public void OnSettingBTNClick()
        {
            if (currentFuctionType == FunctionType.HART)
            {
                try
                {
                    if (!HartService.Entity.IsHartConnected) return;
                    if (HartService.Entity.IsHartProcessInfoInitialled && HartService.Entity.HART.OnlineHartDDDevice != null && HartService.Entity.HART.OnlineHartDDDevice.Menu != null)
                    {
                        if (ShowHartForms != null)
                        {
                            ShowHartForms("ItemList");
                            HartService.Entity.StartToReadHartProcessInfo();
                        }
                        return;

                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteFatal(GetType(), ex.ToString());
                }
                // Reached when HART is connected but not ready, or after a logged exception.
                Sound.Error();
            }
            else if (currentFuctionType == FunctionType.FBPA || currentFuctionType == FunctionType.FFPA)
            {
                if (FieldbusService.Entity.CurrentConnectDeviceAddr == 0)
                {
                    return;
                }
                if (ShowFFPAForms != null)
                {
                    ShowFFPAForms(currentFuctionType == FunctionType.FBPA ? (FieldbusType.PWA001) : (FieldbusType.FFM001), FieldbusFormType.SettingForm);
                    FieldbusService.Entity.StartToReadProcessInfo();
                }
                return;
            }
        }

        /// <summary>
        /// Only the HART branch exists, so in any other function type this button does nothing.
        /// </summary>
        public void OnDecimalsClick()
        {
            if (currentFuctionType == FunctionType.HART)
            {
                try
                {
                    if (!HartService.Entity.IsHartConnected) return;
                    if (HartService.Entity.IsHartProcessInfoInitialled && HartService.Entity.HART.OnlineHartDDDevice != null && HartService.Entity.HART.OnlineHartDDDevice.Menu != null)
                    {
                        EMHartChannel hartChannel = ElectricityM.Entity.HARTChannel;
                        // PvDecimals is used as an index into values. Index i stands for i decimal
                        // places, so index 2 selects "0.01".
                        int oldIndex = hartChannel.PvDecimals;

                        string[] values = new string[] { "1", "0.1", "0.01", "0.001", "0.0001", "0.00001" };

                        // Temperature items in degrees Celsius or Fahrenheit allow at most four
                        // decimals, resistance at most three, and every other item five.
                        if (HartService.Entity.ProccessItem == HartProcessItem.DEG_CEL || HartService.Entity.ProccessItem == HartProcessItem.DEG_FAR)
                        {
                            values = new string[] { "1", "0.1", "0.01", "0.001", "0.0001" };
                        }
                        else if (HartService.Entity.ProccessItem == HartProcessItem.RESISTANCE)
                        {
                            values = new string[] { "1", "0.1", "0.01", "0.001" };
                        }

                        // The current PvDecimals is passed in as the preselected entry. The form
                        // is disposed when the using block ends.
                        using (RadioListForm frm = new RadioListForm(StringsManager.GetString("Resolution"), values, oldIndex))
                        {
                            if (frm.ShowDialog() == DialogResult.OK)
                            {
                                // Saved only on OK. Cancelling leaves the old resolution
                                // unchanged.
                                hartChannel.PvDecimals = frm.SelectedIndex;
                            }
                        }

                        return;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteFatal(GetType(), ex.ToString());
                }
                Sound.Error();
            }
        }
    }
}
