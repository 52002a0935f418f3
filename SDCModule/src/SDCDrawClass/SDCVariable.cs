using System;
using System.Collections.Generic;
using SDCModule.SDCDataExchange;

namespace SDCModule.SDCDrawClass
{
    /// <summary>
    /// A variable of the engine with its editing: an edit is held by the engine until
    /// SDCModule.WriteVarValue sends it, or CancelChange drops it.
    /// </summary>
    public class SDCVariable : SDCVariableAbstract
    {
        [System.Runtime.InteropServices.DllImport(SDCMacro.DDImport)]
        private static extern int hCVarGetDecimalLimit(IntPtr hCVar);

        public SDCVariable(IntPtr hCVar) : base(hCVar)
        {
        }

        /// <summary>
        /// The variable of a drawn item whose symbol ID the caller already has; the engine's item
        /// knows its ID, so SymbolID reads it from there.
        /// </summary>
        public SDCVariable(IntPtr hCVar, uint symbolID) : base(hCVar)
        {
        }

        public uint SymbolID
        {
            get { return DrawItem.SymbolID; }
        }

        /// <summary>
        /// Whether a typed key fits the value being edited: a digit, a leading sign for signed
        /// integers, a point, sign or exponent for floats; for text any printable character while
        /// the text is shorter than the variable's size (a selection is replaced).
        /// </summary>
        public bool IsInputValid(int key, string text, int index, bool isTextSelected)
        {
            char c = (char)key;
            // The delete key (Keys.Back, '\b') of both keypads edits what is typed in any type.
            if (c == '\b')
                return true;
            switch (CurrentType)
            {
                case variableType.Integer:
                    return char.IsDigit(c) || ((c == '-' || c == '+') && index == 0);
                case variableType.Unsigned:
                case variableType.Enumerated:
                case variableType.BitEnumerated:
                    return char.IsDigit(c);
                case variableType.Float:
                case variableType.Double:
                    return char.IsDigit(c) || c == '.' || c == 'e' || c == 'E' || c == '-' || c == '+';
                default:
                    return !char.IsControl(c) && (isTextSelected || string.IsNullOrEmpty(text) || text.Length < DrawItem.GetVariableSize());
            }
        }

        public IntPtr hCVarPtr
        {
            get { return hCVar; }
        }

        public string Help { get; protected set; }

        /// <summary>
        /// Decimals the value is edited and shown with (0 for integers and text).
        /// </summary>
        public int DecimalLimit { get; protected set; }

        private SDCDrawBase DrawItem
        {
            get { return new SDCDrawBase(hCVar); }
        }

        public RETURNCODE DoPreEditActions()
        {
            return DrawItem.DoPreEditActions();
        }

        public RETURNCODE DoPostEditActions()
        {
            return DrawItem.DoPostEditActions();
        }

        public bool IsLoopWarningVariable()
        {
            return DrawItem.IsLoopWarningVariable();
        }

        public uint GetWAORelationID()
        {
            return DrawItem.GetWAORelationID();
        }

        /// <summary>
        /// The text to edit with its limits: the byte size for text, the decimals for floats.
        /// </summary>
        public RETURNCODE GetEditBoxValue(ref string value, ref int maxLength, ref int decimalLength, ref SDCTextType style, ref bool isPassword)
        {
            if (EditControlType != VariableEditControlType.eEditBox)
            {
                return RETURNCODE.FAILURE;
            }
            value = GetDisplayValue();
            decimalLength = DecimalLimit;
            isPassword = CurrentType == variableType.Password;
            switch (CurrentType)
            {
                case variableType.Float:
                case variableType.Double:
                    style = SDCTextType.FLOATING;
                    maxLength = 0;
                    break;
                case variableType.Integer:
                case variableType.Unsigned:
                    style = SDCTextType.Integer;
                    maxLength = 0;
                    break;
                default:
                    style = SDCTextType.ASC_II;
                    maxLength = (int)DrawItem.GetVariableSize();
                    break;
            }
            return RETURNCODE.SUCCESS;
        }

        public RETURNCODE GetDateBoxValue(ref string value)
        {
            if (EditControlType != VariableEditControlType.eDateBox)
            {
                return RETURNCODE.FAILURE;
            }
            value = GetDisplayValue();
            return RETURNCODE.SUCCESS;
        }

