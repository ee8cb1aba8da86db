// Stand-in for the database server's management objects (Microsoft.SqlServer.Management.Smo), which
// can't be had here: an in-memory object model of one server, loaded from an XML catalog, with only the
// members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.SqlServer.Management.Smo
{
    using Microsoft.SqlServer.Management.Nmo;

    /// <summary>
    /// Every object of the catalog has a name, and shows it, so a chooser lists it by name.
    /// </summary>
    public abstract class SqlSmoObject
    {
        protected SqlSmoObject(XElement element)
        {
            Name = (string)element.Attribute("name");
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Objects in catalog order, looked up by name; an unknown name gives null.
    /// </summary>
    public class SmoCollection<T> : IEnumerable<T> where T : SqlSmoObject
    {
        protected readonly List<T> items = new List<T>();

        internal SmoCollection(IEnumerable<XElement> elements, Func<XElement, T> create)
        {
            foreach (XElement element in elements)
            {
                items.Add(create(element));
            }
        }

        public int Count { get { return items.Count; } }

        public T this[int index] { get { return items[index]; } }

        public T this[string name] { get { return items.Find(item => item.Name == name); } }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// Tables or views, looked up by name and schema.
    /// </summary>
    public class SchemaObjectCollection<T> : SmoCollection<T> where T : TableViewBase
    {
        internal SchemaObjectCollection(IEnumerable<XElement> elements, Func<XElement, T> create) : base(elements, create) { }

        public T this[string name, string schema]
        {
            get { return items.Find(item => item.Name == name && item.schema == schema); }
        }
    }

    public class Server : SqlSmoObject
    {
        /// <summary>
        /// Loads the catalog named by STANDIN_SERVER_XML, else the server.xml shipped beside this assembly.
        /// </summary>
        public Server(string name) : this(XElement.Load(CatalogPath()))
        {
        }

        Server(XElement catalog) : base(catalog)
        {
            Databases = new SmoCollection<Database>(catalog.Elements("database"), e => new Database(e));
            NotificationServices = new NotificationServices(this, catalog);
        }

        public SmoCollection<Database> Databases { get; private set; }

        public NotificationServices NotificationServices { get; private set; }

        static string CatalogPath()
        {
            string path = Environment.GetEnvironmentVariable("STANDIN_SERVER_XML");
            if (string.IsNullOrEmpty(path))
            {
                // CodeBase, not Location: ASP.NET runs a shadow copy that has no server.xml beside it.
                string assembly = new Uri(typeof(Server).Assembly.CodeBase).LocalPath;
                path = Path.Combine(Path.GetDirectoryName(assembly), "server.xml");
            }
            return path;
        }
    }

    public class Database : SqlSmoObject
    {
        internal Database(XElement element) : base(element)
        {
            Tables = new SchemaObjectCollection<Table>(element.Elements("table"), e => new Table(e));
            Views = new SchemaObjectCollection<View>(element.Elements("view"), e => new View(e));
        }

        public SchemaObjectCollection<Table> Tables { get; private set; }

        public SchemaObjectCollection<View> Views { get; private set; }
    }

    public abstract class TableViewBase : SqlSmoObject
    {
        internal readonly string schema;

        protected TableViewBase(XElement element) : base(element)
        {
            schema = (string)element.Attribute("schema");
            Columns = new SmoCollection<Column>(element.Elements("column"), e => new Column(e));
        }

        public SmoCollection<Column> Columns { get; private set; }
    }

    public class Table : TableViewBase
    {
        internal Table(XElement element) : base(element) { }
    }

    public class View : TableViewBase
    {
        internal View(XElement element) : base(element) { }
    }

    public class Column : SqlSmoObject
    {
        internal Column(XElement element) : base(element)
        {
            DataType = new DataType((SqlDataType)Enum.Parse(typeof(SqlDataType), (string)element.Attribute("type")));
        }

        public DataType DataType { get; private set; }
    }

    public class DataType
    {
        internal DataType(SqlDataType sqlDataType)
        {
            SqlDataType = sqlDataType;
        }

        public SqlDataType SqlDataType { get; private set; }
    }

    public enum SqlDataType
    {
        BigInt, Binary, Bit, Char, DateTime, Decimal, Float, Image, Int, Money, NChar, NText, NVarChar,
        NVarCharMax, Real, SmallDateTime, SmallInt, SmallMoney, TinyInt
    }
}
