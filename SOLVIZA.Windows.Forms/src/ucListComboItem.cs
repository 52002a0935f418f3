/*
 * A touch-screen combo row that paints a caption on the left, the currently selected option text
 * in the middle and an optional arrow image at the right edge. A tap opens a nested popup form
 * listing one radio item per option, placed under the control or flipped above it when space below
 * is short. Picking an item in the popup writes SelectedIndex back to this control and raises
 * OnOptionsSelectedChanged. Option texts either come from a plain array or are looked up by
 * localization keywords on every read. The popup form is cached in OptionsForm and dropped
 * whenever the option list changes, so the next tap rebuilds it.
 */
namespace SOLVIZA.Windows.Forms
{
	using System.Diagnostics.CodeAnalysis;
	using System;
	using System.Drawing;
	using SOLVIZA.Resources;
	using XmasCE.OS;

	using System.Windows.Forms;
    using System.Drawing.Drawing2D;

	public class ucListComboItem : ucBaseControl
	{
		public event OnOptionsSelectedChangedHandler OnOptionsSelectedChanged;

		/// <summary>
		/// Arrow image drawn at the right edge while TailImageVisible is true; OnPaint skips it if
		/// the theme returns null.
		/// </summary>
		Image _tailImage = ImagesManager.General.DetailArrow;
		bool _TailImageVisible = true;
		public bool TailImageVisible
		{
			get { return _TailImageVisible; }
			set { _TailImageVisible = value; }
		}

		object bindingObject = null;
		public object BindingObject
		{
			get { return bindingObject; }
			set
			{
				bindingObject = value;
			}
		}

		/// <summary>
		/// Methods named ShouldSerializeX follow the Windows Forms designer convention: they decide
		/// whether property X is written into designer code, and those returning false keep the
		/// property out entirely.
		/// </summary>
		bool ShouldSerializeBindingObject()
		{
			return (BindingObject != null);
		}

		bool active = false;
		/// <summary>
		/// 获取或设置指定控件是否为活动状态（如鼠标按下）
		/// </summary>
		public bool Active
		{
			get { return active; }

			set
			{
				// Painting is skipped while the popup is open because OnPaint then uses the active
				// colour regardless of this flag.
				if (active != value)
				{
					active = value;
					if (!IsDropDowning)
					{
						Refresh();
					}
				}
			}
		}

		bool ShouldSerializeActive()
		{
			return false;
		}

		Color borderColor = ThemesManager.Theme.LineClr;
		public Color BorderColor
		{
			get { return borderColor; }
			set { borderColor = value; }
		}

		bool ShouldSerializeBorderColor()
		{
			return false;
		}

		bool topBorder = false;
		public bool TopBorder
		{
			get { return topBorder; }
			set { topBorder = value; }
		}

		bool ShouldSerializeTopBorder()
		{
			return false;
		}

		bool _BottomBorder = true;
		/// <summary>
		/// 获取和设置底部显示边框
		/// </summary>
		public bool BottomBorder
		{
			get { return _BottomBorder; }
			set { _BottomBorder = value; }
		}

		bool ShouldSerializeBottomBorder()
		{
			return false;
		}

		bool _LeftBorder = true;
		/// <summary>
		/// 获取和设置左侧显示边框
		/// </summary>
		public bool LeftBorder
		{
			get { return _LeftBorder; }
			set { _LeftBorder = value; }
		}

		bool ShouldSerializeLeftBorder()
		{
			return false;
		}

		bool _RightBorder = false;
		/// <summary>
		/// 获取和设置右侧显示边框
		/// </summary>
		public bool RightBorder
		{
			get { return _RightBorder; }
			set { _RightBorder = value; }
		}

		bool ShouldSerializeRightBorder()
		{
			return false;
		}

		Font textFont = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);
		bool ShouldSerializeFont()
		{
			// Compares against the bold 16-point font set in the constructor, so only a changed
			// font is persisted.
			return !Font.Name.Equals("Lucida Sans Unicode") || Font.Size != 16 || Font.Style != FontStyle.Bold;
		}

