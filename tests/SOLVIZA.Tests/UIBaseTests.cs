using SOLVIZA.Core;
using SOLVIZA.Module.Base;
using SOLVIZA.UI.Base;
using XmasCE.IO.Profile;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>022 SOLVIZA.UI.Base, as far as it is in the build.</summary>
    public class UIBaseTests
    {
        [Fact]
        public void TheCalibratorsSourceChoiceIsKeptInItsSettingsFile()
        {
            FunctionType other = CalibratorChannelSettings.SChannelType == FunctionType.ElectricS_Frequency
                ? FunctionType.ElectricS_Current : FunctionType.ElectricS_Frequency;
            CalibratorChannelSettings.SChannelType = other;
            iProfile file = new iProfile(FilePath.Profiles_Config + "/CalibratorSettings.Config");
            Assert.Equal(((int)other).ToString(), file.GetValue("General", "SChannelType"));
        }
    }
}
