// Stand-in for the notification platform's API (Microsoft.SqlServer.NotificationServices), which can't
// be had here: adding a subscriber or a subscription prints to standard output what the platform would
// store. The instances it knows are those of server "."'s catalog (see the Smo stand-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Microsoft.SqlServer.NotificationServices.Rules;

namespace Microsoft.SqlServer.NotificationServices
{
    public class NSInstance
    {
        internal readonly string name;

        public NSInstance(string instanceName)
        {
            name = instanceName;
        }

        internal static Management.Nmo.Instance Find(NSInstance instance)
        {
            Management.Nmo.Instance found = null == instance ? null : new Management.Smo.Server(".").NotificationServices.Instances[instance.name];
            if (null == found)
            {
                throw new InvalidOperationException("The notification instance does not exist.");
            }
            return found;
        }
    }

    public class NSApplication
    {
        internal readonly NSInstance instance;
        internal readonly string name;

        public NSApplication(NSInstance instance, string applicationName)
        {
            this.instance = instance;
            name = applicationName;
        }

        internal static void Check(NSApplication application)
        {
            if (null == application || null == NSInstance.Find(application.instance).Applications[application.name])
            {
                throw new InvalidOperationException("The notification application does not exist.");
            }
        }
    }

    public class Subscriber
    {
        readonly NSInstance instance;

        public Subscriber(NSInstance instance)
        {
            this.instance = instance;
        }

        public string SubscriberId { get; set; }

        /// <summary>
        /// Unlike the platform, which stores the subscriber in the instance's database, this stub
        /// only prints a line; a missing instance or an empty id throws first, and then nothing is
        /// printed.
        /// </summary>
        public void Add()
        {
            NSInstance.Find(instance);
            CheckSubscriberId(SubscriberId);
            Console.WriteLine("Subscriber added: instance {0}, subscriber {1}", instance.name, SubscriberId);
        }

        internal static void CheckSubscriberId(string subscriberId)
        {
            if (string.IsNullOrEmpty(subscriberId))
            {
                throw new ArgumentException("A subscriber id is required.");
            }
        }
    }

    public class Subscription
    {
        readonly NSApplication application;
        readonly string subscriptionClassName;
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public Subscription(NSApplication application, string subscriptionClassName)
        {
            this.application = application;
            this.subscriptionClassName = subscriptionClassName;
        }

        public string SubscriberId { get; set; }

        public string RuleName { get; set; }

        public Condition Condition { get; set; }

        public void SetFieldValue(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        /// <summary>
        /// The condition's text is taken first, so a condition that cannot be evaluated stores nothing.
        /// </summary>
        public void Add()
        {
            // Where the platform's Add stores the subscription and returns its id, this stub
            // returns nothing and only prints the record, after the application and subscriber id
            // checks.
            NSApplication.Check(application);
            Subscriber.CheckSubscriberId(SubscriberId);
            string condition = Condition.ToString();
            Console.WriteLine("Subscription added: instance {0}, application {1}, subscription class {2}, subscriber {3}, rule {4}",
                application.instance.name, application.name, subscriptionClassName, SubscriberId, RuleName);
            foreach (KeyValuePair<string, string> field in fields)
            {
                Console.WriteLine("  field {0} = {1}", field.Key, field.Value);
            }
            Console.WriteLine("  condition {0}", condition);
        }
    }

    public class RecipientInfo
    {
    }

    /// <summary>
    /// What a content formatter plug-in implements: the platform calls Initialize, then FormatContent
    /// for each notification, then Close.
    /// </summary>
    public interface IContentFormatter
    {
        void Initialize(StringDictionary arguments, bool digest);

        string FormatContent(string subscriberLocale, string deviceTypeName, RecipientInfo recipientInfo, Hashtable[] rawContent);

        void Close();
    }
}
