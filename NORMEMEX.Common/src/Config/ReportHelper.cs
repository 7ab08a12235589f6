/*
 * Produces report data and renders parameter reports as HTML. ParseFrom builds a ReportData
 * stamped with the current UTC time, a new Guid and the upper-cased report type. RenderToHTML
 * turns each parameter item's name/value reports into an HTML list entry and puts the joined
 * entries into a template.
 */
using NORMEMEX.Common.Config.Report;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Utils;
using System.Net;
using System.Text;
using System.Text.Json.Serialization;

namespace NORMEMEX.Common.Config
{
    [JsonSerializable(typeof(ReportData))]
    // Source-generated JSON serializer for Report data.
    public partial class ReportHelper : JsonSerializerContext
    {
        public static ReportData ParseFrom(ParametersType parameters)
        {
            ReportData report = new();
            report.ReportDate = System.DateTime.UtcNow;
            report.ReportDescription = "Report Description";
            report.ReportId = System.Guid.NewGuid();
            // A null type becomes an empty string, so ReportType is never null.
            report.ReportType = parameters.type?.ToUpper() ?? "";
            foreach (ParamItemType item in parameters.parameters)
            {
            }
            return report;
        }
        public static string RenderToHTML(string template, ParametersType parameters)
        {
            string tagOfEntryContent = "{@ENTRY}";
            var htmlReportContent = new StringBuilder();

            string reportContent, currentRow;

            foreach (ParamItemType item in parameters.parameters)
            {
                StringBuilder rowBuilder = new StringBuilder();
                // Items without reports add no list entry at all.
                if (item.reports.Count > 0)
                {
                    item.reports.ForEach(report =>
                    {
                        // Interpolating first turns a null name or value into an empty cell before
                        // encoding.
                        rowBuilder.Append($"<tr><td>{WebUtility.HtmlEncode($"{report.name}")}</td><td>{WebUtility.HtmlEncode($"{report.value}")}</td></tr>");
                    });

                    currentRow = $"<li><div><h3>{WebUtility.HtmlEncode($"{item.alias}")} ({WebUtility.HtmlEncode($"{item.section}")})</h3><table>{rowBuilder.ToString()}</table></div></li>";
                    // Items in the default section show only their alias, without the section in
                    // parentheses.
                    if (item.section == SectionNames.SECTION_DEFAULT)
                    {
                        currentRow = $"<li><div><h3>{WebUtility.HtmlEncode($"{item.alias}")}</h3><table>{rowBuilder.ToString()}</table></div></li>";
                    }

                    htmlReportContent.Append(currentRow);
                }

            }

            // Every occurrence of the placeholder is replaced; a template without it is returned
            // unchanged.
            reportContent = template.Replace(tagOfEntryContent, htmlReportContent.ToString());

            return reportContent;
        }
    }
}
