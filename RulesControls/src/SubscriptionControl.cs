/*
 * Lets a user add a Notification Services subscriber and then a subscription for the rule given as
 * the parent context. When the context changes, UpdateParentContext rebuilds one label and text
 * box per subscription field through LayoutFields. It then walks up the context chain to build the
 * instance and application handles and to find the input table or view, which it hands to the
 * AND-condition editor. The two button handlers read the typed text and those handles. Each of
 * these steps shows its errors in a message box rather than throwing them.
 */
using System;

using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Nmo;
using Microsoft.SqlServer.NotificationServices;


namespace RulesControls
{
    public class SubscriptionControl : RulesUserControl<SubscriptionConditionEventRule>
    {

        /// <summary>
        /// The table or view matching the rule's input type; it is null when there is no context or
        /// the lookup fails.
        /// </summary>
        TableViewBase input;


        NSInstance nsInstance;
        NSApplication nsApplication;
        String subscriptionClassName;
        String ruleName;

        Label subscriberIdLabel;
        TextBox subscriberIdValue;
        /// <summary>
        /// Parallel with fieldLabels: index i in both lists is the same subscription field, since
        /// LayoutFields always adds and clears them together.
        /// </summary>
        List<TextBox> fieldValues;
        List<Label> fieldLabels;
        Button addSubscription;
        AndConditionControl andCondition;
        Button addSubscriber;



        public SubscriptionControl()
        {
            SuspendLayout();


            subscriberIdLabel = new Label();
            subscriberIdValue = new TextBox();
            fieldValues = new List<TextBox>();
            fieldLabels = new List<Label>();
            addSubscription = new Button();
            andCondition = new AndConditionControl();
            addSubscriber = new Button();

            // As wide as the criteria list at its smallest. All child widths derive from this width,
            // and the minimum size stops it shrinking below them. At 683 the label is 333 wide, the
            // ID box starts at 341 and is 133 wide, and the subscriber button starts at 483.
            this.Size = new Size(AndConditionControl.MinimumWidth, 427);
            this.MinimumSize = this.Size;


            // Set up the subscriber ID sub-control
            subscriberIdLabel.Text = "SubscriberId";
            subscriberIdLabel.Location = new Point(0, 0);
            subscriberIdLabel.Size = new Size(Size.Width / 2 - 8, 16);
            subscriberIdLabel.TextAlign = ContentAlignment.MiddleRight;
            Controls.Add(subscriberIdLabel);

            subscriberIdValue.Text = string.Empty;
            subscriberIdValue.Location = new Point(Size.Width / 2, 0);
            subscriberIdValue.Size = new Size(Size.Width / 2 - 208, 16);
            Controls.Add(subscriberIdValue);

            addSubscriber.Text = "Add subscriber";
            addSubscriber.Location = new Point(Size.Width - 200, 0);
            addSubscriber.Size = new Size(200, 24);
            addSubscriber.Click += new EventHandler(addSubscriber_Click);
            Controls.Add(addSubscriber);


            // Setup the add subscription button
            addSubscription.Text = "Add Subscription";
            // We'll set its location in LayoutFields(), below
            addSubscription.Size = new Size(200, 24);
            addSubscription.Click += new EventHandler(addSubscription_Click);
            Controls.Add(addSubscription);


            // Setup the and condition sub-control
            // Layout will be taken care of in LayoutFields(), below
            Controls.Add(andCondition);


            LayoutFields();

            ResumeLayout();
        }


        void addSubscriber_Click(object sender, EventArgs e)
        {
            try
            {
                // Uses the instance handle from the last context change, and the ID is taken
                // exactly as typed, with no check here.
                Subscriber subscriber = new Subscriber(nsInstance);
                subscriber.SubscriberId = subscriberIdValue.Text;
                subscriber.Add();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error adding subscriber");
            }
        }

