using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Resources.Themes;

namespace SOLVIZA.Resources.Themes
{
    /// <summary>
    /// Light colour set for the interface. It holds no instance state. Each getter returns either a
    /// fixed colour or the value of another property of this class, so repeated reads give the same
    /// Color. Color is a struct, so every caller receives its own copy.
    /// </summary>
    public class LightTeme : ThemeResource
    {
        /// <summary>
        /// Runs once, before the first LightTeme instance is created or any static member of it is
        /// used. The two fields are assigned without a qualifier inside a static constructor, so
        /// they must be static members inherited from the base. A static field belongs to the type
        /// that declares it, so these values replace the bar colours for every class that reads
        /// those fields, not only for this theme.
        /// </summary>
        static LightTeme()
        {
            // clrLightBar gets (35, 27, 198). StatusBarBackClr, TitleBackClr,
            // MainFormControlButtonFocusedBackClr and PressureControlPanel_FocusedButtonBackColor
            // return the same numbers, but as their own literals rather than by reading this
            // field. A change here does not reach them.
            clrLightBar = Color.FromArgb(35, 27, 198);
            // clrDarkBar gets (65, 56, 255). ActivedTextClr, MenuItemBackClr, TitleBarBorderClr,
            // ToolBarBorderClr, ListComboItemTailTextClor, RadioItemTextForeColor and
            // LabelBoxValueTextForeClr repeat these numbers as separate literals.
            clrDarkBar = Color.FromArgb(65, 56, 255);
        }

        /// <summary>
        /// Hands "Light" to the ThemeResource constructor. By the time this body runs, the static
        /// constructor has already set both bar colours.
        /// </summary>
        public LightTeme()
            : base("Light")
        {
           
        }

        /// <summary>
        ///  컨트롤 문자열 색상
        /// </summary>
        public override Color ForeColor
        {
            get
            {
            
                // Color.FromArgb with three arguments sets alpha to 255, so every literal colour
                // in this class is fully opaque. (25, 28, 36) is also returned, as a separate
                // literal, by HighlightTextClr, FocusedTextClr, the list head and tail text, the
                // combo item text, the text box, the message box and the text button.
                return Color.FromArgb(25, 28, 36);
            }
        }

        /// <summary>
        ///  상태바 Backgroud 색상
        /// </summary>
        public override Color StatusBarBackClr
        {
            get
            {
           
                // Same numbers as clrLightBar and TitleBackClr, written as a separate literal.
                return Color.FromArgb(35, 27, 198);
            }
        }

        /// <summary>
        ///   상태바 글씨 색상
        /// </summary>
        public override Color StatusBarForeClr
        {
            get
            {

                return Color.White;
            }
        }

        /// <summary>
        ///  멤버 컨트롤 Background 색상
        /// </summary>
        public override Color BackColor
        {
            get
            {
                
                // PictureBox, label, numeric label, list option and combo item, table, default
                // table cell, tool bar, progress button and page grid backgrounds return BackColor
                // rather than repeating its value. Changing it recolours all of them.
                // FormBackColor, WorkspaceBackClr, DiaglogBackClr, MenuBackClr, MenuItemBackColor,
                // ChannelLeftAreaClr, TextBoxBackColor and MsgBoxWorkspaceBackClr hold the same
                // (228, 232, 240) as separate literals and do not follow it.
                return Color.FromArgb(228, 232, 240);
            }
        }

        /// <summary>
        ///  Accent 색상
        /// </summary>
        public override Color AccentColor
        {
            get
            {

                // ChannelInfoTextAccentClr, ucOffsetAccentclr and ucTabToolButtonActiveTxtclr
                // return this property, so changing it changes them too. DisabledTextClr,
                // ChannelDateTimeTextColor, LabelBoxTextActivedForeClr and
                // TextButtonActivedForeClr hold the same (160, 160, 179) as their own literals.
                return Color.FromArgb(160, 160, 179);
            }
        }

        /// <summary>
        ///  Form Background 색상
        /// </summary>
        public override Color FormBackColor
        {
            get
            {

                return Color.FromArgb(228, 232, 240);
            }
        }

        /// <summary>
        ///  Dynamic Value 색상
        /// </summary>
        public override Color DynamicValueClr
        {
            get
            {
                return Color.FromArgb(0, 101, 255);

            }
        }

        /// <summary>
        ///  작업공간 Backgroud 색상
        /// </summary>
        public override Color WorkspaceBackClr
        {
            get
            {
               
                return Color.FromArgb(228, 232, 240);
            }
        }


        /// <summary>
        ///  대화 Backgroud 색상
        /// </summary>
        public override Color DiaglogBackClr
        {
            get
            {
               
                return Color.FromArgb(228, 232, 240);
            }
        }

        /// <summary>
        ///  어두운 선 색상
        /// </summary>
        public override Color DarkLineClr
        {
            get
            {
                
                // Same value as LineClr, FocusedBackClr, ButtonActivedBackClr,
                // TextButtonActivedBackClr and progressButtonBarClr. Each is its own literal and
                // changes independently.
                return Color.FromArgb(241, 241, 225);
            }
        }

        /// <summary>
        ///  선 색상
        /// </summary>
        public override Color LineClr
        {
            get
            {
               
                return Color.FromArgb(241, 241, 225);
            }
        }

        /// <summary>
        ///  밝는 선 색상
        /// </summary>
        public override Color LightLineClr
        {
            get
            {
                
                // (0, 0, 0) has the same value as Color.Black. It is not a named colour, though,
                // so == against Color.Black is false.
                return Color.FromArgb(0, 0, 0);
            }
        }

