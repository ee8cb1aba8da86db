// Stand-in for the notification platform's rules API (Microsoft.SqlServer.NotificationServices.Rules),
// which can't be had here: a condition's text is the predicate the platform would evaluate.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.SqlServer.NotificationServices.Rules
{
    public abstract class Condition
    {
        /// <summary>
        /// The predicate; it throws for a condition that cannot be evaluated.
        /// </summary>
        public abstract override string ToString();
    }

    public class AndCondition : Condition
    {
        public AndCondition()
        {
            Children = new List<Condition>();
        }

        public List<Condition> Children { get; private set; }

        public override string ToString()
        {
            if (0 == Children.Count)
            {
                throw new InvalidOperationException("An AND condition needs at least one child.");
            }
            return string.Join(" AND ", Children.ConvertAll(child => child.ToString()));
        }
    }

    public class BooleanLeafCondition : Condition
    {
        readonly bool value;

        public BooleanLeafCondition(bool value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value ? "(1 = 1)" : "(1 = 0)";
        }
    }

    public enum SimpleOperator
    {
        Equal, NotEqual, Greater, GreaterOrEqual, Less, LessOrEqual, Like
    }

    /// <summary>
    /// Left compared with Right, which takes a whole number, a decimal, a date or a ConstantValue.
    /// </summary>
    public class SimpleLeafCondition : Condition
    {
        static readonly string[] operatorTexts = { "=", "<>", ">", ">=", "<", "<=", "LIKE" };

        public FieldValue Left { get; set; }

        public SimpleOperator Operator { get; set; }

        public object Right { get; set; }

        public override string ToString()
        {
            if (null == Left || null == Right)
            {
                throw new InvalidOperationException("A simple condition needs a column and a value.");
            }
            string right = Right is DateTime
                ? "'" + ((DateTime)Right).ToString("s", CultureInfo.InvariantCulture) + "'"
                : Convert.ToString(Right, CultureInfo.InvariantCulture);
            return "(" + Left + " " + operatorTexts[(int)Operator] + " " + right + ")";
        }
    }

    public class FieldValue
    {
        readonly string fieldName;

        public FieldValue(string fieldName)
        {
            this.fieldName = fieldName;
        }

        public override string ToString()
        {
            return "[" + fieldName.Replace("]", "]]") + "]";
        }
    }

    public class ConstantValue
    {
        readonly string value;

        public ConstantValue(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return "N'" + value.Replace("'", "''") + "'";
        }
    }
}
