/*
 * Writes messages to the Windows event log under the ZenreNex source and can end the process after
 * a write. Init must run first: it creates the EventLog object and registers the source, using a
 * log of the same name. Before Init, AddLog fails inside its catch and the message is lost.
 */
using System;

namespace ZenreNex
{
    static class Logger
    {
        static System.Diagnostics.EventLog sysLog;
        public static void Init()
        {
            sysLog = new System.Diagnostics.EventLog();
            sysLog.Source = "ZenreNex";
            if (!System.Diagnostics.EventLog.SourceExists(sysLog.Source))
            {
                System.Diagnostics.EventLog.CreateEventSource(sysLog.Source, sysLog.Source);
            }
        }
        public static void AddLog(string str, int type, bool needStopService = false)
        {
            try
            {
                System.Diagnostics.EventLogEntryType typelog;

                // Type codes: 1 Error, 2 FailureAudit, 3 SuccessAudit, 4 Warning; 0 and any other
                // value give Information.
                switch (type)
                {
                    case 1: typelog = System.Diagnostics.EventLogEntryType.Error; break;
                    case 2: typelog = System.Diagnostics.EventLogEntryType.FailureAudit; break;
                    case 3: typelog = System.Diagnostics.EventLogEntryType.SuccessAudit; break;
                    case 4: typelog = System.Diagnostics.EventLogEntryType.Warning; break;
                    default: typelog = System.Diagnostics.EventLogEntryType.Information; break;
                }

                sysLog.WriteEntry(str, typelog);

                if (needStopService)
                {
                    // Exit code 10 ends the whole process; since it sits inside the try, a failed
                    // write skips it.
                    Environment.Exit(10);
                }
            }
            catch 
            {
            }
        }
    }
}
