// Stand-in for the outside framework's XmasCE.Application.Core.iVersion (members that the modules
// call, beside iVersion.cs).
using System.Globalization;

namespace XmasCE.Application.Core
{
    public partial class iVersion
    {
        /// <summary>The version of a category from its four parts, as "AmetekAPM V0.0.0.0".</summary>
        public iVersion(string category, int major, int minor, int build, int revision)
            : this(string.Format(CultureInfo.InvariantCulture, "{0} V{1}.{2}.{3}.{4}", category, major, minor, build, revision))
        {
        }
    }
}
