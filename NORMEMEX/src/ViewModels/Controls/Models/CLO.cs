/*
 * Declares a callback taking a CLOItem and the three DT8/DT6 output operation modes.
 */
#nullable enable
using ReactiveUI;

namespace NORMEMEX.ViewModels.Controls.Models;

public delegate void ErrorCheckDelagate(CLOItem item);

public enum DT8OperationEnum
{
    DT8_TUNABLE_WHITE = 0,
    DT6_SYNCED_OUTPUTS = 1,
    DT6_INDEPENDENT_OUTPUTS = 2
}
