/*
 * Holds the differential pressure module settings as static fields with built-in defaults, backed
 * by a profile file's General section. The static constructor replaces a default only when the
 * stored text parses. Setters write to the profile first and update the cached field only when
 * that write reports success, so memory never holds a value the profile refused.
 */
using XmasCE.OS;
using XmasCE.IO.Profile;
using XmasCE.Conversion;
using XmasCE.Application.Core;

namespace SOLVIZA.Core.Settings
{
  public class DifferentialPressureModuleConfig
  {
    #region Member

    private static iProfile _profile = null;

    private static readonly string GeneralSection = "General";

    private static bool _enable = false;

    private static int _resolution = 6;

    private static double _LRV = -100d;

    private static double _URV = 100d;

    /// <summary>
    /// The default unit id comes from the kPa pressure unit.
    /// </summary>
    private static int _unitID = ((Unit)PressureUnit.kPa).Id;

    private static bool _isATOB = true;

    private static double _zeroOffset = 0d;

    private static string _PASN;

    private static string _PBSN;

    /// <summary>
    /// Created lazily, so the file path is resolved on first use.
    /// </summary>
    private static iProfile Profile
    {
      get
      {
        if (_profile == null)
        {
          _profile = new iProfile(string.Format("{0}/DPModuleConfig.Config", FilePath.Profiles_Config));
        }
        return _profile;
      }
    }
    #endregion

    #region Properties

    public static bool Enable
    {
      get { return _enable; }
      set
      {
        // Profile first, field second: a failed write leaves the old value in place.
        if (Profile.SetValue(GeneralSection, "Enable", value))
        {
          _enable = value;
        }
      }
    }

    public static int Resolution
    {
      get { return _resolution; }
      set
      {
        if (Profile.SetValue(GeneralSection, "Resolution", value))
        {
          _resolution = value;
        }
      }
    }

    public static double LRV
    {
      get { return _LRV; }
      set
      {
        // Both comparisons are strict. double.MinValue, double.MaxValue, both infinities and NaN
        // all fail them, so none of these is written or cached.
        if (value > double.MinValue && value < double.MaxValue && Profile.SetValue(GeneralSection, "LRV", value))
        {
          _LRV = value;
        }
      }
    }

    public static double URV
    {
      get { return _URV; }
      set
      {
        if (value > double.MinValue && value < double.MaxValue && Profile.SetValue(GeneralSection, "URV", value))
        {
          _URV = value;
        }
      }
    }

    public static int UnitID
    {
      get { return _unitID; }
      set
      {
        if (Profile.SetValue(GeneralSection, "UnitID", value))
        {
          _unitID = value;
        }
      }
    }

    public static bool IsATOB
    {
      get { return _isATOB; }
      set
      {
        if (Profile.SetValue(GeneralSection, "IsATOB", value))
        {
          _isATOB = value;
        }
      }
    }

    public static double ZeroOffset
    {
      get { return _zeroOffset; }
      set
      {
        // Unlike LRV and URV, any double is accepted here, limited only by the profile write.
        if (Profile.SetValue(GeneralSection, "ZeroOffset", value))
        {
          _zeroOffset = value;
        }
      }
    }

    public static string PASN
    {
      get { return _PASN; }
      set
      {
        if (Profile.SetValue(GeneralSection, "PASN", value))
        {
          _PASN = value;
        }
      }
    }

    public static string PBSN
    {
      get { return _PBSN; }
      set
      {
        if (Profile.SetValue(GeneralSection, "PBSN", value))
        {
          _PBSN = value;
        }
      }
    }
    #endregion

    #region Constructor

    static DifferentialPressureModuleConfig()
    {
      if (!Utility.IsDesignTime)
      {
        bool boolValue;
        double doubleValue;
        int intValue;
        // Each key is parsed independently. A missing or malformed entry keeps that field's
        // default without affecting the others.
        if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "Enable"), out boolValue))
        {
          _enable = boolValue;
        }
        if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "Resolution"), out intValue))
        {
          _resolution = intValue;
        }
        if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "LRV"), out doubleValue))
        {
          _LRV = doubleValue;
        }
        if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "URV"), out doubleValue))
        {
          _URV = doubleValue;
        }
        if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "UnitID"), out intValue))
        {
          _unitID = intValue;
        }
        if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "IsATOB"), out boolValue))
        {
          _isATOB = boolValue;
        }
        if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "ZeroOffset"), out doubleValue))
        {
          _zeroOffset = doubleValue;
        }
        // The serial numbers are read as raw text and default to an empty string, but in design
        // mode they stay null.
        _PASN = Profile.GetValue(GeneralSection, "PASN", "");
        _PBSN = Profile.GetValue(GeneralSection, "PBSN", "");
      }
    }
    #endregion
  }
}
