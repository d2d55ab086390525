using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BravaTro.Utils.Logging;
using NewControl;
using NewControl.Utils;
using ValroDor;
using Xunit;

namespace BravaTro.Tests
{
    // BravaTro на 127.0.0.1 с тестовой базой устройства (лицензия не нужна: запросы идут после её проверки)
    public class RemoteDevice : IDisposable
    {
        public readonly HttpServer Server;

        public RemoteDevice()
        {
            DatabaseAccess.Database = new DatabaseFactory().CreateDatabase(true);
            Global.setting = DatabaseAccess.Database.SelectActiveSettings();
            Global.Version = "BravaTro v1.0.0.0";
            HttpServer.Address = IPAddress.Loopback;
            HttpServer.Port = RemoteTests.FreePort();
            Server = new HttpServer();
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    // Удалённое управление: запросы DatabaseFactory (NewControl) к серверу BravaTro на 127.0.0.1
    [Collection("BravaTro device")]
    public class RemoteTests : IClassFixture<RemoteDevice>
    {
        const string Ip = "127.0.0.1";
        static int Port { get { return HttpServer.Port; } }
        readonly DatabaseFactory factory = new DatabaseFactory();

        public RemoteTests(RemoteDevice device)
        {
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // запрос так, как его шлёт ControlControl.SendRequest: ответ без размера
        static string RawRequest(string request)
        {
            using (var client = new TcpClient(Ip, Port))
            {
                var stream = client.GetStream();
                var bytes = Encoding.ASCII.GetBytes(request);
                stream.Write(bytes, 0, bytes.Length);
                return new StreamReader(stream, Encoding.GetEncoding(1251)).ReadToEnd();
            }
        }

        static Item NewItem(string name)
        {
            var item = DatabaseAccess.Database.CreateItem(Guid.NewGuid().ToString());
            item.PrinterName = name;
            return item;
        }

        [Fact]
        public void RemoteControlFormStaysEnabledOnWrongTimeout()
        {
            NewControlScreensTests.Ui(() =>
            {
                var form = new NewControl.Forms.RemoteControlForm("Линия 1", new IPEndPoint(IPAddress.Loopback, Port));
                form.Show();
                form.Controls.Find("pspTimeoutTextBox", true)[0].Text = "";
                Assert.ThrowsAny<Exception>(() => NewControlScreensTests.Call(form, "sendCommandsButton_Click", null, EventArgs.Empty));
                Assert.True(form.Enabled);
                form.Close(); // и закрывается
                Assert.True(form.IsDisposed);
            });
        }

        [Fact]
        public void StatusComesFromDevice()
        {
            var status = factory.GetStatus(Ip, Port);
            Assert.Equal(Global.setting.ExtId, status.ID);
            Assert.Equal(Global.setting.ProtonName, status.ProtonName);
            Assert.Equal("CLOSE", status.DocumentState);
            Assert.Equal(Port, status.Port);
        }

        [Fact]
        public void RenameChangesDeviceName()
        {
            // правка ячейки "Имя" в Управлении NewControl, как у пользователя: начало правки, ввод, конец правки
            NewControlScreensTests.Ui(() =>
            {
                var control = MainForm.controlControl;
                var status = new Status { ID = "", ProtonName = Global.setting.ProtonName, IP = Ip, Port = Port }; // запись без ID, как в settings.xml без него
                control.source.Add(status);
                control.FillTable();
                var grid = NewControlScreensTests.Grid(control);
                var cell = NewControlScreensTests.Cell(control, status.ID, 1);
                foreach (var name in new[] { "Линия упаковки", "" })
                {
                    grid.CurrentCell = cell;
                    grid.BeginEdit(true);
                    grid.EditingControl.Text = name;
                    grid.EndEdit();
                }
                control.source.Remove(status);
                Assert.Equal(new[] { "Имя изменено!", "Поле \"Имя\" не может быть пустым!" }, NewControlScreensTests.messages);
                Assert.Equal(("Линия упаковки", "Линия упаковки"), (cell.Value, status.ProtonName));
            });
            Assert.Equal("Линия упаковки", DatabaseAccess.Database.SelectActiveSettings().ProtonName);
        }

        [Fact]
        public void UpdateOfSilentDeviceEndsWithoutConfirmation()
        {
            // устройство принимает соединение и молчит: "Обновить ПО" ждёт подтверждения запроса даты 5 с (ответ через 20 с - только чтобы не зависнуть)
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            System.Threading.Tasks.Task.Delay(20000).ContinueWith(t => silent.AcceptTcpClient().GetStream().Write(new byte[] { 88, 88 }, 0, 2));
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "update_" + Guid.NewGuid().ToString("N"))).FullName;
            foreach (var file in new[] { "libMera.so", "libHexagonLabelPrinterDriver.so.3.3.1", "Mono.Data.Sqlite.dll", "BravaTro.exe", "ValroDor.dll" })
                File.WriteAllText(Path.Combine(dir, file), "x");
            NewControlScreensTests.Ui(() =>
            {
                var control = MainForm.controlControl;
                var status = new Status { ID = "silent", ProtonName = "Немое", IP = Ip, Port = ((IPEndPoint)silent.LocalEndpoint).Port };
                control.source.Add(status);
                control.FillTable();
                var grid = NewControlScreensTests.Grid(control);
                NewControlScreensTests.Call(grid, "OnCellMouseDown", new System.Windows.Forms.DataGridViewCellMouseEventArgs(1, NewControlScreensTests.Cell(control, "silent", 1).RowIndex, 0, 0,
                    new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Right, 1, 0, 0, 0)));
                NewControlScreensTests.OnCommonDialog(d => ((System.Windows.Forms.FolderBrowserDialog)d).SelectedPath = dir);
                var menu = (System.Windows.Forms.ContextMenuStrip)grid.ContextMenuStrip;
                NewControlScreensTests.Call(control, "contextMenuStrip1_ItemClicked", null, new System.Windows.Forms.ToolStripItemClickedEventArgs(menu.Items.Cast<System.Windows.Forms.ToolStripItem>().Single(x => x.Text == "Обновить ПО")));
                control.source.Remove(status);
                Assert.Equal(new[] { "Ошибка передачи файлов: Нет подтверждения команды от BravaTro" }, NewControlScreensTests.messages);
            });
        }

