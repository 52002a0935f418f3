using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SDCModule.SDCDataExchange;

namespace SDCModule.SDCDrawClass
{
    /// <summary>
    /// A variable drawn as its label with value and unit.
    /// </summary>
    public class SDCDrawVariable : SDCDrawBase
    {
        public SDCDrawVariable(IntPtr item) : base(item)
        {
        }

        public string GetDisplayValueWithoutUnit()
        {
            return IsVariable() ? SDChCVarInterface.hCVarGetValidDisplayValueString(item) : string.Empty;
        }

        /// <summary>
        /// The value the engine holds, without unit.
        /// </summary>
        public string ReadValue()
        {
            return GetDisplayValueWithoutUnit();
        }
    }

    public class SDCDrawEnum : SDCDrawBase
    {
        public SDCDrawEnum(IntPtr item) : base(item)
        {
        }
    }

    public class SDCDrawIndex : SDCDrawBase
    {
        public SDCDrawIndex(IntPtr item) : base(item)
        {
        }
    }

    public class SDCDrawBitEnum : SDCDrawBase
    {
        public SDCDrawBitEnum(IntPtr item) : base(item)
        {
            // The bits are drawn as the bit enumeration's children, each updated with it under
            // its own key.
            foreach (EnumData bit in SDCVariable.GetEnumList(item))
            {
                SDCDrawBit drawBit = new SDCDrawBit(item, bit);
                SDCControlUpdateEvent += delegate(UpdateType updateType, int symbolID) { return drawBit.Update(updateType, (int)drawBit.SymbolID); };
                DrawList.Add(drawBit);
            }
        }
    }

    /// <summary>
    /// One bit of a bit enumeration, drawn as its label with on or off.
    /// </summary>
    public class SDCDrawBit : SDCDrawBase
    {
        private readonly EnumData bit;

        public SDCDrawBit(IntPtr bitEnumItem, EnumData bit) : base(bitEnumItem)
        {
            this.bit = bit;
            DisplayType = menuItemDrawingStyles.mds_bit;
            // A list keys its rows by symbol ID: a bit's is its bit enumeration's with its mask above.
            SymbolID |= bit.EnumValue << 16;
        }

        public override string GetLabel()
        {
            return bit.DescriptionString;
        }

        public bool ReadValue()
        {
            return IsVariable() && (SDChCVarInterface.hCVarGetEnumSelection(item) & bit.EnumValue) != 0;
        }

        /// <summary>Sets or clears the bit in the variable's edited value.</summary>
        public void WriteValue(bool value)
        {
            uint selection = SDChCVarInterface.hCVarGetEnumSelection(item);
            selection = value ? selection | bit.EnumValue : selection & ~bit.EnumValue;
            SDChCVarInterface.hCVarSetEditValueString(item, selection.ToString());
        }
    }

    /// <summary>
    /// Display variables (read-only members) and edit variables (the others) of an edit display.
    /// </summary>
    public class SDCDrawEditDisplay : SDCDrawBase
    {
        public SDCDrawEditDisplay(IntPtr item) : base(item)
        {
        }

        public RETURNCODE GetDisplayList(out List<IntPtr> displayList)
        {
            return GetMembers(true, out displayList);
        }

        public RETURNCODE GetEditList(out List<IntPtr> editList)
        {
            return GetMembers(false, out editList);
        }

        private RETURNCODE GetMembers(bool readOnly, out List<IntPtr> list)
        {
            list = new List<IntPtr>();
            if (item == IntPtr.Zero)
            {
                return RETURNCODE.FAILURE;
            }
            int count = SDCItemGetChildCount(item);
            for (int i = 0; i < count; i++)
            {
                IntPtr member = SDCItemGetChild(item, i);
                if (SDCItemIsVariable(member) && SDChCVarInterface.hCVarIsReadOnly(member) == readOnly)
                {
                    list.Add(member);
                }
            }
            return RETURNCODE.SUCCESS;
        }
    }

    public class SDCDrawScope : SDCDrawBase
    {
        public SDCDrawScope(IntPtr item) : base(item)
        {
        }
    }

    public class SDCDrawString : SDCDrawBase
    {
        public SDCDrawString(IntPtr item) : base(item)
        {
        }
    }

    /// <summary>
    /// A DD method; ExecuteMethod has the engine run it on the loaded device.
    /// </summary>
    public class SDCDrawMethod : SDCDrawBase
    {
        [DllImport(SDCMacro.DDImport)]
        private static extern RETURNCODE SDCMethodExecute(IntPtr device, IntPtr item);

        public SDCDrawMethod(IntPtr item) : base(item)
        {
        }

        public RETURNCODE ExecuteMethod()
        {
            IntPtr device = SDCModule.SDCInstance.CurrentSDCDLL.CurrentDevice;
            return device == IntPtr.Zero ? RETURNCODE.FAILURE : SDCMethodExecute(device, item);
        }
    }
}
