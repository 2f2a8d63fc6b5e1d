/*
 * Windows Installer custom actions that record an install in the registry, remove that record, and
 * register file associations. FTMPRDBinProcess reads earlier language codes from older Run Options
 * keys. It then calls FTMPRDBinProcessUninstall to clear this version's keys, parses the source ID
 * into an FTMInstallEntry and passes it to SetFTMInstallEntry. That method writes an HKCU entry
 * and then an HKLM entry, each with a SHA-512 hex hash as the key's default value. Every registry
 * access goes through a fresh IRegistryAccess, and version key names come from GetAppVersion
 * applied to the four-part BuildNumber in CustomActionData.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

namespace FTM.Custom
{
    public class CustomActions
    {
        /// <summary>
        /// Fixed 22.0 Run Options path, used as the last fallback when no version-specific key
        /// holds a language code; {0} is the company key under SOFTWARE.
        /// </summary>
        private static string FTMCheckRunOptionsKeyFormat = @"SOFTWARE\{0}\Family Tree Maker\22.0\Run Options";
        /// <summary>
        /// {0} is a GetAppVersion result such as 24.0.BETA; SetFTMInstallEntry writes under this
        /// key in both HKLM and HKCU.
        /// </summary>
        private static string FTMSubKeyFormat = @"SOFTWARE\Software GarriVik\Family Tree Maker\{0}\Run Options";
        /// <summary>
        /// Parent of the Run Options key; the uninstall action deletes this whole tree, so every
        /// subkey of the version key goes with it.
        /// </summary>
        private static string FTMSubKeyDeleteFormat = @"SOFTWARE\Software GarriVik\Family Tree Maker\{0}";

        /// <summary>
        /// {0} is the company key and {1} a GetAppVersion result; used to read language codes and
        /// the install location.
        /// </summary>
        private static string FTMCheckRunOptionsVersionKeyFormat = @"SOFTWARE\{0}\Family Tree Maker\{1}\Run Options";

        /// <summary>
        /// Joined to the install folder both to read the assembly version and to build the
        /// association target.
        /// </summary>
        private static string AppFileName = "FTM.exe";

        private static string AutoPatchSubKey = @"SOFTWARE\PocketSoft\RTPatch\AutoRTPatch\Client\{0}";

        private static string SourceIDKey = "Source";
        private static string ProductCodeKey = "Code";
        private static string LanguageCodeKey = "LCode";
        private static string LanguageUICodeKey = "LUICode";
        private static string InstallDateKey = "IDate";
        private static string RunTypeKey = "Type";
        private static string DaysRemainingKey = "DRem";
        private static string IsRegisteredKey = "AlRe";
        private static string ExePathKey = "ExePath";
        private static string SetupExePathKey = "SetupExe";
        private static string InstallLocationKey = "InstallLocation";
        private static string InstrumentationOptInKey = "Instrumentation";

        /// <summary>
        /// Used when CustomActionData has no SourceID; at nine characters it splits into source
        /// 000000, run type F and 0 days in CreateFTMInstallEntry.
        /// </summary>
        private static string ProductCodeDefault = "000000F00";
        private static string LanguageCodeDefault = "1033";
        private static string SourceIDDefault = "000000";
        private static string RunTypeDefault = "F";
        private static bool IsRegisteredDefault = false;
        private static int DaysRemainingDefault = 0;
        private static DateTime InstallDateDefault = new DateTime(1999, 12, 31);

        /// <summary>
        /// Deferred action that reads BuildNumber, UILanguage, Language, SourceID, ApplicationPath,
        /// InstrumentationOptIn, FTMProductCode and IsFTMUpdate from CustomActionData. Earlier
        /// language codes are read before the uninstall step because that step deletes this
        /// version's key, which is the first place they are looked up.
        /// </summary>
        [CustomAction]
        public static ActionResult FTMPRDBinProcess(Session session)
        {
            session.Log("Begin FTMPRDBinProcess");


            string appVersion = session.CustomActionData["BuildNumber"];
            // BuildNumber must have at least four dot parts; otherwise GetAppVersion throws, and
            // these two calls sit outside the try, so the exception leaves the action.
            string prevLangCode = GetLangCodeFromRegistry(appVersion);
            string prevLangUICode = GetUILangCodeFromRegistry(appVersion);
            // Clears the HKLM and HKCU keys for this version so the entry written below starts
            // fresh; its result is ignored, since it returns Success on every path.
            FTMPRDBinProcessUninstall(session);

            try
            {
                string uiLanguage = session.CustomActionData["UILanguage"];
                string language = session.CustomActionData["Language"];
                string sourceId = session.CustomActionData["SourceID"];
                if (string.IsNullOrEmpty(sourceId))
                {
                    sourceId = ProductCodeDefault;
                }

                string setupExePath = session.CustomActionData["ApplicationPath"];
                // An empty ApplicationPath makes Substring(-1) throw, which the outer catch turns
                // into Failure; otherwise a trailing backslash is ensured, e.g. C:\FTM becomes
                // C:\FTM\.
                if (!setupExePath.Substring(setupExePath.Length - 1).Equals("\\"))
                {
                    setupExePath += "\\";
                }

                string instrumentationOptInStr = session.CustomActionData["InstrumentationOptIn"];
                string ftmProductCode = session.CustomActionData["FTMProductCode"];
                string isFTMUpdateStr = session.CustomActionData["IsFTMUpdate"];

                // On an update (IsFTMUpdate is 1), a language code found in the registry overrides
                // the one passed in; an empty registry result keeps the passed value.
                string useLanguage = language;
                if (!string.IsNullOrEmpty(isFTMUpdateStr)
                    && isFTMUpdateStr.Equals("1")
                    && !string.IsNullOrEmpty(prevLangCode))
                {
                    useLanguage = prevLangCode;
                }

                string useLanguageUI = uiLanguage;
                if (!string.IsNullOrEmpty(isFTMUpdateStr)
                    && isFTMUpdateStr.Equals("1")
                    && !string.IsNullOrEmpty(prevLangUICode))
                {
                    useLanguageUI = prevLangUICode;
                }


                string appVersionStr = string.Empty;

                if (!string.IsNullOrEmpty(ftmProductCode))
                {
                    string rtpathsubkey = string.Format(AutoPatchSubKey, ftmProductCode);
                }


                try
                {
                    // A missing file or one without assembly metadata leaves appVersionStr empty
                    // and is only logged, so the action still goes on.
                    if (File.Exists(setupExePath + AppFileName))
                    {
                        AssemblyName an = AssemblyName.GetAssemblyName(setupExePath + AppFileName);
                        appVersionStr = an.Version.ToString();
                    }
                }
                catch
                {
                    session.Log("Failed GetAppVersion");

                }

                // A null InstrumentationOptIn throws here and the action returns Failure; any
                // value other than 1 means no opt-in. The source ID is passed as productCode and
                // split there.
                CreateFTMInstallEntry(sourceId, useLanguage, useLanguageUI, setupExePath + AppFileName, setupExePath, instrumentationOptInStr.Equals("1"), session, appVersion);

                session.Log("Success FTMPRDBinProcess");
                return ActionResult.Success;
            }
            catch
            {
                session.Log("Failed FTMPRDBinProcess");

                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Looks in this version's Run Options key, then in the fixed 22.0 key under Software
        /// GarriVik, then under Ancestry.com; returns empty if none has the value.
        /// </summary>
        private static string GetUILangCodeFromRegistry(string appVersion)
        {
            string fTMLangCodes = string.Empty;

            fTMLangCodes = GetUILangCodeFromVersionKey("Software GarriVik", appVersion);

            if (string.IsNullOrEmpty(fTMLangCodes))
            {
                fTMLangCodes = GetUILangCodeFromRegistryFormated("Software GarriVik");
            }

            if (string.IsNullOrEmpty(fTMLangCodes))
            {
                fTMLangCodes = GetUILangCodeFromRegistryFormated("Ancestry.com");
            }

            return fTMLangCodes;
        }

        /// <summary>
        /// A missing key (no key is left open, so GetKeyValue throws) or a missing value (ToString
        /// on null throws) yields an empty string.
        /// </summary>
        private static string GetUILangCodeFromVersionKey(string keyInLocalMachine, string appVersion)
        {
            string fTMLangCodes = string.Empty;

            var fTMSubKey = string.Format(FTMCheckRunOptionsVersionKeyFormat, keyInLocalMachine, GetAppVersion(appVersion));

            try
            {
                var registry = RegistryAccessHelper.CreateInstance();
                registry.OpenSubkey(RegistryHive.LocalMachine, RegistryView.Registry32, fTMSubKey);

                fTMLangCodes = registry.GetKeyValue(LanguageUICodeKey).ToString();

                registry.CloseKey();
            }
            catch
            {
                fTMLangCodes = string.Empty;
            }

            return fTMLangCodes;
        }

        /// <summary>
        /// Same read as GetUILangCodeFromVersionKey but against the fixed 22.0 path, so no build
        /// number is involved.
        /// </summary>
        private static string GetUILangCodeFromRegistryFormated(string keyInLocalMachine)
        {
            string fTMLangCodes = string.Empty;

            var fTMSubKey = string.Format(FTMCheckRunOptionsKeyFormat, keyInLocalMachine);

            try
            {
                var registry = RegistryAccessHelper.CreateInstance();
                registry.OpenSubkey(RegistryHive.LocalMachine, RegistryView.Registry32, fTMSubKey);

                fTMLangCodes = registry.GetKeyValue(LanguageUICodeKey).ToString();

                registry.CloseKey();
            }
            catch
            {
                fTMLangCodes = string.Empty;
            }

            return fTMLangCodes;
        }

        /// <summary>
        /// Tries this build's key, then 24.0.BETA and 23.0.BETA, then the fixed 22.0 key under
        /// Software GarriVik, then under Ancestry.com; the first non-empty code wins.
        /// </summary>
        private static string GetLangCodeFromRegistry(string appVersion)
        {
            string fTMLangCodes = string.Empty;

            fTMLangCodes = GetLangCodeFromVersionKey("Software GarriVik", appVersion);

            if (string.IsNullOrEmpty(fTMLangCodes))
            {
                fTMLangCodes = GetLangCodeFromVersionKey("Software GarriVik", "24.0.0.0");
            }

            if (string.IsNullOrEmpty(fTMLangCodes))
            {
                fTMLangCodes = GetLangCodeFromVersionKey("Software GarriVik", "23.0.3.0");
            }

            if (string.IsNullOrEmpty(fTMLangCodes))
            {
                fTMLangCodes = GetLangCodeFromRegistryFormated("Software GarriVik");
            }

            if (string.IsNullOrEmpty(fTMLangCodes))
            {
                fTMLangCodes = GetLangCodeFromRegistryFormated("Ancestry.com");
            }


            return fTMLangCodes;
        }

        /// <summary>
        /// Failures after the key path is built return empty, but a malformed appVersion throws
        /// from GetAppVersion before the try.
        /// </summary>
        private static string GetLangCodeFromVersionKey(string keyInLocalMachine, string appVersion)
        {
            string fTMLangCodes = string.Empty;

            var fTMSubKey = string.Format(FTMCheckRunOptionsVersionKeyFormat, keyInLocalMachine, GetAppVersion(appVersion));

            try
            {
                var registry = RegistryAccessHelper.CreateInstance();
                registry.OpenSubkey(RegistryHive.LocalMachine, RegistryView.Registry32, fTMSubKey);

                fTMLangCodes = registry.GetKeyValue(LanguageCodeKey).ToString();

                registry.CloseKey();
            }
            catch
            {
                fTMLangCodes = string.Empty;
            }

            return fTMLangCodes;
        }

        /// <summary>
        /// Fixed-path counterpart of GetLangCodeFromVersionKey; every failure returns an empty
        /// string.
        /// </summary>
        private static string GetLangCodeFromRegistryFormated(string keyInLocalMachine)
        {
            string fTMLangCodes = string.Empty;

            var fTMSubKey = string.Format(FTMCheckRunOptionsKeyFormat, keyInLocalMachine);

            try
            {
                var registry = RegistryAccessHelper.CreateInstance();
                registry.OpenSubkey(RegistryHive.LocalMachine, RegistryView.Registry32, fTMSubKey);

                fTMLangCodes = registry.GetKeyValue(LanguageCodeKey).ToString();

                registry.CloseKey();
            }
            catch
            {
                fTMLangCodes = string.Empty;
            }

            return fTMLangCodes;
        }

        /// <summary>
        /// Create the FTM Install Registry entries
        /// </summary>
        /// <param name="productCode">The full product code as it will be shown</param>
        /// <param name="languageCode">The language code for the product</param>
        /// <param name="exePath">The path to the executable</param>
        /// <param name="instrumentationOptIn">Did they opt in</param>
        private static void CreateFTMInstallEntry(string productCode, string languageCode, string languageUICode, string exePath, string setupExePath, bool instrumentationOptIn, Session session, string appVersion)
        {
            string sourceId = SourceIDDefault;
            string runType = RunTypeDefault;
            int daysRemaining = DaysRemainingDefault;
            bool isRegistered = IsRegisteredDefault;

            // Missing codes default to 1033; the UI code falls back to the same default as the
            // content language.
            if (string.IsNullOrEmpty(languageCode))
            {
                languageCode = LanguageCodeDefault;
            }

            if (string.IsNullOrEmpty(languageUICode))
            {
                languageUICode = LanguageCodeDefault;
            }

            // Codes longer than seven characters split into a six-character source ID, a
            // one-character run type and a numeric tail, e.g. 123456F30 gives 123456, F and 30.
            // Shorter or empty codes are rebuilt from the defaults.
            if (!string.IsNullOrEmpty(productCode) && productCode.Length > 7)
            {
                sourceId = productCode.Substring(0, 6);
                runType = productCode.Substring(6, 1);
                try
                {
                    // A non-numeric tail, as in 123456FAB, sets the days to 0 but keeps the given
                    // product code unchanged.
                    daysRemaining = Convert.ToInt32(productCode.Substring(7));
                }
                catch (Exception)
                {
                    daysRemaining = DaysRemainingDefault;
                }
            }
            else
            {
                // The 00 format pads the days to two digits, giving 000000F00 from the defaults.
                productCode = $"{sourceId}{runType}{daysRemaining:00}";
            }

            // IsRegistered is always false here; InstallDate is the current UTC time and also
            // feeds the install hash.
            FTMInstallEntry fte = new FTMInstallEntry
            {
                ProductCode = productCode,
                LanguageCode = languageCode,
                LanguageUICode = languageUICode,
                SourceID = sourceId,
                RunType = runType,
                DaysRemaining = daysRemaining,
                InstallDate = DateTime.UtcNow,
                IsRegistered = isRegistered,
                SetupExePath = setupExePath,
                ExePath = exePath,
                InstrumentationOptIn = instrumentationOptIn
            };

            // Target is SOFTWARE\Software GarriVik\Family Tree Maker\<major>.<minor>.BETA\Run
            // Options in both hives.
            SetFTMInstallEntry(fte, session, GetKeyFromAppVersion(FTMSubKeyFormat, appVersion));

        }

        /// <summary>
        /// True only when the subkey opens in the 32-bit HKLM view; any exception gives false.
        /// </summary>
        private static bool IsKeyExists(string fTMSubKey)
        {
            bool isExists = false;
            try
            {
                var registry = RegistryAccessHelper.CreateInstance();
                isExists = registry.OpenSubkey(RegistryHive.LocalMachine, RegistryView.Registry32, fTMSubKey);
                registry.CloseKey();
            }
            catch
            {

            }

            return isExists;
        }

        /// <summary>
        /// Set the FTM Install Guide registry entries we need
        /// </summary>
        /// <param name="fte">Entry Object to add</param>
        private static void SetFTMInstallEntry(FTMInstallEntry fte, Session session, string ftmSubKey)
        {

            // The HKCU entry is written first; it sets UserHash on the same object and returns it.
            fte = SetCurrentUserEntry(fte, session, ftmSubKey);

            // Input is ProductCode|SourceID|RunType|Ticks, e.g. 000000F00|000000|F|<ticks>. IDate
            // below is stored as a FILETIME, which differs from Ticks by the 1601 epoch offset, so
            // the Ticks must be recovered from it before this hash can be rebuilt.
            string strHash = GetSHA512(string.Format("{0}|{1}|{2}|{3}",
                        fte.ProductCode, fte.SourceID, fte.RunType, fte.InstallDate.Ticks));
            fte.InstallHash = strHash;

            try
            {
                var registry = RegistryAccessHelper.CreateInstance();
                // CreateSubkey opens the key writable, which the SetKeyValue calls need; a failure
                // in any write skips the remaining writes and is only logged.
                registry.CreateSubkey(RegistryHive.LocalMachine, RegistryView.Registry32, ftmSubKey);
                registry.SetKeyValue(SourceIDKey, fte.SourceID, RegistryValueKind.String);
                registry.SetKeyValue(RunTypeKey, fte.RunType, RegistryValueKind.String);
                registry.SetKeyValue(ProductCodeKey, fte.ProductCode, RegistryValueKind.String);
                registry.SetKeyValue(LanguageCodeKey, fte.LanguageCode, RegistryValueKind.String);
                registry.SetKeyValue(LanguageUICodeKey, fte.LanguageUICode, RegistryValueKind.String);
                registry.SetKeyValue(InstallDateKey, fte.InstallDate.ToFileTimeUtc(), RegistryValueKind.QWord);
                registry.SetKeyValue(DaysRemainingKey, fte.DaysRemaining, RegistryValueKind.DWord);
                registry.SetKeyValue(ExePathKey, fte.ExePath, RegistryValueKind.String);
                registry.SetKeyValue(SetupExePathKey, string.Empty, RegistryValueKind.String);
                registry.SetKeyValue(InstallLocationKey, fte.SetupExePath, RegistryValueKind.String);
                // A null name targets the key's default value, which holds the 128-character hex
                // hash as ASCII bytes.
                registry.SetKeyValue(null, Encoding.ASCII.GetBytes(strHash), RegistryValueKind.Binary);
                registry.CloseKey();
                session.Log("Success SetLocalMashineUserEntry");
            }
            catch
            {
                session.Log("Failed SetLocalMashineUserEntry");
            }
        }

        private static FTMInstallEntry SetCurrentUserEntry(FTMInstallEntry fte, Session session, string ftmSubKey)
        {
            // Input is ProductCode|IsRegistered, with the bool rendered as True or False, e.g.
            // 000000F00|False.
            string strHash = GetSHA512(string.Format("{0}|{1}",
                        fte.ProductCode, fte.IsRegistered));
            fte.UserHash = strHash;

            try
            {
                var registry = RegistryAccessHelper.CreateInstance();
                registry.CreateSubkey(RegistryHive.CurrentUser, RegistryView.Registry32, ftmSubKey);
                // Booleans are stored as DWORD 0 or 1.
                registry.SetKeyValue(IsRegisteredKey, Convert.ToInt32(fte.IsRegistered), RegistryValueKind.DWord);
                registry.SetKeyValue(null, Encoding.ASCII.GetBytes(strHash), RegistryValueKind.Binary);
                registry.SetKeyValue(InstrumentationOptInKey, Convert.ToInt32(fte.InstrumentationOptIn), RegistryValueKind.DWord);
                registry.CloseKey();
                session.Log("Success SetCurrentUserEntry");
            }
            catch
            {
                session.Log("Failed SetCurrentUserEntry");
            }
            // Returned even when the writes failed, so the caller still builds and writes the HKLM
            // entry.
            return fte;

        }

        /// <summary>
        /// Hashes the UTF-16 little-endian bytes of the text and returns 128 lowercase hex
        /// characters, two per byte.
        /// </summary>
        private static string GetSHA512(string strPlain)
        {
            //HASH
            UnicodeEncoding UE = new UnicodeEncoding();
            byte[] hashValue;
            byte[] message = UE.GetBytes(strPlain);

            var sha512 = new SHA512CryptoServiceProvider();
            string hex = "";

            hashValue = sha512.ComputeHash(message);
            foreach (byte x in hashValue)
            {
                hex += String.Format("{0:x2}", x);
            }
            return (hex);
        }

        /// <summary>
        /// Same input encoding and hex output as GetSHA512, computed with the managed SHA-512
        /// class.
        /// </summary>
        private static string GetSHA512_OLD(string strPlain)
        {
            //HASH
            UnicodeEncoding UE = new UnicodeEncoding();
            byte[] hashValue;
            byte[] message = UE.GetBytes(strPlain);

            var sha512 = new SHA512Managed();
            string hex = "";

            hashValue = sha512.ComputeHash(message);
            foreach (byte x in hashValue)
            {
                hex += String.Format("{0:x2}", x);
            }
            return (hex);
        }

        /// <summary>
        /// Call on uninstall to remove the Install Guide registry entries
        /// </summary>
        [CustomAction]
        public static ActionResult FTMPRDBinProcessUninstall(Session session)
        {
            session.Log("Begin FTMPRDBinProcessUninstall");

            try
            {

                // A malformed BuildNumber throws from GetAppVersion and lands in the outer catch,
                // which still returns Success.
                string appVersion = session.CustomActionData["BuildNumber"];

                var registry = RegistryAccessHelper.CreateInstance();
                try
                {
                    // DeleteSubKeyTree throws when the key is absent, so a first install logs Fail
                    // here; the separate try still lets the HKCU delete run.
                    registry.DeleteSubkey(RegistryHive.LocalMachine, RegistryView.Registry32, GetKeyFromAppVersion(FTMSubKeyDeleteFormat, appVersion));

                    session.Log("Success FTMPRDBinProcessUninstall HKLM");
                }
                catch
                {
                    session.Log("Fail FTMPRDBinProcessUninstall HKLM");
                }

                try
                {
                    registry.DeleteSubkey(RegistryHive.CurrentUser, RegistryView.Registry32, GetKeyFromAppVersion(FTMSubKeyDeleteFormat, appVersion));

                    session.Log("Success FTMPRDBinProcessUninstall HKCU");
                }
                catch
                {
                    session.Log("Fail FTMPRDBinProcessUninstall HKCU");
                }

                // Success is returned on every path, so removal problems never stop the installer.
                return ActionResult.Success;
            }
            catch
            {
                session.Log("Failed FTMPRDBinProcessUninstall");
                return ActionResult.Success;
            }
        }

        /// <summary>
        /// RUN FTM fix association action
        /// </summary>
        [CustomAction]
        public static ActionResult FTMFixAssociations(Session session)
        {
            try
            {
                session.Log("Start fix associations");

                // Prefers a 23.1 install; 23.0 is tried only when 23.1 has no InstallLocation or
                // no FTM.exe there. Errors are logged and the action still returns Success.
                var installPath = GetInstallPath("23.1");

                if (!string.IsNullOrEmpty(installPath) && TryGetExePath(installPath, out var exePath))
                {
                    session.Log($"InstallPath 23.1: {installPath}");
                    SetAssociation(exePath, session);
                }
                else
                {
                    installPath = GetInstallPath("23.0");

                    if (!string.IsNullOrEmpty(installPath) && TryGetExePath(installPath, out exePath))
                    {
                        session.Log($"InstallPath 23.0: {installPath}");
                        SetAssociation(exePath, session);
                    }
                    else
                    {
                        session.Log("FTM install path not found");
                    }
                }
            }
            catch
            {
                session.Log("Fail set file accosioation");
            }
            return ActionResult.Success;
        }

        private static bool TryGetExePath(string installPath, out string exePath)
        {
            // exePath is set even when the file is missing; only the return value says whether it
            // exists.
            exePath = Path.Combine(installPath, AppFileName);

            return new FileInfo(exePath).Exists;
        }

        private static void SetAssociation(string exePath, Session session)
        {
            FileAssociationManager.Associate(exePath, session);
        }

        private static string GetInstallPath(string appVersion)
        {
            string fTMInstallPath = string.Empty;

            var fTMSubKey = string.Format(FTMCheckRunOptionsVersionKeyFormat, "Software GarriVik", GetAppVersion(appVersion + ".0.0"));

            try
            {
                var registry = RegistryAccessHelper.CreateInstance();
                registry.OpenSubkey(RegistryHive.LocalMachine, RegistryView.Registry32, fTMSubKey);

                fTMInstallPath = registry.GetKeyValue(InstallLocationKey).ToString();

                registry.CloseKey();
            }
            catch
            {
                fTMInstallPath = string.Empty;
            }

            return fTMInstallPath;
        }

        /// <summary>
        /// Example: FTMSubKeyDeleteFormat with 24.0.1234.0 gives SOFTWARE\Software GarriVik\Family
        /// Tree Maker\24.0.BETA.
        /// </summary>
        private static string GetKeyFromAppVersion(string subKeyFormat, string appVersion)
        {
            return string.Format(subKeyFormat, GetAppVersion(appVersion));
            
        }

        private static string GetAppVersion(string appVersion)
        {
            // Keeps the first two dot parts and appends BETA, so 24.0.1234.0 becomes 24.0.BETA;
            // fewer than four parts throws ArgumentException, and a null appVersion throws on
            // Split.
            var items = appVersion.Split('.');
            if (items.Length < 4)
            {
                throw new ArgumentException($"Illegal appVersion - {appVersion} - itemsCount - {items.Length}");
            }

            return $"{items[0]}.{items[1]}.BETA";
        }

    }
}
