/*
 * Numeric keypad panel built on the key-panel base. It lays out four rows of digit keys plus a
 * right-hand column of tall keys, then edits the row lists according to constructor flags. One
 * constructor builds the plain pad and, when Chinese support is on, swaps function keys into the
 * bottom row. The other can split the tall top-right key in two and can merge the bottom-left keys
 * into one wide zero. Its own OnMouseDown uses this file's sizes, while OnMouseUp, GetKeycode and
 * OnPaint are inherited from the base.
 */
using System.Drawing;
using System.Collections.Generic;
using SOLVIZA.Resources;

namespace SOLVIZA.Windows.Forms.Keyboard
{
    public class ucNumericKeyPanel : ucKeyPanel
    {
        /// <summary>
        /// The base stores the flags and images first, and the layout is built here because the
        /// base never builds it.
        /// </summary>
        public ucNumericKeyPanel(bool isSupportCH, bool isChinese,
            Image normal, Image active, Image disable)
            : base(isSupportCH, isChinese, normal, active, disable)
        {
            this.InitialPanelKeys(isSupportCH); 
        }

        /// <summary>
        /// On this path both language flags stay false and DisableBackground stays null.
        /// </summary>
        public ucNumericKeyPanel(bool isScient, bool isCodePanel, Image normal, Image active)
            : base(normal, active)
        {
            this.InitialPanelKeys(isScient, isCodePanel);
        }

        #region Members

        /// <summary>
        /// These hide the base constants of the same names. The base GetKeycode, which is not
        /// overridden, still uses the base sizes.
        /// </summary>
        private const int H_MARGIN = 12;
        private const int V_MARGIN = 11;
        private const int BTN_WIDTH = 110;
        private const int BTN_HEIGHT = 74;
        private const int FUNCBTN_WIDTH = 90;
        private const int KEY_H_MARGIN = 9;
        private const int KEY_W_MARGIN = 12;

        /// <summary>
        /// BIGBTN_HEIGHT covers two rows: 74 + 9 + 74 = 157, plus one. ZEROBTN_WIDTH spans three
        /// columns: 3 × 110 + 2 × 12 = 354.
        /// </summary>
        private const int BIGBTN_HEIGHT = 158;
        private const int ZEROBTN_WIDTH = 354;

        #endregion

        #region Methods

