/*
 * Shows a touch menu of calibration targets: electricity meter, electricity selector, barometric
 * pressure, external channels A and B, and calibration dates. The constructor hides rows according
 * to host support, channel state, module model and role, then moves the remaining rows up into the
 * freed slots. Each tap handler warns and stops if its module is offline; otherwise it opens a
 * modal selection dialog and passes the role on. Before an external-channel dialog opens, the
 * handler stops that module's burst, and it restarts the burst once the dialog closes.
 */
using System;
using System.Windows.Forms;
using SOLVIZA.Resources;
using XmasCE.Application.Core;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Base;
using static SOLVIZA.Module.Pressure.ExternalModules;
using SOLVIZA.UI.Setup.Calibration;
using SOLVIZA.UI.Setup.Calibration.Calibration;
using SOLVIZA.UI.Setup.Calibration.Calibration.ExtClamp;
using SOLVIZA.Module;

namespace SOLVIZA.UI.Setup
{
    public partial class CalibrationForm : ucForm
    {
        /// <summary>
        /// Set once by the constructor; every tap handler hands it to the child dialog, so the role
        /// decides what the whole calibration flow offers.
        /// </summary>
        private CalibrationRole Role { get; set; }

        /// <summary>
        /// The designer places the rows 70 px apart, from ATM at 260 down to ExtB at 400, with
        /// calibration info at 610. This constructor moves rows up as earlier ones are hidden.
        /// Example: if the host can't change pressure type, ATM is hidden, ExtA takes 260 and ExtB
        /// goes to 330.
        /// </summary>
        public CalibrationForm( CalibrationRole role )
        {
            InitializeComponent();
            this.Role = role;

            // Pairs with ResumeLayout at the end, so the several Top and Visible changes below are
            // applied as one batch.
            this.SuspendLayout();

            //Title
            ucTitleBar.Title = StringsManager.GetString( "Services_Calibration" );
            ucTitleBar.Style = TitleBarStyle.Function;

            //Electric meter
            liEm.HeadText = StringsManager.GetString( "Calibration_ElectricityM" );
            //Electric slector
            liES.HeadText = StringsManager.GetString( "Calibration_ElectricityS" );
            //Barometric Pressure
            liATM.HeadText = StringsManager.GetString( "Calibration_ATM" );
            //Ext.Pa
            liExtA.HeadText = StringsManager.GetString( "ExtA" );
            //Ext.Pb
            liExtB.HeadText = StringsManager.GetString( "ExtB" );
            //Calibration Info
            liCalibrationInfo.HeadText = StringsManager.GetString( "CalibrationDate" );


            // Setup layout of extA channel list item
            liExtA.Top = liATM.Bottom;


            //Apply Basc Pressure
            if( !SOLVIZAHost.IsSupportPTypeChange )
            {
                // ExtA takes over ATM's slot, so the layout has no gap; ExtB then follows from
                // ExtA.Bottom.
                liATM.Visible = false;
                liExtA.Top = liATM.Top;
            }

            // setup layout of extB channel list item
            liExtB.Top = liExtA.Bottom;

            { // hide the cahnnel that does not online
                // Because && binds tighter than ||, the row shows when ExtA_Online holds and any
                // one of these holds: ExtPA is online with one of the three listed models, ExtBusA
                // is online, or ExtSerial is online and configured for A. When it is hidden, ExtB
                // moves up into ExtA's slot.
                if( ! ( Entity.ExtA_Online &&
                        ( Entity.ExtPA.IsOnline &&
                            ( Entity.ExtPA.Model == PressureModelCategory.HFEXT2006 ||
                              Entity.ExtPA.Model == PressureModelCategory.HFEXT2016 ||
                              Entity.ExtPA.Model == PressureModelCategory.HFEXT2026 ) ||
                            Entity.ExtBusA.IsOnline ||
                        ( Entity.ExtSerial.IsOnline && SerialClientConfig.IsA) ) ) ){

                    liExtA.Visible = false;

                    // Don't show the second module on the first box
                    liExtB.Top = liExtA.Top;
                }
                else
                {
                    // For operators, an online ExtPA without factory calibration enabled hides the
                    // row. This applies even when the row qualified through the bus or serial
                    // path, because only ExtPA's state is tested.
                    if (Role == CalibrationRole.Operator && Entity.ExtPA.IsOnline && !Entity.ExtPA.IsFactoryCalibrationEnable)
                    {
                        liExtA.Visible = false;

                        // Don't show the second module on the first box
                        liExtB.Top = liExtA.Top;
                    }
                }
            }

            { // hide the cahnnel that does not online
                // Mirrors the channel A test, but the serial path counts only when the serial
                // client is not configured for A. No row is moved here; the calibration-info row
                // is placed below.
                if( ! (Entity.ExtB_Online &&
                        ( Entity.ExtPB.IsOnline &&
                            ( Entity.ExtPB.Model == PressureModelCategory.HFEXT2006 ||
                              Entity.ExtPB.Model == PressureModelCategory.HFEXT2016 ||
                              Entity.ExtPB.Model == PressureModelCategory.HFEXT2026 ) ||
                            Entity.ExtBusB.IsOnline ||
                        ( Entity.ExtSerial.IsOnline && !SerialClientConfig.IsA )) ) )
                {

                    liExtB.Visible = false;
                    
                }
                else
                {
                    if (Role == CalibrationRole.Operator && Entity.ExtPB.IsOnline && !Entity.ExtPB.IsFactoryCalibrationEnable)
                    {
                        liExtB.Visible = false;

                    }
                }
            }

            // The manufacture role never sees the calibration-date row. Every other role sees it,
            // placed according to which external rows survived.
            if( role == CalibrationRole.Manufacture )
            {
                liCalibrationInfo.Visible = false;
            }
            else
            {
                liCalibrationInfo.Visible = true;

                //Calibration Info

                if( (!liExtA.Visible) && (!liExtB.Visible) )
                {
                    // With both external rows hidden, the info row takes ExtA's slot, which may
                    // already be ATM's. Example: ATM shown, ExtA at 330, ExtB moved to 330; info
                    // goes from 610 to 330.
                    liCalibrationInfo.Top = liExtA.Top;
                }
                else if( (liExtA.Visible) && (!liExtB.Visible) )
                {
                    // ExtB.Top still equals ExtA.Bottom here, so the info row sits directly under
                    // channel A.
                    liCalibrationInfo.Top = liExtB.Top;
                }
                else if( (!liExtA.Visible) && ( liExtB.Visible) )
                {
                    // Shifts one row pitch up from the designer position, 610 to 540. When both
                    // rows are visible, none of these branches runs and the row stays at 610.
                    liCalibrationInfo.Top -= 70;
                }
            }

            // Passing false applies the pending changes without forcing an immediate layout pass.
            this.ResumeLayout( false );
        }

