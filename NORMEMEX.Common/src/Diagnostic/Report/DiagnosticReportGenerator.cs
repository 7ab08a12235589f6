/*
 * Turns a finished diagnostic report into three outputs: a Markdown document built in a
 * StringBuilder, a plain-text log of the bus traffic written to a file, and an A4 PDF drawn with
 * PdfSharp. The Markdown path and the nested PDF renderer walk the same sections in the same
 * order. They share the static helpers for token matching, manufacturer lookup, group formatting
 * and the FR-004/FR-007 parameter rows, and repeat the same device-status rules inline. The PDF
 * renderer keeps its page, graphics object and vertical cursor as instance state, so fonts must be
 * set up and a first page added before anything is drawn.
 */
using System.Text;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Fonts;
using System.Reflection;
using NORMEMEX.Common.Diagnostic.Models;
using NORMEMEX.Common.Product;

namespace NORMEMEX.Common.Diagnostic.Report
{
    public static class DiagnosticReportGenerator
    {
        /// <summary>
        /// Serves two purposes: it is the FR status text for a group with no critical or warning
        /// result, and the recommendation for a parameter whose values agree across devices. In the
        /// PDF the check mark is stripped, leaving "Passed", which the status brush colours green.
        /// </summary>
        private const string PassedStatusRecommendation = "✅ Passed";
        /// <summary>
        /// Given to every value row of an FR-004 parameter whose raw values differ between devices;
        /// in the PDF the leading warning sign becomes "!", so the text is coloured as a warning.
        /// </summary>
        private const string Fr004WarningStatusRecommendation = "⚠️ Warning Verify if this is expected.";

        /// <summary>
        /// Fixed row order for the FR-004 table: these names come first, then the DT8 names, then
        /// any PRIMARY n DIMLEVEL keys. Each name is looked up as a key in every device's
        /// Variables, and a name that no device holds produces no row.
        /// </summary>
        private static readonly string[] Fr004Part102ParameterOrder =
        [
            "minLevel", "maxLevel", "PHM", "powerOnLevel", "systemFailureLevel",
            "extendedFadeTime", "fadeTime", "fadeRate",
            "scene0", "scene1", "scene2", "scene3", "scene4", "scene5", "scene6", "scene7",
            "scene8", "scene9", "scene10", "scene11", "scene12", "scene13", "scene14", "scene15"
        ];

        /// <summary>
        /// Appended after the part 102 names. The coordinate, colour temperature and Tc entries
        /// print as four-digit hex through FormatFr004VariableValue, while colourTypeFeatures and
        /// RGBWAF_CONTROL print as two-digit hex.
        /// </summary>
        private static readonly string[] Fr004Dt8ParameterOrder =
        [
            "colourTypeFeatures",
            "x-COORDINATE", "y-COORDINATE", "TEMPORARY x-COORDINATE", "TEMPORARY y-COORDINATE",
            "TEMPORARY COLOUR TEMPERATURE TC", "Tc Coolest", "Tc Warmest", "RGBWAF_CONTROL"
        ];

        /// <summary>
        /// Listed first in the FR-007 table; membership in this array also selects
        /// FormatFr007VariableValue instead of the FR-004 formatter.
        /// </summary>
        private static readonly string[] Fr007ExclusiveParameterOrder =
        [
            "actualLevel", "PHYSICAL COOLEST", "PHYSICAL WARMEST", "TEMPORARY COLOUR TYPE"
        ];

        /// <summary>
        /// FR-007 part 102 names, ordered differently from the FR-004 list and without the extended
        /// fade time and the two failure-related levels; these names use the FR-004 formatter.
        /// </summary>
        private static readonly string[] Fr007Part102ParameterOrder =
        [
            "minLevel", "maxLevel", "PHM", "powerOnLevel",
            "scene0", "scene1", "scene2", "scene3", "scene4", "scene5", "scene6", "scene7",
            "scene8", "scene9", "scene10", "scene11", "scene12", "scene13", "scene14", "scene15",
            "fadeTime", "fadeRate"
        ];

        /// <summary>
        /// Added to the FR-007 table only when at least one device holds a colourTypeFeatures
        /// variable.
        /// </summary>
        private static readonly string[] Fr007Dt8ParameterOrder =
        [
            "Tc Coolest", "Tc Warmest", "RGBWAF_CONTROL"
        ];

