/*
 * Lets the user edit a list of setpoints bounded by a lower and upper range value, showing each
 * value as a numbered button on a scrolling panel in up to three columns of six. The constructor
 * copies the caller's list and draws it. Changing the count with the count buttons or the count
 * popup replaces every point with evenly spaced values between the two range values. Tapping a
 * point opens a bounded numeric popup and stores the rounded result. Delete mode turns the buttons
 * into checkable selections whose indices are removed on OK, and the caller reads PointList or
 * PointArray after the dialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SOLVIZA.Core;
using XmasCE.OS;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using System.Linq;
using XmasCE.Conversion;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Resources.Themes;

namespace SOLVIZA.UI.Components
{
    public class SetpointsEditForm : ucForm
    {
		private System.ComponentModel.IContainer components = null;
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private ucButton btnCount;
		private ucButton btnCountDown;
		private ucButton btnCountUp;
		private ucPanel pnlPoints;
		private ucTitleBar titleBar;
		private ucButton btnDeleteMgr;
		private ucButton btnReverse;

		private void InitializeComponent()
        {
            this.btnCount = new ucButton();
            this.btnCountDown = new ucButton();
            this.btnCountUp = new ucButton();
            this.pnlPoints = new ucPanel();
            this.titleBar = new ucTitleBar();
            this.btnDeleteMgr = new ucButton();
            this.btnReverse = new ucButton();
            this.SuspendLayout();
            // 
            // btnCount
            // 
            this.btnCount.Location = new System.Drawing.Point(193, 725);
            this.btnCount.Name = "btnCount";
            this.btnCount.Size = new System.Drawing.Size(90, 75);
            this.btnCount.TabIndex = 0;
            this.btnCount.TextHeight = 50;
            this.btnCount.TransParent = true;
            this.btnCount.Tapped += new System.EventHandler(this.btnCount_Tapped);
            // 
            // btnCountDown
            // 
            this.btnCountDown.Location = new System.Drawing.Point(97, 725);
            this.btnCountDown.Name = "btnCountDown";
            this.btnCountDown.Size = new System.Drawing.Size(90, 75);
            this.btnCountDown.TabIndex = 1;
            this.btnCountDown.TextHeight = 50;
            this.btnCountDown.TransParent = true;
            this.btnCountDown.Tapped += new System.EventHandler(this.btnCountDown_Tapped);
            // 
            // btnCountUp
            // 
            this.btnCountUp.Location = new System.Drawing.Point(289, 725);
            this.btnCountUp.Name = "btnCountUp";
            this.btnCountUp.Size = new System.Drawing.Size(90, 75);
            this.btnCountUp.TabIndex = 2;
            this.btnCountUp.TextHeight = 50;
            this.btnCountUp.TransParent = true;
            this.btnCountUp.Tapped += new System.EventHandler(this.btnCountUp_Tapped);
            // 
            // pnlPoints
            // 
            this.pnlPoints.AutoScroll = true;
            this.pnlPoints.Location = new System.Drawing.Point(0, 120);
            this.pnlPoints.Name = "pnlPoints";
            this.pnlPoints.Size = new System.Drawing.Size(480, 600);
            this.pnlPoints.TransParent = true;
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = TitleBarStyle.BackOK;
            this.titleBar.TabIndex = 1;
            // 
            // btnDeleteMgr 
            // 
            this.btnDeleteMgr.Location = new System.Drawing.Point(394, 725);
            this.btnDeleteMgr.Name = "btnDeleteMgr";
            this.btnDeleteMgr.Size = new System.Drawing.Size(80, 75);
            this.btnDeleteMgr.TabIndex = 3;
            this.btnDeleteMgr.TextHeight = 50;
            this.btnDeleteMgr.TransParent = false;
            this.btnDeleteMgr.Tapped += new System.EventHandler(this.btnDeleteMgr_Tapped);
            // 
            // btnReverse
            // 
            this.btnReverse.Location = new System.Drawing.Point(4, 725);
            this.btnReverse.Name = "btnReverse";
            this.btnReverse.Size = new System.Drawing.Size(80, 75);
            this.btnReverse.TabIndex = 5;
            this.btnReverse.TextHeight = 50;
            this.btnReverse.TransParent = false;
            this.btnReverse.Tapped += new System.EventHandler(this.btnReverse_Tapped);
            // 
            // SetpointsEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.btnDeleteMgr);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.pnlPoints);
            this.Controls.Add(this.btnCountDown);
            this.Controls.Add(this.btnCountUp);
            this.Controls.Add(this.btnCount);
            this.Controls.Add(this.btnReverse);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SetpointsEditForm";
            this.ResumeLayout(false);

		}

		private bool _FormatByDigits = false;
		private string _unitName = "";

		/// <summary>
		/// Pool of point buttons reused across redraws: it only grows, and ShowPoints takes button
		/// k for point k, creating it only when the pool is too short.
		/// </summary>
		private List<ucIndexButton> indexButtonList = new List<ucIndexButton>();

		/// <summary>
		/// Positions in _points checked while in delete mode; cleared whenever delete mode is set
		/// or the list is reversed, since positions stop matching.
		/// </summary>
		private List<int> selectedIndices = new List<int>();
		#region
		/// <summary>
		/// Returns the live list, so a caller's changes affect the form's points directly;
		/// PointArray below returns a copy.
		/// </summary>
		public List<double> PointList
		{
			get
			{
				return _points;
			}
		}
		public double[] PointArray
		{
			get
			{
				return _points.ToArray();
			}
		}
		private List<double> _points = new List<double>();

		private int _pointsCount = 0;
		/// <summary>
		/// Only a changed value takes effect: it discards every current point, including manual
		/// edits, regenerates them with GetTestPoints and redraws.
		/// </summary>
		public int PointsCount
		{
			get
			{
				return _pointsCount;
			}
			set
			{
				if (_pointsCount != value)
				{
					_pointsCount = value;
					_points.Clear();
					_points.AddRange(GetTestPoints(_lrv, _urv, _pointsCount));

					pnlPoints.SuspendLayout();
					ShowPoints(_points, _decimalsOrDigits);
					pnlPoints.ResumeLayout();
				}
			}
		}
		public string Title
		{
			set
			{
				titleBar.Title = value;
			}
		}
		private double _lrv;
		private double _urv;
		private int _decimalsOrDigits;
		private bool _deleteMode = false;
		/// <summary>
		/// Any assignment clears the selection and redraws, so ShowPoints switches the buttons
		/// between index and selection styles; the count and delete buttons are hidden while
		/// deleting.
		/// </summary>
		private bool DeleteMode
		{
			get
			{
				return _deleteMode;
			}
			set
			{
				_deleteMode = value;
				selectedIndices.Clear();
				btnCount.Visible = btnCountDown.Visible = btnCountUp.Visible = btnDeleteMgr.Visible = !value;
				pnlPoints.SuspendLayout();
				ShowPoints(_points, _decimalsOrDigits);
				pnlPoints.ResumeLayout();
			}
		}
		#endregion

		private const int MinPointNumber = 1;
		private const int MaxPointNumber = 16;

		/// <summary>
		/// btnCount.Tag holds the count as a boxed int, which the count handlers read back and the
		/// delete path keeps up to date.
		/// </summary>
		public SetpointsEditForm(double lrv, double urv, string unitName, int decimalsOrDigits, List<double> pointList, bool FormatByDigits)
        {
            InitializeComponent();
            _lrv = lrv;
            _urv = urv;
            _unitName = unitName;
            _decimalsOrDigits = decimalsOrDigits;
            _FormatByDigits = FormatByDigits;
            SuspendLayout();
            titleBar.Style = TitleBarStyle.CancelOK;
            // With DialogResult None the title bar buttons do not close the form by themselves;
            // Cancel_Tapped and RightBtn_Tapped decide.
            titleBar.LeftButton.DialogResult = System.Windows.Forms.DialogResult.None;
            titleBar.RightButton.DialogResult = System.Windows.Forms.DialogResult.None;
            titleBar.LeftButton.Tapped += new EventHandler(Cancel_Tapped);
            titleBar.RightButton.Tapped += new EventHandler(RightBtn_Tapped);
            titleBar.IsShowHome = true;
            btnCountDown.Image = ImagesManager.BottomWhiteButton.PageDown;
            btnCountUp.Image = ImagesManager.BottomWhiteButton.PageUp;
            btnDeleteMgr.Image = ImagesManager.File.File_Delete;
            btnReverse.Image = ImagesManager.BottomWhiteButton.Reset;

            btnCount.Font = ThemesManager.Theme.PVVerySmallFont;
            btnCount.Text = pointList.Count.ToString();
            btnCount.Tag = pointList.Count;

            _points.Clear();
			_points.AddRange(pointList);
            // Assigns the backing field instead of PointsCount, so the given values are kept
            // rather than regenerated.
            _pointsCount = pointList.Count;

            ShowPoints(_points, _decimalsOrDigits);
            ResumeLayout(false);
            ResumeLayout(false);
		}

		/// <summary>
		/// In delete mode Cancel only leaves delete mode; otherwise it cancels the dialog.
		/// </summary>
		private void Cancel_Tapped(object sender, EventArgs e)
		{
			if (DeleteMode)
				DeleteMode = false;
			else
				DialogResult = DialogResult.Cancel;
		}
		private void RightBtn_Tapped(object sender, EventArgs e)
		{
			if (DeleteMode)
			{
				if (selectedIndices.Count > 0)
				{
					if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("AskToDeleteSelectedItems"), StringsManager.GetString("AutoStep_PointsList"),
						MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
					{
						// Descending order keeps later removals valid: for selection {1, 3}, index
						// 3 goes first, then 1; ascending order would remove 1 and then the item
						// that used to be at 4.
						selectedIndices.Sort((x, y) => -x.CompareTo(y));
						for (int i = 0; i < selectedIndices.Count; i++)
							_points.RemoveAt(selectedIndices[i]);
						_pointsCount = _points.Count;
						btnCount.Tag = (object)_points.Count;
						btnCount.Text = _points.Count.ToString();
						DeleteMode = false;
					}
				}
			}
			else
			{
				// OK is ignored while the list is empty.
				if (_points.Count > 0)
					DialogResult = DialogResult.OK;
			}
		}
		/// <summary>
		/// Picks the column width from the point count: up to 6 points give one 320-wide column, up
		/// to 12 give two of 220, more give three of 140. The gap divides the leftover of the
		/// 480-wide panel evenly: for 8 points, (480 - 440) / 3 = 13, so column 1 starts at (13 +
		/// 220) * 1 + 13 = 246, and row r sits at 15 + 75 * r.
		/// </summary>
		private void ShowPoints(List<double> points, int decimalsOrDigits)
		{
			int height = 70;
			int columnNum = 3;
			int width = 140;
			int perColumnNum = points.Count;
			if (perColumnNum <= 6) { width = 320; columnNum = 1; }
			else
			if (perColumnNum <= 12) { width = 220; columnNum = 2; }

			// Clearing detaches every button; only those assigned a Parent below return, so pooled
			// buttons beyond the count stay hidden.
			pnlPoints.Controls.Clear();
			int k = 0;
			int row = 0;
			int col = 0;
			int space = (480 - width * columnNum) / (columnNum + 1);
			int minInterval = 5;
			ucIndexButton btn;
			foreach (double d in points)
			{
				btn = null;

				if (k >= indexButtonList.Count)
				{
					btn = new ucIndexButton();
					btn.Name = string.Format("btnPoint{0}", k);
					btn.Border = true;
					btn.AutoAdjustmentFont = true;
					btn.Tapped += btn_Click;
					indexButtonList.Add(btn);
				}
				else
				{
					btn = indexButtonList[k];
				}
				// The tag carries the point's position, which btn_Click uses to index _points.
				btn.Tag = k;
				btn.Location = new System.Drawing.Point((space + width) * col + space, 15 + (minInterval + height) * row);
				btn.Size = new System.Drawing.Size(width, height);
				btn.IndexText = string.Format("({0})", (k + 1));
				if (_FormatByDigits)
					btn.Text = TextFormat.FormatByDigits(d, decimalsOrDigits, false);
				else
					btn.Text = TextConverter.Format(d, decimalsOrDigits);
				if (DeleteMode)
				{
					btn.ButtonStyle = IndexButtonStyle.Selections;
					btn.Checked = false;
				}
				else
					btn.ButtonStyle = IndexButtonStyle.Index;
				btn.Parent = pnlPoints;
				btn.SetSelectedFeatures(row, col);
				k++;
				row++;
				// After the 6th and 12th point, layout moves to the top of the next column.
				if (k == 6 || k == 12)
				{
					row = 0;
					col++;
				}
			}
		}
		/// <summary>
		/// In delete mode a tap toggles the index in the selection. Otherwise it opens a numeric
		/// popup whose bounds and starting value are rounded the same way the point will be stored.
		/// </summary>
		private void btn_Click(object sender, EventArgs e)
		{
			ucIndexButton btn = sender as ucIndexButton;
			int index = (int)btn.Tag;
			if (DeleteMode)
			{
				if (selectedIndices.Exists(x => x == index))
					selectedIndices.Remove(index);
				else
					selectedIndices.Add(index);
			}
			else
			{
				// When formatting by digits the popup is given a precision of 7 rather than
				// _decimalsOrDigits.
				using (NewNumericBox form = new NewNumericBox(_FormatByDigits ? TextFormat.RoundByDigits(_lrv, _decimalsOrDigits) : Math.Round(_lrv, _decimalsOrDigits),
					_FormatByDigits ? TextFormat.RoundByDigits(_urv, _decimalsOrDigits) : Math.Round(_urv, _decimalsOrDigits), _FormatByDigits ? 7 : _decimalsOrDigits, _unitName))
				{
					form.Title = StringsManager.GetString("Setpoint");
					if (_FormatByDigits)
					{
						form.Value = TextFormat.RoundByDigits(_points[index], _decimalsOrDigits);
					}
					else
					{
						form.Value = Math.Round(_points[index], _decimalsOrDigits);
					}
					// On OK only this point and its button text are updated, without redrawing the
					// panel.
					if (form.ShowDialog() == DialogResult.OK)
					{
						if (_FormatByDigits)
						{
							_points[index] = TextFormat.RoundByDigits(form.Value, _decimalsOrDigits);
							btn.Text = TextFormat.FormatByDigits(_points[index], _decimalsOrDigits, false);
						}
						else
						{
							_points[index] = Math.Round(form.Value, _decimalsOrDigits);
							btn.Text = TextConverter.Format(_points[index], _decimalsOrDigits);
						}
					}
				}
			}
		}
		/// <summary>
		/// Past MaxPointNumber it beeps and changes nothing; otherwise PointsCount regenerates all
		/// points.
		/// </summary>
		private void btnCountUp_Tapped(object sender, EventArgs e)
		{
			int num = (int)btnCount.Tag;
			if (num >= MaxPointNumber)
			{
				Sound.Error();
				return;
			}
			num++;
			btnCount.Tag = num;
			btnCount.Text = num.ToString();
			PointsCount = num;
		}
		private void btnCount_Tapped(object sender, EventArgs e)
		{
			// The popup limits the count to MinPointNumber..MaxPointNumber with no decimals.
			using (NewNumericBox form = new NewNumericBox(MinPointNumber, MaxPointNumber, 0, null))
			{
				form.Style = TextStyle.Big;
				form.Value = (int)btnCount.Tag;
				form.Title = StringsManager.GetString("AutoStep_PointsCount");
				if (form.ShowDialog() == DialogResult.OK)
				{
					int num = (int)form.Value;
					btnCount.Text = num.ToString();
					btnCount.Tag = num;
					PointsCount = num;
				}
			}
		}
		/// <summary>
		/// At MinPointNumber it beeps and changes nothing, so the count never drops below 1 this
		/// way.
		/// </summary>
		private void btnCountDown_Tapped(object sender, EventArgs e)
		{
			int num = (int)btnCount.Tag;
			if (num <= MinPointNumber)
			{
				Sound.Error();
				return;
			}
			num--;
			btnCount.Tag = num;
			btnCount.Text = num.ToString();
			PointsCount = num;
		}
		/// <summary>
		/// Reverses in place, so the first and last values swap positions and numbering.
		/// </summary>
		private void btnReverse_Tapped(object sender, EventArgs e)
		{
			_points.Reverse();
			selectedIndices.Clear();
			pnlPoints.SuspendLayout();
			ShowPoints(_points, _decimalsOrDigits);
			pnlPoints.ResumeLayout();
		}

		private void btnDeleteMgr_Tapped(object sender, EventArgs e)
		{
			DeleteMode = true;
		}

		/// <summary>
		/// Returns count values spaced evenly from lrv to urv inclusive: lrv 0, urv 100, count 5
		/// gives a step of 25 and 0, 25, 50, 75, 100. A count of 1 gives only lrv, and a count of 0
		/// gives an empty list because the loop never runs.
		/// </summary>
		private List<double> GetTestPoints(double lrv, double urv, int count)
		{
			List<double> points = new List<double>();
			if (count == 1)
				points.Add(lrv);
			else
			{
				double diff = (urv - lrv) / (count - 1);

				for (int i = 0; i < count; i++)
				{
					double p = lrv + i * diff;
					points.Add(p);
				}
			}
			return points;
		}
	}

}