        /// <summary>
        /// Columns start at x 12, 134, 256 and 378, and rows start at y 11, 94, 177 and 260 (pitch
        /// 110 + 12 across and 74 + 9 down). Each tall right-hand key sits in two row lists with
        /// the same rectangle, so a hit in either row finds it.
        /// </summary>
        protected override void InitialPanelKeys()
        {
            Dictionary<int, List<ucKeyButton>> tmpKeyBtns = new Dictionary<int, List<ucKeyButton>>();

            tmpKeyBtns.Add(1, new List<ucKeyButton>()
            {
                new ucKeyButton(ucKeyType.Alpha, '1', new Rectangle(H_MARGIN, V_MARGIN, BTN_WIDTH, BTN_HEIGHT)),
                new ucKeyButton(ucKeyType.Alpha, '2', new Rectangle(BTN_WIDTH + KEY_W_MARGIN + H_MARGIN, V_MARGIN, BTN_WIDTH, BTN_HEIGHT)),
                new ucKeyButton(ucKeyType.Alpha, '3', new Rectangle(2 * BTN_WIDTH + 2 * KEY_W_MARGIN + H_MARGIN, V_MARGIN, BTN_WIDTH, BTN_HEIGHT)),
                new ucKeyButton(ucKeyType.BackgroundFunction, '\b', new Rectangle(3 * BTN_WIDTH + 3 * KEY_W_MARGIN + H_MARGIN, V_MARGIN, FUNCBTN_WIDTH, BIGBTN_HEIGHT))
            });

            // The backspace entry repeats row 1's rectangle, with its top at V_MARGIN.
            tmpKeyBtns.Add(2, new List<ucKeyButton>()
            {
                new ucKeyButton(ucKeyType.Alpha, '4', new Rectangle(H_MARGIN,BTN_HEIGHT + KEY_H_MARGIN + V_MARGIN, BTN_WIDTH, BTN_HEIGHT)),
                new ucKeyButton(ucKeyType.Alpha, '5', new Rectangle(BTN_WIDTH + KEY_W_MARGIN + H_MARGIN,BTN_HEIGHT + KEY_H_MARGIN + V_MARGIN, BTN_WIDTH, BTN_HEIGHT)),
                new ucKeyButton(ucKeyType.Alpha, '6', new Rectangle(2 * BTN_WIDTH + 2 * KEY_W_MARGIN + H_MARGIN, BTN_HEIGHT + KEY_H_MARGIN + V_MARGIN, BTN_WIDTH, BTN_HEIGHT)),
                new ucKeyButton(ucKeyType.BackgroundFunction, '\b', new Rectangle(3 * BTN_WIDTH + 3 * KEY_W_MARGIN + H_MARGIN, V_MARGIN, FUNCBTN_WIDTH, BIGBTN_HEIGHT))
            });

            tmpKeyBtns.Add(3, new List<ucKeyButton>()
            {
                new ucKeyButton(ucKeyType.Alpha, '7', new Rectangle(H_MARGIN, 2 * BTN_HEIGHT + 2 * KEY_H_MARGIN + V_MARGIN, BTN_WIDTH, BTN_HEIGHT)),
                new ucKeyButton(ucKeyType.Alpha, '8', new Rectangle(BTN_WIDTH + KEY_W_MARGIN + H_MARGIN, 2 * BTN_HEIGHT + 2 * KEY_H_MARGIN + V_MARGIN, BTN_WIDTH, BTN_HEIGHT)),
                new ucKeyButton(ucKeyType.Alpha, '9', new Rectangle(2 * BTN_WIDTH + 2 * KEY_W_MARGIN + H_MARGIN, 2 * BTN_HEIGHT + 2 * KEY_H_MARGIN + V_MARGIN, BTN_WIDTH, BTN_HEIGHT)),
                new ucKeyButton(ucKeyType.BackgroundFunction, '\r', new Rectangle(3 * BTN_WIDTH + 3 * KEY_W_MARGIN + H_MARGIN, 2 * BTN_HEIGHT + 2 * KEY_H_MARGIN + V_MARGIN, FUNCBTN_WIDTH, BIGBTN_HEIGHT))
            });

            // Bottom row before any flags: a control-character key, '0', '.' and the tall Enter
            // from row 3, at indexes 0 to 3. The flag methods below depend on these indexes.
            tmpKeyBtns.Add(4, new List<ucKeyButton>()
            {
                new ucKeyButton(ucKeyType.Alpha, '\u0015', new Rectangle(H_MARGIN, 3 * BTN_HEIGHT + 3 * KEY_H_MARGIN + V_MARGIN, BTN_WIDTH, BTN_HEIGHT)),
                new ucKeyButton(ucKeyType.Alpha, '0', new Rectangle(BTN_WIDTH + KEY_W_MARGIN + H_MARGIN, 3 * BTN_HEIGHT + 3 * KEY_H_MARGIN + V_MARGIN, BTN_WIDTH, BTN_HEIGHT)),
                new ucKeyButton(ucKeyType.Alpha, '.', new Rectangle(2 * BTN_WIDTH + 2 * KEY_W_MARGIN + H_MARGIN, 3 * BTN_HEIGHT + 3 * KEY_H_MARGIN + V_MARGIN, BTN_WIDTH, BTN_HEIGHT)),
                new ucKeyButton(ucKeyType.BackgroundFunction, '\r', new Rectangle(3 * BTN_WIDTH + 3 * KEY_W_MARGIN + H_MARGIN, 2 * BTN_HEIGHT + 2 * KEY_H_MARGIN + V_MARGIN, FUNCBTN_WIDTH, BIGBTN_HEIGHT))
            });

            this.KeyButtons = tmpKeyBtns;
        }

        protected void InitialPanelKeys(bool isSupportCH)
        {
            this.InitialPanelKeys();

            if (isSupportCH)
            {
                // Index 2 is removed before index 0 so the lower index still points at the
                // intended key. The row is now '0' and Enter.
                this.KeyButtons[4].RemoveAt(2);
                this.KeyButtons[4].RemoveAt(0);
                this.KeyButtons[4].Insert(0, new ucKeyButton(ucKeyType.Function, '\u0013',
                    new Rectangle(H_MARGIN, 3 * BTN_HEIGHT + 3 * KEY_H_MARGIN + V_MARGIN, BTN_WIDTH, BTN_HEIGHT)));
                // Also inserted at 0, so this key at x 256 becomes index 0 and the key at x 12
                // becomes index 1. List order no longer follows screen order.
                this.KeyButtons[4].Insert(0, new ucKeyButton(ucKeyType.Function, '\u0012',
                    new Rectangle(2 * BTN_WIDTH + 2 * KEY_W_MARGIN + H_MARGIN, 3 * BTN_HEIGHT + 3 * KEY_H_MARGIN + V_MARGIN, BTN_WIDTH, BTN_HEIGHT)));
            }
        }

