/*
 * Log enums: the entry type adds Step to the Tx and Rx directions.
 */
namespace NORMEMEX.Common.Diagnostic.Models
{
    public enum DaliLogEntryType
    {
        Tx,
        Rx,
        Step
    }

    public enum DaliLogDirection
    {
        Tx,
        Rx
    }
}