		/// <summary>
		/// 获取或设置指定控件的字体
		/// </summary>
		public Font TextFont
		{
			get { return textFont; }
			set
			{
				// Assignments are ignored in design mode; at run time the replaced font is
				// disposed unless it is one of the theme's shared static fonts, which other
				// controls may still be using.
				if ((!IsDesignMode) &&
					(textFont != value))
				{

					Font old = textFont;
					textFont = value;

					if (old != null && 
						!ThemesManager.Theme.StaticFontList.Contains(old))
					{
						old.Dispose();
						old = null;
					}

				}
			}
		}

		bool ShouldSerializeTextFont()
		{
			return !textFont.Name.Equals("Lucida Sans Unicode") || textFont.Size != 16 || textFont.Style != FontStyle.Bold;
		}

		string headText = null;
		/// <summary>
		/// 获取和设置指定控件显示的头文本
		/// </summary>
		public string HeadText
		{
			get 
			{
				// A non-empty keyword wins: its looked-up string is returned, and the stored
				// headText is only a fallback when the keyword is empty or the lookup yields an
				// empty string.
				if (!string.IsNullOrEmpty(LocalizableHeadTextKeyword))
				{
					var str = StringsManager.GetString(LocalizableHeadTextKeyword);
					if (!string.IsNullOrEmpty(str))
						return str;
				}
				return headText;
			}
			set { headText = value; }
		}

		bool ShouldSerializeHeadText()
		{
			return !string.IsNullOrEmpty(HeadText);
		}

        /// <summary>
        /// 获取和设置本地化文本显示关键字（不支持 Unicode 应用）
        /// </summary>
		string localHeadTextKeyword = string.Empty;
		public string LocalizableHeadTextKeyword
		{
			get { return localHeadTextKeyword; }
			// Repaints at once, because HeadText is resolved from the keyword on every paint.
			set { localHeadTextKeyword = value; Refresh(); }
		}

		bool ShouldSerializeLocalizableTextKeyword()
		{
			return !string.IsNullOrEmpty(LocalizableHeadTextKeyword);
		}

		Alignment headTextAlignment = Alignment.MiddleRight;
		/// <summary>
		/// 获取和设置文本显示位置
		/// </summary>
		public Alignment HeadTextAlignment
		{
			get { return headTextAlignment; }
			set { headTextAlignment = value; }
		}

		bool ShouldSerializeHeadTextAlignment()
		{
			return (HeadTextAlignment != Alignment.MiddleRight);
		}

		int headTextPaddingRight = 5;
		/// <summary>
		/// 获取和设置文本右侧的边距
		/// </summary>
		public int HeadTextPaddingRight
		{
			get { return headTextPaddingRight; }
			set { headTextPaddingRight = value; }
		}

		bool ShouldSerializeHeadTextPaddingRight()
		{
			return false;
		}

		int headTextWidth = 200;
		/// <summary>
		/// 获取和设置标题区域的宽度
		/// </summary>
		public int HeadTextWidth
		{
			get { return headTextWidth; }
			set { headTextWidth = value; }
		}

		bool ShouldSerializeHeadTextWidth()
		{
			return (headTextWidth != 200);
		}

		bool autoAdjustmentFont = true;
		/// <summary>
		/// 控件显示暂时不支持自适应字体。
		/// </summary>
		public bool AutoAdjustmentFont
		{
			get { return autoAdjustmentFont; }
			set { autoAdjustmentFont = value; }
		}

		bool ShouldSerializeAutoAdjustmentFont()
		{
			return !autoAdjustmentFont;
		}
		Color tailTextColor = ThemesManager.Theme.ListComboItemTailTextClor;
		/// <summary>
		/// 获取和设置尾文本的颜色
		/// </summary>
		public Color TailTextColor
		{
			get { return tailTextColor; }
			set { tailTextColor = value; }
		}

		bool ShouldSerializeTailTextColor()
		{
			return false;
		}

		int _OptionsCount;
		public int OptionsCount
		{
			get { return _OptionsCount; }
			private set { _OptionsCount = value; }
		}

