using System.Collections.Generic;
using System.IO;
using XmasCE.IO.Profile;

namespace SOLVIZA.Core.Settings
{
	/// <summary>
	/// The versions of the HART DD libraries on the memory card: the profile DDVersion in the
	/// library folder holds one section per library with its Version and VersionDate.
	/// </summary>
	public class DDVersion
	{
		public static readonly string DDVersionPath = string.Format("{0}/HCF/DDL/Library/DDVersion", FilePath.SDCard);

		public string Version { get; set; }

		public string VersionDate { get; set; }

		/// <summary>The libraries by section name; null when the card holds no version profile.</summary>
		public static Dictionary<string, DDVersion> GetDDVersionList()
		{
			if (!File.Exists(DDVersionPath))
				return null;
			iProfile profile = new iProfile(DDVersionPath);
			Dictionary<string, DDVersion> list = new Dictionary<string, DDVersion>();
			foreach (string section in profile.GetSections())
				list[section] = new DDVersion { Version = profile.GetValue(section, "Version", section), VersionDate = profile.GetValue(section, "VersionDate", string.Empty) };
			return list;
		}
	}
}
