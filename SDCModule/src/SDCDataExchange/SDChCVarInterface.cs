/*
 * Wraps the engine's native calls on one variable, addressed by its hCVar handle, which is the
 * same pointer a drawn variable item holds. Queries for value, state, edit and enumeration are
 * imported directly. The five calls that return ANSI strings are imported privately under short
 * names, with EntryPoint naming the native export. They are then exposed again under the native
 * names, as wrappers that convert the returned pointer with Marshal.PtrToStringAnsi.
 */
using System;
using System.Runtime.InteropServices;

namespace SDCModule.SDCDataExchange
{
    /// <summary>
    /// The engine's calls on one variable (an hCVar handle; a variable's menu item is its handle).
    /// </summary>
    public static class SDChCVarInterface
    {
        [DllImport(SDCMacro.DDImport)]
        public static extern bool SDChCVarIsChanged(IntPtr hCVar);

        [DllImport(SDCMacro.DDImport)]
        public static extern int hCVarGetType(IntPtr hCVar);

        /// <summary>
        /// The native return is read as the underlying integer of instanceDataState.
        /// </summary>
        [DllImport(SDCMacro.DDImport)]
        public static extern instanceDataState hCVarGetState(IntPtr hCVar);

        [DllImport(SDCMacro.DDImport)]
        public static extern bool hCVarIsReadOnly(IntPtr hCVar);

        [DllImport(SDCMacro.DDImport)]
        public static extern bool hCVarIsEdited(IntPtr hCVar);

        [DllImport(SDCMacro.DDImport)]
        public static extern void hCVarCancelEdit(IntPtr hCVar);

        /// <summary>
        /// Gives the number of enumeration entries. hCVarGetEnumValue and hCVarGetEnumLabel each
        /// take an entry index alongside this count.
        /// </summary>
        [DllImport(SDCMacro.DDImport)]
        public static extern int hCVarGetEnumCount(IntPtr hCVar);

        [DllImport(SDCMacro.DDImport)]
        public static extern uint hCVarGetEnumValue(IntPtr hCVar, int index);

        [DllImport(SDCMacro.DDImport)]
        public static extern uint hCVarGetEnumSelection(IntPtr hCVar);

        /// <summary>
        /// LPStr hands the engine a null-terminated ANSI copy of the managed string for the length
        /// of the call.
        /// </summary>
        [DllImport(SDCMacro.DDImport)]
        public static extern uint hCVarSetEditValueString(IntPtr hCVar, [MarshalAs(UnmanagedType.LPStr)] string value);

        /// <summary>
        /// EntryPoint binds this private name to the native export, which leaves the export's own
        /// name free for the public string wrapper below.
        /// </summary>
        [DllImport(SDCMacro.DDImport, EntryPoint = "hCVarGetValidDisplayValueString")]
        private static extern IntPtr GetValidDisplayValue(IntPtr hCVar);

        [DllImport(SDCMacro.DDImport, EntryPoint = "hCVarGetDefaultDisplayValueString")]
        private static extern IntPtr GetDefaultDisplayValue(IntPtr hCVar);

        [DllImport(SDCMacro.DDImport, EntryPoint = "hCVarGetEditValueString")]
        private static extern IntPtr GetEditValue(IntPtr hCVar);

        [DllImport(SDCMacro.DDImport, EntryPoint = "hCVarGetUnit")]
        private static extern IntPtr GetUnit(IntPtr hCVar);

        [DllImport(SDCMacro.DDImport, EntryPoint = "hCVarGetEnumLabel")]
        private static extern IntPtr GetEnumLabel(IntPtr hCVar, int index);

        public static string hCVarGetValidDisplayValueString(IntPtr hCVar)
        {
            // A null pointer from the engine becomes a null string, not an empty one; the other
            // string wrappers here behave the same way.
            return Marshal.PtrToStringAnsi(GetValidDisplayValue(hCVar));
        }

        public static string hCVarGetDefaultDisplayValueString(IntPtr hCVar)
        {
            return Marshal.PtrToStringAnsi(GetDefaultDisplayValue(hCVar));
        }

        public static string hCVarGetEditValueString(IntPtr hCVar)
        {
            return Marshal.PtrToStringAnsi(GetEditValue(hCVar));
        }

        public static string hCVarGetUnit(IntPtr hCVar)
        {
            return Marshal.PtrToStringAnsi(GetUnit(hCVar));
        }

        public static string hCVarGetEnumLabel(IntPtr hCVar, int index)
        {
            // The index is passed to the engine unchecked, so it has to lie within the range that
            // hCVarGetEnumCount reports.
            return Marshal.PtrToStringAnsi(GetEnumLabel(hCVar, index));
        }
    }
}