        /// <summary>
        /// Builds the report top to bottom in one StringBuilder: header, executive summary, device
        /// inventory (only when devices were found), one subsection per checker name, and a log
        /// pointer when any log entries exist. productDb is consulted only for model names, so when
        /// it is null every model other than N/A reads Unknown.
        /// </summary>
        public static string GenerateMarkdown(DiagnosticReport report, ProductDALIGears? productDb = null)
        {
            var sb = new StringBuilder();

            sb.AppendLine("# DALI Diagnostic Report");
            sb.AppendLine($"**Project:** {report.ProjectName} | **Engineer:** {report.EngineerName} | **Date:** {report.DiagnosticDate:yyyy-MM-dd HH:mm:ss}");
            sb.AppendLine();

            // Executive Summary
            sb.AppendLine("## 1. Executive Summary");
            sb.AppendLine();
            // Critical outranks warning, so a report with 1 critical and 5 warnings still reads
            // Critical Issues Found. Only the counts stored on the report decide this; the Results
            // list is not consulted.
            var statusText = report.CriticalCount > 0 ? "🔴 Critical Issues Found" :
                             report.WarningCount > 0 ? "🟡 Warning Issues Found" : "🟢 All Checks Passed";
            sb.AppendLine($"**Overall Status:** {statusText}");
            sb.AppendLine();
            sb.AppendLine($"- **Total Devices:** {report.TotalDevices}");
            sb.AppendLine($"- **Critical Issues:** {report.CriticalCount} | **Warning Issues:** {report.WarningCount} | **Info Items:** {report.InfoCount}");
            sb.AppendLine($"- **Recommendation:** {GetTopRecommendation(report)}");
            sb.AppendLine();

            // Device Inventory
            if (report.DiscoveredDevices.Any())
            {
                sb.AppendLine("## 2. Device Inventory");
                sb.AppendLine();
                sb.AppendLine("| A | Groups | Manufacturer | Model | GTIN | Firmware | Hardware | Status | Issues |");
                sb.AppendLine("|------|--------|--------------|-------|------|----------|----------|--------|--------|");

                // Rows are sorted numerically by short address, so 2 comes before 10, and the
                // address is printed zero-padded to two digits (5 becomes 05).
                foreach (var device in report.DiscoveredDevices.OrderBy(d => d.ShortAddress))
                {
                    var groups = FormatGroupAddresses(device.GroupAddresses);
                    // A GTIN of 0 is treated as not read and shown as N/A;
                    // ResolveManufacturerAndModel also returns N/A for both manufacturer and model
                    // in that case.
                    var gtin = device.GTIN > 0 ? device.GTIN.ToString() : "N/A";
                    var fw = !string.IsNullOrEmpty(device.FirmwareVersion) ? device.FirmwareVersion : "N/A";
                    var hw = !string.IsNullOrEmpty(device.HardwareVersion) ? device.HardwareVersion : "N/A";
                    var (manufacturer, model) = ResolveManufacturerAndModel(device.GTIN, productDb);

                    // For these two manufacturer labels the firmware and hardware strings are
                    // replaced whatever the device reported. The PDF inventory repeats the same
                    // rule, so the two places must change together.
                    if (manufacturer == "TRIDONIC" || manufacturer == "OSRAM")
                    {
                        fw = "Unknown";
                        hw = "Unknown";
                    }

                    // Status check
                    var deviceResults = report.Results.Where(r => r.DeviceAddress != null && (ContainsToken(r.DeviceAddress, $"A{device.ShortAddress}") || ContainsToken(r.DeviceAddress, $"A{device.ShortAddress:D2}")) && !r.IsPassed).ToList();
                    // A device with any critical failure shows Critical even if it also has
                    // warnings; failures with neither severity leave it at OK.
                    var statusStr = deviceResults.Any(i => i.Severity == Severity.Critical) ? "🔴 Critical" :
                                    deviceResults.Any(i => i.Severity == Severity.Warning) ? "🟡 Warning" : "🟢 OK";
                    // Each failing checker contributes only the first word of its name, for
                    // example FR-005 from a name beginning "FR-005 ...", and repeated words
                    // collapse to one entry.
                    var issuesStr = deviceResults.Any() ? string.Join(", ", deviceResults.Select(i => i.CheckerName.Split(' ')[0]).Distinct()) : "-";

                    sb.AppendLine($"| {device.ShortAddress:D2} | {groups} | {manufacturer} | {model} | {gtin} | {fw} | {hw} | {statusStr} | {issuesStr} |");
                }
                sb.AppendLine();
            }

            // Detailed Results by FR
            sb.AppendLine("## 3. Detailed Results by FR");
            sb.AppendLine();

            // Groups keep the order in which each checker name first appears in Results, so
            // sections follow the order in which the checks were recorded.
            var grouped = report.Results.GroupBy(r => r.CheckerName);
            foreach (var group in grouped)
            {
                var hasCritical = group.Any(r => r.Severity == Severity.Critical);
                var hasWarning = group.Any(r => r.Severity == Severity.Warning);
                // The status looks at the severity of every result in the group, passed or not, so
                // a group holding only Info results reads Passed.
                var frStatus = hasCritical ? "❌ Failed" : hasWarning ? "⚠️ Warning" : PassedStatusRecommendation;

                sb.AppendLine($"### {group.Key}");
                sb.AppendLine($"**Status:** {frStatus}");
                // Every Info result with a non-blank description becomes its own line under the
                // status, before any table.
                foreach (var infoDescription in GetInfoDescriptions(group))
                    sb.AppendLine(infoDescription);
                sb.AppendLine();

                var failures = group.Where(r => !r.IsPassed).ToList();
                // FR-004 and the FR-007 validity checker replace the failure table with a
                // per-parameter value table built from the device snapshots, so their table
                // appears even when nothing failed; every other checker gets a table only when it
                // has failures.
                if (group.Key.StartsWith("FR-004"))
                {
                    AppendUnifiedParameterTableSection(sb, BuildFr004UnifiedParameterRows(report.DiscoveredDevices));
                }
                else if (group.Key.StartsWith("FR-007 Parameter Validity Check (NFR-006)"))
                {
                    AppendUnifiedParameterTableSection(sb, BuildFr007UnifiedParameterRows(report));
                }
                else if (failures.Any())
                {
                    // A single failure with an expected value is enough to switch the whole group
                    // to the five-column layout; failures without an expected value show - in that
                    // column.
                    var hasExpectedValue = failures.Any(r => !string.IsNullOrEmpty(r.ExpectedValue));
                    if (hasExpectedValue)
                    {
                        // Failures with identical description, actual value and expected value
                        // merge into one row that lists all their devices. For example, three
                        // matching failures on A3, A1 and A2 give one row with devices "A1, A2,
                        // A3"; the recommendation comes from the first failure in the merged set.
                        var groupedExpected = failures.GroupBy(r => new { r.Description, Actual = r.ActualValue ?? "-", Expected = r.ExpectedValue ?? "-" })
                            .Select(g => new
                            {
                                g.Key.Actual,
                                g.Key.Description,
                                g.Key.Expected,
                                Recommendation = g.First().Recommendation ?? "-",
                                Devices = string.Join(", ", g.Select(r => r.DeviceAddress ?? "-").OrderBy(d => d))
                            });
                        sb.AppendLine("| Value | Description | Expected | Recommendation | Devices |");
                        sb.AppendLine("|-------|-------------|----------|---------------|---------|");
                        foreach (var row in groupedExpected)
                        {
                            var actual = row.Actual;
                            var desc = EscapeMarkdown(row.Description);
                            var expected = row.Expected;
                            var recommendation = EscapeMarkdown(row.Recommendation);
                            var devices = EscapeMarkdown(row.Devices);
                            sb.AppendLine($"| {actual} | {desc} | {expected} | {recommendation} | {devices} |");
                        }
                    }
                    else if (group.Key.StartsWith("FR-005"))
                    {
                        // FR-005 rows merge on description alone, so failures that differ only in
                        // their values share a row. This branch is reached only when no FR-005
                        // failure carries an expected value.
                        var groupedFr005 = failures.GroupBy(r => new { r.Description })
                            .Select(g => new
                            {
                                g.Key.Description,
                                Recommendation = g.First().Recommendation ?? "-",
                                Devices = string.Join(", ", g.Select(r => r.DeviceAddress ?? "-").OrderBy(d => d))
                            });
                        sb.AppendLine("| Description | Recommendation | Devices |");
                        sb.AppendLine("|-------------|---------------|---------|");
                        foreach (var row in groupedFr005)
                        {
                            var desc = EscapeMarkdown(row.Description);
                            var recommendation = EscapeMarkdown(row.Recommendation);
                            var devices = EscapeMarkdown(row.Devices);
                            sb.AppendLine($"| {desc} | {recommendation} | {devices} |");
                        }
                    }
                    else
                    {
                        // Remaining checkers merge on description and actual value and have no
                        // expected column.
                        var groupedDefault = failures.GroupBy(r => new { r.Description, Actual = r.ActualValue ?? "-" })
                            .Select(g => new
                            {
                                g.Key.Actual,
                                g.Key.Description,
                                Recommendation = g.First().Recommendation ?? "-",
                                Devices = string.Join(", ", g.Select(r => r.DeviceAddress ?? "-").OrderBy(d => d))
                            });
                        sb.AppendLine("| Value | Description | Recommendation | Devices |");
                        sb.AppendLine("|-------|-------------|---------------|---------|");
                        foreach (var row in groupedDefault)
                        {
                            var actual = row.Actual;
                            var desc = EscapeMarkdown(row.Description);
                            var recommendation = EscapeMarkdown(row.Recommendation);
                            var devices = EscapeMarkdown(row.Devices);
                            sb.AppendLine($"| {actual} | {desc} | {recommendation} | {devices} |");
                        }
                    }
                    
                    sb.AppendLine();
                }

                // Test phase summary table
                var phases = group.Where(r => !string.IsNullOrEmpty(r.TestPhase)).ToList();
                if (phases.Any())
                {
                    sb.AppendLine("| Test Phase | Error Rate | Result |");
                    sb.AppendLine("|-----------|-----------|--------|");
                    foreach (var p in phases)
                    {
                        var phase = p.TestPhase ?? "-";
                        var error = p.ActualValue ?? "-";
                        // A failed result that is not a warning is shown as Fail, even when its
                        // severity is Info.
                        var status = p.IsPassed ? "✅ Pass" : (p.Severity == Severity.Warning ? "⚠️ Warning" : "❌ Fail");
                        sb.AppendLine($"| {phase} | {error} | {status} |");
                    }
                    sb.AppendLine();
                }
            }

            // Communication Log Section
            if (report.Logs.Any())
            {
                sb.AppendLine("## 4. Communication Log");
                sb.AppendLine();
                sb.AppendLine("Full DALI communication log exported separately:");
                // Only names the log file, built from the diagnostic date down to the second.
                // Nothing here creates the file, and GenerateLogAsync writes to whatever path it
                // is given.
                sb.AppendLine($"`DALI_Diagnostic_{report.DiagnosticDate:yyyyMMdd_HHmmss}.txt`");
                sb.AppendLine();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes a three-line header, then one or two lines per log entry in the order of
        /// report.Logs. The whole text is built in memory first and written in a single call.
        /// </summary>
        public static async Task GenerateLogAsync(DiagnosticReport report, string filePath)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"# DALI Monitor Log - {report.ProjectName}");
            sb.AppendLine($"# Date: {report.DiagnosticDate:yyyy-MM-dd HH:mm:ss}");
            sb.AppendLine($"# Engineer: {report.EngineerName}");
            sb.AppendLine();

            foreach (var log in report.Logs)
            {
                // Every direction other than Tx is written as RX.
                var direction = log.Direction == NORMEMEX.Common.Diagnostic.Models.DaliLogDirection.Tx ? "TX" : "RX";
                var hexStr = log.HexString;
                // Millisecond timestamps keep entries that fall within the same second apart.
                var timestamp = log.Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff");

                // A step entry with a description becomes a comment line only, with no hex line. A
                // step entry without a description falls through and is written as a normal TX/RX
                // line.
                if (!string.IsNullOrEmpty(log.Description) && log.IsStep)
                {
                    sb.AppendLine($"[{timestamp}] // {log.Description}");
                }
                else
                {
                    // Traffic lines carry the hex string; an attached description follows on its
                    // own comment line with the same timestamp.
                    sb.AppendLine($"[{timestamp}] {direction}: {hexStr}");
                    if (!string.IsNullOrEmpty(log.Description))
                    {
                        sb.AppendLine($"[{timestamp}] // {log.Description}");
                    }
                }
            }

            // File.WriteAllTextAsync writes UTF-8 and replaces any existing file at that path.
            await File.WriteAllTextAsync(filePath, sb.ToString());
        }

