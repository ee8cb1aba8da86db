/*
 * Renders a web form that adds a Notification Services subscription to one event rule, and keeps
 * the form's state in the ASP.NET session between requests. The outer control gets a
 * ConditionState from the session. Its Render step first runs any handler named in the posted
 * "RulesUserControlPostBack" field, then asks a SubscriptionCreator to rebuild all child controls.
 * The creator owns a subscriber box, one box per subscription field, and an AndConditionControl
 * whose placeholders each hold a column, operator and value row. Setting ParentContext on any
 * RulesUserControl pushes an SMO object down this tree, so the rule found through SMO becomes the
 * table or view whose columns fill each column list.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SqlServer.NotificationServices.Rules;
using Microsoft.SqlServer.NotificationServices;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Nmo;
using System.Diagnostics.CodeAnalysis;

namespace Microsoft.SqlServer.NotificationServices.Rules.Web
{
    [System.Web.UI.ToolboxData("<{0}:SubscriptionConditionControl runat=server></{0}:SubscriptionConditionControl>")]
    public class SubscriptionConditionControl : System.Web.UI.WebControls.CompositeControl
    {
        #region Nested Classes

        /// <summary>
        /// Per-user state kept in the session: the SMO context, the control tree built on it and
        /// the table of custom postback handlers. It is built once per session, so the SMO lookup
        /// and the handler names carry over from one request to the next.
        /// </summary>
        internal class ConditionState
        {
            #region Constructors
            internal ConditionState(SubscriptionConditionControl parent)
            {
                // parent must be set before InitializeComponents, which reads the server,
                // instance, application, class and rule names from it.
                this.parent = parent;
                this.InitializeComponents();
            }
            #endregion
            #region Properties
            /// <summary>
            /// Reassigned on every request by the outer State getter, because this object outlives
            /// the page and control instance that created it.
            /// </summary>
            internal SubscriptionConditionControl Parent
            {
                get
                {
                    return this.parent;
                }
                set
                {
                    this.parent = value;
                }
            }
            #endregion

            #region Members
            private SubscriptionCreator creator;
            private SubscriptionConditionControl parent;
            private SubscriptionConditionEventRule rule;
            #endregion

            #region Methods
            /// <summary>
            /// Maps names made by BuildCustomHandler to their handlers. Entries are added or
            /// overwritten during each AddControls pass and looked up by Render on the next
            /// request.
            /// </summary>
            private Dictionary<string, EventHandler> handlers = new Dictionary<string,EventHandler>();
            
            /// <summary>
            /// Walks SMO from the server name through instance, application and subscription class
            /// to the named rule.
            /// </summary>
            private void InitializeComponents()
            {
                // Any failure along the chain, such as a wrong name or no connection, leaves rule
                // null.
                try
                {
                    Microsoft.SqlServer.Management.Smo.Server server = new Microsoft.SqlServer.Management.Smo.Server(this.parent.Server);
                    Microsoft.SqlServer.Management.Nmo.Instance instance = server.NotificationServices.Instances[this.Parent.Instance];
                    Microsoft.SqlServer.Management.Nmo.Application application = instance.Applications[this.Parent.Application];
                    SubscriptionClass subscriptionClass = application.SubscriptionClasses[this.Parent.SubscriptionClass];
                    this.rule = subscriptionClass.SubscriptionConditionEventRules[this.Parent.RuleName];
                }
                catch
                {
                    // if somrthing goes wrong, proceed on with no context
                }

                // Assigning ParentContext runs UpdateParentContext. With a rule, that loads the
                // input table or view and fills every column list. With a null rule the form still
                // renders, but with no field boxes and empty column lists.
                this.creator = new SubscriptionCreator();
                this.creator.ParentContext = this.rule;
            }

            /// <summary>
            /// Handles one request: runs a pending custom postback, rebuilds the controls and
            /// resets the hidden field.
            /// </summary>
            internal void Render()
            {
                string customHandler = null;
                // Reading the request can throw when no page or request is available; the handler
                // lookup is then skipped.
                try
                {
                    customHandler = Parent.Page.Request["RulesUserControlPostBack"];
                }
                catch { }

                // The hidden field holds a handler name only after a click on a link made by
                // BuildCustomHandler. The handler runs before the rebuild so the new tree shows
                // its effect, e.g. an extra condition row after an add click.
                if ( !string.IsNullOrEmpty( customHandler ) && handlers.ContainsKey( customHandler ) )
                {
                    handlers[customHandler]( Parent, new EventArgs() );
                }
                // The children are rebuilt on every request; this pass also re-registers the
                // handlers needed for the next postback.
                this.creator.AddControls( this.Parent , this.handlers);
                // Registers the field that the client script writes to, with an empty value, so a
                // plain postback runs no custom handler.
                this.parent.Page.ClientScript.RegisterHiddenField( "RulesUserControlPostBack", string.Empty );
            }
            #endregion
        }

        /// <summary>
        /// Carries the SMO object that a list selection changed to, typed as T.
        /// </summary>
        public class SmoEventArgs<T> : EventArgs where T : SqlSmoObject
        {
            #region Constructors
            public SmoEventArgs( T parent )
            {
                this.parent = parent;
            }
            #endregion
            #region Properties
            public T ParentContext
            {
                get
                {
                    return this.parent;
                }
            }
            #endregion

            private T parent;
        }

        /// <summary>
        /// Base for each piece of the form. Each piece draws into the outer control and hangs off
        /// an SMO object of type P.
        /// </summary>
        public abstract class RulesUserControl<P> where P : SqlSmoObject
        {
            #region Methods
            /// <summary>
            /// Implementations append their controls to parent.Controls in display order and may
            /// register custom postback handlers in handlers.
            /// </summary>
            public abstract void AddControls( SubscriptionConditionControl parent, Dictionary<string, EventHandler> handlers );
            #endregion
            #region Properties
            public P ParentContext
            {
                get
                {
                    return this.parentContext;
                }
                // Every assignment, even of the same or a null value, calls UpdateParentContext so
                // subclasses rebuild their data and pass the object further down.
                set
                {
                    this.parentContext = value;
                    this.UpdateParentContext();
                }
            }
            #endregion
            #region Members
            public const string PostBackHiddenField = "RulesUserControlPostBack";
            protected P parentContext;
            /// <summary>
            /// One GUID per instance keeps handler names from different instances apart. Because
            /// the instances live in session state, each name is the same on the next request.
            /// </summary>
            protected Guid guid = Guid.NewGuid();
            #endregion

            protected abstract void UpdateParentContext();
            /// <summary>
            /// Registers handler under a unique name and returns client script that stores that
            /// name in the hidden field and submits the form. On the next request
            /// ConditionState.Render finds the name and calls the handler.
            /// </summary>
            protected string BuildCustomHandler( string componentName, Dictionary<string, EventHandler> handlers, EventHandler handler )
            {
                // For componentName "AddRemoveCondition_" the name is "AddRemoveCondition__"
                // followed by the GUID's 32 hex digits in "N" form, which has no dashes.
                string name = componentName + "_" + guid.ToString( "N", System.Globalization.CultureInfo.InvariantCulture );
                handlers[name] = handler;
                return string.Format( System.Globalization.CultureInfo.InvariantCulture, "theForm.{0}.value = '{1}'; theForm.submit();", PostBackHiddenField, name );
            }
            #region Event Handlers
            /// <summary>
            /// Its signature fits EventHandler&lt;SmoEventArgs&lt;P&gt;&gt;, so it can be attached
            /// to another control's SelectedChanged event to follow that control's selection.
            /// </summary>
            public void HandleParentContextChange( object sender, SmoEventArgs<P> e )
            {
                this.ParentContext = e.ParentContext;
            }
            #endregion
        }

        /// <summary>
        /// Top of the control tree: holds the rule and produces the whole form, including the Add
        /// Subscription button.
        /// </summary>
        public class SubscriptionCreator : RulesUserControl<SubscriptionConditionEventRule>
        {
            #region Construction
            public SubscriptionCreator()
            {
                InitializeComponents();
            }
            #endregion

            #region Members
            /// <summary>
            /// Kept across requests with the session state, unlike the field boxes, which are
            /// recreated on each render.
            /// </summary>
            private TextBox subscriber;
            private AndConditionControl andConditionControl;
            /// <summary>
            /// Rebuilt on each AddControls call, one box per subscription field in field order;
            /// addButton_Click reads back their IDs and text.
            /// </summary>
            private List<TextBox> fieldTextBoxes = new List<TextBox>();
            #endregion

            #region Methods
            private void InitializeComponents()
            {
                this.andConditionControl = new AndConditionControl();
                this.subscriber = new TextBox();
                this.subscriber.Width = 150;
            }

            /// <summary>
            /// Lays out a table with the subscriber row and one row per field, then the condition
            /// rows, then the Add Subscription link.
            /// </summary>
            public override void AddControls( SubscriptionConditionControl parent, Dictionary<string, EventHandler> handlers )
            {
                SubscriptionFieldCollection fields = null;
                // Without a rule, fields stays null and both field loops run zero times.
                if ( null != ParentContext )
                {
                    fields = ParentContext.Parent.SubscriptionFields;
                }
                this.fieldTextBoxes.Clear();
                for ( int i = 0; null != fields && i < fields.Count; ++i )
                {
                    TextBox fieldTextBox = new TextBox();
                    fieldTextBox.Width = 150;
                    // The ID is the field name, which addButton_Click passes to SetFieldValue.
                    fieldTextBox.ID = fields[i].Name;
                    fieldTextBoxes.Add( fieldTextBox );
                }
                LinkButton addButton = new LinkButton();
                addButton.Text = "Add Subscription";
                // This is an ordinary server-side Click, raised by the LinkButton's own postback
                // rather than through the custom handler table.
                addButton.Click += new EventHandler( addButton_Click );
                // The subscriber box is reused across requests, so a typed value is kept; only an
                // empty box takes the SubscriberId property.
                if ( string.IsNullOrEmpty( this.subscriber.Text ) )
                {
                    this.subscriber.Text = parent.SubscriberId;
                }

                // When the page supplies a subscriber, the box is disabled so the user cannot
                // change it.
                if ( !string.IsNullOrEmpty( parent.SubscriberId ) )
                {
                    this.subscriber.Enabled = false;
                }
                parent.Controls.Add( new LiteralControl( "<table><tr><td align='right'>Subscriber:</td><td>" ) );
                parent.Controls.Add( this.subscriber );
                parent.Controls.Add( new LiteralControl( "</td></tr>" ) );
                for ( int i = 0; null != fields && i < fields.Count; ++i )
                {
                    parent.Controls.Add( new LiteralControl( "<tr><td align='right' width='170px'>" + fields[i].Name + ":</td><td width='250px'>" ) );
                    parent.Controls.Add( fieldTextBoxes[i] );
                    parent.Controls.Add( new LiteralControl( "</td>" ) );
                }
                parent.Controls.Add( new LiteralControl( "</table>" ) );
                this.andConditionControl.AddControls( parent, handlers );
                parent.Controls.Add( addButton );
            }

            /// <summary>
            /// Builds the subscription from the form, adds it and redirects. Requires a non-null
            /// ParentContext.
            /// </summary>
            private void addButton_Click( object sender, System.EventArgs e )
            {
                // From the rule, Parent is the subscription class, Parent.Parent the application
                // and Parent.Parent.Parent the instance, matching the lookup order in
                // ConditionState.InitializeComponents.
                NSInstance instance = new NSInstance( this.ParentContext.Parent.Parent.Parent.Name );
                NSApplication application = new NSApplication( instance, this.ParentContext.Parent.Parent.Name );
                Subscription subscription = new Subscription( application, this.ParentContext.Parent.Name );
                subscription.SubscriberId = this.subscriber.Text;
                foreach ( TextBox fieldTextBox in this.fieldTextBoxes )
                {
                    // Null text becomes an empty string, so every field gets a value.
                    subscription.SetFieldValue( fieldTextBox.ID, fieldTextBox.Text == null ? string.Empty : fieldTextBox.Text );
                }
                subscription.RuleName = this.ParentContext.Name;
                // Built fresh from the current rows; see AndConditionControl.Condition.
                subscription.Condition = this.andConditionControl.Condition;
                subscription.Add();
                Control control = sender as Control;
                // The redirect happens only when the sender is a control that sits on a page.
                if ( null != control && null != control.Page )
                {
                    control.Page.Response.Redirect( "SubscriptionAdded.html" );
                }
            }
            #endregion
            #region Container
            /// <summary>
            /// Finds the rule's input type in the application's database, first as a view and then
            /// as a table, and passes it to the condition rows.
            /// </summary>
            protected override void UpdateParentContext()
            {
                if ( null != this.ParentContext )
                {
                    // Five Parent steps climb from the rule to the SMO server, whose Databases
                    // collection holds the database named by the application's DatabaseName.
                    Database database = this.ParentContext.Parent.Parent.Parent.Parent.Parent.Databases[this.ParentContext.Parent.Parent.DatabaseName];
                    TableViewBase tableViewBase = database.Views[this.ParentContext.InputTypeName, this.ParentContext.InputTypeSchema];
                    // A null result from the views lookup moves on to the tables with the same
                    // name and schema.
                    if ( null == tableViewBase )
                    {
                        tableViewBase = database.Tables[this.ParentContext.InputTypeName, this.ParentContext.InputTypeSchema];
                    }
                    this.andConditionControl.ParentContext = tableViewBase;
                }
            }
            #endregion
        }
        /// <summary>
        /// Groups the condition rows into one AND condition.
        /// </summary>
        public class AndConditionControl : RulesUserControl<TableViewBase>
        {
            #region Construction
            /// <summary>
            /// Trace: AddCondition makes placeholder 0. Setting its Adding to true raises its Add
            /// event, and OnAdd appends placeholder 1 with Adding false. The form therefore starts
            /// with one active row and one "Add Criteria" link.
            /// </summary>
            public AndConditionControl()
            {
                this.AddCondition();
                this.conditions[0].Adding = true;
            }
            #endregion

            #region Methods
            public Condition Condition
            {
                [SuppressMessage( "Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods" )]
                get
                {
                    AndCondition condition = new AndCondition();
                    foreach ( ConditionPlaceholder conditionPlaceholder in this.conditions )
                    {
                        // Only rows in the Adding state contribute; with one active row and the
                        // trailing link row, the AND gets one child.
                        if ( conditionPlaceholder.Adding )
                            condition.Children.Add( conditionPlaceholder.Condition );
                    }
                    // With no active rows, a constant true leaf keeps the AND non-empty, so the
                    // whole condition is true.
                    if ( 0 == condition.Children.Count )
                        condition.Children.Add( new BooleanLeafCondition( true ) );
                    return condition;
                }
            }

            // object-lifetime internal state
            private List<ConditionPlaceholder> conditions = new List<ConditionPlaceholder>();

            /// <summary>
            /// A new row takes the current ParentContext, so a row added after the rule is loaded
            /// shows its columns at once. Rows made in the constructor get null and are updated
            /// later by UpdateParentContext.
            /// </summary>
            private void AddCondition()
            {
                ConditionPlaceholder conditionPlaceholder = new ConditionPlaceholder();
                this.conditions.Add( conditionPlaceholder );
                conditionPlaceholder.Add += new EventHandler( OnAdd );
                conditionPlaceholder.Delete += new EventHandler( OnDelete );
                conditionPlaceholder.ParentContext = this.ParentContext;
            }

            private void OnAdd( object sender, System.EventArgs e )
            {
                // Runs when a placeholder switches to Adding, so after each activation a new
                // inactive row offers "Add Criteria" again.
                AddCondition();
            }

            private void OnDelete( object sender, System.EventArgs e )
            {
                ConditionPlaceholder conditionPlaceholder = sender as ConditionPlaceholder;
                if ( null != conditionPlaceholder )
                {
                    // Runs when a placeholder leaves the Adding state, and drops it from the list.
                    this.conditions.Remove( conditionPlaceholder );
                }
            }
            #endregion
            #region Container
            public override void AddControls( SubscriptionConditionControl parent, Dictionary<string, EventHandler> handlers )
            {
                // Each row is followed by a line break.
                foreach ( ConditionPlaceholder condition in this.conditions )
                {
                    condition.AddControls( parent, handlers );
                    parent.Controls.Add( new LiteralControl( "<BR/>" ) );
                }
            }
            protected override void UpdateParentContext()
            {
                foreach ( ConditionPlaceholder condition in this.conditions )
                {
                    condition.ParentContext = this.ParentContext;
                }
            }
            #endregion
        }
        /// <summary>
        /// One condition row. It is either inactive, showing only a link, or active, showing its
        /// column, operator and value controls.
        /// </summary>
        public class ConditionPlaceholder : RulesUserControl<TableViewBase>
        {
            #region Constants
            internal const int AddRemoveButtonWidth = 80;
            #endregion

            #region Construction
            public ConditionPlaceholder()
            {
                InitializeComponents();
            }
            #endregion
            #region Events
            /// <summary>
            /// Raised by the Adding setter and handled by the owning AndConditionControl.
            /// </summary>
            public event EventHandler Add;
            public event EventHandler Delete;
            #endregion
            #region Properties
            /// <summary>
            /// The setter raises Add when set to true and Delete when set to false, on every set,
            /// even when the value does not change.
            /// </summary>
            internal bool Adding
            {
                get
                {
                    return this.adding;
                }
                set
                {
                    this.adding = value;
                    if ( this.Adding )
                    {
                        this.buttonText = "Delete";
                        if ( null != Add )
                        {
                            Add( this, new System.EventArgs() );
                        }
                    }
                    else
                    {
                        this.buttonText = "Add Criteria";
                        if ( null != Delete )
                        {
                            Delete( this, new System.EventArgs() );
                        }
                    }
                }
            }
            #endregion
            #region Methods
            private void InitializeComponents()
            {
                this.conditionControl = new SimpleLeafConditionControl();
                // Runs before any handler is attached to Delete, so this first set only sets the
                // button text and raises nothing.
                this.Adding = false;
            }
            public override void AddControls( SubscriptionConditionControl parent, Dictionary<string, EventHandler> handlers )
            {
                // The link is drawn only for inactive rows. Its script posts back with a handler
                // that calls addRemoveButton_Click.
                if ( !this.Adding )
                {
                    LinkButton button = new LinkButton();
                    button.Width = AddRemoveButtonWidth;
                    // Each render registers the same name again, since this placeholder's GUID
                    // does not change.
                    button.OnClientClick = BuildCustomHandler( "AddRemoveCondition_", handlers, new EventHandler( addRemoveButton_Click ) );
                    button.Text = buttonText;
                    parent.Controls.Add( button );
                }
                if ( this.Adding )
                {
                    conditionControl.AddControls( parent, handlers );
                }
            }
            #endregion
            #region Container
            public Condition Condition
            {
                get
                {
                    return this.conditionControl.Condition;
                }
            }
            #endregion
            #region Event Handlers
            private void addRemoveButton_Click( object sender, EventArgs e )
            {
                // Flipping Adding raises Add or Delete through the setter.
                Adding = !Adding;
            }
            #endregion

            #region Members
            private SimpleLeafConditionControl conditionControl;
            private bool adding;
            private string buttonText;
            #endregion

            protected override void UpdateParentContext()
            {
                this.conditionControl.ParentContext = this.ParentContext;
            }
        }
        /// <summary>
        /// One row of condition input, made of a column list, an operator list and a value box,
        /// read back as a SimpleLeafCondition.
        /// </summary>
        public class SimpleLeafConditionControl : RulesUserControl<TableViewBase>
        {
            #region Constants
            internal const int ColumnChooserWidth = 120;
            internal const int OperatorChooserWidth = 70;
            internal const int ValueTextBoxWidth = 180;
            #endregion

            #region Contruction
            public SimpleLeafConditionControl()
            {
                this.InitializeComponents();
            }
            #endregion
            #region Properties
            /// <summary>
            /// Gets a Condition object that denotes the condition modeled by the control.
            /// </summary>
            public Condition Condition
            {
                [SuppressMessage( "Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods" )]
                get
                {
                    // The condition is built fresh from the current control values on every read.
                    SimpleLeafCondition condition = new SimpleLeafCondition();
                    Microsoft.SqlServer.Management.Smo.Column column = this.columns.Selected;

                    // With no column chosen, Left and Right stay unset and only the operator is
                    // filled in.
                    if ( null != column )
                    {
                        condition.Left = new FieldValue( column.Name );
                    }
                    // Item values equal the operator texts added by PopulateOperators, so they map
                    // back through Operators; e.g. "LIKE" gives SimpleOperator.Like.
                    condition.Operator = Operators[this.operators.Items[this.operators.SelectedIndex].Value];
                    if ( null != column )
                    {
                        try
                        {
                            bool success = false;
                            // The right side is typed by the column's SQL type. The TryParse calls
                            // use the current culture.
                            switch ( column.DataType.SqlDataType )
                            {
                                // currently supports the following SQL dataytypes
                                case SqlDataType.BigInt:
                                // Integer types parse as long; e.g. "42" on an Int column gives
                                // 42.
                                case SqlDataType.Int:
                                case SqlDataType.SmallInt:
                                case SqlDataType.TinyInt:
                                    long lvar;
                                    success = long.TryParse(parameter.Text, out lvar);
                                    if ( success )
                                    {
                                        condition.Right = lvar;
                                    }
                                    break;

                                // Float and Real are parsed as decimal as well.
                                case SqlDataType.Decimal:
                                case SqlDataType.Float:
                                case SqlDataType.Money:
                                case SqlDataType.Real:
                                case SqlDataType.SmallMoney:
                                    decimal dvar;
                                    success = decimal.TryParse( parameter.Text, out dvar );
                                    if ( success )
                                    {
                                        condition.Right = dvar;
                                    }
                                    break;

                                case SqlDataType.DateTime:
                                case SqlDataType.SmallDateTime:
                                    DateTime dtvar;
                                    success = DateTime.TryParse( parameter.Text, out dtvar );
                                    if ( success )
                                    {
                                        condition.Right = dtvar;
                                    }
                                    break;

                                default:
                                    break;
                            }
                            // Text that does not parse, or a column of any other type, becomes a
                            // string constant; e.g. "abc" on an Int column gives
                            // ConstantValue("abc").
                            if ( !success )
                            {
                                condition.Right = new ConstantValue( parameter.Text );
                            }
                        }
                        catch
                        {
                            // if something goes wrong, return no right parameter.
                        }
                    }
                    return condition;


                }
            }
            #endregion
            #region Methods
            private void InitializeComponents()
            {
                this.columns = new SubscriptionConditionControl.ColumnChooser();
                this.operators = new DropDownList();
                this.parameter = new TextBox();

                this.operators.Width = OperatorChooserWidth;
                // AutoPostBack makes a change of operator post the page back.
                this.operators.AutoPostBack = true;

                PopulateOperators();
                // The first operator in the list starts out selected.
                this.operators.SelectedIndex = 0;


                this.parameter.Width = ValueTextBoxWidth;
            }
            /// <summary>
            /// Adds child controls of this user control to the parent control, and registers the appropriate event handlers.
            /// </summary>
            /// <param name="parent">The parent controls to which controls should be added.</param>
            /// <param name="handlers">Dictionary of postback handlers keyed on their names.</param>
            public override void AddControls( SubscriptionConditionControl parent, Dictionary<string, EventHandler> handlers )
            {
                // The order here is the visual order of the row: column, operator, value.
                this.columns.AddControls( parent, handlers );
                parent.Controls.Add( this.operators );
                parent.Controls.Add( this.parameter );
            }
            private void PopulateOperators()
            {
                foreach ( string text in Operators.Keys )
                {
                    this.operators.Items.Add( text );
                }
            }
            #endregion
            #region Container
            /// <summary>
            /// Gets the rules operators
            /// </summary>
            public static Dictionary<string, SimpleOperator> Operators
            {
                [SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode" )]
                get
                {
                    // Built once on first use and shared by all instances; seven operator texts
                    // map to SimpleOperator values.
                    if ( null == rulesOperators )
                    {
                        rulesOperators = new Dictionary<string, SimpleOperator>
                         {
                             { "=", SimpleOperator.Equal },
                             { ">", SimpleOperator.Greater },
                             { "<", SimpleOperator.Less },
                             { ">=", SimpleOperator.GreaterOrEqual },
                             { "<=", SimpleOperator.LessOrEqual },
                             { "LIKE", SimpleOperator.Like },
                             { "<>", SimpleOperator.NotEqual },
                         };
                    }
                    return rulesOperators;
                }
            }
            /// <summary>
            /// Passes the table or view on to the column list, which reloads its names.
            /// </summary>
            protected override void UpdateParentContext()
            {
                this.columns.ParentContext = this.ParentContext;
            }
            #endregion


            #region Members
            private ColumnChooser columns;
            private DropDownList operators;
            private TextBox parameter;
            private static Dictionary<string, SimpleOperator> rulesOperators;
            #endregion
        }
        /// <summary>
        /// Drop-down of the child names of an SMO object P. It keeps the chosen name so it can
        /// return the matching SMO object of type T.
        /// </summary>
        public abstract class SmoListBox<T, P> : RulesUserControl<P> where T : SqlSmoObject where P : SqlSmoObject
        {
            #region Methods
            public SmoListBox()
            {
            }
            protected abstract T GetSelectedFromParent( string name );
            protected abstract void PopulateItems();
            #endregion
            #region Properties
            /// <summary>
            /// Resolves the chosen name through the subclass; null when no parent context is set.
            /// </summary>
            public T Selected
            {
                get
                {
                    if ( null != ParentContext )
                    {
                        return GetSelectedFromParent( this.selectedValue );
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            #endregion
            #region Events
            /// <summary>
            /// Raised by dropDownList_SelectedIndexChanged with the resolved Selected object.
            /// </summary>
            public event EventHandler<SmoEventArgs<T>> SelectedChanged;
            #endregion
            #region Container
            /// <summary>
            /// A new list is made on every render from items, with an empty first entry meaning no
            /// choice.
            /// </summary>
            public override void AddControls( SubscriptionConditionControl parent, Dictionary<string, EventHandler> handlers )
            {
                DropDownList list = new DropDownList();
                list.AutoPostBack = true;
                list.Width = 140;
                // Index 0 is the empty entry, so item i lands at index i. For example, items "Id",
                // "Price" with "Price" chosen gives index 2. A chosen name that is not in items
                // falls back to 0.
                int selectedIndex = 0;
                list.Items.Add( string.Empty );
                int i = 0;
                foreach ( string name in items )
                {
                    ++i;
                    if ( name == selectedValue )
                        selectedIndex = i;
                    list.Items.Add( name );
                }
                list.SelectedIndex = selectedIndex;
                // The handler is attached on each render because the list itself is new each time.
                list.SelectedIndexChanged += new EventHandler( dropDownList_SelectedIndexChanged );
                parent.Controls.Add( list );
            }
            protected override void UpdateParentContext()
            {
                // The names are cleared first, so a null context leaves the list with only the
                // empty entry.
                this.items.Clear();
                if ( null != ParentContext )
                {
                    this.PopulateItems();
                }
            }
            #endregion
            #region Event Handlers
            /// <summary>
            /// Stores the posted value and raises SelectedChanged only when it differs, by ordinal
            /// compare, from the last value handled; the same name posted twice raises it once.
            /// </summary>
            private void dropDownList_SelectedIndexChanged( object sender, EventArgs e )
            {
                DropDownList list = ( DropDownList )sender;
                this.selectedValue = list.SelectedValue;
                if ( 0 != string.Compare( this.selectedValue, this.previousValue, StringComparison.Ordinal ) )
                {
                    if ( null != SelectedChanged )
                    {
                        SelectedChanged( this, new SmoEventArgs<T>( this.Selected ) );
                    }
                }
                this.previousValue = this.selectedValue;
            }
            #endregion
            #region Members
            private string previousValue;
            protected List<string> items = new List<string>();
            protected string selectedValue = string.Empty;
            #endregion

        }
        /// <summary>
        /// List of the column names of a table or view; the choice resolves to its SMO Column.
        /// </summary>
        public class ColumnChooser : SmoListBox<Microsoft.SqlServer.Management.Smo.Column, Microsoft.SqlServer.Management.Smo.TableViewBase>
        {
            #region Methods
            protected override Microsoft.SqlServer.Management.Smo.Column GetSelectedFromParent( string name )
            {
                // Looks the column up by the stored selectedValue.
                return this.ParentContext.Columns[this.selectedValue];
            }
            protected override void PopulateItems()
            {
                // Names are added in the order of the Columns collection.
                foreach ( Microsoft.SqlServer.Management.Smo.Column column in ParentContext.Columns )
                {
                    this.items.Add( column.Name );
                }
            }
            #endregion
        }
        #endregion

        #region Properties
        /// <summary>
        /// DefaultValue only informs the designer. The field stays null until set, and
        /// ConditionState.InitializeComponents passes it to the SMO Server constructor.
        /// </summary>
        [System.ComponentModel.Category( "General" )]
        [System.ComponentModel.DefaultValue( ".")]
        [System.ComponentModel.Bindable( true )]
        public string Server
        {
            get
            {
                return this.server;
            }
            set
            {
                this.server = value;
            }
        }
        [System.ComponentModel.Category( "General" )]
        [System.ComponentModel.Bindable( true )]
        [System.ComponentModel.DefaultValue( "" )]
        public string Instance
        {
            get
            {
                return this.instance;
            }
            set
            {
                this.instance = value;
            }
        }
        [System.ComponentModel.Category( "General" )]
        [System.ComponentModel.Bindable( true )]
        [System.ComponentModel.DefaultValue( "" )]
        public string Application
        {
            get
            {
                return this.application;
            }
            set
            {
                this.application = value;
            }
        }
        [System.ComponentModel.Category( "General" )]
        [System.ComponentModel.Bindable( true )]
        [System.ComponentModel.DefaultValue( "" )]
        public string SubscriptionClass
        {
            get
            {
                return this.subscriptionClass;
            }
            set
            {
                this.subscriptionClass = value;
            }
        }
        [System.ComponentModel.Category( "General" )]
        [System.ComponentModel.Bindable( true )]
        [System.ComponentModel.DefaultValue( "" )]
        public string RuleName
        {
            get
            {
                return ruleName;
            }
            set
            {
                this.ruleName = value;
            }
        }
        /// <summary>
        /// When set, SubscriptionCreator fills the subscriber box with it and disables the box.
        /// </summary>
        [System.ComponentModel.Category( "General" )]
        [System.ComponentModel.Bindable( true )]
        [System.ComponentModel.DefaultValue( "" )]
        public string SubscriberId
        {
            get
            {
                return this.subscriberId;
            }
            set
            {
                this.subscriberId = value;
            }
        }
        /// <summary>
        /// Returns the one ConditionState per session, creating and storing it on first use.
        /// </summary>
        private ConditionState State
        {
            get
            {
                if ( null == this.conditionState )
                {
                    // Session access throws when session state is unavailable. The state is then
                    // kept only in this instance, for this request.
                    try
                    {
                        conditionState = ( ConditionState )Page.Session[conditionStateName];
                    }
                    catch { }
                    if ( null == conditionState )
                    {
                        conditionState = new ConditionState( this );
                        try
                        {
                            Page.Session[conditionStateName] = conditionState;
                        }
                        catch { }
                    }
                }
                // The cached state may come from an earlier request, so its Parent is pointed at
                // this request's control before use.
                conditionState.Parent = this;
                return this.conditionState;
            }
        }
        #endregion

        #region Const
        /// <summary>
        /// Session key under which the state is stored.
        /// </summary>
        private const string conditionStateName = "Microsoft.SqlServer.NotificationServices.Rules.Web.ConditionState";
        #endregion

        #region Members
        private string server;
        private string instance;
        private string application;
        private string subscriptionClass;
        private string ruleName;
        private string subscriberId;
        private ConditionState conditionState;
        #endregion

        #region Methods
        /// <summary>
        /// Exceptions are written to the trace and then rethrown, so page error handling still sees them.
        /// </summary>
        protected override void CreateChildControls()
        {
            try
            {
                // Child controls exist only after this call, which may also run a pending custom
                // handler such as adding a row.
                this.State.Render();
            }
            catch ( Exception ex )
            {
                System.Diagnostics.Trace.TraceError( ex.ToString( ) );
                throw;
            }
        }
        #endregion
    }
}
