/*
 * Provides the title bar used across the UI: a home button, a left and a right button, and a title
 * label on a 480 by 70 surface. Style sets the left and right button images, DialogResult values
 * and visibility for eight base layouts, and every alias in TitleBarStyle resolves to one of them.
 * IsShowHome shows or hides the home button and moves the left button and title to make room. The
 * constructor sets the title font and applies the home layout itself, because the setter only
 * reacts to changes. OnPaint draws only the background and an optional bottom border.
 */
using System;
using System.Drawing;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

namespace SOLVIZA.UI.Components
{
	/// <summary>
	/// 在手持终端上,几乎每一个界面都有一个标题栏,在标题栏的左右,一般会有向左向右的方向键,或者确认取消键,而标题栏的中间一般会有这个界面的标题.
	/// </summary>
	public class ucTitleBar : ucUserControl
	{
		/// <summary>
		/// Starts true, which matches the layout the constructor applies.
		/// </summary>
		private bool isShowHome = true;
		/// <summary>
		/// Defaults to TitleBarStyle.None (0), which has no case in the Style switch.
		/// </summary>
		private TitleBarStyle _style;
		private ucButton btnHome;
		private ucButton btnLeft;
		private ucButton btnRight;
		private ucLabel lblTitle;
		private System.ComponentModel.IContainer components = null;

		public ucButton LeftButton { get { return this.btnLeft; } }

		/// <summary>
		/// Follows the designer's ShouldSerialize naming convention: returning false keeps the
		/// designer from writing the property into generated code.
		/// </summary>
		private bool ShouldSerializeLeftButton()
		{
			return false;
		}

		public ucButton RightButton { get { return this.btnRight; } }

		public ucButton HomeButton { get { return this.btnHome; } }

		private bool ShouldSerializeRightButton()
		{
			return false;
		}

		public Alignment Alignment
		{
			get
			{
				return lblTitle.Alignment;
			}
			set
			{
				lblTitle.Alignment = value;
			}
		}

		private bool ShouldSerializeAlignment()
		{
			return false;
		}

		public string Title
		{
			get
			{
				return this.lblTitle.Text;
			}
			set
			{
				this.lblTitle.Text = value;
			}
		}

		/// <summary>
		/// The title is written by the designer only when it is non-empty.
		/// </summary>
		private bool ShouldSerializeTitle()
		{
			return !string.IsNullOrEmpty(this.Title);
		}

		public string LocalizableTitleKeyword
		{
			get
			{
				return this.lblTitle.LocalizableTextKeyword;
			}
			set
			{
				this.lblTitle.LocalizableTextKeyword = value;
			}
		}

		private bool ShouldSerializeLocalizableTitleKeyword()
		{
			return !string.IsNullOrEmpty(this.LocalizableTitleKeyword);
		}

		public bool IsShowHome
		{
			get
			{
				return isShowHome;
			}
			set
			{
				// With home shown, the home button sits at x 0, the left button at 70, and the
				// title at 140 with width 270, ending at the right button's x of 410. Without
				// home, the left button moves to 0 and the title to 70 with width 340, which also
				// ends at 410.
				if (isShowHome != value)
				{
					isShowHome = value;
					if (isShowHome)
					{
                        this.btnHome.Visible = true;
						this.btnLeft.Location = new Point(70, 5);
						this.lblTitle.Size = new Size(270, 60);
						this.lblTitle.Location = new Point(140, 4);
					}
					else
					{
                        this.btnHome.Visible = false;
						this.btnLeft.Location = new Point(0, 5);
						this.lblTitle.Size = new Size(340, 60);
						this.lblTitle.Location = new Point(70, 4);
					}
				}
			}
		}
		
		public TitleBarStyle Style
		{
			get
			{
				return this._style;
			}
			set
			{
				// Setting the current style again does nothing. Every listed style except
				// LeftCustomRightCustom and NoButton gives the left button DialogResult.Cancel.
				if (this._style != value)
				{
					this._style = value;
					// Aliases share values with these cases, so setting Close or Form runs the
					// BackOK case, and OKCancel runs CancelOK. None matches no case and leaves the
					// buttons as they were.
					switch (this._style)
					{
						case TitleBarStyle.Back:
							this.btnLeft.Image = ImagesManager.General.Back;
							this.btnLeft.DialogResult = DialogResult.Cancel;
							this.btnLeft.Visible = true;
							this.btnRight.DialogResult = DialogResult.None;
							this.btnRight.Visible = false;
							break;
						case TitleBarStyle.Cancel:
							this.btnLeft.Image = ImagesManager.General.Cancel;
							this.btnLeft.DialogResult = DialogResult.Cancel;
							this.btnLeft.Visible = true;
							this.btnRight.DialogResult = DialogResult.None;
							this.btnRight.Visible = false;
							break;
						case TitleBarStyle.BackOK:
							this.btnLeft.Image = ImagesManager.General.Back;
							this.btnLeft.DialogResult = DialogResult.Cancel;
							this.btnLeft.Visible = true;
							this.btnRight.Image = ImagesManager.General.Ok;
							this.btnRight.DialogResult = DialogResult.OK;
							this.btnRight.Visible = true;
							break;
						case TitleBarStyle.CancelOK:
							this.btnLeft.Image = ImagesManager.General.Cancel;
							this.btnLeft.DialogResult = DialogResult.Cancel;
							this.btnLeft.Visible = true;
							this.btnRight.Image = ImagesManager.General.Ok;
							this.btnRight.DialogResult = DialogResult.OK;
							this.btnRight.Visible = true;
							break;
						case TitleBarStyle.BackRightCustom:
							this.btnLeft.Image = ImagesManager.General.Back;
							this.btnLeft.DialogResult = DialogResult.Cancel;
							this.btnLeft.Visible = true;
							this.btnRight.DialogResult = DialogResult.None;
							this.btnRight.Visible = true;
							break;
						case TitleBarStyle.CancelRightCustom:
							this.btnLeft.Image = ImagesManager.General.Cancel;
							this.btnLeft.DialogResult = DialogResult.Cancel;
							this.btnLeft.Visible = true;
							this.btnRight.DialogResult = DialogResult.None;
							this.btnRight.Visible = true;
							break;
						// No images are set here, so the buttons keep whatever images they already
						// carry and the owning screen handles their taps.
						case TitleBarStyle.LeftCustomRightCustom:
							this.btnLeft.DialogResult = DialogResult.None;
							this.btnLeft.Visible = true;
							this.btnRight.DialogResult = DialogResult.None;
							this.btnRight.Visible = true;
							break;
						// No button at all, the home button neither.
						case TitleBarStyle.NoButton:
							// Also hides the home button and shifts the left button and title
							// through IsShowHome. No other case sets IsShowHome back to true.
							this.IsShowHome = false;
							this.btnLeft.DialogResult = DialogResult.None;
							this.btnLeft.Visible = false;
							this.btnRight.DialogResult = DialogResult.None;
							this.btnRight.Visible = false;
							break;
					}
				}
			}
		}