        /// <summary>
        /// Rendering runs synchronously on the calling thread before the already-completed task is
        /// returned, so exceptions from drawing or saving are thrown by the call itself rather than
        /// when the task is awaited. A new renderer per call keeps page and cursor state from
        /// carrying over between reports.
        /// </summary>
        public static Task GeneratePdfAsync(DiagnosticReport report, string filePath, ProductDALIGears? productDb = null, string? fontDirectory = null)
        {
            var renderer = new PdfReportRenderer();
            renderer.Render(report, filePath, productDb, fontDirectory);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Markdown form of the FR-004/FR-007 value table. An empty row list, which occurs when no
        /// devices were discovered or none holds a listed parameter, yields an italic note instead
        /// of an empty table.
        /// </summary>
        private static void AppendUnifiedParameterTableSection(StringBuilder sb, IReadOnlyList<Fr004ParameterTableRow> rows)
        {
            if (rows.Count == 0)
            {
                sb.AppendLine("*No parameter values were collected.*");
                sb.AppendLine();
                return;
            }

            sb.AppendLine("**Parameter values:**");
            sb.AppendLine();
            sb.AppendLine("| Value | Description | Recommendation | Devices |");
            sb.AppendLine("|-------|-------------|---------------|---------|");
            foreach (var row in rows)
            {
                sb.AppendLine($"| {row.Value} | {EscapeMarkdown(row.Description)} | {EscapeMarkdown(row.Recommendation)} | {EscapeMarkdown(row.Devices)} |");
            }
            sb.AppendLine();
        }

        /// <summary>
        /// Single-use PDF drawer. Render sets up fonts and brushes, and then every helper draws at
        /// the shared vertical position _y and moves it down, calling CheckPageBreak first so that
        /// a line which would cross the bottom threshold starts on a new page. Apart from the reset
        /// on each new page, _y only grows, so drawing order is page order.
        /// </summary>
        private sealed class PdfReportRenderer
        {
            // Page geometry (A4 portrait in points)
            private const double PageWidth = 595;
            private const double PageHeight = 842;
            private const double Margin = 40;
            private const double ContentWidth = PageWidth - 2 * Margin;      // 515
            private const double BottomThreshold = PageHeight - 40;          // 802

            private PdfDocument _document = null!;
            private PdfPage _page = null!;
            private XGraphics _gfx = null!;
            /// <summary>
            /// Vertical cursor in points from the top of the current page. Text is drawn at _y, and
            /// table row boxes reach from rowHeight-4 above it to 4 below it.
            /// </summary>
            private double _y;

            // Typography
            private XFont _fontNormal = null!;      // 9pt regular  — body text, description
            private XFont _fontBold = null!;        // 9pt bold     — sub-labels, table heads
            private XFont _fontSmall = null!;       // 6pt regular  — dense table cells (fine fit)
            private XFont _fontTitle = null!;       // 16pt bold    — document title
            private XFont _fontSubtitle = null!;    // 8pt regular  — metadata
            private XFont _fontSection = null!;     // 12pt bold    — section header
            private XFont _fontFrTitle = null!;     // 10pt bold    — FR sub-section header

            // Brushes / Pens
            private XSolidBrush _brushBlack = null!;
            // Status colors tuned for legibility on white backgrounds
            private XSolidBrush _brushPdfGreen = null!;
            private XSolidBrush _brushPdfWarning = null!;
            private XSolidBrush _brushPdfCritical = null!;
            private XPen _penLightGray = null!;
            private XPen _penBlack = null!;

            // Column width distributions (must sum to ≤ ContentWidth=515)
            // This keeps all content inside [Margin, PageWidth-Margin) and never overlaps the footer
            private static readonly double[] FrTableColValueDescRecDevices = [35, 90, 195, 195];          // 515 → Val, Desc, Rec, Dev
            private static readonly double[] FrTableColDescRecDevices = [90, 195, 195];                   // 480 → Desc, Rec, Dev
            private static readonly double[] FrTableColValueDescExpectedRecDevices = [35, 90, 80, 195, 115]; // 515 → Val, Desc, Exp, Rec, Dev

            /// <summary>
            /// Tries the embedded faces first. Any exception while installing the resolver or
            /// creating a font drops to the catch, which rebuilds every font from one installed
            /// family. The resolver is assigned to PdfSharp's static GlobalFontSettings, so it
            /// applies to the whole process, and the brushes and pens are created after either
            /// branch.
            /// </summary>
            private void InitFonts(string? fontDirectory)
            {
                // Assembly-embedded font provider
                try
                {
                    var resolver = new OppoSansFontResolver();
                    GlobalFontSettings.FontResolver = resolver;

                    _fontNormal      = new XFont("OPPOSans R", 9,  XFontStyleEx.Regular);
                    _fontSmall       = new XFont("OPPOSans R", 6,  XFontStyleEx.Regular);
                    _fontSubtitle    = new XFont("OPPOSans R", 8,  XFontStyleEx.Regular);
                    _fontBold        = new XFont("OPPOSans B", 9,  XFontStyleEx.Bold);
                    _fontTitle       = new XFont("OPPOSans B", 16, XFontStyleEx.Bold);
                    _fontSection     = new XFont("OPPOSans B", 12, XFontStyleEx.Bold);
                    _fontFrTitle     = new XFont("OPPOSans B", 10, XFontStyleEx.Bold);
                }
                catch
                {
                    // Fall back to a system font
                    var fallbackFont = "Arial";
                    // Each probe replaces the choice when it succeeds, so the later probe wins if
                    // both families can be created; if neither can, the first default name is
                    // kept.
                    try { new XFont("Microsoft YaHei", 9, XFontStyleEx.Regular); fallbackFont = "Microsoft YaHei"; } catch { }
                    try { new XFont("SimSun", 9, XFontStyleEx.Regular); fallbackFont = "SimSun"; } catch { }

                    _fontNormal      = new XFont(fallbackFont, 9,  XFontStyleEx.Regular);
                    _fontBold        = new XFont(fallbackFont, 9,  XFontStyleEx.Bold);
                    _fontSmall       = new XFont(fallbackFont, 6,  XFontStyleEx.Regular);
                    _fontTitle       = new XFont(fallbackFont, 16, XFontStyleEx.Bold);
                    _fontSubtitle    = new XFont(fallbackFont, 8,  XFontStyleEx.Regular);
                    _fontSection     = new XFont(fallbackFont, 12, XFontStyleEx.Bold);
                    _fontFrTitle     = new XFont(fallbackFont, 10, XFontStyleEx.Bold);
                }

                _brushBlack = new XSolidBrush(XColors.Black);
                _brushPdfGreen    = new XSolidBrush(XColor.FromArgb(0x22, 0x8B, 0x22));
                _brushPdfWarning  = new XSolidBrush(XColor.FromArgb(0xCC, 0x66, 0x00));
                _brushPdfCritical = new XSolidBrush(XColor.FromArgb(0xB2, 0x22, 0x22));
                // Half-point pens; the light gray one outlines every table cell.
                _penLightGray = new XPen(XColors.LightGray, 0.5);
                _penBlack = new XPen(XColors.Black, 0.5);
            }

            /// <summary>
            /// Draws the sections in the same order as the Markdown report and saves only after
            /// every page is drawn, so an exception part-way through writes nothing to filePath.
            /// </summary>
            public void Render(DiagnosticReport report, string filePath, ProductDALIGears? productDb, string? fontDirectory)
            {
                InitFonts(fontDirectory);

                _document = new PdfDocument();
                // Must run before the first draw, because it creates the graphics object and sets
                // _y to the top margin.
                AddPage();

                // Title
                DrawCenteredText("DALI Diagnostic Report", _fontTitle, _y);
                // Title and subtitle skip CheckPageBreak; they always land on the fresh first
                // page.
                _y += 28;

                var subtitle = $"Project: {report.ProjectName}    Engineer: {report.EngineerName}    Date: {report.DiagnosticDate:yyyy-MM-dd HH:mm:ss}";
                DrawCenteredText(subtitle, _fontSmall, _y);
                _y += 24;

                // ─── 1. Executive Summary ──────────────────────────────────────────
                DrawSectionTitle("1. Executive Summary");
                var overallStatus = report.CriticalCount > 0 ? "Critical Issues Found" :
                                     report.WarningCount > 0 ? "Warning Issues Found" : "All Checks Passed";
                DrawKeyValue("Overall Status:", overallStatus, boldKey: true);
                DrawKeyValue("Total Devices:", report.TotalDevices.ToString());
                DrawKeyValue("Critical Issues:", report.CriticalCount.ToString());
                DrawKeyValue("Warning Issues:", report.WarningCount.ToString());
                DrawKeyValue("Info Items:", report.InfoCount.ToString());
                // Values are coloured by their text: "All checks passed..." is green, "3 critical
                // issue(s)..." critical and "2 warning(s)..." warning, while the plain counts
                // above stay black.
                DrawKeyValue("Recommendation:", DiagnosticReportGenerator.GetTopRecommendation(report));
                _y += 10;

                // ─── 2. Device Inventory ───────────────────────────────────────────
                if (report.DiscoveredDevices.Any())
                {
                    DrawSectionTitle("2. Device Inventory");
                    DrawDeviceInventoryTable(report, productDb);
                    _y += 10;
                }

                // ─── 3. Detailed Results by FR ─────────────────────────────────────
                DrawSectionTitle("3. Detailed Results by FR");
                // Each checker group gets a status line, its Info lines and then either a
                // parameter table or a failure table.
                DrawFrResults(report);

                // ─── 4. Communication Log ──────────────────────────────────────────
                if (report.Logs.Any())
                {
                    DrawSectionTitle("4. Communication Log");
                    DrawTextLine("Full DALI communication log exported separately:");
                    DrawTextLine($"DALI_Diagnostic_{report.DiagnosticDate:yyyyMMdd_HHmmss}.txt");
                    _y += 10;
                }

                // Save writes all pages at once; until this point the document exists only in
                // memory.
                _document.Save(filePath);
                _document.Close();
            }

            // ─────────────────────────────────────────────────────────────────────────
            // OPPO Sans TrueType Font Resolver (Assembly-embedded, no filesystem needed)
            // ─────────────────────────────────────────────────────────────────────────
            private class OppoSansFontResolver : IFontResolver
            {
                /// <summary>
                /// _cache holds each face's bytes after the first read; _resourceMap links face
                /// keys to full resource names.
                /// </summary>
                private readonly Dictionary<string, byte[]> _cache = new();
                private readonly Dictionary<string, string> _resourceMap = new(); // face name → embedded resource key

                public OppoSansFontResolver()
                {
                    // Build face-key → embedded resource map from this assembly
                    var asm = typeof(OppoSansFontResolver).Assembly;
                    var names = asm.GetManifestResourceNames();
                    // Expected naming: NORMEMEX.Common.OPPOSans-L.ttf  →  key "OPPOSans-L"
                    foreach (var name in names)
                    {
                        // Only resources ending in .ttf are mapped, and the check ignores case.
                        if (!name.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase))
                            continue;

                        // strip the namespace prefix and ".ttf" suffix to get the key
                        var parts = name.Split('.');
                        var key = parts[^2]; // second-to-last segment = "OPPOSans-L"
                        _resourceMap[key] = name;  // last write wins
                    }
                }

                // PdfSharp passes the face name returned by ResolveTypeface, e.g. "OPPOSans-R", "OPPOSans-B"
                public byte[]? GetFont(string faceName)
                {
                    // A face that was already read returns the same array from the cache.
                    if (_cache.TryGetValue(faceName, out var cached))
                        return cached;

                    // Unknown keys, and resources whose stream cannot be opened, return null
                    // without caching anything, so a later call tries again.
                    if (_resourceMap.TryGetValue(faceName, out var resourceKey))
                    {
                        var asm = typeof(OppoSansFontResolver).Assembly;
                        using var stream = asm.GetManifestResourceStream(resourceKey);
                        if (stream != null)
                        {
                            // The resource stream is copied into memory so the bytes stay usable
                            // after the stream is disposed.
                            using var ms = new MemoryStream();
                            stream.CopyTo(ms);
                            var data = ms.ToArray();
                            _cache[faceName] = data;
                            return data;
                        }
                    }

                    return null;
                }

                /// <summary>
                /// Any family name containing the embedded family name, ignoring case, gets the
                /// bold or regular face. Bold falls back to a medium face when the bold face is
                /// missing. If the chosen face is still missing, the light face is used, so a
                /// missing regular face also ends at light.
                /// </summary>
                public FontResolverInfo? ResolveTypeface(string familyName, bool isBold, bool isItalic)
                {
                    // Map PdfSharp family requests to the best embedded face
                    if (familyName.Contains("OPPOSans", StringComparison.OrdinalIgnoreCase))
                    {
                        var face = isBold ? "OPPOSans-B" : "OPPOSans-R";
                        // Fall back gracefully if exact weight not embedded
                        if (!_resourceMap.ContainsKey(face))
                        {
                            face = isBold ? "OPPOSans-M" : "OPPOSans-R";
                        }
                        if (!_resourceMap.ContainsKey(face))
                        {
                            face = "OPPOSans-L";
                        }
                        return new FontResolverInfo(face);
                    }

                    // Every other family name is answered with the light face key, whether or not
                    // that face is embedded.
                    return new FontResolverInfo("OPPOSans-L");
                }
            }

            // ─────────────────────────────────────────────────────────────────────────
            // Rendering Helpers
            // ─────────────────────────────────────────────────────────────────────────
            private void AddPage()
            {
                // Each new page gets its own graphics object and resets the cursor to the 40-point
                // top margin; drawing always goes to the newest page.
                _page = _document.AddPage();
                _page.Width = PageWidth;
                _page.Height = PageHeight;
                _gfx = XGraphics.FromPdfPage(_page);
                _y = Margin;
            }

            /// <summary>
            /// Starts a new page when drawing neededHeight more points would pass 802. For example,
            /// at _y 795 a 14-point line would reach 809, so a page is added and the line is drawn
            /// at 40; a line or row is never split across pages.
            /// </summary>
            private void CheckPageBreak(double neededHeight)
            {
                if (_y + neededHeight > BottomThreshold)
                {
                    // No footer drawn — bottomThreshold check alone handles automatic page breaks
                    AddPage();
                }
            }

            /// <summary>Draws text centered across the full page width.</summary>
            private void DrawCenteredText(string text, XFont font, double y)
            {
                // Centres on the full 595-point page, not on the content area; text wider than the
                // page gets a negative x.
                var size = _gfx.MeasureString(text, font);
                var x = (PageWidth - size.Width) / 2;
                _gfx.DrawString(text, font, _brushBlack, new XPoint(x, y));
            }

            private void DrawSectionTitle(string text)
            {
                // Asks for 22 points of room although a title advances the cursor by only 18, so a
                // title moves to the next page slightly before its own height would require.
                CheckPageBreak(22);
                _gfx.DrawString(text, _fontSection, _brushBlack, new XPoint(Margin, _y));
                _y += 18;
            }

            /// <summary>Draws a "Key: Value" pair where the value is colored by its status text.</summary>
            private void DrawKeyValue(string key, string value, bool boldKey = false)
            {
                CheckPageBreak(14);
                var keyFont = boldKey ? _fontBold : _fontNormal;
                _gfx.DrawString(key, keyFont, _brushBlack, new XPoint(Margin, _y));
                // The value starts right after the measured key width, and a space is prepended to
                // the value, so key and value share one line.
                var keyWidth = _gfx.MeasureString(key, keyFont).Width;
                // Symbols are stripped before the colour is chosen, so "✅ Passed" is coloured as
                // "Passed".
                var pdfValue = SanitizePdfSymbols(value);
                var valueBrush = ResolvePdfStatusBrush(pdfValue);
                _gfx.DrawString(" " + pdfValue, _fontNormal, valueBrush, new XPoint(Margin + keyWidth, _y));
                _y += 12;
            }

            private void DrawTextLine(string text)
            {
                CheckPageBreak(14);
                // Always drawn in black at the left margin, one line per call, with no wrapping.
                _gfx.DrawString(SanitizePdfSymbols(text), _fontNormal, _brushBlack, new XPoint(Margin, _y));
                _y += 12;
            }

            /// <summary>
            /// Removes glyphs the OPPO Sans PDF resolver may not ship (e.g. warning sign, check mark).
            /// Markdown report can still display emojis; PDF uses color-only cues instead.
            /// </summary>
            private static string SanitizePdfSymbols(string? text)
            {
                // Null becomes an empty string, and empty stays empty.
                if (string.IsNullOrEmpty(text))
                    return text ?? string.Empty;
                // The check mark with its trailing space is removed before the bare one, so "✅
                // Passed" becomes "Passed" rather than " Passed". The cross becomes X, which
                // ResolvePdfStatusBrush reads as critical when a space follows it: "❌ Critical"
                // becomes "X Critical".
                return text
                    .Replace("⚠️", "!")
                    .Replace("✅ ", "")
                    .Replace("✅", "")
                    .Replace("❌", "X");
            }

            /// <summary>
            /// Slightly deeper green/orange/crimson than typical web hex — better contrast on white paper.
            /// </summary>
            private XSolidBrush ResolvePdfStatusBrush(string text)
            {
                // Checks run in the order pass, warning, critical, and the first family that
                // matches wins, so "Passed with Warning" would be green. "OK" must be the whole
                // trimmed text, while "Passed" may appear anywhere, ignoring case.
                var trimmed = text.Trim();
                if (trimmed.Contains("Passed", StringComparison.OrdinalIgnoreCase) ||
                    trimmed.Equals("OK", StringComparison.OrdinalIgnoreCase) ||
                    trimmed.EndsWith(" Pass", StringComparison.OrdinalIgnoreCase))
                {
                    return _brushPdfGreen;
                }

                // A leading ! comes from SanitizePdfSymbols turning the warning sign into !.
                if (trimmed.Contains("Warning", StringComparison.OrdinalIgnoreCase) ||
                    trimmed.StartsWith("!", StringComparison.Ordinal))
                {
                    return _brushPdfWarning;
                }

                // Matches texts such as "Failed", "Critical", "X Critical" or "3 critical
                // issue(s)..."; anything unmatched, including plain numbers, stays black.
                if (trimmed.Contains("Critical", StringComparison.OrdinalIgnoreCase) ||
                    trimmed.Contains("Failed", StringComparison.OrdinalIgnoreCase) ||
                    trimmed.Contains(" Fail", StringComparison.OrdinalIgnoreCase) ||
                    trimmed.StartsWith("X ", StringComparison.Ordinal))
                {
                    return _brushPdfCritical;
                }

                return _brushBlack;
            }

            /// <summary>
            /// Info rows are drawn in the passing colour; any other severity value falls back to
            /// black.
            /// </summary>
            private XSolidBrush ResolvePdfSeverityBrush(Severity severity) =>
                severity switch
                {
                    Severity.Critical => _brushPdfCritical,
                    Severity.Warning => _brushPdfWarning,
                    Severity.Info => _brushPdfGreen,
                    _ => _brushBlack,
                };

            /// <summary>
            /// Draws the FR title followed by a status badge colored by its status text.
            /// </summary>
            private void DrawFrStatusLine(string frName, string statusBadge)
            {
                // The badge is drawn right after the measured width of the name-and-separator
                // prefix, in the same 10pt bold font, and is coloured by its text: Failed, Warning
                // or Passed.
                CheckPageBreak(18);
                var prefix = frName + " — Status: ";
                _gfx.DrawString(prefix, _fontFrTitle, _brushBlack, new XPoint(Margin, _y));
                var badgeWidth = _gfx.MeasureString(prefix, _fontFrTitle).Width;
                _gfx.DrawString(statusBadge, _fontFrTitle, ResolvePdfStatusBrush(statusBadge), new XPoint(Margin + badgeWidth, _y));
                _y += 14;
            }

            /// <summary>
            /// Matches the Markdown inventory row for row but uses plain status words instead of
            /// emoji. Any change to device matching, status or the manufacturer override must be
            /// made in both places.
            /// </summary>
            private void DrawDeviceInventoryTable(DiagnosticReport report, ProductDALIGears? productDb)
            {
                var headers = new[] { "A", "Groups", "Mfg", "Model", "GTIN", "FW", "HW", "Status", "Issues" };

                // Narrower columns + scale-to-fit: table always fits inside the content area.
                var colWidths = new[] { 20.0, 50, 50, 140, 70, 35, 35, 60, 65 }; // sums to 525 before scaling
                const double rowHeight = 14;
                int cols = headers.Length;

                var totalWidth = colWidths.Sum();
                // These widths add up to 525, which is wider than the 515-point content area, so
                // scale is 515/525, about 0.981, and the 140-point model column becomes about
                // 137.3 points. Tables already within 515 keep a scale of 1.
                var scale = Math.Min(1.0, ContentWidth / totalWidth);

                // The header asks for 4 extra points and is followed by a 2-point gap; each data
                // row asks for rowHeight plus 2 but advances exactly rowHeight.
                CheckPageBreak(rowHeight + 4);
                DrawTableRow(headers, colWidths, scale, rowHeight, isHeader: true);
                _y += rowHeight + 2;

                foreach (var device in report.DiscoveredDevices.OrderBy(d => d.ShortAddress))
                {
                    CheckPageBreak(rowHeight + 2);

                    var groups = FormatGroupAddresses(device.GroupAddresses);
                    var gtin = device.GTIN > 0 ? device.GTIN.ToString() : "N/A";
                    var fw = !string.IsNullOrEmpty(device.FirmwareVersion) ? device.FirmwareVersion : "N/A";
                    var hw = !string.IsNullOrEmpty(device.HardwareVersion) ? device.HardwareVersion : "N/A";
                    var (manufacturer, model) = ResolveManufacturerAndModel(device.GTIN, productDb);

                    if (manufacturer == "TRIDONIC" || manufacturer == "OSRAM")
                    {
                        fw = "Unknown";
                        hw = "Unknown";
                    }

                    var deviceResults = report.Results.Where(r => r.DeviceAddress != null && (ContainsToken(r.DeviceAddress, $"A{device.ShortAddress}") || ContainsToken(r.DeviceAddress, $"A{device.ShortAddress:D2}")) && !r.IsPassed).ToList();
                    var status = deviceResults.Any(i => i.Severity == Severity.Critical) ? "Critical" :
                                         deviceResults.Any(i => i.Severity == Severity.Warning) ? "Warning" : "OK";
                    var issues = deviceResults.Any() ? string.Join(", ", deviceResults.Select(i => i.CheckerName.Split(' ')[0]).Distinct()) : "-";

                    var row = new[]
                    {
                        device.ShortAddress.ToString("D2"),
                        groups,
                        manufacturer,
                        model,
                        gtin,
                        fw,
                        hw,
                        status,
                        issues
                    };
                    // No severity or column indexes are passed, so every inventory cell, including
                    // the status word, is drawn in black.
                    DrawTableRow(row, colWidths, scale, rowHeight, isHeader: false);
                    _y += rowHeight;
                }
            }

            /// <summary>
            /// Walks the checker groups in first-appearance order, as the Markdown path does. Here,
            /// though, failures are not merged: DrawFrTable draws one row per failing result, each
            /// with its own device address.
            /// </summary>
            private void DrawFrResults(DiagnosticReport report)
            {
                var grouped = report.Results.GroupBy(r => r.CheckerName);
                foreach (var group in grouped)
                {
                    var hasCritical = group.Any(r => r.Severity == Severity.Critical);
                    var hasWarning  = group.Any(r => r.Severity == Severity.Warning);
                    // These plain badge words are matched by ResolvePdfStatusBrush, so the badge
                    // is drawn in the critical, warning or passing colour.
                    var statusBadge = hasCritical ? "Failed" :
                                      hasWarning  ? "Warning" : "Passed";

                    DrawFrStatusLine(group.Key, statusBadge);

                    foreach (var infoDescription in GetInfoDescriptions(group))
                        DrawTextLine(infoDescription);

                    if (group.Key.StartsWith("FR-004"))
                    {
                        DrawUnifiedParameterTableSection(BuildFr004UnifiedParameterRows(report.DiscoveredDevices));
                    }
                    else if (group.Key.StartsWith("FR-007 Parameter Validity Check (NFR-006)"))
                    {
                        DrawUnifiedParameterTableSection(BuildFr007UnifiedParameterRows(report));
                    }
                    else
                    {
                        var failures = group.Where(r => !r.IsPassed).ToList();
                        if (failures.Any())
                        {
                            // The FR-005 test comes before the expected-value test here, so FR-005
                            // always gets the three-column layout, even if some failure has an
                            // expected value.
                            var isFr005 = group.Key.StartsWith("FR-005");
                            var hasExpectedValue = failures.Any(r => !string.IsNullOrEmpty(r.ExpectedValue));

                            if (isFr005)
                            {
                                // The column indexes tell DrawTableRow which cell stays black
                                // (description) and which is coloured by the row's severity
                                // (recommendation).
                                DrawFrTable(failures,
                                    ["Description", "Recommendation", "Devices"],
                                    FrTableColDescRecDevices,
                                    r => new[] { r.Description, r.Recommendation ?? "-", r.DeviceAddress ?? "-" },
                                    descriptionColumnIndex: 0,
                                    recommendationColumnIndex: 1);
                            }
                            else if (hasExpectedValue)
                            {
                                DrawFrTable(failures,
                                    ["Value", "Description", "Expected", "Recommendation", "Devices"],
                                    FrTableColValueDescExpectedRecDevices,
                                    r => new[] { r.ActualValue ?? "-", r.Description, r.ExpectedValue ?? "-", r.Recommendation ?? "-", r.DeviceAddress ?? "-" },
                                    descriptionColumnIndex: 1,
                                    recommendationColumnIndex: 3);
                            }
                            else
                            {
                                DrawFrTable(failures,
                                    ["Value", "Description", "Recommendation", "Devices"],
                                    FrTableColValueDescRecDevices,
                                    r => new[] { r.ActualValue ?? "-", r.Description, r.Recommendation ?? "-", r.DeviceAddress ?? "-" },
                                    descriptionColumnIndex: 1,
                                    recommendationColumnIndex: 2);
                            }
                        }
                    }

                    // A fixed gap follows each checker's block, even when only its status line was
                    // drawn.
                    _y += 8;
                }
            }

            /// <summary>
            /// PDF counterpart of AppendUnifiedParameterTableSection, with the same empty-list note
            /// drawn in the small font.
            /// </summary>
            private void DrawUnifiedParameterTableSection(IReadOnlyList<Fr004ParameterTableRow> rows)
            {
                if (rows.Count == 0)
                {
                    CheckPageBreak(14);
                    _gfx.DrawString("No parameter values were collected.", _fontSmall, _brushBlack, new XPoint(Margin, _y));
                    _y += 12;
                    return;
                }

                // Room for the label is checked here, and room for the table header is checked
                // again in DrawUnifiedParameterTable.
                CheckPageBreak(18);
                _gfx.DrawString("Parameter values:", _fontBold, _brushBlack, new XPoint(Margin, _y));
                _y += 12;

                DrawUnifiedParameterTable(rows);
            }

            /// <summary>
            /// No rowSeverity is passed, so the recommendation column is coloured from its text:
            /// passed rows green, rows with a leading ! as warnings, and rows mentioning Critical
            /// as critical. The description index is left at -1, so that column takes the default
            /// black.
            /// </summary>
            private void DrawUnifiedParameterTable(IReadOnlyList<Fr004ParameterTableRow> rows)
            {
                const double rowHeight = 14;
                var colWidths = FrTableColValueDescRecDevices;
                var totalWidth = colWidths.Sum();
                var scale = Math.Min(1.0, ContentWidth / totalWidth);
                var headers = new[] { "Value", "Description", "Recommendation", "Devices" };

                CheckPageBreak(rowHeight + 4);
                DrawTableRow(headers, colWidths, scale, rowHeight, isHeader: true);
                _y += rowHeight + 2;

                foreach (var r in rows)
                {
                    CheckPageBreak(rowHeight + 2);
                    DrawTableRow(
                        new[] { r.Value, r.Description, r.Recommendation, r.Devices },
                        colWidths,
                        scale,
                        rowHeight,
                        isHeader: false,
                        recommendationColumnIndex: 2);
                    _y += rowHeight;
                }
            }


            /// <summary>
            /// Renders any FR result table with explicit column width control.
            /// Column widths are scaled down if they exceed ContentWidth (515 pts).
            /// Text is truncated with "..." to stay inside column boundaries.
            /// No per-item severity icon is prepended — the status badge above covers status.
            /// </summary>
            private void DrawFrTable(
                List<DiagnosticResult> results,
                string[] headers,
                double[] colWidths,
                Func<DiagnosticResult, string[]> getRowData,
                int descriptionColumnIndex = -1,
                int recommendationColumnIndex = -1)
            {
                const double rowHeight = 14;
                // Safety: scale down if column widths exceed content area
                var totalWidth = colWidths.Sum();
                var scale = Math.Min(1.0, ContentWidth / totalWidth);

                CheckPageBreak(rowHeight + 4);
                DrawTableRow(headers, colWidths, scale, rowHeight, isHeader: true);
                _y += rowHeight + 2;

                foreach (var r in results)
                {
                    CheckPageBreak(rowHeight + 2);
                    // Cells are drawn one per returned entry, and each is looked up in colWidths,
                    // so the array must be no longer than colWidths or the lookup throws.
                    var baseData = getRowData(r);
                    DrawTableRow(
                        baseData,
                        colWidths,
                        scale,
                        rowHeight,
                        isHeader: false,
                        rowSeverity: r.Severity,
                        descriptionColumnIndex: descriptionColumnIndex,
                        recommendationColumnIndex: recommendationColumnIndex);
                    _y += rowHeight;
                }
            }

            /// <summary>
            /// Draws one row left to right from the margin. Each cell is a light gray box from
            /// rowHeight-4 above _y to 4 below it, with text cut to the cell width minus 6 and
            /// placed top-left inside a box inset by 2 points. The caller advances _y afterwards.
            /// </summary>
            private void DrawTableRow(
                string[] cells,
                double[] colWidths,
                double scale,
                double rowHeight,
                bool isHeader,
                Severity? rowSeverity = null,
                int descriptionColumnIndex = -1,
                int recommendationColumnIndex = -1)
            {
                var x = Margin;
                var y = _y;
                var font = isHeader ? _fontBold : _fontSmall;

                // Draw header background fill
                if (isHeader)
                {
                    var totalRowWidth = colWidths.Sum() * scale;
                    // The header fill spans the sum of the scaled widths; for the inventory that
                    // is 525 times about 0.981, which gives the full 515.
                    _gfx.DrawRectangle(new XSolidBrush(XColors.DarkGray), new XRect(x, y - rowHeight + 4, totalRowWidth, rowHeight));
                }

                // White text on the dark gray fill is used for header cells only.
                var headerBrush = new XSolidBrush(XColors.White);

                for (int c = 0; c < cells.Length; c++)
                {
                    var w = colWidths[c] * scale;
                    var clipRect = new XRect(x + 2, y - rowHeight + 6, w - 4, rowHeight - 4);

                    // Outline
                    _gfx.DrawRectangle(_penLightGray, new XRect(x, y - rowHeight + 4, w, rowHeight));

                    var rawText = SanitizePdfSymbols(cells[c]);
                    // Truncation measures with the font of the row: bold 9pt for headers and 6pt
                    // for data cells.
                    var text = TruncateText(rawText, font, w - 6);
                    // The colour comes from the untruncated text, so a recommendation that is cut
                    // short still gets the colour its full text implies.
                    var brush = isHeader
                        ? headerBrush
                        : ResolvePdfTableCellBrush(c, rowSeverity, descriptionColumnIndex,
                            recommendationColumnIndex, rawText);
                    _gfx.DrawString(text, font, brush, clipRect, XStringFormats.TopLeft);

                    x += w; // advance by SCALED width so columns stay inside content area
                }
            }

            /// <summary>
            /// Only the recommendation column is ever coloured. A known row severity takes priority
            /// over the text, and an index of -1 turns off a column's special case.
            /// </summary>
            private XSolidBrush ResolvePdfTableCellBrush(
                int columnIndex,
                Severity? rowSeverity,
                int descriptionColumnIndex,
                int recommendationColumnIndex,
                string displayText)
            {
                if (columnIndex == descriptionColumnIndex)
                    return _brushBlack;

                if (columnIndex == recommendationColumnIndex)
                {
                    if (rowSeverity is not null)
                        return ResolvePdfSeverityBrush(rowSeverity.Value);

                    return ResolvePdfStatusBrush(displayText);
                }

                return _brushBlack;
            }

            /// <summary>
            /// Binary search for the longest prefix that still fits with an ellipsis appended. For
            /// a 10-character text where only 4 characters plus the ellipsis fit, mid 5 fails so
            /// high becomes 4, then mids 2, 3 and 4 fit, ending at low 4 and returning the first
            /// four characters with the ellipsis.
            /// </summary>
            private string TruncateText(string text, XFont font, double maxWidth)
            {
                if (_gfx.MeasureString(text, font).Width <= maxWidth)
                    return text;

                int low = 0;
                int high = text.Length;

                while (low < high)
                {
                    // Rounding mid up guarantees progress: when low and high differ by one, mid
                    // equals high, so setting low to mid cannot repeat forever.
                    int mid = (low + high + 1) / 2;
                    string sub = text.Substring(0, mid) + "...";
                    if (_gfx.MeasureString(sub, font).Width <= maxWidth)
                    {
                        low = mid;
                    }
                    else
                    {
                        high = mid - 1;
                    }
                }

                // If not even one character fits, the first three characters plus the ellipsis are
                // returned whatever their width, or only the ellipsis for a text of three
                // characters or fewer.
                return low > 0 ? text.Substring(0, low) + "..." : (text.Length > 3 ? text.Substring(0, 3) + "..." : "...");
            }
        }

