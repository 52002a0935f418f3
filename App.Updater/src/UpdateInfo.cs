using System;
using XmasCE.IO.Profile;
using System.Windows.Forms;
using SOLVIZA.Core;
using XmasCE.OS;
using System.Reflection;
using System.Text.RegularExpressions;
using System.IO;
using XmasCE.JSON;
using XmasCE.Conversion;
using SOLVIZA.Windows;
using System.Drawing.Printing;

namespace App.Updater
{
    /// <summary>
    /// A struct, so assignment copies its fields. Reference-type members such as VersionInfo and
    /// the UpdateResultInfo objects stay shared between copies, so a result recorded through one
    /// copy is visible through the other.
    /// </summary>
    public struct UpdateInfo
    {
        /// <summary>
        /// Argument keys for the two base paths; every other key below is written inline.
        /// </summary>
        private const string ROOT_PATH = "RootPath";
        private const string SERVICE_PATH = "ServicePath";

        /// <summary>
        /// Updater Accept Arguments
        /// </summary>
        public string Args;
        /// <summary>
        /// Falls back to FilePath.Root when the argument is missing or empty; the system, userdata
        /// and both slot paths are built under it.
        /// </summary>
        public string RootPath;
        /// <summary>
        /// Falls back to the process startup path; both Update.ini and the version lookup read from
        /// here.
        /// </summary>
        public string ServicePath;
        /// <summary>
        /// Comes from VersionHelper.GetVersions once the match options are settled; its update
        /// flags decide which firmware paths below are filled.
        /// </summary>
        public ServiceVersionInfo VersionInfo;
        /// <summary>
        /// Taken as given from the arguments and not checked by the constructor.
        /// </summary>
        public string UpdateType;
        /// <summary>
        /// Set to "True" by the constructor whatever the arguments hold.
        /// </summary>
        public string RebootHardware;

        /// <summary>
        /// Starts as a new UpdateOptions, is replaced by the contents of Update.ini when that file
        /// parses, and then up to four flags may be overridden from the arguments.
        /// </summary>
        public UpdateOptions Options;

        /// <summary>
        /// System 目錄
        /// </summary>
        public string AppSystemPath;

        /// <summary>
        /// UserData 目錄
        /// </summary>
        public string AppUserDataPath;

        #region System.App and Appatation.app PathName
        /// <summary>
        /// Directory of the currently active boot slot under RootPath.
        /// </summary>
        public string ApplicationStartup;
        /// <summary>
        /// Directory of the backup boot slot under RootPath; the constructor creates it if it is
        /// absent.
        /// </summary>
        public string TargetApplicationStartup;
        #endregion
        #region Module files path
        /// <summary>
        /// Each firmware path stays empty unless VersionInfo marks that module for update.
        /// </summary>
        public string FullFileNameFirmwareCDPAMoule;
        public string FullFileNameFirmwareCDPBMoule;
        /// <summary>
        /// Reset types default to 0 for CDPA, CDPB and ACM and to 1 for every other module when the
        /// argument is absent. A non-numeric value makes int.Parse throw out of the constructor.
        /// </summary>
        public int CDPAModuleResetType;
        public int CDPBModuleResetType;

        public string FullFileNameFirmwareESMoule;
        public int ESModuleResetType;
        public string FullFileNameFirmwareEMMoule;
        public int EMModuleResetType;
        public string FullFileNameFirmwareTMSMoule;
        public int TMSModuleResetType;
        public string FullFileNameFirmwareACMMoule;
        public int ACMModuleResetType;
        public string FullFileNameFirmwareExtCCAMoule;
        public int ExtCCAModuleResetType;
        public string FullFileNameFirmwareExtCCBMoule;
        public int ExtCCBModuleResetType;
        public string FullFileNameFirmwareExtCOAMoule;
        public int ExtCOAModuleResetType;
        public string FullFileNameFirmwareExtCOBMoule;
        public int ExtCOBModuleResetType;


        /// <summary>
        /// Every result starts as a new UpdateResultInfo whose Code is None.
        /// </summary>
        public UpdateResultInfo AppUpdateResult;

        public UpdateResultInfo CDPAModuleUpdateResult;
        public UpdateResultInfo CDPBModuleUpdateResult;

