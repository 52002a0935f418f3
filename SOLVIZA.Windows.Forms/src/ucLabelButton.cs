/*
 * Draws a rounded box button with a head line (Text, an optional HeadImage and right-aligned
 * TopValueText) in a top strip TextHeight pixels high. ValueText sits right-aligned in the area
 * below. Mouse down and hold set the Active pressed state, and mouse up and tap clear it, which
 * switches the box and text colours. OnPaint builds the whole image in an offscreen bitmap, copies
 * it in one call, and optionally darkens it when Weakened. The control owns ValueTextFont and
 * disposes it on replacement or disposal, unless the font is in the theme's shared font list.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;


using System.ComponentModel;
using System.Windows.Forms;

using XmasCE.OS;

using SOLVIZA.Windows;
using SOLVIZA.Resources;
using static SOLVIZA.Resources.ThemesManager;

namespace SOLVIZA.Windows.Forms
{
	public class ucLabelButton : ucBaseControl
	{
		public ucLabelButton()
		{
			// The font and fore colour set here are the defaults that ShouldSerializeValueTextFont
			// and ShouldSerializeForeColor compare against.
			this.Size = new Size( 360, 60 );
			this.Font = new Font( "Lucida Sans Unicode" , 16 , FontStyle.Bold );
			this.BackColor = Theme.WorkspaceBackClr;
			this.ForeColor = Theme.LabelBoxHeadTextForeClr;
		}

		protected override void Dispose( bool disposing )
		{
			try
			{
				if ( disposing )
				{
					// Fonts in Theme.StaticFontList are shared and must not be disposed here. In
					// design mode the font is never disposed.
					if ( !IsDesignMode && this.valueTextFont != null && !Theme.StaticFontList.Contains( this.valueTextFont ) )
					{
						this.valueTextFont.Dispose();
						this.valueTextFont = null;
					}
				}
			}
			catch { }
			finally { base.Dispose( disposing ); }
		}


		#region Designer 组件

		#region Private Fields
		private bool ShouldSerializeForeColor()
		{
			return !(this.ForeColor == Theme.LabelBoxHeadTextForeClr);
		}
		private Color _BoxBackColor = Theme.LabelBoxBackColor;
		private bool ShouldSerializeBoxBackColor()
		{
			return false; ;
		}

		private int textPadding = 10;
		private bool ShouldSerializeTextPadding()
		{
			return false;
		}

		/// <summary>
		/// Height of the head strip. The value text gets the remaining Height - TextHeight below
		/// it.
		/// </summary>
		private int textHeight = 30;

		private string valueText = string.Empty;
		private string _topValueText = string.Empty;

		private Color valueTextForeColor = Theme.LabelBoxValueTextForeClr;
		private bool ShouldSerializeValueTextForeColor()
		{
			return false;
		}

		private Color topValueTextForeColor = Theme.LabelBoxValueTextForeClr;
		private bool ShouldSerializeTopValueTextForeColor()
		{
			return false;
		}

		private Font valueTextFont = new Font( "Lucida Sans Unicode" , 16 , FontStyle.Bold );

		private bool active = false;

		/// <summary>
		/// Defaults to true, so the designer persists it only when it has been turned off.
		/// </summary>
		private bool autoAdjustmentFont = true;
		private bool ShouldSerializeAutoAdjustmentFont()
		{
			return !this.autoAdjustmentFont;
		}
		
		private bool isEllipsis = false;
		private bool ShouldSerializeIsEllipsis()
		{
			return this.isEllipsis;
		}


		private Image _HeadImage = null;
		#endregion

		#region Properties
		public Color BoxBackColor
		{
			get { return _BoxBackColor; }
			set { _BoxBackColor = value; }
		}
		public int TextPadding
		{
			get { return this.textPadding; }
			set { this.textPadding = value; }
		}

		public int TextHeight
		{
			get { return this.textHeight; }
			set { this.textHeight = value; }
		}

		public string ValueText
		{
			get { return this.valueText; }
			set 
			{
				this.valueText = value;
				this.Refresh();
			}
		}
		private bool ShouldSerializeValueText()
		{
			return !string.IsNullOrEmpty(this.valueText);
		}
		public string TopValueText
		{
			get { return this._topValueText; }
			set
			{
				this._topValueText = value;
				this.Refresh();
			}
		}
		private bool ShouldSerializeTopValueText()
		{
			return !string.IsNullOrEmpty(this._topValueText);
		}
		public Color ValueTextForeColor
		{
			get { return this.valueTextForeColor; }
			set 
			{
				if( this.valueTextForeColor != value )
				{
					this.valueTextForeColor = value;
					this.Refresh();
				}
			}
		}

		public Color TopValueTextForeColor
		{
			get { return this.topValueTextForeColor; }
			set 
			{
				if( this.topValueTextForeColor != value )
				{
					this.topValueTextForeColor = value;
					this.Refresh();
				}
			}
		}

		public Font ValueTextFont
		{
			get { return this.valueTextFont; }
			set 
			{
				// Assignments are ignored entirely in design mode. At run time the previous font
				// is disposed unless it is a shared theme font. The control then owns the new
				// font, which is disposed on the next replacement or on Dispose. The setter does
				// not repaint.
				if( !IsDesignMode )
				{
					if( this.valueTextFont != value )
					{
						Font oldFont = this.valueTextFont;
						this.valueTextFont = value;
						if( oldFont != null && !Theme.StaticFontList.Contains( oldFont ) )
						{
							oldFont.Dispose();
							oldFont = null;
						}
					}
				}
			}
		}
		private bool ShouldSerializeValueTextFont()
		{
			return !this.valueTextFont.Name.Equals( "Lucida Sans Unicode" ) || 
				this.valueTextFont.Size != 16 ||
				!(this.valueTextFont.Style == FontStyle.Bold);
		}
		public bool Active
		{
			get { return this.active; }
			set 
			{
				if( this.active != value )
				{
					this.active = value;
					this.Refresh();
				}
			}
		}
		private bool ShouldSerializeActive()
		{
			return this.active;
		}
		public bool AutoAdjustmentFont
		{
			get { return this.autoAdjustmentFont; }
			set 
			{
				this.autoAdjustmentFont = value;
			}
		}

		public bool IsEllipsis
		{
			get { return this.isEllipsis; }
			set
			{
				this.isEllipsis = value;
			}
		}


		public Image HeadImage
		{
			get { return this._HeadImage; }
			set 
			{
				this._HeadImage = value;
				this.Refresh();
			}
		}
		private bool ShouldSerializeHeadImage()
		{
			return false;
		}
		#endregion
		#endregion

		#region Override Events
		/// <summary>
		/// There is no position check: any press while enabled and unlocked shows the pressed look,
		/// and any release clears it.
		/// </summary>
		protected override void OnMouseDown( MouseEventArgs e )
		{
			if( this.Enabled && !this.Locked )
			{
				this.Active = true;
				base.OnMouseDown( e );
			}
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			if( this.Enabled && !this.Locked )
			{
				this.Active = false;
				base.OnMouseUp( e );
			}
		}

		protected override void OnClick( EventArgs e )
		{
			if( !this.Locked )
			{
				base.OnClick( e );
			}
		}

		private static Color SelectedBorderColor = Theme.LabelBoxSelectedBorderClr;
		/// <summary>
		/// Active is cleared whether or not a handler exists. The sound and base tap run only when
		/// TappedEvent has handlers.
		/// </summary>
		protected override void OnTap( GestureEventArgs e )
		{
			if( !this.Locked )
			{
				if( this.TappedEvent != null )
				{
					Utils.TouchingSound();
					this.Active = false;
					base.OnTap( e );
				}
				this.Active = false;
			}
		}

		/// <summary>
		/// Hold plays the sound and shows the pressed look whenever the control is unlocked, even
		/// without handlers.
		/// </summary>
		protected override void OnHold( GestureEventArgs e )
		{
			if( !this.Locked )
			{
				Utils.TouchingSound();
				this.Active = true;
				base.OnHold( e );
			}
		}

		/// <summary>
		/// Sends double clicks through OnClick so that, while unlocked, the second click of a
		/// double click still raises Click.
		/// </summary>
		protected override void OnDoubleClick( EventArgs e )
		{
			this.OnClick( e );
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			Bitmap bImg = new Bitmap( this.Width , this.Height );

			Graphics g = Graphics.FromImage( bImg );

			Region r = new Region( this.ClientRectangle );
			g.Clip = r;

			// With the defaults (Width 360, TextPadding 10, TextHeight 30, Height 60), the head
			// rectangle is (10,0,340,30) and the value rectangle is (10,30,340,30).
			int textWidth = this.Width - this.TextPadding * 2;
			
			Rectangle rCtrlText = new Rectangle( this.TextPadding , 0 , textWidth , this.TextHeight );
			Rectangle rValueText = new Rectangle( this.TextPadding , this.TextHeight , textWidth , this.Height - this.TextHeight );


			g.Clear( BackColor );

			Color boxBackColor = this.Active ? Theme.LabelBoxActivedBackColor : this.BoxBackColor;

			// Fills the whole client area as a rounded box in the active or normal box colour,
			// over the plain BackColor cleared just before.
			Native.RoundRect( g , DashStyle.Solid , 1 , boxBackColor , boxBackColor , new Rectangle( 0 , 0 , this.Width , this.Height ) , 8 , 8 );
			

			if( this.HeadImage != null )
			{
				// The returned rectangle is where the head image is drawn, and the out argument
				// replaces rCtrlText with the remaining space after the image. Text and
				// TopValueText are then laid out in that narrower space.
				Rectangle rText = TextImageRelation.CalculateTextImageRelationRectangle( 
					TextImageRelationStyle.ImageBeforeText , rCtrlText , this.HeadImage , out rCtrlText , TextHeight );

				GraphicsHelper.DrawImageWithDefaultColorKey( g , this.HeadImage , rText , Alignment.MiddleLeft);
			}

			string ctrlText = this.Text;
			if( !string.IsNullOrEmpty( ctrlText ) )
			{
				Color foreColor ;
				// Disabled wins over Active. While Active, the head text, value text and top value
				// text all use one shared theme colour.
				if( this.Enabled )
				{
					foreColor = this.Active ? Theme.LabelBoxTextActivedForeClr : this.ForeColor;
				}
				else
				{
					foreColor = Theme.LabelBoxTextDisabledForeClr;
				}

				GraphicsHelper.DrawString( g , ctrlText , this.Font , foreColor , rCtrlText , Alignment.MiddleLeft , this.AutoAdjustmentFont,this.IsEllipsis );
			}

			Color valueForeColor;
			if ( this.Enabled ) 
			{ 
				valueForeColor = this.Active ? Theme.LabelBoxTextActivedForeClr : this.ValueTextForeColor; 
			} 
			else
			{ 
				valueForeColor = Theme.LabelBoxTextDisabledForeClr; 
			}
			if ( !string.IsNullOrEmpty( this.ValueText ) )
			{
				GraphicsHelper.DrawString( g , this.ValueText , this.ValueTextFont , valueForeColor , rValueText , Alignment.MiddleRight , this.AutoAdjustmentFont,this.IsEllipsis );
			}

			Color topValueForeColor;
			if ( this.Enabled )
			{ 
				topValueForeColor = this.Active ? Theme.LabelBoxTextActivedForeClr : this.TopValueTextForeColor;
			}
			else
			{
				topValueForeColor = Theme.LabelBoxTextDisabledForeClr; 
			}
			if ( !string.IsNullOrEmpty( this.TopValueText ) )
			{
				// Shares the head rectangle with Text but is right-aligned in ValueTextFont. It is
				// drawn after Text, so it covers Text wherever the two overlap.
				GraphicsHelper.DrawString( g , this.TopValueText , this.ValueTextFont , topValueForeColor , rCtrlText , Alignment.MiddleRight , this.AutoAdjustmentFont,this.IsEllipsis );
			}

			if( this.Selected )
			{
				GraphicsHelper.DrawHollowRoundRectangle( g , DashStyle.Solid , 2 , SelectedBorderColor , new Rectangle( this.ClientRectangle.X + 1 , this.ClientRectangle.Y + 1 , this.ClientRectangle.Width - 2 , this.ClientRectangle.Height - 2 ) , 24 , 24 );
			}

			if( this.Weakened )
			{
				Bitmap bTemp = bImg;
				// MakeDarker returns a new bitmap, so the undarkened one is disposed before the
				// final copy.
				bImg = Windows.Drawing.ImageConverter.MakeDarker( bTemp );
				bTemp.Dispose();
			}
			e.Graphics.DrawImage( bImg , 0 , 0 );

			bImg.Dispose();
			bImg = null;

			g.Dispose();
			g = null;

			r.Dispose();
		}

		protected override void OnPaintBackground( PaintEventArgs e )
		{
		}

		protected override void OnKeyDown( KeyEventArgs e )
		{
			base.OnKeyDown( e );
		}
		protected override void OnKeyUp( KeyEventArgs e )
		{
			base.OnKeyUp( e );
		}
		#endregion
	}
}
