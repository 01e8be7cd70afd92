/*
 * Tests CSVFile header rules on temporary files: the error texts TestCsvHeader produces, and how
 * FixFileHeader rewrites the first line.
 */
using System;
using HelperApp;
using Xunit;

namespace Tests
{
    public class CsvRuleTests
    {
        [Fact]
        public void TestCsvHeaderReportsBadCharactersFirstLettersAndWholeNameDuplicates()
        {
            Assert.Equal(string.Empty, HeaderErrors("FirstName,LastName,Name"));
            // Duplicates are found regardless of case, and the later spelling is the one reported.
            Assert.Equal("Error: Field [NAME] is a duplicate" + Environment.NewLine, HeaderErrors("Name,NAME"));
            Assert.Equal("Error: Field [Na.me] contains unsupported character [.]" + Environment.NewLine, HeaderErrors("Na.me"));
            Assert.Equal("Error: Field [1abc] must start with a character a-z or A-Z" + Environment.NewLine, HeaderErrors("1abc"));
        }

        [Fact]
        public void FixFileHeaderRenamesOnlyWholeNameDuplicatesAndBadNames()
        {
            Assert.Equal("FirstName,LastName,Name", FixedHeader("FirstName,LastName,Name"));
            // Later duplicates get their position number, 2 then 3, while keeping their own case.
            Assert.Equal("Name,Name2,NAME3", FixedHeader("Name,Name,NAME"));
            // Leading characters that are not letters are dropped. A name left with no leading
            // letter gets "No" in front, so "12" becomes "No12".
            Assert.Equal("Price,abc,No12", FixedHeader("-Price,1abc,12"));
            Assert.Equal("A,No", FixedHeader("A,--"));

            string empty = Helpers.TempFile(string.Empty);
            string errMsg = string.Empty;
            // An empty file still counts as fixed and ends up with the header "No".
            Assert.True(new CSVFile(empty).FixFileHeader(ref errMsg));
            Assert.Equal("No" + Environment.NewLine, System.IO.File.ReadAllText(empty));
        }

        private static string HeaderErrors(string header)
        {
            string errMsg = string.Empty;
            // The trailing newline makes the header a complete first line.
            CSVFile csvFile = new CSVFile(Helpers.TempFile(header + "\n"));
            Assert.True(csvFile.Initialize(ref errMsg));
            csvFile.TestCsvHeader(ref errMsg);
            return errMsg;
        }

        private static string FixedHeader(string header)
        {
            string file = Helpers.TempFile(header + "\n");
            string errMsg = string.Empty;
            Assert.True(new CSVFile(file).FixFileHeader(ref errMsg));
            return System.IO.File.ReadAllLines(file)[0];
        }
    }
}
