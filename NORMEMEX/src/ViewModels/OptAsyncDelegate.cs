/*
 * Operation result types: an operation receives a bool-returning progress callback and returns an
 * OptStatus pairing a status code with a message.
 */
namespace NORMEMEX.ViewModels;

public delegate OptStatus OptAsyncDelegate(OptAsyncProgressDelegate progress);
public delegate bool OptAsyncProgressDelegate(int value);

public enum OptStatusEnum
{
    // 操作成功
    OPT_SUCCESS = 0,
    OPT_FAILURE = 1,
    OPT_FUNCTIONLOCKED = 2
}

public struct OptStatus
{
    public OptStatusEnum status;
    public string message;
}
