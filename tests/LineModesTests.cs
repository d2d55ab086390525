using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ValroDor;
using Xunit;

// тесты идут по одному: программы устройства на заглушке делят статические Global, порты и процессор
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BravaTro.Tests
{
    // Режимы производственной линии BravaTro (002), которые MainClass включает по имени устройства (Setting.ProtonName).
    // Как в DeviceLabelTests, тело теста идёт в новом процессе этой сборки на заглушке устройства (stubs/device.sh, принтер
    // stubs/printer.sh) в своей сети линии (stubs/line_net.sh). MainClass.Main идёт в потоке этого процесса; лицензии нет,
    // поэтому документ открывает тест тем же DocumentTools.CreateDocument, что MainClass вызывает после проверки лицензии,
    // а строки сканера идут в MainClass.scannedString (как у ExecuteRemoteCommand).
    public class LineModesTests
    {
        internal static readonly string exe = new Uri(typeof(LineModesTests).Assembly.CodeBase).LocalPath, root = Root(Path.GetDirectoryName(exe));
        static string Root(string dir) => File.Exists(Path.Combine(dir, "stubs", "device.sh")) ? dir : Root(Path.GetDirectoryName(dir));

        // true - тест на этой машине (он запущен на заглушке и прошёл); false - это запуск на заглушке, тело теста идёт дальше
        internal static bool OnHost([CallerMemberName] string job = "") => DeviceLabelTests.OnHost(job, true);

        // товар name со штрихкодом товара code (и упаковкой на count штук packet); этикетки: имя товара (и количество в упаковке)
        internal static void Item(string name, string code, string packet = null, int count = 0, string f5 = null)
        {
            var db = DatabaseAccess.Database;
            var item = db.CreateItem(name);
            item.PrinterName = name;
            item.F5 = f5;
            db.AddItem(item);
            foreach (string c in new[] { code, packet }.Where(c => c != null))
            {
                var template = db.CreateTemplate("T" + c);
                template.Name = "T" + c;
                template.Xml = "<?xml version=\"1.0\"?><Data><Formatting Height=\"40\" Width=\"60\"><text fieldname=\"Name\" static=\"false\" " +
                    "value=\"Item.PrinterName\"/>" + (c == packet ? "<text fieldname=\"Count\" static=\"false\" value=\"TotalCount\"/>" : "") + "</Formatting><Labels/></Data>";
                db.AddTemplate(template);
                var barcode = db.CreateBarcode(c);
                barcode.ItemId = name;
                barcode.IdTemplate = template.ExtId;
                barcode.PrintCount = 1;
                barcode.Packet = c == packet;
                barcode.CountRule = Barcode.ValueRule.Rule;
                barcode.MinPacketCount = barcode.MaxPacketCount = count;
                db.AddBarcode(barcode);
            }
        }

        internal static void Settings(string device, Action<Setting> change) => Settings(DatabaseAccess.Database, device, change);

        static void Settings(Database db, string device, Action<Setting> change = null)
        {
            var setting = db.SelectActiveSettings();
            setting.ProtonName = device;
            setting.UseScales = false;
            change?.Invoke(setting);
            db.UpdateSettings(setting);
        }

        // запуск программы устройства; возвращается, когда главный цикл MainClass взял первую строку и поток дисплея
        // вывел её экран (после InitDisplay поток один раз вызывает UpdateScreen: позже он переписал бы экран теста)
        internal static void StartMain()
        {
            new Thread(() => MainClass.Main(new string[0])) { IsBackground = true }.Start();
            Scan("*11");
            Until(() => Display.CurrentState.line1 != "");
        }

        internal static void OpenDocument()
        {
            DocumentTools.CreateDocument("*1");
            Assert.True(Global.state.Document, Global.ErrorMessage);
        }

        // строка со сканера; ждёт, пока главный цикл её возьмёт и обработает
        internal static void Scan(string line)
        {
            MainClass.scannedString = line;
            Until(() => MainClass.scannedString == "");
            Thread.Sleep(1000);
        }

        internal static void Until(Func<bool> condition, int seconds = 90)
        {
            for (var sw = Stopwatch.StartNew(); !condition(); Thread.Sleep(100))
                Assert.True(sw.Elapsed.TotalSeconds < seconds, "не дождались");
        }

        internal static void Pin(int n, int value) => Process.Start("sh", $"-c \"echo {value} > /sys/class/gpio/gpio{n}/value\"").WaitForExit();

        static void Scale(string weight) => File.WriteAllText("/home/scale.txt", weight);

        static string Printed()
        {
            string job = File.ReadAllText("/dev/usb/lp0");
            File.WriteAllText("/dev/usb/lp0", "");
            return job;
        }

        static List<DocHistory> History() =>
            DatabaseAccess.Database.SelectDocHistoryRecordsByDocId(Global.document, Global.docHistoryRecords, Global.setting);

        [Fact]
        public void EgaisConveyorMatchesBottleCodesWithBoxAndShowsThem()
        {
            if (OnHost()) return;
            Item("Водка", "bottle", "BOX", 2);
            Settings("EGAIS", s => { s.UseScales = false; s.AutoPackages = true; s.PrintPacketControl = true; });
            Assert.True(SettingsTools.FillSettings(true, true));
            OpenDocument();
            // запуск EGAIS в MainClass.Main (документ открыт, АвтоУпаковка включена)
            Assert.True(GetObject.GetPacketIfAutoPacket("bottle"), Global.ErrorMessage);
            Assert.True(DocDetailTools.FillSingle("bottle"));
            MainClass.egaisConveyor = new EgaisConveyor();
            TcpClient qr = null, ma = null;
            Until(() => { try { qr = new TcpClient("127.0.0.1", 6099); ma = new TcpClient("127.0.0.1", 6099); return true; } catch (SocketException) { return false; } });
            Action<TcpClient, string> send = (c, s) => { byte[] b = Encoding.GetEncoding(1251).GetBytes(s + "\r\n"); c.GetStream().Write(b, 0, b.Length); };
            foreach (string n in new[] { "1", "2" })
            {
                Pin(14, 1); Thread.Sleep(300); Pin(14, 0); Thread.Sleep(300); // бутылка прошла датчик входа
                send(qr, "QR<D>qr" + n);
                send(ma, "MA<D>DM" + n); // буква D в коде - не разделитель <D>
                Thread.Sleep(1000);
                Pin(15, 1); Thread.Sleep(300); Pin(15, 0); // бутылка у датчика выхода
                Until(() => History().Count(h => h.F[0] == "qr" + n && h.F[1] == "DM" + n) == 1);
            }
            send(qr, "AL<D>qr1;10;20/qr2;30;40"); // сканер короба: коды бутылок и их места
            Until(() => new FileInfo("/dev/usb/lp0").Length > 0);
            Assert.Contains("^FDВодка^FS\n^FO20,60^A0N,30,30^FD2^FS", Printed());
            string page = new WebClient().DownloadString("http://10.99.0.1:9999/");
            Assert.Contains("<br>QR=qr1 DataMatrix=DM1 X=10 Y=20 Valid=True<br>QR=qr2 DataMatrix=DM2 X=30 Y=40 Valid=True", page);
            // второй короб, принтер снят: этикетка короба не печатается и ждёт повторной печати
            File.Delete("/dev/usb/lp0");
            foreach (string n in new[] { "3", "4" })
            {
                Pin(14, 1); Thread.Sleep(300); Pin(14, 0); Thread.Sleep(300);
                send(qr, "QR<D>qr" + n);
                send(ma, "MA<D>DM" + n);
                Thread.Sleep(1000);
                Pin(15, 1); Thread.Sleep(300); Pin(15, 0);
                Until(() => History().Count(h => h.F[0] == "qr" + n) == 1);
            }
            send(qr, "AL<D>qr3;10;20/qr4;30;40");
            Until(() => Global.NeedRePrintPacket);
            MainClass.egaisConveyor.Stop();
        }

        [Fact]
        public void QuantityCounterCountsPiecesByWeightUntilCancel()
        {
            if (OnHost()) return;
            Item("Гвозди", "2000000000015", f5: "0,25");
            Settings("Quantitycounter", s => s.UseScales = true);
            Scale("0");
            StartMain();
            OpenDocument();
            Scan("2000000000015");
            Until(() => Display.CurrentState.line1 == "Гвозди"); // экран товара: главный цикл закончил строку, счёт идёт
            var record = Global.singleDocHistoryRecord;
            Scale("1.000");
            Until(() => Display.CurrentState.line2 == "4");
            Assert.Equal(("Количество деталей:", "4"), (Display.CurrentState.line1, record.F[0]));
            Scan("*5");
            Until(() => !Global.QuantityCounter.Running);
            Thread.Sleep(2000); // шаг счёта, начатый до отмены
            Scale("1.500");
            Thread.Sleep(3000);
            Assert.Equal("4", record.F[0]);
            // снова товар: счёт идёт до закрытия документа (*2)
            Scan("2000000000015");
            Until(() => Global.singleDocHistoryRecord?.F[0] == "6");
            Scan("*2");
            Until(() => !Global.QuantityCounter.Running && !Global.state.Document);
        }

        [Fact]
        public void WeightOfPrintedLabelGoesToWeightReceiver()
        {
            if (OnHost()) return;
            var receiver = new TcpListener(IPAddress.Loopback, 6012);
            receiver.Start();
            Item("Сыр", "2000000000015");
            Settings("PSP1", s => { s.UseScales = true; s.PrintOnStable = true; s.MaxWeight = 2; s.SendWeightTo1C = true; s.WeightReceiverIp = "127.0.0.1"; });
            Scale("0");
            StartMain();
            OpenDocument();
            Scan("2000000000015");
            Until(() => Display.CurrentState.line3 == "Положите товар"); // печать по стабилизации видела 0
            Scale("1.500");
            var accept = receiver.AcceptTcpClientAsync();
            Assert.True(accept.Wait(30000));
            var package = new BinaryReader(accept.Result.GetStream()).ReadBytes(14);
            Assert.Equal(new byte[] { 0, 0, 0, 10, (byte)'O', (byte)'K' }.Concat(Enumerable.Reverse(BitConverter.GetBytes(1.5))), package);
        }

        [Fact]
        public void CognexCodeFromSerialPortPrintsLabel()
        {
            if (OnHost()) return;
            Item("Сыр", "2000000000015");
            Settings("COGNEX", s => s.UseScales = false);
            // медленная линия: код идёт дольше секунды окна чтения SerialPortReader и всё равно читается целым
            var camera = Process.Start(new ProcessStartInfo("python3", $"\"{root}/stubs/serial_peer.py\" /dev/ttyAMA0 0.2")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            Assert.Equal("ready", camera.StandardOutput.ReadLine());
            StartMain();
            OpenDocument();
            Scan("2000000000015");
            Until(() => Global.state.DocDetail);
            Printed();
            camera.StandardInput.WriteLine("0104600000000015");
            camera.StandardInput.Flush();
            Until(() => History().Count == 1);
            Assert.Contains("^FDСыр^FS", Printed());
            Assert.Equal("0104600000000015", Global.currentCommand);
        }

        // COGNEX без весов: порт камеры открыт с запуска, CloseProgram всё равно завершает программу
        [Fact]
        public void CognexDeviceEndsOnCloseProgram()
        {
            using (var device = new DeviceStartTests.Device(db => Settings(db, "COGNEX"), $"\"{root}/stubs/line_net.sh\" mono BravaTro.exe"))
                device.Finish();
        }

        // ZenreNex и получатель веса не запущены: запросы к ним не проходят, и их сокеты закрываются
        [Fact]
        public void FailedRequestsToZenreNexAndWeightReceiverCloseSockets()
        {
            if (OnHost()) return;
            Settings("PSP1", s => { s.IpToControl = "127.0.0.1"; s.WeightReceiverIp = "127.0.0.1"; });
            Assert.True(SettingsTools.FillSettings(true, true));
            int Sockets() => ValroDorTests.OpenFiles().Count(f => f.StartsWith("socket:"));
            int sockets = Sockets();
            Assert.Null(Global.connectorToControl.getTime());
            Global.WeightSender.Send(1.5);
            Assert.Equal("Не удалось отправить вес!", Global.ErrorMessage);
            Assert.Equal(sockets, Sockets());
        }
    }

    // СТРОНГ с UseConnectionTo1C: ZenreNex (ServerFromPSP, порт 6011) идёт в том же процессе на заглушке, в сети линии
    [Collection("Port6011")]
    public class StrongLineTests
    {
        [Fact]
        public void StrongScanGoesToZenreNexPulsesConveyorAndWaitsForPipeline()
        {
            if (LineModesTests.OnHost()) return;
            using (new ZenreNexServer())
            {
                LineModesTests.Item("Кирпич", "4600000000008");
                // 1С здесь нет: документ открывается без неё, а штрихкоды идут в 1С через ZenreNex (он ставит их в очередь)
                LineModesTests.Settings("PSP1 СТРОНГ", s => { s.UseScales = false; s.IpToControl = "127.0.0.1"; });
                LineModesTests.StartMain();
                LineModesTests.OpenDocument();
                Global.setting.UseConnectionTo1C = true;
                LineModesTests.Pin(15, 1); // конвейер занят
                MainClass.scannedString = "4600000000008";
                LineModesTests.Until(() => File.ReadAllText("/sys/class/gpio/gpio14/value").Trim() == "1");
                LineModesTests.Until(() => Display.CurrentState.line1 == "Ожидаем команду");
                Assert.True(Global.WaitingCommandFromPipeline);
                LineModesTests.Until(() => File.ReadAllText("/sys/class/gpio/gpio14/value").Trim() == "0");
                LineModesTests.Pin(15, 0); // конвейер закончил
                LineModesTests.Until(() => !Global.WaitingCommandFromPipeline);
            }
        }

        // UseConnectionToControl: время с ПК при запуске (date через sudo), строка каждой этикетки устройства _TXT - в TxtData ZenreNex
        [Fact]
        public void DeviceGetsTimeAndSendsRowsToZenreNex()
        {
            if (LineModesTests.OnHost()) return;
            using (var zenreNex = new ZenreNexServer())
            {
                string rows = zenreNex.appPath + "\\TxtData\\PSP1_TXT.txt";
                File.Delete(rows);
                LineModesTests.Item("Кирпич", "4600000000008");
                LineModesTests.Settings("PSP1_TXT", s => { s.UseConnectionToControl = true; s.IpToControl = "127.0.0.1"; });
                LineModesTests.StartMain();
                LineModesTests.Until(() => Regex.IsMatch(File.ReadAllText("/home/sudo.log"), @"sudo date \d{12}"));
                LineModesTests.OpenDocument();
                LineModesTests.Scan("4600000000008");
                LineModesTests.Scan("+");
                LineModesTests.Until(() => File.Exists(rows) && File.ReadAllText(rows).Length > 0);
            }
        }
    }
}
