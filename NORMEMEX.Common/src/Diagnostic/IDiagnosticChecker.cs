/*
 * A named check runs asynchronously against a DiagnosticContext, honours cancellation and returns
 * a list of DiagnosticResult entries.
 */
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Diagnostic.Models;
using NORMEMEX.Common.Protocols;

namespace NORMEMEX.Common.Diagnostic
{
    public interface IDiagnosticChecker
    {
        string Name { get; }
        Task<List<DiagnosticResult>> RunAsync(DiagnosticContext context, CancellationToken cancellationToken);
    }
}
