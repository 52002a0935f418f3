using System;
using System.Collections.Generic;
using SDCModule.SDCDataExchange;

namespace SDCModule.SDCDrawClass
{
    /// <summary>
    /// A variable as its editors see it.
    /// </summary>
    public abstract class SDCVariableAbstract
    {
        protected IntPtr hCVar;

        protected SDCVariableAbstract(IntPtr hCVar)
        {
            this.hCVar = hCVar;
        }

        public IntPtr GetItem()
        {
            return hCVar;
        }

        public string Label { get; protected set; }

        public variableType CurrentType { get; protected set; }

        public VariableEditControlType EditControlType { get; protected set; }

        public variableType GetVariableType()
        {
            return CurrentType;
        }

        public abstract uint InitialVariable();
    }

    /// <summary>
    /// A variable of the engine with its editing: an edit is held by the engine until
    /// SDCModule.WriteVarValue sends it, or CancelChange drops it.
    /// </summary>
    public class SDCVariable : SDCVariableAbstract
    {
        public SDCVariable(IntPtr hCVar) : base(hCVar)
        {
        }

        /// <summary>
        /// Reads label, type and editor of the variable; SDC_ERR_NONE when the handle is a variable.
        /// </summary>
        public override uint InitialVariable()
        {
            SDCDrawBase drawItem = new SDCDrawBase(hCVar);
            if (!drawItem.IsVariable())
            {
                return (uint)ERROR_CODE.SDC_ERR_INVALID_ITEM;
            }
            Label = drawItem.GetLabel();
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
            return (uint)ERROR_CODE.SDC_ERR_NONE;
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
        public uint GetComboBoxValue(out List<EnumData> enumList, out string selected)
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
            return CurrentType == variableType.Enumerated ? (uint)ERROR_CODE.SDC_ERR_NONE : (uint)ERROR_CODE.SDC_ERR_INVALID_ITEM;
        }

        /// <summary>
        /// The bits of a bit enumeration and the value holding the set ones.
        /// </summary>
        public uint GetCheckBoxValue(out List<EnumData> enumList, out uint enumValue)
        {
            enumList = GetEnumList(out enumValue);
            return CurrentType == variableType.BitEnumerated ? (uint)ERROR_CODE.SDC_ERR_NONE : (uint)ERROR_CODE.SDC_ERR_INVALID_ITEM;
        }

        private List<EnumData> GetEnumList(out uint value)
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
            value = SDChCVarInterface.hCVarGetEnumSelection(hCVar);
            return enumList;
        }
    }
}
