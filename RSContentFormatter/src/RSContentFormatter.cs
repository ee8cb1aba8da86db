using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Net;
using Microsoft.SqlServer.NotificationServices;
using Microsoft.SqlServer.ReportingServices2005.Execution;

namespace RSContentFormatter
{
    // The RSContentFormatter class implements the IContentFormatter interface
    // using the Reporting Services SOAP API. The FormatContent method 
    // demonstrates how to call the LoadReport, SetExecutionParameters, and Render
    // SOAP API methods using the Reporting Services reportExecutionService Web
    // service. It renders an entire report that includes a chart.
    public class RSContentFormatter :
        IContentFormatter
    {
        /// <summary>
        /// Each call builds a new proxy and session, so no state is shared between notifications.
        /// </summary>
        private static string Render(string songTitle)
        {
            // Create a Web service proxy
            ReportExecutionService rs = new ReportExecutionService();

            // Authenticate to the Web service using Windows credentials
            // You should parameterize the URL in your implementation
            rs.Url = @"http://localhost/reportserver/ReportExecution2005.asmx";
            // Requests run under the process's current Windows identity, so that account needs
            // access to the report on the server.
            rs.Credentials = System.Net.CredentialCache.DefaultCredentials;

            // Use an HTML formatted device type
            string format = "HTML4.0";   // use "CSV" or "XML" 

            // Prepare report parameter.
            ParameterValue[] reportParameters = new ParameterValue[1];
            reportParameters[0] = new ParameterValue();
            // Must match the report's parameter name exactly, or SetExecutionParameters fails.
            reportParameters[0].Name = "SongTitle";
            reportParameters[0].Value = songTitle;

            // Declare variables for referencing the output a report when rendering.
            // With reports that take parameters. you should also declare a variable
            // for the parameter array; otherwise, remove the SetExecutionParameters call.
            string encoding;     // will account for multiple encodings
            string mimeType;     // will account for multiple MIME types
            string extension;
            Warning[] warnings = null;
            string[] streamIDs = null;

            // Load the report. No history snapshot is requested,
            // so a null history ID is passed to the LoadReport method.
            rs.LoadReport("/Report/Report2", null);

            // Execute the report
            rs.SetExecutionParameters(reportParameters, null);
            // Render runs on the execution session LoadReport opened on this proxy, so LoadReport
            // and SetExecutionParameters must come first on the same instance.
            Byte[] results = rs.Render(format, null, out extension, out mimeType,
                out encoding, out warnings, out streamIDs);

            // Create a UTF8 encoding object.
            UTF8Encoding enc = new UTF8Encoding();

            // Get the results as a string
            return enc.GetString(results);
        }


        public void Close()
        {
        }
        
        /// <summary>
        /// Locale, device type and recipient are ignored; every subscriber gets the same page for a
        /// given title.
        /// </summary>
        public string FormatContent(string subscriberLocale, string deviceTypeName, RecipientInfo recipientInfo, Hashtable[] rawContent)
        {
                // Only the first row's SongTitle is read, so a digest batch still yields one
                // report; an empty array throws IndexOutOfRange and a missing key passes null.
                return Render((string)rawContent[0]["SongTitle"]);
        }

        public void Initialize(System.Collections.Specialized.StringDictionary arguments, bool digest)
        {
        }
    }
}
