using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HelperApp;
using Microsoft.Win32;
using Xunit;

// Forms, port 2023 and the registry are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Helpers
    {
        public static string TempFile(string text)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>
        /// Opens Form1 as Program.Main does (with or without an argument), shows it, runs the check
        /// and closes it again, which stops its listener.
        /// </summary>
        public static void WithForm(string arg, Action<Form1> check)
        {
            Form1 form = arg == null ? new Form1() : new Form1(arg);
            try
            {
                form.Show();
                check(form);
            }
            finally
            {
                form.Close();
            }
        }

        public static string Results(Form form)
        {
            return form.Controls["textBoxResults"].Text;
        }

        public static void Click(Form form, string button)
        {
            ((Button)form.Controls[button]).PerformClick();
        }

        /// <summary>
        /// Runs the action with a timer that closes each message box it opens, and returns their texts.
        /// </summary>
        public static List<string> CloseMessageBoxes(Action action)
        {
            List<string> texts = new List<string>();
            using (Timer timer = new Timer())
            {
                timer.Interval = 200;
                timer.Tick += delegate
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => !(f is Form1)).ToList())
                    {
                        // Mono's message box keeps its text in this field.
                        texts.Add((string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }

        /// <summary>
        /// Returns the top-most key of the path that does not exist yet, the one to delete after the test.
        /// </summary>
        public static string FirstMissingKey(RegistryKey root, string path)
        {
            string[] parts = path.Split('\\');
            for (int i = 1; i < parts.Length; i++)
            {
                string subKey = string.Join("\\", parts, 0, i);
                using (RegistryKey key = root.OpenSubKey(subKey))
                {
                    if (key == null)
                    {
                        return subKey;
                    }
                }
            }
            return path;
        }
    }
}