        /// <summary>
        /// One row of the unified parameter table, used for FR-007 as well as FR-004. All four
        /// values arrive already formatted; the Markdown writer escapes Description, Recommendation
        /// and Devices but writes Value unchanged.
        /// </summary>
        private readonly struct Fr004ParameterTableRow
        {
            public string Value { get; init; }
            public string Description { get; init; }
            public string Recommendation { get; init; }
            public string Devices { get; init; }
        }

        /// <summary>
        /// Produces one row per distinct formatted value of each parameter, in the fixed parameter
        /// order. With no devices the list is empty, and the section shows the no-values note.
        /// </summary>
        private static List<Fr004ParameterTableRow> BuildFr004UnifiedParameterRows(
            IReadOnlyList<DaliDeviceSnapshot> devices)
        {
            var rows = new List<Fr004ParameterTableRow>();
            if (devices.Count == 0)
                return rows;

            foreach (var paramName in EnumerateFr004ParameterNames(devices))
            {
                // Consistency is judged for the parameter as a whole, so when devices disagree
                // every value row of that parameter carries the warning, the majority value
                // included. Example: minLevel 1 on A0 and A1 and 2 on A2 gives two rows, both with
                // the warning.
                var isInconsistent = IsFr004ParameterInconsistent(paramName, devices);
                var paramRecommendation = isInconsistent ? Fr004WarningStatusRecommendation : PassedStatusRecommendation;
                // The recommendation callback ignores the device list and returns the value
                // decided above.
                AppendParameterValueRows(rows, devices, paramName, FormatFr004VariableValue, _ => paramRecommendation);
            }

            return rows;
        }

