/*
 * Checks that a file association written through the RegistryAccessHelper instance reads back
 * through a separate RegistryAccess, and that an extension or class never written reads as false.
 */
using FTM.Custom;
using Microsoft.Win32;
using Xunit;

namespace FTM.CustomActions.Tests
{
    public class AssociationTests
    {
        [Fact]
        public void ReadsBackAnAssociationThatWasWritten()
        {
            // Deleting first, with false so a missing key is no error, stops keys left by an
            // earlier run from passing the test.
            Registry.ClassesRoot.DeleteSubKeyTree("FTM.File2019", false);
            Registry.ClassesRoot.DeleteSubKeyTree(".ftm", false);
            var writer = RegistryAccessHelper.CreateInstance();
            writer.CreateFTMAssociation("FTM.File2019", "/opt/ftm/FTM.exe");
            writer.SetAssociation(".ftm", "FTM.File2019");

            var reader = new RegistryAccess();
            Assert.True(reader.GetExtensionAssociation(".ftm", out var className));
            Assert.Equal("FTM.File2019", className);
            Assert.True(reader.GetExecutePathAssociated("FTM.File2019", out var command));
            Assert.Equal("\"/opt/ftm/FTM.exe\" \"%1\"", command);

            Assert.False(reader.GetExtensionAssociation(".ftmnone", out _));
            Assert.False(reader.GetExecutePathAssociated("FTM.NoFile", out _));
        }
    }
}
