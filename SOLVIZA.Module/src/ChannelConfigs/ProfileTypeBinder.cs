/*
 * Limits which types a JSON profile can name when type names are embedded in it. Every resolved
 * type is checked, and any type outside the allowed set stops deserialization with a
 * JsonSerializationException.
 */
using System;
using Newtonsoft.Json;

namespace SOLVIZA.Module.ChannelConfigs
{
    /// <summary>
    /// Resolves type names read from a profile, limited to application types, primitives and plain collections.
    /// </summary>
    internal sealed class ProfileTypeBinder : Newtonsoft.Json.Serialization.DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // A null result from the base binder is rejected by IsAllowed as well.
            Type type = base.BindToType(assemblyName, typeName);
            if (!IsAllowed(type))
                throw new JsonSerializationException("Type not allowed in profile: " + typeName);
            return type;
        }

        private static bool IsAllowed(Type t)
        {
            if (t == null) return false;
            // Arrays and generic arguments are checked recursively, so List<Foo[]> passes only if
            // Foo passes.
            if (t.IsArray) return IsAllowed(t.GetElementType());
            if (t.IsGenericType)
            {
                foreach (Type arg in t.GetGenericArguments())
                    if (!IsAllowed(arg)) return false;
                Type def = t.GetGenericTypeDefinition();
                // A generic type whose arguments pass but whose definition is none of these three
                // falls through to the namespace test below.
                if (def == typeof(System.Collections.Generic.List<>) || def == typeof(System.Collections.Generic.Dictionary<,>) || def == typeof(Nullable<>))
                    return true;
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(TimeSpan) || t == typeof(Guid))
                return true;
            string ns = t.Namespace ?? string.Empty;
            // This is an ordinal prefix match, so it is case-sensitive. A type with no namespace
            // gets an empty string here and fails.
            return ns.StartsWith("SOLVIZA.", StringComparison.Ordinal) || ns.StartsWith("XmasCE.", StringComparison.Ordinal);
        }
    }
}
