using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace ValroDor
{
    /// <summary>
    /// Штрихкод номенклатуры (таблица ITEM_BARCODES)
    /// </summary>
    public class Barcode : DatabaseRecord
    {
        public static readonly RequestBuilder.Field[] Fields = new RequestBuilder.Field[]
            {
                new RequestBuilder.Field { Name = "barcode", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "item_id", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "id_template", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "main_barcode", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "packet", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "packet_type", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "weight_rule", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "count_rule", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "min_weight", NotNull = true, Type = RequestBuilder.DBType.DOUBLE, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "max_weight", NotNull = true, Type = RequestBuilder.DBType.DOUBLE, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "min_packet_count", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "max_packet_count", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "print_count", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "1" },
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

        /// <summary>
        /// Правило контроля значения (веса или количества). Версии программ называют значения по-разному
        /// </summary>
        public enum ValueRule
        {
            //не контролировать
            Ignore = 0, None = Ignore, Empty = Ignore, dont_control = Ignore, Значение = Ignore,
            //только минимальное значение
            Control = 1, Left = Control, Less = Control, NotTerminating = Control, НеМеньше = Control, range = Control,
            //минимум и максимум (диапазон, точное значение)
            Rule = 2, More = Rule, Terminating = Rule, Диапазон = Rule, exact = Rule, Exactly = Rule, ExactValue = Rule
        }

        /// <summary>
        /// Тип штрихкода упаковки (порядок списка "Все типы", "EAN 13", "EAN 128", ...)
        /// </summary>
        public enum PacketTypes
        {
            All = 0, Any = All,
            EAN13 = 1, GTIN13 = EAN13, UPC = EAN13,
            EAN128 = 2, GS1_128 = EAN128, GTIN_GS1_128 = EAN128,
            ITF14 = 3, ITF = ITF14, GTIN14 = ITF14,
            EAN13_5 = 4,
            GS1_Omnidirectional = 5, GS1Omnidirectional = GS1_Omnidirectional, GS1_14 = GS1_Omnidirectional,
            GS1_Stacked_Omnidirectional = 6,
            GS1_Expanded = 7,
            GS1_Stacked_Expanded = 8
        }

        public string Code { get; set; }
        public string ItemId { get; set; }
        public string IdTemplate { get; set; }
        public bool MainBarcode { get; set; }
        public bool Packet { get; set; }
        public PacketTypes PacketType { get; set; }
        public ValueRule WeightRule { get; set; }
        public ValueRule CountRule { get; set; }
        public double MinWeight { get; set; }
        public double MaxWeight { get; set; }
        public int MinPacketCount { get; set; }
        public int MaxPacketCount { get; set; }
        public int PrintCount { get; set; }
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
                command.CommandText = RequestBuilder.AddRequest("ITEM_BARCODES", Fields);
                command.Parameters.AddRange(SetBarcode());
                command.ExecuteNonQuery();
            }
        }

        internal override void Update(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.UpdateRequest("ITEM_BARCODES", Fields);
                command.Parameters.AddRange(SetBarcode());
                command.ExecuteNonQuery();
            }
        }

        internal override void Delete(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "DELETE FROM ITEM_BARCODES WHERE ext_id = @ext_id";
                command.Parameters.Add(new SqliteParameter("@ext_id", ExtId));
                command.ExecuteNonQuery();
            }
        }

        internal static Barcode[] SelectBarcodes(SqliteConnection connection)
        {
            var result = new List<Barcode>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectRequest("ITEM_BARCODES", Fields);
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result.Add(GetBarcode(reader));
                reader.Close();
            }
            return result.ToArray();
        }

        internal static Barcode SelectBarcodeByExtId(SqliteConnection connection, string extId)
        {
            Barcode result = null;
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectByRequest("ITEM_BARCODES", Fields, "ext_id");
                command.Parameters.Add(new SqliteParameter("@ext_id", extId));
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result = GetBarcode(reader);
                reader.Close();
            }
            return result;
        }

        internal static Barcode SelectBarcodeByBarcode(SqliteConnection connection, string code)
        {
            Barcode result = null;
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectByRequest("ITEM_BARCODES", Fields, "barcode");
                command.Parameters.Add(new SqliteParameter("@barcode", code));
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result = GetBarcode(reader);
                reader.Close();
            }
            return result;
        }

        internal static List<Barcode> SelectBarcodesForItemId(string itemId, SqliteConnection connection)
        {
            var result = new List<Barcode>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectByRequest("ITEM_BARCODES", Fields, "item_id");
                command.Parameters.Add(new SqliteParameter("@item_id", itemId));
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result.Add(GetBarcode(reader));
                reader.Close();
            }
            return result;
        }

        internal static Barcode[] SelectBarcodesForTemplate(string templateId, SqliteConnection connection)
        {
            var result = new List<Barcode>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectByRequest("ITEM_BARCODES", Fields, "id_template");
                command.Parameters.Add(new SqliteParameter("@id_template", templateId));
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result.Add(GetBarcode(reader));
                reader.Close();
            }
            return result.ToArray();
        }

        internal static Item SelectItemByBarcode(SqliteConnection connection, string code)
        {
            Barcode barcode = SelectBarcodeByBarcode(connection, code);
            return barcode == null ? null : Item.SelectByExtId(connection, barcode.ItemId);
        }

        internal static Template SelectTemplateByBarcode(SqliteConnection connection, string code)
        {
            Barcode barcode = SelectBarcodeByBarcode(connection, code);
            return barcode == null ? null : Template.SelectByExtId(connection, barcode.IdTemplate);
        }

        internal static void DeleteByCode(SqliteConnection connection, string code)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "DELETE FROM ITEM_BARCODES WHERE barcode = @barcode";
                command.Parameters.Add(new SqliteParameter("@barcode", code));
                command.ExecuteNonQuery();
            }
        }

        internal static void UpdateList(SqliteConnection connection, List<Barcode> barcodes)
        {
            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    foreach (var barcode in barcodes)
                        barcode.Update(connection);
                    transaction.Commit();
                }
                catch (Exception)
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }

        //Поля f11 - f30 появились в версии 1.4.6
        internal static void AddMoreUserFieldsToBarcodeTable(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                for (int i = 11; i < 31; i++)
                    GlobalField.AddNewColumn(command, "ITEM_BARCODES", "f" + i, "ALTER TABLE ITEM_BARCODES ADD COLUMN f" + i + " TEXT");
            }
        }

        internal static void AddPrintCountColumn(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                GlobalField.AddNewColumn(command, "ITEM_BARCODES", "print_count", "ALTER TABLE ITEM_BARCODES ADD COLUMN print_count INT NOT NULL DEFAULT 1");
            }
        }

        private SqliteParameter[] SetBarcode()
        {
            return new SqliteParameter[]
                {
                    new SqliteParameter("@" + Fields[0].Name, Code),
                    new SqliteParameter("@" + Fields[1].Name, ItemId),
                    new SqliteParameter("@" + Fields[2].Name, IdTemplate),
                    new SqliteParameter("@" + Fields[3].Name, MainBarcode),
                    new SqliteParameter("@" + Fields[4].Name, Packet),
                    new SqliteParameter("@" + Fields[5].Name, (int)PacketType),
                    new SqliteParameter("@" + Fields[6].Name, (int)WeightRule),
                    new SqliteParameter("@" + Fields[7].Name, (int)CountRule),
                    new SqliteParameter("@" + Fields[8].Name, MinWeight),
                    new SqliteParameter("@" + Fields[9].Name, MaxWeight),
                    new SqliteParameter("@" + Fields[10].Name, MinPacketCount),
                    new SqliteParameter("@" + Fields[11].Name, MaxPacketCount),
                    new SqliteParameter("@" + Fields[12].Name, PrintCount),
                    new SqliteParameter("@" + Fields[13].Name, F1),
                    new SqliteParameter("@" + Fields[14].Name, F2),
                    new SqliteParameter("@" + Fields[15].Name, F3),
                    new SqliteParameter("@" + Fields[16].Name, F4),
                    new SqliteParameter("@" + Fields[17].Name, F5),
                    new SqliteParameter("@" + Fields[18].Name, F6),
                    new SqliteParameter("@" + Fields[19].Name, F7),
                    new SqliteParameter("@" + Fields[20].Name, F8),
                    new SqliteParameter("@" + Fields[21].Name, F9),
                    new SqliteParameter("@" + Fields[22].Name, F10),
                    new SqliteParameter("@" + Fields[23].Name, F11),
                    new SqliteParameter("@" + Fields[24].Name, F12),
                    new SqliteParameter("@" + Fields[25].Name, F13),
                    new SqliteParameter("@" + Fields[26].Name, F14),
                    new SqliteParameter("@" + Fields[27].Name, F15),
                    new SqliteParameter("@" + Fields[28].Name, F16),
                    new SqliteParameter("@" + Fields[29].Name, F17),
                    new SqliteParameter("@" + Fields[30].Name, F18),
                    new SqliteParameter("@" + Fields[31].Name, F19),
                    new SqliteParameter("@" + Fields[32].Name, F20),
                    new SqliteParameter("@" + Fields[33].Name, F21),
                    new SqliteParameter("@" + Fields[34].Name, F22),
                    new SqliteParameter("@" + Fields[35].Name, F23),
                    new SqliteParameter("@" + Fields[36].Name, F24),
                    new SqliteParameter("@" + Fields[37].Name, F25),
                    new SqliteParameter("@" + Fields[38].Name, F26),
                    new SqliteParameter("@" + Fields[39].Name, F27),
                    new SqliteParameter("@" + Fields[40].Name, F28),
                    new SqliteParameter("@" + Fields[41].Name, F29),
                    new SqliteParameter("@" + Fields[42].Name, F30),
                    new SqliteParameter("@" + Fields[43].Name, ExtId)
                };
        }

        private static Barcode GetBarcode(SqliteDataReader reader)
        {
            var result = new Barcode();
            result.Code = reader[Fields[0].Name] as string;
            result.ItemId = reader[Fields[1].Name] as string;
            result.IdTemplate = reader[Fields[2].Name] as string;
            result.MainBarcode = (bool)reader[Fields[3].Name];
            result.Packet = (bool)reader[Fields[4].Name];
            result.PacketType = (PacketTypes)(int)reader[Fields[5].Name];
            result.WeightRule = (ValueRule)(int)reader[Fields[6].Name];
            result.CountRule = (ValueRule)(int)reader[Fields[7].Name];
            result.MinWeight = (double)reader[Fields[8].Name];
            result.MaxWeight = (double)reader[Fields[9].Name];
            result.MinPacketCount = (int)reader[Fields[10].Name];
            result.MaxPacketCount = (int)reader[Fields[11].Name];
            result.PrintCount = (int)reader[Fields[12].Name];
            result.F1 = reader[Fields[13].Name] as string;
            result.F2 = reader[Fields[14].Name] as string;
            result.F3 = reader[Fields[15].Name] as string;
            result.F4 = reader[Fields[16].Name] as string;
            result.F5 = reader[Fields[17].Name] as string;
            result.F6 = reader[Fields[18].Name] as string;
            result.F7 = reader[Fields[19].Name] as string;
            result.F8 = reader[Fields[20].Name] as string;
            result.F9 = reader[Fields[21].Name] as string;
            result.F10 = reader[Fields[22].Name] as string;
            result.F11 = reader[Fields[23].Name] as string;
            result.F12 = reader[Fields[24].Name] as string;
            result.F13 = reader[Fields[25].Name] as string;
            result.F14 = reader[Fields[26].Name] as string;
            result.F15 = reader[Fields[27].Name] as string;
            result.F16 = reader[Fields[28].Name] as string;
            result.F17 = reader[Fields[29].Name] as string;
            result.F18 = reader[Fields[30].Name] as string;
            result.F19 = reader[Fields[31].Name] as string;
            result.F20 = reader[Fields[32].Name] as string;
            result.F21 = reader[Fields[33].Name] as string;
            result.F22 = reader[Fields[34].Name] as string;
            result.F23 = reader[Fields[35].Name] as string;
            result.F24 = reader[Fields[36].Name] as string;
            result.F25 = reader[Fields[37].Name] as string;
            result.F26 = reader[Fields[38].Name] as string;
            result.F27 = reader[Fields[39].Name] as string;
            result.F28 = reader[Fields[40].Name] as string;
            result.F29 = reader[Fields[41].Name] as string;
            result.F30 = reader[Fields[42].Name] as string;
            result.ExtId = reader[Fields[43].Name] as string;
            return result;
        }
    }
}
