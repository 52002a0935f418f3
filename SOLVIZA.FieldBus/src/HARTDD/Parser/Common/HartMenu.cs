using System;
using System.Collections.Generic;

namespace SOLVIZA.FieldBus.HARTDD.Parser.Common
{
    /// <summary>
    /// A menu of a device description: &lt;menu name= label=&gt; whose children are menus, or
    /// entries naming a parameter (&lt;menu name="PV"/&gt;) or a method (&lt;menu name= type="method"/&gt;;
    /// in ProcessMenu, a process item that reads the parameter of its name).
    /// </summary>
    public class HartMenu
    {
        public string Name { get; private set; }
        public string Label { get; private set; }
        public List<HartMenu> ChildMenuList { get; private set; }
        public MenuType MenuType { get; set; }

        /// <summary>What an entry stands for: the parameter it names.</summary>
        public object Tag { get; set; }

        public HartMenu(string name, string label)
        {
            Name = name;
            Label = string.IsNullOrEmpty(label) ? name : label;
            ChildMenuList = new List<HartMenu>();
        }

        public string Title
        {
            get { return Label; }
        }

        /// <summary>The menu of that name (ignoring case) at or below menu, or null.</summary>
        public static HartMenu FindChildMenu(string name, HartMenu menu)
        {
            if (menu == null) return null;
            if (string.Equals(menu.Name, name, StringComparison.OrdinalIgnoreCase)) return menu;
            foreach (HartMenu child in menu.ChildMenuList)
            {
                HartMenu found = FindChildMenu(name, child);
                if (found != null) return found;
            }
            return null;
        }
    }

    public enum MenuType
    {
        Menu,
        ParamMenu,
        MethodMenu
    }

    public enum ResponseCodeClass
    {
        Success,
        Warning,
        WarningCode = Warning,
        Error
    }

    /// <summary>
    /// The meaning of a command's result: its class and a description (the HART command response
    /// codes, or the link's error).
    /// </summary>
    public class ResponseCode
    {
        private static readonly Dictionary<byte, string> Descriptions = new Dictionary<byte, string>
        {
            { 0, "Success" }, { 2, "Invalid selection" }, { 3, "Passed parameter too large" },
            { 4, "Passed parameter too small" }, { 5, "Too few data bytes received" },
            { 6, "Device-specific command error" }, { 7, "In write protect mode" },
            { 8, "Set to nearest possible value" }, { 9, "Lower range value too high" },
            { 10, "Lower range value too low" }, { 11, "Upper range value too high" },
            { 12, "Upper range value too low" }, { 13, "Upper and lower range values out of limits" },
            { 14, "Span too small" }, { 16, "Access restricted" }, { 32, "Busy" },
            { 64, "Command not implemented" }
        };

        public byte Code { get; private set; }
        public ResponseCodeClass CodeType { get; private set; }
        public string Description { get; private set; }

        public ResponseCode(HART.HartError error)
        {
            if (HART.HartError.IsNullOrNoError(error))
            {
                CodeType = ResponseCodeClass.Success;
                Description = Descriptions[0];
                return;
            }
            CodeType = error.IsWarning ? ResponseCodeClass.Warning : ResponseCodeClass.Error;
            if (error.ErrorCode == HART.HartErrorCode.ResponseCode)
            {
                Code = error.ResponseCode;
                string text;
                Description = Descriptions.TryGetValue(Code, out text) ? text : "Response code " + Code;
            }
            else
                Description = error.ErrorCode.ToString();
        }
    }
}