        public int SetDateBoxValue(string value)
        {
            return SetEditBoxValue(value);
        }

        /// <summary>
        /// Reads label, type and editor of the variable; SUCCESS when the handle is a variable.
        /// </summary>
        public override RETURNCODE InitialVariable()
        {
            SDCDrawBase drawItem = new SDCDrawBase(hCVar);
            if (!drawItem.IsVariable())
            {
                return RETURNCODE.FAILURE;
            }
            Label = drawItem.GetLabel();
            Help = drawItem.GetHelp();
            DecimalLimit = hCVarGetDecimalLimit(hCVar);
            CurrentType = (variableType)SDChCVarInterface.hCVarGetType(hCVar);
            switch (CurrentType)
            {
                case variableType.Enumerated:
                    EditControlType = VariableEditControlType.eComboBox;
                    break;
                case variableType.BitEnumerated:
                    EditControlType = VariableEditControlType.eCheckBox;
                    break;
                case variableType.Date:
                    EditControlType = VariableEditControlType.eDateBox;
                    break;
                default:
                    EditControlType = VariableEditControlType.eEditBox;
                    break;
            }
            return RETURNCODE.SUCCESS;
        }

        /// <summary>
        /// The value being edited, or the engine's value when there is no edit.
        /// </summary>
        public string GetDisplayValue()
        {
            return SDChCVarInterface.hCVarGetEditValueString(hCVar);
        }

        public bool IsValueChanged()
        {
            return SDChCVarInterface.hCVarIsEdited(hCVar);
        }

        public void CancelChange()
        {
            SDChCVarInterface.hCVarCancelEdit(hCVar);
        }

        public int SetEditBoxValue(string value)
        {
            return (int)SDChCVarInterface.hCVarSetEditValueString(hCVar, value);
        }

        public int SetComboBoxValue(uint enumValue)
        {
            return (int)SDChCVarInterface.hCVarSetEditValueString(hCVar, enumValue.ToString());
        }

        public int SetCheckBoxValue(uint bitEnumValue)
        {
            return (int)SDChCVarInterface.hCVarSetEditValueString(hCVar, bitEnumValue.ToString());
        }

        /// <summary>
        /// The entries of an enumeration and the text of the selected one.
        /// </summary>
        public RETURNCODE GetComboBoxValue(out List<EnumData> enumList, out string selected)
        {
            uint value;
            enumList = GetEnumList(out value);
            selected = string.Empty;
            foreach (EnumData enumData in enumList)
            {
                if (enumData.EnumValue == value)
                {
                    selected = enumData.DescriptionString;
                }
            }
            return CurrentType == variableType.Enumerated ? RETURNCODE.SUCCESS : RETURNCODE.FAILURE;
        }

        /// <summary>
        /// The bits of a bit enumeration and the value holding the set ones.
        /// </summary>
        public RETURNCODE GetCheckBoxValue(ref List<EnumData> enumList, ref uint enumValue)
        {
            enumList = GetEnumList(out enumValue);
            return CurrentType == variableType.BitEnumerated ? RETURNCODE.SUCCESS : RETURNCODE.FAILURE;
        }

        private List<EnumData> GetEnumList(out uint value)
        {
            List<EnumData> enumList = GetEnumList(hCVar);
            value = SDChCVarInterface.hCVarGetEnumSelection(hCVar);
            return enumList;
        }

        /// <summary>
        /// The entries of an enumeration, or the bits of a bit enumeration, that the engine holds.
        /// </summary>
        internal static List<EnumData> GetEnumList(IntPtr hCVar)
        {
            List<EnumData> enumList = new List<EnumData>();
            int count = SDChCVarInterface.hCVarGetEnumCount(hCVar);
            for (int i = 0; i < count; i++)
            {
                enumList.Add(new EnumData()
                {
                    EnumValue = SDChCVarInterface.hCVarGetEnumValue(hCVar, i),
                    DescriptionString = SDChCVarInterface.hCVarGetEnumLabel(hCVar, i)
                });
            }
            return enumList;
        }
    }
}
