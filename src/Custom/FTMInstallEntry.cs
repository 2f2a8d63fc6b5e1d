/*
 * Holds one install record: CreateFTMInstallEntry fills it, and SetCurrentUserEntry and
 * SetFTMInstallEntry add the hashes and write it to the registry. The properties only store and
 * return values; nothing is validated.
 */
using System;

namespace FTM.Custom
{
    public class FTMInstallEntry
    {
        /// <summary>
        /// Run-type letters; F matches the default run type used when a product code is too short.
        /// </summary>
        public static string RunTypeFull = "F";
        public static string RunTypeStarter = "S";

        /// <summary>
        /// These three return fixed values and do not look at RunType or the hashes.
        /// </summary>
        public bool IsStarterEdition { get { return false; } }
        public bool IsFullEdition { get { return true; } }
        public bool AreKeysValid { get { return true; } }


        private string _userHash;
        private string _installHash;
        private string _productCode;
        private string _languageCode;
        private string _languageUICode;
        private string _sourceId;
        private string _runType;
        private int _daysRemaining;
        private DateTime _installDate;
        private bool _isRegistered;
        private string _exePath;
        private string _setupExePath;
        private bool _instrumentationOptIn;

        /// <summary>
        /// Set by SetFTMInstallEntry to the SHA-512 of ProductCode, SourceID, RunType and
        /// InstallDate ticks.
        /// </summary>
        public string InstallHash
        {
            get { return _installHash; }
            set { _installHash = value; }
        }

        /// <summary>
        /// Set by SetCurrentUserEntry to the SHA-512 of ProductCode and IsRegistered.
        /// </summary>
        public string UserHash
        {
            get { return _userHash; }
            set { _userHash = value; }
        }

        public string ProductCode
        {
            get { return _productCode; }
            set { _productCode = value; }
        }

        public string LanguageCode
        {
            get { return _languageCode; }
            set { _languageCode = value; }
        }

        public string LanguageUICode
        {
            get { return _languageUICode; }
            set { _languageUICode = value; }
        }


        public string SourceID
        {
            get { return _sourceId; }
            set { _sourceId = value; }
        }

        public string RunType
        {
            get { return _runType; }
            set { _runType = value; }
        }

        /// <summary>
        /// Parsed from the product code after its seventh character; 0 when that part is not a
        /// number.
        /// </summary>
        public int DaysRemaining
        {
            get { return _daysRemaining; }
            set { _daysRemaining = value; }
        }

        /// <summary>
        /// Written to the registry as a UTC FILETIME, while the install hash uses its Ticks.
        /// </summary>
        public DateTime InstallDate
        {
            get { return _installDate; }
            set { _installDate = value; }
        }

        public bool IsRegistered
        {
            get { return _isRegistered; }
            set { _isRegistered = value; }
        }

        public string ExePath
        {
            get { return _exePath; }
            set { _exePath = value; }
        }

        public string SetupExePath
        {
            get { return _setupExePath; }
            set { _setupExePath = value; }
        }

        public bool InstrumentationOptIn
        {
            get { return _instrumentationOptIn; }
            set { _instrumentationOptIn = value; }
        }
    }

}
