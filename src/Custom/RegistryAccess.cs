/*
 * Wraps Microsoft.Win32 registry calls behind IRegistryAccess. Each instance keeps one current
 * key: OpenSubkey (read-only) or CreateSubkey (writable) sets it, GetKeyValue and SetKeyValue act
 * on it, and CloseKey releases it. The association methods work on HKEY_CLASSES_ROOT and the
 * current user's Explorer settings directly, without that stored key.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Microsoft.Deployment.WindowsInstaller;

namespace FTM.Custom
{
    [ComVisible(false)]
    public static class RegistryAccessHelper
    {
        public static IRegistryAccess CreateInstance()
        {
            // Returns a new instance on every call, so callers never share the open-key state.
            return new RegistryAccess();
        }
    }

    [ComVisible(false)]
    public class RegistryAccess : IRegistryAccess
    {
        private RegistryKey _registryKey;

        public void DeleteSubkey(RegistryHive key, RegistryView view, String subkey)
        {
            //Delete the subkey
            using (RegistryKey rkRegistryKey = RegistryKey.OpenBaseKey(key, view))
            {
                // Removes the subkey and everything below it; throws if the subkey is absent.
                rkRegistryKey.DeleteSubKeyTree(subkey);
            }
        }

        public bool OpenSubkey(RegistryHive key, RegistryView view, String subkey)
        {
            // The one-argument OpenSubKey opens read-only, so SetKeyValue after this call fails; a
            // missing key leaves the field null and returns false.
            _registryKey = RegistryKey.OpenBaseKey(key, view).OpenSubKey(subkey);
            return _registryKey != null;
        }

        public bool CreateSubkey(RegistryHive key, RegistryView view, String subkey)
        {
            // Creates the key if needed and opens it writable.
            _registryKey = RegistryKey.OpenBaseKey(key, view).CreateSubKey(subkey);
            return _registryKey != null;
        }

        public Object GetKeyValue(String keyName)
        {
            // Returns null for a missing value and throws if no key is open.
            return _registryKey.GetValue(keyName);
        }

        public Object GetKeyValue(String keyName, Object defaultValue)
        {
            return _registryKey.GetValue(keyName, defaultValue);
        }

        public void SetKeyValue(String keyName, Object keyValue, RegistryValueKind valueKind)
        {
            _registryKey.SetValue(keyName, keyValue, valueKind);
        }

        public void CloseKey()
        {
            // Does nothing when no key is open; the field keeps the closed key, so Open or Create
            // must come before the next Get or Set.
            _registryKey?.Close();
            _registryKey?.Dispose();
        }

        public void CreateFTMAssociation(
            string keyName,
            string openWith,
            string fileDescription = "",
            Session session = null)
        {
            RegistryKey pKey = null;
            RegistryKey shell = null;

            try
            {
                session?.Log($"Create FTM association for {keyName} with values {openWith}, {fileDescription}");

                // Writes the description as the default value, DefaultIcon as "exe",0 and
                // Shell\open\command as "exe" "%1", so the opened file arrives quoted as the first
                // argument.
                pKey = Registry.ClassesRoot.CreateSubKey(keyName);

                session?.Log($"Created key for {keyName}");

                pKey.SetValue("", fileDescription);

                using (var icon = pKey.CreateSubKey("DefaultIcon"))
                    icon.SetValue("", "\"" + openWith + "\",0");
                shell = pKey.CreateSubKey("Shell");

                using (var open = shell.CreateSubKey("open"))
                using (var command = open.CreateSubKey("command"))
                    command.SetValue("", "\"" + openWith + "\" \"%1\"");

                session?.Log($"Set key for {keyName}");
            }
            catch
            {
                session?.Log($"Fail create accosiation for {keyName}");
            }
            finally
            {
                // Both keys are closed even after a failure; the using blocks have already closed
                // the icon, open and command keys.
                pKey?.Close();
                shell?.Close();
            }

        }

        public void SetAssociation(
            string extension,
            string keyName,
            Session session = null)
        {
            RegistryKey pKey = null;
            RegistryKey fileExtsKey = null;

            try
            {
                session?.Log($"Create association for {extension} with value {keyName}");

                // Points the extension at the class key, e.g. .ftm to FTM.File2019.
                pKey = Registry.ClassesRoot.CreateSubKey(extension);
                pKey.SetValue("", keyName);

                session?.Log($"Created for {keyName}");

                //Delete the key instead of trying to change it
                fileExtsKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + extension, true);
                fileExtsKey?.DeleteSubKey("UserChoice", false);
            }
            catch
            {
                session?.Log($"Fail accosiat for {extension} with key {keyName}");
            }
            finally
            {
                if (pKey != null)
                    pKey.Close();

                if (fileExtsKey != null)
                    fileExtsKey.Close();
            }

        }

        /// <summary>
        /// Reads the command line stored under keyRootName\Shell\Open\Command; returns false with a
        /// null path when that key is missing.
        /// </summary>
        public bool GetExecutePathAssociated(string keyRootName, out string executePath)
        {
            executePath = null;
            bool result = OpenSubkey(RegistryHive.ClassesRoot,
                                        RegistryView.Registry32,
                                        string.Join("\\", new[] { keyRootName, "Shell", "Open", "Command" }));

            if (result)
            {
                executePath = GetKeyValue("")?.ToString();
                CloseKey();
            }

            return result;

        }

        /// <summary>
        /// Returns the class name the extension points to, or false when the extension key is
        /// missing; value stays null when the key has no default value.
        /// </summary>
        public bool GetExtensionAssociation(string extension, out string value)
        {
            value = null;
            var result = OpenSubkey(
                RegistryHive.ClassesRoot,
                RegistryView.Registry32,
                extension);

            if (result)
            {
                value = GetKeyValue("")?.ToString();
                CloseKey();
            }

            return result;
        }
    }
}
