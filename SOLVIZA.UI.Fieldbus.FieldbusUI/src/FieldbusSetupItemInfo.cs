using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Resources;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    /// <summary>
    /// A row of the fieldbus menus: a block, parameter or method by its name, with its label, unit
    /// and value (Tag: the value text, or the T_CalibrationItem of a service row).
    /// </summary>
    public class FieldbusSetupItemInfo
    {
        public string Name;
        public string Label;
        public string TranslatedLabel;
        public string Unit;
        public object Tag;
        public string Status;
        public Param param;
        public bool IsMenu;
        public bool IsCanEdit;
        public bool IsDynamic;

        public FieldbusSetupItemInfo(string name, string unit, object value, bool isMenu)
            : this(name, name, unit, value, isMenu)
        {
        }

        public FieldbusSetupItemInfo(string name, string label, string unit, object value, bool isMenu)
        {
            this.Name = name;
            this.Label = label;
            this.TranslatedLabel = GetTranslatedLabel(label);
            this.Unit = unit;
            this.Tag = value;
            this.IsMenu = isMenu;
            // A menu opens on a tap, like an editable row.
            this.IsCanEdit = isMenu;
        }

        /// <summary>The label in the current language; the label itself where it has no text.</summary>
        public static string GetTranslatedLabel(string label)
        {
            return string.IsNullOrEmpty(label) ? label : StringsManager.GetString(label);
        }

        public string GetTagOrValueString()
        {
            return this.Tag == null ? null : this.Tag.ToString();
        }
    }
}
