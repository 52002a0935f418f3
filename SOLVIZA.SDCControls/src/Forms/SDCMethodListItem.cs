/*
 * A method-dialog row that shows and edits one SDCMethodDialogData value. The constructor stores
 * the method title, help text, edit type and data, then SetUpValue reads the starting value into
 * the head text and the row's edit state. A tap opens a modal text or selection form chosen by the
 * edit type. An OK result copies the new text or selection into EditText or CurrentSelection and
 * the head text, and the public properties expose those results.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SDCModule;

using SDCModule.SDCDrawClass;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCMethodListItem : ucListItem
    {
        /// <summary>
        /// Decides both how SetUpValue reads the starting value and which form a tap opens.
        /// </summary>
        protected UI_DATA_TYPE editType = UI_DATA_TYPE.UIT_NONE;
        protected string methodTitle = string.Empty;
        protected string editHelp = string.Empty;
        protected SDCMethodDialogData editData = null;
        /// <summary>
        /// Stays CBT_NOT_USED unless SetUpValue reads a combo list; while it is CBT_NOT_USED, a tap
        /// on a combo row opens no form.
        /// </summary>
        protected COMBO_BOX_TYPE comboType = COMBO_BOX_TYPE.CBT_NOT_USED;
        protected List<string> selectionLabels = null;
        protected List<int> selectionValues = null;
        /// <summary>
        /// Is -1 until a combo selection is read. For enumerated combos it holds the value that is
        /// shown in hex.
        /// </summary>
        private int _CurrentSelection;
        private string _EditText;
        private int _MaxChars;
        private int _DecimalLimit;
        private bool _IsPassword;

        public int CurrentSelection {
            get { return _CurrentSelection; }
            set { _CurrentSelection = value; }
        }

        public string EditText {
            get { return _EditText; }
            set { _EditText = value; }
        }

        public int MaxChars {
            get { return _MaxChars; }
            set { _MaxChars = value; }
        }

        public int DecimalLimit {
            get { return _DecimalLimit; }
            set { _DecimalLimit = value; }
        }

        public bool IsPassword {
            get { return _IsPassword; }
            set { _IsPassword = value; }
        }
       
        /// <summary>
        /// The fields are assigned before SetUpValue because it reads editType and editData.
        /// CurrentSelection and EditText start as -1 and empty, so a failed read still leaves
        /// defined values.
        /// </summary>
        public SDCMethodListItem(string methodName, string help, UI_DATA_TYPE type, SDCMethodDialogData data)
        {
            methodTitle = methodName;
            editHelp = help;
            editType = type;
            editData = data;
            CurrentSelection = -1;
            EditText = string.Empty;

            InitializeComponent();

            SetUpValue();

            SetSelectedFeatures(0, 0);
        }

        /// <summary>
        /// Wires Tapped to SDCListItem_Tapped, so every tap runs the editor for the row's type.
        /// </summary>
        private void InitializeComponent()
        {
            // A row of the SDC lists' size; the dialog places it below its message.
            Size = new System.Drawing.Size(480, 70);
            Tapped += new EventHandler(SDCListItem_Tapped);
        }

        protected void SetUpValue()
        {
            // With no data, nothing is read and the row keeps its defaults.
            if (editData != null)
            {
                switch (editType)
                {
                    case UI_DATA_TYPE.UIT_EDIT:
                    case UI_DATA_TYPE.UIT_ARRAY_TEXT:
                    case UI_DATA_TYPE.UIT_ASCII:
                        // GetEditBoxValue returns the text and fills in the length and decimal
                        // limits through its ref arguments. The same text becomes both the head
                        // text and EditText.
                        int maxChars = 0, decimalLimit = 0;
                        this.HeadText = EditText = editData.GetEditBoxValue(ref maxChars, ref decimalLimit);
                        MaxChars = maxChars;
                        DecimalLimit = decimalLimit;
                        break;
                    case UI_DATA_TYPE.UIT_COMBOBOX:
                        if (editData.GetComboList(ref selectionLabels, ref selectionValues) == RETURNCODE.SUCCESS)
                        {
                            CurrentSelection = editData.GetCurrentComboSelection();
                            comboType = editData.GetComboType();
                            // Enumerated combos show the selected value as at least two uppercase
                            // hex digits, so 10 becomes "0A" and 300 becomes "12C".
                            if (comboType == COMBO_BOX_TYPE.CBT_ENUMERATED)
                            {
                                HeadText = CurrentSelection.ToString("X02");
                                ItemStyle = ListItemStyle.NormalWithArrowItem;
                            }
                            else if (comboType == COMBO_BOX_TYPE.CBT_INDEXED)
                            {
                                // Indexed combos show the label at the selected index only when
                                // that index is in range; otherwise the head text and style stay
                                // unchanged.
                                if (CurrentSelection >= 0 && CurrentSelection < selectionLabels.Count)
                                {
                                    HeadText = selectionLabels[CurrentSelection];
                                    ItemStyle = ListItemStyle.NormalWithViewItem;
                                }
                            }
                        }
                        break;
                    case UI_DATA_TYPE.UIT_WAVEFORM:
                        // Waveform rows show a fixed notice and are disabled, and their tap case
                        // does nothing.
                        this.HeadText = "Some variable values have changed during the execution of this method .\r\nCommit or Cancel these changes after leaving the method execution dialog.";
                        this.ItemStyle = ListItemStyle.Normal;
                        this.Enabled = false;
                        break;

                    default:
                        break;
                }
            }
        }

        protected void SDCListItem_Tapped(object sender, EventArgs e)
        {
            // The tap action depends on editType. The edit types need a non-null editData, because
            // GetEditBoxType is called on it without a check.
            switch (editType)
            {
                case UI_DATA_TYPE.UIT_EDIT:
                case UI_DATA_TYPE.UIT_ARRAY_TEXT:
                case UI_DATA_TYPE.UIT_ASCII:
                    EDIT_BOX_TYPE boxType = editData.GetEditBoxType();
                    // Decimal and hex index box types open the form with the extra true argument
                    // and fill its numericEditPad; all other types fill editPad. Both branches
                    // load the same row state.
                    if (boxType == EDIT_BOX_TYPE.EBT_DEC_IND || boxType == EDIT_BOX_TYPE.EBT_HEX_IND)
                    {
                        using (SDCMethodTextEditForm editForm = new SDCMethodTextEditForm(methodTitle, editHelp, editData, true))
                        {
                            if (editForm.InitialForm())
                            {
                                editForm.numericEditPad.editBox.Text = EditText;
                                editForm.numericEditPad.editBox.IsPassword = IsPassword;
                                // A MaxChars of zero or less leaves the edit box's own length
                                // limit in place.
                                if(MaxChars > 0) editForm.numericEditPad.editBox.MaxLength = MaxChars;
                                editForm.numericEditPad.editBox.DecimalLength = DecimalLimit;
                                // Places the input index on the last character, which is -1 for
                                // empty text.
                                editForm.numericEditPad.editBox.InputIndex = EditText.Length - 1;
                                editForm.numericEditPad.editBox.TextSelected = true;
                                editForm.ShowDialog();
                                // Only OK copies the edited text back; any other result keeps the
                                // previous text.
                                if (editForm.DialogResult == System.Windows.Forms.DialogResult.OK)
                                {
                                    EditText = editForm.EditText;
                                    this.HeadText = EditText;
                                }
                            }
                        }
                    }
                    else
                    {
                        using (SDCMethodTextEditForm editForm = new SDCMethodTextEditForm(methodTitle, editHelp, editData))
                        {
                            if (editForm.InitialForm())
                            {
                                editForm.editPad.editBox.Text = EditText;
                                editForm.editPad.editBox.IsPassword = IsPassword;
                                if (MaxChars > 0) editForm.editPad.editBox.MaxLength = MaxChars;
                                editForm.editPad.editBox.DecimalLength = DecimalLimit;
                                editForm.editPad.editBox.InputIndex = EditText.Length - 1;
                                editForm.editPad.editBox.TextSelected = true;
                                editForm.ShowDialog();
                                if (editForm.DialogResult == System.Windows.Forms.DialogResult.OK)
                                {
                                    EditText = editForm.EditText;
                                    this.HeadText = EditText;
                                }
                            }
                        }
                    }
                    break;
                case UI_DATA_TYPE.UIT_COMBOBOX:
                    if (comboType == COMBO_BOX_TYPE.CBT_ENUMERATED)
                    {
                        using (SDCMethodMultiSelectionForm selectionForm = new SDCMethodMultiSelectionForm(methodTitle, editHelp))
                        {
                            if (selectionForm != null)
                            {
                                selectionForm.SelectionLabels = selectionLabels;
                                selectionForm.SelectionValues = selectionValues;
                                // The multi-selection form works with an unsigned value, so the
                                // selection is cast to uint and cast back on OK.
                                selectionForm.CurrentSelection = (uint)CurrentSelection;
                                if (selectionForm.InitialForm())
                                {
                                    selectionForm.ShowDialog();
                                    if (selectionForm.DialogResult == System.Windows.Forms.DialogResult.OK)
                                    {
                                        CurrentSelection = (int)selectionForm.CurrentSelection;
                                        // The head text is rebuilt in the same hex format that
                                        // SetUpValue uses.
                                        this.HeadText = Convert.ToUInt32(CurrentSelection).ToString("X02");
                                    }
                                }
                            }
                        }
                    }
                    else if (comboType == COMBO_BOX_TYPE.CBT_INDEXED)
                    {
                        using (SDCMethodSingleSelectionForm selectionForm = new SDCMethodSingleSelectionForm(methodTitle, editHelp))
                        {
                            if (selectionForm != null)
                            {
                                selectionForm.SelectionLabels = selectionLabels;
                                selectionForm.SelectionValues = selectionValues;
                                selectionForm.CurrentSelection = CurrentSelection;
                                if (selectionForm.InitialForm())
                                {
                                    selectionForm.ShowDialog();
                                    if (selectionForm.DialogResult == System.Windows.Forms.DialogResult.OK)
                                    {
                                        CurrentSelection = selectionForm.CurrentSelection;
                                        // The returned selection is stored even when it is out of
                                        // range, but the head text changes only for a valid index.
                                        if (CurrentSelection != -1 && CurrentSelection < selectionLabels.Count)
                                        {
                                            this.HeadText = selectionLabels[CurrentSelection];
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                case UI_DATA_TYPE.UIT_WAVEFORM:
                    break;

                default:

                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            methodTitle = null;
            editHelp = null;
            editData = null;
            selectionLabels = null;
            selectionValues = null;
            this.EditText = null;
            base.Dispose(disposing);
        }
    }
}