		string[] _OptionTexts = null;
		public string[] OptionsTexts
		{
			get
			{
				// With non-empty keywords set, the texts are looked up again on every read, so a language
				// change shows on the next paint. OptionsCount is not touched here.
				if (LocalizeableOptionsTextKeywords == null || LocalizeableOptionsTextKeywords.Length == 0)
					return _OptionTexts;
				else
				{
					// Rebuilds the array on each read: one entry per keyword, with an empty string
					// for any null or empty keyword.
					_OptionTexts = new string[LocalizeableOptionsTextKeywords.Length];
					for (int i = 0; i < LocalizeableOptionsTextKeywords.Length && i < _OptionTexts.Length; i++)
					{
						if (!string.IsNullOrEmpty(LocalizeableOptionsTextKeywords[i]))
							_OptionTexts[i] = StringsManager.GetString(LocalizeableOptionsTextKeywords[i]);
						else
							_OptionTexts[i] = string.Empty;
					}
					return _OptionTexts;
				}
			}
			set
			{
				_OptionTexts = value;
				if (_OptionTexts != null)
				{
					// A non-null list resets OptionsCount and closes any cached popup so it is
					// rebuilt with the new items on the next tap; assigning null leaves
					// OptionsCount as it was.
					OptionsCount = _OptionTexts.Length;
					CloseComboOptions();
				}
			}
		}

		bool ShouldSerializeOptionTexts()
		{
			return (_OptionTexts != null);
		}

