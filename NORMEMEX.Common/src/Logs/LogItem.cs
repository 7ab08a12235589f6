/*
 * A timestamped log entry with a message and raw bytes. Clone shares the same RawData array with
 * the original.
 */
namespace NORMEMEX.Common.Logs;

public class LogItem : ICloneable
{
    public string Message { get; set; } = string.Empty;
    public byte[] RawData { get; set; } = [];
    public DateTime Timestamp { get; set; } = DateTime.Now;
    
    public object Clone()
    {
        return new LogItem()
        {
            Message = Message,
            RawData = RawData,
            Timestamp = Timestamp
        };
    }

    public string Print()
    {
        // FFF drops trailing zero fractions, so padding to 24 keeps the messages aligned.
        string result = $"{Timestamp.ToString("yyyy-MM-dd HH:mm:ss.FFF").PadRight(24, ' ')} {Message}";
        if (RawData.Length > 0)
        {
        }

        return result;
    }
}