        /// <summary>
        /// Compares the raw integer values of the devices that hold the parameter. Devices without
        /// it are ignored, so a parameter held by only one device is never inconsistent.
        /// </summary>
        private static bool IsFr004ParameterInconsistent(string paramName, IReadOnlyList<DaliDeviceSnapshot> devices)
        {
            var distinctCount = devices
                .Where(d => d.Variables.ContainsKey(paramName))
                .Select(d => d.Variables[paramName])
                .Distinct()
                .Count();
            return distinctCount > 1;
        }

        /// <summary>
        /// Lazily yields the fixed names, then every PRIMARY n DIMLEVEL key found on any device,
        /// with duplicates removed and ordered by n. Fixed names are yielded even when no device
        /// holds them, and AppendParameterValueRows drops those.
        /// </summary>
        private static IEnumerable<string> EnumerateFr004ParameterNames(IReadOnlyList<DaliDeviceSnapshot> devices)
        {
            foreach (var name in Fr004Part102ParameterOrder)
                yield return name;

            foreach (var name in Fr004Dt8ParameterOrder)
                yield return name;

            // Keys are matched ordinally, so case must match exactly. PRIMARY 2 DIMLEVEL sorts
            // before PRIMARY 10 DIMLEVEL because ordering uses the parsed number, not the text.
            var primaryKeys = devices
                .SelectMany(d => d.Variables.Keys)
                .Where(k => k.StartsWith("PRIMARY ", StringComparison.Ordinal)
                    && k.EndsWith(" DIMLEVEL", StringComparison.Ordinal))
                .Distinct()
                .OrderBy(GetPrimaryDimlevelIndex);

            foreach (var key in primaryKeys)
                yield return key;
        }

