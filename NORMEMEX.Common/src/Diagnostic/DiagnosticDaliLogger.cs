/*
 * Records DALI bus traffic and test-step messages as diagnostic log entries. Each public method
 * builds one entry stamped with local time, appends it to an in-memory list, then pushes it to a
 * replaying subject, so the list and the stream hold the same entries in the same order. Late
 * subscribers still receive every earlier entry.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Diagnostic.Models;

namespace NORMEMEX.Common.Diagnostic
{
    public class DiagnosticDaliLogger
    {
        /// <summary>
        /// Created without a buffer limit, so it keeps every entry for replay.
        /// </summary>
        private readonly ReplaySubject<DaliLogEntry> _subject = new();
        private readonly List<DaliLogEntry> _logs = new();
        
        /// <summary>
        /// AsObservable hides the subject, so subscribers cannot push entries.
        /// </summary>
        public IObservable<DaliLogEntry> LogStream => _subject.AsObservable();
        public IReadOnlyList<DaliLogEntry> Logs => _logs;

        public void LogTx(byte[] frame)
        {
            // The description is derived from the frame bytes.
            var entry = new DaliLogEntry(DateTime.Now, DaliLogDirection.Tx, frame)
            {
                Description = DaliFrameDescriber.Describe(frame),
                EntryType = DaliLogEntryType.Tx
            };
            _logs.Add(entry);
            _subject.OnNext(entry);
        }
        
        public void LogTx(byte[] frame, string description)
        {
            var entry = new DaliLogEntry(DateTime.Now, DaliLogDirection.Tx, frame)
            {
                Description = description,
                EntryType = DaliLogEntryType.Tx
            };
            _logs.Add(entry);
            _subject.OnNext(entry);
        }

        public void LogRx(byte[] frame)
        {
            var entry = new DaliLogEntry(DateTime.Now, DaliLogDirection.Rx, frame)
            {
                EntryType = DaliLogEntryType.Rx
            };
            _logs.Add(entry);
            _subject.OnNext(entry);
        }
        
        public void LogRx(byte[] frame, string description)
        {
            // Unlike the single-argument overload, this always flags the entry as a fault.
            var entry = new DaliLogEntry(DateTime.Now, DaliLogDirection.Rx, frame)
            {
                Description = description,
                EntryType = DaliLogEntryType.Rx,
                IsFault = true
            };
            _logs.Add(entry);
            _subject.OnNext(entry);
        }
        
        public void LogResult(string description, bool isFault = false)
        {
            // Result entries carry no frame bytes; the caller sets the fault flag.
            var entry = new DaliLogEntry(DateTime.Now, DaliLogDirection.Rx, [])
            {
                Description = description,
                EntryType = DaliLogEntryType.Rx,
                IsFault = isFault
            };
            _logs.Add(entry);
            _subject.OnNext(entry);
        }
        
        public void LogStep(string message)
        {
            // Steps carry no frame bytes and are told apart by the Step entry type, not the
            // direction.
            var entry = new DaliLogEntry(DateTime.Now, DaliLogDirection.Tx, [])
            {
                Description = message,
                EntryType = DaliLogEntryType.Step
            };
            _logs.Add(entry);
            _subject.OnNext(entry);
        }
    }
}
