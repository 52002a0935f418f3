// Stand-in for the outside framework's XmasCE.Protocols.SCPI.SCommand: a command pattern and its
// handler. The pattern is "HEADer:NODe[:OPTional]#(min:max)? params": upper-case letters are the
// short form, "[...]" is optional, "#(a:b)" takes a numeric suffix from a to b (a when omitted),
// a trailing "?" makes a query. Parameters are comma-separated choices split by "|": literals,
// quoted literals and <Numeric>, <Boolean>, <QuoteStr>, <UnquoStr>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace XmasCE.Protocols.SCPI
{
    public class SCommand
    {
        private class Node
        {
            public string Long, Short;
            public bool Optional, HasSuffix;
            public int Default, Min = int.MinValue, Max = int.MaxValue;
        }

        private class Item
        {
            public List<string> Choices = new List<string>();
            public bool Optional;
        }

        private static readonly Regex NodeRegex = new Regex(@"(\[?):?([*A-Za-z0-9][A-Za-z0-9_]*)(#\((-?\d+)(?::(-?\d+))?\))?\]?");
        private static readonly Regex NumberRegex = new Regex(@"^([+-]?(?:\d+\.?\d*|\.\d+)(?:[eE][+-]?\d+)?)\s*([A-Za-z%]*)$");

        private readonly List<Node> _Nodes = new List<Node>();
        private readonly List<Item> _Items = new List<Item>();

        public string Pattern { get; private set; }
        public Func<CommandInfo, bool> Handler { get; private set; }
        public bool IsQuery { get; private set; }

        public SCommand(string pattern, Func<CommandInfo, bool> handler)
        {
            Pattern = pattern;
            Handler = handler;
            pattern = pattern.Trim();
            int space = pattern.IndexOf(' ');
            string header = space < 0 ? pattern : pattern.Substring(0, space);
            IsQuery = header.EndsWith("?");
            foreach (Match m in NodeRegex.Matches(header.TrimEnd('?')))
            {
                Node node = new Node { Long = m.Groups[2].Value.ToUpperInvariant(), Short = ShortForm(m.Groups[2].Value), Optional = m.Groups[1].Value == "[" };
                if (m.Groups[3].Success)
                {
                    node.HasSuffix = true;
                    node.Default = node.Min = int.Parse(m.Groups[4].Value);
                    if (m.Groups[5].Success)
                        node.Max = int.Parse(m.Groups[5].Value);
                    else
                        node.Min = int.MinValue;
                }
                _Nodes.Add(node);
            }
            if (space >= 0)
                ParseItems(pattern.Substring(space + 1));
        }

        private static string ShortForm(string mnemonic)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in mnemonic)
                if (!char.IsLower(c))
                    sb.Append(c);
            return sb.Length == 0 ? mnemonic.ToUpperInvariant() : sb.ToString();
        }

        private void ParseItems(string text)
        {
            int depth = 0;
            bool quoted = false;
            Item item = null;
            StringBuilder choice = new StringBuilder();
            Action endChoice = delegate
            {
                if (choice.Length > 0)
                    item.Choices.Add(choice.ToString().Trim());
                choice.Length = 0;
            };
            foreach (char c in text)
            {
                if (!quoted && (c == '[' || c == ']' || c == ',' || c == ' '))
                {
                    if (c == '[') depth++;
                    if (c == ']') depth--;
                    if (c == ',' && item != null)
                    {
                        endChoice();
                        _Items.Add(item);
                        item = null;
                    }
                    continue;
                }
                if (item == null)
                    item = new Item { Optional = depth > 0 };
                if (c == '"')
                    quoted = !quoted;
                if (c == '|' && !quoted)
                    endChoice();
                else
                    choice.Append(c);
            }
            if (item != null)
            {
                endChoice();
                _Items.Add(item);
            }
        }

        /// <summary>Whether the header fits this pattern; gives the numeric suffixes it holds.</summary>
        public bool MatchHeader(string header, bool query, out int[] suffixes)
        {
            List<int> found = new List<int>();
            bool ret = query == IsQuery && MatchNodes(header.TrimStart(':').Split(':'), 0, 0, found);
            suffixes = found.ToArray();
            return ret;
        }

        private bool MatchNodes(string[] tokens, int node, int token, List<int> suffixes)
        {
            if (node == _Nodes.Count)
                return token == tokens.Length;
            int count = suffixes.Count;
            if (token < tokens.Length && MatchNode(_Nodes[node], tokens[token], suffixes) && MatchNodes(tokens, node + 1, token + 1, suffixes))
                return true;
            suffixes.RemoveRange(count, suffixes.Count - count);
            if (_Nodes[node].Optional)
            {
                if (_Nodes[node].HasSuffix)
                    suffixes.Add(_Nodes[node].Default);
                if (MatchNodes(tokens, node + 1, token, suffixes))
                    return true;
                suffixes.RemoveRange(count, suffixes.Count - count);
            }
            return false;
        }

        private static bool MatchNode(Node node, string token, List<int> suffixes)
        {
            string name = token.ToUpperInvariant();
            if (node.HasSuffix)
            {
                Match m = Regex.Match(name, @"^(.*?)(\d*)$");
                name = m.Groups[1].Value;
                int suffix = m.Groups[2].Length == 0 ? node.Default : int.Parse(m.Groups[2].Value);
                if (suffix < node.Min || suffix > node.Max)
                    return false;
                suffixes.Add(suffix);
            }
            return name == node.Long || name == node.Short;
        }

        /// <summary>
        /// Reads the parameters against the pattern; returns null, or the error (a CommandError or
        /// an ExecutionError) that they raise.
        /// </summary>
        public Enum MatchParams(string paramPart, IList<UnitInfo> units, out ParamInfo[] paramInfo)
        {
            List<string> values = SplitParams(paramPart);
            List<ParamInfo> result = new List<ParamInfo>();
            paramInfo = null;
            if (values.Count > _Items.Count)
                return CommandError.ParameterNotAllowed;
            // Every parameter of the pattern has its place: one that is omitted ("[SNAPshot,]" in
            // front, "[,<Numeric>]" behind) stands there with an empty value.
            int omitted = _Items.Count - values.Count;
            for (int i = 0, v = 0; i < _Items.Count; i++)
            {
                if (v >= values.Count || (omitted > 0 && _Items[i].Optional && MatchParam(_Items[i], values[v], units) == null))
                {
                    if (!_Items[i].Optional)
                        return CommandError.MissingParameter;
                    omitted--;
                    result.Add(new ParamInfo { Value = string.Empty });
                    continue;
                }
                ParamInfo info = MatchParam(_Items[i], values[v++], units);
                if (info == null)
                {
                    if (_Items[i].Choices.Exists(c => c.StartsWith("<")))
                        return CommandError.Data_Type_Error;
                    return ExecutionError.IllegalParameterValueError;
                }
                result.Add(info);
            }
            paramInfo = result.ToArray();
            return null;
        }

        private static List<string> SplitParams(string paramPart)
        {
            List<string> values = new List<string>();
            if (string.IsNullOrEmpty(paramPart) || paramPart.Trim().Length == 0)
                return values;
            bool quoted = false;
            StringBuilder value = new StringBuilder();
            foreach (char c in paramPart)
            {
                if (c == '"')
                    quoted = !quoted;
                if (c == ',' && !quoted)
                {
                    values.Add(value.ToString().Trim());
                    value.Length = 0;
                }
                else
                    value.Append(c);
            }
            values.Add(value.ToString().Trim());
            return values;
        }

        private static ParamInfo MatchParam(Item item, string value, IList<UnitInfo> units)
        {
            bool isQuoted = value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\"");
            foreach (string choice in item.Choices)
            {
                switch (choice.ToUpperInvariant())
                {
                    case "<NUMERIC>":
                        Match m = NumberRegex.Match(value);
                        if (!m.Success)
                            continue;
                        if (m.Groups[2].Length == 0)
                            return new ParamInfo { Value = value, Type = ParameterType.Numeric };
                        UnitInfo unit = null;
                        foreach (UnitInfo u in units)
                            if (string.Equals(u.Name, m.Groups[2].Value, StringComparison.OrdinalIgnoreCase))
                                unit = u;
                        if (unit == null)
                            continue;
                        double number = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) * unit.Factor;
                        return new ParamInfo { Value = number.ToString("R", CultureInfo.InvariantCulture), Type = ParameterType.Numeric };
                    case "<BOOLEAN>":
                        string b = value.ToUpperInvariant();
                        if (b == "0" || b == "1" || b == "ON" || b == "OFF")
                            return new ParamInfo { Value = value, Type = ParameterType.Boolean };
                        continue;
                    case "<QUOTESTR>":
                        if (isQuoted)
                            return new ParamInfo { Value = value, Type = ParameterType.DoubleQuote };
                        continue;
                    case "<UNQUOSTR>":
                        if (!value.StartsWith("\"") && value.Length > 0)
                            return new ParamInfo { Value = value, Type = ParameterType.UnquotedString };
                        continue;
                }
                if (choice.StartsWith("\""))
                {
                    if (isQuoted && MatchLiteral(choice.Trim('"'), value.Substring(1, value.Length - 2)))
                        return new ParamInfo { Value = value, Type = ParameterType.DoubleQuote };
                }
                else if (MatchLiteral(choice, value))
                    return new ParamInfo { Value = value, Type = ParameterType.Character };
            }
            return null;
        }

        /// <summary>A literal matches its long or short form, any case, node by node.</summary>
        private static bool MatchLiteral(string literal, string value)
        {
            string[] parts = literal.Split(':');
            string[] given = value.Split(':');
            if (parts.Length != given.Length)
                return false;
            for (int i = 0; i < parts.Length; i++)
            {
                string v = given[i].ToUpperInvariant();
                if (v != parts[i].ToUpperInvariant() && v != ShortForm(parts[i]))
                    return false;
            }
            return true;
        }
    }
}
