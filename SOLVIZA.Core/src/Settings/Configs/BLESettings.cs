/*
 * Keeps the BLE on/off flag and name as static values backed by a profile file. The static
 * constructor loads them at run time. Each setter writes to the profile only when the value
 * actually changes.
 */
using XmasCE.OS;
using XmasCE.IO.Profile;

namespace SOLVIZA.Core.Settings.Configs
{
  public class BLESettings
  {
    #region Member

    private static iProfile _profile = null;

    private static readonly string Section = "BLE";

    private static bool _isOpened = false;

    private static string _name;

    /// <summary>
    /// The profile file is opened on first access, after FilePath.Profiles_Config is available.
    /// </summary>
    private static iProfile Profile
    {
      get
      {
        if (_profile == null)
        {
          _profile = new iProfile(string.Format("{0}/BLESettings.Config", FilePath.Profiles_Config));
        }
        return _profile;
      }
    }
    #endregion

    #region Properties

    public static bool IsOpened
    {
      get { return _isOpened; }
      set
      {
        // An unchanged value causes no profile write.
        if (_isOpened != value)
        {
          _isOpened = value;
          Profile.SetValue(Section, "IsOpened", value);
        }
      }
    }

    public static string Name
    {
      get { return _name; }
      set
      {
        if (_name != value)
        {
          _name = value;
          Profile.SetValue(Section, "Name", value);
        }
      }
    }
    #endregion

    #region Constructor

    static BLESettings()
    {
      // In design mode nothing is read, so _name stays null.
      if (!Utility.IsDesignTime)
      {
        try
        {
          // bool.Parse throws on text other than true/false. The empty catch then keeps both
          // fields at their defaults, and Name is left null because it is read second.
          _isOpened = bool.Parse(Profile.GetValue(Section, "IsOpened", "false"));
          _name = Profile.GetValue(Section, "Name", "SOLVIZA_BLE");
        }
        catch
        {
        }
      }
    }
    #endregion
  }
}
