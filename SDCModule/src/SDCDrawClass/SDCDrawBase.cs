/*
 * Represents one DD menu item as a node in a managed tree that mirrors the engine's menus. Each
 * node keeps the native item pointer, caches its symbol ID and drawing style whenever the pointer
 * is set, and holds its drawn children in DrawList. Create is the factory that picks a subclass
 * from an item's style, so containers build their children through it. Variable queries check
 * IsVariable first and fall back to a neutral value for anything else. Update walks the tree to
 * raise events along the path to a symbol, while Destroy and Dispose drop drawn children
 * recursively.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SDCModule.SDCDataExchange;

namespace SDCModule.SDCDrawClass
{
    /// <summary>
    /// Update raises this delegate but does not use the bool it returns.
    /// </summary>
    public delegate bool SDCControlUpdateEventHandler(UpdateType updateType, int symbolID);

    public delegate void SDCControlDeleteElementEventHandler(uint symbolID);

    public delegate void SDCContainerRebuildEventHandler(int symbolID);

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

        [DllImport(SDCMacro.DDImport)]
        protected static extern RETURNCODE SDCItemDoEditActions(IntPtr item, bool isPreEdit);

        [DllImport(SDCMacro.DDImport)]
        protected static extern int hCVarGetClass(IntPtr item);

        [DllImport(SDCMacro.DDImport)]
        protected static extern int hCVarGetSize(IntPtr item);

        [DllImport(SDCMacro.DDImport)]
        protected static extern uint hCVarGetUnitVariableID(IntPtr item);

        [DllImport(SDCMacro.DDImport)]
        protected static extern uint hCVarGetWAORelationID(IntPtr item);

        // DD classes of a variable (hCVarGetClass)
        protected const int CLASS_DIAGNOSTIC = 0x1;
        /// <summary>
        /// Each class is a single bit tested with &amp;, so a class value of 0x5 makes both
        /// IsDiagnosticClass and IsDynamic true.
        /// </summary>
        protected const int CLASS_LOOP_WARNING = 0x2;
        protected const int CLASS_DYNAMIC = 0x4;

        /// <summary>
        /// Raised by SDCDrawMainTable.UpdateFromRootTable for this item and the containers above it.
        /// </summary>
        public SDCControlUpdateEventHandler SDCControlUpdateEvent;

        public SDCControlDeleteElementEventHandler SDCControlDeleteElementEvent;

        /// <summary>
        /// Native item pointer, where IntPtr.Zero means no item. Every instance method in this
        /// class that calls the engine checks for it first, either directly or through IsVariable.
        /// </summary>
        protected IntPtr item;

        public SDCDrawBase(IntPtr item)
        {
            // DrawList is created before SetItem, so it exists even when the item is zero.
            DrawList = new List<SDCDrawBase>();
            SetItem(item);
        }

        protected void SetItem(IntPtr item)
        {
            this.item = item;
            // With a zero pointer, SymbolID and DisplayType keep their values, which on a new
            // object are 0 and mds_do_not_use. SDCDrawMainTable starts like this and calls SetItem
            // later with its root menu.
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

        /// <summary>
        /// A dynamic variable changes by itself and is refreshed while it is shown.
        /// </summary>
        public bool IsDynamic
        {
            get { return IsVariable() && (hCVarGetClass(item) & CLASS_DYNAMIC) != 0; }
        }

        public bool IsDiagnosticClass()
        {
            return IsVariable() && (hCVarGetClass(item) & CLASS_DIAGNOSTIC) != 0;
        }

        /// <summary>
        /// Writing the variable may take the loop out of automatic control.
        /// </summary>
        public bool IsLoopWarningVariable()
        {
            return IsVariable() && (hCVarGetClass(item) & CLASS_LOOP_WARNING) != 0;
        }

        public bool IsReadOnlyRealTime()
        {
            // Non-variables count as read-only, so only a variable that the engine reports as
            // writable can be edited.
            return !IsVariable() || SDChCVarInterface.hCVarIsReadOnly(item);
        }

        public bool IsDataBaseDisplayValueChanged()
        {
            return IsVariable() && SDChCVarInterface.SDChCVarIsChanged(item);
        }

        public variableType GetVariableType()
        {
            // Non-variables get variableType.Unknown without any call to the engine.
            return IsVariable() ? (variableType)SDChCVarInterface.hCVarGetType(item) : variableType.Unknown;
        }

        public uint GetVariableSize()
        {
            // The engine's int size is cast to uint, and non-variables report 0.
            return IsVariable() ? (uint)hCVarGetSize(item) : 0;
        }

        public string GetUnit()
        {
            return IsVariable() ? SDChCVarInterface.hCVarGetUnit(item) : string.Empty;
        }

        /// <summary>
        /// Symbol ID of the variable that gives this one its unit, 0 for none.
        /// </summary>
        public uint GetUnitVariableID()
        {
            return IsVariable() ? hCVarGetUnitVariableID(item) : 0;
        }

        /// <summary>
        /// Symbol ID of the write-as-one relation the variable belongs to, 0 for none.
        /// </summary>
        public uint GetWAORelationID()
        {
            return IsVariable() ? hCVarGetWAORelationID(item) : 0;
        }

        public RETURNCODE DoPreEditActions()
        {
            // Pre-edit and post-edit share one engine call and differ only in the flag. Without an
            // item both return FAILURE without calling the engine.
            return item == IntPtr.Zero ? RETURNCODE.FAILURE : SDCItemDoEditActions(item, true);
        }

        public RETURNCODE DoPostEditActions()
        {
            return item == IntPtr.Zero ? RETURNCODE.FAILURE : SDCItemDoEditActions(item, false);
        }

        /// <summary>
        /// Raises SDCControlUpdateEvent on the item with this symbol ID and on every container on
        /// the way to it; -1 reaches every drawn item. Returns whether the item was found.
        /// </summary>
        public bool Update(UpdateType updateType, int symbolID)
        {
            // A node counts as found when its symbol matches or symbolID is -1. Its children are
            // visited in either case, so a match deep in the tree also marks every container above
            // it.
            bool found = symbolID == -1 || SymbolID == (uint)symbolID;
            // Loops over a copy of DrawList, so handlers raised further down that change this list
            // do not break the loop.
            foreach (SDCDrawBase child in DrawList.ToArray())
            {
                // The |= keeps visiting every child instead of stopping at the first match. For
                // example, if symbol 7 sits under root and then page, the item, the page and the
                // root each raise their event, in that order.
                found |= child.Update(updateType, symbolID);
            }
            if (found && SDCControlUpdateEvent != null)
            {
                // The event is raised after the children are done, so handlers of inner items
                // always run before the handlers of their containers.
                SDCControlUpdateEvent(updateType, symbolID);
            }
            return found;
        }

        public virtual string GetLabel()
        {
            // Gives null rather than empty if the engine returns a null label pointer.
            return item == IntPtr.Zero ? string.Empty : Marshal.PtrToStringAnsi(SDCItemGetLabel(item));
        }

        public string GetHelp()
        {
            return item == IntPtr.Zero ? string.Empty : Marshal.PtrToStringAnsi(SDCItemGetHelp(item));
        }

        public bool IsVariable()
        {
            // Every variable query goes through this check, so a zero item is never passed to the
            // variable calls.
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
            // A null or empty unit returns the bare value, with no trailing space.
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
                // Disposing a child runs Destroy with the child's own symbol, so the whole subtree
                // is dropped, not only one level.
                foreach (SDCDrawBase child in DrawList)
                {
                    child.Dispose();
                }
                DrawList.Clear();
            }
            else
            {
                // The request goes down every branch, so matching items in different branches each
                // drop their children.
                foreach (SDCDrawBase child in DrawList)
                {
                    child.Destroy(symbolID);
                }
            }
        }

        public void Dispose()
        {
            // IsDisposed makes repeat calls do nothing. Only the managed children are dropped, and
            // the item pointer itself is left as it is.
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
                // Page, group, tab and parent styles share SDCDrawPage.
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
                // Styles with no case of their own get a plain SDCDrawBase: do-not-use, bit,
                // separator, newline, template and the screen-only styles.
                default:
                    return new SDCDrawBase(item);
            }
        }
    }
}
