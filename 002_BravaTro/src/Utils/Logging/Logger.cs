/*
 * Buffers log records in memory and hands them to sinks in batches. The Add methods only enqueue
 * under a lock. FlushQueue, which Job calls in an endless loop, takes everything queued and gives
 * each sink a copy filtered by that sink's minimum severity. Sinks are identified by name,
 * compared case-insensitively under the current culture, and GetRawLog reads back through a named,
 * default or first sink.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace BravaTro.Utils.Logging
{
    public class Logger
    {
        private readonly int _recordQueueMaxCount;
        private readonly Queue<Record> _recordQueue;
        private readonly List<Sink> _sinks;
        private readonly object _recordQueueLock;

        public Logger()
        {
            // 100 is only the queue's initial capacity. The queue grows past it, so this is not a
            // limit.
            _recordQueueMaxCount = 100;
            _recordQueue = new Queue<Record>(_recordQueueMaxCount);
            _sinks = new List<Sink>();
            _recordQueueLock = new object();
        }

        /// <summary>
        /// When a sink with this name already exists, that sink is returned unchanged, and the
        /// type, severity and default flag passed in are ignored.
        /// </summary>
        public Sink AddSink(SinkType sinkType, string name, Severity minSeverity, bool isDefault = false)
        {
            if (_sinks.FindIndex(c => c.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase)) != -1)
                return FindSink(name);

            var newSink = SinkFactory.CreateSink(sinkType, name, minSeverity, isDefault);
            _sinks.Add(newSink);
            return newSink;
        }

        public void RemoveSink(string name)
        {
            if (!_sinks.Any()) return;

            Sink sink = _sinks.Find(c => c.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));
            if (sink == null) return;

            _sinks.Remove(sink);
        }

        public Sink FindSink(string name)
        {
            if (!_sinks.Any()) return null;

            return _sinks.Find(c => c.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));
        }

        private void AddRecord(Record record)
        {
            lock (_recordQueueLock)
            {
                _recordQueue.Enqueue(record);
            }
        }

        /// <summary>
        /// Severity defaults to Debug when it is omitted.
        /// </summary>
        public void AddRecord(string message, Severity severity = Severity.Debug)
        {
            var record = new Record(message)
            {
                Sev = severity
            };

            this.AddRecord(record);
        }

        public void AddDebug(string message)
        {
            this.AddRecord(message, Severity.Debug);
        }

        public void AddDebugFormat(string format, params object[] args)
        {
            this.AddDebug(String.Format(format, args));
        }

        public void AddInfo(string message)
        {
            this.AddRecord(message, Severity.Info);
        }

        public void AddInfoFormat(string format, params object[] args)
        {
            this.AddInfo(String.Format(format, args));
        }

        public void AddWarning(string message)
        {
            this.AddRecord(message, Severity.Warning);
        }

        public void AddWarningFormat(string format, params object[] args)
        {
            this.AddWarning(string.Format(format, args));
        }

        public void AddError(string message)
        {
            this.AddRecord(message, Severity.Error);
        }

        public void AddErrorFormat(string format, params object[] args)
        {
            this.AddError(String.Format(format, args));
        }

        public void AddFatal(string message)
        {
            this.AddRecord(message, Severity.Fatal);
        }

        public void AddFatalFormat(string format, params object[] args)
        {
            this.AddFatal(String.Format(format, args));
        }

        /// <summary>
        /// Never returns, so it has to run on its own thread.
        /// </summary>
        public void Job()
        {
            while (true)
            {
                this.FlushQueue();
            }
        }

        public void FlushQueue()
        {
            Queue<Record> flushingQueue;
            lock (_recordQueueLock)
            {
                if (!_recordQueue.Any()) return;
                // The copy and clear happen under the lock, so sinks write outside it and loggers
                // are not held up.
                flushingQueue = new Queue<Record>(_recordQueue);
                _recordQueue.Clear();
            }

            foreach (Sink sink in _sinks)
            {
                Severity sinkMinSeverity = sink.MinSeverity;
                // The comparison uses the Severity enum's underlying values, so a sink receives
                // only records at or above its minimum in that order.
                var sinkRecords = new Queue<Record>(flushingQueue.Where(record => record.Sev >= sinkMinSeverity));
                sink.Flush(sinkRecords);
            }

            flushingQueue.Clear();
        }

        /// <summary>
        /// Returns an empty array when there are no sinks. When the named sink or the default sink
        /// is not found, it falls back to the first sink registered.
        /// </summary>
        public byte[] GetRawLog(string name = "")
        {
            if (!_sinks.Any()) return new byte[0];
            Sink sink = null;
            if (!String.IsNullOrEmpty(name))
            {
                sink = _sinks.Find(c => c.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));
            }
            else
            {
                sink = _sinks.Find(c => c.IsDefault);
            }

            if (sink == null)
                sink = _sinks.First();

            return sink.GetRecordsAsRawData();
        }
    }
}
