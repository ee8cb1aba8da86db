/*
 * Generic drop-downs that list the children of one SMO parent object and report the user's pick as
 * an event. Setting ParentContext clears the list, refills it through the subclass's PopulateItems
 * and raises SelectedChanged with the current selection. Each chooser's item type is the next
 * chooser's parent type, so one chooser's SelectedChanged can feed the next one's
 * HandleParentContextChange. This gives chains from Server to Database to TableViewBase to Column,
 * or from Server to Instance to Application to SubscriptionClass to condition event rule.
 */
using System;
using System.Windows.Forms;

using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Nmo;
using Microsoft.SqlServer.NotificationServices.Rules;

using Application = Microsoft.SqlServer.Management.Nmo.Application;
using View = Microsoft.SqlServer.Management.Smo.View;

namespace RulesControls
{
    /// <summary>
    /// Defined as a generic class for simplicity. It is abstract.
    /// </summary>
    /// <typeparam name="T">The type we are going to hold in the combo box</typeparam>
    /// <typeparam name="P">The type of the parent context</typeparam>
    public abstract partial class SmoComboBox<T, P> : ComboBox where T : SqlSmoObject where P : SqlSmoObject
    {
        private P parent;

        public event EventHandler<SmoEventArgs<T>> SelectedChanged;

        protected abstract void PopulateItems();

        public SmoComboBox()
        {
            // Routes the base ComboBox's selection notification into the typed SelectedChanged
            // event.
            SelectedValueChanged += new EventHandler(OnSelectedChanged);
        }

        public P ParentContext
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
                // Clearing the list and resetting the text drops the previous parent's items and
                // typed text, even when the new parent is null.
                Items.Clear();
                this.ResetText();

                // Nothing is populated for a null parent, which leaves an empty list. Listeners
                // are still notified below, so any chooser wired downstream receives the empty
                // selection too.
                if (null != ParentContext)
                {
                    this.PopulateItems();
                }

                // Only one item means only one option, let's auto the selection
                if (1 == Items.Count)
                {
                    // With exactly one child there is nothing to choose, so it is selected
                    // automatically; with zero or several children, nothing is selected.
                    this.SelectedIndex = 0;
                }
                // This may fire in parentContext == null context, faster to construct and fire an arg
                OnSelectedChanged(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Given a new parent context, set it in the control. Useful for use
        /// as an event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void HandleParentContextChange(object sender, SmoEventArgs<P> e)
        {
            ParentContext = e.ParentContext;
        }

        private void OnSelectedChanged(object sender, EventArgs e)
        {
            if (null != SelectedChanged)
            {
                // Wraps the current Selected value in SmoEventArgs so it can be passed to a
                // downstream HandleParentContextChange.
                SelectedChanged(this, new SmoEventArgs<T>(Selected));
            }
        }
    }

    /// <summary>
    /// Carries one SMO object, named ParentContext because the receiver treats the sender's
    /// selection as its own parent.
    /// </summary>
    public class SmoEventArgs<T> : EventArgs where T : SqlSmoObject
    {
        T parent;
        public SmoEventArgs(T parent)
        {
            this.parent = parent;
        }

        public T ParentContext
        {
            get
            {
                return parent;
            }
        }
    }

    public class ColumnChooser : SmoComboBox<Column, TableViewBase>
    {
        protected override void PopulateItems()
        {
            foreach (Column col in ParentContext.Columns)
            {
                Items.Add(col);
            }
        }
    }

    public class TableViewBaseChooser : SmoComboBox<TableViewBase, Database>
    {
        protected override void PopulateItems()
        {
            foreach (Table t in ParentContext.Tables)
            {
                Items.Add(t);
            }

            // Views are appended after all tables, so both kinds appear in one list typed as
            // TableViewBase.
            foreach (View v in ParentContext.Views)
            {
                Items.Add(v);
            }
        }
    }

    public class DatabaseChooser : SmoComboBox<Database, Server>
    {
        protected override void PopulateItems()
        {
            foreach (Database d in ParentContext.Databases)
            {
                Items.Add(d);
            }
        }
    }

    public class InstanceChooser: SmoComboBox<Instance, Server>
    {
        protected override void PopulateItems()
        {
            // Instances are reached through the server's NotificationServices object rather than
            // directly from the server.
            foreach (Instance i in ParentContext.NotificationServices.Instances)
            {
                Items.Add(i);
            }
        }
    }

    public class ApplicationChooser : SmoComboBox<Application, Instance>
    {
        protected override void PopulateItems()
        {
            foreach (Application a in ParentContext.Applications)
            {
                Items.Add(a);
            }
        }
    }

    public class SubscriptionClassChooser : SmoComboBox<SubscriptionClass, Application>
    {
        protected override void PopulateItems()
        {
            foreach (SubscriptionClass s in ParentContext.SubscriptionClasses)
            {
                Items.Add(s);
            }
        }
    }

    public class ConditionEventRuleChooser : SmoComboBox<SubscriptionConditionEventRule, SubscriptionClass>
    {
        protected override void PopulateItems()
        {
            foreach (SubscriptionConditionEventRule r in ParentContext.SubscriptionConditionEventRules)
            {
                Items.Add(r);
            }
        }
    }
}
