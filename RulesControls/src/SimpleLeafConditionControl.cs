/*
 * Edits one comparison as a column drop-down, an operator list and a free-text value, laid out
 * left to right in a 27-pixel row, and turns them into a SimpleLeafCondition on request. The
 * parent table or view is handed to the column chooser, which fills itself from that object's
 * columns. Operator text maps to a SimpleOperator through a static table shared by every instance.
 * The value text is parsed according to the chosen column's SQL type, falling back to a constant
 * string.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.NotificationServices.Rules;

namespace RulesControls
{
    /// <summary>
    /// Provides a cosmetic interface for building simple conditions. Users can pick
    /// a column, an operator, and a value to compare to.
    /// </summary>
    public class SimpleLeafConditionControl : RulesUserControl<TableViewBase>
    {
        internal const int MinimumWidth = 600;
        internal const int FixedHeight = ConditionPlaceholder.FixedHeight;

        internal const int ComponentHeight = ConditionPlaceholder.ComponentHeight;
        internal const int ComponentMargin = ConditionPlaceholder.ComponentMargin;

        internal const int ColumnChooserWidth = 194;
        internal const int OperatorChooserWidth = 94;

        ColumnChooser columns;
        ComboBox operators;
        TextBox parameter;

        static Dictionary<string, SimpleOperator> rulesOperators;

        public SimpleLeafConditionControl()
        {
            // Running x position: each control is placed at it, and then it advances by that
            // control's width plus a 3-pixel gap.
            int left = ComponentMargin;

            SuspendLayout();

            columns = new ColumnChooser();
            operators = new ComboBox();
            parameter = new TextBox();

            // Size our container to be as large as this control
            this.Size = new Size(MinimumWidth, FixedHeight);
            this.MinimumSize = this.Size;
            this.MaximumSize = new Size(Int16.MaxValue, FixedHeight);

            this.Controls.Add(columns);
            this.Controls.Add(operators);
            this.Controls.Add(parameter);

            columns.Size = new Size(ColumnChooserWidth, ComponentHeight);
            columns.Location = new Point(left, ComponentMargin);
            left += ColumnChooserWidth + ComponentMargin;
            columns.Anchor = AnchorStyles.Top | AnchorStyles.Left;

            operators.Size = new Size(OperatorChooserWidth, ComponentHeight);
            operators.Location = new Point(left, ComponentMargin);
            left += OperatorChooserWidth + ComponentMargin;
            operators.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            // A list the user can only pick from, so an item is always selected.
            operators.DropDownStyle = ComboBoxStyle.DropDownList;

            // Items must exist before SelectedIndex is set, or index 0 would be out of range.
            // Index 0 is whichever key the operator table enumerates first.
            PopulateOperators();
            operators.SelectedIndex = 0;

            // The value box takes the remaining width. Columns sit at x = 3 (width 194) and
            // operators at x = 200 (width 94), so left is 297 and the box is 600 - 297 - 3 = 300
            // pixels wide; its right anchor stretches it when the row widens.
            parameter.Size = new Size(this.Width - left - ComponentMargin, ComponentHeight);
            parameter.Location = new Point(left, ComponentMargin);
            parameter.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            ResumeLayout();
        }

        /// <summary>
        /// Translate the user values into a rules condition.
        /// </summary>
        public Condition Condition
        {
            get
            {
                SimpleLeafCondition condition = new SimpleLeafCondition();

                Column column = columns.Selected;

                // With no column selected, Left and Right stay unset and only the operator is
                // filled in.
                if (null != column)
                {
                    condition.Left = new FieldValue(column.Name);
                }
                // The selected item's text is the key into Operators, so the list items and the
                // table keys must match exactly.
                condition.Operator = Operators[operators.Items[operators.SelectedIndex] as string];

                if (null != column)
                {
                    try
                    {
                        bool success = false;
                        // Chooses the parse by column type: integer types become a long, numeric
                        // and money types a decimal, and date types a DateTime. For example, an
                        // Int column with text 42 gets Right = 42.
                        switch (column.DataType.SqlDataType)
                        {
                            case SqlDataType.BigInt:
                            case SqlDataType.Int:
                            case SqlDataType.SmallInt:
                            case SqlDataType.TinyInt:
                                long l;
                                success = long.TryParse(parameter.Text, out l);
                                if (success)
                                {
                                    condition.Right = l;
                                }
                                break;

                            case SqlDataType.Decimal:
                            case SqlDataType.Float:
                            case SqlDataType.Money:
                            case SqlDataType.Real:
                            case SqlDataType.SmallMoney:
                                decimal d;
                                success = decimal.TryParse(parameter.Text, out d);
                                if (success)
                                {
                                    condition.Right = d;
                                }
                                break;

                            case SqlDataType.DateTime:
                            case SqlDataType.SmallDateTime:
                                DateTime t;
                                success = DateTime.TryParse(parameter.Text, out t);
                                if (success)
                                {
                                    condition.Right = t;
                                }
                                break;

                            // Only way this is going to work for now is to provide the
                            // constant value.
                            case SqlDataType.Binary:
                            case SqlDataType.Bit:
                            case SqlDataType.Char:
                            case SqlDataType.Image:
                            case SqlDataType.NChar:
                            case SqlDataType.NText:
                            case SqlDataType.NVarChar:
                            case SqlDataType.NVarCharMax:
                                success = false;
                                break;

                            default:
                                success = false;
                                break;
                        }
                        // Text that was not parsed is kept as a ConstantValue of the raw text.
                        // This covers a failed parse, such as abc in an Int column, and types
                        // listed without any parse.
                        if (!success)
                        {
                            condition.Right = new ConstantValue(parameter.Text);
                        }
                    }
                    catch
                    {
                        // If building the right-hand side throws, the user is told which text and
                        // type were involved, and the condition is still returned.
                        string message = string.Format("An error occurred while parsing the value '{0}'. It may not be a value of type {1}.",
                            parameter.Text, column.DataType.SqlDataType);
                        MessageBox.Show(message, "Value parse error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
                return condition;
            }
        }

        private void PopulateOperators()
        {
            foreach (string s in Operators.Keys)
            {
                operators.Items.Add(s);
            }
        }

        public static Dictionary<string, SimpleOperator> Operators
        {
            get
            {
                // Built on first access and then cached in the static field, so every control
                // reads the same seven-entry table.
                if (null == rulesOperators)
                {
                    Dictionary<String, SimpleOperator> newOperators = new Dictionary<string, SimpleOperator>();

                    newOperators["="] = SimpleOperator.Equal;
                    newOperators[">"] = SimpleOperator.Greater;
                    newOperators["<"] = SimpleOperator.Less;
                    newOperators[">="] = SimpleOperator.GreaterOrEqual;
                    newOperators["<="] = SimpleOperator.LessOrEqual;
                    // LIKE is the only word key; the other keys are symbol strings that appear as
                    // they are in the drop-down.
                    newOperators["LIKE"] = SimpleOperator.Like;
                    newOperators["<>"] = SimpleOperator.NotEqual;

                    rulesOperators = newOperators;
                }
                return rulesOperators;
            }
        }

        protected override void UpdateParentContext()
        {
            // Setting the chooser's context clears and refills its column list, so a change of
            // table or view resets the picked column.
            columns.ParentContext = ParentContext;
        }
    }
}