        /// <summary>
        /// Each flag acts on its own, and both can apply to one panel.
        /// </summary>
        protected void InitialPanelKeys(bool isScient, bool isCodePanel)
        {
            this.InitialPanelKeys();

            if (isScient)
            {
                // Index 3 is the tall key in rows 1 and 2. It is replaced by one normal-height key
                // per row, so the right column gains a key.
                this.KeyButtons[1].RemoveAt(3);
                this.KeyButtons[2].RemoveAt(3);
                this.KeyButtons[1].Insert(3, new ucKeyButton(ucKeyType.Alpha, '\u0016', 
                    new Rectangle(3 * BTN_WIDTH + 3 * KEY_W_MARGIN + H_MARGIN, V_MARGIN, FUNCBTN_WIDTH, BTN_HEIGHT)));
                this.KeyButtons[2].Insert(3, new ucKeyButton(ucKeyType.BackgroundFunction, '\b', 
                    new Rectangle(3 * BTN_WIDTH + 3 * KEY_W_MARGIN + H_MARGIN, BTN_HEIGHT + KEY_H_MARGIN + V_MARGIN, FUNCBTN_WIDTH, BTN_HEIGHT)));
            }

            if (isCodePanel)
            {
                // Removing 2, then 1, then 0 leaves only Enter. The wide '0' inserted at 0 then
                // spans the first three columns.
                this.KeyButtons[4].RemoveAt(2);
                this.KeyButtons[4].RemoveAt(1);
                this.KeyButtons[4].RemoveAt(0);
                this.KeyButtons[4].Insert(0, new ucKeyButton(ucKeyType.Alpha, '0',
                    new Rectangle(H_MARGIN, 3 * BTN_HEIGHT + 3 * KEY_H_MARGIN + V_MARGIN, ZEROBTN_WIDTH, BTN_HEIGHT)));
            }
        }

        /// <summary>
        /// Same steps as the base, but with this panel's constants. y must lie from 11 to 334, the
        /// bottom of row 4 (260 + 74).
        /// </summary>
        public override void OnMouseDown(Graphics g, int x, int y)
        {
            if (y < V_MARGIN || y > 334)
                return;

            // The row pitch is 83. For y = 200: 189 / 74 + 1 = 3, so the row is 189 / 83 + 1 = 3.
            // For y = 334: 323 / 74 + 1 = 5 > 4, so row 4.
            int nRow = (y - V_MARGIN) / (BTN_HEIGHT) + 1 > 4 ? 4 :
                (y - V_MARGIN) / (BTN_HEIGHT + KEY_H_MARGIN) + 1;

            for (int i = 0; i < this.KeyButtons[nRow].Count; i++)
            {
                if (x < this.KeyButtons[nRow][i].DestinateRec.Left ||
                    x > this.KeyButtons[nRow][i].DestinateRec.Left + this.KeyButtons[nRow][i].DestinateRec.Width ||
                    y < this.KeyButtons[nRow][i].DestinateRec.Top ||
                    y > this.KeyButtons[nRow][i].DestinateRec.Top + this.KeyButtons[nRow][i].DestinateRec.Height)
                    continue;

                this.ActiveKeyButton = this.KeyButtons[nRow][i];
                if (this.KeyButtons[nRow][i].Enable)
                {
                    if (this.KeyButtons[nRow][i].IsCover && this.KeyButtons[nRow][i].ActiveImage != null)
                        g.DrawImage(this.KeyButtons[nRow][i].ActiveImage,
                            this.KeyButtons[nRow][i].DestinateRec, this.KeyButtons[nRow][i].SourceRec, GraphicsUnit.Pixel);
                    else
                        g.DrawImage(ActiveBackground,
                            this.KeyButtons[nRow][i].DestinateRec, this.KeyButtons[nRow][i].SourceRec, GraphicsUnit.Pixel);
                }

                break;
            }
        }

        /// <summary>
        /// Only stores the flag; the key layout is not rebuilt.
        /// </summary>
        public override void RefreshPanelKey(bool isChineseInput)
        {
            this.IsChineseInput = isChineseInput;
        }

        #endregion
    }
}
