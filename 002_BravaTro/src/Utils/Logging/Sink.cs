/*
 * Base for log outputs. It holds a name, a minimum severity, a default flag and a record storage
 * time in hours, which defaults to 48. Subclasses write queued records, return their stored data
 * raw and prune old records.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace BravaTro.Utils.Logging
{
    public abstract class Sink
    {
        #region fields

        readonly bool _default;

        readonly string _name;
        #endregion

        protected Sink(string name, Severity minSeverity, bool IsDefault)
        {
            _name = name;

            this.MinSeverity = minSeverity;

            _default = IsDefault;

            this.RecordsStorageTime = 48;
        }

        public bool IsDefault { get { return _default; } }

        public string Name { get { return _name; } }

        public Severity MinSeverity { get; set; }

        /// <summary>
        /// FileLog compares each record's age, rounded to hours, against this value.
        /// </summary>
        public int RecordsStorageTime { get; set; }

        #region public methods

        public abstract void Flush(Queue<Record> records);

        public abstract byte[] GetRecordsAsRawData();

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            Sink sink = obj as Sink;
            if (sink == null)
                return false;

            // Two sinks are equal when their names match, ignoring case under the current culture.
            return this.Name.Equals(sink.Name, StringComparison.CurrentCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            return new { this.Name, this.MinSeverity, this.IsDefault }.GetHashCode();
        }

        #endregion

        #region protected methods

        protected abstract void CheckAndRemoveIrrelevantRecords();

        #endregion
    }

    public enum SinkType
    {
        File
    }
}
