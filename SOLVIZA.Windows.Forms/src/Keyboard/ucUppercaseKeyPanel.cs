/*
 * Lays out the uppercase on-screen keyboard: each key is a ucKeyButton with a key type, a
 * character and a fixed pixel rectangle, grouped by row in KeyButtons. The base constructor takes
 * the flags and key images, then InitialPanelKeys builds all four rows and, when
 * IsSupportLanguageChange is set, splits the space key to make room for a language key.
 * RefreshPanelKey later rebuilds only that part of row 4 in place, so it relies on row 4 still
 * having the shape InitialPanelKeys gave it.
 */
using System.Collections.Generic;
using System.Drawing;

namespace SOLVIZA.Windows.Forms.Keyboard
{
    /// <summary>
    /// Uppercase layout. KeyButtons maps row numbers 1 to 4 to that row's keys, in left-to-right
    /// order. Only row 4 changes shape with the language-change setting.
    /// </summary>
    public class ucUppercaseKeyPanel : ucKeyPanel
    {
        /// <summary>
        /// Hands both flags and the three images to ucKeyPanel unchanged; this class fills
        /// KeyButtons only after the base constructor has returned.
        /// </summary>
        public ucUppercaseKeyPanel(bool isSupportCH, bool isChinese,
                                        Image normal, Image active, Image disable)
            : base(isSupportCH, isChinese, normal, active, disable)
        {
            // Runs after the base constructor, so everything the base sets up from the arguments
            // is in place before the keys are built.
            InitialPanelKeys();
        }

