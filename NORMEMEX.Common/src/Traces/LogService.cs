/*
 * Keeps a process-wide, in-memory log and turns it into one text block. Record fills an entry from
 * its arguments, converts any raw bytes with CommonUtils.BytesToString, stamps the local time and
 * appends it to the static list. Export then walks that list in insertion order and writes the
 * fields of each entry in a fixed sequence.
 */
using NORMEMEX.Common.Utils;
using System.Threading.Channels;

namespace NORMEMEX.Common.Traces
{
    public class LogService
    {
        /// <summary>
        /// Values run from zero in the order written, and Export prints the member names, not the
        /// numbers.
        /// </summary>
        public enum LogType { 
            READ_DATA_OPT = 0,
            WRITE_DATA_OPT,
            OPREATING_OPT
        }
        /// <summary>
        /// WARNING is 0, so a default LogItem reads as level WARNING.
        /// </summary>
        public enum LogLevel { 
            WARNING = 0,
            SUCCESS,
            ERROR,
            INFO,
        }

        /// <summary>
        /// Static and shared by the whole process; it only grows, since nothing here removes
        /// entries.
        /// </summary>
        public static List<LogItem> LogItems = new List<LogItem>();     

        public struct LogItem
        {
            public string operateId { get; set; }
            public LogType type { get; set; }
            public LogLevel level { get; set; }    
            public string title { get; set; }
            public string message { get; set; }
            public string rawMessage { get; set; }
            public string timestamp { get; set; }
            public string role { get; set; }
            public string name { get; set; }
        }

        /// <summary>
        /// Fields are joined by four spaces, so each "\n" item also gets spaces around it.
        /// </summary>
        public static string Export() {
            List<string> logs = new List<string>();

            // Each entry adds ten strings, the last being a line break, so an empty list exports
            // an empty string.
            LogItems.ForEach(item =>
            {
                logs.Add(item.timestamp);
                logs.Add(item.operateId);
                logs.Add(item.name);
                logs.Add(item.role);
                logs.Add(item.type.ToString());
                logs.Add(item.level.ToString());
                logs.Add(item.title);
                logs.Add(item.message);
                // With no raw data, rawMessage stays null and this prints as "[]".
                logs.Add($"[{item.rawMessage}]");
                logs.Add($"\n");
            });
            return string.Join("    ",logs);
        }   
        
        public static void Record(string id, LogLevel level, LogType type, string title, string message, byte[]? rawData = null) {
            LogItem item  = new LogItem();
            item.operateId = id;
            item.type = type;
            item.level = level;
            item.title = title;
            item.message = message;
            if(rawData != null)
            {
                item.rawMessage = CommonUtils.BytesToString(rawData);
            }
            // The role is always fixed to ADMIN and name is never set.
            item.role = "ADMIN";
            // Uses local time, with day and month names from the current culture.
            item.timestamp = $"{DateTime.Now.ToString("dddd, dd MMMM yyyy HH:mm:ss")}";

            LogItems.Add(item);
        }
    }
}
