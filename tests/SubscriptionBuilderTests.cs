/*
 * Opens MainForm on the sample catalog and works its choosers, text boxes and buttons as a user
 * would, checking what they show and, for the add buttons, the lines the NotificationServices stub
 * prints. The constructor gives each test a freshly shown form, and Dispose closes it. Choosing an
 * item in the ConditionEventRuleChooser is what lays out the field boxes and fills the column
 * list, so most tests set its index first. Output captures Console.Out while an action runs and
 * restores it even if the action throws; WebControlTests uses it too.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Smo;
using RulesControls;
using SubscriptionBuilder;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs 1, 2, 4 and 5 through MainForm as it joins itself, on the sample catalog.
    /// </summary>
    public class SubscriptionBuilderTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance of the class per test, so no form is shared between tests.
        /// </summary>
        readonly MainForm form = new MainForm();
        readonly SubscriptionControl subscription;

        public SubscriptionBuilderTests()
        {
            // Buttons click only on a shown window.
            form.Show();
            // Single throws unless the form holds exactly one subscription control.
            subscription = form.Controls.OfType<SubscriptionControl>().Single();
        }

        public void Dispose()
        {
            form.Close();
        }

        /// <summary>
        /// The choosers sit directly on the form, not inside the subscription control, and each
        /// type must appear exactly once.
        /// </summary>
        T Chooser<T>() where T : Control
        {
            return form.Controls.OfType<T>().Single();
        }

        /// <summary>
        /// Reads the column names from the first criterion row's chooser, in the order the chooser
        /// lists them.
        /// </summary>
        string[] Columns()
        {
            ConditionPlaceholder row = ConditionTests.Rows(subscription.Controls.OfType<AndConditionControl>().Single())[0];
            return row.Controls.OfType<SimpleLeafConditionControl>().Single().Controls.OfType<ColumnChooser>().Single()
                .Items.Cast<Column>().Select(c => c.Name).ToArray();
        }

        Button ButtonOf(string text)
        {
            return subscription.Controls.OfType<Button>().Single(b => b.Text == text);
        }

        /// <summary>
        /// Swapping Console.Out affects the whole process. The finally block puts the old writer
        /// back even when the action throws; the exception then propagates and nothing is returned.
        /// </summary>
        internal static string Output(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void ChoosersFillOneAnotherAndLayOutTheFields()
        {
            // The upper three choosers come up already chosen.
            Assert.Equal("MusicStore", Chooser<InstanceChooser>().Text);
            Assert.Equal("SongAlerts", Chooser<ApplicationChooser>().Text);
            Assert.Equal("NewSongSubscriptions", Chooser<SubscriptionClassChooser>().Text);
            // The rule chooser starts with no selection, so only one label is laid out so far.
            Assert.Equal(-1, Chooser<ConditionEventRuleChooser>().SelectedIndex);
            Assert.Single(subscription.Controls.OfType<Label>());

            Chooser<ConditionEventRuleChooser>().SelectedIndex = 0;
            // Choosing the rule lays out a label and a box for the subscriber id and for each
            // field of the subscription class, in this order.
            Assert.Equal(new[] { "SubscriberId", "DeviceName", "SubscriberLocale" }, subscription.Controls.OfType<Label>().Select(l => l.Text));
            Assert.Equal(3, subscription.Controls.OfType<TextBox>().Count());
        }

        [Fact]
        public void ColumnsComeFromTheTableElseTheView()
        {
            Chooser<ConditionEventRuleChooser>().SelectedIndex = 0;
            // Rule 0 reads from a table, and its columns are listed in catalog order.
            Assert.Equal(new[] { "SongId", "SongTitle", "Price", "ReleaseDate" }, Columns());

            Chooser<ConditionEventRuleChooser>().SelectedIndex = 1;
            // Rule 1's input is found among the views, so a different column list replaces the
            // first one.
            Assert.Equal(new[] { "SongTitle", "NewPrice" }, Columns());
        }

        [Fact]
        public void AddSubscriberSendsTheId()
        {
            Chooser<ConditionEventRuleChooser>().SelectedIndex = 0;
            // The first box is the subscriber id.
            subscription.Controls.OfType<TextBox>().First().Text = "alice";

            // PerformClick is passed as the action, so Output returns exactly what the click
            // printed.
            Assert.Equal("Subscriber added: instance MusicStore, subscriber alice" + Environment.NewLine,
                Output(ButtonOf("Add subscriber").PerformClick));
        }

        [Fact]
        public void AddSubscriptionSendsFieldsRuleAndCriteria()
        {
            Chooser<ConditionEventRuleChooser>().SelectedIndex = 0;
            // Boxes come in layout order: subscriber id, then DeviceName, then SubscriberLocale.
            TextBox[] boxes = subscription.Controls.OfType<TextBox>().ToArray();
            boxes[0].Text = "alice";
            boxes[1].Text = "phone";
            boxes[2].Text = "en-US";
            AndConditionControl and = subscription.Controls.OfType<AndConditionControl>().Single();
            ConditionTests.Fill(ConditionTests.Rows(and)[0], "SongId", ">", "3");
            // At this point index 1 is the add row; clicking it creates a second criterion at
            // index 1, which is filled next.
            ConditionTests.RowButton(ConditionTests.Rows(and)[1]).PerformClick();
            ConditionTests.Fill(ConditionTests.Rows(and)[1], "SongTitle", "LIKE", "%Rock%");

            // The subscriber id goes in the header, not among the fields; fields print in the
            // order they were set, then the criteria joined by AND.
            Assert.Equal(string.Join(Environment.NewLine,
                "Subscription added: instance MusicStore, application SongAlerts, subscription class NewSongSubscriptions, subscriber alice, rule NewSongRule",
                "  field DeviceName = phone",
                "  field SubscriberLocale = en-US",
                "  condition ([SongId] > 3) AND ([SongTitle] LIKE N'%Rock%')",
                ""), Output(ButtonOf("Add Subscription").PerformClick));
        }
    }
}
