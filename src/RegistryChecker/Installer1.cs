/*
 * Setup-time installer class that runs a check once the install is committed. It looks in the
 * machine-wide Uninstall registry list for a product whose display name contains a given text and
 * whose major version is below 11, and shows a message box naming it. RunInstaller(true) lets
 * installer tools find and run the class. Install only defers to the base class, while Commit
 * calls OldVersionFound after the base commit.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;
using Microsoft.Win32;   // required for registry functions
using System.Windows.Forms;

namespace RegistryChecker
{
    [RunInstaller(true)]
    public class Installer1 : Installer
    {
        private System.ComponentModel.IContainer components;

        public Installer1()
        {
            InitializeComponent();
        }

        [System.Security.Permissions.SecurityPermission(
         System.Security.Permissions.SecurityAction.Demand)]
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);
        }
      
      [System.Security.Permissions.SecurityPermission(
       System.Security.Permissions.SecurityAction.Demand)]
        public override void Commit(System.Collections.IDictionary savedState)
        {
            base.Commit(savedState);
            // The returned flag is not checked here, so a match only shows the message box.
            OldVersionFound();
        }

        public bool OldVersionFound()
        {
            try
            {
                string productName = "Envelope Designer";
                RegistryKey root = Registry.LocalMachine;
                string subKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                RegistryKey key = root.OpenSubKey(subKey);
               
                string[] subKeyNames = key.GetSubKeyNames();

                // Stops at the first matching entry with a major version below 11. For example,
                // DisplayVersion "9.5" gives 9 and returns true, while "11.0" gives 11 and the
                // scan goes on.
                for (int i = 0; i < subKeyNames.Length; i++)
                {
                    RegistryKey productKey = key.OpenSubKey(subKeyNames[i]);
                    string displayName = (string)productKey.GetValue("DisplayName");

                    if (displayName != null && displayName.Length > 0 && displayName.Contains(productName) == true)
                    {
                        string version = (string)productKey.GetValue("DisplayVersion");

                        // The major version is the text before the first dot, so "10.2.1" gives
                        // 10, or the whole text when there is no dot.
                        int ndx = version.IndexOf('.');
                        string major = ndx < 0 ? version : version.Substring(0, ndx);
                        int majorVersion = int.Parse(major);
                        if (majorVersion < 11)
                        {
                            //still less than our version
                            MessageBox.Show("Found: " + displayName + " version = " + version);
                            return true;
                        }
                    }
                }

                return false;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Standard designer pattern: the container is disposed only on an explicit Dispose, not
        /// from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
