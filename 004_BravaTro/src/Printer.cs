using System;
using RequestBuilder;
using System.Data.SQLite;

namespace ValroDor
{
    public class Printer : DatabaseRecord
    {
        //Fields
        public static readonly Field[] Fields = new Field[] {
            new Field() { Name = "manufacturer", NotNull = true, Type = DBType.INT, DefaultValue = "" },
            new Field() { Name = "usb_port", NotNull = true, Type = DBType.INT, DefaultValue = "" },
            new Field() { Name = "speed", NotNull = true, Type = DBType.INT, DefaultValue = "" },
            new Field() { Name = "density", NotNull = true, Type = DBType.INT, DefaultValue = "" },
            new Field() { Name = "xoffset", NotNull = true, Type = DBType.INT, DefaultValue = "" },
            new Field() { Name = "yoffset", NotNull = true, Type = DBType.INT, DefaultValue = "" },
            new Field() { Name = "dpi", NotNull = true, Type = DBType.INT, DefaultValue = "" },
            new Field() { Name = "use_separator", NotNull = true, Type = DBType.BOOL, DefaultValue = "" },
            new Field() { Name = "use_thermal_transfer", NotNull = true, Type = DBType.INT, DefaultValue = "" },
            new Field() { Name = "ext_id", NotNull = true, Type = DBType.TEXT, DefaultValue = "" },
            new Field() { Name = "disable_backfeed", NotNull = true, Type = DBType.BOOL, DefaultValue = "" }
        };

        public enum Manufacturers
        {
            Proton = 0,
            Zebra,
            DataMax,
            Toshiba,
            Godex,
            Citizen,
            TSC,
            Honeywell,
            Sato,
            cab
        }

        public enum ThermalTransfer
        {
            Default = 0,
            Yes,
            No
        }

        //Properties
        public Manufacturers Manufacturer { get; set; }

        public int UsbPort { get; set; }

        public int Speed { get; set; }

        public int Density { get; set; }

        public int Xoffset { get; set; }

        public int Yoffset { get; set; }

        public int Dpi { get; set; }

        public bool UseSeparator { get; set; }

        public ThermalTransfer UseThermalTransfer { get; set; }

        public bool DisableBackfeed { get; set; }

        //Method         
        internal override void Add(SQLiteConnection connection)
        {
        }

        internal override void Update(SQLiteConnection connection)
        {
        }

        internal override void Delete(SQLiteConnection connection)
        {
        }

        internal static Printer[] Select(SQLiteConnection connection)
        {
            return null;
        }

        internal static Printer SelectByExtId(SQLiteConnection connection, string ExtId)
        {
            return null;
        }

        internal static Printer SelectByManufacturer(SQLiteConnection connection, Manufacturers manufacturer)
        {
            return null;
        }

        private SQLiteParameter[] SetPrinter()
        {
            return new SQLiteParameter[] { 
                new SQLiteParameter("@" + Fields[0].Name, Manufacturer),
                new SQLiteParameter("@" + Fields[1].Name, UsbPort),
                new SQLiteParameter("@" + Fields[2].Name, Speed),
                new SQLiteParameter("@" + Fields[3].Name, Density),
                new SQLiteParameter("@" + Fields[4].Name, Xoffset),
                new SQLiteParameter("@" + Fields[5].Name, Yoffset),
                new SQLiteParameter("@" + Fields[6].Name, Dpi),
                new SQLiteParameter("@" + Fields[7].Name, UseSeparator),
                new SQLiteParameter("@" + Fields[8].Name, UseThermalTransfer),
                new SQLiteParameter("@" + Fields[9].Name, ExtId),
                new SQLiteParameter("@" + Fields[10].Name, DisableBackfeed)
            };
        }

        private static Printer GetPrinter(SQLiteDataReader reader)
        {
            return new Printer()
            {
                Manufacturer = (Printer.Manufacturers)reader[Fields[0].Name],
                UsbPort = (int)reader[Fields[1].Name],
                Speed = (int)reader[Fields[2].Name],
                Density = (int)reader[Fields[3].Name],
                Xoffset = (int)reader[Fields[4].Name],
                Yoffset = (int)reader[Fields[5].Name],
                Dpi = (int)reader[Fields[6].Name],
                UseSeparator = (bool)reader[Fields[7].Name],
                UseThermalTransfer = (ThermalTransfer)reader[Fields[8].Name],
                ExtId = reader[Fields[9].Name] as string,
                DisableBackfeed = (bool)reader[Fields[10].Name]
            };
        }
    }
}
