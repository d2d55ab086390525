/*
 * Creates, checks, upgrades and saves the program's SQLite database files, and defines the record
 * base type plus the Document record for the DOCS table. CreateDatabase builds a new schema in a
 * temp file from each record type's Fields array through RequestBuilder, and can also add default
 * rows. OpenFromFile opens an existing file and runs a list of schema upgrade steps in one
 * transaction. SaveToFile copies the working file to a target path and reopens the Database on it.
 * Each Database returned here holds an open SqliteConnection, which record methods such as
 * Document.Add or Delete take as a parameter. Document's SQL text, parameters and reader mapping
 * all depend on the order of its static Fields array.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Mono.Data.Sqlite;

#endregion

namespace ValroDor
{
    public partial class DatabaseFactory
    {
        /// <summary>
        /// Builds a new database and returns it wrapped in a Database that keeps the connection
        /// open. The schema is always created and UserFieldDescription defaults are always added.
        /// Only when settings is true does it also insert a default Setting row, the default
        /// weighters and a DHCP network config. With settings false, the caller gets the schema and
        /// the user field defaults only.
        /// </summary>
        public Database CreateDatabase(bool settings)
        {
            // Path.GetTempFileName creates an empty file with a unique name in the temp folder,
            // and SQLite treats an empty file as a new database. The working copy therefore starts
            // in the temp folder until SaveToFile copies it elsewhere.
            var conn = new SqliteConnectionStringBuilder {DataSource = Path.GetTempFileName()};
            var connection = new SqliteConnection(conn.ConnectionString);
            connection.Open();
            // The CREATE TABLE statements are joined into one command text, each followed by a
            // blank line, and are sent with a single ExecuteNonQuery call.
            using (SqliteCommand command = connection.CreateCommand())
            {
                // Each table's columns come from the record type's static Fields array, the same
                // array its Add, Update and Select requests use. Changing an array changes both
                // the schema and the queries.
                command.CommandText += RequestBuilder.TableCreateRequest("DOCS", Document.Fields) + "\r\n\r\n";
                command.CommandText += RequestBuilder.TableCreateRequest("DOC_HISTORY", DocHistory.Fields) + "\r\n\r\n";
                command.CommandText += RequestBuilder.TableCreateRequest("DOC_DETAILS", DocDetail.Fields) + "\r\n\r\n";
                command.CommandText += RequestBuilder.TableCreateRequest("ITEMS", Item.Fields) + "\r\n\r\n";
                command.CommandText += RequestBuilder.TableCreateRequest("TEMPLATES", Template.Fields) + "\r\n\r\n";
                command.CommandText += RequestBuilder.TableCreateRequest("ITEM_BARCODES", Barcode.Fields) + "\r\n\r\n";
                command.CommandText += RequestBuilder.TableCreateRequest("NETWORK_CONFIG", NetworkConfig.Fields) +
                                       "\r\n\r\n";
                command.CommandText += RequestBuilder.TableCreateRequest("SETTINGS", Setting.Fields) + "\r\n\r\n";
                command.CommandText += RequestBuilder.TableCreateRequest("USERS_ID", User.Fields) + "\r\n\r\n";
                command.CommandText += RequestBuilder.TableCreateRequest("WEIGHTERS", Weighters.Fields) + "\r\n\r\n";
                command.CommandText += RequestBuilder.TableCreateRequest("USER_FIELD", UserFieldDescription.Fields) +
                                       "\r\n\r\n";
                command.CommandText += RequestBuilder.TableCreateRequest("GLOBAL_FIELD", GlobalField.Fields) + "\r\n\r\n";
                // DELETED_OBJECTS is written by hand instead of through RequestBuilder. Its key is
                // the pair (ext_id, obj_type), and ON CONFLICT REPLACE makes a second insert of
                // the same pair overwrite the first row instead of failing. obj_type holds the
                // codes in DatabaseRecord.ObjectTypes.
                command.CommandText +=
                    "CREATE TABLE \"DELETED_OBJECTS\" ([ext_id] TEXT NOT NULL, [obj_type] INT NOT NULL, CONSTRAINT [] PRIMARY KEY ([ext_id], [obj_type]) ON CONFLICT REPLACE);\r\n\r\n";
                command.ExecuteNonQuery();
            }
            // This runs after the tables exist and before the settings check, so both kinds of new
            // database get these rows.
            UserFieldDescription.AddDefault(connection);
            if (!settings)
            {
                return new Database(connection);
            }

            // Default settings for a freshly created device database. The ExtId is a new GUID
            // string, so each created database gets a different settings key. PrinterSettings
            // starts as an array of four entries, which the loop below fills.
            var setting = new Setting
                              {
                                  UseIdChange = false,
                                  FindUseridInBd = false,
                                  WeightersId = "W00001",
                                  OneBarcode = false,
                                  AllowToCreateNewDocument = true,
                                  FindBarcodeOnlyInPlan = false,
                                  AllowToMakeMore = true,
                                  PrintOnStable = false,
                                  MinWeight = 0,
                                  MaxWeight = 0,
                                  UseCommonMinWeight = true,
                                  UseCommonMaxWeight = true,
                                  PrintPacketControl = false,
                                  PacketContentControl = false,
                                  UniqControl = false,
                                  OnlyPackages = false,
                                  AutoPackages = false,
                                  PrintOnStableIfNull = true,
                                  UseScales = true,
                                  PrintLastLabel = false,
                                  ProtonName = "Новое устройство",
                                  HostName = "BravaTro",
                                  RoundRule = Setting.RoundRules.Min,
                                  SaveDocDetails = true,
                                  ControlDBSize = false,
                                  MaxDBSize = 40000,
                                  CreateDocumentOnStart = false,
                                  PrintOneLabel = true,
                                  PrinterSettings = new Setting.PrinterSetting[4],
                                  Active = true,
                                  ExtId = Guid.NewGuid().ToString()
                              };
            // Gives all four printer slots the same defaults by writing into the array elements in
            // place. The loop runs over the array's own Length, so changing the size above changes
            // how many slots are set.
            for (int i = 0; i < setting.PrinterSettings.Length; i++)
            {
                setting.PrinterSettings[i].USBPort = 0;
                setting.PrinterSettings[i].Speed = 3;
                setting.PrinterSettings[i].Density = 0;
                setting.PrinterSettings[i].UseSeparator = false;
                setting.PrinterSettings[i].PrintingType = 1;
                setting.PrinterSettings[i].XOffset = 0;
                setting.PrinterSettings[i].YOffset = 0;
                setting.PrinterSettings[i].Manufacturer = Setting.Manufacturers.Proton;
            }
            // The Setting row is inserted only after every printer slot is filled, so the stored
            // row contains those values.
            setting.Add(connection);

            Weighters.AddDefault(connection);
            // The network config gets its own GUID ExtId, separate from the Setting's.
            var networkConfig = new NetworkConfig { EthernetType = "DHCP", ExtId = Guid.NewGuid().ToString() };
            networkConfig.Add(connection);
            return new Database(connection);
        }

        /// <summary>
        /// Returns the row count of tableName, or -1 when the reader reports no rows. tableName is
        /// placed directly into the SQL text. A missing table makes ExecuteReader fail, and the
        /// exception goes to the caller; CheckTheDataBase catches it.
        /// </summary>
        private int SelectCount(SqliteConnection connection, string tableName)
        {
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(*) FROM " + tableName;
                SqliteDataReader reader = command.ExecuteReader();
                if (reader.HasRows == false)
                {
                    return -1;
                }
                reader.Read();
                int value = reader.GetInt32(0);
                reader.Close();
                return value;
            }
        }

        /// <summary>
        /// Opens fileName and tries to count rows in each of the twelve tables that CreateDatabase
        /// builds through RequestBuilder. It returns true only when every count succeeds. A -1
        /// count returns false with error left empty. Any exception, such as a missing table or an
        /// unreadable file, returns false with the exception text in error. DELETED_OBJECTS is not
        /// in the list and is not checked.
        /// </summary>
        public bool CheckTheDataBase(string fileName, out string error)
        {
            error = "";
            try
            {
                var conn = new SqliteConnectionStringBuilder { DataSource = fileName };
                using var connection = new SqliteConnection(conn.ConnectionString);
                connection.Open();
                string[] tableNames = new[]
                                          {
                                              "DOCS", "DOC_HISTORY", "DOC_DETAILS", "ITEMS", "TEMPLATES",
                                              "ITEM_BARCODES", "USERS_ID", "USER_FIELD", "WEIGHTERS", "SETTINGS",
                                              "NETWORK_CONFIG", "GLOBAL_FIELD"
                                          };

                // Stops at the first table that fails, so later tables are not queried. The using
                // declaration still disposes the connection on that early return.
                for (int i = 0; i < tableNames.Length; i++)
                {
                    int count = SelectCount(connection, tableNames[i]);
                    if (count == -1)
                    {
                        return false;
                    }
                }
                connection.Close();
            }
            catch (Exception e)
            {
                error = e.ToString();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens an existing database file and brings its schema up to date before wrapping it in a
        /// Database. All upgrade steps share one transaction. If any step throws, the whole set is
        /// rolled back, the connection is closed and the exception is rethrown, so the caller gets
        /// no Database and the file keeps its earlier schema. On success the open connection passes
        /// to the returned Database.
        /// </summary>
        public Database OpenFromFile(string fileName)
        {
            var conn = new SqliteConnectionStringBuilder { DataSource = fileName };
            var connection = new SqliteConnection(conn.ConnectionString);
            connection.Open();
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                try
                {
                    // The steps run in this order inside the transaction, so a later step sees the
                    // changes made by the earlier ones.
                    Barcode.AddMoreUserFieldsToBarcodeTable(connection);
                    GlobalField.CreateGlobalFieldTable(connection);
                    UserFieldDescription.CheckDB_1_4_5_TO_1_4_6_Version(connection);
                    Barcode.AddPrintCountColumn(connection);
                    Weighters.AddMassaKMKA(connection);
                    Weighters.AddCasHd(connection);
                    Weighters.AddMassaKTerminalR(connection);
                    Setting.AddHostNameSetting(connection);
                    Weighters.AddCasBw(connection);
                    Weighters.AddCasPdi(connection);
                    Weighters.AddCasCi200(connection);
                    Weighters.AddTensoM003(connection);
                    Weighters.AddOhausNavigator(connection);
                    Setting.AddWeightReceivingSettings(connection);
                    Setting.AddShowNetWeightOnWorkScreen(connection);
                    Setting.AddPrintDocumentIdSetting(connection);
                    Setting.AddTimeZoneSetting(connection);
                    Setting.AddSyncDateTimeSetting(connection);
                    transaction.Commit();
                }
                catch (Exception error)
                {
                    transaction.Rollback();
                    connection.Close();
                    throw error;
                }
            }
            return new Database(connection);
        }

        /// <summary>
        /// Moves the working database to fileName. It closes the current connection, copies the
        /// file over fileName when the path text differs, and always opens a fresh connection in
        /// finally. If the copy throws, currentName is still the old path, so the Database reopens
        /// on its original file and the exception propagates. After a successful copy the Database
        /// works on the new file, and the old file is left where it was.
        /// </summary>
        public void SaveToFile(Database database, string fileName)
        {
            // The current file path is read from the connection string before the connection is
            // closed and replaced.
            string currentName = new SqliteConnectionStringBuilder(database.Connection.ConnectionString).DataSource;

            database.Connection.Close();
            try
            {
                // A plain string comparison: the same file written in different path text still
                // counts as different and is copied.
                if (fileName != currentName)
                {
                    var currentConn = new SqliteConnectionStringBuilder(database.Connection.ConnectionString);
                    File.Copy(currentConn.DataSource, fileName, true);
                    currentName = fileName;
                }
            }
            finally
            {
                var diskConn = new SqliteConnectionStringBuilder { DataSource = currentName };
                // A new SqliteConnection object replaces the closed one, so anything still holding
                // the old connection object does not see the reopened one.
                database.Connection = new SqliteConnection(diskConn.ConnectionString);
                database.Connection.Open();
            }
        }

        public string GetVersion()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            return version.Major + "." + version.Minor + "." + version.Build;
        }
    }

    /// <summary>
    /// Base for rows that carry a string ExtId and can add, update and delete themselves through a
    /// given SqliteConnection. The constructor is internal, so only types in this assembly can
    /// derive from it.
    /// </summary>
    public abstract class DatabaseRecord
    {
        internal abstract void Add(SqliteConnection connection);
        internal abstract void Update(SqliteConnection connection);
        internal abstract void Delete(SqliteConnection connection);

        //Производители принтеров: Printer.Manufacturers и Setting.Manufacturers - одно перечисление,
        //версии программ пишут часть имён по-разному, такие имена дают одно значение
        public enum Manufacturers
        {
            /// <summary>
            /// Values run from Proton = 0 to Argox = 10 in order, and each alias shares its
            /// target's number; for example, cab, Cab and CAB are all 9. Parsing any alias gives
            /// the same value, but turning a shared value back into text may return any of its
            /// names.
            /// </summary>
            Proton = 0,
            Zebra,
            DataMax,
            Toshiba,
            Godex,
            Citizen,
            TSC,
            Honeywell,
            Sato,
            cab,
            Argox,
            Datamax = DataMax,
            Tsc = TSC,
            SATO = Sato,
            Cab = cab,
            CAB = cab
        }

        internal DatabaseRecord()
        {
        }

        /// <summary>
        /// The string key written to the ext_id columns; Document uses it to find, update and
        /// delete its row and the linked detail and history rows.
        /// </summary>
        public string ExtId { get; set; }

        //Коды таблиц в DELETED_OBJECTS (obj_type)
        public static class ObjectTypes
        {
            /// <summary>
            /// These codes go into DELETED_OBJECTS.obj_type together with an ext_id, and that pair
            /// is the table's primary key. Changing a code would make existing rows point at a
            /// different table.
            /// </summary>
            public const int ufields = 0;
            public const int templates = 3;
            public const int items = 4;
            public const int docs = 5;
            public const int dhistories = 6;
            public const int barcodes = 7;
            public const int users = 8;
            public const int ddetails = 9;
            public const int weighters = 10;
            public const int settings = 11;
            public const int nconfigs = 12;
            public const int gfields = 13;
        }
    }

    /// <summary>
    /// Maps a row of the DOCS table. Its column list, insert and update SQL, parameters and reader
    /// all come from Fields.
    /// </summary>
    public class Document : DatabaseRecord
    {
        /// <summary>
        /// Order matters: SetDocument and GetDocument use Fields by index from 0 (number) to 15
        /// (ext_id). Inserting, removing or reordering an entry means changing both methods, and it
        /// also changes the CREATE TABLE that CreateDatabase generates. The f1 to f10 columns map
        /// to F1 to F10.
        /// </summary>
        public static readonly RequestBuilder.Field[] Fields = new[]
                                                                   {
                                                                       new RequestBuilder.Field
                                                                           {
                                                                               Name = "number",
                                                                               NotNull = true,
                                                                               Type = RequestBuilder.DBType.TEXT,
                                                                               DefaultValue = ""
                                                                           },
                                                                       new RequestBuilder.Field
                                                                           {
                                                                               Name = "date",
                                                                               NotNull = false,
                                                                               Type = RequestBuilder.DBType.DATETIME,
                                                                               DefaultValue = ""
                                                                           },
                                                                       new RequestBuilder.Field
                                                                           {
                                                                               Name = "state",
                                                                               NotNull = true,
                                                                               Type = RequestBuilder.DBType.INT,
                                                                               DefaultValue = "0"
                                                                           },
                                                                       new RequestBuilder.Field
                                                                           {
                                                                               Name = "user_id",
                                                                               NotNull = false,
                                                                               Type = RequestBuilder.DBType.TEXT,
                                                                               DefaultValue = ""
                                                                           },
                                                                           new RequestBuilder.Field
                                                                           {
                                                                               Name = "template_id",
                                                                               NotNull = false,
                                                                               Type = RequestBuilder.DBType.TEXT,
                                                                               DefaultValue = ""
                                                                           },
                                                                           new RequestBuilder.Field
                                                                           {
                                                                               Name = "f1",
                                                                               NotNull = false,
                                                                               Type = RequestBuilder.DBType.TEXT,
                                                                               DefaultValue = ""
                                                                           },
                                                                           new RequestBuilder.Field
                                                                           {
                                                                               Name = "f2",
                                                                               NotNull = false,
                                                                               Type = RequestBuilder.DBType.TEXT,
                                                                               DefaultValue = ""
                                                                           },
                                                                           new RequestBuilder.Field
                                                                           {
                                                                               Name = "f3",
                                                                               NotNull = false,
                                                                               Type = RequestBuilder.DBType.TEXT,
                                                                               DefaultValue = ""
                                                                           },
                                                                           new RequestBuilder.Field
                                                                           {
                                                                               Name = "f4",
                                                                               NotNull = false,
                                                                               Type = RequestBuilder.DBType.TEXT,
                                                                               DefaultValue = ""
                                                                           },
                                                                           new RequestBuilder.Field
                                                                           {
                                                                               Name = "f5",
                                                                               NotNull = false,
                                                                               Type = RequestBuilder.DBType.TEXT,
                                                                               DefaultValue = ""
                                                                           },
                                                                           new RequestBuilder.Field
                                                                           {
                                                                               Name = "f6",
                                                                               NotNull = false,
                                                                               Type = RequestBuilder.DBType.TEXT,
                                                                               DefaultValue = ""
                                                                           },
                                                                           new RequestBuilder.Field
                                                                           {
                                                                               Name = "f7",
                                                                               NotNull = false,
                                                                               Type = RequestBuilder.DBType.TEXT,
                                                                               DefaultValue = ""
                                                                           },
                                                                           new RequestBuilder.Field
                                                                           {
                                                                               Name = "f8",
                                                                               NotNull = false,
                                                                               Type = RequestBuilder.DBType.TEXT,
                                                                               DefaultValue = ""
                                                                           },
                                                                           new RequestBuilder.Field
                                                                           {
                                                                               Name = "f9",
                                                                               NotNull = false,
                                                                               Type = RequestBuilder.DBType.TEXT,
                                                                               DefaultValue = ""
                                                                           },
                                                                           new RequestBuilder.Field
                                                                           {
                                                                               Name = "f10",
                                                                               NotNull = false,
                                                                               Type = RequestBuilder.DBType.TEXT,
                                                                               DefaultValue = ""
                                                                           },
                                                                       new RequestBuilder.Field
                                                                           {
                                                                               Name = "ext_id",
                                                                               NotNull = true,
                                                                               Type = RequestBuilder.DBType.TEXT,
                                                                               DefaultValue = ""
                                                                           }
                                                                   };

        /// <summary>
        /// GetDocument casts the date column straight to DateTime, although the column allows NULL.
        /// A row can only be read when it has a date.
        /// </summary>
        public DateTime Date { get; set; }
        public int State { get; set; }
        public string Number { get; set; }
        public string TemplateId { get; set; }
        public string F1 { get; set; }
        public string F2 { get; set; }
        public string F3 { get; set; }
        public string F4 { get; set; }
        public string F5 { get; set; }
        public string F6 { get; set; }
        public string F7 { get; set; }
        public string F8 { get; set; }
        public string F9 { get; set; }
        public string F10 { get; set; }
        /// <summary>
        /// Stored at Fields index 3, before TemplateId. The column mapping follows the index order
        /// in Fields, not the order in which these properties are declared.
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// Inserts this document using the full parameter set from SetDocument. Any exception from
        /// the insert is thrown again to the caller.
        /// </summary>
        internal override void Add(SqliteConnection connection)
        {
            using (SqliteCommand command = connection.CreateCommand())
            {
                try
                {
                    command.CommandText = RequestBuilder.AddRequest("DOCS", Fields);
                    command.Parameters.AddRange(SetDocument());
                    command.ExecuteNonQuery();
                }
                catch(Exception error)
                {
                    throw error;
                }
            }
        }

        internal override void Update(SqliteConnection connection)
        {
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.UpdateRequest("DOCS", Fields);
                command.Parameters.AddRange(SetDocument());
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes the document row and its DOC_DETAILS and DOC_HISTORY rows, which are linked
        /// through id_doc holding the document's ExtId. All three deletes share one transaction, so
        /// a failure rolls back every delete and rethrows, and the document is never left partly
        /// removed.
        /// </summary>
        internal override void Delete(SqliteConnection connection)
        {
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                try
                {
                    using (SqliteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "DELETE FROM DOCS WHERE ext_id = @ext_id";
                        // The @ext_id parameter is added once and reused by all three statements,
                        // since only CommandText changes between them.
                        command.Parameters.Add(new SqliteParameter("@ext_id", ExtId));
                        command.ExecuteNonQuery();
                        command.CommandText = "DELETE FROM DOC_DETAILS WHERE id_doc = @ext_id";
                        command.ExecuteNonQuery();
                        command.CommandText = "DELETE FROM DOC_HISTORY WHERE id_doc = @ext_id";
                        command.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                catch (Exception)
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the document whose ext_id equals extId, or null when no row matches. If several
        /// rows match, the loop keeps overwriting doc, so the last row read is returned.
        /// </summary>
        internal static Document SelectByExtId(SqliteConnection connection, string extId)
        {
            Document doc = null;
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectByRequest("DOCS", Fields, "ext_id");
                command.Parameters.Add(new SqliteParameter("@ext_id", extId));

                SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    doc = GetDocument(reader);
                }
                reader.Close();
            }
            return doc;
        }

        /// <summary>
        /// Returns every DOCS row in the order the reader gives them. When the table is empty, it
        /// returns an empty array, never null.
        /// </summary>
        internal static Document[] Select(SqliteConnection connection)
        {
            var result = new List<Document>();
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectRequest("DOCS", Fields);
                SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    result.Add(GetDocument(reader));
                }
                reader.Close();
            }
            return result.ToArray();
        }

        /// <summary>
        /// Builds one parameter per entry in Fields, named "@" plus the column name, with each
        /// value taken from the property at the same index. Date and State are passed as their
        /// typed values; the other values are strings.
        /// </summary>
        private SqliteParameter[] SetDocument()
        {
            return new SqliteParameter[]
                       {
                           new SqliteParameter("@" + Fields[0].Name, Number),
                           new SqliteParameter("@" + Fields[1].Name, Date),
                           new SqliteParameter("@" + Fields[2].Name, State),
                           new SqliteParameter("@" + Fields[3].Name, UserID),
                           new SqliteParameter("@" + Fields[4].Name, TemplateId),
                           new SqliteParameter("@" + Fields[5].Name, F1),
                           new SqliteParameter("@" + Fields[6].Name, F2),
                           new SqliteParameter("@" + Fields[7].Name, F3),
                           new SqliteParameter("@" + Fields[8].Name, F4),
                           new SqliteParameter("@" + Fields[9].Name, F5),
                           new SqliteParameter("@" + Fields[10].Name, F6),
                           new SqliteParameter("@" + Fields[11].Name, F7),
                           new SqliteParameter("@" + Fields[12].Name, F8),
                           new SqliteParameter("@" + Fields[13].Name, F9),
                           new SqliteParameter("@" + Fields[14].Name, F10),
                           new SqliteParameter("@" + Fields[15].Name, ExtId),                           
                       };
        }

        /// <summary>
        /// The string columns are read with as string, so a NULL column gives null. Date and State
        /// are cast directly, so a NULL in either of those columns throws and stops the Select or
        /// SelectByExtId that called this method.
        /// </summary>
        private static Document GetDocument(SqliteDataReader reader)
        {
            return new Document
                               {
                                   Number = reader[Fields[0].Name] as string,
                                   Date = (DateTime) reader[Fields[1].Name],
                                   State = (int) reader[Fields[2].Name],
                                   UserID = reader[Fields[3].Name] as string,
                                   TemplateId = reader[Fields[4].Name] as string,
                                   F1 = reader[Fields[5].Name] as string,
                                   F2 = reader[Fields[6].Name] as string,
                                   F3 = reader[Fields[7].Name] as string,
                                   F4 = reader[Fields[8].Name] as string,
                                   F5 = reader[Fields[9].Name] as string,
                                   F6 = reader[Fields[10].Name] as string,
                                   F7 = reader[Fields[11].Name] as string,
                                   F8 = reader[Fields[12].Name] as string,
                                   F9 = reader[Fields[13].Name] as string,
                                   F10 = reader[Fields[14].Name] as string,
                                   ExtId = reader[Fields[15].Name] as string
                               };
        }
    }
}
