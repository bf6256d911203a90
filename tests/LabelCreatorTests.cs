/*
 * Tests LabelCreator with templates stored under a CLM entry key or passed in as lines, filled
 * from the placeholder dictionary below.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace LabelReprinter.Tests
{
    public class LabelCreatorTests
    {
        /// <summary>
        /// Both {1} and {10} are present, so the first test shows {10} resolving to CL rather than
        /// MAT followed by 0.
        /// </summary>
        private static readonly Dictionary<string, string> Values = new Dictionary<string, string>
        {
            { "{0}", "PT" }, { "{1}", "MAT" }, { "{9}", "DST 1" }, { "{10}", "CL" }
        };

        [Fact]
        public async Task CreateLabel_FillsTemplateStoredUnderEntryKey()
        {
            // The lines are inserted in the order 2, 1, 3 to show that LINE_NR order, not insert
            // order, decides the result.
            await MesSeed.Exec("DELETE FROM MES.CLM_TEXT WHERE ENTRY_KEY = :p0; " +
                               "INSERT INTO MES.CLM_TEXT VALUES (:p0, 2, :p2), (:p0, 1, :p1), (:p0, 3, :p3)",
                "T-LABEL", "^XA^FD{0}|{1}^FS", "^FD{10}|{9}^FS", "^XZ");

            string label = await new LabelCreator("T-LABEL", false).CreateLabel(Values);

            // The three lines are joined with no separator.
            Assert.Equal("^XA^FDPT|MAT^FS^FDCL|DST 1^FS^XZ", label);
        }

        [Fact]
        public async Task CreateLabel_UnknownEntryKeyThrows()
        {
            // ThrowsAsync needs exactly Exception, not a subclass.
            var e = await Assert.ThrowsAsync<Exception>(() => new LabelCreator("T-NO-LABEL", false).CreateLabel(Values));
            Assert.Equal("CLM adatlekérdezés sikertelen!", e.Message);
        }

        [Fact]
        public async Task CreateLabel_BlankTemplateGivesEmptyLabel()
        {
            // Lines holding only whitespace give an empty label.
            Assert.Equal(string.Empty, await new LabelCreator(new[] { " ", "\t" }).CreateLabel(Values));
        }
    }
}
