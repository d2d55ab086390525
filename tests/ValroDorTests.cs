using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ValroDor;
using Xunit;

namespace BravaTro.Tests
{
    // Библиотека ValroDor через DatabaseFactory и Database, как ее вызывают программы
    public class ValroDorTests
    {
        static Database NewDb() => new DatabaseFactory().CreateDatabase(true);

        [DllImport("libc")] static extern int readlink(string path, byte[] buffer, int size);

        // что открыто процессом теста (ссылки в /proc/self/fd: пути файлов, "socket:[...]")
        internal static IEnumerable<string> OpenFiles() => Directory.GetFileSystemEntries("/proc/self/fd").Select(fd =>
        {
            var buffer = new byte[4096];
            int length = readlink(fd, buffer, buffer.Length);
            return length > 0 ? Encoding.UTF8.GetString(buffer, 0, length) : "";
        });

        internal static bool IsOpen(string file) => OpenFiles().Contains(file);

        [Fact]
        public void DefaultDatabaseHasActiveSettingWeightersAndNetwork()
        {
            var db = NewDb();
            var setting = db.SelectActiveSettings();
            Assert.Equal("Новое устройство", setting.ProtonName);
            Assert.Equal(Setting.RoundRules.Min, setting.RoundRule);
            Assert.Equal(4, setting.PrinterSettings.Length);
            Assert.All(setting.PrinterSettings, p => { Assert.Equal(3, p.Speed); Assert.Equal(1, p.PrintingType); });
            Assert.Contains(db.SelectWeighters(), w => w.ExtId == setting.WeightersId);
            Assert.Equal("DHCP", db.SelectNetworkConfigs().Single().EthernetType);
            db.Close();
        }

        [Fact]
        public void SettingUpdateKeepsAllFourPrinters()
        {
            var db = NewDb();
            var setting = db.SelectActiveSettings();
            setting.PrinterSettings[3].USBPort = 4;
            setting.PrinterSettings[3].Manufacturer = Setting.Manufacturers.Godex;
            setting.PrinterSettings[3].DisableForwardWait = true;
            setting.TimeZone = "Europe/Moscow";
            db.UpdateSettings(setting);
            var read = db.SelectSettings().Single();
            Assert.Equal(4, read.PrinterSettings[3].UsbPort);
            Assert.Equal(Setting.Manufacturers.Godex, read.PrinterSettings[3].Manufacturer);
            Assert.True(read.PrinterSettings[3].DisableBackfeed);
            Assert.Equal(0, read.PrinterSettings[0].USBPort);
            Assert.Equal("Europe/Moscow", read.TimeZone);
            db.Close();
        }

        [Fact]
        public void ItemRoundTrip()
        {
            var db = NewDb();
            var item = db.CreateItem("I1");
            item.PrinterName = "Сыр"; item.BestBefore = 5; item.BestBeforeUnit = "DAY"; item.Price = 12.5; item.F30 = "x";
            db.AddItem(item);
            var read = db.SelectItemByExtId("I1");
            Assert.Equal(("Сыр", 5, "DAY", 12.5, "x"), (read.PrinterName, read.BestBefore, read.BestBeforeUnit, read.Price, read.F30));
            read.BestBefore = 2; read.BestBeforeUnit = "MONTH";
            db.UpdateItem(read);
            Assert.Equal("MONTH", db.SelectItems().Single().BestBeforeUnit);
            db.DeleteItem(read);
            Assert.Null(db.SelectItemByExtId("I1"));
            db.Close();
        }

        [Fact]
        public void TemplateRoundTrip()
        {
            var db = NewDb();
            var template = db.CreateTemplate("T1");
            template.Name = "Весовой"; template.Xml = "<Data/>"; template.USBPort = 2;
            db.AddTemplate(template);
            Assert.Equal(2, db.SelectTemplateByName("Весовой").Single().USBPort);
            template.Xml = "<Data>1</Data>";
            db.UpdateTemplate(template);
            Assert.Equal("<Data>1</Data>", db.SelectTemplateByExtId("T1").Xml);
            db.DeleteTemplate(template);
            Assert.Empty(db.SelectTemplates());
            db.Close();
        }

        [Fact]
        public void BarcodeRoundTripAndItemByBarcode()
        {
            var db = NewDb();
            var item = db.CreateItem("I1");
            item.PrinterName = "Сыр";
            db.AddItem(item);
            var barcode = db.CreateBarcode("4600000000001");
            barcode.ItemId = "I1"; barcode.IdTemplate = "T1"; barcode.Packet = true;
            barcode.PacketType = Barcode.PacketTypes.ITF14; barcode.CountRule = Barcode.ValueRule.Rule;
            barcode.MaxPacketCount = 10; barcode.PrintCount = 1;
            db.AddBarcode(barcode);
            Assert.Equal("I1", db.SelectItemByBarcode("4600000000001").ExtId);
            Assert.Null(db.SelectItemByBarcode("4600000000002"));
            var read = db.SelectBarcodesForItem(item).Single();
            Assert.Equal((Barcode.PacketTypes.ITF, Barcode.ValueRule.Terminating, 10), (read.PacketType, read.CountRule, read.MaxPacketCount));
            read.WeightRule = Barcode.ValueRule.Control; read.MinWeight = 1.5;
            db.UpdateBarcode(read);
            Assert.Equal(Barcode.ValueRule.Left, db.SelectBarcodeByBarcode("4600000000001").WeightRule);
            db.DeleteBarcode(read);
            Assert.Null(db.SelectBarcodeByExtId(barcode.ExtId));
            db.Close();
        }

