/*
 * Wraps an XML refresh-relation node whose params attribute holds two comma-separated name lists
 * split by a colon, and resolves each list against a parameter list: names before the colon
 * through ParserRelationParams, names after it through ParseRelatedParams.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;

namespace SOLVIZA.FieldBus.HARTDD.Parser.Xml
{
    class XmlRefreshRelation : XmlDDNode
    {
        public XmlRefreshRelation(XmlNode node) : base(node)
        {
        }

        public virtual string Name
        {
            get
            {
                // A missing name attribute gives an empty string, never null.
                XmlAttribute attr = Node.Attributes["name"];
                if (attr != null && attr.Value != null)
                    return attr.Value;
                else
                    return string.Empty;
            }
        }

        public string[] RelationNames
        {
            get
            {
                int index = 0;
                // The params attribute must exist, or reading its value throws, and only the whole
                // string is trimmed. "PV,SV:UNIT" gives PV and SV here and UNIT in RelatedNames,
                // while text with no colon makes both properties null.
                string s = Node.Attributes["params"].Value.Trim();

                if ((index = s.IndexOf(':')) >= 0)
                {
                    string subStr = s.Substring(0, index);
                    return subStr.Split(',');
                }

                return null;
            }
        }

        public string[] RelatedNames
        {
            get
            {
                int index = 0;
                string s = Node.Attributes["params"].Value.Trim();

                if ((index = s.IndexOf(':')) >= 0)
                {
                    string subStr = s.Substring(index + 1);
                    return subStr.Split(',');
                }

                return null;
            }
        }

        public List<Param> ParserRelationParams(List<Param> paramList)
        {
            if (Node == null)
                return null;

            string[] paramNames = RelationNames;
            if (paramNames == null)
                return null;

            List<Param> references = new List<Param>(paramNames.Length);

            // Names that Param.Find cannot resolve are skipped, so the list may be shorter than
            // the name count; order follows the attribute, and a null result means no node or no
            // colon.
            foreach (string paramName in paramNames)
            {
                Param param = Param.Find(paramList, paramName);
                if (param != null)
                    references.Add(param);
            }
            return references;
        }

        public List<Param> ParseRelatedParams(List<Param> paramList)
        {
            if (Node == null)
                return null;

            string[] paramNames = RelatedNames;
            if (paramNames == null)
                return null;

            List<Param> references = new List<Param>(paramNames.Length);

            foreach (string paramName in paramNames)
            {
                Param param = Param.Find(paramList, paramName);
                if (param != null)
                    references.Add(param);
            }
            return references;
        }
    }
}
