/*
 * Base for an on-screen keyboard panel drawn onto a Graphics. Keys sit in KeyButtons by row 1 to
 * 4, and a pointer position is first mapped to a row and then tested against each key's
 * DestinateRec in that row. OnMouseDown remembers the pressed key and draws its active look.
 * OnMouseUp must follow it, because it works only on that remembered key, returns its packed code
 * and clears it. GetKeycode and GetSelectedKeycode give the same packed code without drawing, and
 * OnPaint redraws the whole panel with an optional selection frame. Subclasses must fill
 * KeyButtons before any of these run.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.Windows.Forms.Keyboard
{
    public abstract class ucKeyPanel
    {
        /// <summary>
        /// Sizes in pixels. The row search uses V_MARGIN, BTN_HEIGHT and KEY_H_MARGIN, so one row
        /// pitch is 65 + 14 = 79.
        /// </summary>
        protected const int BTN_HEIGHT = 65;
        protected const int BTN_WIDTH = 44;
        protected const int BIGBTN_WIDTH = 89;

        protected const int FUNCBTN_WIDTH = 68;
        protected const int BIGFUNCBTN_WIDTH = 112;
        protected const int SPACE_WIDTH = 224;

        protected const int H_MARGIN = 10;
        protected const int V_MARGIN = 30;
        protected const int KEY_H_MARGIN = 14;
        protected const int KEY_W_MARGIN = 2;
        protected const int SECOND_MARGIN = 24;

        private bool _isSupportLanguageChange;
        public bool IsSupportLanguageChange
        {
            get { return _isSupportLanguageChange; }
            set { _isSupportLanguageChange = value; }
        }
        private bool _isChineseInput;
        public bool IsChineseInput
        {
            get { return _isChineseInput; }
            set { _isChineseInput = value; }
        }


        private Image _normalBackground;
        public Image NormalBackground
        {
            get { return _normalBackground; }
            set { _normalBackground = value; }
        }

        private Image _activeBackground;
        public Image ActiveBackground
        {
            get { return _activeBackground; }
            set { _activeBackground = value; }
        }
        private Image _disableBackground;
        public Image DisableBackground
        {
            get { return _disableBackground; }
            set { _disableBackground = value; }
        }

        /// <summary>
        /// Keys per row, keyed 1 to 4. Every method indexes rows 1 to 4 directly, so a missing row
        /// throws KeyNotFoundException. Within a row, list order decides which overlapping key wins
        /// a hit and which key a column index names.
        /// </summary>
        private Dictionary<int, List<ucKeyButton>> _keyButtons;
        public Dictionary<int, List<ucKeyButton>> KeyButtons
        {
            get { return _keyButtons; }
            set { _keyButtons = value; }
        }

        /// <summary>
        /// Key under the last press: set by OnMouseDown, and cleared by every OnMouseUp.
        /// </summary>
        private ucKeyButton _activeKeyButton;
        public ucKeyButton ActiveKeyButton
        {
            get
            {
                return _activeKeyButton;
            }
            set { _activeKeyButton = value; }
        }

        /// <summary>
        /// Leaves DisableBackground null and both flags false. Neither constructor builds
        /// KeyButtons, so a subclass must do that after base construction.
        /// </summary>
        public ucKeyPanel(Image normal, Image active)
        {
            this.NormalBackground = normal;
            this.ActiveBackground = active;
        }
        public ucKeyPanel(bool isSupportLangChange, bool isChineseInput,
            Image normal, Image active, Image disable)
        {
            this.IsSupportLanguageChange = isSupportLangChange;
            this.IsChineseInput = isChineseInput;
            this.NormalBackground = normal;
            this.ActiveBackground = active;
            this.DisableBackground = disable;
        }

        /// <summary>
        /// Hook for subclasses to build KeyButtons; the base constructors never call it.
        /// </summary>
        protected virtual void InitialPanelKeys()
        {
        }

        /// <summary>
        /// Hook for subclasses; the base ignores the flag.
        /// </summary>
        public virtual void RefreshPanelKey(bool isChineseInput)
        {
        }

        /// <summary>
        /// A press with y outside 30 to 332 is ignored. Only the computed row is searched, so a key
        /// that spans two rows must appear in both rows' lists.
        /// </summary>
        public virtual void OnMouseDown(Graphics g, int x, int y)
        {
            if (y < V_MARGIN || y > 332)
                return;

            // The clamp test divides by 65, but the row itself is computed with the 79 pitch. For
            // y = 300: 270 / 65 + 1 = 5 > 4, so row 4. For y = 250: 220 / 65 + 1 = 4, not over 4,
            // so 220 / 79 + 1 = 3.
            int nRow = (y - V_MARGIN) / (BTN_HEIGHT) + 1 > 4 ? 4 :
                (y - V_MARGIN) / (BTN_HEIGHT + KEY_H_MARGIN) + 1;

            for (int i = 0; i < this.KeyButtons[nRow].Count; i++)
            {
                // Edges are inclusive, so x equal to Left + Width still hits.
                if (x < this.KeyButtons[nRow][i].DestinateRec.Left ||
                    x > this.KeyButtons[nRow][i].DestinateRec.Left + this.KeyButtons[nRow][i].DestinateRec.Width ||
                    y < this.KeyButtons[nRow][i].DestinateRec.Top ||
                    y > this.KeyButtons[nRow][i].DestinateRec.Top + this.KeyButtons[nRow][i].DestinateRec.Height)
                    continue;

                // Stored before the enable check, so a disabled key is held too; OnMouseUp then
                // returns 0 for it.
                this.ActiveKeyButton = this.KeyButtons[nRow][i];
                if (this.KeyButtons[nRow][i].Enable)
                {
                    // A covering key with its own active image draws that image. Otherwise the
                    // SourceRec area of the panel-wide ActiveBackground is copied onto the key's
                    // spot.
                    if (this.KeyButtons[nRow][i].IsCover && this.KeyButtons[nRow][i].ActiveImage != null)
                        g.DrawImage(this.KeyButtons[nRow][i].ActiveImage,
                            this.KeyButtons[nRow][i].DestinateRec, this.KeyButtons[nRow][i].SourceRec, GraphicsUnit.Pixel);
                    else
                        g.DrawImage(ActiveBackground,
                            this.KeyButtons[nRow][i].DestinateRec, this.KeyButtons[nRow][i].SourceRec, GraphicsUnit.Pixel);
                }

                // The first hit wins, and later keys in the row are not tested.
                break;
            }
        }

        /// <summary>
        /// Returns 0 unless the release lands inside the key that was pressed and that key is
        /// enabled, so sliding off a key cancels it. An enabled key is redrawn in its normal state, and
        /// the key is then forgotten.
        /// </summary>
        public virtual int OnMouseUp(Graphics g, int x, int y)
        {
            int keyCode = 0;
            if (this.ActiveKeyButton != null)
            {
                if (this.ActiveKeyButton.Enable &&
                    x >= this.ActiveKeyButton.DestinateRec.Left &&
                    x <= this.ActiveKeyButton.DestinateRec.Left + this.ActiveKeyButton.DestinateRec.Width &&
                    y >= this.ActiveKeyButton.DestinateRec.Top &&
                    y <= this.ActiveKeyButton.DestinateRec.Top + this.ActiveKeyButton.DestinateRec.Height)
                {
                    // Key code layout: the two bytes of Type, then the first two bytes of KeyChar,
                    // each pair reversed, read as one Int32 in the machine's byte order. On a
                    // little-endian machine, Type 1 and KeyChar 0x31 give the bytes 00 01 00 31,
                    // which read as 0x31000100. GetKeycode and GetSelectedKeycode build the same
                    // value.
                    byte[] tempBy1Type = System.BitConverter.GetBytes((UInt16)this.ActiveKeyButton.Type);
                    byte[] tempBy1Char = System.BitConverter.GetBytes(this.ActiveKeyButton.KeyChar);
                    keyCode = System.BitConverter.ToInt32(new byte[] {
                            tempBy1Type[1], tempBy1Type[0],tempBy1Char[1], tempBy1Char[0]}, 0);
                }
                if (this.ActiveKeyButton.Enable)
                {
                    if (this.ActiveKeyButton.IsCover && this.ActiveKeyButton.NormalImage != null)
                        g.DrawImage(this.ActiveKeyButton.NormalImage,
                            this.ActiveKeyButton.DestinateRec, this.ActiveKeyButton.SourceRec, GraphicsUnit.Pixel);
                    else
                        g.DrawImage(NormalBackground,
                            this.ActiveKeyButton.DestinateRec, this.ActiveKeyButton.SourceRec, GraphicsUnit.Pixel);
                }
            }

            // Cleared even when no key was held, so a second OnMouseUp in a row returns 0.
            this.ActiveKeyButton = null;
            return keyCode;
        }

        /// <summary>
        /// Hit test without drawing or remembering a key. It finds the row as OnMouseDown does, so
        /// for y = 130 the row is 100 / 79 + 1 = 2.
        /// </summary>
        public virtual int GetKeycode(int x, int y)
        {
            // Outside the y range the result is 0, the same as a miss.
            int keyCode = 0;
            if (y < V_MARGIN || y > 332)
                return keyCode;

            int nRow = (y - V_MARGIN) / (BTN_HEIGHT) + 1 > 4 ? 4 :
                (y - V_MARGIN) / (BTN_HEIGHT + KEY_H_MARGIN) + 1;

            for (int i = 0; i < this.KeyButtons[nRow].Count; i++)
            {
                if (x < this.KeyButtons[nRow][i].DestinateRec.Left ||
                    x > this.KeyButtons[nRow][i].DestinateRec.Left + this.KeyButtons[nRow][i].DestinateRec.Width ||
                    y < this.KeyButtons[nRow][i].DestinateRec.Top ||
                    y > this.KeyButtons[nRow][i].DestinateRec.Top + this.KeyButtons[nRow][i].DestinateRec.Height)
                    continue;

                ucKeyButton obj = this.KeyButtons[nRow][i];
                byte[] tempBy1Type = System.BitConverter.GetBytes((UInt16)obj.Type);
                byte[] tempBy1Char = System.BitConverter.GetBytes(obj.KeyChar);
                keyCode = System.BitConverter.ToInt32(new byte[] {
                            tempBy1Type[1], tempBy1Type[0],tempBy1Char[1], tempBy1Char[0]}, 0);

                break;

            }

            return keyCode;

        }

        /// <summary>
        /// selectedRow is zero-based and shifted onto key rows 1 to 4. selectedColumn is the list
        /// index, not the on-screen position. Indexes out of range throw.
        /// </summary>
        public virtual int GetSelectedKeycode(int selectedRow, int selectedColumn)
        {
            ucKeyButton obj = this.KeyButtons[selectedRow + 1][selectedColumn];
            byte[] tempBy1Type = System.BitConverter.GetBytes((UInt16)obj.Type);
            byte[] tempBy1Char = System.BitConverter.GetBytes(obj.KeyChar);
            int keyCode = System.BitConverter.ToInt32(new byte[] {
                            tempBy1Type[1], tempBy1Type[0],tempBy1Char[1], tempBy1Char[0]}, 0);

            return keyCode;

        }

        /// <summary>
        /// The whole NormalBackground is drawn first at 0,0. Keys without IsCover, or without an
        /// image for their state, show through from it, so such a key looks the same whether
        /// enabled or not.
        /// </summary>
        public virtual void OnPaint(Graphics g, bool selected, int selectedRowIndex, int selectedColumnIndex)
        {
            g.DrawImage(this.NormalBackground, 0, 0);

            for (int nRow = 1; nRow < 5; nRow++)
            {
                for (int i = 0; i < this.KeyButtons[nRow].Count; i++)
                {
                    if (this.KeyButtons[nRow][i].Enable)
                    {
                        if (this.KeyButtons[nRow][i].IsCover && this.KeyButtons[nRow][i].NormalImage != null)
                            g.DrawImage(this.KeyButtons[nRow][i].NormalImage,
                                this.KeyButtons[nRow][i].DestinateRec, this.KeyButtons[nRow][i].SourceRec, GraphicsUnit.Pixel);

                    }
                    else
                    {
                        if (this.KeyButtons[nRow][i].IsCover && this.KeyButtons[nRow][i].DisableImage != null)
                            g.DrawImage(this.KeyButtons[nRow][i].DisableImage,
                                this.KeyButtons[nRow][i].DestinateRec, this.KeyButtons[nRow][i].SourceRec, GraphicsUnit.Pixel);
                    }

                    if (selected)
                    {
                        // The selection row is zero-based and the key rows are one-based, hence
                        // the + 1.
                        if (selectedRowIndex + 1 == nRow && selectedColumnIndex == i)
                        {
                            // The frame is inset by one pixel on each side, so its width and
                            // height shrink by 2.
                            Rectangle btnRect = new Rectangle(this.KeyButtons[nRow][i].DestinateRec.X + 1, this.KeyButtons[nRow][i].DestinateRec.Y + 1,
                            this.KeyButtons[nRow][i].DestinateRec.Width - 2, this.KeyButtons[nRow][i].DestinateRec.Height - 2);

                            GraphicsHelper.DrawHollowRoundRectangle(g, System.Drawing.Drawing2D.DashStyle.Solid,
                                2, ThemesManager.Theme.LabelBoxSelectedBorderClr, btnRect, SECOND_MARGIN,
                                SECOND_MARGIN);
                        }
                    }
                }
            }
        }

    }
}
