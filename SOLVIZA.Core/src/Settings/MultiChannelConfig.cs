/*
 * Keeps the multi-channel channel list, name and identifier as strings in a profile file. Values
 * are loaded once by the static constructor. Setters write through to the profile.
 */
using System;

using XmasCE.OS;
using XmasCE.IO.Profile;

namespace SOLVIZA.Core.Settings
{
  public class MultiChannelConfig
  {
    #region Member

    private static iProfile _profile = null;

    private static readonly string GeneralSection = "General";

    private static string _channels = "";

    private static string _name;

    private static string _Guid;

    private static iProfile Profile
    {
      get
      {
        if (_profile == null)
        {
          _profile = new iProfile(string.Format("{0}/MultiChannelConfig.Config", FilePath.Profiles_Config));
        }
        return _profile;
      }
    }
    #endregion

    #region Properties

    public static string Channels
    {
      get { return _channels; }
      // The cached value changes only when the profile write reports success.
      set
      {
        if (Profile.SetValue(GeneralSection, "Channels", value))
        {
          _channels = value;
        }
      }
    }

    public static string Name
    {
      get { return _name; }
      set
      {
        if (Profile.SetValue(GeneralSection, "Name", value))
        {
          _name = value;
        }
      }
    }

    public static string Guid
    {
      get { return _Guid; }
      set
      {
        if (Profile.SetValue(GeneralSection, "Guid", value))
        {
          _Guid = value;
        }
      }
    }
    #endregion

    #region Constructor

    static MultiChannelConfig()
    {
      // In design mode _name and _Guid stay null, while _channels stays an empty string.
      if (!Utility.IsDesignTime)
      {
        // Values are taken as raw text without parsing. Missing keys give an empty string.
        _channels = Profile.GetValue(GeneralSection, "Channels", "");
        _Guid = Profile.GetValue(GeneralSection, "Guid", "");
        _name = Profile.GetValue(GeneralSection, "Name", "");
      }
    }
    #endregion
  }
}
