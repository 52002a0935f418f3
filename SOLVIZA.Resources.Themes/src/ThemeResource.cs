/*
 * Defines one theme as a catalogue of colors and fonts, grouped by control, each exposed as a
 * virtual property that a derived theme can override. Most properties return fixed opaque colors,
 * while some return another property such as BackColor, AccentColor or TextBoxBackColor, so
 * overriding that base in a subclass also changes every property that reads it. The protected
 * constructor records the calling assembly, which GetImage later passes to ThemeResourceManager,
 * and fills StaticFontList by reading nine font properties once. Dispose releases the non-null
 * fonts held in that list. A shared Empty instance acts as a sentinel that IsNullOrEmpty matches
 * by reference.
 */
#region 命名空间
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Reflection;
#endregion
namespace SOLVIZA.Resources.Themes
{
    /// <summary>
    /// 主题颜色
    /// </summary>
    public class ThemeResource : IDisposable
    {
        /// <summary>
        /// Holds the fonts created once by the constructor, nine of them in the order added there:
        /// the main menu font, the three PV unit fonts from big to small, the four PV value fonts
        /// from big to small, then the SV font. readonly fixes only the reference, so code holding
        /// the list can still add or remove entries, and Dispose releases whatever non-null fonts
        /// it contains when it runs.
        /// </summary>
        public readonly List<Font> StaticFontList;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            // Returns the constructor's argument unless it has been reassigned through the setter;
            // renaming has no effect on IsNullOrEmpty, which compares references, not names.
            get { return name; }
            // Any value, including null, is stored as given.
            set { name = value; }
        }

        /// <summary>
        /// 资源所在程序集
        /// </summary>
        public Assembly Assembly
        {
            // There is no setter and only the constructor assigns the backing field, so this
            // identifies where GetImage looks up images for the lifetime of the theme.
            get { return assembly; }
        }

        /// <summary>
        /// The string.Empty default is always replaced by the constructor's argument, which is
        /// stored without a null check, so Name can still end up null.
        /// </summary>
        private string name = string.Empty;
        /// <summary>
        /// Assigned by the constructor; no other member of this class writes it.
        /// </summary>
        private Assembly assembly = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name">名称</param>
        protected ThemeResource(string name)
        {
            // The constructor is protected, so it runs only from a derived theme's constructor or
            // from inside this class, as the Empty initializer does.
            this.name = name;
            // GetCallingAssembly reports the assembly of the method that invoked this constructor;
            // for a derived theme compiled elsewhere that is the derived theme's assembly, so
            // GetImage resolves images from it, while for Empty it is this class's own assembly.
            assembly = Assembly.GetCallingAssembly();
            // Filled locally and assigned to the readonly field only after every font has been
            // read, so if any font getter throws, construction fails and no half-filled list is
            // ever published.
            List<Font> tempStaticFontList = new List<Font>();

            #region 动态字体
            // The font getters are virtual, so the runtime type's overrides supply these
            // instances; the base getters build a new Font on each read, so the list owns these
            // particular objects, and later reads of the same properties return different
            // instances that Dispose does not release.
            tempStaticFontList.Add(MainMenuTextFont); //菜单

            // The order of these calls fixes each font's position in StaticFontList: index 0 is
            // the menu font, 1 to 3 the unit fonts, 4 to 7 the value fonts and 8 the SV font; any
            // code that picks fonts by index depends on this sequence.
            tempStaticFontList.Add(PVUnitBigFont); //Process value 单位
            tempStaticFontList.Add(PVUnitMediumFont);
            tempStaticFontList.Add(PVUnitSmallFont);
            tempStaticFontList.Add(PVBigFont); //Process value 数值
            tempStaticFontList.Add(PVMediumFont);
            tempStaticFontList.Add(PVSmallFont);
            tempStaticFontList.Add(PVVerySmallFont);
            tempStaticFontList.Add(SVVerySmallFont); //Set value
            #endregion
            StaticFontList = tempStaticFontList;
        }

        /// <summary>
        /// Treats null and the shared Empty instance alike. ThemeResource declares no == operator,
        /// so the test is reference identity: ThemeResource.Empty gives true and null gives true,
        /// but a separate instance constructed with the name "Empty" gives false.
        /// </summary>
        public static bool IsNullOrEmpty(ThemeResource themeRes)
        {
            if (themeRes == null || themeRes == ThemeResource.Empty)
                return true;
            else
                return false;
        }


        /// <summary>
        /// 获取本程序集资源
        /// </summary>
        /// <param name="imageName">图片名称</param>
        /// <returns>返回图片</returns>
        public Image GetImage(string imageName)
        {
            // Passes the assembly captured at construction, together with the name, to
            // ThemeResourceManager.GetImage and returns its result unchanged; what happens for an
            // unknown or null name is decided there.
            return ThemeResourceManager.GetImage(this.Assembly, imageName);
        }

        #region 公共类

        /// <summary>
        /// 画布
        /// </summary>
        public readonly int Button_Round_Diameter = 8;

