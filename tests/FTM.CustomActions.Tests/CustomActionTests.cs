/*
 * Runs the installer custom actions through MsiHost.RunAction with a CustomActionData string, then
 * checks the ActionResult and what the actions leave in the registry. xUnit builds a new instance
 * for every test, so the constructor gives each test machine and user hives without the 23.1 and
 * 23.0 version keys. InstallData supplies a full set of install values that tests override one at
 * a time, and MachineValue reads back the machine entry.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Xunit;

// The tests share one registry, so none runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FTM.CustomActions.Tests
{
    public class CustomActionTests
    {
        private const string VersionKey = @"SOFTWARE\Software GarriVik\Family Tree Maker\{0}.BETA";
        private static readonly string EntryKey = string.Format(VersionKey, "23.1") + @"\Run Options";
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "ftm-custom-actions");

        public CustomActionTests()
        {
            foreach (var version in new[] { "23.1", "23.0" })
            {
                // 23.0 is cleared too because one FixAssociations case installs under it, and a
                // leftover key would let a later test find an installed version.
                Registry.LocalMachine.DeleteSubKeyTree(string.Format(VersionKey, version), false);
                Registry.CurrentUser.DeleteSubKeyTree(string.Format(VersionKey, version), false);
            }
        }

        private static string InstallData(string sourceId = "123456T30", string language = "1036", string uiLanguage = "1031",
            string isUpdate = "0", string buildNumber = "23.1.0.100", string applicationPath = null)
        {
            // Gives semicolon-separated name=value pairs. A null applicationPath means Folder,
            // while an empty one is passed on as empty, and the doubled braces put single braces
            // around the product code.
            return $"BuildNumber={buildNumber};UILanguage={uiLanguage};Language={language};SourceID={sourceId};" +
                $"ApplicationPath={applicationPath ?? Folder};InstrumentationOptIn=1;" +
                $"FTMProductCode={{6F0E3C1A-2B4D-4E5F-8A9B-0C1D2E3F4A5B}};IsFTMUpdate={isUpdate}";
        }

        private static object MachineValue(string name)
        {
            // If the action wrote no machine entry, key is null and the test fails with a
            // NullReferenceException rather than an assertion.
            using (var key = Registry.LocalMachine.OpenSubKey(EntryKey))
            {
                return key.GetValue(name);
            }
        }

        [Fact]
        public void InstallWritesTheMachineAndUserEntries()
        {
            Assert.Equal(ActionResult.Success, MsiHost.MsiHost.RunAction("FTMPRDBinProcess", InstallData()));

            // The test expects SourceID split into its first six characters for Source, the
            // seventh for Type and the rest as a number for DRem, so 123456T30 gives 123456, T and
            // 30.
            Assert.Equal("123456T30", MachineValue("Code"));
            Assert.Equal("123456", MachineValue("Source"));
            Assert.Equal("T", MachineValue("Type"));
            Assert.Equal(30, MachineValue("DRem"));
            Assert.Equal("1036", MachineValue("LCode"));
            Assert.Equal("1031", MachineValue("LUICode"));
            Assert.Equal(Folder + "\\FTM.exe", MachineValue("ExePath"));
            Assert.Equal(Folder + "\\", MachineValue("InstallLocation"));
            // IDate is read as a 64-bit FILETIME in UTC and must lie within five minutes before
            // now.
            var installed = DateTime.FromFileTimeUtc((long)MachineValue("IDate"));
            Assert.InRange(DateTime.UtcNow - installed, TimeSpan.Zero, TimeSpan.FromMinutes(5));
            // The unnamed value is binary and must hold 128 lowercase hex digits in ASCII.
            Assert.Matches("^[0-9a-f]{128}$", Encoding.ASCII.GetString((byte[])MachineValue("")));

            using (var user = Registry.CurrentUser.OpenSubKey(EntryKey))
            {
                Assert.Equal(0, user.GetValue("AlRe"));
                Assert.Equal(1, user.GetValue("Instrumentation"));
            }
        }

        [Fact]
        public void UpdateKeepsThePreviousLanguages()
        {
            MsiHost.MsiHost.RunAction("FTMPRDBinProcess", InstallData());

            // With IsFTMUpdate=1 the new 1033 and 1040 are ignored and the first install's
            // languages stay, while a plain install afterwards does replace them.
            Assert.Equal(ActionResult.Success, MsiHost.MsiHost.RunAction("FTMPRDBinProcess",
                InstallData(language: "1033", uiLanguage: "1040", isUpdate: "1")));

            Assert.Equal("1036", MachineValue("LCode"));
            Assert.Equal("1031", MachineValue("LUICode"));

            MsiHost.MsiHost.RunAction("FTMPRDBinProcess", InstallData(language: "1033", uiLanguage: "1040"));
            Assert.Equal("1033", MachineValue("LCode"));
            Assert.Equal("1040", MachineValue("LUICode"));
        }

        [Theory]
        [InlineData("", "000000F00", "000000", "F")]
        [InlineData("123456TX", "123456TX", "123456", "T")]
        public void ProductCodeFallsBackToItsDefaults(string sourceId, string code, string source, string runType)
        {
            Assert.Equal(ActionResult.Success, MsiHost.MsiHost.RunAction("FTMPRDBinProcess", InstallData(sourceId)));

            Assert.Equal(code, MachineValue("Code"));
            Assert.Equal(source, MachineValue("Source"));
            Assert.Equal(runType, MachineValue("Type"));
            Assert.Equal(0, MachineValue("DRem"));
        }

        [Theory]
        [InlineData("23.1", null)]
        [InlineData("23.1.0.100", "")]
        public void InstallFailsOnABadBuildNumberOrApplicationPath(string buildNumber, string applicationPath)
        {
            Assert.Equal(ActionResult.Failure, MsiHost.MsiHost.RunAction("FTMPRDBinProcess",
                InstallData(buildNumber: buildNumber, applicationPath: applicationPath)));
        }

        [Fact]
        public void UninstallRemovesBothKeysAndSucceedsWhenTheyAreGone()
        {
            MsiHost.MsiHost.RunAction("FTMPRDBinProcess", InstallData());

            Assert.Equal(ActionResult.Success, MsiHost.MsiHost.RunAction("FTMPRDBinProcessUninstall", "BuildNumber=23.1.0.100"));

            Assert.Null(Registry.LocalMachine.OpenSubKey(string.Format(VersionKey, "23.1")));
            Assert.Null(Registry.CurrentUser.OpenSubKey(string.Format(VersionKey, "23.1")));
            // A second uninstall, with both keys already gone, must still succeed.
            Assert.Equal(ActionResult.Success, MsiHost.MsiHost.RunAction("FTMPRDBinProcessUninstall", "BuildNumber=23.1.0.100"));
        }

        [Theory]
        [InlineData("23.1")]
        [InlineData("23.0")]
        public void FixAssociationsRegistersTheFileTypesForTheInstalledVersion(string version)
        {
            var types = new[] { ".ftm|FTM.File2019|FTM Family File 2019", ".ftmb|FTMB.File2019|FTM Backup File 2019", ".ftms|FTMS.File2019|FTM Story File 2019" };
            foreach (var type in types)
            {
                // Each entry is extension|class|description, and both keys are removed so that
                // only the action can recreate them.
                var parts = type.Split('|');
                Registry.ClassesRoot.DeleteSubKeyTree(parts[0], false);
                Registry.ClassesRoot.DeleteSubKeyTree(parts[1], false);
            }
            Directory.CreateDirectory(Folder);
            var exe = Path.Combine(Folder, "FTM.exe");
            File.WriteAllText(exe, string.Empty);
            // The action is expected to find this installed version and take FTM.exe from its
            // InstallLocation, written here without a trailing backslash.
            using (var entry = Registry.LocalMachine.CreateSubKey(string.Format(VersionKey, version) + @"\Run Options"))
            {
                entry.SetValue("InstallLocation", Folder);
            }
            const string FileExts = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.ftm";
            // An empty UserChoice key for .ftm, which the action must remove.
            Registry.CurrentUser.CreateSubKey(FileExts + @"\UserChoice").Close();

            Assert.Equal(ActionResult.Success, MsiHost.MsiHost.RunAction("FTMFixAssociations", string.Empty));

            foreach (var type in types)
            {
                var parts = type.Split('|');
                Assert.Equal(parts[1], Registry.ClassesRoot.OpenSubKey(parts[0]).GetValue(""));
                Assert.Equal(parts[2], Registry.ClassesRoot.OpenSubKey(parts[1]).GetValue(""));
                Assert.Equal($"\"{exe}\",0", Registry.ClassesRoot.OpenSubKey(parts[1] + @"\DefaultIcon").GetValue(""));
                Assert.Equal($"\"{exe}\" \"%1\"", Registry.ClassesRoot.OpenSubKey(parts[1] + @"\Shell\open\command").GetValue(""));
            }
            Assert.Null(Registry.CurrentUser.OpenSubKey(FileExts + @"\UserChoice"));
        }

        [Fact]
        public void FixAssociationsWritesNothingWithoutAnInstalledVersion()
        {
            // The constructor has deleted every version key, so the action finds no install, still
            // succeeds, and must leave this class key absent.
            Registry.ClassesRoot.DeleteSubKeyTree("FTM.File2019", false);

            Assert.Equal(ActionResult.Success, MsiHost.MsiHost.RunAction("FTMFixAssociations", string.Empty));

            Assert.Null(Registry.ClassesRoot.OpenSubKey("FTM.File2019"));
        }
    }
}
