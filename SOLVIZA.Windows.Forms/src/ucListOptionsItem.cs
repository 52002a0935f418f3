/*
 * Draws a settings row with a head text or image on the left, and on the right either two to four
 * tappable option cells or a read-only view of the selected option's text or image, depending on
 * ItemStyle. ResetDestRects builds the option cell rectangles in _DestRects whenever the control
 * is resized or OptionCount changes. Painting, tap hit-testing and keyboard Enter all read that
 * array. A tap goes through OnTap, then GetOption, then DrawOption, then the SelectedIndex setter,
 * and finally raises OnOptionsSelectedChanged. Key presses move a separate highlight,
 * _KeyboardSelectedIndex, which DrawEditOptions outlines. Option and head texts come from
 * localization keywords when those are set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;

using SOLVIZA.Resources;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Windows.Drawing;

namespace SOLVIZA.Windows.Forms
{
	/// <summary>
	/// Summary description for ucListOptionsItem.
	/// </summary>
	[System.ComponentModel.Designer("SOLVIZA.CE.Design.XmasControlDesigner, XDesign", typeof(System.ComponentModel.Design.IDesigner))]
	public class ucListOptionsItem : ucBaseControl
	{
		#region Static Properties
		/// <summary>
		/// Each option cell is 50 px high and 110 px wide, and the rightmost cell stops 6 px short
		/// of the right edge.
		/// </summary>
		private const int DefaultHeight = 50;
		private const int TwoDefaultWidth = 110;
		private const int DefaultWidth = 110;
		private const int MarginRight = 6;

		/// <summary>
		/// Background pieces are indexed by option position: left cap, middles, right cap. In the
		/// four-option set the same middle image fills both inner cells.
		/// </summary>
		private static Image[] FourOptionImages = new Image[4] { ImagesManager.Window.ListOptionsItem_Left, ImagesManager.Window.ListOptionsItem_Middle, ImagesManager.Window.ListOptionsItem_Middle, ImagesManager.Window.ListOptionsItem_Right };
		private static Image[] FourOptionActiveImages = new Image[4] { ImagesManager.Window.ListOptionsItem_LeftActive, ImagesManager.Window.ListOptionsItem_MiddleActive, ImagesManager.Window.ListOptionsItem_MiddleActive, ImagesManager.Window.ListOptionsItem_RightActive };
		private static Image[] ThreeOptionImages = new Image[3] { ImagesManager.Window.ListOptionsItem_Left, ImagesManager.Window.ListOptionsItem_Middle, ImagesManager.Window.ListOptionsItem_Right };
		private static Image[] ThreeOptionActiveImages = new Image[3] { ImagesManager.Window.ListOptionsItem_LeftActive, ImagesManager.Window.ListOptionsItem_MiddleActive, ImagesManager.Window.ListOptionsItem_RightActive };
		private static Image[] TwoOptionImages = new Image[2] { ImagesManager.Window.ListOptionsItem_Left, ImagesManager.Window.ListOptionsItem_Right };
		private static Image[] TwoOptionActiveImages = new Image[2] { ImagesManager.Window.ListOptionsItem_LeftActive, ImagesManager.Window.ListOptionsItem_RightActive };

		#endregion

		#region Event

		/// <summary>
		/// Raised only from OnTap, and only when the tapped option differs from the current
		/// SelectedIndex. Setting SelectedIndex in code does not raise it.
		/// </summary>
		[Description("value: ucListOptionsItem "), Category("Changed")]
		public event OnOptionsSelectedChangedHandler OnOptionsSelectedChanged;

		#endregion

		#region Properties

		#region BindingObject

		private object bindingObject = null;
		[Description("Binding a object."), Category("Appearance")]
		public object BindingObject
		{
			get
			{
				return this.bindingObject;
			}
			set
			{
				this.bindingObject = value;
			}
		}
		/// <summary>
		/// Each ShouldSerializeX method tells the designer whether to write property X. The
		/// property is written only when the method returns true.
		/// </summary>
		private bool ShouldSerializeBindingObject()
		{
			return this.BindingObject != null;
		}
		#endregion

		#region Border
		private bool border = false;
		/// <summary>
		/// Get or set whether list border is to be visible.
		/// </summary>
		[Description("Get or set whether list border is to be visible."), Category("Appearance")]
		public bool Border
		{
			get
			{
				return this.border;
			}
			set
			{
				border = value;
			}
		}
		#endregion
		
		#region BorderWidth
		private bool ShouldSerializeBorder()
		{
			return this.border;
		}
		private int borderWidth = 1;
		/// <summary>
		/// Gets or sets the width of the border.
		/// </summary>
		/// <value>The width of the border.</value>
		[
		Description("Gets or sets the width of the border."),
		Category("Appearance")
		]
		public int BorderWidth
		{
			get
			{
				return borderWidth;
			}

			set
			{
				borderWidth = value;
			}
		}

		#endregion
	
		#region BorderColor
		private bool ShouldSerializeBorderWidth()
		{
			return this.BorderWidth != 1;
		}
		private Color borderColor = ThemesManager.Theme.ListOptItemBorderClr;
		/// <summary>
		/// Gets or sets the color of the border.
		/// </summary>
		/// <value>The color of the border.</value>
		[
		Description("Gets or sets the color of the border."),
		Category("Appearance")
		]
		public Color BorderColor
		{
			get
			{
				return borderColor;
			}

			set
			{
				borderColor = value;
			}
		}
		#endregion

		#region TopBorder
		private bool ShouldSerializeBorderColor()
		{
			return this.borderColor != ThemesManager.Theme.ListOptItemBorderClr;
		}
		private bool topBorder = false;
		/// <summary>
		/// Gets or sets whether the top border is visible.
		/// </summary>
		/// <value>Whether the top border is visible.</value>
		[
		Description("Gets or sets whether the top border is visible."),
		Category("Appearance")
		]
		public bool TopBorder
		{
			get
			{
				return topBorder;
			}
			set
			{
				topBorder = value;
			}
		}
		#endregion

		#region ItemStyle
		private bool ShouldSerializeTopBorder()
		{
			return this.topBorder;
		}
		private ListOptionsItemStyle _ItemSytle = ListOptionsItemStyle.TextEdit;
		/// <summary>
		/// Get or set item style.
		/// </summary>
		[
		Description("Get or set the list options item style."),
		Category("Appearance"),
		DefaultValue(ListOptionsItemStyle.TextEdit)
		]
		public ListOptionsItemStyle ItemStyle
		{
			get
			{
				return this._ItemSytle;
			}
			set
			{
				if( this._ItemSytle != value )
				{
					this._ItemSytle = value;
					this.Refresh();
				}
			}
		}
		/// <summary>
		/// Used for option texts and for the TextView text, at 15 pt. The head text uses Font
		/// instead, which the constructor sets to 14 pt. This is why ShouldSerializeFont compares
		/// against 14 and ShouldSerializeTextFont against 15.
		/// </summary>
		private Font textFont = new Font("Lucida Sans Unicode", 15, FontStyle.Bold);
		#endregion
		
		#region TextFont
		private bool ShouldSerializeItemStyle()
		{
			return this.ItemStyle != ListOptionsItemStyle.TextEdit;
		}
		private bool ShouldSerializeFont()
		{
			return ! this.Font.Name.Equals( "Lucida Sans Unicode" ) || this.Font.Size != 14 || this.Font.Style != FontStyle.Bold;
		}
		/// <summary>
		/// Get or set the head text font.
		/// </summary>
		[Description("Get or set the head text or text in TextView font."), Category("Appearance")]
		public Font TextFont 
		{
			get
			{
				return this.textFont;
			}
			set
			{
				// In design mode the assignment is ignored. At run time the replaced font is
				// disposed unless it appears in the theme's StaticFontList, which keeps shared
				// fonts alive.
				if( ! IsDesignMode )
				{
					if( this.textFont != value )
					{
						Font oldFont = this.textFont;
						this.textFont = value;
						if( oldFont != null && ! ThemesManager.Theme.StaticFontList.Contains( oldFont ) )
						{
							oldFont.Dispose();
							oldFont = null;
						}
					}
				}
			}
		}

		#endregion
		
		#region HeadImage
		private bool ShouldSerializeTextFont()
		{
			return ! this.textFont.Name.Equals( "Lucida Sans Unicode" ) || this.textFont.Size != 15 || this.textFont.Style != FontStyle.Bold;
		}
		private Image headImage = null;
		/// <summary>
		/// Get or set the head image.
		/// </summary>
		[Description("Get or set the head image."), Category("Appearance")]
		public Image HeadImage 
		{
			get
			{
				return this.headImage;
			}
			set
			{
				this.headImage = value;
			}
		}

		#endregion

		#region HeadImageVisible
		private bool ShouldSerializeHeadImage()
		{
			return this.HeadImage != null;
		}
		private bool headImageVisible = false;
		/// <summary>
		/// Get or set whether head image is to be visible.
		/// </summary>
		[Description("Get or set whether head image is to be visible."), Category("Appearance")]
		public bool HeadImageVisible 
		{
			get
			{
				return this.headImageVisible;
			}
			set
			{
				this.headImageVisible = value;
			}
		}

		#endregion

		#region HeadText
		private bool ShouldSerializeHeadImageVisible()
		{
			return this.HeadImageVisible;
		}
		private string headText = null;
		private string localHeadTextKeyword = string.Empty;
		/// <summary>
		/// Get or set the head text.
		/// </summary>
		[Description("Get or set whether the head text visible."), Category("Appearance")]
		public string HeadText 
		{
			get
			{
				// A non-empty localized string wins. An empty keyword, or a lookup that returns
				// nothing, falls back to the plain headText field.
				if( ! string.IsNullOrEmpty( this.LocalizableHeadTextKeyword ) )
				{
					string text = StringsManager.GetString( this.LocalizableHeadTextKeyword );
					if( ! string.IsNullOrEmpty( text ) )
						return text;
				}
				return this.headText;
			}
			set
			{
				this.headText = value;
			}
		}
		#endregion

		#region LocalizableHeadTextKeyword
		private bool ShouldSerializeHeadText()
		{
			return ! string.IsNullOrEmpty( this.HeadText );
		}
		/// <summary>
		/// Get or set the localizable head text string.
		/// </summary>
		[Description("Get or set the head text."), Category("Appearance")]
		public string LocalizableHeadTextKeyword
		{
			get
			{
				return this.localHeadTextKeyword;
			}
			set
			{
				this.localHeadTextKeyword = value;
				this.Refresh();
			}
		}
		#endregion
		
		#region HeadTextAlign
		private bool ShouldSerializeLocalizableTextKeyword()
		{
			return ! string.IsNullOrEmpty( this.LocalizableHeadTextKeyword );
		}
		private VerticalAlignment headTextAlign = VerticalAlignment.Middle;
		/// <summary>
		/// Get or set the text vertical align.
		/// </summary>
		[Description("Get or set the text vertical align."), Category("Layout"), DefaultValue(VerticalAlignment.Middle)]
		public VerticalAlignment HeadTextAlign 
		{
			get
			{
				return this.headTextAlign;
			}
			set
			{
				this.headTextAlign = value;
			}
		}
		#endregion

		#region AutoAdjustmentFont

		private bool ShouldSerializeHeadTextAlign()
		{
			// Returning false means HeadTextAlign is never written by the designer.
			return false;
		}
		private bool autoAdjustmentFont = true;
		/// <summary>
		/// if is true, font size could be adjust to show the text. Default is True.
		/// </summary>
		[Description("if is true, font size could be adjust to show the text. Default is True."), Category("Appearance"), DefaultValue(true)]
		public bool AutoAdjustmentFont
		{
			get
			{
				return this.autoAdjustmentFont;
			}
			set
			{
				this.autoAdjustmentFont = value;
			}
		}
		#endregion
		
		#region OptionCount
		private bool ShouldSerializeAutoAdjustmentFont()
		{
			return ! this.autoAdjustmentFont;
		}
		private int _OptionCount = 2;
		/// <summary>
		/// Get or set the count of how many options in the list options item.
		/// </summary>
		[Description("Get or set the count of how many options in the list options item."), Category("Appearance"), DefaultValue(2)]
		public int OptionCount
		{
			get
			{
				return this._OptionCount;
			}
			set
			{
				// Counts outside 2 to 4 are silently ignored. An accepted count rebuilds the cell
				// rectangles at once.
				if( value >= 2 && value <= 4 )
				{
					this._OptionCount = value;
					this.ResetDestRects();
				}
			}
		}
		#endregion
		
		#region OptionTexts
		private bool ShouldSerializeOptionCount()
		{
			return this._OptionCount != 0 && this._OptionCount != 2;
		}
		private string[] _OptionTexts = null;
		/// <summary>
		/// Get or set each option text.
		/// </summary>
		[Description("Get or set each option text."), Category("Appearance")]
		public string[] OptionsTexts
		{
			get
			{
				// With keywords set, this getter rebuilds _OptionTexts on every read, replacing
				// any texts assigned through the setter. Example: OptionCount 3 with keywords
				// {"a", ""} gives {lookup("a"), "", null}. The third entry stays null because
				// there is no keyword for it, and any keywords beyond OptionCount are ignored.
				if( this.LocalizeableOptionsTextKeywords == null )
					return this._OptionTexts;
				else
				{
					this._OptionTexts = new string[ this._OptionCount ];
					for( int i = 0; i < this.LocalizeableOptionsTextKeywords.Length && i < this._OptionTexts.Length; i++ )
					{
						if( ! string.IsNullOrEmpty( this.LocalizeableOptionsTextKeywords[i] ) )
							this._OptionTexts[i] = StringsManager.GetString( this.LocalizeableOptionsTextKeywords[i] );
						else
							this._OptionTexts[i] = string.Empty;
					}
					return this._OptionTexts;
				}
			}
			set
			{
				this._OptionTexts = value;
			}
		}
		#endregion
		
		#region OptionEnables
		private bool ShouldSerializeOptionTexts()
		{
			return this._OptionTexts != null;
		}
		/// <summary>
		/// Holds four entries, enough for the maximum OptionCount. There is no setter, so callers
		/// enable or disable options by changing elements of the returned array.
		/// </summary>
		private bool[] _OptionEnables = new bool[]{ true, true, true, true }; 
		/// <summary>
		/// Get whether each option enabled.
		/// </summary>
		[Description("Get whether each option enabled."), Category("Behavior")]
		public bool[] OptionEnables
		{
			get
			{
				return this._OptionEnables;
			}
		}

		#endregion		
		
		#region LocalizeableOptionsTextKeywords
		/// <summary>
		/// Get or set localizeable option text keywords.
		/// </summary>
		[Description("Get or set each option text."), Category("Appearance")]
		public string[] LocalizeableOptionsTextKeywords
		{
			get
			{
				return this._LocalizableOptionsTextKeywords;
			}
			set
			{
				this._LocalizableOptionsTextKeywords = value;
			}
		}
		private string[] _LocalizableOptionsTextKeywords = null;
		#endregion
		
		#region OptionImages
		/// <summary>
		/// Get or set image of each option in the list options item.
		/// </summary>
		[Description("Get or set the option count of the list options item."), Category("Appearance")]
		public Image[] OptionImages
		{
			get
			{
				return this._OptionImages;
			}
			set
			{
				this._OptionImages = value;
			}
		}
		private bool ShouldSerializeOptionImages()
		{
			return this._OptionImages != null;
		}
		private Image[] _OptionImages = null;
		#endregion
		
		#region SelectedIndex
		private int selectedIndex = 0;
		/// <summary>
		/// Get or set which option is now selected.
		/// </summary>
		[Description("Get or set which option is now selected."), Category("Appearance"), DefaultValue(0)]
		public int SelectedIndex
		{
			get
			{
				return this.selectedIndex;
			}
			set
			{
				// Negative, out-of-range or unchanged indexes are ignored. A repaint happens only
				// while the control is visible.
				if( value < this.OptionCount && value >= 0 && value != this.selectedIndex )
				{
					this.selectedIndex = value;
					if( this.Visible )
						this.Refresh();
				}
			}
		}
		private bool ShouldSerializeSelectedIndex()
		{
			return false;
		}

		#endregion

		#region OptionItemTextColor
		/// <summary>
		/// Text colour for enabled options; disabled options are drawn in ForeColor instead.
		/// </summary>
		private Color optionItemTextColor = ThemesManager.Theme.ListOptItemSelectedForeClr;
		#endregion

		/// <summary>
		/// One rectangle per option, in control coordinates. It stays null until ResetDestRects
		/// runs.
		/// </summary>
		private System.Drawing.Rectangle[] _DestRects = null;
		/// <summary>
		/// The option highlighted by key navigation. It is kept apart from SelectedIndex and is
		/// committed only by Enter through a simulated touch.
		/// </summary>
		protected int _KeyboardSelectedIndex = 0;

		#endregion

		#region Constructor and Destructor
		/// <summary>
		/// The border is on by default, and the head text font is set to 14 pt bold here.
		/// </summary>
		public ucListOptionsItem()
		{
			this.SuspendLayout();
			
			this.Border = true;
			this.BackColor = ThemesManager.Theme.ListOptItemBackClr;
			this.BorderColor = ThemesManager.Theme.ListOptItemBorderClr;
			this.BorderWidth = 1;
			this.ForeColor = ThemesManager.Theme.ListOptItemHeadForeClr;
			this.Font = new Font("Lucida Sans Unicode", 14, FontStyle.Bold);

			this.ResumeLayout(false);
		}

		/// <summary>
		/// References are cleared, and textFont is disposed under the same StaticFontList rule as
		/// its setter. Any exception is swallowed, and base.Dispose always runs from the finally
		/// block.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					this.bindingObject = null;
					this.headImage = null;
					this.OptionImages = null;
					this.headText = string.Empty;
					this.OptionsTexts = null;
					this.LocalizableHeadTextKeyword = string.Empty;
					if( ! IsDesignMode && this.textFont != null && ! ThemesManager.Theme.StaticFontList.Contains( this.textFont ) )
					{
						this.textFont.Dispose();
						this.textFont = null;
					}
				}
			}
			catch{}
			finally
			{
				base.Dispose (disposing);
			}
		}
		#endregion

		#region Private Methods
		
		#region ResetDestRects
		/// <summary>
		/// Cells are laid out from right to left: the last cell ends MarginRight px from the right
		/// edge, and each earlier cell is offset one cell width further left, all vertically
		/// centred. Example: Width 480, Height 60, three options give x = 364, 254 and 144, each at
		/// y = 5. The array is reallocated only when its length no longer matches OptionCount.
		/// </summary>
		private void ResetDestRects()
		{
			if( _DestRects == null || _DestRects.Length != this._OptionCount )
				_DestRects = new System.Drawing.Rectangle[this._OptionCount];

			switch( this.OptionCount )
			{
				case 2:
					this._DestRects[1] = new System.Drawing.Rectangle( this.Width - MarginRight - TwoDefaultWidth, (this.Height - DefaultHeight)/2, TwoDefaultWidth, DefaultHeight );
					this._DestRects[0] = this._DestRects[1];
					this._DestRects[0].Offset( -TwoDefaultWidth, 0 );
					break;
				case 3:
					this._DestRects[2] = new System.Drawing.Rectangle( this.Width - MarginRight - DefaultWidth, (this.Height - DefaultHeight)/2, DefaultWidth, DefaultHeight );
					this._DestRects[1] = this._DestRects[2];
					this._DestRects[1].Offset( - DefaultWidth, 0 );
					this._DestRects[0] = this._DestRects[1];
					this._DestRects[0].Offset( - DefaultWidth, 0 );
					break;
				case 4:
				// The default branch covers any other count, although the OptionCount setter only
				// allows 2 to 4.
				default:
					this._DestRects[3] = new System.Drawing.Rectangle( this.Width - MarginRight - DefaultWidth, (this.Height - DefaultHeight)/2, DefaultWidth, DefaultHeight );
					this._DestRects[2] = this._DestRects[3];
					this._DestRects[2].Offset( -DefaultWidth, 0 );
					this._DestRects[1] = this._DestRects[2];
					this._DestRects[1].Offset( -DefaultWidth, 0 );
					this._DestRects[0] = this._DestRects[1];
					this._DestRects[0].Offset( -DefaultWidth, 0 );
					break;
			}
		}
		#endregion
		
		#region override OnResize
		protected override void OnResize(EventArgs e)
		{
			// Rectangles are rebuilt before base.OnResize, so code handling Resize already sees
			// the new layout.
			this.ResetDestRects();
			base.OnResize (e);
		}
		#endregion
		
		#region OnTap
		protected override void OnTap(GestureEventArgs e)
		{
			// Only the two edit styles react, and only while Enabled and not Locked. The touch
			// sound plays before hit-testing, so a tap outside every cell still sounds.
			if( this.Enabled && ! this.Locked && 
				( this.ItemStyle == ListOptionsItemStyle.TextEdit || this.ItemStyle == ListOptionsItemStyle.ImageEdit ) )
			{
				Utils.TouchingSound();
				int nOption = this.GetOption( e.X, e.Y );
				// Taps on disabled options do nothing.
				if( nOption != -1 && this.OptionEnables[nOption] )
				{
					// The cell is redrawn immediately, while SelectedIndex still holds the old
					// value. Setting SelectedIndex below then refreshes the whole control with the
					// new selection.
					this.DrawOption( nOption, false );
					if( nOption != this.SelectedIndex )
					{
						this.SelectedIndex = nOption;
						if( this.OnOptionsSelectedChanged != null )
							this.OnOptionsSelectedChanged( this, System.EventArgs.Empty );
					}
				}
				// base.OnTap runs only when the style and state check above passed.
				base.OnTap (e);
			}
		}

		/// <summary>
		/// Returns the index of the first cell containing the point, or -1. Rectangle.Contains
		/// excludes the right and bottom edges, so a point on a shared border belongs to only one
		/// cell.
		/// </summary>
		private int GetOption( int x, int y )
		{
			Point point = new Point( x, y );
			for( int i = 0; i < this._DestRects.Length; i++ )
			{
				if( this._DestRects[i].Contains( point ) )
				{
					return i;
				}
			}
			return -1;
		}

		#endregion

		#region DrawOption
		/// <summary>
		/// Repaints a single cell straight to the screen with CreateGraphics, outside the Paint
		/// cycle. Whether the background is active depends on SelectedIndex, not on the active
		/// argument.
		/// </summary>
		private void DrawOption( int i, bool active )
		{
			if( i < 0 || i >= this.OptionCount )
				return;

			Bitmap bitmap = new Bitmap( this._DestRects[i].Width, this._DestRects[i].Height );
			Graphics g = Graphics.FromImage( bitmap );
			g.Clear( this.BackColor );

			Image bkImage = this.GetOptionImage( i, this.SelectedIndex != i ? false : true );
			if( bkImage != null )
				GraphicsHelper.DrawImage( g, bkImage, new System.Drawing.Rectangle( 0, 0, this._DestRects[i].Width, this._DestRects[i].Height ), Alignment.MiddleCenter );

			if( this.ItemStyle == ListOptionsItemStyle.ImageEdit )
			{
				Image image = null;
				if( this.OptionImages != null && i < this.OptionImages.Length )
					image = this.OptionImages[i];
				if( image != null )
				{
					GraphicsHelper.DrawImageWithDefaultColorKey( g, 
						image, 
						new System.Drawing.Rectangle( 0, 0, this._DestRects[i].Width, this._DestRects[i].Height ), 
						Alignment.MiddleCenter );
				}
			}
			else
			{
				string[] exts = this.OptionsTexts;
				string text = string.Empty;
				if( exts != null && i < exts.Length )
					text = exts[i];

				Color textColor = this.OptionEnables[i] ? optionItemTextColor : this.ForeColor;
				GraphicsHelper.DrawString( g, 
					text, 
					this.TextFont, 
					textColor, 
					new System.Drawing.Rectangle( 0, 0, this._DestRects[i].Width, this._DestRects[i].Height ), 
					Alignment.MiddleCenter,
					true );
			}

			Graphics thisGraphics = this.CreateGraphics();
			thisGraphics.DrawImage( bitmap, this._DestRects[i].Left, this._DestRects[i].Top );
			thisGraphics.Dispose();
			
			g.Dispose();
			bitmap.Dispose();
		}
		#endregion
		
		#region OnPaint
		/// <summary>
		/// The whole control is composed in a bitmap and drawn once, and OnPaintBackground does
		/// nothing, so this method alone covers every pixel.
		/// </summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			Bitmap bitmap = new Bitmap( base.Width, base.Height );
			Graphics g = Graphics.FromImage( bitmap );
			g.Clear( this.BackColor );

			if( this.Border)
			{
				System.Drawing.Pen pen = new System.Drawing.Pen( this.BorderColor, this.BorderWidth );
				if( this.TopBorder )
					g.DrawLine( pen, 0, ( this.BorderWidth + 1 ) / 2, this.Width, ( this.BorderWidth + 1 ) / 2 );
				g.DrawLine( pen, 0, this.Height - ( this.BorderWidth + 1 ) / 2 , this.Width, this.Height - ( this.BorderWidth + 1 ) / 2  );
				pen.Dispose();
			}
			
			this.OnDrawListHead( g );
			switch( this.ItemStyle )
			{
				case ListOptionsItemStyle.TextView:
					string[] exts = this.OptionsTexts;
					string text = string.Empty;
					if( exts != null && this.selectedIndex < exts.Length )
						text = exts[selectedIndex];

					if( ! string.IsNullOrEmpty( text ) )
					{
						// The right edge of this rectangle is Width - 12, so the selected text is
						// right-aligned 12 px from the control's edge.
						GraphicsHelper.DrawString( g, 
							text, 
							this.TextFont, 
							this.ForeColor, 
							new Rectangle( this.Width/2 - 12, 0, this.Width/2, this.Height ), 
							Alignment.MiddleRight, 
							true );
					}
					break;
				case ListOptionsItemStyle.ImageView:
					Image image = null;
					if( this.OptionImages != null && this.selectedIndex < this.OptionImages.Length )
						image = this.OptionImages[this.selectedIndex];
					if( image != null )
						GraphicsHelper.DrawImageWithDefaultColorKey( g, 
							image, 
							new Rectangle( this.Width - 12 - image.Width, ( this.Height - image.Height )/2, image.Width, image.Height ), 
							new Rectangle( 0, 0, image.Width, image.Height ) );
					break;
				case ListOptionsItemStyle.TextEdit:
				case ListOptionsItemStyle.ImageEdit:
					this.DrawEditOptions( g );
					break;
			}

			e.Graphics.DrawImage( bitmap, 0, 0 );
			g.Dispose();
			bitmap.Dispose();
		}
		
		/// <summary>
		/// Draws the head image and text. The image starts at x = 4 and the text begins 14 px after
		/// it. If the image is visible but missing, 54 px are reserved instead. Without a head
		/// image the text starts at x = 8 and is limited to half the control width.
		/// </summary>
		protected void OnDrawListHead( Graphics g )
		{
			int nLeft = 4;
			int top = 0;
			int width = 0;
			Rectangle rect;
			if( this.HeadImageVisible )
			{
				if( this.HeadImage != null )
				{
					rect = new Rectangle( nLeft, ( this.Height - this.HeadImage.Height )/ 2, this.HeadImage.Width, this.HeadImage.Height );
					GraphicsHelper.DrawImageWithDefaultColorKey( g, this.HeadImage, rect, new System.Drawing.Rectangle( 0, 0, this.HeadImage.Width, this.HeadImage.Height ) );

					nLeft += this.HeadImage.Width + 14; // (SPEC: head image and text distance is : 14)
				}
				else
					nLeft += 54;
				width = this.Width - nLeft;
			}
			else
			{
				nLeft = 8;
				width = this.Width / 2;
			}

			SizeF size = g.MeasureString( " ", this.Font );
			// Centring uses the height of a single space in Font, so the text line stays at the
			// same vertical position whatever the text is.
			top = (int)( ( this.Height - size.Height ) / 2 );

			Rectangle textRect = new Rectangle( nLeft, top, width, (int)size.Height );
			string sText = this.HeadText;
			if( ! string.IsNullOrEmpty( sText ) )
			{
				bool ownFont = false;
				Font font = this.Font;
				SizeF stringSize = g.MeasureString( sText, font );
				if( this.AutoAdjustmentFont )
				{
					// The font shrinks 1 pt at a time until the text fits within 95% of the
					// rectangle's width. A 200 px rectangle allows 190 px. Because the size check
					// comes before each step, the smallest font reached is 8 pt.
					while( stringSize.Width > textRect.Width * 0.95f )
					{
						if( font.Size < 9 )
							break;
						Font delFont = font;
						font = new Font( font.Name, font.Size - 1, font.Style );
						// Fonts created by this loop are disposed when replaced, and again after
						// drawing. The control's own Font is never disposed because ownFont starts
						// out false.
						if( ownFont )
						{
							delFont.Dispose();
							delFont = null;
						}
						ownFont = true;
						stringSize = g.MeasureString( sText, font );
					}
				}
				StringFormat textFormat = new StringFormat(); 
				textFormat.Alignment = StringAlignment.Near;
				System.Drawing.Brush brush = new System.Drawing.SolidBrush( this.ForeColor );
				g.DrawString( sText, 
					font,
					brush,
					textRect,
					textFormat );
				brush.Dispose();
				textFormat.Dispose();

				if( ownFont )
				{
					font.Dispose();
					font = null;
				}
			}
		}

		/// <summary>
		/// For each option this draws the background piece, which is the active piece for
		/// selectedIndex. It then draws the option's image or text, and finally the keyboard
		/// highlight when the control is Selected.
		/// </summary>
		private void DrawEditOptions(Graphics g)
		{
			string[] optionTexts = this.OptionsTexts;

			for( int i = 0; i < this.OptionCount; i++ )
			{
				if( i != this.selectedIndex )
				{
					Image bkImage = this.GetOptionImage( i, false );
					if( bkImage != null )
						GraphicsHelper.DrawImage( g, bkImage, this._DestRects[i], Alignment.MiddleCenter );
				}
				else
				{
					Image bkImage = this.GetOptionImage( i, true );
					if( bkImage != null )
						GraphicsHelper.DrawImage( g, bkImage, this._DestRects[i], Alignment.MiddleCenter );
				}

				if( this.ItemStyle == ListOptionsItemStyle.ImageEdit )
				{
					Image optionImage = this.OptionImages != null && i < this.OptionImages.Length ? this.OptionImages[i] : null;
					if( optionImage != null )
					{
						if( ! this.OptionEnables[i] )
						{
							// ConvertToGray returns a new image that is only for this draw, so it
							// is disposed right away. The caller's image stays untouched.
							optionImage = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGray( optionImage );
							GraphicsHelper.DrawImageWithDefaultColorKey( g, 
								optionImage, 
								this._DestRects[i], 
								Alignment.MiddleCenter );
							optionImage.Dispose();
						}
						else
							GraphicsHelper.DrawImageWithDefaultColorKey( g, 
								optionImage, 
								this._DestRects[i], 
								Alignment.MiddleCenter );
					}
				}
				else
				{
					string optionText = optionTexts != null && i < optionTexts.Length ? optionTexts[i] : string.Empty;
					Color textColor = this.OptionEnables[i] ? this.optionItemTextColor : this.ForeColor;

					GraphicsHelper.DrawString( g, 
						optionText, 
						this.TextFont, 
						textColor, 
						this._DestRects[i], 
						Alignment.MiddleCenter,
						true );
				}

				// A rounded 2 px outline marks the option the keys have reached, separately from
				// the selected background.
				if( this.Selected && this._KeyboardSelectedIndex == i )
				{
					GraphicsHelper.DrawHollowRoundRectangle( g, 
						System.Drawing.Drawing2D.DashStyle.Solid, 
						2, 
						ThemesManager.Theme.LabelBoxSelectedBorderClr, 
						this._DestRects[i],
						24,
						24 );
				}
			}
		}

		#endregion

		#region GetOptionImage

		/// <summary>
		/// Picks the left, middle or right background piece for cell i to match the current
		/// OptionCount. An index past the count returns null, and callers then skip the background.
		/// </summary>
		private Image GetOptionImage( int i, bool isActive )
		{
			Image bkImage = null;
			switch( this.OptionCount )
			{
				case 2:
					bkImage = i < 2 ? ( isActive ? TwoOptionActiveImages[i] : TwoOptionImages[i] ) : null;
					break;
				case 3:
					bkImage = i < 3 ? ( isActive ? ThreeOptionActiveImages[i] : ThreeOptionImages[i] ) : null;
					break;
				case 4:
				default:
					bkImage = i < 4 ? ( isActive ? FourOptionActiveImages[i] : FourOptionImages[i] ) : null;
					break;
			}
			return bkImage;
		}

		#endregion
		
		#region OnPaintBackground
		/// <summary>
		/// Left empty because OnPaint fills the whole client area itself.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
		}
		#endregion

		#endregion

		#region public partial
		#region public override bool Selected
		public override bool Selected 
		{
			get 
			{
				return base.Selected;
			}
			set 
			{
				if( base.Selected != value )
				{
					// Gaining or losing selection puts the keyboard highlight back on the first
					// option.
					this._KeyboardSelectedIndex = 0;
					base.Selected = value;
				}
			}
		}
		private bool ShouldSerializeSelected()
		{
			return false;
		}
		#endregion
		
		#region public override bool ProcessKeyUp(XKeyEventArgs e)
		/*
		 * KeyCode		- selection item
		 * 
		 * Key1,Key2,Key3,Key4	- Quick select
		 * Key0			- Select first item
		 * Decimal		- Select last item
		 * Up,Left		- Select prev item
		 * Down,Right		- Select next item
		 * Enter		- Do tap
		 * 
		 */
		public override bool ProcessKeyUp(XKeyEventArgs e)
		{
			switch( e.KeyCode )
			{
				case System.Windows.Forms.Keys.Up:
				case System.Windows.Forms.Keys.Left:
					// Moving before the first option resets the index to 0 and leaves the key
					// unhandled, so it can pass on to other controls. From index 0, Up gives -1,
					// which is reset to 0 with Handled still false.
					this._KeyboardSelectedIndex--;
					if( this._KeyboardSelectedIndex >= 0 && this._KeyboardSelectedIndex < this.OptionCount )
					{
						e.Handled = true;
						this.Refresh();
					}
					else
						this._KeyboardSelectedIndex = 0;
					break;
				case System.Windows.Forms.Keys.Right:
				case System.Windows.Forms.Keys.Down:
					// Moving past the last option wraps the highlight back to 0 and leaves the key
					// unhandled.
					this._KeyboardSelectedIndex++;
					if( this._KeyboardSelectedIndex >= 0 && this._KeyboardSelectedIndex < this.OptionCount )
					{
						e.Handled = true;
						this.Refresh();
					}
					else
						this._KeyboardSelectedIndex = 0;
					break;
				case System.Windows.Forms.Keys.D1:
				case System.Windows.Forms.Keys.D2:
				case System.Windows.Forms.Keys.D3:
				case System.Windows.Forms.Keys.D4:
					e.Handled = true;
					// The digit key picks an option directly. A digit beyond OptionCount picks the
					// last option: with two options, D4 gives 3, which is clamped to 1.
					this._KeyboardSelectedIndex = (int)e.KeyCode - (int)System.Windows.Forms.Keys.D1;
					if( this._KeyboardSelectedIndex < 0 || this._KeyboardSelectedIndex >= this.OptionCount )
						this._KeyboardSelectedIndex = this.OptionCount - 1;
					this.Refresh();
					break;
				case System.Windows.Forms.Keys.D0:
					e.Handled = true;
					this._KeyboardSelectedIndex = 0;
					this.Refresh();
					break;
				case System.Windows.Forms.Keys.Decimal:
					e.Handled = true;
					// Setting 11 always exceeds the largest OptionCount, so the clamp below always
					// moves the highlight to the last option.
					this._KeyboardSelectedIndex = 11;
					if( this._KeyboardSelectedIndex < 0 || this._KeyboardSelectedIndex > this.OptionCount - 1 )
						this._KeyboardSelectedIndex = this.OptionCount - 1;
					this.Refresh();
					break;
				case System.Windows.Forms.Keys.Enter:
					if( this._KeyboardSelectedIndex >= 0 && this._KeyboardSelectedIndex < this.OptionCount )
					{
						e.Handled = true;
						if( this.Enabled )
						{
							// The highlighted cell's top-left corner, offset by this control's
							// Location, is passed to Utils.OnTouch together with this control's
							// handle.
							Utils.OnTouch( this.Handle, 
								this._DestRects[this._KeyboardSelectedIndex].X + this.Location.X, 
								this._DestRects[this._KeyboardSelectedIndex].Y + this.Location.Y );
						}
					}
					break;
			}
			return e.Handled;
		}
		#endregion

		#endregion
    }
}
