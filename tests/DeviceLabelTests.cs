using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading;
using BravaTro.Utils;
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
                MethodInfo job = typeof(DeviceLabelTests).Assembly.GetTypes().Select(t => t.GetMethod(Environment.GetEnvironmentVariable(JobVariable))).First(m => m != null);
                job.Invoke(Activator.CreateInstance(job.DeclaringType), null); // тесты этого класса и LineModesTests
                Exit(0);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.InnerException ?? ex);
                Exit(1);
            }
        }

        // Environment.Exit под Mono иногда зависает, останавливая потоки программы (сокеты, дисплей): выход сразу
        [DllImport("libc")]
        static extern void _exit(int code);

        static void Exit(int code)
        {
            Console.Out.Flush();
            _exit(code);
        }

        // true - тест на этой машине (он запущен на заглушке и прошёл); false - это запуск на заглушке, тело теста идёт дальше
        static bool OnHost([CallerMemberName] string job = "") => OnHost(job, false);

        // line - режимы линии (LineModesTests): своя сеть линии stubs/line_net.sh и псевдотерминал, как на устройстве: без терминала
        // Console.ReadKey потока сканера MainClass под Mono не ждёт клавиш, строка потока растёт без конца, и сборка мусора
        // останавливает процесс десятки раз в секунду
        internal static bool OnHost(string job, bool line)
        {
            if (Environment.GetEnvironmentVariable(JobVariable) == job)
            {
                MainClass._continue = true;
                Global.printers = new List<Global.PrinterInfo>();
                Global.rand = new Random();
                Assert.True(Initialize.Start());
                return false;
            }
            string root = LineModesTests.root, stand = line ? $"--pty -- \"{root}/stubs/line_net.sh\"" : "--";
            var info = new ProcessStartInfo("bash", $"\"{root}/stubs/device.sh\" {stand} \"{root}/stubs/printer.sh\" mono --debug \"{LineModesTests.exe}\"")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables[JobVariable] = job;
            using (var process = Process.Start(info))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                if (!process.WaitForExit(line ? 300000 : 120000))
                    process.Kill(); // зависший запуск снимается, и тест падает
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, output.Result + error.Result);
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
            for (int i = 0; i < 100 && new FileInfo("/dev/usb/lp0").Length == 0; i++)
                Thread.Sleep(100); // RePrint не ждёт копирования задания
            string job = File.ReadAllText("/dev/usb/lp0");
            File.WriteAllText("/dev/usb/lp0", "");
            return job;
        }

        // строки дисплея, когда поток дисплея (Display.Job) их вывел
        static string Screen(Func<Display.DisplayState, string> lines, string expected)
        {
            for (int i = 0; i < 300 && lines(Display.CurrentState) != expected; i++)
                Thread.Sleep(100);
            return lines(Display.CurrentState);
        }

        static List<DocHistory> History() =>
            DatabaseAccess.Database.SelectDocHistoryRecordsByDocId(Global.document, Global.docHistoryRecords, Global.setting);

        // документ, товар, упаковка с открытым документом, как их делает MainClass (Print/+ печатает одну этикетку товара)
        static void OpenDocument(Action<Setting> change)
        {
            Settings(change);
            DocumentTools.CreateDocument("*1");
            Assert.True(Global.state.Document, Global.ErrorMessage);
        }

        [Fact]
        public void DocumentIsCreatedWithIdLabelAndReopenedById()
        {
            if (OnHost()) return;
            AddBarcode("Сыр", "2000000000015");
            OpenDocument(s => { s.UseScales = false; s.PrintDocumentIdWhenItIsCreated = true; });
            string id = Global.document.ExtId;
            Assert.Equal("1", Global.document.Number);
            Assert.Contains("^FD" + id + "^FS", Printed());
            DocumentTools.CloseDocument();
            Assert.False(Global.state.Document);
            DocumentTools.CreateDocument(id.Replace("-", ""));
            Assert.True(Global.state.Document, Global.ErrorMessage);
            Assert.Equal(id, Global.document.ExtId);
            DocumentTools.CloseDocument();
            DocumentTools.CreateDocument("нет такого");
            Assert.Equal("Ошибка: нет документа с таким ID", Global.ErrorMessage);
        }

        [Fact]
        public void ScannedItemIsShownAndUnknownBarcodeShowsError()
        {
            if (OnHost()) return;
            new Thread(Display.Job).Start();
            AddBarcode("Сыр", "2000000000015");
            OpenDocument(s => s.UseScales = false);
            Assert.True(DocDetailTools.FillSingle("2000000000015"));
            DisplayTypes.UpdateScreen();
            Assert.Equal("Сыр\n0/0/--", Screen(d => d.line1 + "\n" + d.line2, "Сыр\n0/0/--"));
            Assert.False(GetObject.GetItemObjectComplect("2000000000022", out _, out _, out _, out _));
            DisplayTypes.UpdateScreen();
            string error = "В БАЗЕ ДАННЫХ НЕТ ТОВАРА С ТАКИМ ШТРИХКОДОМ!";
            Assert.Equal(error, Screen(d => d.line3 + d.line4, error));
        }

        // цвет упаковки на дисплее (WHITE: красный gpio10 тоже горит) и эхо экрана очистки базы: после 80 знаков снова ":" во второй строке
        [Fact]
        public void DisplayShowsPacketWhiteAndRestartsClearEcho()
        {
            if (LineModesTests.OnHost()) return;
            new Thread(Display.Job).Start();
            AddPacket("Сыр", "4600000000008", 0, 5);
            OpenDocument(s => s.UseScales = false);
            Assert.True(DocDetailTools.FillPacket("4600000000008"));
            Assert.Equal("WHITE", Screen(d => d.Color, "WHITE"));
            Assert.Equal((byte)'1', File.ReadAllBytes("/sys/class/gpio/gpio10/value")[0]);
            DisplayTypes.ShowDBClear();
            LineModesTests.Until(() => Display.CurrentState.line4 != "");
            LineModesTests.Until(() => Display.CurrentState.line4 == "");
            Assert.Equal("", Display.CurrentState.line3);
        }

        [Fact]
        public void PrintFillsTheLabelFromScannedItemAndWritesHistory()
        {
            if (OnHost()) return;
            AddBarcode("Сыр", "2000000000015", xml: Label.Replace("</Formatting>", "<text fieldname=\"Date\" static=\"false\" " +
                "value=\"DocHistory.BestBefore{dd.MM.yyyy}\"/><text fieldname=\"Sum\" static=\"false\" value=\"[int]Item.BestBefore+T(1)*T(2)\"/></Formatting>"));
            var item = DatabaseAccess.Database.SelectItemByExtId("Сыр");
            item.BestBefore = 5;
            item.BestBeforeUnit = "DAY";
            DatabaseAccess.Database.UpdateItem(item);
            OpenDocument(s => { s.UseScales = false; s.PrintCopy = true; });
            Assert.True(DocDetailTools.FillSingle("2000000000015"));
            Print.PrintDetail(1);
            Assert.True(string.IsNullOrEmpty(Global.ErrorMessage), Global.ErrorMessage);
            string label = Printed();
            Assert.Contains("^FDСыр^FS", label);
            Assert.Contains("^FD1^FS", label);
            Assert.Contains("^BCN,60^FD2000000000015^FS", label);
            Assert.Contains("^FD" + DateTime.Now.AddDays(5).ToString("dd.MM.yyyy") + "^FS", label);
            Assert.Contains("^FD7^FS", label);
            Assert.Contains("^PQ1", label);
            Assert.True(DocDetailTools.FillSingle("2000000000015"));
            Print.PrintDetail(3); // *10 с печатью копий
            Assert.Contains("^PQ3", Printed());
            Assert.Equal(2, History().Count(h => h.ItemBarcode == "2000000000015"));
            Assert.Equal(2, DatabaseAccess.Database.SelectDocDetailsByDocId(Global.document.ExtId).Single().Fact);
            Settings(s => s.ProtonName = "SAVEMA(127.0.0.1)_NO_PRINT"); // сетевой принтер Savema не отвечает: этикетки нет
            Assert.True(DocDetailTools.FillSingle("2000000000015"));
            Print.PrintDetail(1);
            Assert.Equal("Не удалось подключиться к принтеру", Global.ErrorMessage);
            Assert.Equal(2, History().Count(h => h.ItemBarcode == "2000000000015"));
        }

        // часть штрихкода без значения (пустое поле товара, нет общего поля): ошибка называет поле
        [Fact]
        public void BarcodePartWithoutValueNamesTheField()
        {
            if (OnHost()) return;
            AddBarcode("Сыр", "2000000000022", xml: Label.Replace("Code128:DocHistory.ItemBarcode", "EAN 13:Item.F1"));
            AddBarcode("Сыр", "2000000000039", xml: Label.Replace("Code128:DocHistory.ItemBarcode", "GS1-128:GlobalField.G9"));
            OpenDocument(s => s.UseScales = false);
            foreach (var (code, error) in new[] { ("2000000000022", "Поле 1 не содержит значения."), ("2000000000039", "GlobalField.G9 не содержит значения.") })
            {
                Assert.True(DocDetailTools.FillSingle(code), Global.ErrorMessage);
                Print.PrintDetail(1);
                Assert.Equal(error, Global.ErrorMessage);
            }
        }

        const string WeightLabel = "<?xml version=\"1.0\"?><Data><Formatting Height=\"40\" Width=\"60\"><text fieldname=\"Name\" static=\"false\" " +
            "value=\"Item.PrinterName\"/><text fieldname=\"Weight\" static=\"false\" value=\"DocHistory.WeightBrutto\"/></Formatting><Labels/></Data>";

        // вес на заглушке весов (stubs/scale.py на /dev/ttyAMA0): "1.234" - стабильный, "1.234 U" - нет
        static void Scale(string weight) => File.WriteAllText("/home/scale.txt", weight);

        [Fact]
        public void WeightedLabelTakesScaleWeightWithinMinMax()
        {
            if (OnHost()) return;
            AddBarcode("Сыр", "2000000000015", xml: WeightLabel);
            var receiver = new TcpListener(IPAddress.Loopback, 6012); // получатель веса этикетки (SendWeightTo1C)
            receiver.Start();
            OpenDocument(s => { s.UseScales = true; s.MinWeight = 1; s.MaxWeight = 2; s.SendWeightTo1C = true; s.WeightReceiverIp = "127.0.0.1"; });
            Scale("2.500");
            Assert.True(DocDetailTools.FillSingle("2000000000015"));
            Print.PrintDetail(1);
            Assert.Equal("Вес больше максимального!", Global.ErrorMessage);
            Scale("0.500");
            Print.PrintDetail(1);
            Assert.Equal("Вес меньше минимального!", Global.ErrorMessage);
            Assert.Equal("", Printed());
            Scale("1.250");
            Global.ErrorMessage = "";
            Print.PrintDetail(1);
            Assert.True(string.IsNullOrEmpty(Global.ErrorMessage), Global.ErrorMessage);
            Assert.Contains(1.25, History().Select(h => h.WeightBrutto));
            Assert.Matches("\\^FD1[.,]250?\\^FS", Printed());
            var package = new BinaryReader(receiver.AcceptTcpClient().GetStream()).ReadBytes(14);
            Assert.Equal(Enumerable.Reverse(BitConverter.GetBytes(1.25)), package.Skip(6));
        }

        [Fact]
        public void PacketWeightRuleRefusesItemOverPacketMaximum()
        {
            if (OnHost()) return;
            AddBarcode("Сыр", "2000000000015", xml: WeightLabel);
            var packet = AddPacket("Сыр", "4600000000008", 0, 0);
            packet.CountRule = Barcode.ValueRule.Ignore;
            packet.WeightRule = Barcode.ValueRule.Rule;
            packet.MaxWeight = 2;
            DatabaseAccess.Database.UpdateBarcode(packet);
            OpenDocument(s => { s.UseScales = true; s.MaxWeight = 5; s.OneBarcode = true; });
            Assert.True(DocDetailTools.FillPacket("4600000000008"));
            Scale("1.500");
            Assert.True(DocDetailTools.FillSingle("2000000000015"));
            Print.PrintDetail(1);
            Assert.Equal(1.5, Global.packetDocHistoryRecord.WeightBrutto);
            Print.PrintDetail(1);
            Assert.Equal("Вес слишком велик для упаковки!", Global.ErrorMessage);
            Assert.Equal(1, Global.TotalCount);
        }

        [Fact]
        public void PrintOnStablePrintsWhenScaleWeightIsStable()
        {
            if (OnHost()) return;
            AddBarcode("Сыр", "2000000000015", xml: WeightLabel);
            Scale("0");
            OpenDocument(s => { s.UseScales = true; s.PrintOnStable = true; s.MaxWeight = 1; });
            new Thread(PrintOnStable.Print_on_stable).Start();
            Assert.True(DocDetailTools.FillSingle("2000000000015"));
            Thread.Sleep(1500);
            Scale("0.750 U");
            Thread.Sleep(1500);
            Assert.Equal("", Printed());
            Scale("0.750");
            for (int i = 0; i < 300 && History().Count == 0; i++)
                Thread.Sleep(100);
            Assert.Equal(0.75, History().Single().WeightBrutto);
            Assert.Contains("^FDСыр^FS", Printed());
        }

        const string PacketLabel = "<?xml version=\"1.0\"?><Data><Formatting Height=\"40\" Width=\"60\"><text fieldname=\"Name\" static=\"false\" " +
            "value=\"Item.PrinterName\"/><text fieldname=\"Count\" static=\"false\" value=\"TotalCount\"/></Formatting><Labels/></Data>";

        // упаковка товара name: штрихкод code, правило количества min..max
        static Barcode AddPacket(string name, string code, int min, int max)
        {
            var packet = AddBarcode(name, code, true, PacketLabel);
            packet.CountRule = Barcode.ValueRule.Rule;
            packet.MinPacketCount = min;
            packet.MaxPacketCount = max;
            DatabaseAccess.Database.UpdateBarcode(packet);
            return packet;
        }

        // ввод на запросы устройства (штрихкод этикетки, упаковки, значение поля) - как его передаёт удалённая команда
        static void Input(params string[] values)
        {
            RemoteCommand.TryParse("Input(" + string.Join(",", values) + ")", out Global.RemoteCmd);
            Global.ExecutingRemoteCommand = true;
        }

        [Fact]
        public void PacketLabelIsPrintedWhenPacketCountRuleIsMet()
        {
            if (OnHost()) return;
            AddBarcode("Сыр", "2000000000015");
            AddPacket("Сыр", "4600000000008", 2, 2);
            OpenDocument(s => { s.UseScales = false; s.OneBarcode = true; s.PrintPacketControl = true; });
            Assert.True(DocDetailTools.FillPacket("4600000000008"));
            Assert.True(DocDetailTools.FillSingle("2000000000015"));
            Print.PrintDetail(1);
            Assert.Contains("^FD2000000000015^FS", Printed());
            Global.currentCommand = "*3";
            Assert.True(Print.PrintPacketState());
            Assert.Contains("^FD1^FS", Printed());
            Print.PrintDetail(1);
            Assert.True(string.IsNullOrEmpty(Global.ErrorMessage), Global.ErrorMessage);
            Assert.Contains("^FD2^FS", Printed());
            var packet = History().Single(h => h.ExtId == h.PacketId && !h.BadDocDetail);
            Assert.Equal(2, History().Count(h => h.PacketId == packet.ExtId && h.ExtId != h.PacketId));
            Assert.Equal(0, Global.TotalCount);
            MarkDocDetail.Mark("DeleteDocDetail", true); // удаление последней этикетки снова открывает напечатанную упаковку
            Assert.Equal((packet.ExtId, 1), (Global.packetDocHistoryRecord.ExtId, Global.TotalCount));
            MarkDocDetail.Mark("DeleteDocDetail", true);
            Assert.Equal(0, Global.TotalCount);
        }

        [Fact]
        public void PacketModeParsesWeightEan13AndItf14IntoPacket()
        {
            if (OnHost()) return;
            AddBarcode("Сыр", "00123");
            AddBarcode("Сыр", "2000000000015");
            AddBarcode("Сыр", "02000000000015");
            AddPacket("Сыр", "4600000000008", 0, 5);
            OpenDocument(s => s.UseScales = false);
            Global.state.Parse = true; // CreatePacket, *9
            string ean13 = "2200123" + "01234" + Values.EAN13_check("220012301234");
            PacketMode.parseBarcode(ean13);
            Assert.True(Global.state.Packet, Global.ErrorMessage);
            string itf14 = "1200000000001" + Values.GetGTINCheckDigit("1200000000001");
            PacketMode.parseBarcode(itf14);
            PacketMode.parseBarcode("01" + "02000000000015" + "3302" + "001250"); // GS1-128: GTIN, вес брутто
            PacketMode.parseBarcode("01" + "02000000000015"); // GS1 omnidirectional
            Assert.Equal(4, Global.TotalCount);
            var packed = History().FindAll(h => h.PacketId == Global.packetDocHistoryRecord.ExtId && h.ExtId != h.PacketId);
            Assert.Equal(new[] { ean13, itf14, "01020000000000153302001250", "0102000000000015" }, packed.Select(h => h.PrinterBarcode));
            Assert.Equal(new[] { 12.34, 0, 12.5, 0 }, packed.Select(h => h.WeightBrutto)); // точность весов по умолчанию 2 знака
            PacketMode.parseBarcode("00" + "123456789012345675"); // SSCC без GTIN
            Assert.Equal("Нет 00 или 01 группы", Global.ErrorMessage);
            PacketMode.parseBarcode("4600000000008");
            Assert.Contains("^FD4^FS", Printed());
        }

        [Fact]
        public void AddToPacketMovesLabelAndRemovePacketEmptiesIt()
        {
            if (OnHost()) return;
            AddBarcode("Сыр", "2000000000015");
            AddPacket("Сыр", "4600000000008", 0, 1); // упаковка на одну этикетку
            OpenDocument(s => { s.UseScales = true; s.OneBarcode = true; s.UseCommonMaxWeight = true; s.MaxWeight = 2; }); // общий максимум и для упаковки
            Scale("1.500");
            Assert.True(DocDetailTools.FillSingle("2000000000015"));
            Print.PrintDetail(1);
            Assert.True(DocDetailTools.FillPacket("4600000000008"));
            Input("2000000000015", "000");
            AddToPacket.Add();
            Assert.True(string.IsNullOrEmpty(Global.ErrorMessage), Global.ErrorMessage);
            string packetId = Global.packetDocHistoryRecord.ExtId;
            Assert.Equal(packetId, History().Single(h => h.ItemBarcode == "2000000000015").PacketId);
            DeletePacket.RemovePacket();
            Assert.False(Global.state.Packet);
            Assert.Equal("", History().Single(h => h.ItemBarcode == "2000000000015").PacketId);
            Assert.DoesNotContain(History(), h => h.ExtId == packetId);
        }

        const string RandomLabel = "<?xml version=\"1.0\"?><Data><Formatting Height=\"40\" Width=\"60\"><text fieldname=\"Name\" static=\"false\" " +
            "value=\"Item.PrinterName\"/><barcode fieldname=\"Code\" static=\"false\" value=\"Code128:DocHistory.ItemBarcode,Random.6\"/></Formatting><Labels/></Data>";

        // печать count этикеток товара code (Print/+), штрихкоды этикеток
        static List<string> PrintLabels(string code, int count)
        {
            for (int i = 0; i < count; i++)
            {
                Assert.True(DocDetailTools.FillSingle(code), Global.ErrorMessage);
                Print.PrintDetail(1);
            }
            return History().FindAll(h => h.ItemBarcode == code).Select(h => h.PrinterBarcode).ToList();
        }

        [Fact]
        public void DeleteRejectAndDeleteLastMarkLabelsAndCountFactDown()
        {
            if (OnHost()) return;
            AddBarcode("Сыр", "2000000000015", xml: RandomLabel);
            OpenDocument(s => s.UseScales = false);
            var labels = PrintLabels("2000000000015", 3);
            Input(labels[0]);
            MarkDocDetail.Mark("DeleteDocDetail");
            Input(labels[1]);
            MarkDocDetail.Mark("Reject");
            MarkDocDetail.Mark("DeleteDocDetail", true);
            var history = History().OrderBy(h => labels.IndexOf(h.PrinterBarcode)).ToList();
            Assert.Equal(new[] { (true, false), (false, true), (true, false) }, history.Select(h => (h.BadDocDetail, h.Reject)));
            Assert.Equal(0, DatabaseAccess.Database.SelectDocDetailsByDocId(Global.document.ExtId).Single().Fact);
            Input(labels[0]);
            MarkDocDetail.Mark("Reject");
            Assert.Equal("Этикетка уже удалена!", Global.ErrorMessage);
            AddBarcode("Сыр", "2000000000022", xml: RandomLabel.Replace("Random.6", "Random.1")); // контроль уникальности: все 10 кодов
            Settings(s => s.UniqControl = true);
            Assert.Equal(10, PrintLabels("2000000000022", 10).Distinct().Count());
        }

        [Fact]
        public void RePrintPrintsLastOrScannedLabelAgain()
        {
            if (OnHost()) return;
            AddBarcode("Сыр", "2000000000015", xml: RandomLabel);
            OpenDocument(s => { s.UseScales = false; s.PrintLastLabel = true; });
            var labels = PrintLabels("2000000000015", 2);
            string last = Printed();
            RePrint.Reprint();
            Assert.Equal(last, Printed());
            Settings(s => s.PrintLastLabel = false);
            Input(labels[0]);
            RePrint.Reprint();
            Assert.Contains("^FD" + labels[0] + "^FS", Printed());
            Global.docHistoryRecords.ForEach(h => h.PrinterLabel = h.PrinterLabel.Replace("Quantity=\"1\"", "Quantity=\"0\"")); // ошибка драйвера
            Settings(s => s.PrintLastLabel = true);
            RePrint.Reprint();
            Assert.Equal("Неверное количество этикеток", Global.ErrorMessage);
        }

        [Fact]
        public void CloseDocumentPrintsPalletLabelOfItem()
        {
            if (OnHost()) return;
            AddBarcode("Сыр", "2000000000015");
            AddBarcode("Сыр", "PALLET1", true, PacketLabel);
            OpenDocument(s => { s.UseScales = false; s.OneBarcode = true; });
            PrintLabels("2000000000015", 2);
            var document = Global.document;
            DocumentTools.CloseDocument();
            Assert.True(string.IsNullOrEmpty(Global.ErrorMessage), Global.ErrorMessage);
            Assert.Contains("^FDСыр^FS\n^FO20,60^A0N,30,30^FD2^FS", Printed());
            Assert.Equal(1, DatabaseAccess.Database.SelectDocumentByExtId(document.ExtId).State);
            // MELSATIA: этикетка на варианты (штрихкоды поля F, другие штрихкоды убраны); шаблон без поля F - одна этикетка
            var pallet = DatabaseAccess.Database.SelectTemplateByExtId("TPALLET1");
            string variants = "\n^FO20,100^BCN,60^FDF:^FS\n^FO20,190^BCN,60^FDF:^FS";
            foreach (var (xml, fields) in new[] { (PacketLabel, ""), (PacketLabel.Replace("</Formatting>", "<barcode fieldname=\"Code\" static=\"true\" " +
                "value=\"X\"/><barcode fieldname=\"F\" static=\"true\" value=\"F:F1\"/><barcode fieldname=\"F\" static=\"true\" value=\"F:F1\"/></Formatting>"), variants) })
            {
                pallet.Xml = xml;
                DatabaseAccess.Database.UpdateTemplate(pallet);
                OpenDocument(s => { s.UseScales = false; s.OneBarcode = true; s.ProtonName = "MELSATIA"; });
                PrintLabels("2000000000015", 2);
                DocumentTools.CloseDocument();
                Assert.Contains("^FDСыр^FS\n^FO20,60^A0N,30,30^FD2^FS" + fields + "\n^PQ1", Printed());
            }
        }

        [Fact]
        public void CurrentPacketHistoryAndPalletLabelsArePrinted()
        {
            if (OnHost()) return;
            AddBarcode("Сыр", "2000000000015");
            AddPacket("Сыр", "4600000000008", 0, 5);
            AddBarcode("Сыр", "PALLET", true);
            var pallet = DatabaseAccess.Database.SelectTemplateByExtId("TPALLET");
            pallet.Name = "PALLET";
            DatabaseAccess.Database.UpdateTemplate(pallet);
            OpenDocument(s => { s.UseScales = false; s.OneBarcode = true; });
            Assert.True(GetObject.GetPacketIfAutoPacket("2000000000015"), Global.ErrorMessage); // AutoPackages: упаковка товара, кроме PALLET
            PrintLabels("2000000000015", 3);
            Assert.True(Print.PrintPacket(true), Global.ErrorMessage); // PrintCurrentPacket, *4
            string packetLabel = Printed();
            Assert.Contains("^FD3^FS", packetLabel);
            var packet = History().Single(h => h.ExtId == h.PacketId && !h.BadDocDetail);
            Assert.True(Print.PrintXml(packet.PrinterLabel), Global.ErrorMessage); // PrintAllPacketHistory, *34
            Assert.Equal(packetLabel, Printed());
            Assert.True(Print.PrintPalletTemplate(), Global.ErrorMessage); // PrintPallet, *35
            Assert.Contains("^FDСыр^FS", Printed());
        }

        // ниже - ветви главного цикла MainClass: MainClass.Main идёт в потоке на заглушке в сети линии, как в LineModesTests

        // команда, которая спрашивает значение на дисплее (DisplayTypes.ShowGetField), и ответ на запрос
        static void Answer(string command, string value)
        {
            MainClass.scannedString = command;
            LineModesTests.Until(() => DisplayTypes.needValueInsert);
            DisplayTypes.valueInsert = value;
        }

        // запуск MainClass.Main и документ; дальше дисплей уже запущен (Display.Job показал первый экран и не перекроет следующие)
        static void StartMain(Action<Setting> change)
        {
            LineModesTests.Settings("PSP1", change);
            LineModesTests.StartMain();
            LineModesTests.Until(() => Display.CurrentState.line1 != "");
            LineModesTests.OpenDocument();
        }

        // план по штрихкоду товара code в открытом документе
        static void Plan(string code, int plan) => DatabaseAccess.Database.AddDocDetail(new DocDetail
            { IdDoc = Global.document.ExtId, Plan = plan, Barcode = code, TemplateId = "T" + code, ExtId = Guid.NewGuid().ToString() });

        static int Fact(string code = "2000000000015") => DatabaseAccess.Database.SelectDocDetailsByDocId(Global.document.ExtId).Single(d => d.Barcode == code).Fact;

        [Fact]
        public void SecondItemIsRefusedAndCancelDropsSelectionAndEmptyPacket()
        {
            if (LineModesTests.OnHost()) return;
            AddBarcode("Сыр", "2000000000015");
            AddBarcode("Масло", "2000000000022");
            AddPacket("Сыр", "4600000000008", 0, 5);
            StartMain(s => { });
            foreach (string code in new[] { "4600000000008", "2000000000015", "2000000000022" })
                LineModesTests.Scan(code);
            Assert.Equal("ТОВАР УЖЕ ВЫБРАН!", Screen(d => d.line3 + d.line4, "ТОВАР УЖЕ ВЫБРАН!"));
            Assert.Equal("Сыр", Global.singleItem.ExtId);
            string packetId = Global.packetDocHistoryRecord.ExtId;
            LineModesTests.Scan("*5"); // Cancel: выбор товара и упаковки снят, пустая упаковка удалена
            Assert.Equal((false, false, null, null), (Global.state.DocDetail, Global.state.Packet, Global.singleItem, Global.packetDocHistoryRecord));
            Assert.DoesNotContain(History(), h => h.ExtId == packetId);
            LineModesTests.Scan("2000000000022");
            Assert.Equal("Масло", Global.singleItem.ExtId);
        }

        [Fact]
        public void ServiceDataPrintsAskedNumberOfLabelsOfSelectedItem()
        {
            if (LineModesTests.OnHost()) return;
            AddBarcode("Сыр", "2000000000015");
            StartMain(s => s.OneBarcode = true);
            LineModesTests.Scan("CreateServiseDataInDoc");
            Assert.Equal("ВЫБЕРИТЕ ТОВАР!", Screen(d => d.line3 + d.line4, "ВЫБЕРИТЕ ТОВАР!"));
            LineModesTests.Scan("2000000000015");
            Answer("CreateServiseDataInDoc", "3");
            LineModesTests.Until(() => Fact() == 3);
            Assert.Equal(3, History().Count);
            Assert.Contains("^FDСыр^FS", Printed());
        }

        [Fact]
        public void PacketSetCommandsFillPacketsUpToPlan()
        {
            if (LineModesTests.OnHost()) return;
            AddBarcode("Сыр", "2000000000015");
            AddPacket("Сыр", "4600000000008", 2, 2);
            StartMain(s => { s.OneBarcode = true; s.PrintPacketControl = true; });
            Plan("2000000000015", 6);
            LineModesTests.Scan("4600000000008");
            LineModesTests.Scan("2000000000015");
            Func<int> packets = () => History().Count(h => h.ExtId == h.PacketId && !h.BadDocDetail);
            LineModesTests.Scan("*31"); // упаковка: этикетки товара, пока не напечатана этикетка упаковки
            LineModesTests.Until(() => packets() == 1);
            Assert.Contains("^FD2^FS", Printed());
            LineModesTests.Scan("*33"); // то же без этикеток товара
            LineModesTests.Until(() => packets() == 2);
            Assert.Contains("^FD2^FS", Printed());
            LineModesTests.Scan("*32"); // товар до плана
            LineModesTests.Until(() => Fact() == 6);
            var items = History().FindAll(h => h.ExtId != h.PacketId);
            Assert.Equal((6, 2, 3), (items.Count, items.Count(h => h.PrinterLabel.Contains("Quantity=\"0\"")), packets()));
        }

        static readonly string FieldsLabel = Label.Replace("</Formatting>", "<text fieldname=\"F1\" static=\"false\" value=\"DocHistory.F1\"/>" +
            "<text fieldname=\"F2\" static=\"false\" value=\"DocHistory.F2\"/><text fieldname=\"F3\" static=\"false\" value=\"DocHistory.F3\"/></Formatting>");

        // режимы по имени устройства: код со сканера делится на поля этикетки; ПЕЧАТЬ_ печатает план товара при его выборе
        [Fact]
        public void DeviceNameModesPrintFieldsOfScannedCode()
        {
            if (LineModesTests.OnHost()) return;
            AddBarcode("Сыр", "2000000000015", xml: FieldsLabel);
            var item = DatabaseAccess.Database.SelectItemByExtId("Сыр");
            item.F1 = "6"; // MELSATIA: длина СН
            DatabaseAccess.Database.UpdateItem(item);
            AddBarcode("Сыр", "2000000000022");
            StartMain(s => { }); // OneBarcode выключен: после этикетки товар снят
            string qr = new string('1', 34), dataMatrix = new string('2', 68);
            foreach (var (device, scans, fields) in new[] { ("QUATAVEL", new[] { "123456000424600000000008" }, new[] { "123456", "00042", "4600000000008" }),
                ("MELSATIA", new[] { "K12.345678" }, new[] { "K12", "345678" }), ("EGAISV3", new[] { qr, dataMatrix }, new[] { qr, dataMatrix }) })
            {
                Global.setting.ProtonName = device;
                LineModesTests.Scan("2000000000015");
                foreach (string scan in scans)
                    LineModesTests.Scan(scan);
                string label = Printed();
                Assert.All(fields, f => Assert.Contains("^FD" + f + "^FS", label));
            }
            Global.setting.ProtonName = "ПЕЧАТЬ_";
            Plan("2000000000022", 2);
            LineModesTests.Scan("2000000000022");
            LineModesTests.Until(() => Fact("2000000000022") == 2 && !Global.state.DocDetail); // план напечатан, товар снят
            Assert.Contains("^FDСыр^FS", Printed());
            LineModesTests.Scan("*5"); // главный цикл работает дальше
        }
    }
}