        void addSubscription_Click(object sender, EventArgs e)
        {
            try
            {
                Subscription subscription = new Subscription(nsApplication, this.subscriptionClassName);
                // The label text doubles as the field name, and the value is the text box at the
                // same index.
                for (int i = 0; i < fieldLabels.Count; i++)
                {
                    subscription.SetFieldValue(fieldLabels[i].Text, fieldValues[i].Text);
                }
                subscription.RuleName = this.ruleName;
                subscription.Condition = andCondition.Condition;
                subscription.SubscriberId = subscriberIdValue.Text;
                subscription.Add();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error adding subscription");
            }

        }

        void LayoutFields()
        {
            // Suspends layout so that removing and adding many controls causes one relayout
            // instead of one per control.
            this.SuspendLayout();

            // Clear anything that's already here
            foreach (TextBox box in fieldValues)
            {
                // Each control is removed and then disposed to release it, and the lists are
                // cleared afterwards so they hold no disposed controls.
                this.Controls.Remove(box);
                box.Dispose();
            }
            foreach (Label label in fieldLabels)
            {
                this.Controls.Remove(label);
                label.Dispose();
            }
            fieldValues.Clear();
            fieldLabels.Clear();

            // Rows start below the 24-high subscriber row plus an 8 pixel gap and are spaced 20
            // apart: a 16-high row and a 4 pixel gap. With three fields the rows sit at 32, 52 and
            // 72, the button at 100 and the condition editor at 132.
            int location = 32;


            // With no context no rows are built, so the button lands at 40 and the condition
            // editor at 72.
            if (null != ParentContext)
            {
                foreach (SubscriptionField field in ParentContext.Parent.SubscriptionFields)
                {
                    TextBox value = new TextBox();
                    Label label = new Label();

                    label.Text = field.Name;
                    label.Location = new Point(0, location);
                    label.Size = new Size(Size.Width / 2 - 8, 16);
                    label.TextAlign = ContentAlignment.MiddleRight;
                    fieldLabels.Add(label);
                    this.Controls.Add(label);

                    value.Text = string.Empty;
                    value.Location = new Point(Size.Width / 2, location);
                    // Starts at the middle and is half the width, so the box reaches the right
                    // edge.
                    value.Size = new Size(Size.Width / 2, 16);
                    fieldValues.Add(value);
                    this.Controls.Add(value);


                    location += 20;
                }
            }

            location += 8;
            addSubscription.Location = new Point(0, location);
            location += addSubscription.Size.Height + 8;
            andCondition.Location = new Point(0, location);

            this.ResumeLayout();
        }

        protected override void UpdateParentContext()
        {
            // Cleared first so that a null context or a failed lookup leaves the condition editor
            // with null rather than the previous table.
            input = null;


            // Get the input type and the application information
            try
            {
                // The rows follow the context at once, so a failed lookup below leaves no rows of
                // the previous subscription class beside the new names.
                LayoutFields();

                if (null != ParentContext)
                {
                    // The context is the rule. One level up is the subscription class, two levels
                    // up the application (which supplies its database name), three levels up the
                    // instance, and five levels up the server.
                    Server server = ParentContext.Parent.Parent.Parent.Parent.Parent;
                    string databaseName = ParentContext.Parent.Parent.DatabaseName;
                    nsInstance = new NSInstance(ParentContext.Parent.Parent.Parent.Name);
                    nsApplication = new NSApplication(nsInstance, ParentContext.Parent.Parent.Name);
                    subscriptionClassName = ParentContext.Parent.Name;
                    ruleName = ParentContext.Name;

                    string schema = ParentContext.InputTypeSchema;
                    string tableName = ParentContext.InputTypeName;


                    // When no table matches the name and schema, the lookup falls back to a view.
                    input = server.Databases[databaseName].Tables[tableName, schema];
                    if (null == input)
                    {
                        input = server.Databases[databaseName].Views[tableName, schema];
                    }
                }
            }
            catch (Exception e)
            {
                // Fields assigned before the failing step keep their new values, and the rest keep
                // those of the previous context.
                MessageBox.Show(e.ToString());
            }


            // Runs even after an exception, so the editor always receives the current input, which
            // may be null.
            andCondition.ParentContext = input;
        }

    }
}
