// Stand-in for the report server's execution web service
// (Microsoft.SqlServer.ReportingServices2005.Execution): a renderer, which is not rebuilt here. Render
// in "HTML4.0" gives a plain HTML page naming the loaded report and listing its parameters.
using System;
using System.Net;
using System.Text;

namespace Microsoft.SqlServer.ReportingServices2005.Execution
{
    public class ParameterValue
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    public class Warning
    {
    }

    public class ReportExecutionService
    {
        string report;
        ParameterValue[] parameters = new ParameterValue[0];

        public string Url { get; set; }

        public ICredentials Credentials { get; set; }

        /// <summary>
        /// The web service's LoadReport returns an ExecutionInfo and uses historyId to pick a
        /// snapshot; this stub returns nothing and only keeps the path, and it never uses Url or
        /// Credentials.
        /// </summary>
        public void LoadReport(string report, string historyId)
        {
            this.report = report;
        }

        public void SetExecutionParameters(ParameterValue[] parameters, string parameterLanguage)
        {
            this.parameters = parameters;
        }

        public byte[] Render(string format, string deviceInfo, out string extension, out string mimeType,
            out string encoding, out Warning[] warnings, out string[] streamIds)
        {
            if (null == report)
            {
                throw new InvalidOperationException("No report is loaded.");
            }
            if ("HTML4.0" != format)
            {
                throw new NotSupportedException("Only HTML4.0 is rendered.");
            }
            StringBuilder html = new StringBuilder();
            html.AppendFormat("<html><head><title>{0}</title></head><body><h1>{0}</h1><table>", WebUtility.HtmlEncode(report));
            foreach (ParameterValue parameter in parameters)
            {
                html.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>", WebUtility.HtmlEncode(parameter.Name), WebUtility.HtmlEncode(parameter.Value));
            }
            html.Append("</table></body></html>");
            extension = "html";
            mimeType = "text/html";
            encoding = "utf-8";
            warnings = new Warning[0];
            streamIds = new string[0];
            return Encoding.UTF8.GetBytes(html.ToString());
        }
    }
}