        string[] _LocalizableOptionsTextKeywords = null;
        public string[] LocalizeableOptionsTextKeywords
        {
            get { return _LocalizableOptionsTextKeywords; }
            set
            {
                _LocalizableOptionsTextKeywords = value;
                // Null or empty keyword arrays leave the current texts untouched; otherwise the
                // texts are resolved once and routed through OptionsTexts so OptionsCount and the
                // popup reset follow.
                if (_LocalizableOptionsTextKeywords != null && _LocalizableOptionsTextKeywords.Length > 0)
                {
                    var strs = new String[_LocalizableOptionsTextKeywords.Length];
                    for (int i = 0; i < LocalizeableOptionsTextKeywords.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(LocalizeableOptionsTextKeywords[i]))
                            strs[i] = StringsManager.GetString(LocalizeableOptionsTextKeywords[i]);
                        else
                            strs[i] = string.Empty;
                    }
                    OptionsTexts = strs;
                }
            }
        }

		Color optionTextBackColor = ThemesManager.Theme.ListComboItemOptionsBackColor;
		public Color OptionTextBackColor
		{
			get { return optionTextBackColor; }
			set { optionTextBackColor = value; }
		}

		bool ShouldSerializeOptionTextBackColor()
		{
			return false;
		}

		Alignment alignment = Alignment.MiddleLeft;
		public Alignment Alignment
		{
			get { return alignment; }
			set { alignment = value; }
		}

		bool ShouldSerializeAlignment()
		{
			return (this.Alignment != Alignment.MiddleLeft);
		}

		Image[] _OptionImages = null;
		public Image[] OptionImages
		{
			get { return _OptionImages; }
			set { _OptionImages = value; }
		}

		bool ShouldSerializeOptionImages()
		{
		    return _OptionImages != null;
		}

		int _SelectedIndex = 0;
		/// <summary>
		/// 索引号必须在指定范围之间
		/// </summary>
		public int SelectedIndex
		{
			get { return _SelectedIndex; }
			set
			{
				// Values outside 0..OptionsCount-1 or equal to the current index are ignored
				// silently; with three options, setting 3 or -1 does nothing. This setter never
				// raises OnOptionsSelectedChanged; only a tap in the popup does.
				if (value < OptionsCount &&
					value >= 0 &&
					_SelectedIndex != value)
				{
					_SelectedIndex = value;
					// Hidden controls skip the repaint; the new index still shows on their next
					// paint.
					if (Visible)
						Refresh();
				}
			}
		}

		bool ShouldSerializeSelectedIndex()
		{
			return false;
		}

		bool isEllipsis = false;
		/// <summary>
		/// 控件的各选项是否调整为显示省略号
		/// </summary>
		public bool IsEllipsis
		{
			get { return isEllipsis; }
			set { isEllipsis = value; }
		}

		bool ShouldSerializeIsEllipsis()
		{
			return isEllipsis;
		}

		int _OptionsPaddingLeft = 15;
		public int OptionsPaddingLeft
		{
			get { return _OptionsPaddingLeft; }
			set { _OptionsPaddingLeft = value; }
		}

		bool ShouldSerializeOptionsPaddingLeft()
		{
			return (_OptionsPaddingLeft != 15);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// Setting OptionsTexts to null here does not close the popup, since that
					// setter only closes on a non-null list; the CloseComboOptions call below
					// covers it.
					bindingObject = null;
					OptionImages = null;
					headText = string.Empty;
					OptionsTexts = null;
					LocalizableHeadTextKeyword = string.Empty;
					if (!IsDesignMode &&
						textFont != null &&
						!ThemesManager.Theme.StaticFontList.Contains(textFont))
					{
						// Shared theme fonts are left alone so other controls keep a usable font.
						textFont.Dispose();
						textFont = null;
					}
					CloseComboOptions();
				}
			}
			catch { }
			finally
			{
				base.Dispose(disposing);
			}
		}

		bool _IsDropDowning = false;
		bool IsDropDowning
		{
			get { return _IsDropDowning; }
			set
			{
				bool needRefresh = false;
				if (_IsDropDowning != value)
				{
					// Reads the old value, so this branch runs only when the drop-down closes.
					// Active = false does not repaint there because IsDropDowning is still true at
					// that moment, so the explicit Refresh after the flag is cleared redraws the
					// control in its normal colours.
					if (IsDropDowning)
					{
						Active = false;
						needRefresh = true;
					}
					_IsDropDowning = value;
					if (needRefresh)
					{
						Refresh();
					}
				}
			}
		}

		/// <summary>
		/// Cached popup, created lazily by ShowComboOptions and cleared by CloseComboOptions or by
		/// a tap on an item.
		/// </summary>
		ListComboOptionsForm OptionsForm = null;

		/// <summary>
		/// Static, so the theme colour is read once for all instances and later theme changes do
		/// not affect it.
		/// </summary>
		private static System.Drawing.Color SelectedBorderColor = ThemesManager.Theme.LabelBoxSelectedBorderClr;

		public ucListComboItem()
		{
			base.SuspendLayout();
			base.Size = new Size(370, 55);
			BackColor = ThemesManager.Theme.WorkspaceBackClr;
			BorderColor = ThemesManager.Theme.LineClr;
			ForeColor = ThemesManager.Theme.ListComboItemForeClr;
			// Matches the default that ShouldSerializeFont compares against.
			Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
			TailImageVisible = true;
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Left empty because OnPaint clears and copies a full-size bitmap over the whole client
		/// area.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{

		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Everything is drawn into an off-screen bitmap first and copied in one DrawImage call
			// at the end.
			Bitmap bmp = new Bitmap(this.Width, this.Height);
			Graphics g = Graphics.FromImage(bmp);

			// For the default 370 by 55 control with HeadTextWidth 200 and padding 5, the caption
			// box starts at x = 8 and is 195 wide; the option box starts at 200 + 15 = 215 and is
			// 370 - 200 - 15 - 7 - 8 = 140 wide.
			Rectangle captionRect = new Rectangle(0 + 8, 0, HeadTextWidth - HeadTextPaddingRight, this.Height);
			Rectangle optionsRect = new Rectangle(HeadTextWidth + OptionsPaddingLeft, 0, this.Width - HeadTextWidth - OptionsPaddingLeft - 7 - 8, this.Height);

			if (IsDropDowning)
			{
				// While the popup is open the row keeps the active colour whatever Active says.
				g.Clear(ThemesManager.Theme.ButtonActivedBackClr);
			}
			else
			{
				g.Clear(Active ? ThemesManager.Theme.ButtonActivedBackClr : this.BackColor);
			}

			int bounds_left = 0;
			if (_tailImage != null && TailImageVisible)
			{
				//draw tail arrow
				bounds_left = Width - 1 - _tailImage.Width;
				//画箭头
				Rectangle detail_rect = new Rectangle(bounds_left, (Height - _tailImage.Height) / 2, _tailImage.Width, _tailImage.Height);
				GraphicsHelper.DrawImageWithDefaultColorKey(g, _tailImage, detail_rect, new Rectangle(0, 0, _tailImage.Width, _tailImage.Height));
				bounds_left -= 7;
			}

			#region draw head text
			string drawS = HeadText;
			if (!string.IsNullOrEmpty(drawS))
			{
				HorizontalAlignment horiAlign = GraphicsHelper.HorizonAlign(HeadTextAlignment);
				VerticalAlignment vertialign = GraphicsHelper.VerticalAlign(HeadTextAlignment);
				// DT_NOPREFIX | DT_END_ELLIPSIS | DT_WORD_ELLIPSIS
				int format = 0x48800;
				if (horiAlign == HorizontalAlignment.Left)
					format |= NativeConstant.DT_LEFT;
				else if (horiAlign == HorizontalAlignment.Right)
					format |= NativeConstant.DT_RIGHT;
				else //center
					format |= NativeConstant.DT_CENTER;
				if (vertialign == VerticalAlignment.Middle)
					format |= NativeConstant.DT_VCENTER;
				else if (vertialign == VerticalAlignment.Top)
					format |= NativeConstant.DT_TOP;
				else
					format |= NativeConstant.DT_BOTTOM;

				XmasCE.OS.Native.DrawText(g, drawS, Font, ForeColor, captionRect, format);

			}
			#endregion

			#region draw options text
			string[] texts = OptionsTexts;
			string optionsS = string.Empty;
			// Guards the array index against SelectedIndex running past a keyword list shorter
			// than the stored OptionsCount.
			if (texts != null && SelectedIndex < texts.Length)
				optionsS = texts[SelectedIndex];
			if (!string.IsNullOrEmpty(optionsS))
			{
				var ss = g.MeasureString(optionsS, TextFont);
				// The ellipsis path draws through the native text call with the same flag set as
				// the caption; otherwise the helper draws the text using the Alignment property.
				if (isEllipsis)
				{
					HorizontalAlignment horiAlign = GraphicsHelper.HorizonAlign(this.Alignment);
					VerticalAlignment vertialign = GraphicsHelper.VerticalAlign(this.Alignment);
					// DT_NOPREFIX | DT_END_ELLIPSIS | DT_WORD_ELLIPSIS
					int format = 0x48800;
					if (horiAlign == HorizontalAlignment.Left)
						format |= NativeConstant.DT_LEFT;
					else if (horiAlign == HorizontalAlignment.Right)
						format |= NativeConstant.DT_RIGHT;
					else //center
						format |= NativeConstant.DT_CENTER;
					if (vertialign == VerticalAlignment.Middle)
						format |= NativeConstant.DT_VCENTER;
					else if (vertialign == VerticalAlignment.Top)
						format |= NativeConstant.DT_TOP;
					else
						format |= NativeConstant.DT_BOTTOM;

					// Disabled controls draw the option text in the theme's fore colour instead of
					// TailTextColor.
					XmasCE.OS.Native.DrawText(g, optionsS, TextFont, Enabled ? TailTextColor : ThemesManager.Theme.ListComboItemForeClr, optionsRect, format);
				}
				else
				{
					GraphicsHelper.DrawString(g, optionsS, TextFont, Enabled ? TailTextColor : ThemesManager.Theme.ListComboItemForeClr, optionsRect, this.Alignment, true);
				}
			}
			#endregion

			#region draw border
			if (IsDesignMode)
			{
				Pen p = new Pen(BorderColor, 1);
				// In design mode the top and bottom lines are always drawn, ignoring TopBorder and
				// BottomBorder.
				g.DrawLine(p, 0, 0, Width, 0);
				g.DrawLine(p, 0, Height - 1, Width, Height - 1);
				if (LeftBorder)
				{
					g.DrawLine(p, 0, 0, 0, Height);
				}
				if (RightBorder)
				{
					g.DrawLine(p, Width - 1, 0, Width - 1, Height);
				}
				p.Dispose();
			}
			else
			{
				Pen p = new Pen(BorderColor, 1);
				if (TopBorder)
				{
					g.DrawLine(p, 0, 0, Width, 0);
				}
				if (BottomBorder)
				{
					g.DrawLine(p, 0, Height - 1, Width, Height - 1);
				}
				if (LeftBorder)
				{
					g.DrawLine(p, 0, 0, 0, Height);
				}
				if (RightBorder)
				{
					g.DrawLine(p, Width - 1, 0, Width - 1, Height);
				}
				p.Dispose();
			}
			#endregion

			// The rounded selection frame is inset by one pixel on each side and hidden while the
			// popup is open.
			if (Selected && !IsDropDowning)
			{
				GraphicsHelper.DrawHollowRoundRectangle(g, DashStyle.Solid, 2, SelectedBorderColor, new Rectangle(ClientRectangle.X + 1, ClientRectangle.Y + 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2),24,24);
			}

			e.Graphics.DrawImage(bmp, 0, 0);

			g.Dispose();
			bmp.Dispose();

		}

		protected override void OnTap(GestureEventArgs e)
		{
			if (Enabled && !Locked)
			{
				Utils.TouchingSound();
				// Setting the flag before showing the popup keeps the row in the active colour for
				// the whole time the popup is open; OnDeactivate on the popup clears it.
				IsDropDowning = true;
				ShowComboOptions();
			}
		}

		private void ShowComboOptions()
		{
			// An existing popup is shown again as is; a fresh one is built only after
			// CloseComboOptions or an item tap has cleared the reference.
			if (OptionsForm == null)
				OptionsForm = new ListComboOptionsForm(this);
			OptionsForm.Show(this);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (Enabled && !Locked)
			{
				// Active drives the pressed background in OnPaint; the base handler is called only
				// when the control is enabled and not locked.
				Active = true;
				base.OnMouseDown(e);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (Enabled && !Locked)
			{
				Active = false;
				base.OnMouseUp(e);
			}
		}

		protected override void OnHold(GestureEventArgs e)
		{
			// Unlike tap and mouse handling, a hold checks only Locked, not Enabled.
			if (!Locked)
			{
				Utils.TouchingSound();
				Active = true;
				base.OnHold(e);
			}
		}

		void CloseComboOptions()
		{
			try
			{
				if (OptionsForm != null)
				{
					OptionsForm.Close();
				}
			}
			catch { }
			finally
			{
				// The reference is cleared even if Close throws, so the next tap always builds a
				// fresh popup.
				OptionsForm = null;
			}
		}

		/// <summary>
		/// Popup listing one radio item per option, sized from the owning control and positioned in
		/// screen coordinates when it is constructed.
		/// </summary>
		class ListComboOptionsForm : ucPopupForm
		{
			ucListComboItem ListComboItem { get; set; }
			int ItemHeight { get; set; }
			int ItemWidth { get; set; }
			int BorderWidth { get; set; }

			public ListComboOptionsForm(ucListComboItem listComboItem)
			{
				ListComboItem = listComboItem;
				ItemHeight = 55;
				ItemWidth = ListComboItem.Width - ListComboItem.HeadTextWidth;
				BorderWidth = 2;
				this.ForeColor = ThemesManager.Theme.ListComboItemOptionsForeColor;
				this.BackColor = ThemesManager.Theme.ListComboItemOptionsBackColor;

				// Three options give a height of 3 × 55 + 2 = 167; the width is the owner's width
				// minus HeadTextWidth plus two borders, for example 370 - 200 + 4 = 174.
				Height = ListComboItem.OptionsCount * ItemHeight + BorderWidth;
				Width = ItemWidth + 2 * BorderWidth;

				// Right-aligns the popup with the owner: with the numbers above, locDisplace is
				// 370 - 174 = 196. A popup wider than the owner is clamped to the owner's left
				// edge.
				int locDisplace = ListComboItem.Width - Width;
				Point controlPoint = ListComboItem.PointToScreen(new Point(locDisplace < 0 ? 0 : locDisplace, ListComboItem.Height));

				//暂时解决Form.Location不能在Show方法之前进行先设置
				//因为Form.Location的属性赋值较慢，设置这个属性之后会影响后面的代码执行效率
				//重而用户会感觉到窗体在某个受限区域显示之后再跳转到鼠标点击的区域
				int tempoY = 0;

				if (!this.Location.Equals(controlPoint))
				{
					int realBottomHeight = Utils.ScreenRectangle.Height - controlPoint.Y;
					// The popup flips above the control only when the space below is both too
					// small and smaller than the space above the control's top. It is then placed
					// at the control's top minus its own height, and the items shift down by
					// BorderWidth.
					if (realBottomHeight < this.Height && realBottomHeight < controlPoint.Y - ListComboItem.Height)
					{
						controlPoint.Y = controlPoint.Y - ListComboItem.Height - this.Height;
						tempoY = BorderWidth;
					}

					this.Location = controlPoint;
				}

				Point pointUpWard = ListComboItem.PointToScreen(new Point(locDisplace < 0 ? 0 : locDisplace, ListComboItem.Height));
				// If the popup still overflows below and is taller than the space above the drop
				// point less 60 pixels, it is pinned at y = 62.
				if (this.Height > Utils.ScreenRectangle.Height - controlPoint.Y && this.Height >pointUpWard.Y - 60)
					this.Location = new Point(this.Location.X, 62);

				for (int i = 0; i < ListComboItem.OptionsCount; i++)
				{
					ucRadioItem item = new ucRadioItem();
					// Tag stores the option index that item_Tapped reads back.
					item.Tag = i;
					item.Tapped += new EventHandler(item_Tapped);
					item.Size = new Size(ItemWidth, ItemHeight);
					item.Location = new Point(BorderWidth, i * ItemHeight + tempoY);
					string[] optionTexts = ListComboItem.OptionsTexts;
					item.Text = optionTexts != null ? optionTexts[i] : string.Empty;
					item.BorderWidth = 1;
					if (i == ListComboItem.SelectedIndex)
						item.Checked = true;
					else
						item.Checked = false;

					item.BorderColor = ThemesManager.Theme.ListComboItemOptionsSeparateLineColor;
					item.TextAlignment = Alignment.MiddleLeft;
					// The last item drops its separator border so it does not double the popup's
					// outer border.
					if (i == ListComboItem.OptionsCount - 1)
					{
						item.Border = false;
					}
					item.SetSelectedFeatures(i, 0);
					item.Parent = this;
				}
			}

			void item_Tapped(object sender, EventArgs e)
			{
				ucRadioItem selectedRadioItem = sender as ucRadioItem;
				int selectedIndex = (int)selectedRadioItem.Tag;
				if (selectedIndex != ListComboItem.SelectedIndex)
				{
					ListComboItem.SelectedIndex = selectedIndex;
					// The event is raised with the popup form as sender, and only when the index
					// actually changed.
					if (ListComboItem.OnOptionsSelectedChanged != null)
						ListComboItem.OnOptionsSelectedChanged(this, EventArgs.Empty);
				}
				base.Close();
				// Clearing the cached reference makes the next tap construct a new popup.
				ListComboItem.OptionsForm = null;
			}

			protected override void OnDeactivate(EventArgs e)
			{
				// Losing activation ends the drop-down state, which repaints the owner in its
				// normal colours.
				ListComboItem.IsDropDowning = false;
				base.OnDeactivate(e);
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				Bitmap bmp = new Bitmap(Width, Height);
				Graphics g = Graphics.FromImage(bmp);

				g.Clear(this.BackColor);

				// The border pen uses BorderWidth, the same 2 pixels the constructor reserves
				// around the items.
				Pen p = new Pen(ThemesManager.Theme.ListComboItemOptionsBorderColor, BorderWidth);
				GraphicsHelper.DrawRectangle(g, p, ClientRectangle);
				p.Dispose();

				e.Graphics.DrawImage(bmp, 0, 0);
				bmp.Dispose();
				g.Dispose();
			}

			protected override bool ProcessKeyUp(XKeyEventArgs e)
			{
				bool isProcessed = false;
				if (Selection != null)
				{
					// The current selection gets the key first; only unhandled keys reach the
					// Escape handling and the base form.
					isProcessed = Selection.ProcessKeyUp(e);
				}
				if (!isProcessed)
				{
					switch (e.KeyCode)
					{
						case System.Windows.Forms.Keys.Escape:
							if (Selection != null)
							{
								Selection = null;
							}
							else
							{
								// Escape hides rather than closes the form, so OptionsForm stays
								// set and the same popup is shown again on the next tap.
								this.Hide();
								Utils.TouchEnabled = true;
							}
							isProcessed = true;
							break;
						default:
							break;
					}
				}
				if (!isProcessed)
				{
					base.ProcessKeyUp(e);
				}
				// Always reports the key as handled, whichever branch ran.
				return true;
			}
		}
	}
}