        /// <summary>
        /// Extracts n from PRIMARY n DIMLEVEL, so "PRIMARY 3 DIMLEVEL" yields 3. A key that lacks
        /// the prefix or suffix, or whose middle is not an integer, gets int.MaxValue and sorts
        /// after every numbered key.
        /// </summary>
        private static int GetPrimaryDimlevelIndex(string key)
        {
            if (!key.StartsWith("PRIMARY ", StringComparison.Ordinal)
                || !key.EndsWith(" DIMLEVEL", StringComparison.Ordinal))
            {
                return int.MaxValue;
            }

            var core = key["PRIMARY ".Length..^" DIMLEVEL".Length];
            return int.TryParse(core, out var index) ? index : int.MaxValue;
        }

        private static string FormatFr004VariableValue(string paramName, int value)
        {
            // Values print with at least two hex digits, or at least four for coordinate, colour
            // temperature, Tc and dimlevel names, and wider values are never cut: 200 gives 0xC8,
            // 300 gives 0x12C, and a coordinate of 200 gives 0x00C8.
            return UsesFr004FourDigitHex(paramName) ? $"0x{value:X4}" : $"0x{value:X2}";
        }

        /// <summary>
        /// All four tests are ordinal and case-sensitive. Tc Coolest and Tc Warmest qualify through
        /// the Tc prefix, and TEMPORARY COLOUR TEMPERATURE TC through the text it contains.
        /// </summary>
        private static bool UsesFr004FourDigitHex(string paramName) =>
            paramName.Contains("COORDINATE", StringComparison.Ordinal)
            || paramName.Contains("TEMPERATURE TC", StringComparison.Ordinal)
            || paramName.StartsWith("Tc ", StringComparison.Ordinal)
            || paramName.Contains("DIMLEVEL", StringComparison.Ordinal);

