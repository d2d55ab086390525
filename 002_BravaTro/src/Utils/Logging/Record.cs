/*
 * Holds one log entry and converts it to and from a tab-separated line. ToString writes
 * "[timestamp]", level, Object, Function and Message, separated by tabs, with the timestamp in the
 * sortable "s" format, and Parse reads that layout back. The constructors chain, so fields left
 * unset get empty strings, Debug severity and the current time.
 */
using System;
using System.Text;
using System.Globalization;

namespace BravaTro.Utils.Logging
{
    public class Record
    {
        public Severity Sev { get; set; }
        public string Message { get; set; }
        public string Object { get; set; }
        public string Function { get; set; }
        public DateTime DateAndTime { get; set; }

        public Record(string msg, Severity sev, string obj, string func, DateTime? dt = null)
            : this(msg, sev)
        {
            Object = obj;
            Function = func;
            // A null time means the moment the record is created.
            DateAndTime = dt ?? DateTime.Now;
        }

        public Record(string msg, Severity sev)
            : this(msg)
        {
            Sev = sev;
        }

        public Record(string msg)
        {
            Message = msg;
            Sev = Severity.Debug;
            Object = "";
            Function = "";
            DateAndTime = DateTime.Now;
        }

        public override string ToString()
        {
            // The "s" format gives a fixed sortable layout such as 2000-01-31T13:45:00 in every
            // culture.
            string dt = DateAndTime.ToString("s");
            string level = Enum.GetName(typeof(Severity), Sev);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("[{0}]\t{1}\t{2}\t{3}\t{4}",
                dt,
                level,
                Object,
                Function,
                Message);

            return sb.ToString();
        }

        /// <summary>
        /// Null or empty input gives an empty Debug record stamped with the current time. A line
        /// with fewer than five fields throws, as do a bad date or an unknown level, and the level
        /// name is matched ignoring case. A message containing a tab keeps only the text before
        /// that tab.
        /// </summary>
        public static Record Parse(string recordString)
        {
            if (String.IsNullOrEmpty(recordString))
                return new Record("");

            string[] recordSplitted = recordString.Split('\t');
            
            var culture = new CultureInfo("ru-ru");
            DateTime dt = DateTime.ParseExact(
                recordSplitted[0].Replace("[", "").Replace("]", ""), 
                "s", culture);
            Severity sev = (Severity)Enum.Parse(typeof(Severity), recordSplitted[1], true);
            string sender = recordSplitted[2];
            string source = recordSplitted[3];

            return new Record(
                recordSplitted[4],
                sev,
                sender,
                source,
                dt);
        }
    }
}
