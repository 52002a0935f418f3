/*
 * Builds the second symbol page of the on-screen keyboard as four rows of ucKeyButton, each key
 * pairing a key type, a character code and its pixel rectangle on the panel. The constructor hands
 * the flags and key images to ucKeyPanel and then fills KeyButtons. Only row 4 depends on
 * IsSupportLanguageChange: when it is set, the space bar is narrowed and a language-switch key
 * sits right after it. RefreshPanelKey rebuilds that row in place, so it relies on row 4 still
 * having the shape InitialPanelKeys gave it for the same flag value.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SOLVIZA.Windows.Forms.Keyboard
{
    /// <summary> 符號 面板2</summary>
    public class ucSymbolKeyPanel2nd : ucKeyPanel
    {
        #region Initial!
        /// <summary> 構造 </summary>
        public ucSymbolKeyPanel2nd(bool isSupportCH, bool isChinese, Image normal, Image active, Image disable)
            : base(isSupportCH, isChinese, normal, active, disable)
        {
            // Fills KeyButtons once the base constructor has finished; the panel holds no keys
            // until this call returns.
            InitialPanelKeys();
        }
        #endregion

        #region Initial key action!
        /// <summary> 執行 - 初始化面板所有按鍵</summary>
        protected override void InitialPanelKeys()
        {
            //symbolKey2 /ucSymbolKeyPanel2nd
            KeyButtons = new Dictionary<int, List<ucKeyButton>>()
            {
                {1, new List<ucKeyButton>()
                    {
                        new ucKeyButton(ucKeyType.Alpha, '\u0015', new Rectangle(10, 30, 89, 65)), //清除 - Clear
                        new ucKeyButton(ucKeyType.Alpha ,'·', new Rectangle(101, 30, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,'…', new Rectangle(147, 30, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,'&', new Rectangle(193, 30, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,'|', new Rectangle(239, 30, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,'^', new Rectangle(285, 30, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,'°', new Rectangle(331, 30, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha, '\u0016',new Rectangle(377, 30, 89, 65))
                    }
                },
                {2, new List<ucKeyButton>()
                    {
                        new ucKeyButton(ucKeyType.Alpha ,'{', new Rectangle(34, 109, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,'}', new Rectangle(80, 109, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,'"', new Rectangle(126, 109, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,'\'', new Rectangle(172, 109, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,'!', new Rectangle(218, 109, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,'_', new Rectangle(264, 109, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,'\\', new Rectangle(310, 109, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,':', new Rectangle(356, 109, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,'/', new Rectangle(402, 109, 44, 65))
                    }
                },
                {3, new List<ucKeyButton>()
                    {
                        new ucKeyButton(ucKeyType.Function ,'\u0014' , new Rectangle(10, 188, 68, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,',', new Rectangle(80, 188, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,';', new Rectangle(126, 188, 44, 65)),
                        new ucKeyButton(ucKeyType.Alpha ,'?', new Rectangle(172, 188, 44, 65)),
                        new ucKeyButton(ucKeyType.BackgroundFunction, '\b',new Rectangle(402, 188, 68, 65)) //返回鍵
                    }
                },
                {4, new List<ucKeyButton>()
                    {
                        new ucKeyButton(ucKeyType.Function, '\u0012',new Rectangle(10, 267, 112, 65)), //Alt
                        new ucKeyButton(ucKeyType.BackgroundFunction,' ' , new Rectangle(124, 267, 224, 65)),
                        new ucKeyButton(ucKeyType.BackgroundFunction, '\r',new Rectangle(350, 267, 112, 65)) //Enter
                    }
                }
            };

            //如果支持爭支持切換的話，將空白鍵的大小修改為如下所示:
            if (IsSupportLanguageChange)
            {
                // Row 4 starts as Alt (x 10 to 122), space (x 124 to 348, width 224) and Enter (x
                // 350 to 462). The space key at index 1 is swapped for a 154-wide one that ends at
                // 278. The switch key goes in right after it, at x 278 to 346. Enter keeps its x
                // of 350, and the row grows from three keys to four.
                KeyButtons[4].RemoveAt(1);
                KeyButtons[4].Insert(1, new ucKeyButton(ucKeyType.BackgroundFunction, ' ', new Rectangle(124, 267, 154, 65)));
                // The switch key has the Function type and carries the KeyFunctionTypes.CHINESE
                // value, cast to char, as its key code.
                KeyButtons[4].Insert(2, new ucKeyButton(ucKeyType.Function, (char)KeyFunctionTypes.CHINESE,new Rectangle(278, 267, 68, 65)));//Kbdlang2 輸入法切換
            }
        }

        /// <summary> 執行 - 刷新按鍵在面板上的位置</summary>
        public override void RefreshPanelKey(bool isChineseInput)
        {
            //---刷新中英標志面板上按鍵的位置----
            IsChineseInput = isChineseInput;
            // IsChineseInput is stored but does not change the layout here; only
            // IsSupportLanguageChange picks between the two shapes of row 4.
            if (IsSupportLanguageChange)
            {
                // Removes the space and switch keys at indexes 1 and 2 and puts back fresh keys
                // with the same rectangles. The row must already hold four keys, as
                // InitialPanelKeys leaves it when the flag is set. Alt at index 0 and Enter at the
                // end stay untouched.
                KeyButtons[4].RemoveRange(1, 2);
                KeyButtons[4].Insert(1, new ucKeyButton(ucKeyType.BackgroundFunction, ' ', new Rectangle(124, 267, 154, 65)));
                KeyButtons[4].Insert(2, new ucKeyButton(ucKeyType.Function, (char)KeyFunctionTypes.CHINESE, new Rectangle(278, 267, 68, 65)));
            }
            else
            {
                // Without language switching the row holds three keys, so only the space bar at
                // index 1 is replaced, again with the full 224-wide key.
                KeyButtons[4].RemoveAt(1);
                KeyButtons[4].Insert(1, new ucKeyButton(ucKeyType.BackgroundFunction, ' ', new Rectangle(124, 267, 224, 65)));
            }
        }
        #endregion
    }
}