        [Fact]
        public void LogFileComesFromDevice()
        {
            Global.logger.AddSink(SinkType.File, Path.GetTempFileName(), Severity.Info, true);
            Global.logger.AddInfo("Запись для NewControl");
            Global.logger.FlushQueue();
            Assert.Contains("Запись для NewControl", factory.GetLogFromPrinter(Ip, Port));
        }

        [Fact]
        public void SettingsGoBackToDevice()
        {
            var settingsDb = factory.DownloadFromPrinter(Ip, Port, false);
            var setting = settingsDb.SelectActiveSettings();
            Assert.Equal(Global.setting.ExtId, setting.ExtId);
            setting.MaxWeight = 25;
            settingsDb.UpdateSettings(setting);
            factory.StartDeployToPrinter(settingsDb, Ip, Port);
            SpinWait.SpinUntil(() => factory.GetSocketStatus() == "OK" || factory.GetSocketStatus().StartsWith("Error:"), 30000);
            Assert.Equal("OK", factory.GetSocketStatus());
            Assert.Equal(25, DatabaseAccess.Database.SelectActiveSettings().MaxWeight);
        }

        [Fact]
        public void DatabaseDownloadsAndUploads()
        {
            DatabaseAccess.Database.AddItem(NewItem("Сыр"));
            factory.StartDownloadFromPrinter(Ip, Port, true);
            SpinWait.SpinUntil(() => factory.GetSocketStatus() == "Finish" || factory.GetSocketStatus().StartsWith("Error:"), 30000);
            var db = factory.GetDownloadDB();
            Assert.Contains(db.SelectItems(), x => x.PrinterName == "Сыр");

            db.AddItem(NewItem("Масло"));
            factory.StartDeployToPrinter(db, Ip, Port);
            SpinWait.SpinUntil(() => factory.GetSocketStatus() == "OK" || factory.GetSocketStatus().StartsWith("Error:"), 30000);
            Assert.Equal("OK", factory.GetSocketStatus());
            Assert.Contains(DatabaseAccess.Database.SelectItems(), x => x.PrinterName == "Масло");
        }

