using System;
using System.Xml;

namespace SOLVIZA.FieldBus.HARTDD.Parser.Xml
{
    /// <summary>
    /// An enumerated parameter: as XmlParam, plus its labels from the child nodes
    /// &lt;enum value="7" label="bar"/&gt; (value in decimal or 0x hex).
    /// </summary>
    class XmlEnumParam : XmlParam
    {
        public XmlEnumParam(XmlNode node) : base(node) { }

        public override Common.Param Parse()
        {
            Common.EnumParam param = base.Parse() as Common.EnumParam;
            if (param == null) return null;

            foreach (XmlNode child in Node.SelectNodes("enum"))
            {
                XmlAttribute value = child.Attributes["value"];
                XmlAttribute label = child.Attributes["label"];
                if (value == null || label == null) continue;
                string text = value.Value.Trim();
                uint key = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                    ? Convert.ToUInt32(text.Substring(2), 16) : uint.Parse(text);
                param.Tables[key] = label.Value;
            }
            return param;
        }
    }
}
