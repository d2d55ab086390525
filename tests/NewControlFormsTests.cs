using System;
using System.IO;
using NewControl;
using NewControl.Utils;
using ValroDor;
using Xunit;

namespace BravaTro.Tests
{
    // NewControl: штрих-код Code 128 для Barcode.ttf и обмен справочниками через текстовый файл
    [Collection("NewControlMainForm")]
    public class NewControlFormsTests
    {
        [Fact]
        public void Code128EncodesSetsChecksumAndDocumentId()
        {
            // старт C, 12 34 56 78, контроль (105 + 12 + 2*34 + 3*56 + 4*78) % 103 = 47, стоп
            Assert.Equal("Í,BXnOÎ", Code128.Calculate("12345678"));
            // B: A B, 6 цифр - в C, последняя цифра - снова B; значение 0 - Â
            Assert.Equal("ÌABÇ,BXÈ7vÎ", Code128.Calculate("AB1234567"));
            Assert.Equal("Í*\"Â0Î", Code128.Calculate("100200"));
            // короткий ID маршрутного листа BravaTro раскодирует обратно
            var id = Guid.NewGuid().ToString();
            Assert.Equal(id, DocumentTools.DecodeScanBarcode(Code128.Encode(id)));
        }

        [Fact]
        public void ImportExportRoundTripWithSeparator()
        {
            var file = Path.GetTempFileName();
            MainForm.DB = new DatabaseFactory().CreateDatabase(false);
            var item = MainForm.DB.CreateItem("I1");
            item.PrinterName = "Сыр; твердый";
            item.Price = 12.5;
            item.F1 = "молоко|соль\r\nГОСТ"; // разделитель и перевод строки в значении
            MainForm.DB.AddItem(item);
            var barcode = MainForm.DB.CreateBarcode("4600000000001");
            barcode.ItemId = "I1";
            barcode.Packet = true;
            MainForm.DB.AddBarcode(barcode);
            new ImportExport { Separator = "|" }.Export(file);

            MainForm.DB = new DatabaseFactory().CreateDatabase(false);
            MainForm.DB.MarkObjectRemoval("I1", ObjectRemoval.Table.Item);
            Assert.Equal(2, new ImportExport { Separator = "|" }.Import(file));
            var read = MainForm.DB.SelectItemByExtId("I1");
            Assert.Equal(("Сыр; твердый", 12.5, "молоко|соль\r\nГОСТ"), (read.PrinterName, read.Price, read.F1));
            Assert.True(MainForm.DB.SelectBarcodeByBarcode("4600000000001").Packet);
            // снова загруженная номенклатура больше не отмечена удаленной
            using (var command = MainForm.DB.Connection.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(*) FROM DELETED_OBJECTS";
                Assert.Equal(0L, command.ExecuteScalar());
            }
            File.Delete(file);
        }
    }
}