        #region interface
        /// <summary>
        /// Assigns a fresh dictionary on each call, so any earlier rows and their buttons are
        /// dropped rather than merged. Letters are Alpha keys, CAPS and SYM are Function keys, and
        /// Backspace, space and Enter are BackgroundFunction keys. Enter's '\r' is char 13 and
        /// space is char 32, the same codes as KeyFunctionTypes.Enter and Space. Row 3 has a
        /// 68-wide CAPS key at 10..78 and a 68-wide Backspace at 402..470 around the letters. Row
        /// 1's last key, P, sits at 10 + 9*46 = 424 and ends at 468.
        /// </summary>
        protected override void InitialPanelKeys()
        {

            #region line1
            // Letter keys are 44x65 with a 46-pixel pitch, leaving a 2-pixel gap. Rows start at y
            // 30, 109, 188 and 267: 65 high plus a 14-pixel gap. Row 2 starts at 34, shifted 24
            // from row 1's 10. Row 4 spans 10..122, 124..348 and 350..462.
            KeyButtons = new Dictionary<int, List<ucKeyButton>>{
			                                                    {1,new List<ucKeyButton>{
			                                                        #region 1 line 10 key
			                                                        new ucKeyButton(ucKeyType.Alpha,'Q',
			                                                                        new Rectangle( 10,  30,44,65)),
			                                                        new ucKeyButton(ucKeyType.Alpha,'W',
			                                                                        new Rectangle( 56,  30,44,65)),
			                                                        new ucKeyButton(ucKeyType.Alpha,'E',
			                                                                       new Rectangle(102,  30,44,65)),
			                                                        new ucKeyButton(ucKeyType.Alpha,'R',
			                                                                       new Rectangle(148,  30,44,65)),
			                                                        new ucKeyButton(ucKeyType.Alpha,'T',
			                                                                        new Rectangle(194,  30,44,65)),
			                                                        new ucKeyButton(ucKeyType.Alpha,'Y',
			                                                                        new Rectangle(240,  30,44,65)),
			                                                        new ucKeyButton(ucKeyType.Alpha,'U',
			                                                                        new Rectangle(286,  30,44,65)),
			                                                        new ucKeyButton(ucKeyType.Alpha,'I',
			                                                                        new Rectangle(332,  30,44,65)),
			                                                        new ucKeyButton(ucKeyType.Alpha,'O',
			                                                                        new Rectangle(378,  30,44,65)),
			                                                        new ucKeyButton(ucKeyType.Alpha,'P',
			                                                                        new Rectangle(424,  30,44,65)),
			                                                    #endregion
			                                                    }

			                                                    },
			                        #endregion line1
			        #region line2
			                                                    {2,new List<ucKeyButton>{
			                                                        #region 2 line 9 key
			                     new ucKeyButton(ucKeyType.Alpha,'A',
			                                    new Rectangle( 34, 109,44,65)),
			                     new ucKeyButton(ucKeyType.Alpha,'S',
			                                     new Rectangle( 80, 109,44,65)),
			                     new ucKeyButton(ucKeyType.Alpha,'D',
			                                     new Rectangle(126, 109,44,65)),
			                     new ucKeyButton(ucKeyType.Alpha,'F',
			                                    new Rectangle(172, 109,44,65)),
			                     new ucKeyButton(ucKeyType.Alpha,'G',
			                                      new Rectangle(218, 109,44,65)),
			                     new ucKeyButton(ucKeyType.Alpha,'H',
			                                    new Rectangle(264, 109,44,65)),
			                     new ucKeyButton(ucKeyType.Alpha,'J',
			                                    new Rectangle(310, 109,44,65)),
			                     new ucKeyButton(ucKeyType.Alpha,'K',
			                                    new Rectangle(356, 109,44,65)),
			                     new ucKeyButton(ucKeyType.Alpha,'L',
			                                    new Rectangle(402, 109,44,65)),
			                    #endregion
			                                                    }
			                                                    },

			                            #endregion
			        #region line3
			                                        {3, new List<ucKeyButton>{
			                                            #region 3 line 9 key

			                         new ucKeyButton(ucKeyType.Function,(char)KeyFunctionTypes.CAPS,
			                                        new Rectangle( 10, 188,68,65)),
			                         new ucKeyButton(ucKeyType.Alpha,'Z',
			                                         new Rectangle( 80, 188,44,65)),
			                         new ucKeyButton(ucKeyType.Alpha,'X',
			                                         new Rectangle(126, 188,44,65)),
			                         new ucKeyButton(ucKeyType.Alpha,'C',
			                                         new Rectangle(172, 188,44,65)),
			                         new ucKeyButton(ucKeyType.Alpha,'V',
			                                        new Rectangle(218, 188,44,65)),
			                         new ucKeyButton(ucKeyType.Alpha,'B',
			                                          new Rectangle(264, 188,44,65)),
			                         new ucKeyButton(ucKeyType.Alpha,'N',
			                                        new Rectangle(310, 188,44,65)),
			                         new ucKeyButton(ucKeyType.Alpha,'M',
			                                        new Rectangle(356, 188,44,65)),
			                         new ucKeyButton(ucKeyType.BackgroundFunction,(char)KeyFunctionTypes.Backspace,
			                                        new Rectangle(402, 188,68,65)),
			                            #endregion
			                                        }
			                                        },
			                     #endregion
			               #region line4
			                                        {4, new List<ucKeyButton>{
			                                            #region 4 line 3 key
			                              new ucKeyButton(ucKeyType.Function,(char)KeyFunctionTypes.SYM,
			                                new Rectangle( 10,267,112,65)),
			                              new ucKeyButton(ucKeyType.BackgroundFunction,' ',
			                                new Rectangle(124,267,224,65)),
			                              new ucKeyButton(ucKeyType.BackgroundFunction,'\r',
			                                new Rectangle(350,267,112,65)),
			                    #endregion
			                                        }
			                                        }
			                                        };
			        #endregion
	        #region change language
            // Shrinks the space key at index 1 from 224 to 154 wide (124..278) and adds a 68-wide
            // key at 278..346. The last key stays at 350.
            if (IsSupportLanguageChange)
            {
                // Row 4 must hold the space key at index 1. It is removed before the insert so the
                // indexes below stay in step.
                KeyButtons[4].RemoveAt(1);
                // After the removal, index 1 holds Enter. This insert pushes Enter to index 2 and
                // the next insert pushes it to 3, so the row ends as SYM, space, CHINESE, Enter:
                // four keys instead of three.
                KeyButtons[4].Insert(1, new ucKeyButton(ucKeyType.BackgroundFunction, ' ',
                                                        new Rectangle(124, 267, 154, 65)));
                // (char)KeyFunctionTypes.CHINESE is char 17, a control code that no letter key
                // uses, paired with the Function type. This key meets the space key at 278 with no
                // gap.
                KeyButtons[4].Insert(2, new ucKeyButton(ucKeyType.Function, (char)KeyFunctionTypes.CHINESE,
                                                        new Rectangle(278, 267, 68, 65)));
            }
	        #endregion
        }
        /// <summary>
        /// Rebuilds only the space key at index 1 of row 4 and, when language change is supported,
        /// inserts the extra key at index 2. The other rows are left as built.
        /// </summary>
        public override void RefreshPanelKey( bool isChineseInput)
        {
            // Records the input language on the panel; the keys rebuilt below look the same for
            // either value.
            IsChineseInput = isChineseInput;

            #region change language
            if (IsSupportLanguageChange)
            {
                // RemoveRange(1, 2) takes out indexes 1 and 2, which in the four-key row are the
                // space and CHINESE keys, leaving SYM and Enter. List throws if the row holds
                // fewer than three keys.
                KeyButtons[4].RemoveRange(1, 2);
                // The keys are inserted in index order, so the space key lands at 1 and the next
                // key at 2. Enter moves back to index 3, and every key has the same rectangle
                // InitialPanelKeys gives it.
                KeyButtons[4].Insert(1, new ucKeyButton(ucKeyType.BackgroundFunction, ' ',
                                                        new Rectangle(124, 267, 154, 65)));
                KeyButtons[4].Insert(2, new ucKeyButton(ucKeyType.Function, (char)KeyFunctionTypes.CHINESE,
                                                        new Rectangle(278, 267, 68, 65)));
            }
            else
            {
                // Full-width space, the same 124..348 span as the layout built without language
                // change.
                KeyButtons[4].RemoveAt(1);
                // In the three-key row, index 1 is the space key. Its replacement goes back
                // between SYM at 10..122 and Enter at 350..462.
                KeyButtons[4].Insert(1, new ucKeyButton(ucKeyType.BackgroundFunction, ' ',
                                                        new Rectangle(124, 267, 224, 65)));
            }
            #endregion
        }
        #endregion
    }
}
