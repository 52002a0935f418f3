using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SDCModule.SDCDataExchange;

namespace SDCModule.SDCDrawClass
{
    /// <summary>
    /// One item of the DD's menus as the screens draw it: its style, label and, for containers,
    /// the drawn children in DrawList. A variable's item is also its hCVar handle.
    /// </summary>
    public class SDCDrawBase : IDisposable
    {
        [DllImport(SDCMacro.DDImport)]
        protected static extern int SDCItemGetStyle(IntPtr item);

        [DllImport(SDCMacro.DDImport)]
        protected static extern uint SDCItemGetSymbolID(IntPtr item);

        [DllImport(SDCMacro.DDImport)]
        protected static extern IntPtr SDCItemGetLabel(IntPtr item);

        [DllImport(SDCMacro.DDImport)]
        protected static extern IntPtr SDCItemGetHelp(IntPtr item);

        [DllImport(SDCMacro.DDImport)]
        protected static extern int SDCItemGetChildCount(IntPtr item);

        [DllImport(SDCMacro.DDImport)]
        protected static extern IntPtr SDCItemGetChild(IntPtr item, int index);

        [DllImport(SDCMacro.DDImport)]
        protected static extern bool SDCItemIsVariable(IntPtr item);

        [DllImport(SDCMacro.DDImport)]
        protected static extern RETURNCODE SDCItemDoRefreshActions(IntPtr item);

        protected IntPtr item;

        public SDCDrawBase(IntPtr item)
        {
            DrawList = new List<SDCDrawBase>();
            SetItem(item);
        }

        protected void SetItem(IntPtr item)
        {
            this.item = item;
            if (item != IntPtr.Zero)
            {
                SymbolID = SDCItemGetSymbolID(item);
                DisplayType = (menuItemDrawingStyles)SDCItemGetStyle(item);
            }
        }

        public uint SymbolID { get; protected set; }

        public menuItemDrawingStyles DisplayType { get; protected set; }

        public List<SDCDrawBase> DrawList { get; protected set; }

        public bool IsDisposed { get; protected set; }

        public IntPtr GetItem()
        {
            return item;
        }

        public virtual string GetLabel()
        {
            return item == IntPtr.Zero ? string.Empty : Marshal.PtrToStringAnsi(SDCItemGetLabel(item));
        }

        public string GetHelp()
        {
            return item == IntPtr.Zero ? string.Empty : Marshal.PtrToStringAnsi(SDCItemGetHelp(item));
        }

        public bool IsVariable()
        {
            return item != IntPtr.Zero && SDCItemIsVariable(item);
        }

        public instanceDataState GetVariableStatus()
        {
            return IsVariable() ? SDChCVarInterface.hCVarGetState(item) : instanceDataState.IDS_INVALID;
        }

        /// <summary>
        /// The value with its unit, for example "12.50 kPa"; empty for items that hold no value.
        /// </summary>
        public virtual string GetDisplayValue()
        {
            if (!IsVariable())
            {
                return string.Empty;
            }
            string value = SDChCVarInterface.hCVarGetValidDisplayValueString(item);
            string unit = SDChCVarInterface.hCVarGetUnit(item);
            return string.IsNullOrEmpty(unit) ? value : value + " " + unit;
        }

        /// <summary>
        /// The DD's refresh actions after a write.
        /// </summary>
        public RETURNCODE DoRefreshActions()
        {
            return item == IntPtr.Zero ? RETURNCODE.FAILURE : SDCItemDoRefreshActions(item);
        }

        /// <summary>
        /// Drops the drawn children of the item with this symbol ID, here or below.
        /// </summary>
        public virtual void Destroy(uint symbolID)
        {
            if (symbolID == SymbolID)
            {
                foreach (SDCDrawBase child in DrawList)
                {
                    child.Dispose();
                }
                DrawList.Clear();
            }
            else
            {
                foreach (SDCDrawBase child in DrawList)
                {
                    child.Destroy(symbolID);
                }
            }
        }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                Destroy(SymbolID);
                IsDisposed = true;
            }
        }

        /// <summary>
        /// The drawing class of a menu item's style.
        /// </summary>
        public static SDCDrawBase Create(IntPtr item)
        {
            switch ((menuItemDrawingStyles)SDCItemGetStyle(item))
            {
                case menuItemDrawingStyles.mds_var:
                    return new SDCDrawVariable(item);
                case menuItemDrawingStyles.mds_enum:
                    return new SDCDrawEnum(item);
                case menuItemDrawingStyles.mds_bitenum:
                    return new SDCDrawBitEnum(item);
                case menuItemDrawingStyles.mds_index:
                    return new SDCDrawIndex(item);
                case menuItemDrawingStyles.mds_method:
                    return new SDCDrawMethod(item);
                case menuItemDrawingStyles.mds_edDisp:
                    return new SDCDrawEditDisplay(item);
                case menuItemDrawingStyles.mds_image:
                    return new SDCDrawImage(item);
                case menuItemDrawingStyles.mds_grid:
                    return new SDCDrawGrid(item);
                case menuItemDrawingStyles.mds_scope:
                    return new SDCDrawScope(item);
                case menuItemDrawingStyles.mds_constString:
                    return new SDCDrawString(item);
                case menuItemDrawingStyles.mds_menu:
                    return new SDCDrawMenu(item);
                case menuItemDrawingStyles.mds_table:
                    return new SDCDrawTable(item);
                case menuItemDrawingStyles.mds_page:
                case menuItemDrawingStyles.mds_group:
                case menuItemDrawingStyles.mds_tab:
                case menuItemDrawingStyles.mds_parent:
                    return new SDCDrawPage(item);
                case menuItemDrawingStyles.mds_dialog:
                case menuItemDrawingStyles.mds_methDialog:
                    return new SDCDrawDialog(item);
                case menuItemDrawingStyles.mds_window:
                    return new SDCDrawWindow(item);
                default:
                    return new SDCDrawBase(item);
            }
        }
    }
}
