/*
 * Displays the recent on/off history of one switch channel in ten fixed rows and keeps it current
 * while the form is open. The constructor fills rows from the channel's stored action list and
 * subscribes to its status-change event. Each later event runs through UIThread and does one of
 * three things: it fills the next free row, shifts all ten rows up by one when they are full, or
 * hides every filled row when it carries no actions. The count field is the state shared by these
 * paths and marks how many rows are in use. The right button asks the channel to clear itself and
 * deletes the saved data file, and Dispose removes the subscription and frees the shared row font.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;

namespace SOLVIZA.UI.Base
{
    /// <summary>
    /// Shows up to ten of the latest on/off events of one switch channel, one row each, follows new
    /// events live and can wipe the stored history.
    /// </summary>
    public class SwitchInfosForm : ucForm
    {
        #region 构造函数

        public SwitchInfosForm(BaseChannel currentChannel)
        {
            InitializeComponent();

            // List order is row order from top to bottom (y = 120, 188 … 732, 68 px apart), so
            // index i is row i + 1; TabIndex does not follow this order.
            SwitchInfos.Add(ucSwitchInfo1);
            SwitchInfos.Add(ucSwitchInfo2);
            SwitchInfos.Add(ucSwitchInfo3);
            SwitchInfos.Add(ucSwitchInfo4);
            SwitchInfos.Add(ucSwitchInfo5);
            SwitchInfos.Add(ucSwitchInfo6);
            SwitchInfos.Add(ucSwitchInfo7);
            SwitchInfos.Add(ucSwitchInfo8);
            SwitchInfos.Add(ucSwitchInfo9);
            SwitchInfos.Add(ucSwitchInfo10);
            
            // Rows stay hidden until filled, so exactly the first count rows are visible.
            _rowFont = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Regular);
            foreach (ucSwitchInfo info in SwitchInfos)
            {
                info.Visible = false;
                // All ten rows share this single font object, which the form owns and frees in
                // Dispose.
                info.Font = _rowFont;
            }

            ucTitleBar.RightButton.Tapped += RightButton_Tapped;
            ucTitleBar.RightButton.Image = ImagesManager.File.DeleteAll;
            // The channel must be an EMSwitchChannel; it is used below without a null check.
            CurrentChannel = currentChannel as EMSwitchChannel;
            List<SwitchAction> list = CurrentChannel.ActionList;
            // Dispose removes this subscription; otherwise the channel would keep a reference to
            // the form and call into it after it closes.
            CurrentChannel.OnSwitchStatusChanged += SwitchInfosForm_OnSwitchStatusChanged;
            // ActionList must hold at most ten actions, one per row; rows are numbered from 1.
            foreach (SwitchAction n in list)
            {
                // Because count starts at 0, the n-th action goes to row n and is numbered n; an
                // eleventh action would index past the ten-entry list and throw
                // ArgumentOutOfRangeException.
                SwitchInfos[count].Number = count + 1;
                SwitchInfos[count].IsOn = n.Status == SwitchStatus.ON;
                SwitchInfos[count].Value = n.ToString();
                SwitchInfos[count].DateTime = n.ActionTime.ToLongDateTimeString();
                SwitchInfos[count].Visible = true;
                count++;
            }
        }
        #endregion 构造函数

        #region 字段

        private System.ComponentModel.IContainer components;
        private ucTitleBar ucTitleBar;
        private ucSwitchInfo ucSwitchInfo10;
        private ucSwitchInfo ucSwitchInfo9;
        private ucSwitchInfo ucSwitchInfo8;
        private ucSwitchInfo ucSwitchInfo7;
        private ucSwitchInfo ucSwitchInfo6;
        private ucSwitchInfo ucSwitchInfo5;
        private ucSwitchInfo ucSwitchInfo4;
        private ucSwitchInfo ucSwitchInfo3;
        private ucSwitchInfo ucSwitchInfo2;
        private List<ucSwitchInfo> SwitchInfos = new List<ucSwitchInfo>();
        private ucSwitchInfo ucSwitchInfo1;
        /// <summary>
        /// Read and written only through ItemHeight; the rows keep their designer height of 68
        /// pixels.
        /// </summary>
        private int _height;
        private System.Drawing.Font _rowFont;

        /// <summary>
        /// Number of filled rows, 0 to 10; also the index of the next free row.
        /// </summary>
        private int count = 0;

        /// <summary>
        /// Set once in the constructor and kept so that Dispose can remove the same handler from
        /// the same channel.
        /// </summary>
        private EMSwitchChannel CurrentChannel;
        #endregion 字段

        #region 属性

        #region ItemHeight：每个历史记录条的控制高度

        public int ItemHeight
        {
            get { return _height; }
            set
            {
                // Storing a new height only repaints the form; it does not move or resize any row.
                _height = value;
                Refresh();
            }
        }
        #endregion ItemHeight：每个历史记录条的控制高度
        #endregion 属性

        #region 方法

        #region Dispose：释放资源

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes first so the channel stops calling this form before its rows are
            // disposed.
            if (disposing && CurrentChannel != null)
            {
                CurrentChannel.OnSwitchStatusChanged -= SwitchInfosForm_OnSwitchStatusChanged;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (disposing && _rowFont != null)
            {
                // Freed after base.Dispose has disposed the rows that use it, so no live row is
                // left holding a disposed font.
                _rowFont.Dispose();
                _rowFont = null;
            }
        }

        #endregion Dispose：释放资源

        #region InitializeComponent：设计器支持
        private void InitializeComponent()
        {
            this.ucTitleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.ucSwitchInfo10 = new SOLVIZA.UI.Components.Components.ucSwitchInfo();
            this.ucSwitchInfo9 = new SOLVIZA.UI.Components.Components.ucSwitchInfo();
            this.ucSwitchInfo8 = new SOLVIZA.UI.Components.Components.ucSwitchInfo();
            this.ucSwitchInfo7 = new SOLVIZA.UI.Components.Components.ucSwitchInfo();
            this.ucSwitchInfo6 = new SOLVIZA.UI.Components.Components.ucSwitchInfo();
            this.ucSwitchInfo5 = new SOLVIZA.UI.Components.Components.ucSwitchInfo();
            this.ucSwitchInfo4 = new SOLVIZA.UI.Components.Components.ucSwitchInfo();
            this.ucSwitchInfo3 = new SOLVIZA.UI.Components.Components.ucSwitchInfo();
            this.ucSwitchInfo2 = new SOLVIZA.UI.Components.Components.ucSwitchInfo();
            this.ucSwitchInfo1 = new SOLVIZA.UI.Components.Components.ucSwitchInfo();
            this.SuspendLayout();
            // 
            // ucTitleBar
            // 
            this.ucTitleBar.LocalizableTitleKeyword = "OnOffInformation";
            this.ucTitleBar.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar.Name = "ucTitleBar";
            this.ucTitleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.RightImage;
            this.ucTitleBar.TabIndex = 0;
            this.ucTitleBar.Title = "OnOffInformation";
            // 
            // ucSwitchInfo10
            // 
            this.ucSwitchInfo10.DateTime = "";
            this.ucSwitchInfo10.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.ucSwitchInfo10.IsOn = false;
            this.ucSwitchInfo10.Location = new System.Drawing.Point(0, 732);
            this.ucSwitchInfo10.Name = "ucSwitchInfo10";
            this.ucSwitchInfo10.Number = 0;
            this.ucSwitchInfo10.Size = new System.Drawing.Size(480, 68);
            this.ucSwitchInfo10.TabIndex = 8;
            this.ucSwitchInfo10.Value = "";
            // 
            // ucSwitchInfo9
            // 
            this.ucSwitchInfo9.DateTime = "";
            this.ucSwitchInfo9.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.ucSwitchInfo9.IsOn = false;
            this.ucSwitchInfo9.Location = new System.Drawing.Point(0, 664);
            this.ucSwitchInfo9.Name = "ucSwitchInfo9";
            this.ucSwitchInfo9.Number = 0;
            this.ucSwitchInfo9.Size = new System.Drawing.Size(480, 68);
            this.ucSwitchInfo9.TabIndex = 7;
            this.ucSwitchInfo9.Value = "";
            // 
            // ucSwitchInfo8
            // 
            this.ucSwitchInfo8.DateTime = "";
            this.ucSwitchInfo8.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.ucSwitchInfo8.IsOn = false;
            this.ucSwitchInfo8.Location = new System.Drawing.Point(0, 596);
            this.ucSwitchInfo8.Name = "ucSwitchInfo8";
            this.ucSwitchInfo8.Number = 0;
            this.ucSwitchInfo8.Size = new System.Drawing.Size(480, 68);
            this.ucSwitchInfo8.TabIndex = 9;
            this.ucSwitchInfo8.Value = "";
            // 
            // ucSwitchInfo7
            // 
            this.ucSwitchInfo7.DateTime = "";
            this.ucSwitchInfo7.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.ucSwitchInfo7.IsOn = false;
            this.ucSwitchInfo7.Location = new System.Drawing.Point(0, 528);
            this.ucSwitchInfo7.Name = "ucSwitchInfo7";
            this.ucSwitchInfo7.Number = 0;
            this.ucSwitchInfo7.Size = new System.Drawing.Size(480, 68);
            this.ucSwitchInfo7.TabIndex = 11;
            this.ucSwitchInfo7.Value = "";
            // 
            // ucSwitchInfo6
            // 
            this.ucSwitchInfo6.DateTime = "";
            this.ucSwitchInfo6.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.ucSwitchInfo6.IsOn = false;
            this.ucSwitchInfo6.Location = new System.Drawing.Point(0, 460);
            this.ucSwitchInfo6.Name = "ucSwitchInfo6";
            this.ucSwitchInfo6.Number = 0;
            this.ucSwitchInfo6.Size = new System.Drawing.Size(480, 68);
            this.ucSwitchInfo6.TabIndex = 10;
            this.ucSwitchInfo6.Value = "";
            // 
            // ucSwitchInfo5
            // 
            this.ucSwitchInfo5.DateTime = "";
            this.ucSwitchInfo5.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.ucSwitchInfo5.IsOn = false;
            this.ucSwitchInfo5.Location = new System.Drawing.Point(0, 392);
            this.ucSwitchInfo5.Name = "ucSwitchInfo5";
            this.ucSwitchInfo5.Number = 0;
            this.ucSwitchInfo5.Size = new System.Drawing.Size(480, 68);
            this.ucSwitchInfo5.TabIndex = 3;
            this.ucSwitchInfo5.Value = "";
            // 
            // ucSwitchInfo4
            // 
            this.ucSwitchInfo4.DateTime = "";
            this.ucSwitchInfo4.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.ucSwitchInfo4.IsOn = false;
            this.ucSwitchInfo4.Location = new System.Drawing.Point(0, 324);
            this.ucSwitchInfo4.Name = "ucSwitchInfo4";
            this.ucSwitchInfo4.Number = 0;
            this.ucSwitchInfo4.Size = new System.Drawing.Size(480, 68);
            this.ucSwitchInfo4.TabIndex = 2;
            this.ucSwitchInfo4.Value = "";
            // 
            // ucSwitchInfo3
            // 
            this.ucSwitchInfo3.DateTime = "";
            this.ucSwitchInfo3.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.ucSwitchInfo3.IsOn = false;
            this.ucSwitchInfo3.Location = new System.Drawing.Point(0, 256);
            this.ucSwitchInfo3.Name = "ucSwitchInfo3";
            this.ucSwitchInfo3.Number = 0;
            this.ucSwitchInfo3.Size = new System.Drawing.Size(480, 68);
            this.ucSwitchInfo3.TabIndex = 4;
            this.ucSwitchInfo3.Value = "";
            // 
            // ucSwitchInfo2
            // 
            this.ucSwitchInfo2.DateTime = "";
            this.ucSwitchInfo2.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.ucSwitchInfo2.IsOn = false;
            this.ucSwitchInfo2.Location = new System.Drawing.Point(0, 188);
            this.ucSwitchInfo2.Name = "ucSwitchInfo2";
            this.ucSwitchInfo2.Number = 0;
            this.ucSwitchInfo2.Size = new System.Drawing.Size(480, 68);
            this.ucSwitchInfo2.TabIndex = 6;
            this.ucSwitchInfo2.Value = "";
            // 
            // ucSwitchInfo1
            // 
            this.ucSwitchInfo1.DateTime = "";
            this.ucSwitchInfo1.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.ucSwitchInfo1.IsOn = false;
            this.ucSwitchInfo1.Location = new System.Drawing.Point(0, 120);
            this.ucSwitchInfo1.Name = "ucSwitchInfo1";
            this.ucSwitchInfo1.Number = 0;
            this.ucSwitchInfo1.Size = new System.Drawing.Size(480, 68);
            this.ucSwitchInfo1.TabIndex = 5;
            this.ucSwitchInfo1.Value = "";
            // 
            // SwitchInfosForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucSwitchInfo10);
            this.Controls.Add(this.ucSwitchInfo9);
            this.Controls.Add(this.ucSwitchInfo8);
            this.Controls.Add(this.ucSwitchInfo7);
            this.Controls.Add(this.ucSwitchInfo6);
            this.Controls.Add(this.ucSwitchInfo5);
            this.Controls.Add(this.ucSwitchInfo4);
            this.Controls.Add(this.ucSwitchInfo3);
            this.Controls.Add(this.ucSwitchInfo2);
            this.Controls.Add(this.ucSwitchInfo1);
            this.Controls.Add(this.ucTitleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SwitchInfosForm";
            this.Text = "SwitchInfosForm";
            this.ResumeLayout(false);

        }

        #endregion InitializeComponent：设计器支持

        #region （事件响应）RightButton_Tapped：删除所有故障记录

        /// <summary>
        /// The channel's history is cleared first, so a failed file delete still leaves it empty.
        /// Rows are hidden only when the channel reports a change with no actions.
        /// </summary>
        private void RightButton_Tapped(object sender, EventArgs e)
        {
            CurrentChannel.Clear();
            try
            {
                // Builds, for example, "<SwitchData folder>/SwitchData.data".
                System.IO.File.Delete(string.Format("{0}/{1}", FilePath.SwitchData, "SwitchData.data"));
            }
            catch (Exception) { }
        }
        #endregion （事件响应）RightButton_Tapped：删除所有故障记录

        #region 响应事件 OnSwitchStatusChanged
        /// <summary>
        /// May be raised off the UI thread, so rows are changed only inside UIThread. A null array
        /// means the history was cleared. Otherwise only the first action is shown, so the array
        /// must not be empty.
        /// </summary>
        private void SwitchInfosForm_OnSwitchStatusChanged(SwitchStatus status, params SwitchAction[] swActions)
        {
            // The status argument is not read; each row's on/off state comes from
            // swActions[0].Status.
            this.UIThread(new UIThreadDelegate(delegate ()
            {
                if (swActions != null)
                {
                    // All ten rows are in use. Each row takes the next row's content, which drops
                    // the top (oldest) entry, and the new event goes into row 10. Row numbers stay
                    // 1 to 10.
                    if (count > 9)
                    {
                        // Here count is 10, so i runs from 0 to 8: row 1 takes row 2's content,
                        // and so on until row 9 takes row 10's; Number and Visible are left
                        // unchanged.
                        for (int i = 0; i < count - 1; ++i)
                        {
                            SwitchInfos[i].IsOn = SwitchInfos[i + 1].IsOn;
                            SwitchInfos[i].Value = SwitchInfos[i + 1].Value;
                            SwitchInfos[i].DateTime = SwitchInfos[i + 1].DateTime;
                        }
                        // count - 1 is 9, the bottom row.
                        SwitchInfos[count - 1].IsOn = swActions[0].Status == SwitchStatus.ON;
                        SwitchInfos[count - 1].Value = swActions[0].ToString();
                        SwitchInfos[count - 1].DateTime = swActions[0].ActionTime.ToLongDateTimeString();
                    }
                    else
                    {
                        // For example, with three rows filled, count is 3: the event goes into
                        // SwitchInfos[3], shown as number 4, and count becomes 4.
                        SwitchInfos[count].Number = count + 1;
                        SwitchInfos[count].IsOn = swActions[0].Status == SwitchStatus.ON;
                        SwitchInfos[count].Value = swActions[0].ToString();
                        SwitchInfos[count].DateTime = swActions[0].ActionTime.ToLongDateTimeString();
                        SwitchInfos[count].Visible = true;
                        count++;
                    }
                }
                else
                {
                    // Only filled rows are hidden. Their old text is overwritten when they are
                    // refilled.
                    for (int i = 0; i < count; ++i)
                    {
                        SwitchInfos[i].Visible = false;
                    }
                    // Resetting to 0 makes the next event refill row 1, and that row's Number is
                    // rewritten when it is refilled.
                    count = 0;
                }
            }), new UIThreadDelegate(delegate ()
            {
            }));
        }
        #endregion OnSwitchStatusChanged
        #endregion 方法
    }
}
