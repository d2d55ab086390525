using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace ValroDor
{
    /// <summary>
    /// Номенклатура (таблица ITEMS)
    /// </summary>
    public class Item : DatabaseRecord
    {
        public static readonly RequestBuilder.Field[] Fields = new RequestBuilder.Field[]
            {
                new RequestBuilder.Field { Name = "printer_name", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "best_before", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "best_before_unit", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "price", NotNull = false, Type = RequestBuilder.DBType.DOUBLE, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "prefix_weight", NotNull = false, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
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
                new RequestBuilder.Field { Name = "f11", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f12", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f13", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f14", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f15", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f16", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f17", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f18", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f19", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f20", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f21", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f22", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f23", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f24", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f25", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f26", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f27", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f28", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f29", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "f30", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "ext_id", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            };

        public string PrinterName { get; set; }
        //Срок годности в единицах BestBeforeUnit: "YEAR", "MONTH", "DAY", "HOUR"
        public int BestBefore { get; set; }
        public string BestBeforeUnit { get; set; }
        public double Price { get; set; }
        public int PrefixWeight { get; set; }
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
        public string F11 { get; set; }
        public string F12 { get; set; }
        public string F13 { get; set; }
        public string F14 { get; set; }
        public string F15 { get; set; }
        public string F16 { get; set; }
        public string F17 { get; set; }
        public string F18 { get; set; }
        public string F19 { get; set; }
        public string F20 { get; set; }
        public string F21 { get; set; }
        public string F22 { get; set; }
        public string F23 { get; set; }
        public string F24 { get; set; }
        public string F25 { get; set; }
        public string F26 { get; set; }
        public string F27 { get; set; }
        public string F28 { get; set; }
        public string F29 { get; set; }
        public string F30 { get; set; }

        internal override void Add(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.AddRequest("ITEMS", Fields);
                command.Parameters.AddRange(SetItem());
                command.ExecuteNonQuery();
            }
        }

        internal override void Update(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.UpdateRequest("ITEMS", Fields);
                command.Parameters.AddRange(SetItem());
                command.ExecuteNonQuery();
            }
        }

        internal override void Delete(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "DELETE FROM ITEMS WHERE ext_id = @ext_id";
                command.Parameters.Add(new SqliteParameter("@ext_id", ExtId));
                command.ExecuteNonQuery();
            }
        }

        internal static Item[] Select(SqliteConnection connection)
        {
            var result = new List<Item>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectRequest("ITEMS", Fields);
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result.Add(GetItem(reader));
                reader.Close();
            }
            return result.ToArray();
        }

        internal static Item SelectByExtId(SqliteConnection connection, string extId)
        {
            Item result = null;
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectByRequest("ITEMS", Fields, "ext_id");
                command.Parameters.Add(new SqliteParameter("@ext_id", extId));
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result = GetItem(reader);
                reader.Close();
            }
            return result;
        }

        private SqliteParameter[] SetItem()
        {
            return new SqliteParameter[]
                {
                    new SqliteParameter("@" + Fields[0].Name, PrinterName),
                    new SqliteParameter("@" + Fields[1].Name, BestBefore),
                    new SqliteParameter("@" + Fields[2].Name, BestBeforeUnit),
                    new SqliteParameter("@" + Fields[3].Name, Price),
                    new SqliteParameter("@" + Fields[4].Name, PrefixWeight),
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
                    new SqliteParameter("@" + Fields[15].Name, F11),
                    new SqliteParameter("@" + Fields[16].Name, F12),
                    new SqliteParameter("@" + Fields[17].Name, F13),
                    new SqliteParameter("@" + Fields[18].Name, F14),
                    new SqliteParameter("@" + Fields[19].Name, F15),
                    new SqliteParameter("@" + Fields[20].Name, F16),
                    new SqliteParameter("@" + Fields[21].Name, F17),
                    new SqliteParameter("@" + Fields[22].Name, F18),
                    new SqliteParameter("@" + Fields[23].Name, F19),
                    new SqliteParameter("@" + Fields[24].Name, F20),
                    new SqliteParameter("@" + Fields[25].Name, F21),
                    new SqliteParameter("@" + Fields[26].Name, F22),
                    new SqliteParameter("@" + Fields[27].Name, F23),
                    new SqliteParameter("@" + Fields[28].Name, F24),
                    new SqliteParameter("@" + Fields[29].Name, F25),
                    new SqliteParameter("@" + Fields[30].Name, F26),
                    new SqliteParameter("@" + Fields[31].Name, F27),
                    new SqliteParameter("@" + Fields[32].Name, F28),
                    new SqliteParameter("@" + Fields[33].Name, F29),
                    new SqliteParameter("@" + Fields[34].Name, F30),
                    new SqliteParameter("@" + Fields[35].Name, ExtId)
                };
        }

        private static Item GetItem(SqliteDataReader reader)
        {
            var result = new Item();
            result.PrinterName = reader[Fields[0].Name] as string;
            result.BestBefore = (int)reader[Fields[1].Name];
            result.BestBeforeUnit = reader[Fields[2].Name] as string;
            result.Price = (double)reader[Fields[3].Name];
            result.PrefixWeight = (int)reader[Fields[4].Name];
            result.F1 = reader[Fields[5].Name] as string;
            result.F2 = reader[Fields[6].Name] as string;
            result.F3 = reader[Fields[7].Name] as string;
            result.F4 = reader[Fields[8].Name] as string;
            result.F5 = reader[Fields[9].Name] as string;
            result.F6 = reader[Fields[10].Name] as string;
            result.F7 = reader[Fields[11].Name] as string;
            result.F8 = reader[Fields[12].Name] as string;
            result.F9 = reader[Fields[13].Name] as string;
            result.F10 = reader[Fields[14].Name] as string;
            result.F11 = reader[Fields[15].Name] as string;
            result.F12 = reader[Fields[16].Name] as string;
            result.F13 = reader[Fields[17].Name] as string;
            result.F14 = reader[Fields[18].Name] as string;
            result.F15 = reader[Fields[19].Name] as string;
            result.F16 = reader[Fields[20].Name] as string;
            result.F17 = reader[Fields[21].Name] as string;
            result.F18 = reader[Fields[22].Name] as string;
            result.F19 = reader[Fields[23].Name] as string;
            result.F20 = reader[Fields[24].Name] as string;
            result.F21 = reader[Fields[25].Name] as string;
            result.F22 = reader[Fields[26].Name] as string;
            result.F23 = reader[Fields[27].Name] as string;
            result.F24 = reader[Fields[28].Name] as string;
            result.F25 = reader[Fields[29].Name] as string;
            result.F26 = reader[Fields[30].Name] as string;
            result.F27 = reader[Fields[31].Name] as string;
            result.F28 = reader[Fields[32].Name] as string;
            result.F29 = reader[Fields[33].Name] as string;
            result.F30 = reader[Fields[34].Name] as string;
            result.ExtId = reader[Fields[35].Name] as string;
            return result;
        }
    }
}
