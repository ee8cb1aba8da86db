using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.NotificationServices.Rules;

namespace RulesControls
{
    /// <summary>
    /// Provides a list of simple conditions, joined by an AND, providing they
    /// can be added or removed as necessary.
    /// </summary>
    public class AndConditionControl : RulesUserControl<TableViewBase>
    {
        /// <summary>
        /// One placeholder row is the smallest useful height, 27 pixels.
        /// </summary>
        internal const int MinimumHeight = ConditionPlaceholder.FixedHeight;
        internal const int MinimumWidth = ConditionPlaceholder.MinimumWidth;

        List<ConditionPlaceholder> conditions = new List<ConditionPlaceholder>();

        public AndConditionControl()
        {
            SuspendLayout();
            // Set the size to the minimum realistic
            this.Size = new Size(MinimumWidth, MinimumHeight);
            this.MinimumSize = this.Size;

            //
            //  Set up the initial condition control
            //
            AddCondition();

            // We start off in "adding" mode, so the
            // first container's button needs to be set right
            conditions[0].Adding = true;
            // Setting Adding fires Add, which appends a second, inactive row. The control
            // therefore starts with one active row and one spare "Add criteria" row, and the last
            // row is always a spare.
            ResumeLayout();
        }

        public Condition Condition
        {
            get
            {
                AndCondition outCondition = new AndCondition();

                // Only active rows count; the trailing spare row is skipped.
                foreach (ConditionPlaceholder c in conditions)
                {
                    if (c.Adding)
                    {
                        outCondition.Children.Add(c.Condition);
                    }
                }

                // If no current conditions are in effect
                // when we ask for our condition, we must supply a 
                // catchall
                if (0 == outCondition.Children.Count)
                {
                    // An AND with no children is replaced by an always-true leaf, so an empty form
                    // matches everything.
                    outCondition.Children.Add(new BooleanLeafCondition(true));
                }

                return outCondition;
            }
        }

        /// <summary>
        /// Add a row that allows users to build another condition.
        /// </summary>
        private void AddCondition()
        {
            ConditionPlaceholder c = new ConditionPlaceholder();

            conditions.Add(c);
            this.Controls.Add(c);

            // Wire up the add/delete events
            c.Add += new EventHandler(OnAdd);
            c.Delete += new EventHandler(OnDelete);

            // Set the db object
            c.ParentContext = ParentContext;

            LayoutConditions();
        }

        private void OnAdd(object sender, EventArgs e)
        {
            SuspendLayout();
            AddCondition();
            ResumeLayout();
        }

        private void OnDelete(object sender, EventArgs e)
        {
            SuspendLayout();
            // Only placeholders raise Delete; any other sender is ignored.
            ConditionPlaceholder actor = sender as ConditionPlaceholder;
            if (null != actor)
            {
                conditions.Remove(actor);
                this.Controls.Remove(actor);
                actor.Dispose();
                LayoutConditions();
            }
            ResumeLayout();
        }

        private void LayoutConditions()
        {
            // Rows are stacked with no gap, and the control grows to fit them. For example, three
            // rows of 27 pixels give a height of 81.
            int top = 0;
            foreach (ConditionPlaceholder condition in conditions)
            {
                condition.Location = new Point(0, top);
                condition.Width = this.Width;
                top += condition.Height;
            }
            this.Height = top;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutConditions();
        }

        protected override void UpdateParentContext()
        {
            foreach (ConditionPlaceholder condition in conditions)
            {
                condition.ParentContext = ParentContext;
            }
        }
    }
}
