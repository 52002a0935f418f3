/*
 * Applies language settings from a LanguageOption in two steps inside one try block. It writes the
 * culture's LCID to CurLang under the current user's MUI key, then merges, deduplicates and
 * optionally reorders a comma-separated list into the profile's General/Language entry. Any
 * exception is logged and ends the whole update, so a registry failure also skips the list step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using XmasCE.IO;
using XmasCE.IO.Profile;
using XmasCE.OS;
using System.Globalization;
using System.Text.RegularExpressions;

namespace App.Updater {
  public class LanguageHelper {
    public static void UpdateLanguage( LanguageOption languageOption, string userdataPath ) {
      if( languageOption == null ) {
        return;
      }

      try {
        string language = languageOption.Language;
        if( !string.IsNullOrEmpty( language ) ) {
          Log.WriteLine( "Program", "Update Language..." );
          Splash.Entity.ShowMessage( StrResources.GetString ("Update_Language") );

          using( RegistryKey regKeyLanguage = Registry.CurrentUser.OpenSubKey( "\\MUI", true ) ) {
          // A missing key or value throws here and is caught below; an unknown culture name makes
          // the CultureInfo constructor throw the same way.
          int oldValue = (int)regKeyLanguage.GetValue( "CurLang" );
          int newValue = new CultureInfo( language ).LCID;
          if( oldValue != newValue ) {
            if(CultureInfoHelper.IsSupport(newValue))
            {
              // 修改值
              regKeyLanguage.SetValue( "CurLang", newValue );
              // Flush commits the new value to the registry before the 500 ms pause.
              Registry.CurrentUser.Flush();
              Thread.Sleep( 500 );
            }
            else
            {
              Log.WriteLine("Program", "CultureInfo Not Support Language!");
            }
          }
          }

          Log.WriteLine( "Program", "Update Language Complete !" );
        }

        if( !string.IsNullOrEmpty( languageOption.LanguageAppend ) ) {
          var tmpContext = new {
            languages = new List<string>()
          };

          Log.WriteLine("Program", "Append New Languages...");
          Splash.Entity.ShowMessage(StrResources.GetString("Update_Language"));

          //read configure region
          iProfile profile = new iProfile( userdataPath + "/" + FilePathHelper.AppHostProfile );

          // 强制打开语言
          tmpContext.languages.AddRange(languageOption.LanguageAppend.Split(',').Select(x => x.Trim()));
          // IsMatch is unanchored, so any entry containing word characters, a dash and word
          // characters survives, such as "en-US"; "en" or an empty entry is dropped.
          tmpContext.languages.RemoveAll(lan => !System.Text.RegularExpressions.Regex.IsMatch(lan, @"\w+-\w+"));

          if (tmpContext.languages.Count > 0) {
             var new_languages = new List<string>();
             for (int index = 0; index < tmpContext.languages.Count; index++) {
               // Keeps the first spelling of each case-insensitive duplicate, so "en-US,EN-us"
               // leaves "en-US".
               if(!new_languages.Exists(x => x.Equals(tmpContext.languages[index],StringComparison.OrdinalIgnoreCase))) 
               new_languages.Add(tmpContext.languages[index]);
             }

             // update language order
             if(!string.IsNullOrEmpty(languageOption.LanguageOrder) && new_languages.Count > 1) {
               var languageOrder = languageOption.LanguageOrder.Split(',').Select(x => x.Trim()).ToList();
               int GetIndex(string lan) {
                  int index = languageOrder.FindIndex(x => x.Equals(lan, StringComparison.OrdinalIgnoreCase));
                  return index < 0 ? int.MaxValue : index;
               }

               // Unlisted languages get int.MaxValue and, since OrderBy is stable, follow the
               // listed ones in their original order: append "fr-FR,en-US,zh-CN" with order
               // "zh-CN,en-US" gives "zh-CN,en-US,fr-FR".
               new_languages = new_languages.OrderBy(GetIndex).ToList();
               Log.WriteLine("Program", "Set Languages In Order !");
             }
             // update language value
             profile.SetValue("General", "Language", string.Join(",", new_languages.ToArray()));
             Log.WriteLine("Program", string.Join(",", new_languages.ToArray()));
          } 
          // Logged even when every entry was filtered out and the profile was left unchanged.
          Log.WriteLine("Program", "Append Languages Complete !");
        }
      } catch( Exception ex ) {
        Log.WriteLine( "Program", "Update Language: " + ex.Message );
      }
    }
  }
}
