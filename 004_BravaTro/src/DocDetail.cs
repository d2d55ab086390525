/*
 * Maps rows of the DOC_DETAILS table to DocDetail objects and back over a SqliteConnection. One
 * shared Fields array drives the SQL text that RequestBuilder builds and also the parameter and
 * column names, which SetDocDetail and GetDocDetail read by position. Add and Update bind all six
 * values. Delete and SelectByExtId key on ext_id, while the other lookups filter by id_doc alone
 * or by id_doc together with barcode. Each method creates and disposes its own command on the
 * connection the caller passes in.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using System.Data;

namespace ValroDor
{
    public class DocDetail : DatabaseRecord
    {
        /// <summary>
        /// Order matters here. SetDocDetail and GetDocDetail index this array from 0 to 5, so
        /// inserting or reordering a field changes which property binds to which column. The last
        /// entry, ext_id, maps to the inherited ExtId property.
        /// </summary>
        public static readonly RequestBuilder.Field[] Fields = new RequestBuilder.Field[]
            {
                new RequestBuilder.Field() { Name = "id_doc", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
                new RequestBuilder.Field() { Name = "barcode", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
                new RequestBuilder.Field() { Name = "plan", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0"},
                new RequestBuilder.Field() { Name = "fact", NotNull = false, Type = RequestBuilder.DBType.INT, DefaultValue = "0"},
                new RequestBuilder.Field() { Name = "template_id", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
                new RequestBuilder.Field() { Name = "ext_id", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
            };

        public string IdDoc { get; set; }

        public string Barcode { get; set; }

        public int Plan { get; set; }

        public int Fact { get; set; }

        public string TemplateId { get; set; }

        internal override void Add(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                try
                {
                    // SetDocDetail names each parameter "@" plus the matching field name, so the
                    // statement and its parameters both come from the same Fields array.
                    command.CommandText = RequestBuilder.AddRequest("DOC_DETAILS", Fields);
                    command.Parameters.AddRange(SetDocDetail());
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        internal override void Update(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                // Binds the same six parameters as Add. RequestBuilder.UpdateRequest decides which
                // of them form the WHERE clause.
                command.CommandText = RequestBuilder.UpdateRequest("DOC_DETAILS", Fields);
                command.Parameters.AddRange(SetDocDetail());
                command.ExecuteNonQuery();
            }
        }

        internal override void Delete(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                // Removes every row carrying this ext_id, so any duplicates are deleted together.
                command.CommandText = @"DELETE FROM DOC_DETAILS WHERE ext_id = @ext_id";
                command.Parameters.Add(new SqliteParameter("@ext_id", ExtId));
                command.ExecuteNonQuery();
            }
        }

        internal static List<DocDetail> Select(SqliteConnection connection)
        {
            var result = new List<DocDetail>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectRequest("DOC_DETAILS", Fields);
                // Each row goes through GetDocDetail, so a row whose plan or fact is not a boxed
                // Int32 stops the whole read with an exception.
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result.Add(GetDocDetail(reader));
                reader.Close();
            }
            return result;
        }

        internal static DocDetail SelectByExtId(SqliteConnection connection, string extId)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectByRequest("DOC_DETAILS", Fields, "ext_id");
                command.Parameters.Add(new SqliteParameter("@ext_id", extId));
                var reader = command.ExecuteReader();
                DocDetail result = null;
                // If several rows share the ext_id, the loop keeps the last one read. When nothing
                // matches, the method returns null.
                while (reader.Read())
                    result = GetDocDetail(reader);
                reader.Close();
                return result;
            }
        }
        internal static List<DocDetail> SelectByExtDocId(SqliteConnection connection, string DocId )
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectByRequest("DOC_DETAILS", Fields, "id_doc");
                command.Parameters.Add(new SqliteParameter("@id_doc", DocId ));
                var reader = command.ExecuteReader();
                // Returns an empty list, never null, when the document has no detail rows.
                List <DocDetail> result = new List <DocDetail>();
                while (reader.Read())
                    result.Add( GetDocDetail(reader)  );
                reader.Close();
                return result;
            }
        }

        internal static DocDetail SelectByBarcode(SqliteConnection connection, string DocId, string Barcode)
        {
            DocDetail result = null;
            using (var command = connection.CreateCommand())
            {
                // The barcode condition is appended with AND to the text generated for the id_doc
                // filter. Both parameters are bound by name, so the order in which they are added
                // does not matter.
                command.CommandText = RequestBuilder.SelectByRequest("DOC_DETAILS", Fields, "id_doc") + " AND barcode = @barcode";
                command.Parameters.Add(new SqliteParameter("@barcode", Barcode));
                command.Parameters.Add(new SqliteParameter("@id_doc", DocId));
                var reader = command.ExecuteReader();
                // When the same barcode appears twice in one document, the last row read wins.
                // When it is absent, the method returns null.
                while (reader.Read())
                    result = GetDocDetail(reader);
                reader.Close();
            }
            return result;
        }

        private SqliteParameter[] SetDocDetail()
        {
            // Values follow the Fields order: IdDoc, Barcode, Plan, Fact, TemplateId, ExtId.
            return new SqliteParameter[]
                {
                    new SqliteParameter("@" + Fields[0].Name, IdDoc),
                    new SqliteParameter("@" + Fields[1].Name, this.Barcode),
                    new SqliteParameter("@" + Fields[2].Name, Plan),
                    new SqliteParameter("@" + Fields[3].Name, Fact),
                    new SqliteParameter("@" + Fields[4].Name, TemplateId),
                    new SqliteParameter("@" + Fields[5].Name, ExtId)
                };
        }

        private static DocDetail GetDocDetail(SqliteDataReader reader)
        {
            var result = new DocDetail();
            // Using "as string" turns a NULL column, which the reader returns as DBNull, into null
            // instead of throwing.
            result.IdDoc = reader[Fields[0].Name] as string;
            result.Barcode = reader[Fields[1].Name] as string;
            result.Plan = (int)reader[Fields[2].Name];
            // A direct unboxing cast needs an Int32 value. If fact is stored as NULL, which its
            // NotNull = false setting allows, the reader returns DBNull and the cast throws
            // InvalidCastException.
            result.Fact = (int)reader[Fields[3].Name];
            result.TemplateId = reader[Fields[4].Name] as string;
            result.ExtId = reader[Fields[5].Name] as string;
            return result;
        }
    }
}