        /// <summary>
        ///  초점바인딩된 배경색
        /// </summary>
        public override Color FocusedBackClr
        {
            get
            {
                
                return Color.FromArgb(241, 241, 225);
            }
        }
        /// <summary>
        ///  초점바인딩된 테두리 색상
        /// </summary>
        public override Color FocusedBorderClr
        {
            get
            {
             
                // Reads ButtonBorderClr through a virtual call, so a subclass that overrides
                // ButtonBorderClr also changes the focused border. Here it resolves to white (255,
                // 255, 255).
                return ButtonBorderClr;
            }
        }
        /// <summary>
        ///  ScrollBar Background 색상
        /// </summary>
        public override Color ScrollBackClr
        {
            get
            {
              
                return Color.FromArgb(230, 230, 230);
            }
        }
        /// <summary>
        ///  ScrollBar Thumb 색상
        /// </summary>
        public override Color ScrollHandleClr
        {
            get
            {
                
                return Color.FromArgb(160, 160, 160);
            }
        }


        /// <summary>
        ///  Label의 색상
        /// </summary>
        public override Color LabelBackClr
        {
            get
            {

                // Follows BackColor, currently (228, 232, 240). A subclass override of BackColor
                // carries through here.
                return BackColor;
            }
        }

        /// <summary>
        ///  Label의 Fore 색상
        /// </summary>
        public override Color LabelForeClr
        {
            get
            {
                
                return Color.FromArgb(49, 49, 49);
            }
        }

        /// <summary>
        ///  Label 경계 색상
        /// </summary>
        public override Color LabelBoderClr
        {
            get
            {
                
                return Color.FromArgb(40, 40, 40);
            }
        }


        /// <summary>
        ///  Label Design Mode 경계 색상
        /// </summary>
        public override Color LabelDesignModeBoderClr
        {
            get
            {
               
                return Color.FromArgb(112, 112, 112);
            }
        }

        /// <summary>
        ///  Label의 Active 색상
        /// </summary>
        public override Color LabelActivedForeClr
        {
            get
            {
                
                return Color.FromArgb(196, 19, 143);
            }
        }


        /// <summary>
        ///   Label의 No Value 색상
        /// </summary>
        public override Color LabelSVForeClr
        {
            get
            {
              
                return Color.FromArgb(150, 150, 150);
            }
        }

        /// <summary>
        ///  PictureBox의 색상
        /// </summary>
        public override Color PictureBoxBackClr
        {
            get
            {
               
                // Follows BackColor, currently (228, 232, 240).
                return BackColor;
            }
        }

        /// <summary>
        ///  Button의 색상
        /// </summary>
        public override Color ButtonBackClr
        {
            get
            {
                
                // ButtonBackClr and ButtonBackColor are separate properties that both return
                // white; each has to be changed on its own.
                return Color.FromArgb(255,255,255);
            }
        }

        /// <summary>
        ///  Button의 3D 입체 배경 색상
        /// </summary>
        public override Color Button3DBackClr
        {
            get
            {
                
                return Color.FromArgb(255, 255, 255);
            }
        }


        /// <summary>
        ///  Button의 경계 색상
        /// </summary>
        public override Color ButtonBorderClr
        {
            get
            {
                
                // FocusedBorderClr and ButtonActivedBorderClr both return this value, so changing
                // it changes all three borders. ButtonBackClr is also white, so the border draws
                // in the fill colour.
                return Color.FromArgb(255, 255, 255);
            }
        }

        /// <summary>
        ///  Button Actived Background 색상
        /// </summary>
        public override Color ButtonActivedBackClr
        {
            get
            {
                
                // Differs from ButtonFocusColor only in the blue component: 225 here, 255 there.
                return Color.FromArgb(241, 241, 225);
            }
        }
        /// <summary>
        /// Button Background 색상
        /// </summary>
        public override Color ButtonBackColor
        {
            get
            {
              
                // Same white as ButtonBackClr, but a separate member and literal.
                return Color.FromArgb(255, 255, 255);
            }
        }
        /// <summary>
        ///  Button Actived 색상
        /// </summary>
        public override Color ButtonActivedBorderClr
        {
            get
            {
               
                // Follows ButtonBorderClr, so the active and normal button borders stay the same
                // colour unless one of them is overridden. It is currently white.
                return ButtonBorderClr;
            }
        }
        /// <summary>
        ///  Button Focus 색상
        /// </summary>
        public override Color ButtonFocusColor
        {
            get
            {
        
                // (241, 241, 255) is shared, as separate literals, with
                // ListComboItemActivedBackClr, LabelBoxActivedBackColor and
                // StatusButtonActiveColor.
                return Color.FromArgb(241, 241, 255);
            }
        }

        /// <summary>
        /// print(undo) Quet Next ,Yeah 버튼 배경색
        /// </summary>
        public override Color ButtonUnTransTextClr
        {
            get
            {
              
                // Returns WorkspaceBackClr, currently (228, 232, 240), so this colour tracks the
                // workspace background rather than any button colour.
                return WorkspaceBackClr;
            }

        }
        /// <summary>
        ///  정보 글씨 색상
        /// </summary>
        public override Color InfoTextClr
        {
            get
            {
               
                return Color.FromArgb(49, 49, 49);
            }
        }


        /// <summary>
        ///  강조 글씨 색상
        /// </summary>
        public override Color HighlightTextClr
        {
            get
            {
              
                return Color.FromArgb(25, 28, 36);
            }
        }

        /// <summary>
        ///  활성 글씨 색상
        /// </summary>
        public override Color ActivedTextClr
        {
            get
            {
              
                return Color.FromArgb(65, 56, 255);
            }
        }

