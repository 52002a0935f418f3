/*
 * Drives the display backlight through a PWM handle that the static constructor opens. Brightness
 * percent maps linearly onto the raw range BACKLIGHT_MIN..BACKLIGTH_MAX. Reads go through
 * DeviceIoControl on the same handle, and writes go through the PWM set call. Setting a percent
 * also stores it in SystemSettings.Brightness.
 */
using System;

using XmasCE.OS;
using XmasCE.IO.Log;
using SOLVIZA.Core.Platform.TdxAllLibraries;
using SOLVIZA.Core.Settings;

namespace SOLVIZA.Core.Platform
{
  public static class BackLight
  {
    #region Member

    //背光设备的设备名称
    private const string BACKLIGHTNAME = "BKL1:";

    //读取设备参数的ControlCode
    private const uint CTRL_CODE_READ = 0x00000002;

    //设置设备参数的ControlCode
    private const uint CTRL_CODE_WRITE = 0x00000001;

    //最低背光
    public const int BACKLIGHT_MIN = 2000;

    //最高背光
    public const int BACKLIGTH_MAX = 0xFFFF;

    /// <summary>
    /// Shared by every method. IntPtr.Zero means not opened.
    /// </summary>
    private static IntPtr g_hBackLight;

    private static bool IsHandleValid
    {
      get
      {
        return g_hBackLight != IntPtr.Zero && g_hBackLight != Native.INVALID_HANDLE_VALUE;
      }
    }
    #endregion

    #region Constructor

    static BackLight()
    {
      g_hBackLight = IntPtr.Zero;
      Initialize();
    }

    public static bool Initialize()
    {
      if (g_hBackLight == IntPtr.Zero)
      {
        // Init, then the base frequency, then Open. Init only runs while the handle is Zero, so a
        // non-zero invalid handle is not retried and IsHandleValid stays false.
        g_hBackLight = pwm_imx7.Imx7Pwm_Init("PWM1");
        pwm.Pwm_SetConfigInt(g_hBackLight, "BaseFreq", 1000000, TdxAllLibraries.TdxCommon.ParamStorageType.StoreVolatile);
        pwm_imx7.Imx7Pwm_Open(g_hBackLight);
      }

      return IsHandleValid;
    }

    public static void Unitialize()
    {
      if (g_hBackLight != IntPtr.Zero)
      {
        // Resetting to Zero lets a later Initialize open the channel again.
        Native.CloseHandle(g_hBackLight);
        g_hBackLight = IntPtr.Zero;
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// 获取背光百分比亮度
    /// </summary>
    /// <returns></returns>
    public static uint GetBackLightPercent()
    {
      // Rounded, so the percent set by SetBackLightPercent (whose raw value is truncated) reads back.
      uint p = ((GetBackLightRawValue() - BACKLIGHT_MIN) * 100 + (BACKLIGTH_MAX - BACKLIGHT_MIN) / 2) / (BACKLIGTH_MAX - BACKLIGHT_MIN);
      return p > 100 ? 100 : p;
    }

    /// <summary>
    /// 读取背光原始值
    /// </summary>
    /// <returns></returns>
    private static uint GetBackLightRawValue()
    {
      byte[] readData = new byte[4];
      int raw = 0;
      // Returns 0 when the handle is invalid or the control call fails.
      if (IsHandleValid && Native.DeviceIoControl(g_hBackLight, CTRL_CODE_READ, IntPtr.Zero, 0, readData, readData.Length, ref raw, IntPtr.Zero))
      {
        return BitConverter.ToUInt32(readData, 0);
      }
      return 0;
    }

    /// <summary>
    /// 设置背光百分比亮度
    /// </summary>
    /// <param name="percentValue"></param>
    public static bool SetBackLightPercent(uint percentValue)
    {
      #region Bug #1328
      // A linear map onto the raw range. For 50: 50 * 63535 / 100 = 31767, plus 2000 gives 33767.
      // 100 gives 65535, and 0 gives 2000, which keeps the light dimly on.
      uint v = ((percentValue * (BACKLIGTH_MAX - BACKLIGHT_MIN)) / 100) + BACKLIGHT_MIN;
      #endregion
      // The percent is saved before the write, whatever the write returns.
      SystemSettings.Brightness = percentValue;
      return SetBackLightRawValue(v);
    }

    /// <summary>
    /// 关闭背光
    /// </summary>
    /// <returns></returns>
    public static bool SetBackLightOff()
    {
      // Raw 0 is below BACKLIGHT_MIN, so the light goes fully off. The saved brightness percent is
      // left unchanged.
      return SetBackLightRawValue(0);
    }

    private static bool SetBackLightRawValue(uint backLightValue)
    {
      // Only a Zero handle is refused here, unlike reads, which also reject INVALID_HANDLE_VALUE.
      if (g_hBackLight != IntPtr.Zero)
      {
        return TdxAllLibraries.pwm_imx7.Imx7Pwm_SetPwm(g_hBackLight, 10000, backLightValue);
      }
      return false;
    }
    #endregion
  }
}
