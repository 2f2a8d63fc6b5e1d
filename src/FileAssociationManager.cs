/*
 * Registers the .ftm, .ftmb and .ftms file types for one executable. Associate creates a registry
 * access object and keeps it in a static field. For each FtmExtensions entry it writes the class
 * key with its icon and open command, then points the extension at that class. Exceptions are
 * swallowed, so associations never fail the install.
 */
using FTM.Custom;
using System;
using Microsoft.Deployment.WindowsInstaller;

namespace FTM
{
    class FileAssociationManager
    {
        private static IRegistryAccess _registryAccess;

        public static readonly string DefaultFtmKeyName = "FTM.File2019";

        /// <summary>
        /// Each entry pairs an extension with its class key and description; Associate registers
        /// every entry listed here.
        /// </summary>
        public static readonly AccosiationInfo[] FtmExtensions =
        {
            new AccosiationInfo
            {
                Extention = ".ftm",
                FtmKey = DefaultFtmKeyName,
                ProgName = "FTM Family File 2019"
            },
            new AccosiationInfo
            {
                Extention = ".ftmb",
                FtmKey = "FTMB.File2019",
                ProgName = "FTM Backup File 2019"
            },
            new AccosiationInfo
            {
                Extention = ".ftms",
                FtmKey = "FTMS.File2019",
                ProgName = "FTM Story File 2019"
            }
        };

        public static void Associate(string executablePath, Session session)
        {
            try
            {
                _registryAccess = RegistryAccessHelper.CreateInstance();

                // Both calls catch their own errors, so one failing extension does not stop the
                // others.
                foreach (var ftmExtention in FtmExtensions)
                {
                    SetAssociation(session, ftmExtention.Extention, executablePath, ftmExtention.ProgName, ftmExtention.FtmKey);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Create association
        /// </summary>
        /// <param name="session">Installer session used for logging</param>
        /// <param name="extension">Extension to match</param>
        /// <param name="executablePath">Application which handles the extension</param>
        /// <param name="productName">Description</param>
        /// <param name="ftmKeyName">Key name of Class</param>
        private static void SetAssociation(Session session, string extension, string executablePath, string productName, string ftmKeyName)
        {
            // The class key is written before the extension is pointed at it.
            _registryAccess.CreateFTMAssociation(ftmKeyName, executablePath, productName, session);
            _registryAccess.SetAssociation(extension, ftmKeyName, session);
        }
    }

    public class AccosiationInfo
    {
        public string Extention { get; set; }

        public string FtmKey { get; set; }

        public string ProgName { get; set; }
    }
}
