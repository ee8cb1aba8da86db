using System;
using System.Collections;
using System.Collections.Specialized;
using Microsoft.SqlServer.NotificationServices;

namespace RSContentFormatter.Example
{
    // Does the notification platform's part, which can't be had here: loads the formatter, formats
    // one notification whose SongTitle is the title given on the command line, prints the result and
    // closes the formatter.
    class Program
    {
        static void Main(string[] args)
        {
            IContentFormatter formatter = new RSContentFormatter();
            formatter.Initialize(new StringDictionary(), false);

            Hashtable row = new Hashtable();
            row["SongTitle"] = string.Join(" ", args);
            Console.WriteLine(formatter.FormatContent("en-US", "DefaultDevice", new RecipientInfo(), new Hashtable[] { row }));

            formatter.Close();
        }
    }
}
