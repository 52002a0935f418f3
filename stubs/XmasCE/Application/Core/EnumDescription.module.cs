// Stand-in for the outside framework's XmasCE.Application.Core.EnumDescription: the text key
// given to an enum member ([EnumDescription("...")]), read back by GetEnumDescription.
using System;
using System.Reflection;

namespace XmasCE.Application.Core
{
    [AttributeUsage(AttributeTargets.Field)]
    public partial class EnumDescription : Attribute
    {
        public EnumDescription(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        /// <summary>The description of the member; its name where it has none.</summary>
        public static string GetEnumDescription(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            EnumDescription attribute = field == null ? null : (EnumDescription)Attribute.GetCustomAttribute(field, typeof(EnumDescription));
            return attribute == null ? value.ToString() : attribute.Text;
        }
    }
}
