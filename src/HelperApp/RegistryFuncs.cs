/*
 * Copies settings from the current user's registry into an INI file. Convert drives the work by
 * calling MoveString or MoveInt for each section and item. Each of those builds the full key under
 * HKEY_CURRENT_USER\Software and reads the value through GetCurUserString or GetCurUserInt. It
 * then writes the value with WritePrivateProfileString into regIniPath, using the registry subkey
 * as the INI section and the value name as the INI key. CheckForIniFile can first put a template
 * file in place, and SetIniPath changes the target file for every later write.
 */
using System;
using Microsoft.Win32;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace HelperApp
{
    class RegistryFuncs
    {
        /// <summary>
        /// Win32 API call that returns zero when the write fails, which WriteToRegFile turns into
        /// false.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int WritePrivateProfileString(string section, string key, string val, string filePath);
        /// <summary>
        /// Target INI file for every write made through WriteToRegFile; replaced by SetIniPath.
        /// </summary>
        private string regIniPath = "C:\\ProgramData\\Galvato Briveto\\ED\\RegSettings.ini";

        public RegistryFuncs()
        {
        }

        public string GetIniPath()
        {
            return regIniPath;
        }

        public bool SetIniPath(string path)
        {
            regIniPath = path;
            return true;
        }

        /// <summary>
        /// Returns 0 both when the key or value is absent and when the stored value is 0, so
        /// callers cannot tell these cases apart.
        /// </summary>
        public int GetCurUserInt(string subKey, string itemName)
        {
            int value = 0;

            RegistryKey key = Registry.CurrentUser.OpenSubKey(subKey);
            if(key != null)
            {
                object iValue = key.GetValue(itemName);
                if(iValue != null)
                {
                    value = System.Convert.ToInt32(iValue);
                }
                key.Close();
            }
            return value;
        }

        public bool WriteToRegFile(string section, string key, string value)
        {
            if (WritePrivateProfileString(section, key, value, regIniPath) == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Make sure the directory passed in has the RegSettings.ini file
        /// </summary>
        /// <param name="dir">Directory path where file is located</param>
        /// <returns>False if unable to create file</returns>
        public bool CheckForIniFile(string dir)
        {
            String file = "RegSettings.ini";

            string fullPath;
            if (dir.EndsWith("\\"))
            {
                fullPath = dir + file;
            }
            else
            {
                fullPath = dir + "\\" + file;
            }
            
            //First check to see if the files exists
            if (System.IO.File.Exists(fullPath) == true)
            {
                //The file exists already
                return true;
            }

            string iniFile;
            // The template DefaultIni.txt is looked for beside the running assembly. File.Move
            // takes it away from there, so only the first successful call can create a file this
            // way. Any failure, such as a missing template or an existing target, returns false.
            string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (directory.EndsWith("\\"))
            {
                iniFile = directory + "DefaultIni.txt";
            }
            else
            {
                iniFile = directory + "\\DefaultIni.txt";
            }
            try
            {
                File.Move(iniFile, fullPath);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        public string GetCurUserString(string subKey, string itemName)
        {
            // Returns "Error" when the key or value is absent, and null when the value exists but
            // is not a string, for example a DWORD, because of the as cast.
            string value = "Error";

            RegistryKey key = Registry.CurrentUser.OpenSubKey(subKey);
            if (key != null)
            {
                object iValue = key.GetValue(itemName);
                if (iValue != null)
                {
                    value = iValue as string;
                }
                key.Close();
            }
            return value;
        }

        public bool MoveInt(string subKey, string itemName)
        {
            string subCompleteEDP = string.Format("Software\\GalvatoBriveto\\Envelope Designer Plus\\{0}", subKey);
            // A missing value reads as 0 and is still written as "0", so MoveInt fails only when
            // the INI write fails.
            int value = GetCurUserInt(subCompleteEDP, itemName);
            if (WriteToRegFile(subKey, itemName, value.ToString()) == false)
            {
                return false;
            }

            
            return true;
        }

        public bool MoveString(string subKey, string itemName)
        {
            string subCompleteEDP = string.Format("Software\\GalvatoBriveto\\Envelope Designer Plus\\{0}", subKey);
            string value = GetCurUserString(subCompleteEDP, itemName);
            // Absent, non-string, empty and "Error" values all count as failures, and nothing is
            // written for them.
            if (value != null && value.Length > 0 && value != "Error")
            {
                if (WriteToRegFile(subKey, itemName, value) == false)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }


            return true;
        }

        public void Convert()
        {
            // Each failed move adds one. The moves do not depend on each other, so one failure
            // does not stop the rest.
            int errorCount = 0;
            if(MoveString("DefaultFile", "Env") == false) { errorCount++; }
            if(MoveString("DefaultFile", "Lbl") == false) { errorCount++; }
            if(MoveString("LastDirectory", "DIR") == false) { errorCount++; }

            if(MoveInt("OEMPrinter", "BandNum") == false) { errorCount++; }
            if(MoveInt("OEMPrinter", "isColorPrinter") == false) { errorCount++; }
            if(MoveInt("OEMPrinter", "isFixedHead") == false) { errorCount++; }
            if(MoveInt("OEMPrinter", "ReferencePrinter") == false) { errorCount++; }
            if(MoveString("OEMPrinter", "ReferencePrinterName") == false) { errorCount++; }

            if(MoveString("Settings", "LastEnvSize") == false) { errorCount++; }
            if (MoveString("Settings", "LastLblSize") == false) { errorCount++; }
            if(MoveString("Settings", "WindowPos") == false) { errorCount++; }
            if(MoveInt("Settings", "PrinterType") == false) { errorCount++; }

            if(MoveInt("ReturnAddress", "FreeForm") == false) { errorCount++; }
            if(MoveString("ReturnAddress", "Name") == false) { errorCount++; }
            if (MoveString("ReturnAddress", "Company") == false) { errorCount++; }
            if (MoveString("ReturnAddress", "Street") == false) { errorCount++; }
            if (MoveString("ReturnAddress", "City") == false) { errorCount++; }
            if (MoveString("ReturnAddress", "Zip") == false) { errorCount++; }
            if (MoveInt("ReturnAddress", "NumberOfLines") == false) { errorCount++; }

            // The line count is read from the registry again, not from the INI. With NumberOfLines
            // = 3 the loop moves Line1, Line2 and Line3, and a value of 0 or less moves none.
            int linesUsed = ReadInt("ReturnAddress", "NumberOfLines");
            for (int i = 1; i <= linesUsed; ++i)
            {
                string line = "Line" + i.ToString();
                if (MoveString("ReturnAddress", line) == false) { errorCount++; }
            }

            if (errorCount > 0)
            {
                MessageBox.Show("Warning: " + errorCount + " errors were encountered when converting data.");
            }

        }

        public int ReadInt(string subKey, string itemName)
        {
            string subCompleteEDP = string.Format("Software\\GalvatoBriveto\\Envelope Designer Plus\\{0}", subKey);
            return GetCurUserInt(subCompleteEDP, itemName);
        }

    }
}
