/*
 * Wraps an XML element from a device description and turns it into a Common.Param. XmlParam reads
 * the element's attributes and picks the parameter class from its type attribute. Parse then
 * builds that class by reflection through its public (string, string, ushort, StoreType)
 * constructor and copies the unit, resolution, initial value, limits and tag onto it. GetXmlParam
 * returns XmlEnumParam for the enumeration kinds and XmlParam for the other known types.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace SOLVIZA.FieldBus.HARTDD.Parser.Xml
{
    /// <summary>
    /// Base for wrappers over one XmlNode; the node is set at construction and can only be read
    /// afterwards.
    /// </summary>
    public abstract class XmlDDNode
    {
        private XmlNode node = null;
        public XmlNode Node
        {
            get { return node; }
        }

        public XmlDDNode(XmlNode node)
        {
            this.node = node;
        }
    }

    class XmlParam : XmlDDNode
    {
        /// <summary>
        /// Table of storage keywords, built on first use and shared by all instances.
        /// </summary>
        private static Dictionary<string, int> _StoreTypeMappingDict = null;

        public XmlParam(XmlNode node) : base(node) { }

        /// <summary>
        /// Name, Value, Lower, Upper and Tag are trimmed and return an empty string when the
        /// attribute is missing.
        /// </summary>
        public virtual string Name
        {
            get
            {
                XmlAttribute colName = Node.Attributes["name"];
                if (colName != null && colName.Value != null) return colName.Value.Trim();
                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike the others, Label is returned untrimmed.
        /// </summary>
        public virtual string Label
        {
            get
            {
                XmlAttribute colName = Node.Attributes["label"];
                if (colName != null) return colName.Value;
                return string.Empty;
            }
        }

        public virtual string Value
        {
            get
            {
                XmlAttribute colName = Node.Attributes["value"];
                if (colName != null && colName.Value != null) return colName.Value.Trim();
                return string.Empty;
            }
        }

        public virtual string Lower
        {
            get
            {
                XmlAttribute colName = Node.Attributes["lower"];
                if (colName != null && colName.Value != null) return colName.Value.Trim();
                return string.Empty;
            }
        }

        public virtual string Upper
        {
            get
            {
                XmlAttribute colName = Node.Attributes["upper"];
                if (colName != null && colName.Value != null) return colName.Value.Trim();
                return string.Empty;
            }
        }
        
        public virtual string Tag
        {
            get
            {
                XmlAttribute colName = Node.Attributes["tag"];
                if (colName != null && colName.Value != null) return colName.Value.Trim();
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns null when the type attribute is missing or unknown. The four enumeration kinds
        /// get XmlEnumParam; every other known type gets a plain XmlParam.
        /// </summary>
        public static XmlParam GetXmlParam(XmlNode node)
        {
            Type type = GetParamType(node);
            if (type == null)
                return null;

            if (type == typeof(Common.EnumParam)
                || type == typeof(Common.UnitEnumParam)
                || type == typeof(Common.BitEnumParam)
                || type == typeof(Common.PropertyEnumParam))
                return new XmlEnumParam(node);

            return new XmlParam(node);
        }

        /// <summary>
        /// The only accessor here that accepts a null Node, so GetParamType returns null for a null
        /// node instead of throwing.
        /// </summary>
        public string TypeAttribute
        {
            get
            {
                if (Node != null)
                {
                    XmlAttribute typeAttr = Node.Attributes["type"];
                    if (typeAttr != null) return typeAttr.Value;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Matches the trimmed, lower-cased type attribute against fixed aliases; for example, "
        /// Float " gives SingleParam, "int" gives Int16Param and "uint" gives UInt24Param. Anything
        /// else returns null, which makes Parse and GetXmlParam return null.
        /// </summary>
        protected static Type GetParamType(XmlNode node)
        {
            string typeVal = new XmlParam(node).TypeAttribute;
            if (string.IsNullOrEmpty(typeVal)) return null;
            typeVal = typeVal.ToLower().Trim();

            switch (typeVal)
            {
                case "string":
                case "ascii":
                case "asc":
                    return typeof(Common.AsciiParam);
                case "pascii":
                case "pasc":
                    return typeof(Common.PAsciiParam);
                case "bitenum":
                case "bitenumerator":
                    return typeof(Common.BitEnumParam);
                case "enum":
                case "enumerator":
                    return typeof(Common.EnumParam);
                case "unitenumparam":
                    return typeof(Common.UnitEnumParam);
                case "single":
                case "float":
                    return typeof(Common.SingleParam);
                case "double":
                    return typeof(Common.DoubleParam);
                case "int8":
                case "sbyte":
                    return typeof(Common.Int8Param);
                case "int16":
                case "int":
                    return typeof(Common.Int16Param);
                case "uint8":
                case "byte":
                    return typeof(Common.UInt8Param);
                case "uint16":
                    return typeof(Common.UInt16Param);
                case "uint24":
                case "uint":
                    return typeof(Common.UInt24Param);
                case "date":
                    return typeof(Common.DateParam);
                case "time":
                    return typeof(Common.TimeParam);
                case "null":
                    return typeof(Common.NullParam);
                case "property":
                    return typeof(Common.PropertyParam);
                case "propertyenum":
                    return typeof(Common.PropertyEnumParam);
            }
            return null;
        }

        public virtual Type ParamType
        {
            get { return GetParamType(Node); }
        }

        /// <summary>
        /// Returns null, not an empty string, when there is no format attribute.
        /// </summary>
        public virtual string DisplayFormat
        {
            get
            {
                XmlAttribute fmtAttr = Node.Attributes["format"];
                if (fmtAttr != null) return fmtAttr.Value;
                return null;
            }
        }

        /// <summary>
        /// A missing, empty or unparsable size gives 0, and so does a value above 65535, since its
        /// parse exception is caught.
        /// </summary>
        public virtual ushort Size
        {
            get
            {
                XmlAttribute sizeAttr = Node.Attributes["size"];
                if (sizeAttr != null && sizeAttr.Value != null)
                {
                    try
                    {
                        return ushort.Parse(sizeAttr.Value);
                    }
                    catch { return 0; }
                }
                return 0;
            }
        }

        /// <summary>
        /// Maps short and long storage keywords in pairs: "l"/"local" give Local, "d"/"dynamic"
        /// give Dynamic, "c"/"const" give Const, and "s"/"static" give Static. Case and surrounding
        /// spaces are ignored, and a missing or unknown keyword falls back to Static.
        /// </summary>
        public virtual Common.StoreType Storage
        {
            get
            {
                XmlAttribute storageAttr = Node.Attributes["store"];
                if (storageAttr != null && storageAttr.Value != null)
                {
                    string lstr = storageAttr.Value.ToLower().Trim();
                    if (lstr != null)
                    {
                        if (_StoreTypeMappingDict == null)
                        {
                            Dictionary<string, int> krTable = new Dictionary<string, int>(8);
                            krTable.Add("l", 0);
                            krTable.Add("local", 1);
                            krTable.Add("d", 2);
                            krTable.Add("dynamic", 3);
                            krTable.Add("c", 4);
                            krTable.Add("const", 5);
                            krTable.Add("s", 6);
                            krTable.Add("static", 7);

                            _StoreTypeMappingDict = krTable;
                        }

                        int storeType = int.MinValue;
                        if (_StoreTypeMappingDict.TryGetValue(lstr, out storeType))
                        {
                            switch (storeType)
                            {
                                case 0:
                                case 1:
                                    return Common.StoreType.Local;
                                case 2:
                                case 3:
                                    return Common.StoreType.Dynamic;
                                case 4:
                                case 5:
                                    return Common.StoreType.Const;
                                case 6:
                                case 7:
                                    return Common.StoreType.Static;
                            }
                        }
                    }
                    return Common.StoreType.Static;
                }

                return Common.StoreType.Static;
            }
        }

        /// <summary>
        /// The "constantunit" attribute takes precedence over "constant-unit"; the result is null
        /// when neither exists.
        /// </summary>
        public virtual string ConstantUnit
        {
            get
            {
                XmlAttribute csuAttr = Node.Attributes["constantunit"];
                if (csuAttr != null) return csuAttr.Value.Trim();
                csuAttr = Node.Attributes["constant-unit"];
                if (csuAttr != null) return csuAttr.Value.Trim();
                return null;
            }
        }

        /// <summary>
        /// A missing attribute gives -1. A non-numeric value makes Convert.ToInt32 throw; Parse
        /// catches that and returns null.
        /// </summary>
        public virtual int Resolution
        {
            get
            {
                XmlAttribute resAttr = Node.Attributes["resolution"];
                if (resAttr != null)
                {
                    return Convert.ToInt32(resAttr.Value);
                }
                return -1;
            }
        }

        public virtual Common.Param Parse()
        {
            if (Node == null) return null;
            Type paramType = ParamType;
            if (paramType == null) return null;
            // The parameter class must have a public constructor with exactly these argument
            // types; if it has none, Parse returns null.
            Type[] parameterTypes = new Type[] 
            { 
                typeof(string),
                typeof(string),
                typeof(ushort),
                typeof(Common.StoreType),
            };
            try
            {
                // For example, type="double" with size="4" finds DoubleParam's constructor, which
                // stores size 8 anyway.
                ConstructorInfo ctor = paramType.GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, parameterTypes, null);
                if (ctor != null)
                {
                    object obj = ctor.Invoke(new object[] 
                    {
                        Name,
                        Label,
                        Size,
                        Storage
                    });

                    Common.Param param = obj as Common.Param;
                    param.ConstantUnit = ConstantUnit;
                    // Resolution from the XML is assigned on every parse. With no attribute it is
                    // -1, which replaces DoubleParam's default of 6, and DoubleParam.ToString then
                    // uses default formatting.
                    param.Resolution = Resolution;
                    string valueStr = Value;
                    // The initial value is converted to big-endian bytes and loaded at offset 0.
                    // If the conversion gives null, DoubleParam.SetValue returns 0 and the value
                    // stays at its default.
                    if (!string.IsNullOrEmpty(valueStr))
                        param.SetValue(param.ToBigEndianBytes((object)valueStr), 0);
                    // Limits are parsed as float with the current culture. A malformed limit
                    // throws, and the catch below turns the whole parse into null.
                    if (!string.IsNullOrEmpty(Upper))
                        param.Upper = float.Parse(Upper);
                    if (!string.IsNullOrEmpty(Lower))
                        param.Lower = float.Parse(Lower);
                    param.Tag = Tag;
                    return param;
                }
            }
            catch { }

            return null;
        }
    }

    /// <summary>
    /// Adds nothing to XmlParam.Parse and returns the base result unchanged.
    /// </summary>
    class XmlNumericParam : XmlParam
    {
        public XmlNumericParam(XmlNode node) : base(node) { }

        public override Common.Param Parse()
        {
            Common.Param param = base.Parse();

            return param;
        }
    }
}
