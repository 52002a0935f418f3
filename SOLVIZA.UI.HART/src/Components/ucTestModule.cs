/*
 * Shows one channel's range (text and image), its unit and its live process value in three labels.
 * A caller sets Channel first, which fills the range button and unit label, and may then call
 * RegisterEvents to subscribe to an ElectricMChannel's value and stability events. Those handlers
 * update the value text and colour through UIHelper.UIThread, and pass ClearAllEvents as a second
 * delegate. The Disposed handler also calls ClearAllEvents. RelayOut places the value and unit
 * labels from the control's Width, Height and ValueAlignmentPosition, and the Width and
 * ValueAlignmentPosition setters call it again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using XmasCE.OS;

namespace SOLVIZA.UI.HART.Components
{
    public class ucTestModule : ucUserControl
    {

        private IChannel _channel = null;
        public virtual IChannel Channel
        {
            get { return _channel; }
            set
            {
                // Null is rejected with an exception rather than ignored. Setting the channel does
                // not subscribe to its events; RegisterEvents does that.
                if (value != null)
                {
                    this._channel = value;
                    this.btnRange.Image = _channel.ActiveImage;
                    this.btnRange.Text = _channel.Range.RangeTextWithoutUnit;
                    // An EMHartChannel overwrites the text set just above with its full RangeText
                    // instead of the text without the unit.
                    if (_channel is EMHartChannel)
                        this.btnRange.Text = (_channel as EMHartChannel).Range.RangeText;
                    PressureModule module = _channel as PressureModule;
                    this.lblUnit.Text = _channel.PV.UnitName;
                }
                else
                {
                    throw new ArgumentNullException("Channel not be null.");
                }
            }
        }

        public SOLVIZA.Windows.Forms.ucTextBox textBox = null;

        private Unit _DisplayUnit;
        public virtual Unit DisplayUnit
        {
            get
            {
                return _DisplayUnit;
            }
            set
            {
                // A null unit, or the unit already shown, leaves the labels untouched.
                if (value == null || _DisplayUnit == value)
                    return;
                _DisplayUnit = value;
                
                // Channel must be set before this, since both range limits are read from
                // _channel.Range and converted from its unit to the new one.
                double lrv = XmasCE.Application.Core.Unit.Convert(_channel.Range.LRV, _channel.Range.Unit, _DisplayUnit);
                double urv = XmasCE.Application.Core.Unit.Convert(_channel.Range.URV, _channel.Range.Unit, _DisplayUnit);
                this.btnRange.Text = TextConverter.FormatRange(5,(float)lrv,(float)urv);
                this.lblUnit.Text = _DisplayUnit.Name;
            }
        }

        /// <summary>
        /// Windows Forms designer convention: returning false keeps the designer from writing
        /// Channel into generated code.
        /// </summary>
        private bool ShouldSerializeChannel()
        {
            return false;
        }

        /// <summary>
        /// Write-only overrides that put raw text into the range and unit labels without touching
        /// Channel or DisplayUnit.
        /// </summary>
        public string RangeT
        {
            set
            {
                this.btnRange.Text = value;
            }
        }

        public string UnitT
        {
            set
            {
                this.lblUnit.Text = value;
            }
        }

        private bool ShouldSerializeRange()
        {
            return false;
        }


        private int _ValueAlignmentPosition = 155;
        public int ValueAlignmentPosition
        {
            get { return _ValueAlignmentPosition; }
            set
            {
                _ValueAlignmentPosition = value;
                RelayOut();
            }
        }

        /// <summary>
        /// Hides the base Width so layout is redone on resize; a set made through a Control-typed
        /// reference calls base.Width directly and skips RelayOut.
        /// </summary>
        public new Int32 Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
                RelayOut();
            }
        }

        /// <summary>
        /// Constructor. 
        /// </summary>
        public ucTestModule()
        {
            InitializeComponent();
            // The fonts set here replace the designer fonts, and RelayOut runs before layout
            // resumes so the labels are placed once for the new fonts.
            this.SuspendLayout();
            this.Border = false;
            this.BottomBorder = true;
            this.BorderColor = Color.FromArgb(38, 38, 38);
            this.lblValue.Font = new Font("Arial", 70f);
            this.lblUnit.Font = new Font("Arial", 22f, FontStyle.Italic);
            RelayOut();
            this.ResumeLayout(false);

            this.Disposed += new EventHandler(ucTestModule_Disposed);

            
        }

        private void ucTestModule_Disposed(object sender, EventArgs e)
        {
            ClearAllEvents();
        }

        /// <summary>
        /// Has an effect only for an ElectricMChannel and must follow the Channel set. Each call
        /// adds one more handler pair, and each ClearAllEvents call removes one pair.
        /// </summary>
        public void RegisterEvents()
        {
            if (_channel is ElectricMChannel)
            {
                ElectricMChannel em = _channel as ElectricMChannel;
                em.OnStabledStatusChanged += new OnStabledStatusChangedEventHandler(emChannel_OnStabledStatusChanged);
                em.OnProcessValueChanged += new OnProcessValueChangedEventHandler(emChannel_OnProcessValueChanged);
                // Runs both handlers at once so the label shows the current value and starts in
                // the highlight (not stable) colour before the first event arrives.
                this.emChannel_OnProcessValueChanged(em);
                this.emChannel_OnStabledStatusChanged(em, false);
            }
        }
        void emChannel_OnProcessValueChanged(IChannel sender)
        {
            // The value is formatted with the channel range's own decimal count.
            UIHelper.UIThread(this, delegate { lblValue.Text = TextFormat.Format(sender.PV.Value, sender.Range.Decimals); },
                              delegate { ClearAllEvents(); });
        }
        void emChannel_OnStabledStatusChanged(IChannel sender, bool stabled)
        {
            this._channel_OnPVStabledChanged(sender, stabled);
        }

        public void ClearAllEvents()
        {
            // Does nothing when no channel is set or the channel is not an ElectricMChannel.
            if (_channel != null)
            {
                if (_channel is ElectricMChannel)
                {
                    ElectricMChannel em = _channel as ElectricMChannel;
                    em.OnStabledStatusChanged -= emChannel_OnStabledStatusChanged;
                    em.OnProcessValueChanged -= emChannel_OnProcessValueChanged;
                }
            }
        }
        /// <summary>
        /// 在确保显示的值的时候改变值的颜色
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="bStabled"></param>
        void _channel_OnPVStabledChanged(IChannel ch, bool bStabled)
        {
            UIHelper.UIThread(this, delegate
            {
                // Stable values use the theme's stable colour; unstable ones use its highlight
                // colour.
                if (this.lblValue != null)
                    this.lblValue.ForeColor = bStabled ? ThemesManager.Theme.StabledTextClr : ThemesManager.Theme.HighlightTextClr;
            }, delegate
            {
                ClearAllEvents();
            });
        }

        /// <summary>
        /// With the designer sizes (480x210 control, 400x120 value label, 50-high unit label) and
        /// the default position 155: value Left = 480-400-60 = 20, Top = (210-120)/2+20 = 65; unit
        /// Left = 480-155-100 = 225, Top = 65-50-10 = 5.
        /// </summary>
        public void RelayOut()
        {            
            this.SuspendLayout();

            //Value Right
            this.lblValue.Left = this.Width - this.lblValue.Width - 60;
            this.lblValue.Top = (this.Height - this.lblValue.Height) / 2+20;

            //Unit P.P
            this.lblUnit.Left = this.Width-this._ValueAlignmentPosition - 100;
            this.lblUnit.Top = this.lblValue.Top - this.lblUnit.Height - 10;

            this.ResumeLayout();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Controls

        private IContainer components = null;

        public SOLVIZA.Windows.Forms.ucLabel btnRange;
        public SOLVIZA.Windows.Forms.ucLabel lblUnit;
        public SOLVIZA.Windows.Forms.ucNumericLabel lblValue;

        private void InitializeComponent()
        {
            this.btnRange = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblUnit = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblValue = new SOLVIZA.Windows.Forms.ucNumericLabel();
            this.SuspendLayout();
            // 
            // btnRange
            // 
            this.btnRange.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.btnRange.Font = new System.Drawing.Font("Arial", 16F);
            this.btnRange.Location = new System.Drawing.Point(4, 2);
            this.btnRange.Name = "btnRange";
            this.btnRange.Size = new System.Drawing.Size(400, 52);
            this.btnRange.TabIndex = 0;
            this.btnRange.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageBeforeTextCenter;
            // 
            // lblUnit
            // 
            this.lblUnit.Alignment = SOLVIZA.Windows.Forms.Alignment.BottomLeft;
            this.lblUnit.Font = new System.Drawing.Font("Lucida Sans Unicode", 14F);
            this.lblUnit.Location = new System.Drawing.Point(330, 56);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(150, 50);
            this.lblUnit.TabIndex = 1;
            this.lblUnit.Text = "mA";
            this.lblUnit.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextBeforeImageCenter;
            // 
            // lblValue
            // 
            this.lblValue.Alignment = SOLVIZA.Windows.Forms.Alignment.BottomLeft;
            this.lblValue.Location = new System.Drawing.Point(130, 98);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(400, 120);
            this.lblValue.TabIndex = 2;
            this.lblValue.Text = "0.0000";
            this.lblValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextBeforeImageCenter;
            // 
            // ucTestModule
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.btnRange);
            this.Name = "ucTestModule";
            this.Size = new System.Drawing.Size(480, 210);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
