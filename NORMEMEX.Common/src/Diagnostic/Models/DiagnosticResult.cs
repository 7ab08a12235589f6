/*
 * One finding from a checker. Severity Info counts as passed, so IsPassed is also true for
 * informational summaries. Optional text fields such as DeviceAddress and Recommendation stay null
 * unless a checker sets them.
 */
namespace NORMEMEX.Common.Diagnostic.Models;

public class DiagnosticResult
{
    public string CheckerName { get; set; } = string.Empty;
    public Severity Severity { get; set; }
    public string DeviceAddress { get; set; }
    public string VariableName { get; set; }
    public string ExpectedValue { get; set; }
    public string ActualValue { get; set; }
    public string Description { get; set; } = string.Empty;
    public string Recommendation { get; set; }
    public DaliErrorCode? ErrorCode { get; set; }
    public string TestPhase { get; set; }
    public bool IsPassed => Severity == Severity.Info;
}