        [Fact]
        public void ClearDeletesChosenTables()
        {
            DatabaseAccess.Database.AddItem(NewItem("Хлеб"));
            factory.StartClearDB(Ip, Port, true, false, false, false, false, false, false, false);
            SpinWait.SpinUntil(() => factory.GetSocketStatus() == "OK" || factory.GetSocketStatus().StartsWith("Error:"), 30000);
            Assert.Equal("OK", factory.GetSocketStatus());
            Assert.Empty(DatabaseAccess.Database.SelectItems());
            Assert.NotNull(DatabaseAccess.Database.SelectActiveSettings());
        }

        [Fact]
        public void RemoteCommandRunsAsScanAndDisplayComesBack()
        {
            bool scanned = false;
            new Thread(() =>
            {
                // цикл сканирования устройства получает команду как строку сканера и показывает ошибку
                scanned = SpinWait.SpinUntil(() => MainClass.scannedString == "PrintNetConfig", 10000);
                DisplayTypes.ClearError();
                DisplayTypes.ShowError("Нет принтера", false);
            }).Start();
            // как RemoteControlForm: команды, ответ с размером, подтверждение int32 1
            var connection = new AsynchronousConnection(new IPEndPoint(IPAddress.Loopback, Port));
            Assert.True(connection.Connect(5000));
            connection.Send(Encoding.GetEncoding(1251).GetBytes("/commands:PrintNetConfig"), 5000);
            Assert.True(connection.Receive(15000));
            connection.Send(BitConverter.GetBytes(1), 1000);
            connection.Close(1000);
            var lines = connection.CommState.Buffer.ToString().Split(Convert.ToChar(0x1C));
            Assert.True(scanned);
            Assert.Equal(5, lines.Length);

            // устройство закрывает соединение, не ответив: приём - ошибка сразу, не по времени ожидания; отправка в закрытое - ошибка
            NewControlScreensTests.Ui(() => { }); // окна-сообщения соединения закрывает поток окон
            var device = new TcpListener(IPAddress.Loopback, 0);
            device.Start();
            connection = new AsynchronousConnection((IPEndPoint)device.LocalEndpoint);
            Assert.True(connection.Connect(5000));
            device.AcceptTcpClient().Close();
            var watch = System.Diagnostics.Stopwatch.StartNew();
            Assert.False(connection.Receive(10000));
            Assert.InRange(watch.ElapsedMilliseconds, 0, 5000);
            connection.Send(BitConverter.GetBytes(1), 1000);
            Thread.Sleep(200);
            Assert.False(connection.Send(BitConverter.GetBytes(1), 5000));
            connection.Close(1000);
        }

        [Fact]
        public void DateRequestBeforeUpdateAnsweredOK()
        {
            // date идёт в заглушку sudo (stubs/sudo только пишет её в журнал), как на заглушке устройства
            string path = Environment.GetEnvironmentVariable("PATH"), log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("SUDO_STUB_LOG", log);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(LineModesTests.root, "stubs") + ":" + path);
            try { Assert.Equal("OK", RawRequest("/update_firmware," + DateTime.Now.ToString("MMddHHmmyyyy"))); }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
            Assert.Contains("sudo date", File.ReadAllText(log));
            File.Delete(log);
            // программа закрывается, новую версию после "/end" запустит BravaTro_update
            Assert.Equal("CloseProgram", MainClass.scannedString);
        }

        [Fact]
        public void RequestToSilentDeviceGivesConnectionError()
        {
            int port = FreePort();
            Assert.ThrowsAny<Exception>(() => factory.GetStatus(Ip, port));
            Assert.Equal("Не удалось открыть соединение: 127.0.0.1:" + port, factory.GetError());
        }

        [Fact]
        public void RenameOfUnreachableDeviceShowsReason()
        {
            int port = FreePort();
            NewControlScreensTests.Ui(() =>
            {
                var control = MainForm.controlControl;
                var status = new Status { ID = "off", ProtonName = "Линия 2", IP = Ip, Port = port };
                control.source.Add(status);
                control.FillTable();
                var grid = NewControlScreensTests.Grid(control);
                grid.CurrentCell = NewControlScreensTests.Cell(control, "off", 1);
                grid.BeginEdit(true);
                grid.EditingControl.Text = "Линия 3";
                grid.EndEdit();
                control.source.Remove(status);
                Assert.Equal(new[] { "Не удалось переименовать BravaTro:\r\nНе удалось открыть соединение: 127.0.0.1:" + port }, NewControlScreensTests.messages);
            });
        }
    }
}
