/*
 * Shows a list of channels as a two-column grid of image buttons and returns the one the user
 * taps. The constructor places the buttons on a flip tab control: the first page holds ten, and
 * any extra entries go on a second page. A tap stores the chosen index and channel and ends the
 * dialog with OK. When any of three external pressure modules reports a status change, the form
 * fetches the channel list for ModeNo again and rebuilds the buttons on the UI thread. Disposing
 * the form removes those event handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

using XmasCE.OS;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Base;

namespace SOLVIZA.UI.Base.Channels
{
    public class ChannelSelectionForm : ucForm
    {
        int _selectedIndex;

        /// <summary>
        /// Stays -1 until a button is tapped; it is the position in the channel list, with null
        /// entries counted.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            private set { _selectedIndex = value; }
        }
        /// <summary>
        /// Null until a button is tapped.
        /// </summary>
        public BaseChannel Selected { get; private set; }

        /// <summary>
        /// Read only when the list is fetched again after a module status change, so the caller
        /// should set it to match the list it passed in.
        /// </summary>
        public int ModeNo { get; set; }

        ucFlipTabControl _flipTabControl = null;
        ucFlipTabPage _firstPage = null, _secondPage = null;

        List<BaseChannel> _channelList = null;

        /// <summary>
        /// Capacity of the first page only; the second page takes every remaining entry.
        /// </summary>
        const int TOTAL_ITEM_PER_PAGE = 10;

        private ucTitleBar ucTitleBar1;
        private IContainer components = null;
        
        private ChannelSelectionForm()
        {
            InitializeComponent();

            SelectedIndex = -1;

            ucTitleBar1.LocalizableTitleKeyword = "DataLogger_CHSettings";
        }

        /// <summary>
        /// With a null or empty list, no flip control is created and no module events are hooked,
        /// so the form shows only its title bar.
        /// </summary>
        public ChannelSelectionForm(List<BaseChannel> channelList) : this() 
        {
            if (channelList != null && channelList.Count > 0)
            {
                _channelList = channelList;

                _flipTabControl = new ucFlipTabControl();
                _flipTabControl.Location = new Point(0, 120);
                _flipTabControl.Size = new Size(480, 680);
                this.Controls.Add(_flipTabControl);

                Relayout();
                RegisterPEvent(true);
            }
        }

        /// <summary>
        /// Reuses both pages and disposes only their old buttons. The second page is detached and
        /// hidden, and it is added back only if the first page overflows.
        /// </summary>
        private void Relayout()
        {
            int no = 0;
            int count = 0;
            ucButton btn = null;
            ucFlipTabPage curPage = null;

            if (_firstPage != null)
            {
                // Walks backwards so that RemoveAt does not shift controls that have not been
                // checked yet.
                for (int i = _firstPage.Controls.Count - 1; i > -1; i--)
                {
                    if (_firstPage.Controls[i] is ucButton)
                    {
                        ucButton disposeBtn = _firstPage.Controls[i]  as ucButton;
                        _firstPage.Controls.RemoveAt(i);
                        disposeBtn.Dispose();
                    }
                }
            }
            else
            {
                _firstPage = new ucFlipTabPage();
            }

            if (_secondPage != null)
            {
                for (int i = _secondPage.Controls.Count - 1; i > -1; i--)
                {
                    if (_secondPage.Controls[i] is ucButton)
                    {
                        ucButton disposeBtn = _secondPage.Controls[i] as ucButton;
                        _secondPage.Controls.RemoveAt(i);
                        disposeBtn.Dispose();
                    }
                }
                _flipTabControl.Controls.Remove(_secondPage);
                _secondPage.Visible = false;
            }
            else
            {
                _secondPage = new ucFlipTabPage();
                _secondPage.Parent = this;
                _secondPage.Visible = false;
            }

            _flipTabControl.Controls.Add(_firstPage);

            curPage = _firstPage;
            foreach (var ch in _channelList)
            {
                if (ch != null)
                {
                    btn = new ucButton();
                    btn.ActiveImage = ch.ActiveImage;
                    btn.Image = ch.ActiveImage;
                    btn.TextImageRelationStyle = TextImageRelationStyle.ImageOnLeftAreaOfTextArea;
                    btn.Text = ch.Name;
                    btn.Tapped += new EventHandler(btn_Tapped);
                    btn.Size = new System.Drawing.Size(232, 100);
                    btn.Tag = no;
                    // Even counts go in the left column and odd counts in the right, with rows 105
                    // px apart; for example, count 3 gives x 242 and y 1*105+5 = 110.
                    btn.Location = new Point(count % 2 == 0 ? 5 : 242, (count / 2) * (btn.Height + 5) + 5);

                    curPage.Controls.Add(btn);

                    // Switches pages after the tenth button if the list has more entries. With 11
                    // channels, 10 < 11 opens the second page; with exactly 10, no second page
                    // appears.
                    if ((++count) >= TOTAL_ITEM_PER_PAGE && curPage == _firstPage && count < _channelList.Count)
                    {
                        count = 0;
                        curPage = _secondPage;
                        _secondPage.Visible = true;
                        _flipTabControl.Controls.Add(_secondPage);
                    }
                }
                // Advances for null entries too, so each button's Tag equals its channel's index
                // in the list.
                no += 1;
            }
        }

        /// <summary>
        /// Always unsubscribes first, so repeated calls never attach the handler twice; passing
        /// false only unsubscribes.
        /// </summary>
        private void RegisterPEvent(bool Initial)
        {
            SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
            SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
            SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtDiff.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);

            if (Initial)
            {
                SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
                SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
                SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtDiff.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
            }
        }
        /// <summary>
        /// The first delegate rebuilds the grid; the second, alternative delegate detaches this
        /// handler from all three modules.
        /// </summary>
        void ExtP_OnModuleStatusChanged(IModule sender, ModuleStatus status)
        {
            UIHelper.UIThread(this, () =>
            {
                _channelList = ChannelManager.Entity.GetChannelList(ModeNo);

                Relayout();
            }, () =>
            {
                SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
                SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
                SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtDiff.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
            });
        }

        private void btn_Tapped(object sender, EventArgs e)
        {
            ucButton btn = sender as ucButton;
            if (btn != null)
            {
                // The Tag set in Relayout indexes the current list, which may have been replaced
                // after a module status change.
                SelectedIndex = (int)btn.Tag;
                Selected = _channelList[SelectedIndex];
                DialogResult = DialogResult.OK;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Runs whether or not disposing is true, so the module events no longer call into this
            // form.
            RegisterPEvent(false);

            base.Dispose(disposing);
        }

        /// <summary>
        /// Borderless 480x800 form with the title bar at y 50; the flip control is added below it
        /// at y 120.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucTitleBar1 = new ucTitleBar();
            this.SuspendLayout();
            // 
            // ucTitleBar1
            // 
            this.ucTitleBar1.Location = new Point(0, 50);
            this.ucTitleBar1.Name = "ucTitleBar1";
            this.ucTitleBar1.Style = TitleBarStyle.Normal;
            this.ucTitleBar1.TabIndex = 0;
            // 
            // ChannelSelectionForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(480, 800);
            this.Controls.Add(this.ucTitleBar1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "ChannelSelectionForm";
            this.Text = "ChannelSelectionForm";
            this.ResumeLayout(false);
        }
    }
}
