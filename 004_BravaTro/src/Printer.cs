/*
 * Holds a label printer's settings as a database record. The Fields table names each column, and
 * the private SetPrinter and GetPrinter methods map properties to and from those columns by their
 * position in Fields. Keeping the Fields order and the index used in each mapping in step is what
 * ties every property to its column.
 */
using System;
using static ValroDor.RequestBuilder;
using Mono.Data.Sqlite;

namespace ValroDor
{
    /// <summary>
    /// Fields lists eleven columns, each NOT NULL with an empty DefaultValue. The thermal transfer
    /// mode uses an INT column, while use_separator and disable_backfeed use BOOL.
    /// </summary>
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

        /// <summary>
        /// Stored as a number in use_thermal_transfer: Default is 0, Yes 1 and No 2.
        /// </summary>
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

        /// <summary>
        /// Maps to the dpi column, index 6 in Fields.
        /// </summary>
        public int Dpi { get; set; }

        public bool UseSeparator { get; set; }

        /// <summary>
        /// The enum is written as-is to an INT column and cast straight back to ThermalTransfer
        /// when read.
        /// </summary>
        public ThermalTransfer UseThermalTransfer { get; set; }

        /// <summary>
        /// Maps to the last column, disable_backfeed, index 10.
        /// </summary>
        public bool DisableBackfeed { get; set; }

        //Method         
        internal override void Add(SqliteConnection connection)
        {
        }

        internal override void Update(SqliteConnection connection)
        {
        }

        internal override void Delete(SqliteConnection connection)
        {
        }

        internal static Printer[] Select(SqliteConnection connection)
        {
            return null;
        }

        internal static Printer SelectByExtId(SqliteConnection connection, string ExtId)
        {
            return null;
        }

        internal static Printer SelectByManufacturer(SqliteConnection connection, Manufacturers manufacturer)
        {
            return null;
        }

        private SqliteParameter[] SetPrinter()
        {
            return new SqliteParameter[] { 
                new SqliteParameter("@" + Fields[0].Name, Manufacturer),
                new SqliteParameter("@" + Fields[1].Name, UsbPort),
                new SqliteParameter("@" + Fields[2].Name, Speed),
                new SqliteParameter("@" + Fields[3].Name, Density),
                new SqliteParameter("@" + Fields[4].Name, Xoffset),
                new SqliteParameter("@" + Fields[5].Name, Yoffset),
                new SqliteParameter("@" + Fields[6].Name, Dpi),
                new SqliteParameter("@" + Fields[7].Name, UseSeparator),
                new SqliteParameter("@" + Fields[8].Name, UseThermalTransfer),
                new SqliteParameter("@" + Fields[9].Name, ExtId),
                new SqliteParameter("@" + Fields[10].Name, DisableBackfeed)
            };
        }

        /// <summary>
        /// Reads the current row by column name and unboxes each value with a direct cast. Each
        /// stored value must already be boxed as exactly the cast type, because a different boxed
        /// type or DBNull throws InvalidCastException. ExtId uses "as string", so a non-string
        /// value gives null instead of throwing.
        /// </summary>
        private static Printer GetPrinter(SqliteDataReader reader)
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
