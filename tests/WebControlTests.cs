/*
 * Exercises the web SubscriptionConditionControl's SubscriptionCreator with no page or web server.
 * AddControls lays child controls onto a Parent whose own CreateChildControls adds nothing, and
 * records its event handlers in a dictionary by key, which the tests then call directly. Render
 * clears the parent and lays everything out again, as each new request would, so only the
 * creator's own state carries what was chosen from one call to the next. Post feeds one posted
 * value to a control the way a postback does. New subscriptions are checked through the lines the
 * NotificationServices stub prints, captured with SubscriptionBuilderTests.Output.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SqlServer.Management.Nmo;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.NotificationServices.Rules.Web;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs 6 and 7 through the web control's own pieces, with no web server.
    /// </summary>
    public class WebControlTests
    {
        /// <summary>
        /// Builds no children of its own, so the pieces under test are the only ones on it.
        /// </summary>
        class Parent : SubscriptionConditionControl
        {
            protected override void CreateChildControls()
            {
            }
        }

        readonly Parent parent = new Parent();
        readonly Dictionary<string, EventHandler> handlers = new Dictionary<string, EventHandler>();
        /// <summary>
        /// The creator is built on its own, not taken from a control, and keeps the chosen rule
        /// across Render calls.
        /// </summary>
        readonly SubscriptionConditionControl.SubscriptionCreator creator = new SubscriptionConditionControl.SubscriptionCreator();

        void ChooseTheRule()
        {
            // This walks the catalog path down to the rule whose input is the view whose columns
            // appear below; an unknown name anywhere along the path gives null and then a
            // NullReferenceException.
            creator.ParentContext = new Server(".").NotificationServices.Instances["MusicStore"].Applications["SongAlerts"]
                .SubscriptionClasses["NewSongSubscriptions"].SubscriptionConditionEventRules["NewSongRule"];
        }

        void Render()
        {
            // Clearing first keeps one layout's controls from piling up on the next.
            parent.Controls.Clear();
            creator.AddControls(parent, handlers);
        }

        /// <summary>
        /// The column lists are the drop-downs that start with a blank entry.
        /// </summary>
        List<DropDownList> ColumnLists()
        {
            return parent.Controls.OfType<DropDownList>().Where(l => l.Items[0].Text == string.Empty).ToList();
        }

        static void Post(IPostBackDataHandler control, string value)
        {
            // The key is the control's UniqueID, the name a browser would post the value under.
            string key = ((Control)control).UniqueID;
            // As ASP.NET does, the change event is raised only when LoadPostData reports that the
            // posted value differs from the current one.
            if (control.LoadPostData(key, new NameValueCollection { { key, value } }))
            {
                control.RaisePostDataChangedEvent();
            }
        }

        [Fact]
        public void CreatorShowsTheBoxesAndColumnsOfTheViewAndAddsCriteria()
        {
            ChooseTheRule();
            Render();
            // The field boxes are the ones 150 wide: the subscriber id box has no ID, and the
            // others take their field's name.
            Assert.Equal(new[] { null, "DeviceName", "SubscriberLocale" }, parent.Controls.OfType<TextBox>().Where(t => t.Width == 150).Select(t => t.ID));
            // The blank first entry lets a row have no column chosen; the rest are the view's
            // columns.
            Assert.Equal(new[] { "", "SongTitle", "ArtistName", "Rating", "Price", "ReleaseDate" }, ColumnLists().Single().Items.Cast<ListItem>().Select(i => i.Text));

            // Calls the add-row handler, found by its key prefix, then lays out again to see the
            // new row.
            handlers[handlers.Keys.Single(k => k.StartsWith("AddRemoveCondition_"))](parent, EventArgs.Empty);
            Render();
            // There is one column list per criterion, so a second one appears.
            Assert.Equal(2, ColumnLists().Count);
        }

        [Fact]
        public void AFailureWhileBuildingGoesOnUnmasked()
        {
            // Outside a page the control can't register its hidden field.
            Task<ControlCollection> build = Task.Run(() => new SubscriptionConditionControl().Controls);
            // The build runs on a worker thread: if it does not finish within ten seconds, Wait
            // returns false, nothing is thrown and the assertion fails; otherwise Wait wraps the
            // build's exception in an AggregateException.
            AggregateException failure = Assert.Throws<AggregateException>(() => build.Wait(TimeSpan.FromSeconds(10)));
            // The NullReferenceException itself must come through, neither wrapped again nor
            // replaced by the control.
            Assert.IsType<NullReferenceException>(failure.InnerException);
        }

        [Fact]
        public void NoRuleGivesNoFieldsAndNoColumns()
        {
            creator.ParentContext = null;
            Render();
            // With no rule chosen, only the subscriber id box is laid out.
            Assert.Single(parent.Controls.OfType<TextBox>(), t => t.Width == 150);
            // The single column list holds just its blank entry.
            Assert.Single(ColumnLists().Single().Items);
        }

        [Fact]
        public void AddSubscriptionSendsItToThePlatform()
        {
            ChooseTheRule();
            Render();
            // Boxes in layout order: subscriber id, DeviceName, SubscriberLocale, then the
            // criterion's value box at index 3.
            TextBox[] boxes = parent.Controls.OfType<TextBox>().ToArray();
            boxes[0].Text = "alice";
            boxes[1].Text = "phone";
            Post(ColumnLists().Single(), "Rating");
            // The second drop-down is the criterion's operator list; the column list comes first.
            Post(parent.Controls.OfType<DropDownList>().ElementAt(1), ">=");
            boxes[3].Text = "4";
            LinkButton add = parent.Controls.OfType<LinkButton>().Single(b => b.Text == "Add Subscription");
            // With validation off, raising the click does not call for validating the page.
            add.CausesValidation = false;

            // SubscriberLocale was never filled in, so it is sent empty; the value 4 is written
            // bare against the Rating column.
            Assert.Equal(string.Join(Environment.NewLine,
                "Subscription added: instance MusicStore, application SongAlerts, subscription class NewSongSubscriptions, subscriber alice, rule NewSongRule",
                "  field DeviceName = phone",
                "  field SubscriberLocale = ",
                "  condition ([Rating] >= 4)",
                ""), SubscriptionBuilderTests.Output(() => ((IPostBackEventHandler)add).RaisePostBackEvent(null)));
        }
    }
}
