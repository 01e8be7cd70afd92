/*
 * Starts a single-instance Windows Forms app. If another process with the same name is already
 * running, the new one forwards its command-line arguments to it over a local TCP connection and
 * exits without opening a window. The arguments travel as one UTF-8 string, joined by
 * Globals.ArgDelimiter and prefixed with "XX" plus the delimiter. DebugArgs builds the same string
 * for display in message boxes. Only the process that finds no other copy runs Form1, passing the
 * first argument when there is one.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;

namespace HelperApp
{
    public static class Globals
    {
        /// <summary>
        /// Separator placed between arguments in the forwarded message; changing it changes the
        /// text of every message sent to the running copy.
        /// </summary>
        public static string ArgDelimiter = "@~@";
    }

    static class Program
    {
        static void DebugArgs(string[] myArgs)
        {
            MessageBox.Show("Args count=" + myArgs.Count());
            string message = string.Join(Globals.ArgDelimiter, myArgs);
            message = "XX" + Globals.ArgDelimiter + message;
            MessageBox.Show("Mymessage=" + message);
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Process currentProcess = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName))
            {
                if (currentProcess.Id != process.Id)
                {
                    //We need to close this process and pass the current
                    //command line args along to the executing process
                    String message = string.Join(Globals.ArgDelimiter, args);
                    // With args {"a.env","b"} this gives "XX@~@a.env@~@b", and with no args it is
                    // just "XX@~@".
                    message = "XX" + Globals.ArgDelimiter + message;
                    using (TcpClient client = new TcpClient("127.0.0.1", 2023))
                    {
                        Byte[] data = Encoding.UTF8.GetBytes(message);
                        NetworkStream stream = client.GetStream();
                        stream.WriteTimeout = 2000;
                        stream.ReadTimeout = 2000;
                        stream.Write(data, 0, data.Length);
                        StringBuilder buffer = new StringBuilder();
                        int readCount;
                        // Reads replies into the same byte array until the other side closes the
                        // connection and Read returns 0.
                        while ((readCount = stream.Read(data, 0, data.Length)) > 0)
                        {
                            string readmessage = Encoding.ASCII.GetString(data, 0, readCount);
                            buffer.Append(readmessage);
                        }

                        stream.Close();
                        client.Close();
                    }
                    return;
                }
            }

            if (args.Length > 0)
            {
                Application.Run(new Form1(args[0]));
            }
            else
            {
                Application.Run(new Form1());
            }
        }
    }
}