        #region Lable
        /// <summary>
        /// 标签背景颜色
        /// </summary>
        public virtual Color LabelBackClr
        {
            // Returns the virtual BackColor, so a derived theme that overrides only BackColor also
            // changes the label background; overriding this property breaks that link for labels
            // alone.
            get { return this.BackColor; }
        }
        /// <summary>
        /// 标签字体颜色
        /// </summary>
        public virtual Color LabelForeClr
        {
            // The three-argument FromArgb yields a fully opaque color with alpha 255. The same
            // gray 150,150,150 recurs in several other properties as separate literals, so
            // changing one does not change the rest.
            get { return Color.FromArgb(150, 150, 150); }
        }
        /// <summary>
        /// 标签边框颜色
        /// </summary>
        public virtual Color LabelBoderClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }

        /// <summary>
        /// 标签边框颜色
        /// </summary>
        public virtual Color LabelDesignModeBoderClr
        {
            get { return Color.FromArgb(112, 112, 112); }
        }
        /// <summary>
        /// 标签激活是字体颜色
        /// </summary>
        public virtual Color LabelActivedForeClr
        {
            get { return Color.FromArgb(5, 5, 5); }
        }

        /// <summary>
        /// 无效值标签字体颜色
        /// </summary>
        public virtual Color LabelSVForeClr
        {
            get { return Color.FromArgb(150, 150, 150); }
        }
        #endregion

        #region PictureBox
        /// <summary>
        /// 图片框画布颜色
        /// </summary>
        public virtual Color PictureBoxBackClr
        {
            // Follows BackColor, like the label background above.
            get { return this.BackColor; }
        }
        #endregion
        #region 通用
        /// <summary>
        /// 字体颜色
        /// </summary>
        public virtual Color ForeColor
        {
            get
            {
                // White; TitleForeColor returns this property, so overriding ForeColor changes the
                // title text as well.
                return Color.FromArgb(255, 255, 255);
            }
        }
        /// <summary>
        /// 底部通知栏 背景色
        /// </summary>
        public virtual Color StatusBarBackClr
        {
            // Color.Black and the FromArgb(0, 0, 0) returned by BackColor have the same ARGB
            // value, but System.Drawing's Color equality also compares whether a color is a named
            // known color, so the two are not equal with == even though they draw identically;
            // compare ToArgb results when matching theme colors.
            get { return Color.Black; }
        }

        /// <summary>
        /// 底部通知栏 标签字体
        /// </summary>
        public virtual Color StatusBarForeClr
        {
            get { return Color.White; }
        }
        /// <summary>
        /// 背景颜色
        /// </summary>
        public virtual Color BackColor
        {
            get
            {
                // Central background color, black in the base theme: LabelBackClr,
                // PictureBoxBackClr, NumericLabelBackClr, ListOptItemBackClr,
                // ListComboItemBackClr, TableBackClr, TableCellDafaultBackClr,
                // TextBoxActivedForeClr, TitleBackClr and ToolBarBackClr all return it. For
                // example, a theme that overrides this with white makes all ten white unless it
                // overrides them individually.
                return Color.FromArgb(0, 0, 0);
            }
        }
        /// <summary>
        /// 强调颜色
        /// </summary>
        public virtual Color AccentColor
        {
            get
            {
                // Accent blue 0,56,255, returned by ChannelInfoTextAccentClr, ucOffsetAccentclr
                // and ucTabToolButtonActiveTxtclr. TextBoxForeClr, TextBoxActivedBorderColor and
                // TextBoxForeColor use 0,56,225 instead, a separate literal whose blue component
                // is 225, so they neither match nor follow this color.
                return Color.FromArgb(0, 56, 255);
            }
        }

        /// <summary>
        /// 窗口背景颜色
        /// </summary>
        public virtual Color FormBackColor
        {
            get { return Color.FromArgb(16, 19, 23); }
        }

        public virtual Color ucControlCenterBackClr
        {
            get
            {
                return Color.FromArgb(45, 59, 77);
            }
        }

        public virtual Color ucRunningInfoBackClr
        {
            get
            {
                return Color.FromArgb(34, 47, 68);
            }
        }
        public virtual Color DynamicValueClr
        {
            get
            {
                return Color.FromArgb(0, 101, 255);
            }
        }
        #endregion
        #region 通用普通页面
        /// <summary>
        /// 工作区域背景颜色
        /// </summary>
        public virtual Color WorkspaceBackClr
        {
            get
            {
                // White workspace background; ButtonUnTransTextClr returns it, so overriding this
                // also recolors that button text.
                return Color.FromArgb(255, 255, 255);
            }
        }
        /// <summary>
        /// 板块背景颜色
        /// </summary>
        public virtual Color PanelBackClr
        {
            get
            {
                return Color.FromArgb(42, 49, 63);
            }
        }

        public virtual Color DiaglogBackClr
        {
            get
            {
                return Color.FromArgb(234, 234, 234);
            }
        }
        #endregion
        #region 分隔线
        /// <summary>
        /// 暗分隔线颜色
        /// </summary>
        public virtual Color DarkLineClr
        {
            get
            {
                return Color.FromArgb(0, 0, 0);
            }
        }
        /// <summary>
        /// 亮分隔线颜色
        /// </summary>
        public virtual Color LineClr
        {
            get { return Color.FromArgb(220, 220, 220); }
        }

        /// <summary>
        /// 浅亮色分割线
        /// </summary>
        public virtual Color LightLineClr
        {
            get { return Color.FromArgb(245, 239, 245); }
        }
        #endregion
        #region 获得焦点
        /// <summary>
        /// 获得焦点背景色
        /// </summary>
        public virtual Color FocusedBackClr
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }
        /// <summary>
        /// 焦点框颜色
        /// </summary>
        public virtual Color FocusedBorderClr
        {
            get
            {
                // Follows ButtonBorderClr, so the focus frame matches the button border unless one
                // of the two is overridden on its own.
                return ButtonBorderClr;
            }
        }
        #endregion
        #region 滚动条
        /// <summary>
        /// 滚动条背景颜色
        /// </summary>
        public virtual Color ScrollBackClr
        {
            get
            {
                return Color.FromArgb(230, 230, 230);
            }
        }
        /// <summary>
        /// 滚动条滚轮颜色
        /// </summary>
        public virtual Color ScrollHandleClr
        {
            get
            {
                return Color.FromArgb(160, 160, 160);
            }
        }
        #endregion
        #region 按键区
        /// <summary>
        /// 按键区背景颜色
        /// </summary>
        public virtual Color ButtonBorderClr
        {
            get
            {
                // Button border 63,77,101. ButtonBackClr, ButtonBackColor, PageGridItemBackClr and
                // LogControlBackColor hold the same values as independent literals, so overriding
                // this changes only the border and FocusedBorderClr, which reads it.
                return Color.FromArgb(63, 77, 101); ;
            }
        }

        /// <summary>
        /// 按键区背景颜色
        /// </summary>
        public virtual Color ButtonBackClr
        {
            get
            {
                return Color.FromArgb(63, 77, 101);
            }
        }

        public virtual Color Button3DBackClr
        {
            get { return Color.FromArgb(49, 49, 49); }
        }

        /// <summary>
        /// 按键激活背景颜色
        /// </summary>
        public virtual Color ButtonActivedBackClr
        {
            get
            {
                // Active button blue 20,102,239, returned by ButtonActivedBorderClr and
                // ButtonFocusColor. MenuActiveBackClr and PageGridItemActiveBackClr carry the same
                // values as separate literals and do not follow overrides of this property.
                return Color.FromArgb(20, 102, 239);
            }
        }
        /// <summary>
        /// 按键区背景颜色
        /// </summary>
        public virtual Color ButtonBackColor
        {
            get
            {
                return Color.FromArgb(63, 77, 101);
            }
        }
        /// <summary>
        /// 按钮激活边框色
        /// </summary>
        public virtual Color ButtonActivedBorderClr
        {
            get { return ButtonActivedBackClr; }
        }

        /// <summary>
        /// 按钮焦点颜色
        /// </summary>
        public virtual Color ButtonFocusColor
        {
            get { return ButtonActivedBackClr; }
        }

        public virtual Color ButtonUnTransTextClr
        {
            // Reads WorkspaceBackClr, so in the base theme this text is white, 255,255,255, and it
            // changes whenever the workspace background is overridden.
            get { return WorkspaceBackClr; }
        }
        #endregion
        #region 文本颜色
        /// <summary>
        /// 说明文字颜色
        /// </summary>
        public virtual Color InfoTextClr
        {
            get
            {
                return Color.FromArgb(80, 80, 80);
            }
        }
        /// <summary>
        /// 高亮文本颜色
        /// </summary>
        public virtual Color HighlightTextClr
        {
            get
            {
                return Color.FromArgb(0, 0, 0);
            }
        }
        /// <summary>
        /// 使用中文本颜色
        /// </summary>
        public virtual Color ActivedTextClr
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }

        /// <summary>
        /// 焦点位置文本颜色
        /// </summary>
        public virtual Color FocusedTextClr
        {
            get
            {
                return Color.FromArgb(3, 86, 188);
            }
        }
        /// <summary>
        /// 完成状态文本颜色
        /// </summary>
        public virtual Color FinishTextClr
        {
            get
            {
                return Color.FromArgb(140, 166, 206);
            }
        }
        /// <summary>
        /// 禁用文本颜色
        /// </summary>
        public virtual Color DisabledTextClr
        {
            get
            {
                // A named known color, like the Color.Red and Color.Green below; each named color
                // compares unequal to the FromArgb color with the same ARGB value.
                return Color.DimGray;
            }
        }
        /// <summary>
        /// 错误文本颜色
        /// </summary>
        public virtual Color ErrorTextClr
        {
            get
            {
                // ErrorTextClr and AlarmTextClr both return Color.Red, so they are equal to each
                // other and can be told apart only by overriding one of them.
                return Color.Red;
            }
        }

        /// <summary>
        /// 完成文本颜色
        /// </summary>
        public virtual Color StabledTextClr
        {
            get
            {
                return Color.Green;
            }
        }

        /// <summary>
        /// 报警文本颜色
        /// </summary>
        public virtual Color AlarmTextClr
        {
            get
            {
                return Color.Red;
            }
        }
        #endregion
        #region 选项列表框(ListBoxPanel)
        public virtual Color ListBackClr
        {
            get
            {
                // White list background; PageGridBackClr returns this property.
                return Color.White;
            }
        }
        /// <summary>
        /// 列表框后景颜色
        /// </summary>
        public virtual Color ListDarkBackClr
        {
            get
            {
                return Color.FromArgb(67, 67, 67);
            }
        }
        /// <summary>
        /// 列表框 首部字体颜色
        /// </summary>
        public virtual Color ListHeadForeClr
        {
            get
            {
                return Color.FromArgb(200, 200, 200);
            }
        }
        /// <summary>
        /// 列表框字体颜色
        /// </summary>
        public virtual Color ListTailForeClr
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }
        #endregion
        #region 菜单
        /// <summary>
        /// 菜单背景颜色
        /// </summary>
        public virtual Color MenuBackClr
        {
            get
            {
                return Color.FromArgb(69, 69, 66);
            }
        }
        /// <summary>
        /// 菜单选中项背景颜色
        /// </summary>
        public virtual Color MenuActiveBackClr
        {
            get
            {
                return Color.FromArgb(20, 102, 239);
            }
        }

        public virtual Color MainMenuActiveBackClr
        {
            get
            {
                // Follows MenuActiveBackClr, so main and sub menus highlight in the same blue
                // unless this is overridden separately.
                return MenuActiveBackClr;
            }
        }
        /// <summary>
        /// 菜单子项背景颜色
        /// </summary>
        public virtual Color MenuItemBackClr
        {
            get
            {
                return Color.FromArgb(75, 91, 119);
            }
        }


        public virtual Color MainMenuItemTextClr
        {
            // Follows MenuItemTextClr, white in the base theme.
            get { return MenuItemTextClr; }
        }
        /// <summary>
        /// 菜单项字体颜色
        /// </summary>
        public virtual Color MenuItemTextClr
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }
        /// <summary>
        /// 菜单分割线颜色
        /// </summary>
        public virtual Color MenuSeparateLineClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }
        /// <summary>
        /// 主菜单颜色
        /// </summary>
        public virtual Color MainMenuClr
        {
            get
            {
                // Not the same color as MenuBackClr: that one is 69,69,66 and this is 69,66,69,
                // with the green and blue components swapped.
                return Color.FromArgb(69, 66, 69);
            }
        }
        /// <summary>
        /// 下拉菜单背景色
        /// </summary>
        public virtual Color MenuItemBackColor
        {
            get
            {
                return Color.FromArgb(24, 28, 24);
            }
        }
        /// <summary>
        /// 标题文本颜色
        /// </summary>
        public virtual Color TitleForeColor
        {
            // Follows ForeColor, so title text is white in the base theme.
            get { return this.ForeColor; }
        }
        #endregion
        #region 数字键盘
        /// <summary>
        /// 数字键盘 背景色
        /// </summary>
        public virtual Color KeyPadBackColor
        {
            get
            {
                // The same 27,27,27 is used by NumericKeyPadBackClr as a separate literal; the two
                // keypad backgrounds must be overridden together to stay in step.
                return Color.FromArgb(27, 27, 27);
            }
        }
        /// <summary>
        /// 数字键盘 数字键颜色
        /// </summary>
        public virtual Color KeyPadTextColor
        {
            get
            {
                return Color.Black;
            }
        }
        /// <summary>
        /// 数字键盘 数字背景色
        /// </summary>
        public virtual Color KeyPadTextBackColor
        {
            get
            {
                return Color.FromArgb(160, 160, 160);
            }
        }
        /// <summary>
        /// 数字键盘 数字激活颜色
        /// </summary>
        public virtual Color ActiveButtonColor
        {
            get
            {
                return Color.FromArgb(85, 111, 181);
            }
        }
        /// <summary>
        /// 数字键盘 上下加减按钮字体颜色
        /// </summary>
        public virtual Color UpDownLabelTextColor
        {
            get
            {
                return Color.FromArgb(137, 137, 137);
            }
        }
        /// <summary>
        /// 数字键盘 上下加减按钮激活是字体颜色
        /// </summary>
        public virtual Color ActiveUpDownLabelTextColor
        {
            get
            {
                return Color.FromArgb(86, 110, 180);
            }
        }
        #endregion
        #region 错误显示
        /// <summary>
        /// 错误显示界面 坐标轴颜色
        /// </summary>
        public virtual Color ErrorGraphAxisClr
        {

            get
            {
                return Color.FromArgb(83, 83, 83);
            }
        }

        /// <summary>
        /// 错误显示界面 背景网格颜色
        /// </summary>
        public virtual Color ErrorGraphGridClr
        {

            get
            {
                return Color.FromArgb(49, 49, 49);
            }
        }

        /// <summary>
        /// 错误显示界面 正曲线颜色
        /// </summary>
        public virtual Color ErrorGraphUpCurveClr
        {

            get
            {
                return Color.FromArgb(0, 0, 255);
            }
        }
        /// <summary>
        /// 错误显示界面 负曲线颜色
        /// </summary>
        public virtual Color ErrorGraphDwonCurveClr
        {

            get
            {
                return Color.FromArgb(243, 152, 0);
            }
        }
        #endregion
        #region  进度条(ProgressBar)
        /// <summary>
        /// 进度条前景色
        /// </summary>
        public virtual Color ProgressBarForeClr
        {
            get
            {
                return Color.FromArgb(85, 111, 181);
            }
        }
        /// <summary>
        /// 进度条背景色
        /// </summary>
        public virtual Color ProgressBarBackClr
        {
            get
            {
                return Color.FromArgb(83, 83, 83);
            }
        }
        /// <summary>
        /// 进度条文本前景色
        /// </summary>
        public virtual Color ProgressBarTextClr
        {
            get
            {
                return Color.White;
            }
        }
        #endregion
        #region 单选按钮(RadioButton)
        /// <summary>
        /// 获取激活颜色
        /// </summary>
        public virtual Color RadioButtonFocusedClr
        {
            get { return Color.FromArgb(85, 111, 181); }
        }
        #endregion
        #region 开关状态图(SwitchControl)
        public virtual Color SwitchChartBackClr
        {
            get
            {
                return Color.Black;
            }
        }
        public virtual Color SwitchChartForeClr
        {
            get
            {
                return Color.White;
            }
        }
        public virtual Color SwitchChartGridClr
        {
            get
            {
                return Color.FromArgb(35, 35, 35);
            }
        }
        /// <summary>
        /// 开关状态图边框色
        /// </summary>
        public virtual Color SwitchChartBorderClr
        {
            get
            {
                return Color.Gray;
            }
        }
        /// <summary>
        /// 开关状态图左侧竖线分割色
        /// </summary>
        public virtual Color SwitchChatSplitLineClr
        {
            get
            {
                return Color.Gray;
            }
        }
        /// <summary>
        /// 开关状态图曲线色
        /// </summary>
        public virtual Color SwitchChartLineClr
        {
            get
            {
                return Color.FromArgb(36, 133, 251);
            }
        }
        /// <summary>
        /// 开关接点打开色
        /// </summary>
        public virtual Color SwitchChartOpenedClr
        {
            get
            {
                return Color.FromArgb(0, 255, 0);
            }
        }
        /// <summary>
        /// 开关接点关闭色
        /// </summary>
        public virtual Color SwitchChartClosedClr
        {
            get
            {
                return Color.FromArgb(255, 115, 0);
            }
        }
        #endregion
        #region 消息提示框 
        /// <summary>
        /// 提示框背景色
        /// </summary>
        public virtual Color IMessageBoxBackclr
        {
            get
            {
                return Color.FromArgb(119, 119, 237);
            }
        }
        /// <summary>
        /// 提示框工作背景色
        /// </summary>
        public virtual Color IMessageBoxWorkspaceBackClr
        {
            get
            {
                return Color.FromArgb(40, 40, 40);
            }
        }
        #endregion
        #region   主界面导航栏和返回主界面按钮颜色
        public virtual Color MainFormControlButtonBackClr
        {
            get
            {
                return Color.FromArgb(20, 20, 20);
            }
        }
        public virtual Color MainFormControlButtonFocusedBackClr
        {
            get
            {
                return Color.FromArgb(0, 92, 229);
            }
        }
        public virtual Color MainFormControlButtonFocusedForeClr
        {
            get
            {
                return Color.FromArgb(0, 0, 0);
            }
        }
        public virtual Color SBColor
        {
            get { return Color.FromArgb(90, 90, 90); }
        }
        public virtual Color SBThumbColor
        {
            get
            {
                return Color.FromArgb(36, 133, 251);
            }
        }
        #endregion
        #region   数字键盘
        public virtual Color NumericKeyPadBackClr
        {
            get
            {
                return Color.FromArgb(27, 27, 27);
            }
        }
        public virtual Color NumericLabelForeClr
        {
            get { return Color.FromArgb(255, 255, 255); }
        }
        public virtual Color NumericLabelBackClr
        {
            // Follows BackColor, so numeric labels share the general background.
            get { return this.BackColor; }
        }
        public virtual Color NumericLabelBorderClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }
        #endregion
        #region 选项列表框(ListOptItem)
        public virtual Color ListOptItemBackClr
        {
            get
            {
                return this.BackColor;
            }
        }
       
        /// <summary>
        /// 列表框 首部字体颜色
        /// </summary>
        public virtual Color ListOptItemHeadForeClr
        {
            get
            {
                return Color.FromArgb(150, 150, 150);
            }
        }
        /// <summary>
        /// 列表框字体颜色
        /// </summary>
        public virtual Color ListOptItemForeClr
        {
            get
            {
                return Color.FromArgb(150, 150, 150);
            }
        }
        public virtual Color ListOptItemBorderClr
        {
            get
            {
                return Color.FromArgb(40, 40, 40);
            }
        }
        public virtual Color ListOptItemSelectedForeClr
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }
        /// <summary>
        /// 选项列表框中 被选中的项的背景色
        /// </summary>
        public virtual Color ListOptItemActivedBackClr
        {
            get
            {
                return Color.FromArgb(65, 65, 65);
            }
        }

        public virtual Color ListComboItemBackClr
        {
            get
            {
                return this.BackColor;
            }
        }
        /// <summary>
        /// 列表框后景颜色
        /// </summary>
        public virtual Color ListComboItemActivedBackClr
        {
            get
            {
                return Color.FromArgb(0, 23, 28);
            }
        }
        /// <summary>
        /// 列表框 首部字体颜色
        /// </summary>
        public virtual Color ListComboItemForeClr
        {
            get
            {
                return Color.FromArgb(200, 200, 200);
            }
        }
        public virtual Color ListComboItemTailTextClor
        {
            get
            {
                return Color.FromArgb(1, 102, 253);
            }
        }
        public virtual Color ListComboItemBorderClr
        {
            get
            {
                // Same 17,23,59 as LabelBoxBorderClr, held as its own literal.
                return Color.FromArgb(17, 23, 59);
            }
        }

        public virtual Color ListComboItemOptionsBackColor
        {
            get
            {
                return Color.FromArgb(0, 52, 63);
            }
        }

        public virtual Color ListComboItemOptionsForeColor
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }

        public virtual Color ListComboItemOptionsBorderColor
        {
            get
            {
                // Returns ListComboItemOptionsBackColor, so the option border is drawn in the
                // option background 0,52,63 and blends into it; overriding the background moves
                // the border with it.
                return this.ListComboItemOptionsBackColor;
            }
        }

        public virtual Color ListComboItemOptionsSeparateLineColor
        {
            get
            {
                return Color.FromArgb(0, 35, 43);
            }
        }
        #endregion

        #region   Table Cell颜色
        public virtual Color TableBackClr
        {
            get { return this.BackColor; }
        }
        public virtual Color TableForeClr
        {
            get { return Color.FromArgb(150, 150, 150); }
        }
        public virtual Color TableBorderClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }

        public virtual Color TableHeadBorderClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }
        public virtual Color TableDefaultBordersClr
        {
            get { return Color.LightGray; }
        }

        public virtual Color TableCellDafaultForeClr
        {
            get { return Color.FromArgb(150, 150, 150); }
        }
        public virtual Color TableCellDafaultBackClr
        {
            get { return this.BackColor; }
        }
        public virtual Color TableCellDefaultBorderClr
        {
            get { return Color.DarkGray; }
        }

        public virtual Color TableCellActivedForeClr
        {
            get { return Color.FromArgb(5, 5, 5); }
        }
        public virtual Color TableCellActivedBackClr
        {
            get { return Color.FromArgb(0, 73, 134); }
        }
        public virtual Color TableColumnHeadBorderClr
        {
            get { return Color.DarkGray; }
        }
        #endregion
        #region 文本框(TextBox)
        /// <summary>
        /// 文本框背景色
        /// </summary>
        public virtual Color TextBoxBackClr
        {
            get
            {
                // First link of a chain: TextBoxBackClr returns NumericBoxTextBoxBackClr, which
                // returns TextBoxBackColor, black in the base theme. For example, overriding
                // TextBoxBackColor with white makes all three white, while overriding
                // NumericBoxTextBoxBackClr changes only it and this property.
                return this.NumericBoxTextBoxBackClr;
            }
        }
        /// <summary>
        /// 文本框字体颜色
        /// </summary>
        public virtual Color TextBoxForeClr
        {
            // Same 0,56,225 as TextBoxForeColor further down, kept as a separate literal.
            get { return Color.FromArgb(0, 56, 225); }
        }
        /// <summary>
        /// 文本框边框颜色
        /// </summary>
        public virtual Color TextBoxBorderClr
        {
            get
            {
                return Color.FromArgb(69, 69, 69);
            }
        }
        /// <summary>
        /// 文本框激活时的边框色
        /// </summary>
        public virtual Color TextBoxActivedBorderColor
        {
            get
            {
                return Color.FromArgb(0, 56, 225);
            }
        }
        /// <summary>
        /// 文本激活色
        /// </summary>
        public virtual Color TextBoxActivedBackClr
        {
            get
            {
                return Color.FromArgb(59, 76, 104);
            }
        }
        /// <summary>
        /// 文本激活前景色
        /// </summary>
        public virtual Color TextBoxActivedForeClr
        {
            get
            {
                // Returns BackColor, black in the base theme, so active text is drawn in the
                // background color over TextBoxActivedBackClr 59,76,104.
                return this.BackColor;
            }
        }
        #endregion
        #region 通道管理器
        /// <summary>
        /// 强调色，用于数值和单位
        /// </summary>
        public virtual Color ChannelInfoTextAccentClr
        {
            get
            {
                // Follows AccentColor, so channel values and units change with the accent.
                return this.AccentColor;
            }
        }
        /// <summary>
        /// 单位颜色
        /// </summary>
        public virtual Color ChannelUnitColor
        {
            get { return Color.FromArgb(155, 155, 155); }
        }
        /// <summary>
        /// 信息文字颜色
        /// </summary>
        public virtual Color ChannelInfoColor
        {
            get { return Color.FromArgb(155, 155, 155); }
        }
        /// <summary>
        /// 日期颜色
        /// </summary>
        public virtual Color ChannelDateTimeTextColor
        {
            get { return Color.FromArgb(155, 155, 155); }
        }
        /// <summary>
        /// 边框色
        /// </summary>
        public virtual Color ChannelBorderColor
        {
            get
            {
                return Color.FromArgb(23, 32, 80);
            }
        }
        /// <summary>
        /// 左侧背景色
        /// </summary>
        public virtual Color ChannelLeftAreaClr
        {
            get
            {
                return Color.FromArgb(22, 22, 22);
            }
        }
        /// <summary>
        /// 右侧背景色
        /// </summary>
        public virtual Color ChannelRightAreaClr
        {
            get
            {
                return Color.FromArgb(0, 0, 0);
            }
        }
        #endregion
        #region 简单压力控制板块
        /// <summary>
        /// 进度按钮背景色
        /// </summary>
        public virtual Color ProgressButtonBackClr
        {
            get
            {
                return Color.FromArgb(0, 0, 0);
            }
        }
        /// <summary>
        /// 进度按钮激活色
        /// </summary>
        public virtual Color ProgressButtonActivedBackClr
        {
            get
            {
                return Color.FromArgb(65, 65, 65);
            }
        }
        #endregion
        #region ucMultimeterChannel--通道块
        public virtual Color ucMultimeterChannelBackclr
        {
            get
            {
                return Color.FromArgb(15, 15, 15);
            }
        }
        #endregion
        #region ucMultimeterRangeSelect--量程选择块
        public virtual Color ucMultimeterRangeSelectTitleForeclr
        {
            get
            {
                return Color.FromArgb(1, 200, 90);
            }
        }
        public virtual Color ucMultimeterRangeSelectTitleBackclr
        {
            get
            {
                return Color.FromArgb(20, 20, 20);
            }
        }
        public virtual Color ucMultimeterRangeSelectBackclr
        {
            get
            {
                return Color.FromArgb(30, 30, 30);
            }
        }
        public virtual Color ucMultimeterRangeSelectBorderclr
        {
            get
            {
                return Color.FromArgb(0, 0, 0);
            }
        }

        public virtual Color MultimeterRadioButtonFocusedClr
        {
            get { return Color.FromArgb(1, 200, 90); }
        }
        #endregion
        #region ucOffset--偏置块
        public virtual Color ucOffsetBackclr
        {
            get
            {
                return Color.FromArgb(40, 40, 40);
            }
        }
        public virtual Color ucOffsetForeclr
        {
            get
            {
                return Color.FromArgb(255, 255, 255);
            }
        }
        public virtual Color ucOffsetAccentclr
        {
            get
            {
                // Follows AccentColor.
                return this.AccentColor;
            }
        }
        #endregion
        #region CSampleRateSelect--采样率选择块
        public virtual Color SampleRateSelectBackclr
        {
            get
            {
                return Color.FromArgb(30, 30, 30);
            }
        }
        public virtual Color SampleRateSelectTitleclr
        {
            get
            {
                return Color.FromArgb(60, 60, 60);
            }
        }
        public virtual Color ucTabToolButtonActiveTxtclr
        {
            get
            {
                // Follows AccentColor, so the active tab text uses the same accent blue.
                return this.AccentColor;
            }
        }
        #endregion

        #region   标题栏与工具栏
        public virtual Color TitleBackClr
        {
            get { return this.BackColor; }
        }
        public virtual Color TitleBarForeClr
        {
            get { return Color.FromArgb(150, 150, 150); }
        }
        public virtual Color TitleBarBorderClr
        {
            get { return Color.FromArgb(0, 71, 178); }
        }
        public virtual Color ToolBarBackClr
        {
            get { return this.BackColor; }
        }
        public virtual Color ToolBarBorderClr
        {
            get { return Color.FromArgb(0, 71, 178); }
        }
        #endregion

        #region labelBox
        public virtual Color LabelBoxValueTextForeClr
        {
            get { return Color.FromArgb(1, 102, 253); }
        }
        public virtual Color LabelBoxHeadTextForeClr
        {
            get { return Color.FromArgb(192, 192, 192); }
        }
        public virtual Color LabelBoxTextDisabledForeClr
        {
            get { return Color.FromArgb(113, 113, 113); }
        }
        public virtual Color LabelBoxTextActivedForeClr
        {
            get { return Color.FromArgb(38, 36, 36); }
        }
        public virtual Color LabelBoxBorderClr
        {
            get { return Color.FromArgb(17, 23, 59); }
        }

        public virtual Color LabelBoxSelectedBorderClr
        {
            get { return Color.FromArgb(232, 130, 43); }
        }
        public virtual Color LabelBoxActivedBackColor
        {
            get { return Color.FromArgb(91, 88, 88); }
        }
        public virtual Color LabelBoxDisabledBackColor
        {
            get { return Color.FromArgb(24, 28, 24); }
        }
        public virtual Color LabelBoxBackColor
        {
            get { return Color.FromArgb(24, 24, 24); }
        }
        public virtual Color LabelDisabledFore
        {
            get { return Color.FromArgb(46, 60, 84); }
        }
        #endregion

        #region 单选盒
        public virtual Color WireRadioButtonBackColor
        {
            get
            {
                return Color.FromArgb(0, 238, 238);
            }
        }

        public virtual Color RadioItemBackColor
        {
            get { return Color.FromArgb(24, 24, 24); }
        }
        public virtual Color RadioItemTextForeColor
        {
            get { return Color.FromArgb(192, 192, 192); }
        }
        public virtual Color RadioItemActivedBackColor
        {
            get { return Color.FromArgb(52, 41, 204); }
        }
        public virtual Color RadioItemActivedTextForeColor
        {
            get { return Color.FromArgb(255,255,255); }
        }
        #endregion
        #region 压力控制
        public virtual Color PressureControlPanel_TextColor
        {
            get
            {
                // Follows LabelBoxValueTextForeClr, blue 1,102,253; ListComboItemTailTextClor
                // holds the same values as its own literal and does not follow it.
                return this.LabelBoxValueTextForeClr;
            }
        }
        public virtual Color PressureControlPanel_TextColorActive
        {
            get
            {
                return Color.FromArgb(0, 0, 0);
            }
        }
        public virtual Color PressureControlPanel_FocusedButtonBackColor
        {
            get
            {
                return Color.FromArgb(22, 74, 130);
            }
        }
        public virtual Color PressureControlPanel_ButtonBackColor
        {
            get
            {
                return Color.FromArgb(0, 0, 0);
            }
        }
        #endregion
        #region PageGridItem
        public virtual Color PageGridItemFirstColor
        {
            get
            {
                return Color.FromArgb(255, 128, 64);
            }
        }
        public virtual Color PageGridItemSecondColor
        {
            get
            {
                return Color.FromArgb(128, 255, 128);
            }
        }
        public virtual Color PageGridItemThirdColor
        {
            get
            {
                return Color.FromArgb(195, 195, 195);
            }
        }
        public virtual Color TextBoxBackColor
        {
            get
            {
                // Root of the text box background chain: NumericBoxTextBoxBackClr returns this,
                // and TextBoxBackClr returns NumericBoxTextBoxBackClr.
                return Color.Black;
            }
        }
        public virtual Color TextBoxForeColor
        {
            get
            {
                return Color.FromArgb(0, 56, 225);
            }
        }
        public virtual Color progressButtonBarClr
        {
            get
            {
                return Color.FromArgb(0, 196, 113);
            }
        }
        public virtual Color progressButtonBackClr
        {
            get
            {
                return Color.FromArgb(0, 131, 88);
            }
        }
        public virtual Color InfomationTitleForeColor
        {
            get
            {
                // Not the same as InfomationTitleForeClr below, which returns 216,216,216; the two
                // names differ only in their suffix but give a near-black and a light gray.
                return Color.FromArgb(30, 30, 30);
            }
        }
        public virtual Color InfomationSeperateLineClr
        {
            get
            {
                return Color.FromArgb(38, 38, 38);
            }
        }

        public virtual Color InfomationTitleForeClr
        {
            get
            {
                return Color.FromArgb(216, 216, 216);
            }
        }
        public virtual Color PageGridBackClr
        {
            // Follows ListBackClr, white in the base theme.
            get { return this.ListBackClr; }
        }
        public virtual Color PageGridItemBackClr
        {
            get
            {
                return Color.FromArgb(63,77,101);
            }
        }
        public virtual Color PageGridItemActiveBackClr
        {
            get
            {
                return Color.FromArgb(20, 102, 239);
            }
        }
        #endregion
        #endregion
        #region 字体
        /// <summary>
        /// 主菜单文本字体
        /// </summary>
        public virtual Font MainMenuTextFont
        {
            // The base getter returns a new Font on every read; only the instance taken by the
            // constructor is stored in StaticFontList and released by Dispose, so a caller that
            // reads this property directly owns the Font it gets. The size is in points, the
            // default unit of this Font constructor.
            get { return new Font("Lucida Sans Unicode", 16f, FontStyle.Bold); }
        }

        #region PV区域动态数值

        #region PV单位
        public virtual Font PVUnitBigFont
        {
            // Unit fonts step 32, 24 and 16 points, each half the matching value font: 32 against
            // PVBigFont's 64, 24 against PVMediumFont's 48, and 16 against PVSmallFont's 32.
            get { return new Font("Lucida Sans Unicode", 32f, FontStyle.Bold); }
        }
        public virtual Font PVUnitMediumFont
        {
            get { return new Font("Lucida Sans Unicode", 24f, FontStyle.Bold); }
        }
        public virtual Font PVUnitSmallFont
        {
            get { return new Font("Lucida Sans Unicode", 16f, FontStyle.Bold); }
        }
        #endregion

        #region PV数值
        public virtual Font PVBigFont
        {
            // The int 64 converts implicitly to the float em size. Value fonts run 64, 48, 32 and
            // 16 points, all bold Arial.
            get { return new Font("Arial", 64, FontStyle.Bold); }
        }
        public virtual Font PVMediumFont
        {
            get { return new Font("Arial", 48, FontStyle.Bold); }
        }

        public virtual Font PVSmallFont
        {
            get { return new Font("Arial", 32, FontStyle.Bold); }
        }
        public virtual Font PVVerySmallFont
        {
            get { return new Font("Arial", 16, FontStyle.Bold); }
        }
        public virtual Font SVVerySmallFont
        {
            // Same family and 16-point size as PVVerySmallFont but Regular, so the two differ only
            // in weight.
            get { return new Font("Arial", 16, FontStyle.Regular); }
        }
        #endregion

        #endregion

        #endregion
        #region  IP文本框的配色
        public virtual Color IPTextBoxBorderClr
        {
            // Named known colors throughout this group: gray border, white background and black
            // text, with dark blue behind selected text drawn in white.
            get { return Color.Gray; }
        }

        public virtual Color IPTextBoxBackClr
        {
            get { return Color.White; }
        }

        public virtual Color IPTextBoxForeClr
        {
            get { return Color.Black; }
        }

        public virtual Color IPTextBoxSelectedBackColor
        {
            get { return Color.DarkBlue; }
        }

        public virtual Color IPTextBoxSelectedForeColor
        {
            get { return Color.White; }
        }

        public virtual Color IPTextBoxUnSelectedForeColor
        {
            get { return Color.Black; }
        }

        #endregion
        #region FlipControl--翻页界面
        /// <summary>
        /// 卡片底色
        /// </summary>
        public virtual Color FlipPanelBackColor
        {
            // Same ARGB as BackColor but a separate literal, so flip cards stay black when
            // BackColor is overridden.
            get { return Color.FromArgb(0, 0, 0); }
        }
        #endregion

        /// <summary>
        /// Releases the fonts the constructor stored; fonts a caller got by reading the font
        /// properties directly are separate instances and stay the caller's to dispose.
        /// </summary>
        public void Dispose()
        {
            // Walks the list as it stands when Dispose runs, so entries added by other code are
            // released too; the list is not cleared, so its entries remain reachable afterwards
            // but are disposed and must not be drawn with.
            foreach (Font font in StaticFontList)
            {
                // A derived theme's font override may return null, which the constructor stores as
                // given; skipping nulls keeps Dispose from throwing on such entries.
                if (font != null)
                    font.Dispose();
            }
            
        }
        #region TextButton
        public virtual Color TextButtonForeClr
        {
            get
            {
                // White text on the 69,69,69 button background below.
                return Color.FromArgb(255, 255, 255);
            }

        }
        public virtual Color TextButtonBackClr
        {
            get
            {
                return Color.FromArgb(69, 69, 69);
            }
        }

        public virtual Color TextButtonBorderClr
        {
            get { return Color.FromArgb(112, 112, 112); }
        }

        public virtual Color TextButtonActivedBackClr
        {
            get
            {
                // 85,111,181 is also returned by ActiveButtonColor, ProgressBarForeClr,
                // RadioButtonFocusedClr and TabControlFocusedBackClr, each as its own literal.
                return Color.FromArgb(85, 111, 181);
            }
        }
        public virtual Color TextButtonActivedForeClr
        {
            // Near-black 5,5,5, matching LabelActivedForeClr and TableCellActivedForeClr by value
            // only.
            get { return Color.FromArgb(5,5,5); }
        }
        #endregion

        #region StatusButton
        /// <summary>
        /// 状态图标按钮激活时的颜色
        /// </summary>
        public virtual Color StatusButtonActiveColor
        {
            get
            {
                return Color.FromArgb(16, 32, 82);
            }
        }
        #endregion

        #region LogControl
        public virtual Color LogChartBorderClr
        {
            // Black border, unlike the gray SwitchChartBorderClr; the grid below reuses the switch
            // chart grid's 35,35,35 as a separate literal.
            get { return Color.Black; }
        }
        public virtual Color LogChartGridClr
        {
            get { return Color.FromArgb(35, 35, 35); }
        }
        public virtual Color LogControlBackColor
        {
            // Same 63,77,101 as the button colors, held independently.
            get { return Color.FromArgb(63, 77, 101); }
        }
        #endregion
        #region ModelessNumericKeypad
        public virtual Color ModelessNumericKeypadBackClr
        {
            // Same 0,73,134 as TableCellActivedBackClr, held independently.
            get { return Color.FromArgb(0, 73, 134); }
        }
        #endregion

        #region 异常框
        public virtual Color ExceptionBoxBackClr
        {
            get
            {
                // 119,119,237 is also returned by IMessageBoxBackclr and SplashingBoxBackClr, each
                // as its own literal.
                return Color.FromArgb(119, 119, 237);
            }
        }
        public virtual Color ExceptionBoxForeClr
        {
            get { return Color.Black; }
        }
        public virtual Color ExceptionBoxWorkspaceBackClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }
        public virtual Color ExceptionBoxMsgClr
        {
            // Named Color.Red, the same as ErrorTextClr and AlarmTextClr, drawn over the 40,40,40
            // workspace.
            get { return Color.Red; }
        }
        public virtual Color ExceptionBoxErrCodeClr
        {
            get { return Color.FromArgb(255, 255, 255); }
        }
        #endregion

        #region 消息框
        public virtual Color MsgBoxBackClr
        {
            get
            {
                // MsgBoxBackClr and WaitingMsgBoxBackClr share 1,50,90 as separate literals, so
                // the two dialog kinds differ as soon as one of them is overridden.
                return Color.FromArgb(1, 50, 90);
            }
        }
        public virtual Color MsgBoxForeClr
        {
            get { return Color.Black; }
        }
        public virtual Color MsgBoxWorkspaceBackClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }
        public virtual Color MsgBoxMsgClr
        {
            get { return Color.FromArgb(255, 255, 255); }
        }
        #endregion

        #region NumericBox.cs
        public virtual Color NumericBoxTextBoxBackClr
        {
            // Middle link of the text box background chain: returns TextBoxBackColor and is
            // returned by TextBoxBackClr.
            get { return this.TextBoxBackColor; }
        }
        #endregion

        #region 活跃按钮
        public virtual Color unitConvertTextColor
        {
            // Both unit conversion text colors are Color.DarkGreen, set independently.
            get { return Color.DarkGreen; }
        }
        public virtual Color unitConvertTextFactorColor
        {
            get { return Color.DarkGreen; }
        }
        public virtual Color unitConvertButtonBorderColor
        {
            get { return Color.Black; }
        }
        #endregion
        #region SplashingBox.cs
        public virtual Color SplashingBoxBackClr
        {
            get
            {
                // Same values as ExceptionBoxBackClr; the workspace and message colors below also
                // repeat the exception box values, except that the message is white rather than
                // red.
                return Color.FromArgb(119, 119, 237);
            }
        }
        public virtual Color SplashingBoxForeClr
        {
            get { return Color.Black; }
        }
        public virtual Color SplashingBoxWorkspaceBackClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }
        public virtual Color SplashingBoxMsgClr
        {
            get { return Color.FromArgb(255, 255, 255); }
        }
        #endregion

        #region WaitingMsgBox.cs
        public virtual Color WaitingMsgBoxBackClr
        {
            get
            {
                // Same values as MsgBoxBackClr, and the other waiting box colors repeat the
                // message box ones.
                return Color.FromArgb(1, 50, 90);
            }
        }
        public virtual Color WaitingMsgBoxForeClr
        {
            get { return Color.Black; }
        }
        public virtual Color WaitingMsgBoxWorkspaceBackClr
        {
            get { return Color.FromArgb(40, 40, 40); }
        }
        public virtual Color WaitingMsgBoxMsgClr
        {
            get { return Color.FromArgb(255, 255, 255); }
        }
        #endregion

        #region TabControl
        public virtual Color TabControlForeClr
        {
            get { return Color.FromArgb(255, 255, 255); }
        }
        public virtual Color TabControlBackClr
        {
            get { return Color.FromArgb(49, 49, 49); }
        }
        public virtual Color TabControlFocusedForeClr
        {
            get { return Color.FromArgb(255, 255, 255); }
        }
        public virtual Color TabControlFocusedBackClr
        {
            // Focused tabs use 85,111,181 with unchanged white text.
            get { return Color.FromArgb(85, 111, 181); }
        }
        #endregion

        #region Battery
        /// <summary>
        /// Constructed once through the protected constructor with the base palette, so it builds
        /// its own nine fonts and records this class's assembly. Every caller shares this one
        /// object, so calling Dispose on it releases its fonts for every holder; IsNullOrEmpty
        /// identifies it by reference.
        /// </summary>
        public static ThemeResource Empty = new ThemeResource("Empty");
        #region 静态成员
        /// <summary>
        /// Static, so one copy serves every theme instance, and protected, so derived themes can
        /// read it.
        /// </summary>
        protected static Color clrLightBar = Color.FromArgb(248, 241, 244);
        protected static Color clrDarkBar = Color.FromArgb(239, 239, 241);
        #endregion
        /// <summary>
        /// 电量显示颜色
        /// </summary>
        public virtual Color BatteryPercentClr
        {
            // BatteryPercentClr and BatteryChargingClr both return 41,255,189, so charging looks
            // the same as the normal level unless one is overridden.
            get { return Color.FromArgb(41, 255, 189); }
        }
        /// <summary>
        /// 低电量时报警颜色
        /// </summary>
        public virtual Color BatteryAlarmClr
        {
            get { return Color.FromArgb(229, 0, 0); }
        }

        /// <summary>
        /// 在充电的情况下，电量显示颜色
        /// </summary>
        public virtual Color BatteryChargingClr
        {
            get { return Color.FromArgb(41, 255, 189); }
        }

        /// <summary>
        /// 启动时的电量显示颜色
        /// </summary>
        public virtual Color StartingUpBatteryPercentClr
        {
            // Neutral gray 170,170,170 that differs from both the normal green and the 229,0,0
            // alarm color.
            get { return Color.FromArgb(170, 170, 170); }
        }
        #endregion

        
    }
}