		public ucTitleBar()
		{
			// 该调用是设计器所必需的。
			InitializeComponent();
			this.lblTitle.Font = new Font("Arial", 20, System.Drawing.FontStyle.Bold);
			this.lblTitle.IsEllipsis = true;
			this.lblTitle.Wrapped = false;
			// With more than one form in ucForm.ucFormList, the Home image from
			// InitializeComponent is replaced with AppHome.
			if (ucForm.ucFormList.Count > 1)
			{
				this.btnHome.Image = ImagesManager.General.AppHome;
			}

			// Repeats the IsShowHome layout, because the setter would skip it while isShowHome
			// already equals its initial value.
			if (isShowHome)
			{
				this.btnHome.Visible = true;
				this.btnLeft.Location = new Point(70, 5);
				this.lblTitle.Size = new Size(270, 60);
				this.lblTitle.Location = new Point(140, 4);
			}
			else
			{
				this.btnHome.Visible = false;
				this.btnLeft.Location = new Point(0, 5);
				this.lblTitle.Size = new Size(340, 60);
				this.lblTitle.Location = new Point(70, 4);
			}
		}

		/// <summary>
		/// 点击后跳转到程序Home界面
		/// </summary>
		public virtual void btnHome_Tapped(object sender, EventArgs e)
		{
			// Inherited classes may override this virtual handler.
			ucForm.BackToHome();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Bitmap image = new Bitmap(this.Width, this.Height);
			Graphics g = System.Drawing.Graphics.FromImage(image);
			//先绘制背景
			g.Clear(this.BackColor);
			//标题栏下方带一条直线
			if (this.Border)
			{
				Pen p = new Pen(this.BorderColor, this.BorderWidth);
				// The line's y is Height - (BorderWidth + 1) / 2. A BorderWidth of 1 on the
				// 70-high bar gives y = 69, the last pixel row.
				g.DrawLine(p, 0, this.Height - (this.BorderWidth + 1) / 2, this.Width, this.Height - (this.BorderWidth + 1) / 2);
				p.Dispose();
			}
			// Copies the whole off-screen bitmap to the control at pixel scale in a single call.
			e.Graphics.DrawImage(image, 0, 0,
							new Rectangle(0, 0, image.Width, image.Height),
							GraphicsUnit.Pixel);
			g.Dispose();
			image.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container only on explicit disposal, then lets the base class
			// release the rest.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region 组件设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.btnHome = new SOLVIZA.Windows.Forms.ucButton();
			this.btnLeft = new SOLVIZA.Windows.Forms.ucButton();
			this.btnRight = new SOLVIZA.Windows.Forms.ucButton();
			this.lblTitle = new SOLVIZA.Windows.Forms.ucLabel();
			this.SuspendLayout();
			// 
			// btnHome
			// 
			this.btnHome.Location = new System.Drawing.Point(0, 5);
			this.btnHome.Name = "btnHome";
			this.btnHome.Size = new System.Drawing.Size(70, 60);
			this.btnHome.TabIndex = 2;
			this.btnHome.TextHeight = 50;
			this.btnHome.Image = SOLVIZA.Resources.ImagesManager.General.Home;
			this.btnHome.Tapped += new System.EventHandler(btnHome_Tapped);
			this.btnHome.TransParent = true;
			// 
			// btnLeft
			// 
			this.btnLeft.Location = new System.Drawing.Point(70, 5);
			this.btnLeft.Name = "btnLeft";
			this.btnLeft.Size = new System.Drawing.Size(70, 60);
			this.btnLeft.TabIndex = 0;
			this.btnLeft.TextHeight = 50;
			this.btnLeft.TransParent = true;
			// 
			// btnRight
			// 
			this.btnRight.Location = new System.Drawing.Point(410, 5);
			this.btnRight.Name = "btnRight";
			this.btnRight.Size = new System.Drawing.Size(70, 60);
			this.btnRight.TabIndex = 1;
			this.btnRight.TextHeight = 50;
			this.btnRight.TransParent = true;
			// 
			// lblTitle
			// 
			this.lblTitle.Location = new System.Drawing.Point(140, 5);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(270, 60);
			this.lblTitle.TabIndex = 2;
			this.lblTitle.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Default;
			// 
			// ucTitleBar
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.btnLeft);
			this.Controls.Add(this.btnRight);
			this.Controls.Add(this.btnHome);
			this.Name = "ucTitleBar";
			this.Size = new System.Drawing.Size(480, 70);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