        #region The events

        /// <summary>
        /// Uses the electricity meter module's own entity, not the external-module Entity. The
        /// using block disposes the dialog once ShowDialog returns.
        /// </summary>
        private void liEm_Tapped( object sender, EventArgs e )
        {
            if( !Module.ElectricM.ElectricityM.Entity.IsOnline )
            {
                GlobalPopupManager.ShowMessagePopup( StringsManager.GetString( "Calibration_ModuleOffLine" ),
                    StringsManager.GetString( "Services_Calibration" ), MessageBoxButtons.OK, MessageBoxIcon.Warning );

                return;
            }

            using( CalibrationItemSelectForm f = new CalibrationItemSelectForm( this.Role, SOLVIZA.Module.ElectricM.ElectricityM.Entity ) )
            {
                f.Title = StringsManager.GetString( "Calibration_ElectricityM" );

                f.ShowDialog();
            }
        }

        /// <summary>
        /// Same flow as the meter row, but for the electricity selector module.
        /// </summary>
        private void liES_Tapped( object sender, EventArgs e )
        {
            if( !Module.ElectricS.ElectricityS.Entity.IsOnline )
            {
                GlobalPopupManager.ShowMessagePopup( StringsManager.GetString( "Calibration_ModuleOffLine" ),
                    StringsManager.GetString( "Services_Calibration" ), MessageBoxButtons.OK, MessageBoxIcon.Warning );

                return;
            }

            using( CalibrationItemSelectForm f = new CalibrationItemSelectForm( Role, SOLVIZA.Module.ElectricS.ElectricityS.Entity ) )
            {
                f.Title = StringsManager.GetString( "Calibration_ElectricityS" );

                f.ShowDialog();
            }
        }

