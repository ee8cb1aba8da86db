/*
 * Calls RSContentFormatter.FormatContent directly, without Initialize, and checks the HTML page
 * that the report renderer stub builds from the loaded report path and the SongTitle of the
 * batch's row.
 */
using System;
using System.Collections;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Job 8: the content formatter renders the report for the row's song title.
    /// </summary>
    public class ContentFormatterTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own formatter.
        /// </summary>
        readonly RSContentFormatter.RSContentFormatter formatter = new RSContentFormatter.RSContentFormatter();

        [Fact]
        public void FormatContentRendersTheReportForTheSongTitle()
        {
            Hashtable row = new Hashtable();
            row["SongTitle"] = "Rock & Roll";

            string page = formatter.FormatContent("en-US", "DefaultDevice", null, new[] { row });

            // The page's title is the loaded report path, so this checks which report the
            // formatter picks.
            Assert.Contains("/Report/Report2", page);
            // & comes back as &amp; because the renderer HTML-encodes parameter values.
            Assert.Contains("<td>SongTitle</td><td>Rock &amp; Roll</td>", page);
        }

        [Fact]
        public void FormatContentRefusesAnEmptyBatch()
        {
            // An empty batch is expected to fail with IndexOutOfRangeException, the error given by
            // reading element 0 of an empty array.
            Assert.Throws<IndexOutOfRangeException>(() => formatter.FormatContent("en-US", "DefaultDevice", null, new Hashtable[0]));
        }
    }
}
