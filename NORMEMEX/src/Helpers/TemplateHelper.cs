/*
 * Loads the embedded report.html asset, fills it from the given parameters through
 * ReportHelper.RenderToHTML and returns the resulting HTML string.
 */
using Avalonia.Media;
using Avalonia.Platform;
using NORMEMEX.Common.Config;
using System;

namespace NORMEMEX.Helpers
{
    public class TemplateHelper
    {
        public static string GenerateReport(ParametersType parameters)
        {
            // 1. 获取嵌入的资源
            var uri = new Uri("avares://NORMEMEX/Assets/templates/report.html");
            var html = AssetsHelper.LoadFileFromResource(uri);

            var content = ReportHelper.RenderToHTML(html, parameters);
            return content;
        }
    }
}
