/*
 * Tests the settings conversion end to end. Each test writes values into the current user's
 * registry under ProductKey. It then opens Form1 with a folder as its argument, which runs the
 * conversion, and reads RegSettings.ini back with a small section/key parser. ConvertInto seeds
 * the registry, collects any message boxes and undoes its changes in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HelperApp;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class ConvertTests
    {
        /// <summary>
        /// Registry path under HKEY_CURRENT_USER where SetValue writes every setting.
        /// </summary>
        private const string ProductKey = @"Software\GalvatoBriveto\Envelope Designer Plus";

        /// <summary>
        /// Each entry is "Subkey\ValueName". The subkey becomes the INI section and the value name
        /// the key, and each string is stored as "Value of " plus the entry.
        /// </summary>
        private static readonly string[] StringSettings = { @"DefaultFile\Env", @"DefaultFile\Lbl", @"LastDirectory\DIR",
            @"OEMPrinter\ReferencePrinterName", @"Settings\LastEnvSize", @"Settings\LastLblSize", @"Settings\WindowPos",
            @"ReturnAddress\Name", @"ReturnAddress\Company", @"ReturnAddress\Street", @"ReturnAddress\City",
            @"ReturnAddress\Zip", @"ReturnAddress\Line1", @"ReturnAddress\Line2" };

        // Stored as DWORDs with the values 2, 3, ..., and NumberOfLines as each test gives it.
        private static readonly string[] IntSettings = { @"ReturnAddress\NumberOfLines", @"ReturnAddress\FreeForm",
            @"OEMPrinter\BandNum", @"OEMPrinter\isColorPrinter", @"OEMPrinter\isFixedHead", @"OEMPrinter\ReferencePrinter",
            @"Settings\PrinterType" };

        [Fact]
        public void FolderArgumentWritesEverySettingIntoRegSettingsIni()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // This subfolder is never created, so no INI file can be made there.
            string missing = Path.Combine(folder, "missing");
            // A null argument opens the form with no path, so nothing runs until the button is
            // clicked.
            Helpers.WithForm(null, form =>
            {
                form.Controls["textBoxPath"].Text = missing;
                Helpers.Click(form, "buttonConvert");
                Assert.Equal("Could not create RegSettings.ini in " + missing, Helpers.Results(form));
            });

            string iniFile = Path.Combine(folder, "RegSettings.ini");
            // With nothing left out and NumberOfLines stored as the number 2, the conversion must
            // open no message box. The check runs after the constructor has already converted into
            // the folder.
            Assert.Empty(ConvertInto(folder, null, 2, form => Assert.Equal("Settings written to " + iniFile, Helpers.Results(form))));
            foreach (string setting in StringSettings)
            {
                Assert.Equal("Value of " + setting, IniValue(iniFile, setting));
            }
            // Index i holds i + 2: NumberOfLines 2, FreeForm 3 and so on up to PrinterType 8.
            for (int i = 0; i < IntSettings.Length; i++)
            {
                Assert.Equal((i + 2).ToString(), IniValue(iniFile, IntSettings[i]));
            }
        }

        [Fact]
        public void MissingSettingIsNotWrittenAndCountsAsOneError()
        {
            // NumberOfLines stored as a string this time.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // The missing Company value is the only error counted. NumberOfLines stored as the
            // string "2" must not add a second one.
            Assert.Equal(new[] { "Warning: 1 errors were encountered when converting data." },
                ConvertInto(folder, @"ReturnAddress\Company", "2", form => { }));
            string iniFile = Path.Combine(folder, "RegSettings.ini");
            Assert.Null(IniValue(iniFile, @"ReturnAddress\Company"));
            // Settings that come after the missing one in the same section are still written.
            Assert.Equal("Value of ReturnAddress\\Zip", IniValue(iniFile, @"ReturnAddress\Zip"));
            Assert.Equal("Value of ReturnAddress\\Line2", IniValue(iniFile, @"ReturnAddress\Line2"));
        }

        /// <summary>
        /// Creates the settings in the current user's registry, all but one and NumberOfLines as given, opens
        /// Form1 with the folder as its argument, and returns the texts of the message boxes that opened. The
        /// registry keys are deleted again, and the DefaultIni.txt that the conversion moves away is put back.
        /// </summary>
        private static List<string> ConvertInto(string folder, string leftOut, object numberOfLines, Action<Form1> check)
        {
            // DefaultIni.txt sits next to the HelperApp assembly. Its text is read first so the
            // finally block can write it back.
            string defaultIni = Path.Combine(Path.GetDirectoryName(typeof(Form1).Assembly.Location), "DefaultIni.txt");
            string defaultText = File.ReadAllText(defaultIni);
            // Found before any key is created, so cleanup deletes only what this test added. If
            // the whole path already exists, ProductKey itself is deleted.
            string created = Helpers.FirstMissingKey(Registry.CurrentUser, ProductKey);
            try
            {
                // A null leftOut matches no entry, so every string setting is written.
                foreach (string setting in StringSettings.Where(s => s != leftOut))
                {
                    SetValue(setting, "Value of " + setting);
                }
                for (int i = 0; i < IntSettings.Length; i++)
                {
                    // An int argument makes RegistryKey.SetValue store a DWORD. A string makes it
                    // store REG_SZ.
                    SetValue(IntSettings[i], i + 2);
                }
                // Overwrites NumberOfLines after the loop, so the caller chooses both its value
                // and its registry type.
                SetValue(IntSettings[0], numberOfLines);
                // Form1(folder) converts inside its constructor, so any box it opens appears
                // within this action and is closed and recorded.
                return Helpers.CloseMessageBoxes(() => Helpers.WithForm(folder, check));
            }
            finally
            {
                // Passing false means a key that is already gone does not throw.
                Registry.CurrentUser.DeleteSubKeyTree(created, false);
                File.WriteAllText(defaultIni, defaultText);
            }
        }

        private static void SetValue(string setting, object value)
        {
            // parts[0] is the subkey and parts[1] the value name. Each entry has exactly one
            // backslash.
            string[] parts = setting.Split('\\');
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ProductKey + "\\" + parts[0]))
            {
                key.SetValue(parts[1], value);
            }
        }

        private static string IniValue(string iniFile, string setting)
        {
            string[] parts = setting.Split('\\');
            string section = null;
            foreach (string line in File.ReadAllLines(iniFile))
            {
                if (line.StartsWith("["))
                {
                    // "[Settings]" becomes "Settings".
                    section = line.Trim('[', ']');
                }
                else if (section == parts[0] && line.StartsWith(parts[1] + "="))
                {
                    // "Zip=Value of ReturnAddress\Zip" yields the text after "Zip=".
                    return line.Substring(parts[1].Length + 1);
                }
            }
            // Null means the key is absent from the section, or the section is absent.
            return null;
        }
    }
}
