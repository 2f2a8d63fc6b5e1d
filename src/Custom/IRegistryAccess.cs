/*
 * Registry operations for the custom actions: one key stays open between OpenSubkey or
 * CreateSubkey and CloseKey, plus two helpers that write file-type classes and extension mappings.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;

namespace FTM.Custom
{
    [ComVisible(false)]
    public interface IRegistryAccess
    {
        void DeleteSubkey(RegistryHive key, RegistryView view, String subkey);
        /// <summary>
        /// Returns whether the subkey opened; Get and Set calls act on the key opened last.
        /// </summary>
        bool OpenSubkey(RegistryHive key, RegistryView view, String subkey);
        bool CreateSubkey(RegistryHive key, RegistryView view, String subkey);
        Object GetKeyValue(String keyName);
        Object GetKeyValue(String keyName, Object defaultValue);
        void SetKeyValue(String keyName, Object keyValue, RegistryValueKind valueKind);
        void CloseKey();

        void CreateFTMAssociation(
            string keyName,
            string openWith,
            string fileDescription = "",
            Session session = null);

        void SetAssociation(
            string extension,
            string keyName,
            Session session = null);

    }
}
