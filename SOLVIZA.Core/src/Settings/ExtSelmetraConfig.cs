/*
 * Keeps two integer settings, ExtPA and ExtPB, both defaulting to 1, in a profile file. The
 * Profile property is public, so other code can read or write the same file directly.
 */
using System;

using XmasCE.OS;
using XmasCE.IO.Profile;

namespace SOLVIZA.Core.Settings
{
  public class ExtSelmetraConfig
  {
    #region Member

    private static iProfile _profile = null;

    private static readonly string GeneralSection = "General";

    private static int _ExtPA = 1;

    private static int _ExtPB = 1;

    public static iProfile Profile
    {
      get
      {
        if (_profile == null)
        {
          _profile = new iProfile(string.Format("{0}/ExtSelmetraConfig.config", FilePath.Profiles_Config));
        }
        return _profile;
      }
    }
    #endregion

    #region Properties

    public static int ExtPA
    {
      get { return _ExtPA; }
      set
      {
        // The field is updated before the write and regardless of its result. Every assignment
        // writes, even an unchanged value.
        _ExtPA = value;
        Profile.SetValue(GeneralSection, "ExtPA", _ExtPA);
      }
    }

    public static int ExtPB
    {
      get { return _ExtPB; }
      set
      {
        _ExtPB = value;
        Profile.SetValue(GeneralSection, "ExtPB", _ExtPB);
      }
    }
    #endregion

    #region Constructor

    static ExtSelmetraConfig()
    {
      if (!Utility.IsDesignTime)
      {
        try
        {
          // int.Parse throws on non-numeric text. If ExtPA fails, ExtPB is never read and both
          // keep 1.
          _ExtPA = int.Parse(Profile.GetValue(GeneralSection, "ExtPA", "1"));
          _ExtPB = int.Parse(Profile.GetValue(GeneralSection, "ExtPB", "1"));
        }
        catch (Exception)
        {
        }
      }
    }
    #endregion
  }
}
