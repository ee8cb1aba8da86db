// Stand-in for the notification instances of the database server (Microsoft.SqlServer.Management.Nmo),
// which can't be had here: read from the same XML catalog as the Smo stand-in, each object knowing its
// parent, up to the server.
using System.Xml.Linq;

namespace Microsoft.SqlServer.Management.Nmo
{
    using Microsoft.SqlServer.Management.Smo;

    public class NotificationServices
    {
        internal NotificationServices(Server parent, XElement catalog)
        {
            Parent = parent;
            Instances = new SmoCollection<Instance>(catalog.Elements("instance"), e => new Instance(this, e));
        }

        public Server Parent { get; private set; }

        public SmoCollection<Instance> Instances { get; private set; }
    }

    public class Instance : SqlSmoObject
    {
        /// <summary>
        /// The management library's own Instance can be created in code from a parent and a name;
        /// here it exists only as read from a catalog element, with its applications loaded at
        /// once.
        /// </summary>
        internal Instance(NotificationServices parent, XElement element) : base(element)
        {
            Parent = parent;
            Applications = new SmoCollection<Application>(element.Elements("application"), e => new Application(this, e));
        }

        public NotificationServices Parent { get; private set; }

        public SmoCollection<Application> Applications { get; private set; }
    }

    public class Application : SqlSmoObject
    {
        internal Application(Instance parent, XElement element) : base(element)
        {
            Parent = parent;
            DatabaseName = (string)element.Attribute("database");
            SubscriptionClasses = new SmoCollection<SubscriptionClass>(element.Elements("subscriptionClass"), e => new SubscriptionClass(this, e));
        }

        public Instance Parent { get; private set; }

        public string DatabaseName { get; private set; }

        public SmoCollection<SubscriptionClass> SubscriptionClasses { get; private set; }
    }

    public class SubscriptionClass : SqlSmoObject
    {
        internal SubscriptionClass(Application parent, XElement element) : base(element)
        {
            Parent = parent;
            SubscriptionFields = new SubscriptionFieldCollection(element);
            SubscriptionConditionEventRules = new SmoCollection<SubscriptionConditionEventRule>(element.Elements("rule"), e => new SubscriptionConditionEventRule(this, e));
        }

        public Application Parent { get; private set; }

        public SubscriptionFieldCollection SubscriptionFields { get; private set; }

        public SmoCollection<SubscriptionConditionEventRule> SubscriptionConditionEventRules { get; private set; }
    }

    public class SubscriptionFieldCollection : SmoCollection<SubscriptionField>
    {
        internal SubscriptionFieldCollection(XElement subscriptionClass) : base(subscriptionClass.Elements("field"), e => new SubscriptionField(e)) { }
    }

    public class SubscriptionField : SqlSmoObject
    {
        internal SubscriptionField(XElement element) : base(element) { }
    }

    /// <summary>
    /// Its input type is a table or view of the application's database, by name and schema.
    /// </summary>
    public class SubscriptionConditionEventRule : SqlSmoObject
    {
        internal SubscriptionConditionEventRule(SubscriptionClass parent, XElement element) : base(element)
        {
            Parent = parent;
            InputTypeName = (string)element.Attribute("inputTypeName");
            InputTypeSchema = (string)element.Attribute("inputTypeSchema");
        }

        public SubscriptionClass Parent { get; private set; }

        public string InputTypeName { get; private set; }

        public string InputTypeSchema { get; private set; }
    }
}