        /// <summary>
        ///  초점 글씨 색상
        /// </summary>
        public override Color FocusedTextClr
        {
            get
            {

                return Color.FromArgb(25, 28, 36);
            }
        }

        /// <summary>
        ///  비활성 글씨 색상
        /// </summary>
        public override Color DisabledTextClr
        {
            get
            {
               
                return Color.FromArgb(160, 160, 179);
            }
        }


        /// <summary>
        ///  오류 글씨 색상
        /// </summary>
        public override Color ErrorTextClr
        {
            get
            {

                // Color.Red is a named colour. Its value is (255, 0, 0), but Color's == and Equals
                // also compare the named-colour identity, so it is not equal to
                // Color.FromArgb(255, 0, 0). Compare ToArgb() results when only the values should
                // match.
                return Color.Red;
            }
        }

        /// <summary>
        ///  정상 글씨 색상
        /// </summary>
        public override Color StabledTextClr
        {
            get
            {
            
                // Color.Green is (0, 128, 0), not (0, 255, 0). The full-intensity green is the one
                // SwitchChartOpenedClr uses.
                return Color.Green;
            }
        }

        /// <summary>
        ///  경보 글씨 색상
        /// </summary>
        public override Color AlarmTextClr
        {
            get
            {
               
                // Same named colour as ErrorTextClr, so alarm and error text share one colour in
                // this theme.
                return Color.Red;
            }
        }

        /// <summary>
        ///  List의 Back색상
        /// </summary>
        public override Color ListBackClr
        {
            get
            {
               
                return Color.FromArgb(218, 219, 246);
            }
        }

        /// <summary>
        ///  List의 어두운 Back색상
        /// </summary>
        public override Color ListDarkBackClr
        {
            get
            {
             
                // Same literal as ListBackClr, so the two list backgrounds draw identically.
                return Color.FromArgb(218, 219, 246);
            }
        }


        /// <summary>
        /// List의 헤더 글씨 색상
        /// </summary>
        public override Color ListHeadForeClr
        {
            get
            {
               
                return Color.FromArgb(25, 28, 36);
            }
        }


        /// <summary>
        /// List의 테일 글씨 색상
        /// </summary>
        public override Color ListTailForeClr
        {
            get
            {
            
                return Color.FromArgb(25, 28, 36);
            }
        }

        /// <summary>
        /// 메뉴 Background 색상
        /// </summary>
        public override Color MenuBackClr
        {
            get
            {
                return Color.FromArgb(228, 232, 240);
            } 
        }

        /// <summary>
        /// 메뉴 활성 Background 색상
        /// </summary>
        public override Color MenuActiveBackClr
        {
            get
            {
                return Color.FromArgb(52, 41, 204);
            } 
        }

        /// <summary>
        /// 메인 메뉴 활성 Background 색상
        /// </summary>
        public override Color MainMenuActiveBackClr
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }

        /// <summary>
        /// 메인 메뉴 설정 글씨 색상
        /// </summary>
        public override Color MainMenuItemTextClr
        {
            get
            {
                return Color.FromArgb(25, 28, 36);
            }
        }

