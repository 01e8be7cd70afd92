/*
 * Checks that Installer1.OldVersionFound detects an uninstall entry by its major version. The test
 * writes a temporary entry under HKEY_LOCAL_MACHINE, compares the results for versions 10.2.1 and
 * 11.0.0, and deletes the entry afterwards.
 */
using Microsoft.Win32;
using RegistryChecker;
using Xunit;

namespace Tests
{
    public class InstallerTests
    {
        [Fact]
        public void OldVersionFoundOnlyForMajorVersionsBelow11()
        {
            string entry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\HelperAppTestEntry";
            // Found before the entry is created, so only keys this test adds are removed.
            string created = Helpers.FirstMissingKey(Registry.LocalMachine, entry);
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(entry))
                {
                    key.SetValue("DisplayName", "Envelope Designer 10");
                    key.SetValue("DisplayVersion", "10.2.1");
                }
                bool found = false;
                // A match also opens a message box naming the entry and its version.
                Assert.Equal(new[] { "Found: Envelope Designer 10 version = 10.2.1" },
                    Helpers.CloseMessageBoxes(() => found = new Installer1().OldVersionFound()));
                Assert.True(found);

                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(entry))
                {
                    // Only the version changes; the display name stays the same.
                    key.SetValue("DisplayVersion", "11.0.0");
                }
                Assert.False(new Installer1().OldVersionFound());
            }
            finally
            {
                // Removes the keys even when an assertion fails.
                Registry.LocalMachine.DeleteSubKeyTree(created, false);
            }
        }
    }
}