        /// <summary>
        /// Builds the FR-007 table from the device snapshots rather than from the results. Each
        /// parameter's values are grouped as for FR-004, and each value row takes its
        /// recommendation from the validity checker's failures for the devices in that row.
        /// </summary>
        private static List<Fr004ParameterTableRow> BuildFr007UnifiedParameterRows(DiagnosticReport report)
        {
            var devices = report.DiscoveredDevices;
            var rows = new List<Fr004ParameterTableRow>();
            if (devices.Count == 0)
                return rows;

            // Failures are collected once and reused for every parameter and value row.
            var failures = GetFr007ValidityFailures(report);

            foreach (var paramName in EnumerateFr007ParameterNames(devices))
            {
                // Names from the exclusive list use the FR-007 formatter; every other name, DT8
                // ones included, uses the FR-004 formatter, so Tc Coolest is four-digit hex here
                // too.
                Func<string, int, string> formatValue = Fr007ExclusiveParameterOrder.Contains(paramName)
                    ? FormatFr007VariableValue
                    : FormatFr004VariableValue;

                AppendParameterValueRows(
                    rows,
                    devices,
                    paramName,
                    formatValue,
                    deviceList => GetFr007RowRecommendation(paramName, deviceList, failures));
            }

            return rows;
        }

        /// <summary>
        /// Unlike the FR-004 list, this adds no PRIMARY n DIMLEVEL keys, and the DT8 names appear
        /// only when some device holds colourTypeFeatures.
        /// </summary>
        private static IEnumerable<string> EnumerateFr007ParameterNames(IReadOnlyList<DaliDeviceSnapshot> devices)
        {
            foreach (var name in Fr007ExclusiveParameterOrder)
                yield return name;

            foreach (var name in Fr007Part102ParameterOrder)
                yield return name;

            if (!devices.Any(d => d.Variables.ContainsKey("colourTypeFeatures")))
                yield break;

            foreach (var name in Fr007Dt8ParameterOrder)
                yield return name;
        }

