/*
 * Presents the calibration actions for one channel: cancel zero, multi-point calibration, linear
 * correction, and restore or clear. The constructor decides which list items show and restacks
 * their Top positions to close gaps. It also picks a wiring picture from the channel's function
 * type. Each tap handler asks for confirmation where needed, then calls the channel, a module
 * command or a child form, and reports success or failure. The picture box's image is released
 * when the form closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Resources;
using SOLVIZA.Core;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;

using XmasCE.Application.Core;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.UI.WireHelper;
using Helper = SOLVIZA.UI.WireHelper.Helper;

namespace SOLVIZA.UI.Setup.Calibration
{
    /// <summary>
    /// 校准选择窗口
    /// </summary>
    public partial class CalibrationSelectForm : ucForm
    {
        /// <summary>
        /// May be null; handlers then do nothing, and SetPicture leaves the picture empty.
        /// </summary>
        private IChannel channel;
        /// <summary>
        /// Supplies ItemId and FunType, which choose visibility in the constructor and the target
        /// form or command in the handlers.
        /// </summary>
        private CalibrationItemInfo calInfo;

        #region 构造函数

        /// <summary>
        /// 初始化校准窗口
        /// </summary>
        /// <param name="role">校准角色</param>
        /// <param name="ch">通道</param>
        /// <param name="info">校准信息</param>
        public CalibrationSelectForm(CalibrationRole role, IChannel ch, CalibrationItemInfo info)
        {
            // Must run first because every following line reads or moves designer-created
            // controls.
            this.InitializeComponent();
            this.Role = role;
            this.channel = ch;
            this.calInfo = info;

            // Layout is suspended so the Top changes below are applied together when ResumeLayout
            // runs at the end.
            this.SuspendLayout();

            // Replaces the MainWithReturn style set by the designer.
            this.titleBar.Style = TitleBarStyle.Small;
            this.liCancelZero.HeadText = StringsManager.GetString("Calibration_CancelZero");
            this.liCalibration.HeadText = StringsManager.GetString("Calibration_MultiplePoints");

            // The same item and handler serve both roles; only the caption differs between User
            // and other roles.
            this.liRestore.HeadText = role == CalibrationRole.User ? StringsManager.GetString("Calibration_Restore") : StringsManager.GetString("Calibration_Clear"); 

            // 如果不是为零校准，则隐藏“取消零校准”按钮
            if (this.channel == null || !this.channel.ZeroEnable)
            {
                // Designer rows are CancelZero 120, Calibration 180, Restore 240.
                this.liCancelZero.Visible = false;
                // Restore must take Calibration's Top before Calibration moves: Restore 240→180,
                // then Calibration 180→120, so no empty row remains.
                this.liRestore.Top = this.liCalibration.Top;
                this.liCalibration.Top = this.liCancelZero.Top;
            }

            // BGM111 offers restore only to the User role.
            if (channel != null && channel.ModuleType == ModuleType.BGM111 && role != CalibrationRole.User)
            {
                this.liRestore.Visible = false;
            }

            // Stacks LinearCorrect under Calibration. For example, with zero enabled Calibration
            // spans 180–240, so LinearCorrect goes to 240 and Restore to 300.
            if (info.ItemId == 9 && role != CalibrationRole.User && this.channel is ElectricSChannel)
            {
                this.liLinearCorrect.Visible = true;
                this.liLinearCorrect.Top = this.liCalibration.Bottom;
                this.liRestore.Top = this.liLinearCorrect.Bottom;
            }

            // This check ignores role, so for item 9 on an ElectricSChannel Restore is hidden for
            // User as well.
            if (info.ItemId == 9 && this.channel is ElectricSChannel)
            {
                this.liRestore.Visible = false;
            }
            

            // Called after the visibility changes; it only sets an image and does not move any
            // list item.
            this.SetPicture(this.channel);
            this.ResumeLayout(false);
        }

        #endregion

        #region 属性

        /// <summary>
        /// Forwarded to the child calibration forms and to the clear-data commands.
        /// </summary>
        private XmasCE.Application.Core.CalibrationRole Role { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            // Write-only; the handlers read titleBar.Title back to pass it on to the child forms.
            set { this.titleBar.Title = value; }
        }

        #endregion

        private void liCancelZero_Tapped(object sender, EventArgs e)
        {
            // Only OK proceeds; Cancel closes the prompt and nothing else happens.
            if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskCancelZero"),
                       StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                // Checked again because the item can be tapped even if no zero is set; the cast
                // below throws InvalidCastException unless the channel derives from BaseChannel.
                if (this.channel != null && this.channel.ZeroEnable)
                {
                    if (((BaseChannel)this.channel).CancelZero())
                    {
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_CancelZeroSuccessed"),
                            StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Information); 
                    }
                    else
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_CancelZeroFailed"),
                            StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
        }

        /// <summary>
        /// 点击进入多点校准
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void liCalibration_Tapped(object sender, EventArgs e)
        {
            // With either value null the tap does nothing and shows no message.
            if (this.channel != null && this.calInfo != null)
            {
                // Only BGM110S item 9 uses the sine-correction form; every other module and item
                // uses the general calibration form.
                if (this.channel.ModuleType == ModuleType.BGM110S &&
                    this.calInfo.ItemId == 9)
                {
                    // ShowDialog blocks until the child closes, and the using block then disposes
                    // it.
                    using (ESFrenquencySineCorrectForm calform = new ESFrenquencySineCorrectForm(this.Role, this.channel.ModuleType, this.calInfo))
                    {
                        calform.Title = this.titleBar.Title;
                        calform.ShowDialog();
                    }
                }
                else
                {
                    using (ElectricCalibrationForm calform = new ElectricCalibrationForm(this.Role, this.channel.ModuleType, this.calInfo))
                    {
                        calform.Title = this.titleBar.Title;
                        calform.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// 点击进入改矫正项窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void liLinearCorrect_Tapped(object sender, EventArgs e)
        {
            // Looks up separate item info from the current item's FunType and ItemId. No null
            // check is made; the item is only made visible when the channel is an
            // ElectricSChannel.
            CalibrationItemInfo info = ElectricityS.GetLinearCorrectInfo(this.calInfo.FunType, this.calInfo.ItemId);
            using (CalibrationLinearCorrectForm calform = new CalibrationLinearCorrectForm(this.channel.ModuleType, info))
            {
                calform.Title = this.titleBar.Title;
                calform.ShowDialog();
            }
        }

        /// <summary>
        /// 点击恢复出厂按钮后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void liRestore_Tapped(object sender, EventArgs e)
        {
            if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToResotre"),
                    StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                // Stays false for module types other than BGM110PT and BGM110S, so those show the
                // failure message.
                bool restored = false;

                // With channel or calInfo null, neither success nor failure is reported after OK.
                if (this.channel != null && this.calInfo != null)
                {
                    if (this.channel.ModuleType == ModuleType.BGM110PT)
                    {
                        // 如果是传导率模组，调用校准数据获取工具类中的方法清楚校准数据
                        restored = ElectricityM.Commands.ClearCalibrationData(this.Role, this.calInfo.ItemId);
                    }
                    else if (this.channel.ModuleType == ModuleType.BGM110S)
                    {
                        // 如果是电导率模组，调用校准数据获取工具类中的方法清楚校准数据
                        restored = ElectricityS.Commands.ClearCalibrationData(this.Role, this.calInfo.ItemId);
                    }

                    // Success depends only on the command's return value.
                    if (restored)
                    {
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreSucceed"),
                        StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreFailed"),
                        StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
        }


        private void SetPicture(IChannel channel)
        { 
            // -1 means "no picture"; it stays -1 for function types that no case lists.
            int wireFileIndex = -1;

            if (channel == null)
            {
                return;
            }

            // The cast requires a BaseChannel. Several function types share one index, e.g.
            // CondInductivity and Contaction both give 1.
            switch (((BaseChannel)channel).FunctionType)
            {
                case FunctionType.CondInductivity:
                case FunctionType.Contaction:
                    wireFileIndex = 1;
                    break;
                case FunctionType.Resistivity:
                case FunctionType.HighPurity:
                case FunctionType.Ultrapure:
                case FunctionType.Salinity:
                    wireFileIndex = 0;
                    break;
                case FunctionType.PH_ORP:
                    wireFileIndex = 5;
                    break;
                case FunctionType.DoSensor:
                case FunctionType.PosTransCond:
                case FunctionType.ClO2:
                case FunctionType.Chlorine:
                case FunctionType.ChlorophyllA:
                case FunctionType.O3Gas:
                    wireFileIndex = 4;
                    break;
                case FunctionType.Nitrate:
                    wireFileIndex = 11;
                    break;
                case FunctionType.Eco2:
                    wireFileIndex = 4;
                    break;
                case FunctionType.DoPOX:
                    wireFileIndex = 12;
                    break;
                case FunctionType.TDS:
                    wireFileIndex = 10;
                    break;
                case FunctionType.BlueGreenAlgae:
                    wireFileIndex = 13;
                    break;
                default:
                    break;
            }
            // True when no case matched.
            bool isIndex = wireFileIndex == -1;

            if (!isIndex)
            {
                // The picture is only assigned when a case matched; otherwise the image set in the
                // designer-created control is left as is.
                this.pictureBox.Image = Helper.channelWires[wireFileIndex].GetImage();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Base handling runs first, then the image is detached from the picture box.
            base.OnClosing(e);

            this.pictureBox.Image = null;
        }
    }
}
