using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace ValroDor
{
    /// <summary>
    /// Настройки устройства (таблица SETTINGS), активны настройки с active = true
    /// </summary>
    public class Setting : DatabaseRecord
    {
        public static readonly RequestBuilder.Field[] Fields = new RequestBuilder.Field[]
            {
                new RequestBuilder.Field { Name = "active", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "use_id_change", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "find_userid_in_bd", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "weighters_id", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "one_barcode", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "allow_to_create_new_document", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "find_barcode_only_in_plan", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "allow_to_make_more", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "print_on_stable", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "min_weight", NotNull = true, Type = RequestBuilder.DBType.DOUBLE, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "max_weight", NotNull = true, Type = RequestBuilder.DBType.DOUBLE, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "use_common_min_weight", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "use_common_max_weight", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "print_packet_control", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "packet_content_control", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "uniq_control", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "only_packeges", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "auto_packeges", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "print_on_stable_if_null", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "use_scales", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "print_last_label", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "print_one_label", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "print_copy", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "proton_name", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "round_rule", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "1" },
                new RequestBuilder.Field { Name = "save_doc_details", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "control_db_size", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "max_db_size", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "create_document_on_start", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "use_connection_to_control", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "use_connection_to_1c", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "ip_to_control", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "printer1_usb_port", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer1_manufacturer", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer1_speed", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer1_density", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer1_use_separator", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "printer1_printing_type", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer1_x_offset", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer1_y_offset", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer1_dpi", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer1_disable_forward_wait", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "printer2_usb_port", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer2_manufacturer", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer2_speed", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer2_density", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer2_use_separator", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "printer2_printing_type", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer2_x_offset", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer2_y_offset", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer2_dpi", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer2_disable_forward_wait", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "printer3_usb_port", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer3_manufacturer", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer3_speed", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer3_density", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer3_use_separator", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "printer3_printing_type", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer3_x_offset", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer3_y_offset", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer3_dpi", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer3_disable_forward_wait", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "printer4_usb_port", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer4_manufacturer", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer4_speed", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer4_density", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer4_use_separator", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "printer4_printing_type", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer4_x_offset", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer4_y_offset", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer4_dpi", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "printer4_disable_forward_wait", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "FALSE" },
                new RequestBuilder.Field { Name = "host_name", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "send_weight_to_1c", NotNull = false, Type = RequestBuilder.DBType.BOOL, DefaultValue = "" },
                new RequestBuilder.Field { Name = "weight_receiver_ip", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "show_net_weight_on_work_screen", NotNull = false, Type = RequestBuilder.DBType.BOOL, DefaultValue = "" },
                new RequestBuilder.Field { Name = "print_document_id_when_it_is_created", NotNull = false, Type = RequestBuilder.DBType.BOOL, DefaultValue = "" },
                new RequestBuilder.Field { Name = "time_zone", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "sync_date_time_when_exchanging", NotNull = false, Type = RequestBuilder.DBType.BOOL, DefaultValue = "" },
                new RequestBuilder.Field { Name = "ext_id", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            };

        /// <summary>
        /// Правило округления веса
        /// </summary>
        public enum RoundRules
        {
            Min = 1,
            Add,
            Sub
        }

        /// <summary>
        /// Настройки принтера на USB-порту (0 - общие для всех портов).
        /// Версии программ называют часть свойств по-разному, такие имена читают одно значение
        /// </summary>
        public struct PrinterSetting
        {
            public int USBPort { get; set; }
            public Manufacturers Manufacturer { get; set; }
            public int Speed { get; set; }
            public int Density { get; set; }
            public bool UseSeparator { get; set; }
            //Термотрансферная печать: 0 - по умолчанию, 1 - да, 2 - нет
            public int PrintingType { get; set; }
            public int XOffset { get; set; }
            public int YOffset { get; set; }
            public int DPI { get; set; }
            public bool DisableForwardWait { get; set; }

            public int UsbPort { get { return USBPort; } set { USBPort = value; } }
            public int Xoffset { get { return XOffset; } set { XOffset = value; } }
            public int Yoffset { get { return YOffset; } set { YOffset = value; } }
            public int Dpi { get { return DPI; } set { DPI = value; } }
            public bool DisableBackfeed { get { return DisableForwardWait; } set { DisableForwardWait = value; } }
            public Printer.ThermalTransfer UseThermalTransfer { get { return (Printer.ThermalTransfer)PrintingType; } set { PrintingType = (int)value; } }
        }

        public bool Active { get; set; }
        public bool UseIdChange { get; set; }
        public bool FindUseridInBd { get; set; }
        public string WeightersId { get; set; }
        public bool OneBarcode { get; set; }
        public bool AllowToCreateNewDocument { get; set; }
        public bool FindBarcodeOnlyInPlan { get; set; }
        public bool AllowToMakeMore { get; set; }
        public bool PrintOnStable { get; set; }
        public double MinWeight { get; set; }
        public double MaxWeight { get; set; }
        public bool UseCommonMinWeight { get; set; }
        public bool UseCommonMaxWeight { get; set; }
        public bool PrintPacketControl { get; set; }
        public bool PacketContentControl { get; set; }
        public bool UniqControl { get; set; }
        public bool OnlyPackages { get; set; }
        public bool AutoPackages { get; set; }
        public bool PrintOnStableIfNull { get; set; }
        public bool UseScales { get; set; }
        public bool PrintLastLabel { get; set; }
        public bool PrintOneLabel { get; set; }
        public bool PrintCopy { get; set; }
        public string ProtonName { get; set; }
        public RoundRules RoundRule { get; set; }
        public bool SaveDocDetails { get; set; }
        public bool ControlDBSize { get; set; }
        public int MaxDBSize { get; set; }
        public bool CreateDocumentOnStart { get; set; }
        public bool UseConnectionToControl { get; set; }
        public bool UseConnectionTo1C { get; set; }
        public string IpToControl { get; set; }
        public string HostName { get; set; }
        public bool SendWeightTo1C { get; set; }
        public string WeightReceiverIp { get; set; }
        public bool ShowNetWeightOnWorkScreen { get; set; }
        public bool PrintDocumentIdWhenItIsCreated { get; set; }
        public string TimeZone { get; set; }
        public bool SyncDateTimeWhenExchanging { get; set; }
        public PrinterSetting[] PrinterSettings { get; set; }
        //имена другой версии программы настроек
        public bool ControlDbSize { get { return ControlDBSize; } set { ControlDBSize = value; } }
        public int MaxDbSize { get { return MaxDBSize; } set { MaxDBSize = value; } }

        internal override void Add(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.AddRequest("SETTINGS", Fields);
                command.Parameters.AddRange(SetSetting());
                command.ExecuteNonQuery();
            }
        }

        internal override void Update(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.UpdateRequest("SETTINGS", Fields);
                command.Parameters.AddRange(SetSetting());
                command.ExecuteNonQuery();
            }
        }

        internal override void Delete(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "DELETE FROM SETTINGS WHERE ext_id = @ext_id";
                command.Parameters.Add(new SqliteParameter("@ext_id", ExtId));
                command.ExecuteNonQuery();
            }
        }

        internal static Setting[] SelectSettings(SqliteConnection connection)
        {
            var result = new List<Setting>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectRequest("SETTINGS", Fields);
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result.Add(GetSetting(reader));
                reader.Close();
            }
            return result.ToArray();
        }

        internal static Setting SelectActiveSettings(SqliteConnection connection)
        {
            Setting result = null;
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectByRequest("SETTINGS", Fields, "active");
                command.Parameters.Add(new SqliteParameter("@active", true));
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result = GetSetting(reader);
                reader.Close();
            }
            return result;
        }

        //Столбцы, добавленные в новых версиях: при открытии старой базы добавляются со значением по умолчанию
        internal static void AddHostNameSetting(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                GlobalField.AddNewColumn(command, "SETTINGS", "host_name", "ALTER TABLE SETTINGS ADD COLUMN host_name TEXT DEFAULT 'BravaTro'");
            }
        }

        internal static void AddWeightReceivingSettings(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                GlobalField.AddNewColumn(command, "SETTINGS", "send_weight_to_1c", "ALTER TABLE SETTINGS ADD COLUMN send_weight_to_1c BOOL NOT NULL DEFAULT 0");
                GlobalField.AddNewColumn(command, "SETTINGS", "weight_receiver_ip", "ALTER TABLE SETTINGS ADD COLUMN weight_receiver_ip TEXT DEFAULT ''");
            }
        }

        internal static void AddShowNetWeightOnWorkScreen(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                GlobalField.AddNewColumn(command, "SETTINGS", "show_net_weight_on_work_screen", "ALTER TABLE SETTINGS ADD COLUMN show_net_weight_on_work_screen BOOL NOT NULL DEFAULT 0");
            }
        }

        internal static void AddPrintDocumentIdSetting(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                GlobalField.AddNewColumn(command, "SETTINGS", "print_document_id_when_it_is_created", "ALTER TABLE SETTINGS ADD COLUMN print_document_id_when_it_is_created BOOL NOT NULL DEFAULT 0");
            }
        }

        internal static void AddTimeZoneSetting(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                GlobalField.AddNewColumn(command, "SETTINGS", "time_zone", "ALTER TABLE SETTINGS ADD COLUMN time_zone TEXT DEFAULT ''");
            }
        }

        internal static void AddSyncDateTimeSetting(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                GlobalField.AddNewColumn(command, "SETTINGS", "sync_date_time_when_exchanging", "ALTER TABLE SETTINGS ADD COLUMN sync_date_time_when_exchanging BOOL NOT NULL DEFAULT 0");
            }
        }

        private SqliteParameter[] SetSetting()
        {
            var result = new List<SqliteParameter>
                {
                    new SqliteParameter("@" + Fields[0].Name, Active),
                    new SqliteParameter("@" + Fields[1].Name, UseIdChange),
                    new SqliteParameter("@" + Fields[2].Name, FindUseridInBd),
                    new SqliteParameter("@" + Fields[3].Name, WeightersId),
                    new SqliteParameter("@" + Fields[4].Name, OneBarcode),
                    new SqliteParameter("@" + Fields[5].Name, AllowToCreateNewDocument),
                    new SqliteParameter("@" + Fields[6].Name, FindBarcodeOnlyInPlan),
                    new SqliteParameter("@" + Fields[7].Name, AllowToMakeMore),
                    new SqliteParameter("@" + Fields[8].Name, PrintOnStable),
                    new SqliteParameter("@" + Fields[9].Name, MinWeight),
                    new SqliteParameter("@" + Fields[10].Name, MaxWeight),
                    new SqliteParameter("@" + Fields[11].Name, UseCommonMinWeight),
                    new SqliteParameter("@" + Fields[12].Name, UseCommonMaxWeight),
                    new SqliteParameter("@" + Fields[13].Name, PrintPacketControl),
                    new SqliteParameter("@" + Fields[14].Name, PacketContentControl),
                    new SqliteParameter("@" + Fields[15].Name, UniqControl),
                    new SqliteParameter("@" + Fields[16].Name, OnlyPackages),
                    new SqliteParameter("@" + Fields[17].Name, AutoPackages),
                    new SqliteParameter("@" + Fields[18].Name, PrintOnStableIfNull),
                    new SqliteParameter("@" + Fields[19].Name, UseScales),
                    new SqliteParameter("@" + Fields[20].Name, PrintLastLabel),
                    new SqliteParameter("@" + Fields[21].Name, PrintOneLabel),
                    new SqliteParameter("@" + Fields[22].Name, PrintCopy),
                    new SqliteParameter("@" + Fields[23].Name, ProtonName),
                    new SqliteParameter("@" + Fields[24].Name, (int)RoundRule),
                    new SqliteParameter("@" + Fields[25].Name, SaveDocDetails),
                    new SqliteParameter("@" + Fields[26].Name, ControlDBSize),
                    new SqliteParameter("@" + Fields[27].Name, MaxDBSize),
                    new SqliteParameter("@" + Fields[28].Name, CreateDocumentOnStart),
                    new SqliteParameter("@" + Fields[29].Name, UseConnectionToControl),
                    new SqliteParameter("@" + Fields[30].Name, UseConnectionTo1C),
                    new SqliteParameter("@" + Fields[31].Name, IpToControl),
                    new SqliteParameter("@" + Fields[72].Name, HostName),
                    new SqliteParameter("@" + Fields[73].Name, SendWeightTo1C),
                    new SqliteParameter("@" + Fields[74].Name, WeightReceiverIp),
                    new SqliteParameter("@" + Fields[75].Name, ShowNetWeightOnWorkScreen),
                    new SqliteParameter("@" + Fields[76].Name, PrintDocumentIdWhenItIsCreated),
                    new SqliteParameter("@" + Fields[77].Name, TimeZone),
                    new SqliteParameter("@" + Fields[78].Name, SyncDateTimeWhenExchanging),
                    new SqliteParameter("@" + Fields[79].Name, ExtId)
                };
            //Настройки четырех принтеров: по 10 полей на принтер
            for (int i = 0; i < 4; i++)
            {
                PrinterSetting p = PrinterSettings != null && i < PrinterSettings.Length ? PrinterSettings[i] : new PrinterSetting();
                int n = 32 + i * 10;
                result.Add(new SqliteParameter("@" + Fields[n].Name, p.USBPort));
                result.Add(new SqliteParameter("@" + Fields[n + 1].Name, (int)p.Manufacturer));
                result.Add(new SqliteParameter("@" + Fields[n + 2].Name, p.Speed));
                result.Add(new SqliteParameter("@" + Fields[n + 3].Name, p.Density));
                result.Add(new SqliteParameter("@" + Fields[n + 4].Name, p.UseSeparator));
                result.Add(new SqliteParameter("@" + Fields[n + 5].Name, p.PrintingType));
                result.Add(new SqliteParameter("@" + Fields[n + 6].Name, p.XOffset));
                result.Add(new SqliteParameter("@" + Fields[n + 7].Name, p.YOffset));
                result.Add(new SqliteParameter("@" + Fields[n + 8].Name, p.DPI));
                result.Add(new SqliteParameter("@" + Fields[n + 9].Name, p.DisableForwardWait));
            }
            return result.ToArray();
        }

        private static Setting GetSetting(SqliteDataReader reader)
        {
            var result = new Setting();
            result.Active = (bool)reader[Fields[0].Name];
            result.UseIdChange = (bool)reader[Fields[1].Name];
            result.FindUseridInBd = (bool)reader[Fields[2].Name];
            result.WeightersId = reader[Fields[3].Name] as string;
            result.OneBarcode = (bool)reader[Fields[4].Name];
            result.AllowToCreateNewDocument = (bool)reader[Fields[5].Name];
            result.FindBarcodeOnlyInPlan = (bool)reader[Fields[6].Name];
            result.AllowToMakeMore = (bool)reader[Fields[7].Name];
            result.PrintOnStable = (bool)reader[Fields[8].Name];
            result.MinWeight = (double)reader[Fields[9].Name];
            result.MaxWeight = (double)reader[Fields[10].Name];
            result.UseCommonMinWeight = (bool)reader[Fields[11].Name];
            result.UseCommonMaxWeight = (bool)reader[Fields[12].Name];
            result.PrintPacketControl = (bool)reader[Fields[13].Name];
            result.PacketContentControl = (bool)reader[Fields[14].Name];
            result.UniqControl = (bool)reader[Fields[15].Name];
            result.OnlyPackages = (bool)reader[Fields[16].Name];
            result.AutoPackages = (bool)reader[Fields[17].Name];
            result.PrintOnStableIfNull = (bool)reader[Fields[18].Name];
            result.UseScales = (bool)reader[Fields[19].Name];
            result.PrintLastLabel = (bool)reader[Fields[20].Name];
            result.PrintOneLabel = (bool)reader[Fields[21].Name];
            result.PrintCopy = (bool)reader[Fields[22].Name];
            result.ProtonName = reader[Fields[23].Name] as string;
            result.RoundRule = (RoundRules)(int)reader[Fields[24].Name];
            result.SaveDocDetails = (bool)reader[Fields[25].Name];
            result.ControlDBSize = (bool)reader[Fields[26].Name];
            result.MaxDBSize = (int)reader[Fields[27].Name];
            result.CreateDocumentOnStart = (bool)reader[Fields[28].Name];
            result.UseConnectionToControl = (bool)reader[Fields[29].Name];
            result.UseConnectionTo1C = (bool)reader[Fields[30].Name];
            result.IpToControl = reader[Fields[31].Name] as string;
            result.HostName = reader[Fields[72].Name] as string;
            result.SendWeightTo1C = (bool)reader[Fields[73].Name];
            result.WeightReceiverIp = reader[Fields[74].Name] as string;
            result.ShowNetWeightOnWorkScreen = (bool)reader[Fields[75].Name];
            result.PrintDocumentIdWhenItIsCreated = (bool)reader[Fields[76].Name];
            result.TimeZone = reader[Fields[77].Name] as string;
            result.SyncDateTimeWhenExchanging = (bool)reader[Fields[78].Name];
            result.ExtId = reader[Fields[79].Name] as string;
            result.PrinterSettings = new PrinterSetting[4];
            for (int i = 0; i < 4; i++)
            {
                int n = 32 + i * 10;
                result.PrinterSettings[i].USBPort = (int)reader[Fields[n].Name];
                result.PrinterSettings[i].Manufacturer = (Manufacturers)(int)reader[Fields[n + 1].Name];
                result.PrinterSettings[i].Speed = (int)reader[Fields[n + 2].Name];
                result.PrinterSettings[i].Density = (int)reader[Fields[n + 3].Name];
                result.PrinterSettings[i].UseSeparator = (bool)reader[Fields[n + 4].Name];
                result.PrinterSettings[i].PrintingType = (int)reader[Fields[n + 5].Name];
                result.PrinterSettings[i].XOffset = (int)reader[Fields[n + 6].Name];
                result.PrinterSettings[i].YOffset = (int)reader[Fields[n + 7].Name];
                result.PrinterSettings[i].DPI = (int)reader[Fields[n + 8].Name];
                result.PrinterSettings[i].DisableForwardWait = (bool)reader[Fields[n + 9].Name];
            }
            return result;
        }
    }
}
