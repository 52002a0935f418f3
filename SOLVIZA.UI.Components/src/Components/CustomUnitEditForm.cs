/*
 * Edits the CUSTOM_COUNT user-defined pressure units kept in a profile file and saves them when
 * the title bar's right button is tapped. The constructor reads each unit's factor, name,
 * reference factor and reference unit into parallel arrays. It then builds four buttons per unit
 * on flip-tab pages, three units per page, with each button's Tag holding the unit's index. The
 * tap handlers open numeric, keypad or selection dialogs, write the result into the arrays and set
 * ItemChanged. RightButton_Tapped writes every unit back to the profile and raises
 * OnCustomUnitChanged only if something was edited.
 */
using System;
using System.Text;
using System.Drawing;

using System.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components.PopupForms;

using XmasCE.Conversion;
using XmasCE.Application;
using XmasCE.Application.Core;
using XmasCE.IO.Profile;
using XmasCE.OS;

using FontFamily = System.Drawing.FontFamily;

namespace SOLVIZA.UI.Components.Components
{
    public class CustomUnitEditForm : ucThreadForm
    {
        /// <summary>
        /// Number of custom units shown; the arrays below are sized from it when a form is
        /// constructed, so changing it only affects forms built afterwards.
        /// </summary>
        public static int CUSTOM_COUNT = 5;
        /// <summary>
        /// Maximum name length allowed by the keypad in btnCustomNames_Tapped.
        /// </summary>
        private static int CUSTOMUNIT_LENGTH = 10;

        /// <summary>
        /// Each unit gets a block on its page: factor and name buttons on top, an "=" label under
        /// their shared edge, reference factor and unit below, with blocks COUPLE_HEIGHT pixels
        /// apart.
        /// </summary>
        private const int CONTROL_HEIGHT = 65;
        private const int CONTROL_WIDTH = 210;
        private const int EQUAL_HEIGHT = 30;
        private const int EQUAL_WIDTH = 100;
        private const int CONTROL_DISTANCE_X = 30;
        private const int CONTROL_DISTANCE_Y = 30;
        private const int COUPLE_HEIGHT = 210;

        private const int perPageCount = 3;


        #region --- 变量定义s ---
        iProfile profile;
        /// <summary>
        /// The constructor indexes this from 0 to CUSTOM_COUNT - 1, so LoadCustomUnits must return
        /// at least that many units.
        /// </summary>
        PressureUnit[] customUnits;

        ucFlipTabControl tabButtons;


        ucButton[] btnCustomFactors = new ucButton[CUSTOM_COUNT];
        ucButton[] btnCustomNames = new ucButton[CUSTOM_COUNT];
        ucButton[] btnPFactors = new ucButton[CUSTOM_COUNT];
        ucButton[] btnPUnits = new ucButton[CUSTOM_COUNT];

        ucLabel[] lbls = new ucLabel[CUSTOM_COUNT];

        ucTitleBar ucTitleBar;

        /// <summary>
        /// Working values, indexed like the button arrays; they reach customUnits and the profile
        /// only on the right button, so closing the form any other way leaves the profile
        /// unchanged.
        /// </summary>
        double[] customFactors = new double[CUSTOM_COUNT];
        string[] customNames = new string[CUSTOM_COUNT];

        /// <summary>
        /// Row i reads: customFactors[i] of the custom unit equals standardFactors[i] of
        /// standardUnits[i].
        /// </summary>
        double[] standardFactors = new double[CUSTOM_COUNT];
        PressureUnit[] standardUnits = new PressureUnit[CUSTOM_COUNT];

        /// <summary>
        /// Set by any accepted edit, even one that re-enters the old value, and gates the
        /// OnCustomUnitChanged call.
        /// </summary>
        bool ItemChanged = false;

        #endregion