        /// <summary>
        /// Uses the same ordinal checker-name prefix that routes a group to this table and keeps
        /// only failures.
        /// </summary>
        private static List<DiagnosticResult> GetFr007ValidityFailures(DiagnosticReport report) =>
            report.Results
                .Where(r => r.CheckerName.StartsWith("FR-007 Parameter Validity Check (NFR-006)", StringComparison.Ordinal)
                    && !r.IsPassed)
                .ToList();

        /// <summary>
        /// Scans the row's devices in their sorted order. For the first device with a matching
        /// failure, it takes the first such failure in report order. Any severity other than
        /// Warning gets the critical badge, and a null recommendation becomes "See description.". A
        /// row with no matching failure reads Passed.
        /// </summary>
        private static string GetFr007RowRecommendation(
            string paramName,
            IReadOnlyList<string> deviceAddresses,
            IReadOnlyList<DiagnosticResult> failures)
        {
            foreach (var device in deviceAddresses)
            {
                var failure = failures.FirstOrDefault(f =>
                    Fr007FailureMatchesDeviceAndParam(f, paramName, device));

                if (failure is not null)
                {
                    var badge = failure.Severity == Severity.Warning ? "⚠️ Warning" : "❌ Critical";
                    return $"{badge} {failure.Recommendation ?? "See description."}";
                }
            }

            return PassedStatusRecommendation;
        }

        private static bool Fr007FailureMatchesDeviceAndParam(DiagnosticResult failure, string paramName, string deviceAddress)
        {
            // The device match is exact and ordinal, and rows build addresses as A plus the
            // unpadded number, so the failure's DeviceAddress must use the same form, such as A5,
            // to match.
            if (!string.Equals(failure.DeviceAddress, deviceAddress, StringComparison.Ordinal))
                return false;

            var variable = failure.VariableName ?? string.Empty;
            if (string.Equals(variable, paramName, StringComparison.Ordinal))
                return true;

            // A combined minLevel/maxLevel/PHM variable counts as a failure for each of the three
            // parameters.
            if (paramName is "minLevel" or "maxLevel" or "PHM"
                && string.Equals(variable, "minLevel/maxLevel/PHM", StringComparison.Ordinal))
            {
                return true;
            }

            // Substring matching lets a failure whose variable name or description mentions the
            // parameter count as well. A short name such as "scene1" does not match "scene10",
            // because a following digit ends the match.
            return ContainsToken(variable, paramName)
                || (failure.Description is not null && ContainsToken(failure.Description, paramName));
        }

        private static void AppendParameterValueRows(
            List<Fr004ParameterTableRow> rows,
            IReadOnlyList<DaliDeviceSnapshot> devices,
            string paramName,
            Func<string, int, string> formatValue,
            Func<IReadOnlyList<string>, string> getRecommendation)
        {
            // Collects an address and a formatted value for each device that holds the parameter;
            // the address is A followed by the short address without padding, for example A7.
            var deviceValues = devices
                .Where(d => d.Variables.TryGetValue(paramName, out _))
                .Select(d => (DeviceAddress: $"A{d.ShortAddress}", FormattedValue: formatValue(paramName, d.Variables[paramName])))
                .ToList();

            if (deviceValues.Count == 0)
                return;

            // Value groups, and the addresses within each group, are ordered as text, so 0x12C
            // sorts before 0xC8 and A10 before A2.
            foreach (var valueGroup in deviceValues.GroupBy(r => r.FormattedValue).OrderBy(g => g.Key))
            {
                var addresses = valueGroup.Select(r => r.DeviceAddress).OrderBy(d => d).ToList();
                rows.Add(new Fr004ParameterTableRow
                {
                    Value = valueGroup.Key,
                    Description = paramName,
                    Recommendation = getRecommendation(addresses),
                    Devices = string.Join(", ", addresses),
                });
            }
        }

        /// <summary>
        /// Formats an FR-007 exclusive parameter: colour type as decimal,
        /// physical colour temperature limits as four-digit hex, all others as two-digit hex.
        /// </summary>
        private static string FormatFr007VariableValue(string paramName, int value)
        {
            // For example, a colour type of 2 prints as 2, a physical warmest of 370 as 0x0172,
            // and an actualLevel of 254 as 0xFE.
            return paramName switch
            {
                "TEMPORARY COLOUR TYPE" => value.ToString(),
                "PHYSICAL COOLEST" or "PHYSICAL WARMEST" => $"0x{value:X4}",
                _ => $"0x{value:X2}",
            };
        }

        /// <summary>
        /// Gathers info-level description lines from the given results.
        /// </summary>
        private static IEnumerable<string> GetInfoDescriptions(IEnumerable<DiagnosticResult> results) =>
            results
                .Where(r => r.Severity == Severity.Info)
                .Select(r => r.Description)
                .Where(d => !string.IsNullOrWhiteSpace(d));

        /// <summary>
        /// The critical count wins over warnings, so 2 critical and 4 warnings gives the critical
        /// sentence with 2. Both renderers print this text, and the PDF colours it by its words.
        /// </summary>
        private static string GetTopRecommendation(DiagnosticReport report)
        {
            if (report.CriticalCount > 0)
                return $"{report.CriticalCount} critical issue(s) require immediate attention. See Action Items section.";
            if (report.WarningCount > 0)
                return $"{report.WarningCount} warning(s) should be addressed. See Action Items section.";
            return "All checks passed. No action required.";
        }

        private static string FormatGroupAddresses(IEnumerable<int> groupAddresses)
        {
            // Materialises the input once so it is not enumerated twice; [0, 3] yields G0,G3, and
            // an empty input yields -.
            var groups = groupAddresses is IList<int> list ? list : groupAddresses.ToList();
            return groups.Count > 0
                ? string.Join(",", groups.Select(g => $"G{g}"))
                : "-";
        }

        /// <summary>
        /// Null or empty becomes - so a table cell is never blank. Pipes are escaped so they do not
        /// split columns, and newlines become spaces so a row stays on one line.
        /// </summary>
        private static string EscapeMarkdown(string? text)
        {
            if (string.IsNullOrEmpty(text)) return "-";
            return text.Replace("|", "\\|").Replace("\n", " ");
        }

        /// <summary>
        /// True when the token occurs and is not immediately followed by a digit: A1 matches in
        /// "A1, A3" and at the end of "A1", but not in "A12". Nothing before the token is checked,
        /// and matching is case-sensitive.
        /// </summary>
        private static bool ContainsToken(string text, string token) =>
            Regex.IsMatch(text, Regex.Escape(token) + @"(?!\d)");

        /// <summary>
        /// Drops the first three digits of the decimal GTIN and reads the manufacturer from the
        /// start of what remains. A GTIN of 4012345678901 leaves 2345678901, which matches no
        /// prefix, so both fields read Unknown. Only one branch consults productDb for a model
        /// name; every other case keeps Unknown, and a zero GTIN gives N/A for both.
        /// </summary>
        private static (string Manufacturer, string Model) ResolveManufacturerAndModel(ulong gtin, ProductDALIGears? productDb)
        {
            if (gtin == 0)
                return ("N/A", "N/A");
            var gtinStr = gtin.ToString();
            // A GTIN of three digits or fewer is compared whole.
            var shortCode = gtinStr.Length > 3 ? gtinStr[3..] : gtinStr;

            string manufacturer;
            var model = "Unknown";

            if (shortCode.StartsWith("2172"))
            {
                manufacturer = "OSRAM";
            }
            else if (shortCode.StartsWith("6210"))
            {
                manufacturer = "TRIDONIC";
            }
            else if (shortCode.StartsWith("8852") || shortCode.StartsWith("3969"))
            {
                manufacturer = "IXRENO";
                if (productDb is not null)
                {
                    // The lookup uses the full numeric GTIN rather than the shortened code; a
                    // missing entry or an empty name leaves the model as Unknown.
                    var feature = productDb.Find(gtin);
                    if (feature is not null && !string.IsNullOrEmpty(feature.Name))
                    {
                        model = feature.Name;
                    }
                }
            }
            else
            {
                manufacturer = "Unknown";
            }
            return (manufacturer, model);
        }

    }
}
