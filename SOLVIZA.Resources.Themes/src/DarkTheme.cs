/*
 * DarkTheme gives a fixed dark palette by overriding each colour property of ThemeResource with a
 * getter that either builds a constant RGB colour or returns another property of the same theme.
 * Nothing is stored, so every read produces the colour afresh and there is no order of calls to
 * keep. The delegating getters call virtual properties through this, so a subclass that overrides
 * BackColor, ForeColor, WorkspaceBackClr or ButtonBorderClr also changes every getter that reads
 * them. All three-argument FromArgb calls give fully opaque colours.
 */
using System.Drawing;

namespace SOLVIZA.Resources.Themes
{
    public class DarkTheme : ThemeResource
    {
        /// <summary>
        /// Hands the name "Dark" to the ThemeResource constructor; no other setup is needed,
        /// because every colour comes from a getter.
        /// </summary>
        public DarkTheme() : base("Dark")
        {
        }

        public override Color WorkspaceBackClr
        {
            // Resolves to BackColor, (16,19,23); ButtonUnTransTextClr, TableBackClr and
            // TableCellDafaultBackClr read this property in turn, so they sit two steps from
            // BackColor and follow it.
            get { return this.BackColor; }
        }

        public override Color PanelBackClr
        {
            // Color.FromArgb(r,g,b) sets alpha to 255 and throws ArgumentException if any part
            // lies outside 0 to 255, so edited literals must stay in that range.
            get { return Color.FromArgb(42,49,63); }
        }

        public override Color StatusBarBackClr
        {
            // Same RGB as PanelBackClr but written as its own literal, so changing one leaves the
            // other as it is.
            get { return Color.FromArgb(42, 49, 63); }
        }

        public override Color DiaglogBackClr
        {
            get { return this.BackColor; }
        }

        public override Color LineClr
        {
            // LineClr and LightLineClr both give (40,40,40); many table, list and box colours
            // below repeat this value as separate literals, so changing it here changes only this
            // property.
            get { return Color.FromArgb(40, 40, 40); }
        }

        public override Color LightLineClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }

        public override Color ButtonBackClr
        {
            get { return Color.FromArgb(25, 25, 25); }
        }

        public override Color Button3DBackClr
        {
            get { return Color.FromArgb(49, 49, 49); }
        }

        public override Color ButtonBorderClr
        {
            // ButtonActivedBorderClr and FocusedBorderClr both return this property, so a new
            // value here changes three borders. LabelBoxBorderClr repeats the same RGB as a
            // separate literal and does not follow it.
            get { return Color.FromArgb(17, 23, 59); }
        }