        /// <summary>设置禁止修改的用户自定义单位</summary>
        public Unit[] ProhibitionModifyUnits { set
            {
                // A null array changes nothing; null units and units without a name are skipped.
                if (value == null) return;
                for (int i = 0; i < CUSTOM_COUNT; i++)//检查自定义单位
                {
                    for (int j = 0; j < value.Length; j++)//都需要检查
                    {
                        if (value[j] == null) continue;
                        if (value[j].Name == null) continue;

                        // Matches the button's current text ignoring case, so a name edited in
                        // this form is compared as edited. Matching rows are only ever disabled,
                        // never re-enabled.
                        if (String.Compare(btnCustomNames[i].Text, value[j].Name, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            btnCustomFactors[i].Enabled = false;
                            btnCustomNames[i].Enabled = false;
                            btnPFactors[i].Enabled = false;
                            btnPUnits[i].Enabled = false;
                        }
                    }
                }
            }
        }


        /// <summary>构造函数</summary>
        /// <param name="selectUnit">当前选中的单位</param>
        public CustomUnitEditForm(PressureUnit selectUnit)
        {
            // InitializeComponent must run first because it creates ucTitleBar, which the
            // following lines wire up.
            this.InitializeComponent();
            this.SuspendLayout();

            this.ucTitleBar.RightButton.Tapped += new EventHandler(RightButton_Tapped);
            this.ucTitleBar.RightButton.Image = SOLVIZA.Resources.ImagesManager.General.Ok;
            this.ucTitleBar.Title = StringsManager.GetString("Custom_Units");

            // Each custom unit has its own section in this profile, named by the unit's Id, and
            // every read below falls back to a default when a key is missing.
            profile = new iProfile(String.Format(@"{0}/CustomUnit.config", FilePath.Profiles_Config));
            customUnits = PressureUnit.LoadCustomUnits(profile);

            tabButtons = new ucFlipTabControl();
            tabButtons.Size = new System.Drawing.Size(480, 680);
            tabButtons.Location = new Point(0, 120);
            tabButtons.Parent = this;

            int selected = -1;//表示没有设置用户自定义单位为当前单位，因此不用禁止编辑
            for (int i = 0; i < CUSTOM_COUNT; i++)//有几个custom%就循环几个
            {
                //初始化用户单位相关值
                customFactors[i] = double.Parse(profile.GetValue(customUnits[i].Id.ToString(), "Factor", "1"));
                customNames[i] = profile.GetValue(customUnits[i].Id.ToString(), "Name", "USER");
                standardFactors[i] = double.Parse(profile.GetValue(customUnits[i].Id.ToString(), "StandardFactor", "1"));
                // double.Parse and int.Parse throw FormatException if a stored value is not a
                // number in the current culture's format; the reference Id is looked up and cast
                // to PressureUnit.
                standardUnits[i] = (PressureUnit)Units.GetUnitById(int.Parse(profile.GetValue(customUnits[i].Id.ToString(), "ReferenceGuid", "1133")));
                //获取并设置，当selectUnit对应的用户单位
                if (selectUnit != null && customUnits[i].Id == selectUnit.Id) selected = i;
            }

            //3个按键为一组
            int pageCount = (CUSTOM_COUNT % perPageCount == 0) ? CUSTOM_COUNT / perPageCount : CUSTOM_COUNT / perPageCount + 1;
            // The division above rounds up: with 5 units and 3 per page, 5 % 3 is 2, so pageCount
            // is 5 / 3 + 1 = 2 and the second page holds the last 2 units. customIndex carries on
            // across pages so each unit gets exactly one block.
            int customIndex = 0;
            for (int i = 0; i < pageCount; i++)
            {
                ucFlipTabPage flipTabPage = new ucFlipTabPage();
                tabButtons.Controls.Add(flipTabPage);
                // On the last page the loop stops early once every unit is placed.
                for (int j = 0; j < perPageCount && customIndex < CUSTOM_COUNT; j++)
                {
                    //计算偏移
                    btnCustomFactors[customIndex] = new ucButton();
                    btnCustomFactors[customIndex].Size = new Size(CONTROL_WIDTH, CONTROL_HEIGHT);
                    // Offsets use j, the position on the current page: for j = 2 the top row sits
                    // at y = 30 + 2 * 210 = 450 and the bottom row at 450 + 65 + 30 = 545.
                    btnCustomFactors[customIndex].Location = new Point(CONTROL_DISTANCE_X, CONTROL_DISTANCE_Y + j * COUPLE_HEIGHT);
                    btnCustomFactors[customIndex].TransParent = false;
                    btnCustomFactors[customIndex].Font = new Font("Lucida Sans Unicode", 20, FontStyle.Bold);
                    btnCustomFactors[customIndex].Alignment = Alignment.RightCenter;
                    btnCustomFactors[customIndex].Parent = flipTabPage;
                    btnCustomFactors[customIndex].Image = SOLVIZA.Resources.ImagesManager.General.UnitConverterLeft;
                    btnCustomFactors[customIndex].ActiveImage = SOLVIZA.Resources.ImagesManager.General.UnitConverterLeftActive;
                    btnCustomFactors[customIndex].Text = TextConverter.Format(customFactors[customIndex], 6);
                    // The tap handlers cast Tag back to int to find the unit's slot in the arrays.
                    btnCustomFactors[customIndex].Tag = customIndex;
                    btnCustomFactors[customIndex].AutoAdjustmentFont = true;
                    btnCustomFactors[customIndex].Tapped += new EventHandler(btnCustomFactors_Tapped);

                    btnCustomNames[customIndex] = new ucButton();
                    btnCustomNames[customIndex].Size = new Size(CONTROL_WIDTH, CONTROL_HEIGHT);
                    // Placed directly to the right of the factor button, at x = 30 + 210 = 240.
                    btnCustomNames[customIndex].Location = new Point(CONTROL_DISTANCE_X + CONTROL_WIDTH, CONTROL_DISTANCE_Y + j * COUPLE_HEIGHT);
                    btnCustomNames[customIndex].TransParent = false;
                    btnCustomNames[customIndex].Font = new Font("Lucida Sans Unicode", 20, FontStyle.Bold);
                    btnCustomNames[customIndex].Alignment = Alignment.RightCenter;
                    btnCustomNames[customIndex].AutoAdjustmentFont = true;
                    btnCustomNames[customIndex].Parent = flipTabPage;
                    btnCustomNames[customIndex].Image = SOLVIZA.Resources.ImagesManager.General.UnitConverterRight;
                    btnCustomNames[customIndex].ActiveImage = SOLVIZA.Resources.ImagesManager.General.UnitConverterRightActive;
                    btnCustomNames[customIndex].Text = customNames[customIndex];
                    btnCustomNames[customIndex].Tag = customIndex;
                    btnCustomNames[customIndex].Tapped += new EventHandler(btnCustomNames_Tapped);

                    //默认该单位的ucLabel 文本都为"="
                    lbls[customIndex] = new ucLabel();
                    lbls[customIndex].Size = new Size(EQUAL_WIDTH, EQUAL_HEIGHT);
                    // Starts at 30 + 210 - 50 = 190, so the 100-pixel label is centered on x =
                    // 240, the seam between the two button columns, just under the top row.
                    lbls[customIndex].Location = new Point(CONTROL_DISTANCE_X + CONTROL_WIDTH - EQUAL_WIDTH / 2, CONTROL_DISTANCE_Y + j * COUPLE_HEIGHT + CONTROL_HEIGHT);
                    lbls[customIndex].Text = "=";
                    lbls[customIndex].Font = new Font("Lucida Sans Unicode", 24, FontStyle.Bold);
                    lbls[customIndex].Transparent = false;
                    lbls[customIndex].Parent = flipTabPage;

                    btnPFactors[customIndex] = new ucButton();
                    btnPFactors[customIndex].Size = new Size(CONTROL_WIDTH, CONTROL_HEIGHT);
                    btnPFactors[customIndex].Location = new Point(CONTROL_DISTANCE_X, CONTROL_DISTANCE_Y + j * COUPLE_HEIGHT + CONTROL_HEIGHT + EQUAL_HEIGHT);
                    btnPFactors[customIndex].TransParent = false;
                    btnPFactors[customIndex].Font = new Font("Lucida Sans Unicode", 20, FontStyle.Bold);
                    btnPFactors[customIndex].Alignment = Alignment.RightCenter;
                    btnPFactors[customIndex].Parent = flipTabPage;
                    btnPFactors[customIndex].Image = SOLVIZA.Resources.ImagesManager.General.UnitConverterLeft;
                    btnPFactors[customIndex].ActiveImage = SOLVIZA.Resources.ImagesManager.General.UnitConverterLeftActive;
                    btnPFactors[customIndex].Text = TextConverter.Format(standardFactors[customIndex], 6);
                    btnPFactors[customIndex].Tag = customIndex;
                    btnPFactors[customIndex].AutoAdjustmentFont = true;
                    btnPFactors[customIndex].Tapped += new EventHandler(btnPFactors_Tapped);

                    btnPUnits[customIndex] = new ucButton();
                    btnPUnits[customIndex].Size = new Size(CONTROL_WIDTH, CONTROL_HEIGHT);
                    btnPUnits[customIndex].Location = new Point(CONTROL_DISTANCE_X + CONTROL_WIDTH, CONTROL_DISTANCE_Y + j * COUPLE_HEIGHT + CONTROL_HEIGHT + EQUAL_HEIGHT);
                    btnPUnits[customIndex].TransParent = false;
                    btnPUnits[customIndex].Font = new Font("Lucida Sans Unicode", 20, FontStyle.Bold);
                    btnPUnits[customIndex].Alignment = Alignment.RightCenter;
                    btnPUnits[customIndex].Parent = flipTabPage;
                    btnPUnits[customIndex].Image = SOLVIZA.Resources.ImagesManager.General.UnitConverterRight;
                    btnPUnits[customIndex].ActiveImage = SOLVIZA.Resources.ImagesManager.General.UnitConverterRightActive;
                    btnPUnits[customIndex].Text = standardUnits[customIndex].Name;
                    btnPUnits[customIndex].Tag = customIndex;
                    btnPUnits[customIndex].AutoAdjustmentFont = true;
                    btnPUnits[customIndex].Tapped += new EventHandler(btnPUnits_Tapped);

                    //当前选中的单位禁止编辑
                    if (customIndex == selected)
                    {
                        btnCustomFactors[customIndex].Enabled = false;
                        btnCustomNames[customIndex].Enabled = false;
                        btnPFactors[customIndex].Enabled = false;
                        btnPUnits[customIndex].Enabled = false;
                    }

                    customIndex++;
                }
            }

            // Opens on the first page.
            tabButtons.SelectedIndex = 0;

            InterceptHomeKey = false;
            // ResumeLayout(false) lifts the suspension without forcing an immediate layout pass.
            this.ResumeLayout(false);
        }


        #region --- 回调函数s ---

        /// <summary>响应自定义单位改变后，需要拉起事件的委托</summary>
        public event OnCustomUnitChangedEventHandler OnCustomUnitChanged
        {
            // Handlers are kept in the private delegate ed, which RightButton_Tapped calls
            // directly.
            add { ed += value; }
            remove { ed -= value; }
        }
        private OnCustomUnitChangedEventHandler ed = null;

        /// <summary>
        /// Saves every row, edited or not. Each unit's Factor becomes customFactors /
        /// standardFactors, so a row reading 2 custom = 4 reference gives Factor 2 / 4 = 0.5.
        /// </summary>
        private void RightButton_Tapped(object sender, EventArgs e)
        {
            //将结果保存至配置文件
            for (int i = 0; i < CUSTOM_COUNT; i++)
            {
                customUnits[i].Name = customNames[i];
                customUnits[i].Factor = customFactors[i] / standardFactors[i];
                customUnits[i].Reference = standardUnits[i];
                PressureUnit.UpdateCustomUnit(profile, customUnits[i]);
            }

            if (ItemChanged && ed != null) ed();
            // Setting DialogResult closes a modally shown form and reports OK to the caller.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>修改自定义单位的系数</summary>
        private void btnCustomFactors_Tapped(object sender, EventArgs e)
        {
            ucButton subBtn = sender as ucButton;
            int predicate = (int)subBtn.Tag;
            using (NewNumericBox box = new NewNumericBox(0.0100, 99999999.0, 8))
            {
                box.Title = customUnits[predicate].Name;
                if (subBtn.Text == " OL") box.Value = 99999999.0;
                else box.Value = Convert.ToDouble(subBtn.Text);

                if (box.ShowDialog() == DialogResult.OK)
                {
                    // Rounds to six decimal places, e.g. 1.23456789 becomes 1.234568.
                    double value = Math.Round(box.Value, 6);
                    customFactors[predicate] = value;
                    subBtn.Text = TextConverter.Format(customFactors[predicate], 6);
                    ItemChanged = true;
                }
            }
        }

        /// <summary>修改自定义单位的名称</summary>
        private void btnCustomNames_Tapped(object sender, EventArgs e)
        {
            ucButton subBtn = sender as ucButton;
            int predicate = (int)subBtn.Tag;
            using (KeypadBox box = new KeypadBox())
            {
                box.Title = StringsManager.GetString("Custom_Units");
                box.PadText = customNames[predicate];
                box.MaxLength = CUSTOMUNIT_LENGTH;
                if (box.ShowDialog() == DialogResult.OK)
                {
                    string value = box.PadText;

                    // The new name is rejected if it matches another slot's name ignoring case, or
                    // any name Units.GetUnitByName resolves.
                    bool hasSameName = false;
                    for (int i = 0; i < customNames.Length; i++)
                    {
                        // The edited slot is skipped so that keeping its own name is not counted
                        // as a clash.
                        if (i == predicate) continue;
                        if (value.ToLower() == customNames[i].ToLower())
                        {
                            hasSameName = true;
                            break;
                        }
                    }

                    // An empty name returns without a message, leaving the previous name in place.
                    if (value == string.Empty)
                        return;
                    if (hasSameName || Units.GetUnitByName(value) != null)
                    {
                        //弹框提示名称冲突
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Custom_Units_NameExist"),
                            StringsManager.GetString("Custom_Units"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // Only an accepted name reaches the array and the button text, which
                        // ProhibitionModifyUnits later compares against.
                        customNames[predicate] = box.PadText;
                        (sender as ucButton).Text = customNames[predicate];
                        ItemChanged = true;
                    }
                }
            }
        }

        /// <summary>修改自定义单位相对于standardUnit的系数</summary>
        private void btnPFactors_Tapped(object sender, EventArgs e)
        {
            ucButton subBtn = sender as ucButton;
            int predicate = (int)subBtn.Tag;
            using (NewNumericBox box = new NewNumericBox(0.0100, 99999999.0, 8))
            {
                box.Title = standardUnits[predicate].Name;
                // Same range and rounding as btnCustomFactors_Tapped, but a button reading " OL"
                // seeds the dialog with 0 instead of the maximum.
                if (subBtn.Text == " OL") box.Value = 0.00;
                else box.Value = Convert.ToDouble(subBtn.Text);

                if (box.ShowDialog() == DialogResult.OK)
                {
                    double value = Math.Round(box.Value, 6);
                    standardFactors[predicate] = value;
                    subBtn.Text = TextConverter.Format(standardFactors[predicate], 6);
                    ItemChanged = true;
                }
            }
        }

        /// <summary>修改自定义单位相对于standardUnit的名称</summary>
        private void btnPUnits_Tapped(object sender, EventArgs e)
        {
            int predicate = (int)(sender as ucButton).Tag;

            // Reference units are picked from UnitSelectHelp.PressureUnitsWithoutCustom, with the
            // current reference preselected.
            var PresureSelectUnits = UnitSelectHelp.PressureUnitsWithoutCustom;
            using (SelectionsBoxForm box = new SelectionsBoxForm(PresureSelectUnits, standardUnits[predicate]))
            {
                box.Title = StringsManager.GetString("UnitSelect");
                if (box.ShowDialog() == DialogResult.OK)
                {
                    // The selection comes back as a name, resolved through Units.GetUnitByName and
                    // cast to PressureUnit.
                    standardUnits[predicate] = (PressureUnit)(Units.GetUnitByName(box.Selected));
                    (sender as ucButton).Text = standardUnits[predicate].Name;
                    ItemChanged = true;
                }
            }
        }

        #endregion

        #region --- 释放资源 ---
        /// <summary>释放资源</summary>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose, not from the finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region --- 修改系数界面设计 ---

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Creates only the title bar and form settings; the tab control and unit buttons are added
        /// by the constructor, below the title bar at y = 120.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucTitleBar = new ucTitleBar();
            this.SuspendLayout();
            // 
            // ucTitleBar
            // 
            this.ucTitleBar.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar.Name = "ucTitleBar";
            this.ucTitleBar.Style = TitleBarStyle.BackRightCustom;
            this.ucTitleBar.TabIndex = 0;
            // 
            // CustomUnitEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucTitleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CustomUnitEditForm";
            this.Text = "CustomUnitEditForm";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
