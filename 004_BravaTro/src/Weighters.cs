/*
 * Stores and reads weighing-terminal records in the WEIGHTERS table of a SQLite database. Each row
 * holds a name, serial-line settings (speed, parity, data bits, stop bits), a precision, a
 * protocol code and an ext_id key. The static Fields array drives all of it: RequestBuilder turns
 * it into the insert, update and select SQL, and SetWeighter and GetWeighter map properties to
 * parameters and reader columns by the same indices. AddDefault empties the table and seeds a
 * fixed catalogue in one transaction, while each AddXxx method appends one catalogue entry to a
 * non-empty table only when its ext_id is missing. The instance methods Add, Update and Delete act
 * on one record, and Delete matches rows by ExtId.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace ValroDor
{
    /// <summary>
    /// Весовые терминалы
    /// </summary>
    public class Weighters : DatabaseRecord
    {
        /// <summary>
        /// Column list for WEIGHTERS: eight entries in a fixed order. Every parameter list and
        /// reader lookup in this class addresses columns as Fields[0] to Fields[7], so adding,
        /// removing or reordering an entry changes which value is bound under which column name in
        /// SetWeighter, GetWeighter, AddDefault and each AddXxx method. Only protocol is nullable.
        /// DefaultValue is kept as text even for INT and DOUBLE columns, e.g. "9600" and "1".
        /// </summary>
        public static readonly RequestBuilder.Field[] Fields = {
            new RequestBuilder.Field { Name = "name", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            new RequestBuilder.Field { Name = "com_speed", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "9600" },
            new RequestBuilder.Field { Name = "com_parity", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "NONE" },
            new RequestBuilder.Field { Name = "com_data_bits", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "8" },
            new RequestBuilder.Field { Name = "com_stop_bits", NotNull = true, Type = RequestBuilder.DBType.DOUBLE, DefaultValue = "1" },
            new RequestBuilder.Field { Name = "precision", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "2" },
            new RequestBuilder.Field { Name = "protocol", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "1" },
            new RequestBuilder.Field { Name = "ext_id", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" }
        };

        /// <summary>
        /// Terminal name stored in the name column; the seeded rows use model names such as "CAS
        /// HD".
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Serial speed in baud; the seeded catalogue uses 2400, 4800, 9600 and 57600.
        /// </summary>
        public int ComSpeed { get; set; }
        /// <summary>
        /// Parity as free text, "NONE" or "EVEN" in the seeded rows; no check against a fixed set
        /// is made here.
        /// </summary>
        public string ComParity { get; set; }
        /// <summary>
        /// Data bits per character: 8 in every seeded row except Ohaus Navigator, which uses 7.
        /// </summary>
        public int ComDataBits { get; set; }
        /// <summary>
        /// Stop bits as a double to match the DOUBLE column type; the seeded rows pass the int 1.
        /// </summary>
        public double ComStopBits { get; set; }
        /// <summary>
        /// Stored in the INT precision column; the seeded rows use 2 or 3.
        /// </summary>
        public int Precision { get; set; }
        /// <summary>
        /// Protocol code kept as text although the seeded values are the numerals "1" to "16". It
        /// is the only nullable column, so a stored NULL reaches this property as null.
        /// </summary>
        public string Protocol { get; set; }

        /// <summary>
        /// Inserts this record as a new row, binding all eight current property values, ExtId
        /// included, through SetWeighter. It opens no transaction of its own, and an exception from
        /// the insert reaches the caller.
        /// </summary>
        internal override void Add(SqliteConnection connection)
        {
            using (SqliteCommand command = connection.CreateCommand())
            {
                try
                {
                    // The insert text and SetWeighter's "@" placeholders both come from Fields, so
                    // they stay matched only while both keep reading that same array.
                    command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                    command.Parameters.AddRange(SetWeighter());
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Resets WEIGHTERS to the built-in catalogue. All rows are deleted, then eighteen inserts
        /// run, all in one transaction that is committed after the last insert. The ext_id values
        /// span W00001 to W00018 but are not inserted in numeric order (W00006 comes before
        /// W00004), and some protocol codes repeat, e.g. "1" for the first three entries.
        /// </summary>
        internal static void AddDefault(SqliteConnection connection)
        {
            using (SqliteCommand command = connection.CreateCommand())
            {
                try
                {
                    // The delete and every insert share this transaction. If any statement throws,
                    // control leaves the using block before Commit and the transaction is disposed
                    // uncommitted.
                    using (SqliteTransaction transaction = connection.BeginTransaction())
                    {
                        // With no WHERE clause this removes every row, user-added or edited ones
                        // included, before the catalogue is written.
                        command.CommandText = "DELETE FROM WEIGHTERS\r\n\r\n";
                        command.ExecuteNonQuery();
                        // One command serves every insert. Before each execution its text is set
                        // again and a further set of eight parameters, in Fields order, is added
                        // to its collection.
                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // Values follow Fields index order: name, 9600 baud, parity NONE, 8 data
                        // bits, 1 stop bit, precision 2, protocol "1", ext_id W00001.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "CAS DB-1H"),
                            new SqliteParameter("@" + Fields[1].Name, 9600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 2),
                            new SqliteParameter("@" + Fields[6].Name, "1"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00001")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // Differs from the entry above only in name, precision 3 and ext_id
                        // W00002.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "CAS ER-15"),
                            new SqliteParameter("@" + Fields[1].Name, 9600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 3),
                            new SqliteParameter("@" + Fields[6].Name, "1"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00002")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // Third entry with protocol "1"; precision 3, ext_id W00003.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "CAS AD"),
                            new SqliteParameter("@" + Fields[1].Name, 9600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 3),
                            new SqliteParameter("@" + Fields[6].Name, "1"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00003")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // ext_id W00006 is inserted fourth, ahead of W00004 and W00005, so
                        // insertion order does not follow ext_id order. Protocol "4".
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "CAS ED-H"),
                            new SqliteParameter("@" + Fields[1].Name, 9600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 3),
                            new SqliteParameter("@" + Fields[6].Name, "4"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00006")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // Precision 2 with protocol "2" and ext_id W00004.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "METTLER TOLEDO IND231"),
                            new SqliteParameter("@" + Fields[1].Name, 9600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 2),
                            new SqliteParameter("@" + Fields[6].Name, "2"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00004")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // Protocol "3", ext_id W00005, precision 3.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "MERA PvM-3/30-O"),
                            new SqliteParameter("@" + Fields[1].Name, 9600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 3),
                            new SqliteParameter("@" + Fields[6].Name, "3"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00005")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // Precision 2 with protocol "5" and ext_id W00007.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "MERA PvM-3/150-O"),
                            new SqliteParameter("@" + Fields[1].Name, 9600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 2),
                            new SqliteParameter("@" + Fields[6].Name, "5"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00007")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // Protocol "6", ext_id W00008.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "Штрих-СЛИМ POS2"),
                            new SqliteParameter("@" + Fields[1].Name, 9600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 3),
                            new SqliteParameter("@" + Fields[6].Name, "6"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00008")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // One of only two 57600-baud entries; the other is the МАССА-К R-series
                        // row further down.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "CAS CL5000/CL3000"),
                            new SqliteParameter("@" + Fields[1].Name, 57600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 3),
                            new SqliteParameter("@" + Fields[6].Name, "7"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00009")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // Protocol "8", ext_id W00010.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "CAS SWN"),
                            new SqliteParameter("@" + Fields[1].Name, 9600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 3),
                            new SqliteParameter("@" + Fields[6].Name, "8"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00010")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // The only entry with EVEN parity and 4800 baud. The values are the same
                        // as those AddMassaKMKA inserts for W00011.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "МАССА-К МК-А"),
                            new SqliteParameter("@" + Fields[1].Name, 4800), 
                            new SqliteParameter("@" + Fields[2].Name, "EVEN"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 3),
                            new SqliteParameter("@" + Fields[6].Name, "9"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00011")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // Same values as AddCasHd inserts for W00012.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "CAS HD"),
                            new SqliteParameter("@" + Fields[1].Name, 9600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 3),
                            new SqliteParameter("@" + Fields[6].Name, "10"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00012")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // Same values as AddMassaKTerminalR inserts for W00013, at 57600 baud.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "МАССА-К Терминал серии R"),
                            new SqliteParameter("@" + Fields[1].Name, 57600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 3),
                            new SqliteParameter("@" + Fields[6].Name, "11"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00013")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // Same values as AddCasBw inserts for W00014.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "CAS BW"),
                            new SqliteParameter("@" + Fields[1].Name, 9600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 3),
                            new SqliteParameter("@" + Fields[6].Name, "12"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00014")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // Same values as AddCasPdi inserts for W00015.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "CAS PDI"),
                            new SqliteParameter("@" + Fields[1].Name, 9600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 3),
                            new SqliteParameter("@" + Fields[6].Name, "13"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00015")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // Same values as AddCasCi200 inserts for W00016.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "CAS CI 200"),
                            new SqliteParameter("@" + Fields[1].Name, 9600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 3),
                            new SqliteParameter("@" + Fields[6].Name, "14"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00016")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // Same values as AddTensoM003 inserts for W00017.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "TensoM TB 003/05N"),
                            new SqliteParameter("@" + Fields[1].Name, 9600), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 8), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 3),
                            new SqliteParameter("@" + Fields[6].Name, "15"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00017")
                        });
                        command.ExecuteNonQuery();

                        command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                        // The only entry at 2400 baud and the only one with 7 data bits;
                        // AddOhausNavigator inserts the same values for W00018.
                        command.Parameters.AddRange(new SqliteParameter[] {
                            new SqliteParameter("@" + Fields[0].Name, "Ohaus Navigator"),
                            new SqliteParameter("@" + Fields[1].Name, 2400), 
                            new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                            new SqliteParameter("@" + Fields[3].Name, 7), 
                            new SqliteParameter("@" + Fields[4].Name, 1), 
                            new SqliteParameter("@" + Fields[5].Name, 3),
                            new SqliteParameter("@" + Fields[6].Name, "16"), 
                            new SqliteParameter("@" + Fields[7].Name, "W00018")
                        });
                        command.ExecuteNonQuery();
                        // Reached only after all eighteen inserts have returned; this single
                        // commit makes the delete and the new rows durable together.
                        transaction.Commit();
                    }


                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            
        }
        internal override void Update(SqliteConnection connection)
        {
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.UpdateRequest("WEIGHTERS", Fields);
                command.Parameters.AddRange(SetWeighter());
                command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Deletes the rows whose ext_id equals this record's ExtId, inside a transaction of its
        /// own. On any exception it rolls back and rethrows with a bare throw, which keeps the
        /// original stack trace. If no row matches, nothing is deleted and the transaction still
        /// commits.
        /// </summary>
        internal override void Delete(SqliteConnection connection)
        {
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                try
                {
                    using (SqliteCommand command = connection.CreateCommand())
                    {
                        // ext_id is the key here, so every row sharing that value is removed, not
                        // just one.
                        command.CommandText = "DELETE FROM WEIGHTERS WHERE ext_id = @ext_id";
                        command.Parameters.Add(new SqliteParameter("@ext_id", ExtId));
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
        /// Reads every WEIGHTERS row into a new Weighters through GetWeighter and returns them as
        /// an array. An empty table gives an empty array, not null; the AddXxx methods rely on this
        /// when they test Length == 0. Rows come back in whatever order the select SQL produces.
        /// </summary>
        internal static Weighters[] SelectWeighters(SqliteConnection connection)
        {
            List<Weighters> result = new List<Weighters>();

            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectRequest("WEIGHTERS", Fields);
                SqliteDataReader reader = command.ExecuteReader();

                // Each Read advances to the next row, and GetWeighter reads the current one, so
                // the two must stay paired in this loop.
                while (reader.Read())
                    result.Add(GetWeighter(reader));

                reader.Close();
            }

            return result.ToArray();
        }
        /// <summary>
        /// Looks up one terminal by ext_id and returns null when no row matches. The loop reads
        /// every returned row and overwrites result each time, so if several rows share the ext_id
        /// the last one read wins. The parameter ExtId shadows the instance property of the same
        /// name, which this static method could not reach anyway.
        /// </summary>
        internal static Weighters SelectWeighterByExtId(SqliteConnection connection, string ExtId)
        {
            Weighters result = null;
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectByRequest("WEIGHTERS", Fields, "ext_id");
                // "@ext_id" pairs with the "ext_id" key column given to SelectByRequest, following
                // the "@"-plus-column naming that SetWeighter also uses.
                command.Parameters.Add(new SqliteParameter("@ext_id", ExtId));
                SqliteDataReader reader = command.ExecuteReader();

                while (reader.Read())
                    result = GetWeighter(reader);

                reader.Close();
            }
            return result;
        }

        private SqliteParameter[] SetWeighter()
        {
        return new[] {
            new SqliteParameter("@" + Fields[0].Name, Name),
            new SqliteParameter("@" + Fields[1].Name, ComSpeed), 
            new SqliteParameter("@" + Fields[2].Name, ComParity), 
            new SqliteParameter("@" + Fields[3].Name, ComDataBits), 
            new SqliteParameter("@" + Fields[4].Name, ComStopBits), 
            new SqliteParameter("@" + Fields[5].Name, Precision),
            new SqliteParameter("@" + Fields[6].Name, Protocol), 
            new SqliteParameter("@" + Fields[7].Name, ExtId)
        };
        }
        /// <summary>
        /// Maps the reader's current row to a new Weighters, finding columns by Fields names rather
        /// than by position. Text columns use as string, so a NULL there becomes null. The int and
        /// double columns use unboxing casts, which succeed only when the provider returns exactly
        /// an int or a double and throw InvalidCastException otherwise, DBNull included.
        /// </summary>
        private static Weighters GetWeighter(SqliteDataReader reader)
        {
            Weighters weighter = new Weighters();
            weighter.Name = reader[Fields[0].Name] as string;
            weighter.ComSpeed = (int)reader[Fields[1].Name];
            weighter.ComParity = reader[Fields[2].Name] as string;
            weighter.ComDataBits = (int)reader[Fields[3].Name];
            weighter.ComStopBits = (double)reader[Fields[4].Name];
            weighter.Precision = (int)reader[Fields[5].Name];
            weighter.Protocol = reader[Fields[6].Name] as string;
            weighter.ExtId = reader[Fields[7].Name] as string;
            return weighter;
        }

        /// <summary>
        /// Adds the МАССА-К МК-А entry (ext_id W00011) to a table that does not yet have it. It
        /// does nothing when that ext_id already exists, so repeated calls insert at most once. It
        /// also does nothing when the table is empty, which leaves an unseeded database alone.
        /// Example: with rows W00001 to W00010 present, Length is 10 and the lookup returns null,
        /// so the row is inserted; a second call finds W00011 and returns.
        /// </summary>
        internal static void AddMassaKMKA(SqliteConnection connection)
        {
            Weighters[] weighters = Weighters.SelectWeighters(connection);
            Weighters existingWeighter = Weighters.SelectWeighterByExtId(connection, "W00011");

            // Either condition alone skips the insert. Both queries have already run by this
            // point, and the insert that follows uses no transaction.
            if (existingWeighter != null || weighters.Length == 0) return;
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                // Values match the row AddDefault writes for W00011, so a table extended this way
                // and one seeded by AddDefault hold the same entry.
                command.Parameters.AddRange(new SqliteParameter[] {
                    new SqliteParameter("@" + Fields[0].Name, "МАССА-К МК-А"),
                    new SqliteParameter("@" + Fields[1].Name, 4800), 
                    new SqliteParameter("@" + Fields[2].Name, "EVEN"), 
                    new SqliteParameter("@" + Fields[3].Name, 8), 
                    new SqliteParameter("@" + Fields[4].Name, 1), 
                    new SqliteParameter("@" + Fields[5].Name, 3),
                    new SqliteParameter("@" + Fields[6].Name, "9"), 
                    new SqliteParameter("@" + Fields[7].Name, "W00011")
                });
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same pattern as AddMassaKMKA for CAS HD under ext_id W00012: the insert runs only when
        /// the table already has rows and none of them carries that ext_id.
        /// </summary>
        internal static void AddCasHd(SqliteConnection connection)
        {
            Weighters[] weighters = Weighters.SelectWeighters(connection);
            Weighters existingWeighter = Weighters.SelectWeighterByExtId(connection, "W00012");

            if (existingWeighter != null || weighters.Length == 0) return;
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                // Values match the AddDefault row for W00012.
                command.Parameters.AddRange(new SqliteParameter[] {
                    new SqliteParameter("@" + Fields[0].Name, "CAS HD"),
                    new SqliteParameter("@" + Fields[1].Name, 9600), 
                    new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                    new SqliteParameter("@" + Fields[3].Name, 8), 
                    new SqliteParameter("@" + Fields[4].Name, 1), 
                    new SqliteParameter("@" + Fields[5].Name, 3),
                    new SqliteParameter("@" + Fields[6].Name, "10"), 
                    new SqliteParameter("@" + Fields[7].Name, "W00012")
                });
                command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Same pattern for the МАССА-К R-series terminal under ext_id W00013: skipped if that
        /// ext_id exists or the table is empty.
        /// </summary>
        internal static void AddMassaKTerminalR(SqliteConnection connection)
        {
            Weighters[] weighters = Weighters.SelectWeighters(connection);
            Weighters existingWeighter = Weighters.SelectWeighterByExtId(connection, "W00013");

            if (existingWeighter != null || weighters.Length == 0) return;
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                // Values match the AddDefault row for W00013, including 57600 baud.
                command.Parameters.AddRange(new SqliteParameter[] {
                    new SqliteParameter("@" + Fields[0].Name, "МАССА-К Терминал серии R"),
                    new SqliteParameter("@" + Fields[1].Name, 57600), 
                    new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                    new SqliteParameter("@" + Fields[3].Name, 8), 
                    new SqliteParameter("@" + Fields[4].Name, 1), 
                    new SqliteParameter("@" + Fields[5].Name, 3),
                    new SqliteParameter("@" + Fields[6].Name, "11"), 
                    new SqliteParameter("@" + Fields[7].Name, "W00013")
                });
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same pattern for CAS BW under ext_id W00014: skipped if that ext_id exists or the table
        /// is empty.
        /// </summary>
        internal static void AddCasBw(SqliteConnection connection)
        {
            Weighters[] weighters = Weighters.SelectWeighters(connection);
            Weighters existingWeighter = Weighters.SelectWeighterByExtId(connection, "W00014");

            if (existingWeighter != null || weighters.Length == 0) return;
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                // Values match the AddDefault row for W00014.
                command.Parameters.AddRange(new SqliteParameter[] {
                    new SqliteParameter("@" + Fields[0].Name, "CAS BW"),
                    new SqliteParameter("@" + Fields[1].Name, 9600), 
                    new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                    new SqliteParameter("@" + Fields[3].Name, 8), 
                    new SqliteParameter("@" + Fields[4].Name, 1), 
                    new SqliteParameter("@" + Fields[5].Name, 3),
                    new SqliteParameter("@" + Fields[6].Name, "12"), 
                    new SqliteParameter("@" + Fields[7].Name, "W00014")
                });
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same pattern for CAS PDI under ext_id W00015: skipped if that ext_id exists or the table
        /// is empty.
        /// </summary>
        internal static void AddCasPdi(SqliteConnection connection)
        {
            Weighters[] weighters = Weighters.SelectWeighters(connection);
            Weighters existingWeighter = Weighters.SelectWeighterByExtId(connection, "W00015");

            if (existingWeighter != null || weighters.Length == 0) return;
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                // Values match the AddDefault row for W00015.
                command.Parameters.AddRange(new SqliteParameter[] {
                    new SqliteParameter("@" + Fields[0].Name, "CAS PDI"),
                    new SqliteParameter("@" + Fields[1].Name, 9600), 
                    new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                    new SqliteParameter("@" + Fields[3].Name, 8), 
                    new SqliteParameter("@" + Fields[4].Name, 1), 
                    new SqliteParameter("@" + Fields[5].Name, 3),
                    new SqliteParameter("@" + Fields[6].Name, "13"), 
                    new SqliteParameter("@" + Fields[7].Name, "W00015")
                });
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same pattern for CAS CI 200 under ext_id W00016: skipped if that ext_id exists or the
        /// table is empty.
        /// </summary>
        internal static void AddCasCi200(SqliteConnection connection)
        {
            Weighters[] weighters = Weighters.SelectWeighters(connection);
            Weighters existingWeighter = Weighters.SelectWeighterByExtId(connection, "W00016");

            if (existingWeighter != null || weighters.Length == 0) return;
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                // Values match the AddDefault row for W00016.
                command.Parameters.AddRange(new SqliteParameter[] {
                    new SqliteParameter("@" + Fields[0].Name, "CAS CI 200"),
                    new SqliteParameter("@" + Fields[1].Name, 9600), 
                    new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                    new SqliteParameter("@" + Fields[3].Name, 8), 
                    new SqliteParameter("@" + Fields[4].Name, 1), 
                    new SqliteParameter("@" + Fields[5].Name, 3),
                    new SqliteParameter("@" + Fields[6].Name, "14"), 
                    new SqliteParameter("@" + Fields[7].Name, "W00016")
                });
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same pattern for TensoM TB 003/05N under ext_id W00017: skipped if that ext_id exists or
        /// the table is empty.
        /// </summary>
        internal static void AddTensoM003(SqliteConnection connection)
        {
            Weighters[] weighters = Weighters.SelectWeighters(connection);
            Weighters existingWeighter = Weighters.SelectWeighterByExtId(connection, "W00017");

            if (existingWeighter != null || weighters.Length == 0) return;
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                // Values match the AddDefault row for W00017.
                command.Parameters.AddRange(new SqliteParameter[] {
                    new SqliteParameter("@" + Fields[0].Name, "TensoM TB 003/05N"),
                    new SqliteParameter("@" + Fields[1].Name, 9600), 
                    new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                    new SqliteParameter("@" + Fields[3].Name, 8), 
                    new SqliteParameter("@" + Fields[4].Name, 1), 
                    new SqliteParameter("@" + Fields[5].Name, 3),
                    new SqliteParameter("@" + Fields[6].Name, "15"), 
                    new SqliteParameter("@" + Fields[7].Name, "W00017")
                });
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same pattern for Ohaus Navigator under ext_id W00018: skipped if that ext_id exists or
        /// the table is empty.
        /// </summary>
        internal static void AddOhausNavigator(SqliteConnection connection)
        {
            Weighters[] weighters = Weighters.SelectWeighters(connection);
            Weighters existingWeighter = Weighters.SelectWeighterByExtId(connection, "W00018");

            // The two conditions are tested in the opposite order from the other AddXxx methods.
            // The outcome is the same because both values were computed above and neither test has
            // side effects.
            if (weighters.Length == 0 || existingWeighter != null) return;
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.AddRequest("WEIGHTERS", Fields);
                // Values match the AddDefault row for W00018: 2400 baud and 7 data bits.
                command.Parameters.AddRange(new SqliteParameter[] {
                    new SqliteParameter("@" + Fields[0].Name, "Ohaus Navigator"),
                    new SqliteParameter("@" + Fields[1].Name, 2400), 
                    new SqliteParameter("@" + Fields[2].Name, "NONE"), 
                    new SqliteParameter("@" + Fields[3].Name, 7), 
                    new SqliteParameter("@" + Fields[4].Name, 1), 
                    new SqliteParameter("@" + Fields[5].Name, 3),
                    new SqliteParameter("@" + Fields[6].Name, "16"), 
                    new SqliteParameter("@" + Fields[7].Name, "W00018")
                });
                command.ExecuteNonQuery();
            }
        }



    }
}
