using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using ValroDor;
using Xunit;

namespace BravaTro.Tests
{
    // Задания устройства BravaTro (002), которые MainClass выполняет после License.Check: документ, товар, этикетка, упаковки.
    // Пути устройства (/home/pi, драйвер печати, /dev/usb) есть только на заглушке устройства, поэтому каждый тест
    // запускает эту сборку заново внутри stubs/device.sh (от root) с принтером stubs/printer.sh, и там выполняется тело теста.
    public class DeviceLabelTests
    {
        const string JobVariable = "BRAVATRO_DEVICE_JOB";
        const string Label = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Data><Formatting Height=\"40\" Width=\"60\">" +
            "<text fieldname=\"Name\" static=\"false\" value=\"Item.PrinterName\"/><text fieldname=\"Doc\" static=\"false\" value=\"Doc.Number\"/>" +
            "<barcode fieldname=\"Code\" static=\"false\" value=\"Code128:DocHistory.ItemBarcode\"/></Formatting><Labels/></Data>";

        public static void Main()
        {
            try
            {
                typeof(DeviceLabelTests).GetMethod(Environment.GetEnvironmentVariable(JobVariable)).Invoke(new DeviceLabelTests(), null);
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.InnerException ?? ex);
                Environment.Exit(1);
            }
        }

        // true - тест на этой машине (он запущен на заглушке и прошёл); false - это запуск на заглушке, тело теста идёт дальше
        static bool OnHost([CallerMemberName] string job = "")
        {
            if (Environment.GetEnvironmentVariable(JobVariable) == job)
            {
                MainClass._continue = true;
                Global.printers = new List<Global.PrinterInfo>();
                Global.rand = new Random();
                Assert.True(Initialize.Start());
                return false;
            }
            string exe = new Uri(typeof(DeviceLabelTests).Assembly.CodeBase).LocalPath, root = Path.GetDirectoryName(exe);
            while (!File.Exists(Path.Combine(root, "stubs", "device.sh")))
                root = Path.GetDirectoryName(root);
            var info = new ProcessStartInfo("bash", $"\"{root}/stubs/device.sh\" -- \"{root}/stubs/printer.sh\" mono --debug \"{exe}\"")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables[JobVariable] = job;
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000) && process.ExitCode == 0, output + error.Result);
            }
            return true;
        }

        // настройки устройства в базе и то, что из них делает SettingsTools.FillSettings (как перед открытием документа в MainClass)
        static void Settings(Action<Setting> change)
        {
            var setting = DatabaseAccess.Database.SelectActiveSettings();
            change(setting);
            DatabaseAccess.Database.UpdateSettings(setting);
            Assert.True(SettingsTools.FillSettings(true, true));
        }

        // штрихкод товара (товар с именем name, шаблон этикетки xml)
        static Barcode AddBarcode(string name, string code, bool packet = false, string xml = Label)
        {
            var db = DatabaseAccess.Database;
            if (db.SelectItemByExtId(name) == null)
            {
                var item = db.CreateItem(name);
                item.PrinterName = name;
                db.AddItem(item);
            }
            var template = db.CreateTemplate("T" + code);
            template.Name = "T" + code;
            template.Xml = xml;
            db.AddTemplate(template);
            var barcode = db.CreateBarcode(code);
            barcode.ItemId = name;
            barcode.IdTemplate = template.ExtId;
            barcode.Packet = packet;
            barcode.PrintCount = 1;
            db.AddBarcode(barcode);
            return barcode;
        }

        // что дошло до принтера (и очистка для следующей этикетки)
        static string Printed()
        {
            string job = File.ReadAllText("/dev/usb/lp0");
            File.WriteAllText("/dev/usb/lp0", "");
            return job;
        }

        static List<DocHistory> History() =>
            DatabaseAccess.Database.SelectDocHistoryRecordsByDocId(Global.document, Global.docHistoryRecords, Global.setting);

        [Fact]
        public void PrintFillsTheLabelFromScannedItemAndWritesHistory()
        {
            if (OnHost()) return;
            AddBarcode("Сыр", "2000000000015");
            Settings(s => s.UseScales = false);
            DocumentTools.CreateDocument("*1");
            Assert.True(DocDetailTools.FillSingle("2000000000015"));
            Print.PrintDetail(1);
            Assert.True(string.IsNullOrEmpty(Global.ErrorMessage), Global.ErrorMessage);
            string label = Printed();
            Assert.Contains("^FDСыр^FS", label);
            Assert.Contains("^FD1^FS", label);
            Assert.Contains("^BCN,60^FD2000000000015^FS", label);
            Assert.Equal("2000000000015", History().Single().ItemBarcode);
            Assert.Equal(1, DatabaseAccess.Database.SelectDocDetailsByDocId(Global.document.ExtId).Single().Fact);
        }
    }
}