        [Fact]
        public void DocHistoryRecordWithoutPacketIdIsRead()
        {
            var db = NewDb();
            var setting = db.SelectActiveSettings();
            setting.SaveDocDetails = true;
            var doc = db.CreateDocument("D1");
            var record = db.CreateDocHistoryRecord("H1");
            record.IdDocDetail = "DD1"; record.IdItem = "I1"; record.ItemBarcode = "4600000000001"; record.PrinterBarcode = ""; record.F = new string[10];
            var records = db.AddDocHistoryRecordToDocument(doc, record, new List<DocHistory>(), setting);
            Assert.Null(db.SelectDocHistoryRecordsByDocId(doc, records, setting).Single().PacketId);
            db.Close();
        }

        [Fact]
        public void UserRoundTrip()
        {
            var db = NewDb();
            var user = db.CreateUser("U1");
            user.Name = "Иванов"; user.UserID = "0001";
            db.AddUserID(user);
            Assert.True(db.UserIDChecker("0001"));
            Assert.False(db.UserIDChecker("0002"));
            user.Name = "Петров";
            db.UpdateUserID(user);
            Assert.Equal("Петров", db.SelectUsersByUserId("0001").Name);
            db.DeleteUserID(user);
            Assert.Null(db.SelectUsersByExtId("U1"));
            db.Close();
        }

        [Fact]
        public void SaveToFileThenOpenFromFileKeepsData()
        {
            var factory = new DatabaseFactory();
            var db = factory.CreateDatabase(true);
            var item = db.CreateItem("I1");
            item.PrinterName = "Сыр";
            db.AddItem(item);
            string file = Path.GetTempFileName();
            factory.SaveToFile(db, file);
            db.Close();
            Assert.True(factory.CheckTheDataBase(file, out string error), error);
            var opened = factory.OpenFromFile(file);
            Assert.Equal("Сыр", opened.SelectItemByExtId("I1").PrinterName);
            Assert.Equal(4, opened.SelectActiveSettings().PrinterSettings.Length);
            opened.Close();
        }

        [Fact]
        public void OpenFromFileAddsColumnsOfOlderDatabase()
        {
            var factory = new DatabaseFactory();
            var db = factory.CreateDatabase(true);
            var barcode = db.CreateBarcode("1");
            barcode.PrintCount = 3;
            db.AddBarcode(barcode);
            using (var command = db.Connection.CreateCommand())
            {
                command.CommandText = "ALTER TABLE ITEM_BARCODES DROP COLUMN print_count; ALTER TABLE ITEM_BARCODES DROP COLUMN f30; " +
                                      "ALTER TABLE SETTINGS DROP COLUMN host_name; ALTER TABLE SETTINGS DROP COLUMN sync_date_time_when_exchanging";
                command.ExecuteNonQuery();
            }
            string file = Path.GetTempFileName();
            factory.SaveToFile(db, file);
            db.Close();
            var opened = factory.OpenFromFile(file);
            Assert.Equal(1, opened.SelectBarcodeByBarcode("1").PrintCount);
            Assert.Equal(("BravaTro", false), (opened.SelectActiveSettings().HostName, opened.SelectActiveSettings().SyncDateTimeWhenExchanging));
            // поля штрих-кодов 11-30 добавляет переход на 1.4.6
            var field = opened.SelectUserFieldByTableAndNumber(UserFieldDescription.Table.Barcode, 11);
            field.Name = "Партия"; field.Enable = true;
            opened.UpdateUserField(field);
            Assert.Equal(("Партия", true), (opened.SelectUserFieldByTableAndNumber(UserFieldDescription.Table.Barcode, 11).Name, opened.SelectUserFieldByTableAndNumber(UserFieldDescription.Table.Barcode, 11).Enable));
            opened.Close();
        }

        [Fact]
        public void CheckTheDataBaseRejectsFileWithoutTables()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "не база");
            Assert.False(new DatabaseFactory().CheckTheDataBase(file, out _));
            file = Path.GetTempFileName(); // пустая база: нет таблиц
            Assert.False(new DatabaseFactory().CheckTheDataBase(file, out _));
            Assert.False(IsOpen(file));
        }

        [Fact]
        public void OpenFromFileWithFailedUpgradeClosesFile()
        {
            string file = Path.GetTempFileName(); // пустая база: нет таблиц для перехода схемы
            Assert.ThrowsAny<Exception>(() => new DatabaseFactory().OpenFromFile(file));
            Assert.False(IsOpen(file));
        }

        [Fact]
        public void DeleteGlobalFieldFailureIsThrown()
        {
            var db = NewDb();
            var field = db.CreateGlobalField("G1");
            db.AddGlobalField(field);
            db.Close();
            Assert.ThrowsAny<Exception>(() => db.DeleteGlobalField(field));
        }
    }
}
