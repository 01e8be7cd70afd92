/*
 * Drives Form1 the way a user or a second copy would. Three tests run the form in this process and
 * read the results box after a button click or a message sent to port 2023. The last one starts
 * two real copies of the program and waits for the running one to write the settings file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using HelperApp;
using Xunit;

namespace Tests
{
    public class FormTests
    {
        [Fact]
        public void CheckCsvShowsTheFileProblems()
        {
            string file = Helpers.TempFile("Name,Bad Name\nx\n");
            Helpers.WithForm(file, form => Assert.Equal(
                "Error: Field [Bad Name] contains unsupported character ['space']" + Environment.NewLine
                + "Error: Line 2 has too few fields." + Environment.NewLine, Helpers.Results(form)));

            string empty = Helpers.TempFile(string.Empty);
            // An empty file has a header made of one empty field name.
            Helpers.WithForm(empty, form => Assert.Equal(
                "Error: Field [] must start with a character a-z or A-Z" + Environment.NewLine, Helpers.Results(form)));

            string missing = file + ".missing";
            Helpers.WithForm(missing, form => Assert.Equal("File not found: " + missing, Helpers.Results(form)));
        }

        [Fact]
        public void FixHeaderRewritesOnlyTheHeaderAndKeepsTheOriginal()
        {
            // The quoted data field holds a comma, so a rewrite that split data lines would change
            // it.
            string original = "Name,-Price\na,\"b,c\"\n";
            string file = Helpers.TempFile(original);
            Helpers.WithForm(file, form =>
            {
                Helpers.Click(form, "buttonFixHeader");
                Assert.Equal("Name,Price\na,\"b,c\"\n", File.ReadAllText(file));
                Assert.Equal(original, File.ReadAllText(file + ".bak"));
                Assert.Equal("Header fixed; the original is in " + file + ".bak" + Environment.NewLine
                    + "No problems found in " + file, Helpers.Results(form));
            });
        }

        [Fact]
        public void MessageFromASecondCopyMakesTheWindowCheckThatFile()
        {
            // Opened with no argument, so the results box stays empty until the sent path has been
            // handled.
            string file = Helpers.TempFile("A,A\n1,2\n");
            Helpers.WithForm(null, form =>
            {
                // The message Program.Main sends for the argument list { file }.
                byte[] data = Encoding.UTF8.GetBytes("XX" + Globals.ArgDelimiter + file);
                // Connects to the port the form listens on.
                using (TcpClient client = new TcpClient("127.0.0.1", 2023))
                {
                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = 5000;
                    stream.Write(data, 0, data.Length);
                    // The form closes the connection: the read ends with nothing instead of timing out.
                    Assert.Equal(0, stream.Read(data, 0, data.Length));
                }

                // The test runs on the form's UI thread. DoEvents lets that thread run the
                // delegate the listener thread is waiting on through Invoke. The loop polls for at
                // most about 5 seconds.
                for (int i = 0; i < 500 && Helpers.Results(form).Length == 0; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                Assert.Equal("Error: Field [A] is a duplicate" + Environment.NewLine, Helpers.Results(form));
            });
        }

        [Fact]
        public void SecondCopyHandsAFolderWithAnAccentedNameToTheRunningCopy()
        {
            // Both copies start as the README starts them, from HelperApp's build folder.
            string bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/HelperApp/bin/Debug/net48"));
            string defaultText = File.ReadAllText(Path.Combine(bin, "DefaultIni.txt"));
            // The non-ASCII folder name has to survive the UTF-8 message between the two copies.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "M\u00fcller")).FullName;
            // The program's .exe path comes first in the argument string, followed by arg.
            Func<string, Process> start = arg => Process.Start(new ProcessStartInfo(Path.Combine(bin, "HelperApp"),
                "\"" + Path.Combine(bin, "HelperApp.exe") + "\" " + arg) { UseShellExecute = false });
            // The first copy has no argument, and it holds port 2023.
            Process first = start(string.Empty);
            try
            {
                // The result is not asserted; the second copy is started either way.
                WaitFor(Listening);
                // The second copy must exit within 10 seconds after handing its argument over.
                Assert.True(start("\"" + folder + "\"").WaitForExit(10000));
                // The running copy converts the settings into the folder, which starts from DefaultIni.txt.
                Assert.True(WaitFor(() => File.Exists(Path.Combine(folder, "RegSettings.ini"))));
            }
            finally
            {
                first.Kill();
                // The conversion moves DefaultIni.txt out of the build folder, so its text is
                // written back.
                File.WriteAllText(Path.Combine(bin, "DefaultIni.txt"), defaultText);
            }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // At most 100 checks, 100 ms apart. The condition is checked once more for the return
            // value.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            return condition();
        }

        private static bool Listening()
        {
            try
            {
                // The form receives this connection as an empty message, which opens nothing.
                new TcpClient("127.0.0.1", 2023).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