        /// <summary>
        /// The BMP selection form receives only the role; it is given no module entity.
        /// </summary>
        private void liATM_Tapped(object sender, EventArgs e)
        {
            if (!SOLVIZA.Module.Pressure.BMP.Entity.IsOnline)
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_ModuleOffLine"),
                    StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return;
            }

            using (SOLVIZA.UI.Setup.Calibration.BMPCalSelectForm f = new SOLVIZA.UI.Setup.Calibration.BMPCalSelectForm(this.Role))
            {

                f.ShowDialog();
            }

        }

        /// <summary>
        /// Opens with no online check, because it shows stored dates rather than talking to a
        /// module.
        /// </summary>
        private void liCalibrationInfo_Tapped( object sender, EventArgs e )
        {
            using( CalibrationDateInfoForm f = new CalibrationDateInfoForm( Role ) )
            {
                f.ShowDialog();
            }
        }

        /// <summary>
        /// Channel A flow: stop the module's burst, open the dialog that matches the online
        /// function type, then restart the burst if the channel is still online.
        /// </summary>
        private void liExtA_Tapped( object sender, EventArgs e )
        {
            if( !Entity.ExtA_Online )
            {
                GlobalPopupManager.ShowMessagePopup( StringsManager.GetString( "Calibration_ModuleOffLine" ),
                    StringsManager.GetString( "Services_Calibration" ), MessageBoxButtons.OK, MessageBoxIcon.Warning );

                return;
            }

            /*
             * Stop the burst after entered the calibration function;
             * Start the burst it when exit the calibration function.
             */
            bool ret = false;
            // Allows up to three stop attempts and sleeps 50 ms after each failure, including the
            // last one. A channel that never answers therefore costs about 150 ms plus the call
            // time before the error sound.
            for (int tryTimes = 0; tryTimes < 3; tryTimes++)
            {
                bool isSucceed = false;
                // The ExtCOB case and any unlisted type leave isSucceed false. Every attempt then
                // fails, and the error branch runs instead of a dialog.
                switch (Entity.ExtA_Online_Type)
                {
                    case FunctionType.PD: // VFD Pressure
                        isSucceed = Entity.ExtPA.StopBurst();
                        break;
                    case FunctionType.CC: // Clamp On temperature
                        isSucceed = Entity.ExtCCA.StopBurst();
                        break;
                    case FunctionType.CO: // ExtCO Output
                        isSucceed = Entity.ExtCOA.StopBurst();
                        break;
                    case FunctionType.ExtCOB:
                        break;

                }

                if (isSucceed)
                {
                    ret = true;
                    break;
                }
                else
                {
                    System.Threading.Thread.Sleep(50);
                }
            }
            // The dialog opens only after a stop succeeded, so calibration never runs while the
            // module is bursting.
            if (ret)
            {
                ucForm f = null;

                // Uses the same type read that succeeded in the stop loop. The pressure and output
                // forms get the ExtA title; the clamp form keeps its own.
                switch (Entity.ExtA_Online_Type)
                {
                    case FunctionType.PD:
                        f = new CaliSelectForm(this.Role, SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA);
                        (f as CaliSelectForm).Title = StringsManager.GetString("ExtA"); ;
                        break;
                    case FunctionType.CC:
                        f = new CaliClampSelectForm(Role, SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCCA);
                        break;
                    case FunctionType.CO:
                        f = new CaliOutputSelectForm(Role, SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCOA);
                        (f as CaliOutputSelectForm).Title = StringsManager.GetString("ExtA"); ;
                        break;
                    case FunctionType.ExtCOB:
                        break;
                }

                using (f)
                {

                    f.ShowDialog();
                }

                // Online state is checked again because the channel can drop during the dialog.
                // The restart loop does not sleep between attempts and reports nothing if all
                // three fail.
                if (Entity.ExtA_Online)
                {
                    for (int tryTimes = 0; tryTimes < 3; tryTimes++)
                    {
                        bool isSucceed = false;
                        switch (Entity.ExtA_Online_Type)
                        {
                            case FunctionType.PD: // VFD Pressure
                                isSucceed = Entity.ExtPA.StartBurst();
                                break;
                            case FunctionType.CC: // Clamp On temperature
                                isSucceed = Entity.ExtCCA.StartBurst();
                                break;
                            case FunctionType.CO: // ExtCO Output
                                isSucceed = Entity.ExtCOA.StartBurst();
                                break;
                            case FunctionType.ExtCOB:
                                break;

                        }

                        if (isSucceed)
                        {
                            break;
                        }
                    }

                }
            }
            else
            {
                // Reached only when all three stop attempts failed; no dialog is shown.
                Sound.Error();
            }
        }