        /// <summary>
        /// MainMenu Item Background 색상
        /// </summary>
        public override Color MenuItemBackClr
        {
            get
            {
                // Not the same as MenuItemBackColor, whose name differs only in the suffix: this
                // one is (65, 56, 255), that one is (228, 232, 240).
                return Color.FromArgb(65, 56, 255);
            }
        }
        /// <summary>
        /// MainMenu Item 글씨 색상
        /// </summary>
        public override Color MenuItemTextClr
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }
        /// <summary>
        /// 메뉴 구분선 색상
        /// </summary>
        public override Color MenuSeparateLineClr
        {
            get
            {
                return Color.FromArgb(161, 161, 178);
            }
        }
        /// <summary>
        /// 메인 메뉴 테두리 색상
        /// </summary>
        public override Color MainMenuClr
        {
            get
            {
                return Color.FromArgb(161, 161, 178);
            }
        }
        /// <summary>
        ///  메뉴 Background 색상
        /// </summary>
        public override Color MenuItemBackColor
        {
            get
            {
                // Compare MenuItemBackClr, which returns (65, 56, 255) under a nearly identical
                // name.
                return Color.FromArgb(228, 232, 240);
            }
        }

        /// <summary>
        ///  메인 폼 조작 버튼 초점 글씨 색상
        /// </summary>
        public override Color MainFormControlButtonFocusedForeClr
        {
            get
            {

                return Color.FromArgb(255, 255, 255);
            }
        }

        /// <summary>
        ///  제목 글씨 색상
        /// </summary>
        public override Color TitleForeColor
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }

        /// <summary>
        ///  KeyPad Background 색상
        /// </summary>
        public override Color KeyPadBackColor
        {
            get
            {

                return Color.FromArgb(27, 27, 27);
            }
        }

        /// <summary>
        /// KeyPad 글씨 색상
        /// </summary>
        public override Color KeyPadTextColor
        {
            get
            {

                return Color.Black;
            }
        }

        /// <summary>
        ///  KeyPad 입력 Background 색상
        /// </summary>
        public override Color KeyPadTextBackColor
        {
            get
            {

                return Color.FromArgb(160, 160, 160);
            }
        }

        /// <summary>
        ///  Active Button 색상
        /// </summary>
        public override Color ActiveButtonColor
        {
            get
            {
                return Color.FromArgb(85, 111, 181);
            }
        }

        /// <summary>
        ///  UpDown 버튼의 글씨 색상
        /// </summary>
        public override Color UpDownLabelTextColor
        {
            get
            {
                return Color.FromArgb(137, 137, 137);
            }
        }

        /// <summary>
        ///  Up Down Text가 활성

        /// </summary>
        public override Color ActiveUpDownLabelTextColor
        {
            get
            {
                // (86, 110, 180) is one step off ActiveButtonColor's (85, 111, 181) in each
                // component, so the two compare unequal.
                return Color.FromArgb(86, 110, 180);
            }
        }
        /// <summary>
        ///  Error 그래프 축 색상
        /// </summary>
        public override Color ErrorGraphAxisClr
        {
            get
            {
                return Color.FromArgb(83, 83, 83);
            }
        }


        /// <summary>
        ///  Error 그래프 Grid 색상
        /// </summary>
        public override Color ErrorGraphGridClr
        {
            get
            {
                return Color.FromArgb(49, 49, 49);
            }
        }

        /// <summary>
        ///  Error 그래프 Up 섬유 색상
        /// </summary>
        public override Color ErrorGraphUpCurveClr
        {
            get
            {
                return Color.FromArgb(0, 0, 255);
            }
        }


        /// <summary>
        ///  Error 그래프 Down 섬유 색상
        /// </summary>
        public override Color ErrorGraphDwonCurveClr
        {
            get
            {
                return Color.FromArgb(243, 152, 0);
            }
        }

        /// <summary>
        ///  ProgressBar의 Progress Fore 색상
        /// </summary>
        public override Color ProgressBarForeClr
        {
            get
            {
               
                // Same (85, 111, 181) as ActiveButtonColor and RadioButtonFocusedClr.
                // ActiveUpDownLabelTextColor is close at (86, 110, 180) but not equal.
                return Color.FromArgb(85, 111, 181);
            }
        }

        /// <summary>
        ///  ProgressBar의 Back 색상
        /// </summary>
        public override Color ProgressBarBackClr
        {
            get
            {
            
                return Color.FromArgb(83, 83, 83);
            }
        }

        /// <summary>
        ///  ProgressBar의 글씨 색상
        /// </summary>
        public override Color ProgressBarTextClr
        {
            get 
            {
                return Color.White;
            } 
        }


        /// <summary>
        /// RadioButton Focused Color
        /// </summary>
        public override Color RadioButtonFocusedClr
        {
            get
            {
           
                return Color.FromArgb(85, 111, 181);
            }
        }

        /// <summary>
        /// Swich 그래프 Background 색상
        /// </summary>
        public override Color SwitchChartBackClr
        {
            get
            {
              
                return Color.Black;
            }
        }

        /// <summary>
        /// Swich 그래프 Fore 색상
        /// </summary>
        public override Color SwitchChartForeClr
        {
            get
            {
           
                return Color.White;
            }
        }

        /// <summary>
        /// Swich 그래프 Grid 색상
        /// </summary>
        public override Color SwitchChartGridClr
        {
            get
            {
        
                return Color.FromArgb(35, 35, 35);
            }
        }

        /// <summary>
        /// Switch 그래프 Border 색상
        /// </summary>
        public override Color SwitchChartBorderClr
        {
            get
            {

                // Color.Gray is (128, 128, 128). SwitchChatSplitLineClr uses the same named
                // colour.
                return Color.Gray;
            }
        }


        /// <summary>
        /// Swich 그래프 Split Line 색상
        /// </summary>
        public override Color SwitchChatSplitLineClr
        {
            get
            {
                return Color.Gray;
            }
        }


        /// <summary>
        /// Swich 그래프 Line 색상
        /// </summary>
        public override Color SwitchChartLineClr
        {
            get
            {
                return Color.FromArgb(36, 133, 251);
            }
        }

        /// <summary>
        /// Swich 그래프 Opened 색상
        /// </summary>
        public override Color SwitchChartOpenedClr
        {
            get
            {

                // Full-intensity green (0, 255, 0), brighter than the Color.Green of
                // StabledTextClr. Being built by FromArgb, it does not compare equal to any named
                // colour with ==.
                return Color.FromArgb(0,255,0);
            }
        }

        /// <summary>
        /// Switch 그래프 Closed 색상
        /// </summary>
        public override Color SwitchChartClosedClr
        {
            get
            {
                return Color.FromArgb(255, 115, 0);
            }
        }

        /// <summary>
        /// IM 메시지 Box Deault Background 색상
        /// </summary>
        public override Color IMessageBoxBackclr
        {
            get
            {
              
                return Color.FromArgb(255, 255, 255);
            }
        }

        /// <summary>
        ///  IM 메시지 Box 작업공간 Backgroud 색상
        /// </summary>
        public override Color IMessageBoxWorkspaceBackClr
        {
            get
            {
             
                return Color.FromArgb(255, 255, 255);
            }
        }

        /// <summary>
        ///  메인 폼 조작 버튼 Back 색상
        /// </summary>
        public override Color MainFormControlButtonBackClr
        {
            get
            {
               
                return Color.FromArgb(221,225,255);
            }
        }

        /// <summary>
        /// 메인 폼 조작 버튼 초점 Back 색상
        /// </summary>
        public override Color MainFormControlButtonFocusedBackClr
        {
            // Its (35, 27, 198) matches clrLightBar, but as a separate literal.
            get
            {

                return Color.FromArgb(35, 27, 198);
            }
        }
        /// <summary>
        /// 스크롤 Solid Color
        /// </summary>
        public override Color SBColor
        {
            get
            {
               
                return Color.FromArgb(90, 90, 90);

            }
        }
        /// <summary>
        /// 스크롤 Thumb Color
        /// </summary>
        public override Color SBThumbColor
        {
            get
            {
               
                return Color.FromArgb(36, 133, 251);
            }
        }
        /// <summary>
        /// Numeric KeyPad Background 색상
        /// </summary>
        public override Color NumericKeyPadBackClr
        {
            get
            {

                return Color.FromArgb(27, 27, 27);
            }
        }

        /// <summary>
        /// Numberic Label 글씨 색상
        /// </summary>
        public override Color NumericLabelForeClr
        {
            get
            {

                return Color.FromArgb(255, 255, 255);
            }
        }

        /// <summary>
        /// Numberic Label Background 색상
        /// </summary>
        public override Color NumericLabelBackClr
        {
            get
            {
                // Follows BackColor, so numeric labels sit on the control background.
                return BackColor;

            }
        }

        /// <summary>
        ///  Numberic Label 경계 색상
        /// </summary>
        public override Color NumericLabelBorderClr
        {
            get
            {
     
                return Color.FromArgb(40, 40, 40);
            }
        }
        /// <summary>
        ///  List Option Item Back 색상
        /// </summary>
        public override Color ListOptItemBackClr
        {
            get
            {
                // Follows BackColor.
                return BackColor;
            }
        }
        /// <summary>
        ///  List Option Item Head 글씨 색상
        /// </summary>
        public override Color ListOptItemHeadForeClr
        {
            get
            {
                return Color.FromArgb(150, 150, 150);
            }
        }
        /// <summary> List Option Item 글씨 색상
        /// </summary>
        public override Color ListOptItemForeClr
        {
            get
            {
               
                   return Color.FromArgb(150, 150, 150);
            }
        }

        /// <summary> List Option Item Border 색상
        /// </summary>
        public override Color ListOptItemBorderClr
        {
            get
            {

                return Color.FromArgb(40, 40, 40);
            }
        }

        /// <summary> List Option Item Selected 글씨 색상
        /// </summary>
        public override Color ListOptItemSelectedForeClr
        {
            get
            {

                return Color.FromArgb(255, 255, 255);
            }
        }

        /// <summary> List Option Item Actived 배경색
        /// </summary>
        public override Color ListOptItemActivedBackClr
        {
            get
            {

                return Color.FromArgb(65, 65, 65);
            }
        }

        /// <summary>
        /// List Combo Item Back 색상
        /// </summary>
        public override Color ListComboItemBackClr
        {
            get
            {

                // Follows BackColor.
                return BackColor;
            }
        }
        /// <summary>
        /// List Combo Item Actived Item Back 색상
        /// </summary>
        public override Color ListComboItemActivedBackClr
        {
            get
            {

                return Color.FromArgb(241, 241, 255);
            }
        }
        /// <summary>
        /// List Combo Item 글씨 색상
        /// </summary>
        public override Color ListComboItemForeClr
        {
            get
            {

                return Color.FromArgb(25, 28, 36);
            }
        }

        /// <summary>
        /// List Combo Item 추가 글씨 색상
        /// </summary>
        public override Color ListComboItemTailTextClor
        {
            get
            {

                return Color.FromArgb(65, 56, 255);
            }
        }

        /// <summary>
        /// List Combo Item Border 색상
        /// </summary>
        public override Color ListComboItemBorderClr
        {
            get
            {

                return Color.FromArgb(255, 255, 255);
            }
        }


        /// <summary>
        /// List Combo Item Options Back 색상
        /// </summary>
        public override Color ListComboItemOptionsBackColor
        {
            get
            {
                return Color.FromArgb(228, 228, 228);
            }
        }


        /// <summary>
        /// List Combo Item Options 글씨 색상
        /// </summary>
        public override Color ListComboItemOptionsForeColor
        {
            get
            {
                return Color.FromArgb(25, 28, 36);
            }
        }
        /// <summary>
        /// List Combo Item Options Border 색상
        /// </summary>
        public override Color ListComboItemOptionsBorderColor
        {
            get
            {
                // Returns ListComboItemOptionsBackColor, (228, 228, 228), so the options border
                // draws in the fill colour. Changing the background moves the border with it.
                return ListComboItemOptionsBackColor;
            }
        }
        /// <summary>
        /// List Combo Item Options 구분선 색상
        /// </summary>
        public override Color ListComboItemOptionsSeparateLineColor
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }

        /// <summary>
        /// Table 배경색
        /// </summary>
        public override Color TableBackClr
        {
            get
            {
                // Follows BackColor, as does TableCellDafaultBackClr, so a table and its default
                // cells share one background.
                return BackColor;
            }
        }
        /// <summary>
        /// Table 글씨 색상
        /// </summary>
        public override Color TableForeClr
        {
            get
            {
                return Color.FromArgb(150, 150, 150);
            }
        }
        /// <summary>
        /// Table 경계 색상
        /// </summary>
        public override Color TableBorderClr
        {
            get
            {
                return Color.FromArgb(40, 40, 40);
            }
        }
        /// <summary>
        /// Table Head 경계 색상
        /// </summary>
        public override Color TableHeadBorderClr
        {
            get
            {
                return Color.FromArgb(40, 40, 40);
            }
        }

        /// <summary>
        /// Table Default 경계 색상
        /// </summary>
        public override Color TableDefaultBordersClr
        {
            get
            {
                // Color.LightGray is (211, 211, 211).
                return Color.LightGray;
            }
        }

        /// <summary>
        /// Table CellDefault 글씨 색상
        /// </summary>
        public override Color TableCellDafaultForeClr
        {
            get
            {
                return Color.FromArgb(150, 150, 150);
            }
        }

        /// <summary>
        /// Table CellDefault 배경색
        /// </summary>
        public override Color TableCellDafaultBackClr
        {
            get
            {
                // Follows BackColor, the same source as TableBackClr.
                return BackColor;
            }
        }
        /// <summary>
        /// Table CellDefault 경계 색상
        /// </summary>
        public override Color TableCellDefaultBorderClr
        {
            get
            {

                // Color.DarkGray is (169, 169, 169), which is lighter than Color.Gray at (128,
                // 128, 128).
                return Color.DarkGray;
            }
        }

        /// <summary>
        /// Table Cell Actived 글씨 색상
        /// </summary>
        public override Color TableCellActivedForeClr
        {
            get
            {
                return Color.FromArgb(5, 5, 5);
            }
        }
        /// <summary>
        /// Table Cell Actived 배경색
        /// </summary>
        public override Color TableCellActivedBackClr
        {
            get
            {
                return Color.FromArgb(0, 73, 134);
                
            }
        }


        /// <summary>
        /// Table Column Head 경계 색상
        /// </summary>
        public override Color TableColumnHeadBorderClr
        {
            get
            {

                return Color.DarkGray;
            }
        }

        /// <summary>
        /// Channel 정보 강조 글씨 색상
        /// </summary>
        public override Color ChannelInfoTextAccentClr
        {
            get
            {
                // Follows AccentColor, currently (160, 160, 179).
                return AccentColor;
            }
        }


        /// <summary>
        /// Channel Unit 글씨 색상
        /// </summary>
        public override Color ChannelUnitColor
        {
            get
            {
                return Color.FromArgb(90, 90, 90);
            }
        }
        /// <summary>
        /// Channel 정보 글씨 색상
        /// </summary>
        public override Color ChannelInfoColor
        {
            get
            {
                return Color.FromArgb(90, 90, 90);
            }
        }
        /// <summary>
        /// Channel 날짜 및 시간 글씨 색상
        /// </summary>
        public override Color ChannelDateTimeTextColor
        {
            get
            {
                return Color.FromArgb(160, 160, 179);
            }
        }
        /// <summary>
        /// Channel 테두리 색상
        /// </summary>
        public override Color ChannelBorderColor
        {
            get
            {
                // Same (218, 219, 246) as ListBackClr and InfomationTitleForeColor, each held as
                // its own literal.
                return Color.FromArgb(218, 219, 246);
            }
        }
        /// <summary>
        /// Channel 좌측 영역 배경색
        /// </summary>
        public override Color ChannelLeftAreaClr
        {
            get
            {
                return Color.FromArgb(228, 232, 240);
            }
        }
        /// <summary>
        /// Channel 우측 영역 배경색
        /// </summary>
        public override Color ChannelRightAreaClr
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }
        /// <summary>
        /// ProgressButton 배경색
        /// </summary>
        public override Color ProgressButtonBackClr
        {
            get
            {
                // (0, 0, 0) by value, not the named Color.Black; the same applies to
                // ucMultimeterRangeSelectBorderclr.
                return Color.FromArgb(0, 0, 0);
            }
        }
        /// <summary>
        /// ProgressButton 초점 배경색
        /// </summary>
        public override Color ProgressButtonActivedBackClr
        {
            get
            {

                return Color.FromArgb(65, 65, 65);
            }
        }

        /// <summary>
        /// Display의 Multimeter 채널  배경색
        /// </summary>
        public override Color ucMultimeterChannelBackclr
        {
            get
            {
                return Color.FromArgb(15, 15, 15);

            }
        }
        /// <summary>
        /// 레인지 선택 Label 글씨 색상
        /// </summary>
        public override Color ucMultimeterRangeSelectTitleForeclr
        {
            get
            {
                return Color.FromArgb(1, 200, 90);
            }
        }
        /// <summary>
        /// 레인지 선택 Label 배경색
        /// </summary>
        public override Color ucMultimeterRangeSelectTitleBackclr
        {
            get
            {
                return Color.FromArgb(20, 20, 20);
            }
        }
        /// <summary>
        /// 레인지 선택 배경색
        /// </summary>
        public override Color ucMultimeterRangeSelectBackclr
        {
            get
            {
                return Color.FromArgb(30, 30, 30);
            }
        }
        /// <summary>
        /// 레인지 선택 테두리 색상
        /// </summary>
        public override Color ucMultimeterRangeSelectBorderclr
        {
            get
            {
                return Color.FromArgb(0, 0, 0);
            }
        }
        /// <summary>
        /// 멀티미터 초점 RadioButton 글씨 색상
        /// </summary>
        public override Color MultimeterRadioButtonFocusedClr
        {
            get
            {
                // Same (1, 200, 90) as ucMultimeterRangeSelectTitleForeclr.
                return Color.FromArgb(1, 200, 90);
            }
        }
        /// <summary>
        /// Offset 배경색
        /// </summary>
        public override Color ucOffsetBackclr
        {
            get
            {
                return Color.FromArgb(40, 40, 40);
            }
        }
        /// <summary>
        /// Offset 글씨 색상
        /// </summary>
        public override Color ucOffsetForeclr
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }
        /// <summary>
        /// Offset Accent 색상
        /// </summary>
        public override Color ucOffsetAccentclr
        {
            get
            {
                // Follows AccentColor.
                return AccentColor;
            }
        }
        /// <summary>
        /// SampleRate 선택 배경색
        /// </summary>
        public override Color SampleRateSelectBackclr
        {
            get
            {
                return Color.FromArgb(30, 30, 30);
            }
        }

        /// <summary>
        /// SampleRate 선택항목의 타이틀색
        /// </summary>
        public override Color SampleRateSelectTitleclr
        {
            get
            {
                return Color.FromArgb(60, 60, 60);
            }
        }
        /// <summary>
        /// TabToolButton 활성 글씨 색상
        /// </summary>
        public override Color ucTabToolButtonActiveTxtclr
        {
            get
            {
                // Follows AccentColor, which currently has the same value as DisabledTextClr.
                return AccentColor;
            }
        }

        /// <summary>
        /// Title Background 색상
        /// </summary>
        public override Color TitleBackClr
        {
            get
            {
                // Same numbers as StatusBarBackClr and clrLightBar.
                return Color.FromArgb(35, 27, 198);
            }
        }

        /// <summary>
        /// Title Bar 글씨 색상
        /// </summary>
        public override Color TitleBarForeClr
        {
            get
            {
                return Color.FromArgb(255,255,255);
            }
        }

        /// <summary>
        /// Title Bar 경계선 색상
        /// </summary>
        public override Color TitleBarBorderClr
        {
            get
            {
                // Same (65, 56, 255) as clrDarkBar and ToolBarBorderClr.
                return Color.FromArgb(65,56,255);
            }
        }
        /// <summary>
        /// Tool Bar 배경색
        /// </summary>
        public override Color ToolBarBackClr
        {
            get
            {
                // Follows BackColor, while ToolBarBorderClr is a fixed (65, 56, 255).
                return BackColor;
            }
        }
        /// <summary>
        /// Tool Bar 테두리 색상
        /// </summary>
        public override Color ToolBarBorderClr
        {
            get
            {
                return Color.FromArgb(65,56,255);
            }
        }

        /// <summary>
        /// Label Box Value Text 글씨 색상
        /// </summary>
        public override Color LabelBoxValueTextForeClr
        {
            get
            {
                return Color.FromArgb(65, 56, 255);

            }
        }


        /// <summary>
        /// Label Box Head Text 글씨 색상
        /// </summary>
        public override Color LabelBoxHeadTextForeClr
        {
            get
            {
                return Color.FromArgb(25, 28, 36);

            }
        }
        /// <summary>
        /// Label BoxTextDisabled 글씨 색상
        /// </summary>
        public override Color LabelBoxTextDisabledForeClr
        {
            get
            {

                return Color.FromArgb(136, 136, 136);
            }
        }
        /// <summary>
        /// Label BoxTextActived 글씨 색상
        /// </summary>
        public override Color LabelBoxTextActivedForeClr
        {
            get
            {

                return Color.FromArgb(160, 160, 179);
            }
        }
        /// <summary>
        /// Label Box Border 색상
        /// </summary>
        public override Color LabelBoxBorderClr
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }
        /// <summary>
        /// Label Box 선택 Border 색상
        /// </summary>
        public override Color LabelBoxSelectedBorderClr
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }
        /// <summary>
        /// Label Box 활성 Back 색상
        /// </summary>
        public override Color LabelBoxActivedBackColor
        {
            get
            {
                return Color.FromArgb(241, 241, 255);
            }
        }
        /// <summary>
        /// Label Box비활성 Back 색상
        /// </summary>
        public override Color LabelBoxDisabledBackColor
        {
            get
            {
             
                return Color.FromArgb(255, 255, 255);
            }
        }


        /// <summary>
        /// Label Box Back 색상
        /// </summary>
        public override Color LabelBoxBackColor
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }

        /// <summary>
        /// Radio Item Back 색상
        /// </summary>
        public override Color RadioItemBackColor
        {
            get
            {
             
                return Color.FromArgb(255, 255, 255);
            }
        }
        /// <summary>
        /// Radio Item 글씨 색상
        /// </summary>
        public override Color RadioItemTextForeColor
        {
            get
            {
                return Color.FromArgb(65, 56, 255);
            }
        }
        /// <summary>
        /// Radio Item 활성 Back 색상
        /// </summary>
        public override Color RadioItemActivedBackColor
        {
            get
            {
                return Color.FromArgb(241, 241, 241);
            }
        }
        /// <summary>
        /// Radio Item 활성 글씨 색상
        /// </summary>
        public override Color RadioItemActivedTextForeColor
        {
            get
            {
                return Color.FromArgb(25, 28, 36);

            }
        }

        /// <summary>
        /// Status 버튼 활성 색상
        /// </summary>
        public override Color StatusButtonActiveColor
        {
            get
            {
                return Color.FromArgb(241, 241, 255);
            }
        }


        /// <summary>
        /// 압력조절판넬 글씨 색상
        /// </summary>
        public override Color PressureControlPanel_TextColor
        {
            get
            {

                // Follows LabelBoxValueTextForeClr, currently (65, 56, 255), so panel text and
                // label box values stay the same colour.
                return LabelBoxValueTextForeClr;
            }
        }

        /// <summary>
        /// 압력조절판넬 활성화된 글씨 색상
        /// </summary>
        public override Color PressureControlPanel_TextColorActive
        {
            get
            {
               
                return Color.FromArgb(255, 255, 255);
            }
        }

        /// <summary>
        /// 압력조절판넬 포커싱이 된 버튼 Back 색상
        /// </summary>
        public override Color PressureControlPanel_FocusedButtonBackColor
        {
            get
            {
               
                // Same (35, 27, 198) as clrLightBar and the title and status bars.
                return Color.FromArgb(35, 27, 198);
            }
        }
        /// <summary>
        /// 압력조절판넬 버튼 Back 색상
        /// </summary>
        public override Color PressureControlPanel_ButtonBackColor
        {
            get
            {
                // Same (221, 225, 255) as MainFormControlButtonBackClr, as a separate literal.
                return Color.FromArgb(221, 225, 255);
            }
        }
        /// <summary>
        /// 텍스트 버튼 배경 글씨 색상
        /// </summary>
        public override Color TextButtonForeClr
        { 
            get 
            {
                return Color.FromArgb(25, 28, 36);
            } 
        }

        /// <summary>
        /// 텍스트 버튼 배경색
        /// </summary>
        public override Color TextButtonBackClr
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }
        /// <summary>
        /// 텍스트 버튼 테두리 색상
        /// </summary>
        public override Color TextButtonBorderClr
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }
        /// <summary>
        /// 텍스트 버튼 활성 배경색
        /// </summary>
        public override Color TextButtonActivedBackClr
        {
            get
            {
                return Color.FromArgb(241, 241, 225);
            }
        }
        /// <summary>
        /// 텍스트 버튼 활성 글씨 색상
        /// </summary>
        public override Color TextButtonActivedForeClr
        {
            get 
            {
                return Color.FromArgb(160, 160, 179);
            } 
        }


        /// <summary>
        /// 페이지 그리드 Item Fist 색상
        /// </summary>
        public override Color PageGridItemFirstColor
        {
            get
            {
              
                return Color.FromArgb(25, 28, 36);
            }
        }
        /// <summary>
        /// 페이지 그리드 Item Second 색상
        /// </summary>
        public override Color PageGridItemSecondColor
        {
            get
            {
            
                return Color.FromArgb(65, 56, 255);
            }
        }
        /// <summary>
        /// 페이지 그리드 Item Third 색상
        /// </summary>
        public override Color PageGridItemThirdColor
        {
            get
            {
           
                return Color.FromArgb(90, 90, 90);
            }
        }
        /// <summary>
        /// 글자 입력 박스 배경색
        /// </summary>
        public override Color TextBoxBackColor
        {
            get
            {
                return Color.FromArgb(228, 232, 240);
            }
        }
        /// <summary>
        /// 글자 입력 박스 글씨 색상
        /// </summary>
        public override Color TextBoxForeColor
        {
            get 
            { 
                return Color.FromArgb(25, 28, 36);
            }
        }
        /// <summary>
        /// 메시지 박스 배경색
        /// </summary>
        public override Color MsgBoxBackClr 
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }
        /// <summary>
        /// 메시지 박스 글씨 색상
        /// </summary>
        public override Color MsgBoxForeClr
        {
            get 
            {
                return Color.FromArgb(25, 28, 36);
            }
        }
        /// <summary>
        /// 메시지 박스 작업 배경색
        /// </summary>
        public override Color MsgBoxWorkspaceBackClr
        {
            get 
            {
                // Matches BackColor by value but does not follow it.
                return Color.FromArgb(228, 232, 240);
            }
        }
        /// <summary>
        /// 메시지 박스 글씨 색상
        /// </summary>
        public override Color MsgBoxMsgClr 
        {
            get
            {
                // Same value as MsgBoxForeClr, held as a separate literal.
                return Color.FromArgb(25, 28, 36);
            }
        }
        /// <summary>
        /// 숫자 입력 박스 입력소스 배경색
        /// </summary>
        public override Color NumericBoxTextBoxBackClr
        {
            get
            {
                return Color.FromArgb(211,215,221);
            }
        }
        /// <summary>
        /// Progress버튼 막대 색상
        /// </summary>
        public override Color progressButtonBarClr
        {
            get 
            {
                // Named with a lowercase first letter, unlike the ProgressButton members. It is a
                // separate member from them.
                return Color.FromArgb(241,241,225);
            }
        }
        /// <summary>
        /// Progress버튼 배경 색상
        /// </summary>
        public override Color progressButtonBackClr
        {
            // Differs from ProgressButtonBackClr only in the case of the first letter. C# treats
            // them as separate members: this one follows BackColor, that one is black.
            get 
            { 
                return BackColor;
            }
        }
        /// <summary>
        /// Information 제목  글씨 색상
        /// </summary>
        public override Color InfomationTitleForeColor
        {
            get 
            {
                // Differs from InfomationTitleForeClr only in the name suffix but returns a
                // different colour: (218, 219, 246) here against (25, 28, 36) there.
                return Color.FromArgb(218, 219, 246);
            }
        }
        /// <summary>
        /// Information 구분선 색상
        /// </summary>
        public override Color InfomationSeperateLineClr
        {
            get 
            {
                return Color.FromArgb(187,187,187);
            }
        }

        /// <summary>
        /// Information 제목 글씨 색상
        /// </summary>
        public override Color InfomationTitleForeClr
        {
            get
            {
                // Returns (25, 28, 36), while InfomationTitleForeColor returns (218, 219, 246).
                // Pick the member by its exact name.
                return Color.FromArgb(25, 28, 36);
            }
        }
        /// <summary>
        /// 유닛컨버트 글씨 색상
        /// </summary>
        public override Color unitConvertTextColor
        {
            get 
            {
                // Color.DarkGreen is (0, 100, 0). unitConvertTextFactorColor uses the same named
                // colour.
                return Color.DarkGreen;
            }
        }

        /// <summary>
        /// 유닛 컨버트 Factor글씨 색상
        /// </summary>
        public override Color unitConvertTextFactorColor
        {
            get 
            {
                return Color.DarkGreen;
            }
        }

        /// <summary>
        /// 유닛 컨버트 버튼 테두리 색상
        /// </summary>
        public override Color unitConvertButtonBorderColor
        {
            get 
            {
                return Color.Black;
            }
        }
        /// <summary>
        /// 페이지 그리드 배경색
        /// </summary>
        public override Color PageGridBackClr
        {
            get
            {
                // Follows BackColor.
                return BackColor;
            }
        }


    }
}
