/*
 * Writes log records to a text file and keeps it bounded by size and by age. Flush appends each
 * record as a line in code page 1251 and then checks the file. Above the size limit, it keeps only
 * the tail, cut back to the first line that parses as a record. If the first line is older than
 * the sink's storage time in hours, it rewrites the file without stale lines. GetRecordsAsRawData
 * returns the whole file's bytes.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace BravaTro.Utils.Logging
{
    internal class FileLog : Sink
    {
        #region fields

        /// <summary>
        /// Size limit in mebibytes, used both as the trim trigger and as the amount of tail kept.
        /// </summary>
        readonly int _maxFileLength = 100;

        #endregion

        public FileLog(string fileName, Severity minSeverity, bool isMain)
            : base(fileName, minSeverity, isMain)
        {
        }

        public override void Flush(Queue<Record> records)
        {
            // FileShare.ReadWrite lets other readers and writers keep the file open while records
            // are appended at its end.
            using (var stream = new FileStream(this.Name, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
            {
                stream.Seek(0, SeekOrigin.End);
                var enc = Encoding.GetEncoding(1251);
                foreach (var rec in records)
                {
                    var msg = rec.ToString();
                    msg += Environment.NewLine;
                    var buf = enc.GetBytes(msg);
                    // Code page 1251 is single-byte, so the string length equals the number of
                    // encoded bytes written.
                    stream.Write(buf, 0, msg.Length);
                }
            }

            // Pruning runs after every flush, so each flush also rereads at least the file's first
            // line.
            CheckAndRemoveIrrelevantRecords();
        }

        public override byte[] GetRecordsAsRawData()
        {
            using (var stream = new FileStream(this.Name, FileMode.OpenOrCreate, FileAccess.Read))
            {
                var len = stream.Seek(0, SeekOrigin.End);
                var buf = new byte[len];
                stream.Seek(0, SeekOrigin.Begin);
                stream.Read(buf, 0, Convert.ToInt32(len));
                stream.Seek(0, SeekOrigin.End);
                stream.Close();
                return buf;
            }
        }

        protected override void CheckAndRemoveIrrelevantRecords()
        {
            #region вырезать по размеру

            FileInfo info = new FileInfo(this.Name);
            // Integer division truncates, so a 100.9 MiB file counts as 100 and is kept, and
            // trimming starts at 101 MiB.
            if (info.Length / 1024 / 1024 > _maxFileLength)
            {
                TruncateBySize();
            }

            #endregion

            #region вырезать по дате

            // Only the first line is parsed, and its timestamp alone decides whether the full date
            // pass runs.
            string str;
            using (var str_stream = new StreamReader(this.Name, Encoding.GetEncoding(1251)))
            {
                str = str_stream.ReadLine();
            }

            Record rec;
            try
            {
                rec = Record.Parse(str);
            }
            catch (Exception)
            {
                // A first line that does not parse, such as a partial line, triggers a size trim,
                // which drops leading lines until one parses.
                TruncateBySize();
                return;
            }

            var time = rec.DateAndTime;

            // Age is rounded to whole hours: with the default of 48, a first record 48.6 hours old
            // rounds to 49 and triggers removal.
            if (Convert.ToInt32((DateTime.Now - time).TotalHours) > this.RecordsStorageTime)
            {
                RemoveByDate();
            }

            #endregion
        }

        /// <summary>
        /// Удаление записей размером больше 100 Мбайт
        /// </summary>
        void TruncateBySize()
        {
            // The target is the last 100 MiB, or the whole file when it is smaller.
            var maxBytes = _maxFileLength * 1024 * 1024;
            using (var memory = new MemoryStream(maxBytes))
            {
                using (var stream = new FileStream(this.Name, FileMode.Open, FileAccess.ReadWrite))
                {
                    #region оставить только noMore файл (может его и не будет 100 мб, а меньше)

                    if (stream.Length < maxBytes)
                    {
                        maxBytes = Convert.ToInt32(stream.Length);
                    }

                    #endregion

                    // Reads the tail, which may begin in the middle of a line.
                    stream.Seek(-maxBytes, SeekOrigin.End);
                    var content = new byte[maxBytes];
                    stream.Read(content, 0, maxBytes);

                    var list = new List<byte>(content);
                    var flag = true;
                    // Drops leading lines until one parses as a record, keeping maxBytes equal to
                    // the remaining byte count.
                    do
                    {
                        var len = list.IndexOf(0x0A);
                        var str = Encoding.GetEncoding(1251).GetString(list.ToArray(), 0, len + 1);
                        try
                        {
                            Record.Parse(str);
                            flag = false;
                        }
                        catch (Exception)
                        {
                            list.RemoveRange(0, len + 1);
                            maxBytes -= len + 1;
                        }
                    }
                    while (flag);

                    memory.Write(list.ToArray(), 0, maxBytes);
                    memory.Position = 0;

                    #region перезаписываем файл
                    // The file is shortened to the kept size and the tail is written from its
                    // start, replacing the old content in place.
                    stream.SetLength(maxBytes);
                    stream.Position = 0;
                    stream.Write(memory.GetBuffer(), 0, maxBytes);
                    #endregion
                }
            }
        }

        /// <summary>
        /// Copies lines that parse and are within the storage time to a temporary file, skipping
        /// unparsable and expired lines, then swaps that file in.
        /// </summary>
        void RemoveByDate()
        {
            using (var str_stream = new StreamReader(this.Name, Encoding.GetEncoding(1251)))
            {
                using (var write_stream = new StreamWriter(this.Name + "_tmp", false, Encoding.GetEncoding(1251)))
                {
                    string str = null;
                    while ((str = str_stream.ReadLine()) != null)
                    {
                        DateTime dt;
                        try
                        {
                            dt = Record.Parse(str).DateAndTime;
                        }
                        catch (Exception)
                        {
                            continue;
                        }

                        if (Convert.ToInt32((DateTime.Now - dt).TotalHours) > this.RecordsStorageTime)
                        {
                            continue;
                        }

                        write_stream.WriteLine(str);
                    }
                }
            }

            // File.Replace moves the temporary file over the log and keeps the old log as a
            // backup, which is deleted straight after.
            File.Replace(this.Name + "_tmp", this.Name, this.Name + "_backup");
            File.Delete(this.Name + "_backup");
        }
    }
}
