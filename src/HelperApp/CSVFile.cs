/*
 * Checks and repairs the header row of a comma-separated file. Initialize must succeed before
 * TestCsvHeader will run. TestCsvHeader splits the first line on commas and collects one message
 * per failed rule per field: listed punctuation or space, a first character that is not an ASCII
 * letter, or a case-insensitive repeat. CheckDataFieldCount compares each later line's quote-aware
 * field count with the header's count. FixFileHeader moves the file to a .bak copy and writes a
 * new file whose header has passed through FixHeader, with data lines copied unchanged; the
 * duplicates string is shared scratch state that each header pass resets.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;

namespace HelperApp
{
    class CSVFile
    {
        private string myFilename;
        /// <summary>
        /// Set only by Initialize; TestCsvHeader returns false while it is false, but
        /// CheckDataFieldCount and FixFileHeader do not look at it.
        /// </summary>
        private bool isFileThere;
        /// <summary>
        /// Upper-cased names seen so far, comma-joined: CheckForDuplicates keeps the form ",A,B"
        /// and FixHeader keeps "A,B,", and each adds the missing outer comma before searching so
        /// partial names never match.
        /// </summary>
        private string duplicates = string.Empty;

        public CSVFile(string fname)
        {
            this.myFilename = fname;
            isFileThere = false;
        }

        /// <summary>
        /// Returns false for a null name or a missing file without writing any text to errMsg, so
        /// callers get an empty message in those cases.
        /// </summary>
        public bool Initialize(ref string errMsg)
        {
            errMsg = string.Empty;

            if (myFilename == null)
            {
                return false;
            }

            if (!File.Exists(myFilename))
            {
                return false;
            }


            isFileThere = true;
            return true;

        }

        /// <summary>
        /// If Initialize has not succeeded this returns false and leaves errMsg untouched. An empty
        /// file reads as one empty field, which fails the first-letter rule.
        /// </summary>
        public bool TestCsvHeader(ref string errMsg)
        {
            if (!isFileThere) 
            {
                return false;
            }

            // Cleared so names recorded by an earlier call or by FixHeader are not reported as
            // duplicates.
            duplicates = string.Empty;

            string line;
            string fieldError;
            StreamReader sr = null;
            string[] words;
            StringBuilder sb = new StringBuilder();
            int i;

            try
            {
                sr = File.OpenText(myFilename);

                line = sr.ReadLine() ?? string.Empty;

                // Plain split with no quote handling, unlike CheckDataLine, so a quoted header
                // containing a comma is checked as two fields.
                words = line.Split(','); 
                for (i = 0; i < words.Length; i++)
                { 
                    // check for bad chars
                    fieldError = this.CheckForBadCharactors(words[i]);
                    if (fieldError.Length > 0)
                    {
                        sb.Append(fieldError);
                        sb.Append(Environment.NewLine);
                    }
                    
                    // check for wrong first char
                    fieldError = this.CheckForInitialCharactor(words[i]);
                    if (fieldError.Length > 0)
                    {
                        sb.Append(fieldError);
                        sb.Append(Environment.NewLine);
                    }

                    // check for duplicates
                    fieldError = this.CheckForDuplicates(words[i]);
                    if (fieldError.Length > 0)
                    {
                        sb.Append(fieldError);
                        sb.Append(Environment.NewLine);
                    }
                }

                if (sb.Length == 0)
                {
                    return true;
                }
                
                errMsg = sb.ToString();
                return false;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }

        /// <summary>
        /// Uses the header's plain Split count as the expected width, e.g. "A,B,C" gives 3. A
        /// missing or unreadable file ends up in the catch, with the exception text as errMsg.
        /// </summary>
        public bool CheckDataFieldCount(ref string errMsg)
        {
            string line;
            int fieldCount;
            string errStr;
            int errCounter = 0;

            StreamReader sr = null;
            int lineCount = 0;
            string[] words;
            StringBuilder sb = new StringBuilder();

            try
            {
                sr = File.OpenText(myFilename);

                line = sr.ReadLine() ?? string.Empty;

                lineCount = 1;
                words = line.Split(',');
                fieldCount = words.Length; 
                while ((line = sr.ReadLine()) != null)
                {
                    lineCount++;
                    // CheckDataLine runs twice per line; at most one of the two comparisons can be
                    // true.
                    if (CheckDataLine(line) > fieldCount)
                    {
                        errStr = string.Format("Error: Line {0} has too many fields.", lineCount);
                        sb.Append(errStr);
                        sb.Append(Environment.NewLine);
                        errCounter++;
                        // The 21st error makes errCounter 21 and stops the scan, so at most 21
                        // line errors are reported before the closing notice.
                        if (errCounter > 20) { break; }
                    }
                    if (CheckDataLine(line) < fieldCount)
                    {
                        errStr = string.Format("Error: Line {0} has too few fields.", lineCount);
                        sb.Append(errStr);
                        sb.Append(Environment.NewLine);
                        errCounter++;
                        if (errCounter > 20) { break; }
                    }
                }

                // Only reached with a count above 20 through one of the breaks, so the notice
                // marks a cut-off report.
                if (errCounter > 20) { sb.Append("Too many errors!"); }

                if (sb.Length == 0)
                {
                    return true;
                }

                errMsg = sb.ToString();
                return false;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }

        private bool isEven(int x)
        {
            if (x % 2 == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts only commas seen while the number of double quotes so far is even, i.e. outside a
        /// quoted section, and returns commas plus one. Example: 1,"a,b",2 counts the first comma
        /// (0 quotes), skips the middle one (1 quote) and counts the last (2 quotes), giving 3. An
        /// empty line gives 1.
        /// </summary>
        private int CheckDataLine(string line)
        {
            int commaCount = 0;
            int dblQuoteCount = 0;

            for (int i = 0; i < line.Length;i++ ) 
            {
                if (line[i] == '"')
                {
                    dblQuoteCount++;
                }

                if (line[i] == ',')
                {
                    if (isEven(dblQuoteCount))
                    {
                        commaCount++;
                    }
                }
            }



            return commaCount+1;
        }

        /// <summary>
        /// Case-insensitive: after "Name", the field "NAME" makes ",NAME," appear in ",NAME," and
        /// is reported. A repeat is not recorded again.
        /// </summary>
        private string CheckForDuplicates(string header)
        {
            string upperHeader = header.ToUpper();
            if ((duplicates + ",").Contains("," + upperHeader + ","))
            {
                return string.Format("Error: Field [{0}] is a duplicate", header);
            }
            else
            {
                duplicates = duplicates + "," + upperHeader;
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks every listed string, and each match overwrites charFound, so the message names
        /// only the match that comes latest in the list, not the first one in the header text.
        /// </summary>
        private string CheckForBadCharactors(string columnHeader)
        {
            string[] nonSupportedChars = new string[] { "~" , "{",
                                                     "}"  , "[" , "]" ,
                                                      "<" , ">", "=", "'",
                                                         ":" , ";" , "?" , ".",
                                                         " " , "*" , "^" , "@" , "*",
                                                         "&" , " "
                                                         ,"#" , "+" , "-" , "!" , "%" 
                                                         , ")" , "(" , "|" , "\\" , "/" , "!" , "`" , "\"" };
            
            bool flag = false;
            string charFound = string.Empty;

            foreach (string ch in nonSupportedChars)
            {
                if (columnHeader.Contains(ch))
                {
                    flag = true;
                    charFound = ch;
                }
            }

            if (flag)
            {
                // Shows a space by name because a bare space inside the brackets is hard to see.
                if (charFound == " ")
                {
                    charFound = "'space'";
                }

                return string.Format("Error: Field [{0}] contains unsupported character [{1}]", columnHeader, charFound);
            }

            return string.Empty;
        }

        /// <summary>
        /// Character codes 65 to 90 are 'A' to 'Z' and 97 to 122 are 'a' to 'z'; digits,
        /// underscore, non-ASCII letters and an empty field all fail.
        /// </summary>
        private string CheckForInitialCharactor(string columnHeader)
        {
            if (columnHeader.Length > 0 && columnHeader[0] > 64 && columnHeader[0] < 91)
            {
                return string.Empty;
            }

            if (columnHeader.Length > 0 && columnHeader[0] > 96 && columnHeader[0] < 123)
            {
                return string.Empty;
            }

            return string.Format("Error: Field [{0}] must start with a character a-z or A-Z", columnHeader);
        }

        /// <summary>
        /// Returns false without a message if the file is missing, and does not check isFileThere.
        /// Any earlier .bak is deleted first so File.Move does not fail on an existing target.
        /// </summary>
        public bool FixFileHeader(ref string errMsg)
        {
            if (!File.Exists(myFilename))
            {
                return false;
            }

            string backupFile = myFilename + ".bak";
            if (File.Exists(backupFile))
            {
                File.Delete(backupFile);
            }

            // Rename the file to .bak
            File.Move(myFilename, backupFile);
            
            // Open that file
            StreamReader fr = null;
            // From this point the data exists only under the .bak name until the new file is
            // written.
            try
            {
                fr = File.OpenText(backupFile);
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
            
            // Open a new file
            StreamWriter fw = null;
            try
            {
                fw = new StreamWriter(myFilename);
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }

            // Do the header line first
            string headerLine = fr.ReadLine() ?? string.Empty;
            string newLine = FixHeader(headerLine);

            fw.WriteLine(newLine);

            string dataLine;
            while ((dataLine = fr.ReadLine()) != null)
            {
                fw.WriteLine(dataLine);
            }

            // Closing the writer flushes the buffered text to disk.
            fw.Close();
            fr.Close();

            return true;
        }

        /// <summary>
        /// First removes every listed character from the whole line while keeping the commas, so
        /// field boundaries survive. Next, a field not starting with a letter loses its first
        /// character if the second is a letter, and otherwise gets "No" in front: "1Name" becomes
        /// "Name", "12" becomes "No12", and an empty field becomes "No".
        /// </summary>
        private string FixHeader(string header)
        {
            string fixedHeader = header;

            string[] nonSupportedChars = new string[] { "~" , "{",
                                                     "}"  , "[" , "]" ,
                                                      "<" , ">", "=", "'",
                                                         ":" , ";" , "?" , ".",
                                                         " " , "*" , "^" , "@" , "*",
                                                         "&" , " "
                                                         ,"#" , "+" , "-" , "!" , "%" 
                                                         , ")" , "(" , "|" , "\\" , "/" , "!" , "`" , "\""};

            foreach (string ch in nonSupportedChars)
            {
                fixedHeader = fixedHeader.Replace(ch, string.Empty);
            }

            // now make sure the first char is a letter
            string[] cols = fixedHeader.Split(',');

            StringBuilder sb = null;
            for (int i = 0; i < cols.Length; i++)
            {
                if (cols[i].Length == 0 || !IsCharLetter(cols[i][0]))
                {
                    // check one more position
                    if (cols[i].Length > 1)
                    {
                        if (IsCharLetter(cols[i][1]))
                        {
                            cols[i] = cols[i].Substring(1);
                        }
                        else
                        {
                            cols[i] = "No" + cols[i];
                        }
                    }
                    else
                    {
                        cols[i] = "No" + cols[i];
                    }
                    
                }
                // The builder is created at the first field so that commas go only between fields.
                if (sb == null)
                {
                    sb = new StringBuilder();
                    sb.Append(cols[i]);
                }
                else
                {
                    sb.Append(",");
                    sb.Append(cols[i]);
                }
            }

            fixedHeader = sb.ToString();

            // Reset because this pass uses the trailing-comma form, which differs from the one
            // TestCsvHeader leaves behind.
            duplicates = string.Empty;

            // Check for duplicate and prefix
            sb = null;
            cols = fixedHeader.Split(',');
            int seqNum;
            string fieldName;
            for (int i = 0; i < cols.Length; i++)
            {
                fieldName = cols[i];
                
                // Repeats get the lowest free number appended, compared without regard to case.
                // Example: "A,a,A" becomes "A,a2,A3", since A2 is already taken when the third
                // field is seen.
                if (("," + duplicates).Contains("," + fieldName.ToUpper() + ","))
                {
                    seqNum = 2;
                    while (("," + duplicates).Contains("," + fieldName.ToUpper() + ","))
                    {
                        // Each candidate is built from the original field name plus the next
                        // number, never from the previous candidate.
                        fieldName = cols[i] + seqNum.ToString();
                        seqNum = seqNum + 1;
                    }
                }
                if (sb == null)
                {
                    sb = new StringBuilder();
                    sb.Append(fieldName);
                }
                else
                {
                    sb.Append(",");
                    sb.Append(fieldName);
                }
                // The stored name is the possibly renamed one, so a later original field can
                // collide with a generated name: "A,A,A2" becomes "A,A2,A22".
                duplicates = duplicates + fieldName.ToUpper() + ",";
            }

            fixedHeader = sb.ToString();

            return fixedHeader;
        }

        /// <summary>
        /// Same ASCII-only letter ranges as CheckForInitialCharactor, so FixHeader fixes exactly
        /// the fields that TestCsvHeader rejects for their first character.
        /// </summary>
        private bool IsCharLetter(char x)
        {
            if (x > 64 && x < 91)
            {
                return true;
            }

            if (x > 96 && x < 123)
            {
                return true;
            }

            return false;
        }
    }
}
