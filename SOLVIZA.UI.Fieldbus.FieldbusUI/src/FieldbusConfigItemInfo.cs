namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    /// <summary>A setting of the bus stack or of a device's address and tag, as a row to edit.</summary>
    public class FieldbusConfigItemInfo
    {
        public string Name;
        public string Label;
        public string Value;
        public bool IsCanEdit;

        public FieldbusConfigItemInfo(string name, string label, string value, bool isCanEdit)
        {
            this.Name = name;
            this.Label = label;
            this.Value = value;
            this.IsCanEdit = isCanEdit;
        }
    }
}