        /// <summary>
        /// Mirrors the channel A handler, but switches on the B-side function types ExtB, ExtCCB
        /// and ExtCOB. The CC case does nothing, so a channel of that type ends at the error sound.
        /// </summary>
        private void liExtB_Tapped( object sender, EventArgs e )
        {
            if( !Entity.ExtB_Online )
            {
                GlobalPopupManager.ShowMessagePopup( StringsManager.GetString( "Calibration_ModuleOffLine" ),
                    StringsManager.GetString( "Services_Calibration" ), MessageBoxButtons.OK, MessageBoxIcon.Warning );

                return;
            }


            /*
             * Stop the burst after entered the calibration function;
             * Start the burst it when exit the calibration function.
             */
            bool ret = false;
            // Same three-attempt, 50 ms retry as channel A; a failed stop on every attempt leads
            // to the error sound.
            for(int tryTimes = 0; tryTimes < 3; tryTimes++)
            {
                bool isSucceed = false;
                switch( Entity.ExtB_Online_Type )
                {
                    case FunctionType.ExtB: // VFD Pressure
                        isSucceed = Entity.ExtPB.StopBurst();
                        break;
                    case FunctionType.ExtCCB: // Clamp On temperature
                        isSucceed = Entity.ExtCCB.StopBurst();
                        break;
                    case FunctionType.ExtCOB: // ExtCO Output
                        isSucceed = Entity.ExtCOB.StopBurst();
                        break;
                    case FunctionType.CC:
                        break;

                }

                if(isSucceed)
                {
                    ret = true;
                    break;
                }
                else
                {
                    System.Threading.Thread.Sleep( 50 );
                }
            }
            if(ret)
            {
                ucForm f = null;

                // The pressure and output forms are titled ExtB; the clamp form is opened with the
                // ExtCCB entity and no title.
                switch( Entity.ExtB_Online_Type )
                {
                    case FunctionType.ExtB:
                        f = new CaliSelectForm( this.Role, SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB );
                        ( f as CaliSelectForm ).Title = StringsManager.GetString( "ExtB" ); ;
                        break;
                    case FunctionType.ExtCCB:
                        f = new CaliClampSelectForm( Role, SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCCB );
                        break;
                    case FunctionType.ExtCOB:
                        f = new CaliOutputSelectForm( Role, SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtCOB );
                        ( f as CaliOutputSelectForm ).Title = StringsManager.GetString( "ExtB" ); ;
                        break;
                    case FunctionType.CC:
                        break;

                }

                using( f )
                {

                    f.ShowDialog();
                }

                // Restarts the burst only if channel B is still online after the dialog closes,
                // with up to three attempts and no delay between them.
                if( Entity.ExtB_Online )
                {
                    for( int tryTimes = 0; tryTimes < 3; tryTimes++ )
                    {
                        bool isSucceed = false;
                        switch( Entity.ExtB_Online_Type )
                        {
                            case FunctionType.ExtB:
                                isSucceed = Entity.ExtPB.StartBurst();
                                break;
                            case FunctionType.ExtCCB:
                                isSucceed = Entity.ExtCCB.StartBurst();
                                break;
                            case FunctionType.ExtCOB:
                                isSucceed = Entity.ExtCOB.StartBurst();
                                break;
                            case FunctionType.CC:
                                break;


                        }

                        if( isSucceed )
                        {
                            break;
                        }
                    }

                }
            }
            else
            {
                // Signals that the burst could not be stopped; the calibration dialog is skipped.
                Sound.Error();
            }
        }
        #endregion
    }
}
