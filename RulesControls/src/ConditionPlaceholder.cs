/*
 * Wraps one SimpleLeafConditionControl behind a toggle button to form a single fixed-height row.
 * Clicking the button flips Adding, which shows or hides the condition editor, relabels the button
 * and raises Add or Delete. AndConditionControl answers Add by appending another row, and answers
 * Delete by removing and disposing this one. The parent context is passed straight down to the
 * inner editor, and Condition reads the editor's current result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.NotificationServices.Rules;

namespace RulesControls
{
    /// <summary>
    /// Adds cosmetic treatment to a given control, allowing users to add and remove content as necessary.
    /// </summary>
    public class ConditionPlaceholder : RulesUserControl<TableViewBase>
    {
        internal const int AddRemoveButtonWidth = 80;
        internal const int ComponentHeight = 21;
        internal const int ComponentMargin = 3;
        /// <summary>
        /// Row height is 21 + 2 * 3 = 27, which leaves a 3-pixel margin above and below the button.
        /// </summary>
        internal const int FixedHeight = ComponentHeight + (2 * ComponentMargin);
        /// <summary>
        /// 600 + 80 + 3 = 683: the editor's minimum width plus the button and the gap between them.
        /// </summary>
        internal const int MinimumWidth = SimpleLeafConditionControl.MinimumWidth + AddRemoveButtonWidth + ComponentMargin;

        public event EventHandler Add;
        public event EventHandler Delete;

        SimpleLeafConditionControl conditionControl;
        Button addRemoveButton;

        bool adding;

        public ConditionPlaceholder()
        {
            SuspendLayout();
            addRemoveButton = new Button();
            conditionControl = new SimpleLeafConditionControl();

            // Size our container to be as large as this control
            this.Size = new Size(MinimumWidth, FixedHeight);
            this.MinimumSize = this.Size;
            // Height is pinned to 27 while width may grow up to 32767, so resizing only stretches
            // the row sideways.
            this.MaximumSize = new Size(Int16.MaxValue, FixedHeight);

            this.Controls.Add(addRemoveButton);
            this.Controls.Add(conditionControl);

            addRemoveButton.Location = new Point(0, ComponentMargin);
            addRemoveButton.Size = new Size(AddRemoveButtonWidth, ComponentHeight);
            addRemoveButton.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            addRemoveButton.Click += new EventHandler(addRemoveButton_Click);

            // The editor starts just after the button and the gap, at x = 83. It sits at y = 0
            // because it applies its own top margin to its children, and its right anchor lets it
            // stretch with the row.
            conditionControl.Location = new Point(AddRemoveButtonWidth + ComponentMargin, 0);
            conditionControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            // Goes through the property so the label and the hidden editor are applied. No
            // handlers are attached yet, so no Delete event fires here.
            Adding = false;
            ResumeLayout();
        }

        public Condition Condition
        {
            get
            {
                return conditionControl.Condition;
            }
        }

        internal bool Adding
        {
            get
            {
                return adding;
            }
            set
            {
                adding = value;

                if (Adding)
                {
                    addRemoveButton.Text = "Delete";
                    conditionControl.Visible = true;
                    if (null != Add)
                    {
                        Add(this, new EventArgs());
                    }
                }
                else
                {
                    addRemoveButton.Text = "Add criteria";
                    conditionControl.Visible = false;
                    if (null != Delete)
                    {
                        Delete(this, new EventArgs());
                    }
                }
            }
        }

        protected override void UpdateParentContext()
        {
            conditionControl.ParentContext = ParentContext;
        }

        private void addRemoveButton_Click(object sender, EventArgs e)
        {
            Adding = !Adding;
        }
    }
}