        public override Color ButtonActivedBackClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }

        public override Color ButtonActivedBorderClr
        {
            // Reads the virtual ButtonBorderClr rather than copying its RGB, so an override of
            // that property in a subclass also reaches this border.
            get { return ButtonBorderClr; }
        }

        public override Color FocusedBackClr
        {
            get { return Color.FromArgb(85, 111, 181); }
        }

        public override Color FocusedBorderClr
        {
            get { return ButtonBorderClr; }
        }

        public override Color ScrollBackClr
        {
            get { return Color.FromArgb(160, 160, 160); }
        }

        public override Color ScrollHandleClr
        {
            // A named colour rather than a FromArgb result; System.Drawing.Color equality compares
            // the name as well as the ARGB value, so Color.Black and Color.FromArgb(0,0,0) compare
            // unequal with == even though they look the same.
            get { return Color.Black; }
        }

        public override Color InfoTextClr
        {
            get { return Color.FromArgb(200, 200, 200); }
        }

        public override Color HighlightTextClr
        {
            get { return Color.FromArgb(255, 255, 255); }
        }

        public override Color ActivedTextClr
        {
            // Near-black (5,5,5), so active text depends on a light active background to be
            // readable.
            get { return Color.FromArgb(5,5,5); }
        }

        public override Color FocusedTextClr
        {
            get { return Color.FromArgb(3,86,188); }
        }

        public override Color ButtonUnTransTextClr
        {
            // Returns WorkspaceBackClr, so this text colour ends up as BackColor (16,19,23) and
            // follows any override of either property.
            get { return this.WorkspaceBackClr; }
        }

        public override Color DisabledTextClr
        {
            get { return Color.FromArgb(113, 113, 113); }
        }

        public override Color ErrorTextClr
        {
            get { return Color.Red; }
        }

        public override Color StabledTextClr
        {
            get { return Color.FromArgb(43, 150, 1); }
        }

        public override Color AlarmTextClr
        {
            get { return Color.Red; }
        }

        public override Color ListBackClr
        {
            get { return this.BackColor; }
        }

        public override Color ListDarkBackClr
        {
            get { return Color.FromArgb(67, 67, 67); }
        }

        public override Color ListHeadForeClr
        {
            get { return Color.FromArgb(160, 160, 160); }
        }

        public override Color ListTailForeClr
        {
            get { return Color.FromArgb(255, 255, 255); }
        }

        public override Color LabelBoxValueTextForeClr
        {
            get { return Color.FromArgb(1,102,253); }
        }

        public override Color LabelBoxHeadTextForeClr
        {
            // Returns ForeColor, white (255,255,255); TextBoxForeColor takes the same path.
            get { return this.ForeColor; }
        }

        public override Color LabelBoxBorderClr
        {
            get { return Color.FromArgb(17, 23, 59); }
        }

        public override Color LabelBoxSelectedBorderClr
        {
            get { return Color.FromArgb(232,130,43); }
        }

        public override Color LabelBoxActivedBackColor
        {
            get { return Color.FromArgb(91, 88, 88); }
        }

        /// <summary>
        /// These radio item colours override the base, so code holding only a ThemeResource
        /// reference reaches them, and a subclass of DarkTheme can replace them.
        /// </summary>
        public override Color RadioItemBackColor
        {
            get { return Color.FromArgb(24,24,24); }
        }

        public override Color RadioItemTextForeColor
        {
            get { return Color.FromArgb(192, 192, 192); }
        }

        public override Color RadioItemActivedBackColor
        {
            // The active radio pair is a blue background (0,102,255) with white text
            // (255,255,255), in contrast with the idle pair (24,24,24) and (192,192,192).
            get { return Color.FromArgb(0, 102, 255); }
        }

        public override Color RadioItemActivedTextForeColor
        {
            get { return Color.FromArgb(255, 255, 255); }
        }

        public override Color TableBackClr
        {
            get { return this.WorkspaceBackClr; }
        }

        public override Color TableForeClr
        {
            get { return Color.FromArgb(150, 150, 150); }
        }

        public override Color TableBorderClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }

        public override Color TableHeadBorderClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }

        public override Color TableDefaultBordersClr
        {
            // Another named colour, so the equality remark on ScrollHandleClr applies here too.
            get { return Color.LightGray; }
        }

        public override Color TableCellDafaultBackClr
        {
            get { return this.WorkspaceBackClr; }
        }

        public override Color TextBoxBackColor
        {
            get { return this.BackColor; }
        }

        public override Color TextBoxForeColor
        {
            get { return this.ForeColor; }
        }

        /// <summary>
        /// SBColor and SBThumbColor are separate properties from ScrollBackClr and ScrollHandleClr
        /// and are not tied to them; changing one pair leaves the other unchanged.
        /// </summary>
        public override System.Drawing.Color SBColor
        {
            get { return Color.FromArgb(90, 90, 90); }
        }

        public override System.Drawing.Color SBThumbColor
        {
            get { return Color.FromArgb(36, 133, 251); }
        }

        public override Color ListOptItemBackClr
        {
            // Returns BackColor like the other list background, so list option items share the
            // theme background unless BackColor is overridden.
            get { return this.BackColor; }
        }

        public override Color ListOptItemHeadForeClr
        {
            get { return Color.FromArgb(150, 150, 150); }
        }

        public override Color ListOptItemForeClr
        {
            get { return Color.FromArgb(200, 200, 200); }
        }

        public override Color ListOptItemBorderClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }

        public override Color ListOptItemSelectedForeClr
        {
            get { return Color.FromArgb(255, 255, 255); }
        }

        public override Color ListOptItemActivedBackClr
        {
            get { return Color.FromArgb(20, 20, 20); }
        }

        public override Color TitleBackClr
        {
            get { return this.BackColor; }
        }

        public override Color TitleBarForeClr
        {
            get { return Color.FromArgb(150, 150, 150); }
        }

        public override Color TitleBarBorderClr
        {
            get { return Color.FromArgb(1, 68, 171); }
        }

        public override Color ToolBarBackClr
        {
            get { return this.BackColor; }
        }

        public override Color ToolBarBorderClr
        {
            get { return Color.FromArgb(1, 68, 171); }
        }

        public override Color ExceptionBoxBackClr
        {
            // The exception box and message box use the same back (1,50,90), fore and workspace
            // colours, each written separately; they differ only in message colour, red here
            // against white in MsgBoxMsgClr.
            get { return Color.FromArgb(1, 50, 90); }
        }

        public override Color ExceptionBoxForeClr
        {
            get { return Color.White; }
        }

        public override Color ExceptionBoxWorkspaceBackClr
        {
            get { return Color.FromArgb(40,40,40); }
        }

        public override Color ExceptionBoxMsgClr
        {
            get { return Color.Red; }
        }

        public override Color ExceptionBoxErrCodeClr
        {
            get { return Color.FromArgb(255,255,255); }
        }

        public override System.Drawing.Color MsgBoxBackClr
        {
            get { return Color.FromArgb(1, 50, 90); }
        }

        public override System.Drawing.Color MsgBoxForeClr
        {
            get { return Color.White; }
        }

        public override System.Drawing.Color MsgBoxWorkspaceBackClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }

        public override System.Drawing.Color MsgBoxMsgClr
        {
            get { return Color.FromArgb(255, 255, 255); }
        }

        public override Color SplashingBoxBackClr
        {
            // The splashing box and waiting message box have the same four values, each written as
            // its own literal, so keeping them matched needs an edit in both places.
            get { return Color.FromArgb(119, 119, 237); }
        }

        public override Color SplashingBoxForeClr
        {
            get { return Color.Black; }
        }

        public override Color SplashingBoxWorkspaceBackClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }

        public override Color SplashingBoxMsgClr
        {
            get { return Color.FromArgb(255,255,255); }
        }

        public override Color WaitingMsgBoxBackClr
        {
            get { return Color.FromArgb(119, 119, 237); }
        }

        public override Color WaitingMsgBoxForeClr
        {
            get { return Color.Black; }
        }

        public override Color WaitingMsgBoxWorkspaceBackClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }

        public override Color WaitingMsgBoxMsgClr
        {
            get { return Color.FromArgb(255, 255, 255); }
        }

        public override Color ForeColor
        {
            // LabelBoxHeadTextForeClr and TextBoxForeColor read this property, so changing it
            // moves those two text colours as well.
            get { return Color.FromArgb(255, 255, 255); }
        }

        // Every getter that returns ForeColor or BackColor reads these values, so a change here also
        // moves the workspace, dialog, list, text box, title and tool bar backgrounds.
        public override Color BackColor
        {
            get { return Color.FromArgb(16, 19, 23); }
        }
    }
}
