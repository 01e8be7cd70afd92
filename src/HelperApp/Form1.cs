/*
 * Lets a user check and fix the header of a CSV file, or convert settings into a folder, from a
 * path typed into the form or passed as an argument. The form also listens on loopback port 2023
 * for paths that a second running copy sends. A background thread accepts each connection and
 * reads one message. It then marshals the path onto the UI thread, where OpenArgument chooses
 * between the CSV check and the settings conversion. Closing the form stops the listener, which
 * ends that thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace HelperApp
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// A second copy of the program sends its arguments here (see Program.Main).
        /// </summary>
        private TcpListener listener;

        public Form1()
        {
            InitializeComponent();

            // Only connections from the same machine reach this listener. Starting it here binds
            // port 2023 for as long as this form is open.
            this.listener = new TcpListener(IPAddress.Loopback, 2023);
            this.listener.Start();
            Thread listenThread = new Thread(this.ListenForArguments);
            // As a background thread it does not keep the process alive once the form and the
            // message loop are gone.
            listenThread.IsBackground = true;
            listenThread.Start();
        }

        /// <summary>
        /// The chained this() call runs first, so the listener is already running when the argument
        /// is opened.
        /// </summary>
        public Form1(string arg)
            : this()
        {
            this.OpenArgument(arg);
        }

        /// <summary>
        /// Puts the path into the path box: a folder gets the settings converted into it, anything else
        /// is checked as a CSV file.
        /// </summary>
        private void OpenArgument(string arg)
        {
            this.textBoxPath.Text = arg;
            // A missing path or a file is not a directory, so both go to CheckCsv, which reports
            // "File not found" for a missing path.
            if (Directory.Exists(arg))
            {
                this.ConvertSettings();
            }
            else
            {
                this.CheckCsv();
            }
        }

        /// <summary>
        /// Takes each message "XX" + ArgDelimiter + arguments, closes the connection at once so the
        /// sender can exit, and hands the first argument to the window. Ends when the listener stops.
        /// </summary>
        private void ListenForArguments()
        {
            try
            {
                while (true)
                {
                    // A fresh buffer for each connection, and one Read, so a message is whatever
                    // arrives in that first read, at most 4096 bytes.
                    byte[] data = new byte[4096];
                    string message;
                    // Disposing the client right after the read closes the connection, so the
                    // sender's own read returns 0 and the sender can exit.
                    using (TcpClient client = this.listener.AcceptTcpClient())
                    {
                        int readCount = client.GetStream().Read(data, 0, data.Length);
                        message = Encoding.UTF8.GetString(data, 0, readCount);
                    }

                    // For "XX" + delimiter + path, args[0] is "XX" and args[1] is the path. An
                    // empty message or one without the delimiter gives a single element, so
                    // nothing is opened, though the window is still activated.
                    string[] args = message.Split(new string[] { Globals.ArgDelimiter }, StringSplitOptions.None);
                    // Controls may only be touched on the UI thread. Invoke waits for that thread
                    // to run the delegate, and it throws once the form is disposed, which ends the
                    // loop through the catch.
                    this.Invoke(new MethodInvoker(delegate
                    {
                        if (args.Length > 1 && args[1].Length > 0)
                        {
                            this.OpenArgument(args[1]);
                        }
                        this.Activate();
                    }));
                }
            }
            catch (Exception)
            {
                // The listener was stopped or the window is gone.
            }
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Stopping the listener makes the blocked AcceptTcpClient throw, which ends
            // ListenForArguments.
            this.listener.Stop();
        }

        private void buttonCheckCsv_Click(object sender, EventArgs e)
        {
            this.CheckCsv();
        }

        private void CheckCsv()
        {
            this.textBoxResults.Text = this.CheckCsvFile(this.textBoxPath.Text);
        }

        private string CheckCsvFile(string path)
        {
            string errMsg = string.Empty;
            CSVFile csvFile = new CSVFile(path);
            // Whatever Initialize writes into errMsg is not shown. Any failure is reported as a
            // missing file.
            if (!csvFile.Initialize(ref errMsg))
            {
                return "File not found: " + path;
            }

            StringBuilder sb = new StringBuilder();
            if (!csvFile.TestCsvHeader(ref errMsg))
            {
                sb.Append(errMsg);
            }

            // Cleared so the second append holds only what the field-count check puts into errMsg.
            // The header text is already in sb.
            errMsg = string.Empty;
            if (!csvFile.CheckDataFieldCount(ref errMsg))
            {
                sb.Append(errMsg);
            }

            // An empty builder means neither check left any text. Otherwise the messages from both
            // checks are joined, header first.
            if (sb.Length == 0)
            {
                return "No problems found in " + path;
            }
            return sb.ToString();
        }

        private void buttonFixHeader_Click(object sender, EventArgs e)
        {
            string path = this.textBoxPath.Text;
            string errMsg = string.Empty;
            CSVFile csvFile = new CSVFile(path);
            // On success the file is checked again at once, so the result shows both the backup
            // path and the state of the new header.
            if (csvFile.FixFileHeader(ref errMsg))
            {
                this.textBoxResults.Text = "Header fixed; the original is in " + path + ".bak"
                    + Environment.NewLine + this.CheckCsvFile(path);
            }
            else if (errMsg.Length > 0)
            {
                this.textBoxResults.Text = errMsg;
            }
            else
            {
                this.textBoxResults.Text = "File not found: " + path;
            }
        }

        private void buttonConvert_Click(object sender, EventArgs e)
        {
            this.ConvertSettings();
        }

        private void ConvertSettings()
        {
            string folder = this.textBoxPath.Text;
            RegistryFuncs registryFuncs = new RegistryFuncs();
            // When this fails, the method returns before SetIniPath and Convert, so nothing is
            // converted.
            if (!registryFuncs.CheckForIniFile(folder))
            {
                this.textBoxResults.Text = "Could not create RegSettings.ini in " + folder;
                return;
            }

            // The same file name that CheckForIniFile was asked to provide in this folder.
            string iniFile = Path.Combine(folder, "RegSettings.ini");
            registryFuncs.SetIniPath(iniFile);
            registryFuncs.Convert();
            this.textBoxResults.Text = "Settings written to " + iniFile;
        }
    }
}
