/*
 * Sets up font linking and the exit hook for the application. On first setup, five font family
 * names are linked to one font collection in the font directory, and font resources are loaded
 * from there. Program exit is handed to whatever delegate has been assigned to ExitFunc.
 */
using System;
using System.Collections.Generic;

using XmasCE.OS;
using SOLVIZA.Core.Platform;

namespace SOLVIZA.Core
{
  public class ApplicationEx
  {
    #region Member

    /// <summary>
    /// The exit handler. It receives the show-explorer flag, and its result is what Exit returns.
    /// While it is null, Exit does nothing and returns false.
    /// </summary>
    public static Func<bool, bool> ExitFunc = null;
    #endregion

    #region Methods

    /// <summary>
    /// 初始化字体
    /// </summary>
    public static void InitializeFonts()
    {
      // The links are written and the registry saved only when font-link methods are not already
      // enabled. The font resources below are added on every call.
      if (!FontManager.FontLinkMethodsEnabled)
      {
        string fontLink = string.Format("{0}\\simsun.ttc,NSimSun", FilePath.Font);
        Dictionary<string, string> fontLinks = new Dictionary<string, string>();
        fontLinks.Add("Lucida Sans Unicode", fontLink);
        fontLinks.Add("Tahoma", fontLink);
        fontLinks.Add("Arial Narrow", fontLink);
        fontLinks.Add("Arial", fontLink);
        fontLinks.Add("Bitstream Vera Sans Mono", fontLink);
        FontManager.SetRegFontLink(fontLinks);
        PlatformHelper.SaveRegistry();
      }
      FontManager.AddFontResources(FilePath.Font);
    }

    /// <summary>
    /// 退出程序
    /// </summary>
    /// <param name="bShowExplorer"></param>
    /// <returns></returns>
    public static bool Exit(bool bShowExplorer)
    {
      // Exit depends on ExitFunc having been assigned beforehand.
      if (ExitFunc != null)
      {
        return ExitFunc(bShowExplorer);
      }
      return false;
    }
    #endregion
  }
}
