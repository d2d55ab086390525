/*
 * Maps rows of the DOC_HISTORY table to DocHistory objects and back, over a Mono SQLite
 * connection. The static Fields array is the one column list. It is passed to RequestBuilder to
 * build the insert, update and select SQL, and the two private helpers walk it by position to bind
 * parameters and read columns. Add, Update and Delete write the current object. The static Select
 * methods run a query keyed on one column and turn each row into a new object through
 * GetDocHistoryRecord, and some of them drop rows flagged bad or rejected.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace ValroDor
{
    /// <summary>
    /// One DOC_HISTORY row. ExtId is inherited from DatabaseRecord and is the column that Delete
    /// and SelectDocHistoryByExtId match on.
    /// </summary>
    public class DocHistory : DatabaseRecord
    {
        /// <summary>
        /// Column order is a contract. SetDocHistoryRecord and GetDocHistoryRecord use indexes 0 to
        /// 13 for the named columns and 14 + i for f1 to f10, so inserting or reordering entries
        /// shifts every mapping. ext_id stays last and is always bound and read by its literal
        /// name, never by index.
        /// </summary>
        public static readonly RequestBuilder.Field[] Fields = {
            new RequestBuilder.Field { Name = "id_doc", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "id_doc_detail", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "id_item", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "weight_brutto", NotNull = true, Type = RequestBuilder.DBType.DOUBLE, DefaultValue = "0.0" },
            new RequestBuilder.Field { Name = "weight_netto", NotNull = false, Type = RequestBuilder.DBType.DOUBLE, DefaultValue = "" },
            new RequestBuilder.Field { Name = "price", NotNull = false, Type = RequestBuilder.DBType.DOUBLE, DefaultValue = "" },
            new RequestBuilder.Field { Name = "best_before", NotNull = false, Type = RequestBuilder.DBType.DATETIME, DefaultValue = "" },
            new RequestBuilder.Field { Name = "print_datetime", NotNull = false, Type = RequestBuilder.DBType.DATETIME, DefaultValue = "" },
            new RequestBuilder.Field { Name = "item_barcode", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "printer_barcode", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "packet_id", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "bad_docdetail", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
            new RequestBuilder.Field { Name = "reject", NotNull = false, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
            new RequestBuilder.Field { Name = "printer_label", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "f1", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "f2", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "f3", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "f4", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "f5", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "f6", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "f7", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "f8", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "f9", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "f10", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "ext_id", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" }
        };

        public string IdDoc { get; set; }
        public string IdDocDetail { get; set; }
        public double WeightBrutto { get; set; }
        public double WeightNetto { get; set; }
        public double Price { get; set; }
        public DateTime BestBefore { get; set; }
        public DateTime PrintDateTime { get; set; }
        public string IdItem { get; set; }
        public string ItemBarcode { get; set; }
        public string PrinterBarcode { get; set; }
        public string PacketId { get; set; }
        public bool BadDocDetail { get; set; }
        public bool Reject { get; set; }
        public string PrinterLabel { get; set; }
        /// <summary>
        /// Not among Fields, so no method here stores or loads it.
        /// </summary>
        public int Number { get; set; }
        /// <summary>
        /// Values of the f1 to f10 columns. Records read from the table always have exactly 10
        /// entries, and a record being written needs a non-null array of no more than 10, one per f
        /// column.
        /// </summary>
        public string[] F { get; set; }

        /// <summary>
        /// Inserts this record as a new row. The connection must already be open, and it stays
        /// under the caller's control; only the command is disposed here.
        /// </summary>
        internal override void Add(SqliteConnection connection)
        {
            using (SqliteCommand sqlcmd = connection.CreateCommand())
            {
                // Add and Update bind the same full parameter set, so every column, ext_id
                // included, is written on both paths.
                sqlcmd.CommandText = RequestBuilder.AddRequest("DOC_HISTORY", Fields);
                sqlcmd.Parameters.AddRange(SetDocHistoryRecord());
                sqlcmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Writes this record through the UPDATE text that RequestBuilder builds from Fields, with
        /// the same parameters as Add.
        /// </summary>
        internal override void Update(SqliteConnection connection)
        {
            using (SqliteCommand sqlcmd = connection.CreateCommand())
            {
                sqlcmd.CommandText = RequestBuilder.UpdateRequest("DOC_HISTORY", Fields);
                sqlcmd.Parameters.AddRange(SetDocHistoryRecord());
                sqlcmd.ExecuteNonQuery();
            }
        }

        internal override void Delete(SqliteConnection connection)
        {
            using (SqliteCommand sqlcmd = connection.CreateCommand())
            {
                // Removes every row that carries this ExtId, which is more than one row if ext_id
                // values repeat.
                sqlcmd.CommandText = "DELETE FROM DOC_HISTORY WHERE ext_id = @ext_id";
                sqlcmd.Parameters.Add(new SqliteParameter("@ext_id", ExtId));
                sqlcmd.ExecuteNonQuery();
            }
        }

        internal static DocHistory SelectDocHistoryByExtId(SqliteConnection connection, string Ext_ID)
        {
            DocHistory rec = null;
            using (SqliteCommand sqlcmd = connection.CreateCommand())
            {
                sqlcmd.CommandText = RequestBuilder.SelectByRequest("DOC_HISTORY", Fields, "ext_id");
                sqlcmd.Parameters.Add(new SqliteParameter("@ext_id", Ext_ID));
                SqliteDataReader reader = sqlcmd.ExecuteReader();
                // If several rows share the ext_id, each one overwrites rec in turn, so the last
                // row read wins. The result is null when no row matches.
                while (reader.Read())
                    rec = GetDocHistoryRecord(reader);
                reader.Close();
            }
            return rec;
        }

        internal static DocHistory SelectDocHistoryRecordByPrinterBarcode(SqliteConnection connection, string PrinterBarcode)
        {
            DocHistory rec = null;
            using (SqliteCommand sqlcmd = connection.CreateCommand())
            {
                sqlcmd.CommandText = RequestBuilder.SelectByRequest("DOC_HISTORY", Fields, "printer_barcode");
                sqlcmd.Parameters.Add(new SqliteParameter("@printer_barcode", PrinterBarcode));
                SqliteDataReader reader = sqlcmd.ExecuteReader();
                while (reader.Read())
                {
                    var rc = GetDocHistoryRecord(reader);
                    // Rows flagged bad or rejected are passed over, and among the rest the last
                    // one read is returned. For example, rows A good, B rejected and C good return
                    // C, and a barcode whose rows are all flagged returns null.
                    if (!(rc.BadDocDetail || rc.Reject))
                        rec = rc;
                }
                reader.Close();
            }
            return rec;
        }

        internal static List<DocHistory> SelectDocHistoryRecordsByPacketId(SqliteConnection connection, string PacketId)
        {
            var lst = new List<DocHistory>();
            using (SqliteCommand sqlcmd = connection.CreateCommand())
            {
                sqlcmd.CommandText = RequestBuilder.SelectByRequest("DOC_HISTORY", Fields, "packet_id");
                sqlcmd.Parameters.Add(new SqliteParameter("@packet_id", PacketId));
                SqliteDataReader reader = sqlcmd.ExecuteReader();
                while (reader.Read())
                {
                    var r = GetDocHistoryRecord(reader);
                    // Skips bad rows and any row whose packet_id equals its own ext_id, so the
                    // list holds only the other rows pointing at that packet. Rejected rows are
                    // still included here, unlike in the printer barcode lookup.
                    if ((r.BadDocDetail || (r.PacketId == r.ExtId)))
                        continue;
                    lst.Add(r);
                }
                reader.Close();
            }
            return lst;
        }

        internal static List<DocHistory> SelectDocHistoryRecordsByDocId(SqliteConnection connection, string docId)
        {
            var lst = new List<DocHistory>();
            using (SqliteCommand sqlcmd = connection.CreateCommand())
            {
                sqlcmd.CommandText = RequestBuilder.SelectByRequest("DOC_HISTORY", Fields, "id_doc");
                sqlcmd.Parameters.Add(new SqliteParameter("@id_doc", docId));
                SqliteDataReader reader = sqlcmd.ExecuteReader();
                // No filtering: bad and rejected rows come back too, in reader order. An unmatched
                // id gives an empty list, not null.
                while (reader.Read())
                    lst.Add(GetDocHistoryRecord(reader));
                reader.Close();
            }
            return lst;
        }

        internal static List<DocHistory> SelectDocHistoryRecordsByDocDetailId(SqliteConnection connection, string docDetailId)
        {
            var lst = new List<DocHistory>();
            using (SqliteCommand sqlcmd = connection.CreateCommand())
            {
                sqlcmd.CommandText = RequestBuilder.SelectByRequest("DOC_HISTORY", Fields, "id_doc_detail");
                sqlcmd.Parameters.Add(new SqliteParameter("@id_doc_detail", docDetailId));
                SqliteDataReader reader = sqlcmd.ExecuteReader();
                // Same shape as the document lookup: every matching row, flagged or not, and an
                // empty list when nothing matches.
                while (reader.Read())
                    lst.Add(GetDocHistoryRecord(reader));
                reader.Close();
            }
            return lst;
        }

        private SqliteParameter[] SetDocHistoryRecord()
        {

            // Each parameter name is "@" plus the column name at the same Fields index, so this
            // list must follow the Fields order. The select methods use the same "@column" pattern
            // for their key.
            var lst = new List<SqliteParameter> {
                                                    new SqliteParameter("@"+ Fields[0].Name, IdDoc),
                                                    new SqliteParameter("@"+ Fields[1].Name, IdDocDetail),
                                                    new SqliteParameter("@"+ Fields[2].Name, IdItem),
                                                    new SqliteParameter("@"+ Fields[3].Name, WeightBrutto),
                                                    new SqliteParameter("@"+ Fields[4].Name, WeightNetto),
                                                    new SqliteParameter("@"+ Fields[5].Name, Price),
                                                    new SqliteParameter("@"+ Fields[6].Name, BestBefore),
                                                    new SqliteParameter("@"+ Fields[7].Name, PrintDateTime),
                                                    new SqliteParameter("@"+ Fields[8].Name, ItemBarcode),
                                                    new SqliteParameter("@"+ Fields[9].Name, PrinterBarcode),
                                                    new SqliteParameter("@"+ Fields[10].Name, PacketId),
                                                    new SqliteParameter("@"+ Fields[11].Name, BadDocDetail),
                                                    new SqliteParameter("@"+ Fields[12].Name, Reject),
                                                    new SqliteParameter("@"+ Fields[13].Name, PrinterLabel),
                                                    new SqliteParameter("@ext_id", ExtId) 
                                                };

            // With 10 entries in F, i runs from 0 to 9 and binds Fields[14] to Fields[23], that is
            // @f1 to @f10.
            for (int i = 0; i < F.Length; i++)
                lst.Add(new SqliteParameter("@" + Fields[14 + i].Name, F[i]));

            return lst.ToArray();
        }

        private static DocHistory GetDocHistoryRecord(SqliteDataReader reader)
        {
            // A database NULL comes back as DBNull. In the text columns read with "as string" it
            // becomes null. The direct casts on the double, DateTime, bool and barcode columns
            // need a stored value of exactly that type, and they throw InvalidCastException on
            // NULL.
            DocHistory rec = new DocHistory
            {
                IdDoc = reader[Fields[0].Name] as string,
                IdDocDetail = reader[Fields[1].Name] as string,
                IdItem = reader[Fields[2].Name] as string,
                WeightBrutto = (Double)reader[Fields[3].Name],
                WeightNetto = (Double)reader[Fields[4].Name],
                Price = (Double)reader[Fields[5].Name],
                BestBefore = (DateTime)reader[Fields[6].Name],
                PrintDateTime = (DateTime)reader[Fields[7].Name],
                ItemBarcode = (string)reader[Fields[8].Name],
                PrinterBarcode = (string)reader[Fields[9].Name],
                PacketId = reader[Fields[10].Name] as string,
                BadDocDetail = (bool)reader[Fields[11].Name],
                Reject = (bool)reader[Fields[12].Name],
                PrinterLabel = reader[Fields[13].Name] as string,
                ExtId = reader["ext_id"] as string,
                F = new string[10]
            };
            // F is always sized 10 here, matching the f1 to f10 columns at indexes 14 to 23, so a
            // record read back can be written again through SetDocHistoryRecord.
            for (int i = 0; i < rec.F.Length; i++)
                rec.F[i] = reader[Fields[14 + i].Name] as string;
            return rec;
        }
    }
}