        public UpdateResultInfo ESModuleResult;
        public UpdateResultInfo EMModuleResult;
        public UpdateResultInfo TMSModuleResult;
        public UpdateResultInfo ACMModuleResult;
        public UpdateResultInfo ExtCCAModuleResult;
        public UpdateResultInfo ExtCCBModuleResult;
        public UpdateResultInfo ExtCOAModuleResult;
        public UpdateResultInfo ExtCOBModuleResult;
        #endregion

        /// <summary>
        /// Empty after construction unless reading Update.ini threw, in which case it holds that
        /// exception's message.
        /// </summary>
        public string Message;

        /// <summary>
        /// Order matters here. The option overrides must run before VersionHelper.GetVersions,
        /// which receives MatchFirmware and MatchHardware. The info-show overrides must run after
        /// it, because they set fields on the instance it returns.
        /// </summary>
        public UpdateInfo(string args)
        {
            Args = args;
            Options = new UpdateOptions();

            RootPath = iProfile.GetValueFrom(args, ROOT_PATH);
            ServicePath = iProfile.GetValueFrom(args, SERVICE_PATH);
            if (string.IsNullOrEmpty(RootPath))
            {
                RootPath = FilePath.Root;
            }
            if (string.IsNullOrEmpty(ServicePath))
            {
                ServicePath = XmasCE.OS.Utility.StartupPath;
            }
            // These are static fields, so each UpdateInfo built overwrites them for the whole
            // process, including with whatever GetValueFrom returns for an absent key.
            ServiceVersionInfo.LocalAppVersion = iProfile.GetValueFrom(args, "ApplicationVersion");
            ServiceVersionInfo.LocalCDPAModuleVersion = iProfile.GetValueFrom(args, "CDPAModuleFWVersion");
            ServiceVersionInfo.LocalCDPBModuleVersion = iProfile.GetValueFrom(args, "CDPBModuleFWVersion");
            ServiceVersionInfo.LocalEMModuleFWVersion = iProfile.GetValueFrom(args, "EMModuleFWVersion");
            ServiceVersionInfo.LocalESModuleFWVersion = iProfile.GetValueFrom(args, "ESModuleFWVersion");
            ServiceVersionInfo.LocalTMSModuleFWVersion = iProfile.GetValueFrom(args, "TMSModuleFWVersion");
            ServiceVersionInfo.LocalACMModuleFWVersion = iProfile.GetValueFrom(args, "ACMModuleFWVersion");
            ServiceVersionInfo.LocalExtCCAModuleFWVersion = iProfile.GetValueFrom(args, "ExtCCAModuleFWVersion");
            ServiceVersionInfo.LocalExtCCBModuleFWVersion = iProfile.GetValueFrom(args, "ExtCCBModuleFWVersion");
            ServiceVersionInfo.LocalExtCOAModuleFWVersion = iProfile.GetValueFrom(args, "ExtCOAModuleFWVersion");
            ServiceVersionInfo.LocalExtCOBModuleFWVersion = iProfile.GetValueFrom(args, "ExtCOBModuleFWVersion");

            ServiceVersionInfo.LocalEMModuleHWVersion = iProfile.GetValueFrom(args, "EMModuleHWVersion");
            ServiceVersionInfo.LocalESModuleHWVersion = iProfile.GetValueFrom(args, "ESModuleHWVersion");
            ServiceVersionInfo.LocalTMSModuleHWVersion = iProfile.GetValueFrom(args, "TMSModuleHWVersion");
            ServiceVersionInfo.LocalACMModuleHWVersion = iProfile.GetValueFrom(args, "ACMModuleHWVersion");
            ServiceVersionInfo.LocalExtCCAModuleHWVersion = iProfile.GetValueFrom(args, "ExtCCAModuleHWVersion");
            ServiceVersionInfo.LocalExtCCBModuleHWVersion = iProfile.GetValueFrom(args, "ExtCCBModuleHWVersion");
            ServiceVersionInfo.LocalExtCOAModuleHWVersion = iProfile.GetValueFrom(args, "ExtCOAModuleHWVersion");
            ServiceVersionInfo.LocalExtCOBModuleHWVersion = iProfile.GetValueFrom(args, "ExtCOBModuleHWVersion");

            // Example: an argument CDPAModuleResetType of 2 yields 2, and without the key the
            // value stays 0.
            CDPAModuleResetType = 0;
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "CDPAModuleResetType")))
                CDPAModuleResetType = int.Parse(iProfile.GetValueFrom(args, "CDPAModuleResetType"));

            CDPBModuleResetType = 0;
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "CDPBModuleResetType")))
                CDPBModuleResetType = int.Parse(iProfile.GetValueFrom(args, "CDPBModuleResetType"));

            // Defaults to 1 here, unlike CDPA, CDPB and ACM, which default to 0.
            ESModuleResetType = 1;
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "ESModuleResetType")))
                ESModuleResetType = int.Parse(iProfile.GetValueFrom(args, "ESModuleResetType"));
            EMModuleResetType = 1;
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "EMModuleResetType")))
                EMModuleResetType = int.Parse(iProfile.GetValueFrom(args, "EMModuleResetType"));
            TMSModuleResetType = 1;
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "TMSModuleResetType")))
                TMSModuleResetType = int.Parse(iProfile.GetValueFrom(args, "TMSModuleResetType"));
            ACMModuleResetType = 0;
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "ACMModuleResetType")))
                ACMModuleResetType = int.Parse(iProfile.GetValueFrom(args, "ACMModuleResetType"));
            ExtCCAModuleResetType = 1;
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "ExtCCAModuleResetType")))
                ExtCCAModuleResetType = int.Parse(iProfile.GetValueFrom(args, "ExtCCAModuleResetType"));
            ExtCCBModuleResetType = 1;
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "ExtCCBModuleResetType")))
                ExtCCBModuleResetType = int.Parse(iProfile.GetValueFrom(args, "ExtCCBModuleResetType"));
            ExtCOAModuleResetType = 1;
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "ExtCOAModuleResetType")))
                ExtCOAModuleResetType = int.Parse(iProfile.GetValueFrom(args, "ExtCOAModuleResetType"));
            ExtCOBModuleResetType = 1;
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "ExtCOBModuleResetType")))
                ExtCOBModuleResetType = int.Parse(iProfile.GetValueFrom(args, "ExtCOBModuleResetType"));

            UpdateType = iProfile.GetValueFrom(args, "UpdateType");
            RebootHardware = "True";
            AppUpdateResult = new UpdateResultInfo();

            CDPAModuleUpdateResult = new UpdateResultInfo();
            CDPBModuleUpdateResult = new UpdateResultInfo();

            ESModuleResult = new UpdateResultInfo();
            EMModuleResult = new UpdateResultInfo();
            TMSModuleResult = new UpdateResultInfo();
            ACMModuleResult = new UpdateResultInfo();
            ExtCCAModuleResult = new UpdateResultInfo();
            ExtCCBModuleResult = new UpdateResultInfo();
            ExtCOAModuleResult = new UpdateResultInfo();
            ExtCOBModuleResult = new UpdateResultInfo();

            Message = string.Empty;

            // A missing Update.ini is not an error; Options keeps the instance created at the
            // start of the constructor.
            try
            {
                if (File.Exists(string.Format("{0}/Update.ini", ServicePath)))
                {
                    FileStream fs = new FileStream(string.Format("{0}/Update.ini", ServicePath), FileMode.Open);
                    // Parses the whole file as JSON into UpdateOptions, replacing the default
                    // instance; the second argument is passed through as given.
                    Options = XmasCE.JSON.Converter.Deserialize<UpdateOptions>(fs, "_");
                    Log.WriteLine("UpdateInfo", "Update.ini parse success.");
                    fs.Close();
                }
            }
            catch (Exception exc)
            {
                // The failure is recorded rather than rethrown, so construction continues with
                // whatever Options holds at that point.
                Message = exc.Message;
            }

            //Comfirm whether config file have anyone value.
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "ShowResult")))
                Options.ShowResult = !iProfile.GetValueFrom(args, "ShowResult").Equals("False", StringComparison.OrdinalIgnoreCase);
            // Each override applies only when its key has a value. Any value other than "False",
            // compared case-insensitively, means true, so "false" disables the option while "0" or
            // "no" enable it. This key is read as NeedComfirm and sets NeedConfirm.
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "NeedComfirm")))
                Options.NeedConfirm = !iProfile.GetValueFrom(args, "NeedComfirm").Equals("False", StringComparison.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "MatchFirmware")))
                Options.MatchFirmware = !iProfile.GetValueFrom(args, "MatchFirmware").Equals("False", StringComparison.OrdinalIgnoreCase);
            // MatchFirmware and MatchHardware must be final before the next call consumes them.
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "MatchHardware")))
                Options.MatchHardware = !iProfile.GetValueFrom(args, "MatchHardware").Equals("False", StringComparison.OrdinalIgnoreCase);

            VersionInfo = VersionHelper.GetVersions(ServicePath, Options.MatchFirmware, Options.MatchHardware);
            // Each display flag keeps whatever GetVersions left unless its argument is present,
            // using the same "False" rule as the options.
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "IsEMInfoShow")))
            {
                VersionInfo.IsEMInfoShow = !iProfile.GetValueFrom(args, "IsEMInfoShow").Equals("False", StringComparison.OrdinalIgnoreCase);
            }

            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "IsESInfoShow")))
            {
                VersionInfo.IsESInfoShow = !iProfile.GetValueFrom(args, "IsESInfoShow").Equals("False", StringComparison.OrdinalIgnoreCase);
            }
            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "IsTMSInfoShow")))
            {
                VersionInfo.IsTMSInfoShow = !iProfile.GetValueFrom(args, "IsTMSInfoShow").Equals("False", StringComparison.OrdinalIgnoreCase);
            }

            if (!string.IsNullOrEmpty(iProfile.GetValueFrom(args, "IsACMInfoShow")))
            {
                VersionInfo.IsACMInfoShow = !iProfile.GetValueFrom(args, "IsACMInfoShow").Equals("False", StringComparison.OrdinalIgnoreCase);
            }

            // All directorie Path
            AppSystemPath = string.Format("{0}/system", RootPath);
            // Example: a RootPath of "/app" gives "/app/system" and "/app/userdata"; forward
            // slashes are used on every platform.
            AppUserDataPath = string.Format("{0}/userdata", RootPath);

            #region System.App and Application.app operation.
            // Example: with RootPath "/app", a current slot named A and a backup slot named B,
            // ApplicationStartup is "/app/A" and TargetApplicationStartup is "/app/B".
            ApplicationStartup = string.Format("{0}/{1}", RootPath, BootDll.GetSlotName(BootDll.GetCurrentSlotIndex()));
            TargetApplicationStartup = string.Format("{0}/{1}", RootPath, BootDll.GetSlotName(BootDll.GetBackupSlotIndex()));
            // Creating the backup slot here means constructing UpdateInfo touches the file system
            // and can throw on I/O errors.
            if (!Directory.Exists(TargetApplicationStartup)) Directory.CreateDirectory(TargetApplicationStartup);
            #endregion
            #region Check Firmware Result: StridApp Version Setting
            FullFileNameFirmwareCDPAMoule = string.Empty;

            #region Add support both CDP-A Board and CDP-B Board
            // The CDP-A path is copied only when IsCDPAModuleUpdate is true; otherwise it stays
            // empty.
            if (VersionInfo.IsCDPAModuleUpdate || VersionInfo.IsCDPAModuleUpdate)
                FullFileNameFirmwareCDPAMoule = VersionInfo.CDPAModuleFilePath;

            FullFileNameFirmwareCDPBMoule = string.Empty;
            if (VersionInfo.IsCDPBModuleUpdate || VersionInfo.IsCDPBModuleUpdate)
                FullFileNameFirmwareCDPBMoule = VersionInfo.CDPBModuleFilePath;

            #endregion

            #region EM Update setting
            FullFileNameFirmwareESMoule = string.Empty;
            if (VersionInfo.IsESModuleUpdate) FullFileNameFirmwareESMoule = VersionInfo.ESModuleFilePath;

            FullFileNameFirmwareEMMoule = string.Empty;
            if (VersionInfo.IsEMModuleUpdate) FullFileNameFirmwareEMMoule = VersionInfo.EMModuleFilePath;

            FullFileNameFirmwareTMSMoule = string.Empty;
            if (VersionInfo.IsTMSModuleUpdate) FullFileNameFirmwareTMSMoule = VersionInfo.TMSModuleFilePath;

            FullFileNameFirmwareACMMoule = string.Empty;
            if (VersionInfo.IsACMModuleUpdate) FullFileNameFirmwareACMMoule = VersionInfo.ACMModuleFilePath;

            // ExtCCA and ExtCCB both take the single ExtCCModuleFilePath, so when both flags are
            // set they point at the same file.
            FullFileNameFirmwareExtCCAMoule = string.Empty;
            if (VersionInfo.IsExtCCAModuleUpdate)
                FullFileNameFirmwareExtCCAMoule = VersionInfo.ExtCCModuleFilePath;
            FullFileNameFirmwareExtCCBMoule = string.Empty;
            if (VersionInfo.IsExtCCBModuleUpdate)
                FullFileNameFirmwareExtCCBMoule = VersionInfo.ExtCCModuleFilePath;

            // ExtCOA and ExtCOB likewise share ExtCOModuleFilePath.
            FullFileNameFirmwareExtCOAMoule = string.Empty;
            if (VersionInfo.IsExtCOAModuleUpdate)
                FullFileNameFirmwareExtCOAMoule = VersionInfo.ExtCOModuleFilePath;

            FullFileNameFirmwareExtCOBMoule = string.Empty;
            if (VersionInfo.IsExtCOBModuleUpdate)
                FullFileNameFirmwareExtCOBMoule = VersionInfo.ExtCOModuleFilePath;

            #endregion
            #endregion
        }
    }

    /// <summary>
    /// A mutable class. UpdateInfo holds references to these objects, so code handed one can set
    /// Code and Message in place.
    /// </summary>
    public class UpdateResultInfo
    {
        /// <summary>
        /// Stays None until Fail or Success is recorded.
        /// </summary>
        private UpdateResult code = UpdateResult.None;
        private ErrorMessage message;

        public UpdateResult Code
        {
            get { return code; }
            set { code = value; }
        }

        public ErrorMessage Message
        {
            get { return message; }
            set { message = value; }
        }
    }

    /// <summary>
    /// Parses version text into a category and integer parts. The operators compare those parts
    /// rather than the raw text.
    /// </summary>
    public class iVersion
    {
        #region Properties & Variables

        private string _Text = string.Empty;
        public string Text
        {
            get { return _Text; }
            set
            {
                // Setting Text first clears Category and Token. Text that is empty or does not
                // match therefore leaves Category empty and Token at length 0, and Major through
                // Revision return -1.
                _Text = value;
                _category = "";
                _token = new int[] { };

                if (string.IsNullOrEmpty(value)) { return; }

                Match m = Regex.Match(_Text, @"(?<1>^\S*)\s*V(?<2>\d+)\.(?<3>\d+)(\.(?<4>\d+))?(\.(?<5>\d+))?", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
                if (m.Success)
                {
                    _category = m.Groups[1].Value;
                    // After a match Token always has four slots. A slot whose optional group took
                    // no part gets an empty value and is parsed only if IsInteger accepts it;
                    // otherwise it keeps its default of 0.
                    _token = new int[4];
                    for (int i = 0; i < _token.Length; i++)
                    {
                        // With ExplicitCapture only group 0 and the five named groups exist, so
                        // Count - 2 is 4 and slot i always reads group i + 2.
                        if (i < m.Groups.Count - 2
                            && TextConverter.IsInteger(m.Groups[(i + 2)].Value))
                        {
                            _token[i] = int.Parse(m.Groups[(i + 2)].Value);
                        }
                    }
                }
            }
        }

        private string _category = string.Empty;
        public string Category
        {
            get { return _category; }
            private set { _category = value; }
        }

        /// <summary>
        /// Null only for an iVersion built by the (category, token) constructor with a null array;
        /// the other constructors go through Text, which always sets an array.
        /// </summary>
        private int[] _token = null;
        public int[] Token
        {
            get { return _token; }
        }

        /// <summary>
        /// Major, Minor, Build and Revision each return -1 when the array is null or too short for
        /// that index.
        /// </summary>
        public int Major
        {
            get
            {
                if (_token != null && _token.Length > 0)
                {
                    return _token[0];
                }
                return -1;
            }
        }

        public int Minor
        {
            get
            {
                if (_token != null && _token.Length > 1)
                {
                    return _token[1];
                }
                return -1;
            }
        }

        public int Build
        {
            get
            {
                if (_token != null && _token.Length > 2)
                {
                    return _token[2];
                }
                return -1;
            }
        }

        public int Revision
        {
            get
            {
                if (_token != null && _token.Length > 3)
                {
                    return _token[3];
                }
                return -1;
            }
        }


        /// <summary>
        /// A shared static instance parsed from "XXX V00.00", giving Category "XXX" and first two
        /// parts 0. The field is public and not readonly, and Text has a public setter, so a change
        /// to it is seen by every user.
        /// </summary>
        public static iVersion Default = new iVersion("XXX V00.00");

        #endregion

        #region Constructors

        public iVersion()
        {
            Text = string.Empty;
        }

        public iVersion(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Bypasses parsing. _Text stays empty, so ToString gives "N/A" and GetHashCode hashes the
        /// empty text. The caller's array is stored by reference and not copied.
        /// </summary>
        public iVersion(string category, int[] token)
        {
            Category = category;
            _token = token;
        }
        #endregion

        #region Overrides

        public override string ToString()
        {
            return string.IsNullOrEmpty(_Text) ? "N/A" : Text;
        }

        /// <summary>
        /// Hashes Text, while == compares Category and Token, so two versions that are equal under
        /// == can still hash differently when their text differs.
        /// </summary>
        public override int GetHashCode()
        {
            return Text.GetHashCode();
        }

        /// <summary>
        /// Uses object reference equality, so Equals is true only for the very same instance,
        /// unlike ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
        #endregion

        #region Methods

        public iVersion Clone()
        {
            // A shallow copy: the clone shares the original's Token array, so changing an element
            // through one is seen through the other.
            return (iVersion)MemberwiseClone();
        }

        #endregion

        #region Operator

        /// <summary>
        /// Two nulls are equal, and a single null is not. Otherwise Category must match by ordinal,
        /// case-sensitive comparison, the token arrays must have the same length, and every element
        /// must be equal.
        /// </summary>
        public static bool operator ==(iVersion v1, iVersion v2)
        {
            if (object.Equals(v1, null) || object.Equals(v2, null))
            {
                return object.Equals(v1, v2);
            }

            if (v1.Category == v2.Category
                && v1.Token.Length == v2.Token.Length)
            {
                for (int i = 0; i < v1.Token.Length; i++)
                {
                    if (v1.Token[i] != v2.Token[i])
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors ==, returning its negation in each case.
        /// </summary>
        public static bool operator !=(iVersion v1, iVersion v2)
        {
            if (object.Equals(v1, null) || object.Equals(v2, null))
            {
                return !object.Equals(v1, v2);
            }

            if (v1.Category == v2.Category
                && v1.Token.Length == v2.Token.Length)
            {
                for (int i = 0; i < v1.Token.Length; i++)
                {
                    if (v1.Token[i] != v2.Token[i])
                    {
                        return true;
                    }
                }
            }
            else
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks the parts from Major down, and the first differing part decides. Example:
        /// {1,2,0,0} &gt; {1,1,9,0} is true at index 1. A null operand, a different Category, a
        /// different token length, or equal versions all give false, so versions of different
        /// categories are neither &lt;, &gt; nor ==.
        /// </summary>
        public static bool operator >(iVersion v1, iVersion v2)
        {
            if (object.Equals(v1, null) || object.Equals(v2, null))
            {
                return false;
            }

            if (v1.Category == v2.Category
                && v1.Token.Length == v2.Token.Length)
            {
                for (int i = 0; i < v1.Token.Length; i++)
                {
                    if (v1.Token[i] > v2.Token[i])
                    {
                        return true;
                    }
                    else if (v1.Token[i] == v2.Token[i])
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The same walk as &gt; with the test reversed. Parts compare as integers, so {1,9,0,0}
        /// &lt; {1,10,0,0} is true.
        /// </summary>
        public static bool operator <(iVersion v1, iVersion v2)
        {
            if (object.Equals(v1, null) || object.Equals(v2, null))
            {
                return false;
            }

            if (v1.Category == v2.Category
                && v1.Token.Length == v2.Token.Length)
            {
                for (int i = 0; i < v1.Token.Length; i++)
                {
                    if (v1.Token[i] < v2.Token[i])
                    {
                        return true;
                    }
                    else if (v1.Token[i] == v2.Token[i])
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return false;
        }
        #endregion
    }


    /// <summary>
    /// 記錄本機目前版本資訊，及正在執行程式的路徑
    /// </summary>
    public class ServiceVersionInfo
    {
        /// <summary>
        /// update.service.exe 所在路徑
        /// </summary>
        public string ServicePath;
        /// <summary>
        /// The display flags start true, and UpdateInfo can turn each one off from its arguments.
        /// </summary>
        public bool IsESInfoShow = true;
        public bool IsEMInfoShow = true;
        public bool IsTMSInfoShow = true;
        public bool IsACMInfoShow = true;

        #region for AppFirmware upgrade

        public bool IsAppUpdate;
        public string AppVersion;

        /// <summary>
        /// 是否有可以執行升降的Module韌體
        /// </summary>
        public bool IsCDPAModuleUpdate;
        /// <summary>
        /// CDP-B mirrors CDP-A: its file path is copied into UpdateInfo only when this flag is set.
        /// </summary>
        public bool IsCDPBModuleUpdate;

        public string CDPAModuleFWVersion;
        public string CDPBModuleFWVersion;

        public string CDPAModuleFilePath;
        public string CDPBModuleFilePath;

        #endregion

        #region ES
        public bool IsESModuleUpdate;
        public string ESModuleFWVersion;
        public string ESModuleHWVersion;
        public string ESModuleFilePath;
        #endregion

        #region EM
        public bool IsEMModuleUpdate;
        public string EMModuleFWVersion;
        public string EMModuleHWVersion;
        public string EMModuleFilePath;
        #endregion


        #region TMS
        public bool IsTMSModuleUpdate;
        public string TMSModuleFWVersion;
        public string TMSModuleHWVersion;
        public string TMSModuleFilePath;

        #endregion

        #region ACM
        public bool IsACMModuleUpdate;
        public string ACMModuleFWVersion;
        public string ACMModuleHWVersion;
        public string ACMModuleFilePath;
        #endregion

        #region ExtCCA
        public bool IsExtCCAModuleUpdate;
        public string ExtCCAModuleFWVersion;
        public string ExtCCAModuleHWVersion;
        #endregion

        #region ExtCCB
        public bool IsExtCCBModuleUpdate;
        public string ExtCCBModuleFWVersion;
        public string ExtCCBModuleHWVersion;
        /// <summary>
        /// A single path serving both ExtCCA and ExtCCB; UpdateInfo copies it into both firmware
        /// paths.
        /// </summary>
        public string ExtCCModuleFilePath;
        #endregion

        #region ExtCOA
        public bool IsExtCOAModuleUpdate;
        public string ExtCOAModuleFWVersion;
        public string ExtCOAModuleHWVersion;
        #endregion

        #region ExtCOB
        public bool IsExtCOBModuleUpdate;
        public string ExtCOBModuleFWVersion;
        public string ExtCOBModuleHWVersion;
        /// <summary>
        /// A single path serving both ExtCOA and ExtCOB; UpdateInfo copies it into both firmware
        /// paths.
        /// </summary>
        public string ExtCOModuleFilePath;
        #endregion

        #region Alway get Local Versions

        /// <summary>
        /// Static, so one copy exists for the whole process, written by each UpdateInfo
        /// construction rather than by any instance.
        /// </summary>
        public static string LocalAppVersion;

        public static string LocalCDPAModuleVersion;

        public static string LocalCDPBModuleVersion;

        public static string LocalEMModuleFWVersion;
        public static string LocalEMModuleHWVersion;

        public static string LocalESModuleFWVersion;
        public static string LocalESModuleHWVersion;

        public static string LocalTMSModuleFWVersion;
        public static string LocalTMSModuleHWVersion;

        public static string LocalACMModuleFWVersion;
        public static string LocalACMModuleHWVersion;

        public static string LocalExtCCAModuleFWVersion;
        public static string LocalExtCCAModuleHWVersion;

        public static string LocalExtCCBModuleFWVersion;
        public static string LocalExtCCBModuleHWVersion;

        public static string LocalExtCOAModuleFWVersion;
        public static string LocalExtCOAModuleHWVersion;

        public static string LocalExtCOBModuleFWVersion;
        public static string LocalExtCOBModuleHWVersion;

        #endregion
    }


    public enum FileOptionMode
    {
        None = 0,
        CopyFile = 1,
        CopyDirectory = 2,
        DeleteFile = 3,
        DeleteDirectory = 4,
        /// <summary>
        /// The relative-path modes are numbered 10 above their counterparts: CopyFile 1 becomes 11
        /// and CopyDirectory 2 becomes 12.
        /// </summary>
        CopyFileRelativePath = 11,
        CopyDirectoryRelativePath = 12,
    }
}
