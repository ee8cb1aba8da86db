/*
 * Drives the criteria rows of AndConditionControl through its own child controls and checks the
 * predicate text its Condition yields; SubscriptionBuilderTests borrows these row helpers. A
 * control's rows are its ConditionPlaceholder children in order, the last one holding the "Add
 * criteria" button, and Fill picks a column, an operator and a value inside one row's
 * SimpleLeafConditionControl. The assembly attribute below turns off parallel runs for every test
 * class, which keeps the process-wide Console.Out swap in SubscriptionBuilderTests.Output from
 * catching another test's lines.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Smo;
using RulesControls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Job 3: the criteria rows of the Windows Forms controls.
    /// </summary>
    public class ConditionTests
    {
        /// <summary>
        /// Rows come in the order the control holds them, so index 0 is the first criterion and the
        /// last row is the add row.
        /// </summary>
        internal static List<ConditionPlaceholder> Rows(Control and)
        {
            return and.Controls.OfType<ConditionPlaceholder>().ToList();
        }

        /// <summary>
        /// Single throws unless the row holds exactly one button, so every test using this fails if
        /// a row gains a second button.
        /// </summary>
        internal static Button RowButton(ConditionPlaceholder row)
        {
            return row.Controls.OfType<Button>().Single();
        }

        /// <summary>
        /// The column is matched by name among the chooser's Column items, so the chooser must
        /// already have been filled from a ParentContext, or Single throws.
        /// </summary>
        internal static void Fill(ConditionPlaceholder row, string column, string op, string value)
        {
            Control leaf = row.Controls.OfType<SimpleLeafConditionControl>().Single();
            ColumnChooser columns = leaf.Controls.OfType<ColumnChooser>().Single();
            columns.SelectedItem = columns.Items.Cast<Column>().Single(c => c.Name == column);
            // ColumnChooser is itself a ComboBox, so the operator box is told apart from it by
            // excluding that type.
            leaf.Controls.OfType<ComboBox>().Single(c => !(c is ColumnChooser)).SelectedItem = op;
            leaf.Controls.OfType<TextBox>().Single().Text = value;
        }

        [Fact]
        public void RowsAreAddedAndDeletedAndNoActiveRowIsTrue()
        {
            AndConditionControl and = new AndConditionControl();
            // A new control starts with one empty criterion above the add row.
            Assert.Equal(new[] { "Delete", "Add criteria" }, Rows(and).Select(r => RowButton(r).Text));

            // Clicking the add row's button inserts a new criterion ahead of it.
            RowButton(Rows(and)[1]).PerformClick();
            Assert.Equal(new[] { "Delete", "Delete", "Add criteria" }, Rows(and).Select(r => RowButton(r).Text));
            // 81 is the control's height once it holds three rows.
            Assert.Equal(81, and.Height);

            RowButton(Rows(and)[0]).PerformClick();
            // Each click deletes whichever criterion is first at that moment; with only the add
            // row left, the condition falls back to the always-true (1 = 1).
            RowButton(Rows(and)[0]).PerformClick();
            Assert.Equal(new[] { "Add criteria" }, Rows(and).Select(r => RowButton(r).Text));
            Assert.Equal("(1 = 1)", and.Condition.ToString());
        }

        [Fact]
        public void ValuesAreTypedByTheColumn()
        {
            AndConditionControl and = new AndConditionControl();
            // The catalog is the file named by STANDIN_SERVER_XML, or else the server.xml beside
            // the stub assembly.
            and.ParentContext = new Server(".").Databases["MusicStoreNS"].Tables["SongDetails", "dbo"];
            string[][] rows =
            {
                new[] { "SongId", "=", "42" },
                new[] { "Price", ">=", "12.5" },
                new[] { "ReleaseDate", "<", "2024-01-31" },
                new[] { "SongTitle", "LIKE", "%Rock's%" },
                new[] { "SongId", "<>", "12.5" },
            };
            foreach (string[] row in rows)
            {
                // The first criterion already exists; each later one is made by clicking the last
                // row, the add row, before it is filled.
                if (row != rows[0])
                {
                    RowButton(Rows(and).Last()).PerformClick();
                }
                // Count - 2 is the newest criterion, the one just above the add row.
                Fill(Rows(and)[Rows(and).Count - 2], row[0], row[1], row[2]);
            }

            // Values are typed by the column: 42 stays a number, 12.5 a decimal and the date an
            // ISO text at midnight, while a text column, or 12.5 given for the integer SongId,
            // becomes an N'' string with its quote doubled.
            Assert.Equal("([SongId] = 42) AND ([Price] >= 12.5) AND ([ReleaseDate] < '2024-01-31T00:00:00') AND "
                + "([SongTitle] LIKE N'%Rock''s%') AND ([SongId] <> N'12.5')", and.Condition.ToString());
        }
    }
}
