/*
 * Builds the symbol keyboard as a dictionary of four rows of key buttons, each with a character or
 * function code and a pixel rectangle. The constructor hands the language flags and key images to
 * the base and then fills KeyButtons through InitialPanelKeys. Only row 4 varies: when language
 * change is supported, the space bar shares its span with a CHINESE key. RefreshPanelKey stores
 * the input state and rebuilds that row's middle keys by index. Both methods rely on row 4 holding
 * SYM at index 0 and Space at index 1, with CHINESE at 2 when it is present.
 */
using System.Collections.Generic;
using System.Drawing;

namespace SOLVIZA.Windows.Forms.Keyboard {
    /// <summary>
    /// Symbol layout with four rows keyed 1 to 4.
    /// </summary>
    public class ucSymbolKeyPanel : ucKeyPanel {

        public ucSymbolKeyPanel(bool isSupportCH, bool isChinese, Image normal, Image active, Image disable) : base(isSupportCH, isChinese, normal, active, disable) {
            // Fills KeyButtons with a new dictionary, so any rows assigned before this call are
            // replaced.
            InitialPanelKeys();
        }

        /// <summary>
        /// Function and BackgroundFunction keys store a KeyFunctionTypes value cast to char in
        /// place of a printable character. The ucKeyType tells them apart from the Alpha keys.
        /// </summary>
        protected override void InitialPanelKeys() {
            // Rows sit at y 30, 109, 188 and 267 and are 65 px high. Regular keys are 44 px wide
            // on a 46 px step, and row 2 is indented to x 34.
            KeyButtons = new Dictionary<int, List<ucKeyButton>> {
                /// Upper panel keys.
                { 1, new List<ucKeyButton> { 
                    /// Line 1
                    new ucKeyButton(ucKeyType.Alpha, '1', new Rectangle(10, 30, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '2', new Rectangle(56, 30, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '3', new Rectangle(102, 30, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '4', new Rectangle(148, 30, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '5', new Rectangle(194, 30, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '6', new Rectangle(240, 30, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '7', new Rectangle(286, 30, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '8', new Rectangle(332, 30, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '9', new Rectangle(378, 30, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '0', new Rectangle(424, 30, 44, 65))
                } },
                { 2, new List<ucKeyButton> { 
                    /// Line 2
                    new ucKeyButton(ucKeyType.Alpha, '.', new Rectangle(34, 109, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '+', new Rectangle(80, 109, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '-', new Rectangle(126, 109, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '~', new Rectangle(172, 109, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '@', new Rectangle(218, 109, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '#', new Rectangle(264, 109, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '$', new Rectangle(310, 109, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '%', new Rectangle(356, 109, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '*', new Rectangle(402, 109, 44, 65))
                } },
                { 3, new List<ucKeyButton> { 
                    /// Line 3
                    new ucKeyButton(ucKeyType.Function, (char)KeyFunctionTypes.CAPS, new Rectangle(10, 188, 68, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '[', new Rectangle(80, 188, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, ']', new Rectangle(126, 188, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '(', new Rectangle(172, 188, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, ')', new Rectangle(218, 188, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '<', new Rectangle(264, 188, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '>', new Rectangle(310, 188, 44, 65)),
                    new ucKeyButton(ucKeyType.Alpha, '=', new Rectangle(356, 188, 44, 65)),

                    new ucKeyButton(ucKeyType.BackgroundFunction, (char)KeyFunctionTypes.Backspace, new Rectangle(402, 188, 68, 65)),
                } },
                { 4, new List<ucKeyButton> { 
                    /// Line 4 fuctions
                    new ucKeyButton(ucKeyType.Function, (char)KeyFunctionTypes.SYM, new Rectangle(10, 267, 112, 65)),
                    new ucKeyButton(ucKeyType.BackgroundFunction, (char)KeyFunctionTypes.Space, new Rectangle(124, 267, 224, 65)),
                    new ucKeyButton(ucKeyType.BackgroundFunction, (char)KeyFunctionTypes.Enter, new Rectangle(350, 267, 112, 65))
                } }
            };
            // With language change supported, the 224 px space key is split into a 154 px space
            // and a 68 px CHINESE key at x 278. Both fit inside the old span of 124 to 348, so
            // Enter at 350 stays put.
            if (IsSupportLanguageChange) {
                // Index 1 holds the full-width space just built, so removing it leaves the row as
                // SYM, Enter.
                KeyButtons[4].RemoveAt(1);
                // The narrower space ends at 124 + 154 = 278, exactly where the CHINESE key
                // begins.
                KeyButtons[4].Insert(1, new ucKeyButton(ucKeyType.BackgroundFunction, (char)KeyFunctionTypes.Space, new Rectangle(124, 267, 154, 65)));
                // Inserting at 2 pushes Enter to index 3, giving the order SYM, Space, CHINESE,
                // Enter. CHINESE ends at 346, leaving the same 2 px gap before Enter as the
                // full-width space did.
                KeyButtons[4].Insert(2, new ucKeyButton(ucKeyType.Function, (char)KeyFunctionTypes.CHINESE, new Rectangle(278, 267, 68, 65)));
            }
        }

        /// <summary>
        /// Row 4 is edited by position, so it must keep SYM at index 0 and Space at index 1.
        /// </summary>
        public override void RefreshPanelKey(bool isChineseInput) {
            ///基类. 表示是否是中文状态
            IsChineseInput = isChineseInput;
            // Both branches rebuild only the middle of row 4 and leave SYM and Enter untouched, so
            // key positions match what InitialPanelKeys produced for the same flag.
            if (IsSupportLanguageChange) {
                // Expects the split layout, with Space at 1 and CHINESE at 2, and removes both
                // before recreating them.
                KeyButtons[4].RemoveRange(1, 2);
                // New key objects get the same rectangles as in InitialPanelKeys, 154 px wide
                // starting at 124.
                KeyButtons[4].Insert(1, new ucKeyButton(ucKeyType.BackgroundFunction, (char)KeyFunctionTypes.Space, new Rectangle(124, 267, 154, 65)));
                KeyButtons[4].Insert(2, new ucKeyButton(ucKeyType.Function, (char)KeyFunctionTypes.CHINESE, new Rectangle(278, 267, 68, 65)));
            } else {
                // In this layout index 1 is the single full-width space, which is swapped for a
                // new 224 px key covering 124 to 348.
                KeyButtons[4].RemoveAt(1);
                KeyButtons[4].Insert(1, new ucKeyButton(ucKeyType.BackgroundFunction, (char)KeyFunctionTypes.Space, new Rectangle(124, 267, 224, 65)));
            }
        }
    }
}
