/*
 * Lays out an on-screen lowercase keyboard as four numbered rows of key buttons, each with a fixed
 * pixel rectangle, and stores them in KeyButtons keyed 1 to 4. The constructor builds the layout
 * once. When IsSupportLanguageChange is true, row 4 gets a narrower space bar plus a language key.
 * RefreshPanelKey records the input-language flag and rebuilds the space slot of row 4 to match.
 */
using System.Collections.Generic;
using System.Drawing;

namespace SOLVIZA.Windows.Forms.Keyboard
{
    public class ucLowercaseKeyPanel:ucKeyPanel
    {
        /// <summary>
        /// The base constructor runs before this body, so InitialPanelKeys sees base state,
        /// including IsSupportLanguageChange, as the base constructor left it.
        /// </summary>
        public ucLowercaseKeyPanel(bool isSupportCH,bool isChinese,Image normal,Image active,Image disable):base(isSupportCH,isChinese,normal,active, disable)
        {
            InitialPanelKeys();
        }

        protected override void InitialPanelKeys()
        {
            // Letter keys are 44 px wide on a 46 px pitch, and rows sit at y = 30, 109, 188 and
            // 267, which is 79 px apart with 65 px tall keys. Row 2 starts 24 px further right
            // than row 1 (34 against 10). Row 3 frames its letters with 68 px CAPS and Backspace
            // keys, so CAPS spans 10 to 78 and 'z' starts at 80.
            KeyButtons = new Dictionary<int, List<ucKeyButton>>() { { 1, new List<ucKeyButton>() { 
                new ucKeyButton(ucKeyType.Alpha, 'q', new Rectangle(10, 30, 44, 65)), new ucKeyButton(ucKeyType.Alpha, 'w', new Rectangle(56, 30, 44, 65)),
                new ucKeyButton(ucKeyType.Alpha, 'e', new Rectangle(102, 30, 44, 65)), new ucKeyButton(ucKeyType.Alpha, 'r', new Rectangle(148, 30, 44, 65)),
                new ucKeyButton(ucKeyType.Alpha, 't', new Rectangle(194, 30, 44, 65)), new ucKeyButton(ucKeyType.Alpha, 'y', new Rectangle(240, 30, 44, 65)),
                new ucKeyButton(ucKeyType.Alpha, 'u', new Rectangle(286, 30, 44, 65)),new ucKeyButton(ucKeyType.Alpha,'i',new Rectangle(332,30,44,65)),
                new ucKeyButton(ucKeyType.Alpha,'o',new Rectangle(378,30,44,65)),new ucKeyButton(ucKeyType.Alpha,'p',new Rectangle(424,30,44,65))}},
               {2,new List<ucKeyButton>(){new ucKeyButton(ucKeyType.Alpha,'a',new Rectangle(34,109,44,65)),new ucKeyButton(ucKeyType.Alpha,'s',new Rectangle(80,109,44,65)),
               new ucKeyButton(ucKeyType.Alpha,'d',new Rectangle(126,109,44,65)),new ucKeyButton(ucKeyType.Alpha,'f',new Rectangle(172,109,44,65)),
               new ucKeyButton(ucKeyType.Alpha,'g',new Rectangle(218,109,44,65)),new ucKeyButton(ucKeyType.Alpha,'h',new Rectangle(264,109,44,65)),
               new ucKeyButton(ucKeyType.Alpha,'j',new Rectangle(310,109,44,65)),new ucKeyButton(ucKeyType.Alpha,'k',new Rectangle(356,109,44,65)),
               new ucKeyButton(ucKeyType.Alpha,'l',new Rectangle(402,109,44,65))
               }},
               {3,new List<ucKeyButton>(){new ucKeyButton(ucKeyType.Function,(char)KeyFunctionTypes.CAPS,new Rectangle(10,188,68,65)),
               new ucKeyButton(ucKeyType.Alpha,'z',new Rectangle(80,188,44,65)),new ucKeyButton(ucKeyType.Alpha,'x',new Rectangle(126,188,44,65)),new ucKeyButton(ucKeyType.Alpha,'c',new Rectangle(172,188,44,65)),
               new ucKeyButton(ucKeyType.Alpha,'v',new Rectangle(218,188,44,65)),new ucKeyButton(ucKeyType.Alpha,'b',new Rectangle(264,188,44,65)),
               new ucKeyButton(ucKeyType.Alpha,'n',new Rectangle(310,188,44,65)),new ucKeyButton(ucKeyType.Alpha,'m',new Rectangle(356,188,44,65)),
               new ucKeyButton(ucKeyType.BackgroundFunction,(char)KeyFunctionTypes.Backspace,new Rectangle(402,188,68,65))
               }},
                {4,new List<ucKeyButton>(){ new ucKeyButton(ucKeyType.Function,(char)KeyFunctionTypes.SYM,new Rectangle(10,267,112,65)),
                new ucKeyButton(ucKeyType.BackgroundFunction,' ',new Rectangle(124,267,224,65)),
                new ucKeyButton(ucKeyType.BackgroundFunction,'\r',new Rectangle(350,267,112,65))
            }}};
            // Row 4 is built as SYM, space, Enter. Removing index 1 and inserting twice turns it
            // into SYM, space, CHINESE, Enter, with the space cut from 224 to 154 px so the 68 px
            // language key fits between 278 and 346, before Enter at 350.
            if (IsSupportLanguageChange)
            {
                KeyButtons[4].RemoveAt(1);
                KeyButtons[4].Insert(1,new ucKeyButton(ucKeyType.BackgroundFunction, ' ', new Rectangle(124, 267, 154, 65)));
                KeyButtons[4].Insert(2, new ucKeyButton(ucKeyType.Function, (char)KeyFunctionTypes.CHINESE, new Rectangle(278, 267, 68, 65)));
            }
        }

        /// <summary>
        /// Only the space slot at index 1 of row 4, and the language key at index 2 when present, are rebuilt here. The space width is 154 or 224 px,
        /// depending on whether the language key shares the row.
        /// </summary>
        public override void RefreshPanelKey(bool isChineseInput)
        {
            IsChineseInput = isChineseInput;
            if (IsSupportLanguageChange)
            {
                KeyButtons[4].RemoveAt(1);
                KeyButtons[4].Insert(1, new ucKeyButton(ucKeyType.BackgroundFunction, ' ', new Rectangle(124, 267, 154, 65)));
                // Index 2 is overwritten rather than inserted, so the row keeps four entries. This
                // relies on the language key already sitting at index 2 from InitialPanelKeys.
                KeyButtons[4][2] = new ucKeyButton(ucKeyType.Function, (char)KeyFunctionTypes.CHINESE, new Rectangle(278, 267, 68, 65));
            }
            else
            {
                // Without the language key the space slot gets its full 224 px width, reaching
                // from 124 to 348, just before Enter at 350.
                KeyButtons[4].RemoveAt(1);
                KeyButtons[4].Insert(1, new ucKeyButton(ucKeyType.BackgroundFunction, ' ', new Rectangle(124, 267, 224, 65)));
            }
        }
    }
}
