using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ValroDor;
using Xunit;

namespace BravaTro.Tests
{
    // Программа устройства BravaTro (002): задания, которые запускает MainClass.
    // BravaTro.exe идёт на заглушке устройства stubs/device.sh (root, unshare) в своей сети stubs/line_net.sh (порт
    // HttpServer 6010 свой) под псевдотерминалом: строки вводятся
    // как со сканера, дисплей виден строками "N:текст"; флешка - временная папка, в .out/ после выхода копируются
    // журнал sudo, база, PSP_log и /etc/network/interfaces устройства. Лицензии нет.
    [Collection("Port6011")] // не вместе с BravaTro_update, который запускает свой BravaTro.exe (порт HttpServer 6010)
    public class DeviceStartTests
    {
        static readonly Lazy<string> Apps = new Lazy<string>(() =>
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "bravatro-apps")).FullName;
            foreach (string name in new[] { "BravaTro.exe", "ValroDor.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(dir, name), true);
            return dir;
        });

        internal sealed class Device : IDisposable
        {
            readonly Process process;
            readonly StringBuilder output = new StringBuilder();
            int mark;
            public readonly string Flash = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "bravatro-flash-" + Guid.NewGuid().ToString("N"))).FullName;

            public Device(Action<Database> prepareDb = null, string script = "mono BravaTro.exe")
            {
                if (prepareDb != null)
                {
                    var factory = new DatabaseFactory();
                    Database db = factory.CreateDatabase(true);
                    prepareDb(db);
                    factory.SaveToFile(db, Path.Combine(Flash, "prepared.sqlite"));
                    db.Close();
                    script = "mv /home/pi/Flash/prepared.sqlite /home/pi/sw_database.sqlite; " + script;
                }
                string root = AppDomain.CurrentDomain.BaseDirectory;
                while (!System.IO.File.Exists(Path.Combine(root, "stubs", "device.sh")))
                    root = Path.GetDirectoryName(root.TrimEnd('/'));
                script += "; mkdir -p /home/pi/Flash/.out; cp /home/sudo.log /home/pi/sw_database.sqlite /home/pi/apps/PSP_log /etc/network/interfaces /etc/dhcpcd.conf /home/pi/Flash/.out/";
                process = new Process
                {
                    StartInfo = new ProcessStartInfo("bash", $"{root}/stubs/device.sh --pty --flash {Flash} {Apps.Value} -- {root}/stubs/line_net.sh bash -c \"{script}\"")
                    {
                        UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                        StandardOutputEncoding = Encoding.UTF8
                    }
                };
                process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                try { Expect("0:Откройте документ!", 300); }
                catch { Dispose(); throw; }
            }

            public string Output { get { lock (output) return output.ToString(); } }

            // ждёт текст на консоли после прошлого найденного
            public void Expect(string text, int seconds = 120)
            {
                for (var sw = Stopwatch.StartNew(); sw.Elapsed.TotalSeconds < seconds; Thread.Sleep(100))
                {
                    int i = Output.IndexOf(text, mark, StringComparison.Ordinal);
                    if (i >= 0) { mark = i + text.Length; return; }
                }
                throw new Xunit.Sdk.XunitException($"Нет \"{text}\" на консоли:\n{Output}");
            }

            public void Type(string line)
            {
                Thread.Sleep(300);
                process.StandardInput.Write(line + "\r");
                process.StandardInput.Flush();
            }

            // CloseProgram (если нужно) и ожидание конца; файлы устройства из .out/
            public void Finish(bool close = true)
            {
                Thread.Sleep(1000); // прошлая строка уже взята главным циклом
                if (close) Type("CloseProgram");
                Assert.True(process.WaitForExit(180000), "BravaTro не завершилась:\n" + Output);
            }

            public string File(string name) => System.IO.File.ReadAllText(Path.Combine(Flash, ".out", name), Encoding.GetEncoding(1251));

            public T Read<T>(Func<Database, T> read)
            {
                Database db = new DatabaseFactory().OpenFromFile(Path.Combine(Flash, ".out", "sw_database.sqlite"));
                try { return read(db); } finally { db.Close(); }
            }

            public void Dispose()
            {
                if (!process.HasExited) process.Kill();
                Directory.Delete(Flash, true);
            }
        }

        [Fact]
        public void FormulaOfValueKeepsArithmeticPrecedence()
        {
            Assert.True(Values.Expression_Value("[double]T(2)+T(3)*T(4)", null, null, null, out string result, "F", false));
            Assert.Equal("14", result);
        }

        [Fact]
        public void StartCreatesDatabaseDrawsDisplayAndSecondStartReusesIt()
        {
            using (var device = new Device(script: "mono BravaTro.exe; mono BravaTro.exe"))
            {
                device.Expect("1:Всего документов:0");
                device.Type("CloseProgram");
                device.Expect("0:Откройте документ!");
                device.Finish();
                Assert.Single(device.File("sudo.log").Split('\n'), l => l.Contains("sudo chmod a+r+w /home/pi/sw_database.sqlite"));
                Assert.Contains("sudo echo 17", device.File("sudo.log")); // экспорт GPIO дисплея
                Assert.Equal(2, device.File("PSP_log").Split('\n').Count(l => l.Contains("ПО BravaTro успешно запущено")));
            }
        }

        [Fact]
        public void WithoutLicenceDocumentIsRefused()
        {
            using (var device = new Device(db => { var s = db.SelectActiveSettings(); s.CreateDocumentOnStart = true; db.UpdateSettings(s); }))
            {
                Assert.Contains("Нет лицензии!", device.Output);
                device.Type("DOC1");
                device.Expect("Не могу прочитать лицензию");
                device.Finish();
                Assert.Empty(device.Read(db => db.SelectDocuments()));
            }
        }

        [Fact]
        public void PrintNetConfigShowsNetwork()
        {
            using (var device = new Device())
            {
                device.Type("*11");
                device.Expect("1:DHCP:");
                device.Expect("3:МАС:");
                device.Finish();
                Assert.DoesNotContain("DHCP:10.99.0.1", device.Output); // адрес eth0 статический: в строке DHCP-сервера не IP устройства
            }
        }

        [Fact]
        public void ChangeProtonNameSavesNewName()
        {
            using (var device = new Device())
            {
                device.Type("*25");
                device.Expect("0:Введите новое имя устройства: ");
                device.Type("LINE7");
                device.Expect("0:Откройте документ!");
                device.Finish();
                Assert.Equal("LINE7", device.Read(db => db.SelectActiveSettings().ProtonName));
            }
        }

        [Fact]
        public void SetCurrentDateTimeReachesOnlySudo()
        {
            // второй запуск - sudo отказывает (false): date не выполняется, и это ошибка, а не успех
            using (var device = new Device(script: "mono BravaTro.exe; mkdir /home/nosudo; ln -s /bin/false /home/nosudo/sudo; PATH=/home/nosudo:/usr/bin:/bin mono BravaTro.exe"))
            {
                device.Type("*26");
                device.Expect("0:Введите дату в формате ДДММГГГГ ЧЧММ");
                device.Type("31122026 2359");
                device.Expect("0:Откройте документ!");
                device.Type("CloseProgram");
                device.Expect("0:Откройте документ!");
                device.Type("*26");
                device.Expect("0:Введите дату в формате ДДММГГГГ ЧЧММ");
                device.Type("31122026 2359");
                device.Expect("Не удалось установить дату и время.");
                device.Finish();
                Assert.Contains("sudo date 123123592026", device.File("sudo.log"));
            }
        }

        [Fact]
        public void ClearStaticIPReturnsToDhcp()
        {
            using (var device = new Device(db =>
            {
                var net = db.SelectNetworkConfigs()[0];
                net.EthernetType = "STATIC IP";
                net.IpAddress = new byte[] { 10, 0, 0, 5 };
                net.Mask = new byte[] { 255, 255, 0, 0 };
                net.SSID = "Цех"; net.WLanType = "WEP"; net.Pass = "12345";
                db.UpdateNetworkConfig(net);
            }, "mkdir /etc/wpa_supplicant; mono BravaTro.exe; cp /etc/wpa_supplicant/wpa_supplicant.conf /home/pi/Flash/"))
            {
                device.Type("*13");
                device.Finish();
                Assert.Equal("DHCP", device.Read(db => db.SelectNetworkConfigs()[0].EthernetType));
                Assert.Contains("iface eth0 inet dhcp", device.File("interfaces"));
                Assert.Contains("static ip_address=10.0.0.5/16", device.File("dhcpcd.conf")); // статический адрес при запуске (есть /dev/ttyS0), маска из настроек
                Assert.Contains("wep_key0=\"12345\"\nkey_mgmt=NONE", File.ReadAllText(Path.Combine(device.Flash, "wpa_supplicant.conf"))); // ключ WEP, не WPA
            }
        }

        [Fact]
        public void DownloadDBCopiesDatabaseToFlash()
        {
            // первый запуск - без флешки (её папка на месте, но не смонтирована): база не "сохраняется" в эту папку
            using (var device = new Device(script: "mkdir /home/usb; mount --move /home/pi/Flash /home/usb; mono BravaTro.exe; mount --move /home/usb /home/pi/Flash; mono BravaTro.exe"))
            {
                device.Type("*14");
                device.Expect("Флешка не обнаружена");
                device.Type("CloseProgram");
                device.Expect("0:Откройте документ!");
                device.Type("*14");
                device.Expect("0:БД сохранена на USB");
                device.Finish();
                Assert.Equal(new FileInfo(Path.Combine(device.Flash, ".out", "sw_database.sqlite")).Length, new FileInfo(Path.Combine(device.Flash, "sw_database.sqlite")).Length);
            }
        }

        [Fact]
        public void UploadDBMergesFlashDatabase()
        {
            using (var device = new Device())
            {
                var factory = new DatabaseFactory();
                Database flashDb = factory.CreateDatabase(true);
                var item = flashDb.CreateItem("I77");
                item.PrinterName = "Сыр";
                flashDb.AddItem(item);
                var net = flashDb.SelectNetworkConfigs()[0];
                net.SSID = "Цех"; // Wi-Fi, а папки /etc/wpa_supplicant на заглушке нет: настройка сети падает, следующая загрузка идёт
                flashDb.UpdateNetworkConfig(net);
                factory.SaveToFile(flashDb, Path.Combine(device.Flash, "sw_database.sqlite"));
                device.Type("*15");
                device.Expect("DirectoryNotFoundException", 240);
                net.SSID = null;
                flashDb.UpdateNetworkConfig(net);
                factory.SaveToFile(flashDb, Path.Combine(device.Flash, "sw_database.sqlite"));
                flashDb.Close();
                device.Type("*15");
                device.Expect("0:БД загружена с USB", 240);
                device.Finish();
                Assert.Equal("Сыр", device.Read(db => db.SelectItemByExtId("I77").PrinterName));
            }
        }

        [Fact]
        public void UploadDBWithEmptyFlashShowsError()
        {
            using (var device = new Device())
            {
                device.Type("*15");
                device.Expect("База данных на флешке не обнаружена");
                File.WriteAllText(Path.Combine(device.Flash, "sw_database.sqlite"), ""); // пустой файл вместо базы: ошибка, программа идёт дальше
                device.Type("*15");
                device.Expect("ERROR:Mono.Data.Sqlite.SqliteException");
                device.Finish();
            }
        }

        [Fact]
        public void ClearDBDeletesDocuments()
        {
            using (var device = new Device(db => { var doc = db.CreateDocument("D1"); doc.Number = "1"; doc.Date = DateTime.Now; db.AddDocument(doc); }))
            {
                device.Type("*16");
                device.Expect("0:Идет очистка...");
                device.Expect("1:Всего документов:0");
                device.Finish();
                Assert.Empty(device.Read(db => db.SelectDocuments()));
            }
        }

        [Fact]
        public void SetUserIDAcceptsOnlyUserFromDatabase()
        {
            using (var device = new Device(db =>
            {
                var s = db.SelectActiveSettings(); s.FindUseridInBd = true; db.UpdateSettings(s);
                var user = db.CreateUser("U1"); user.UserID = "4242"; user.Name = "Иванов"; db.AddUserID(user);
            }))
            {
                device.Type("*17");
                device.Expect("1:пользователя из БД!");
                device.Type("1111");
                device.Expect("Неправильный ID пользователя");
                device.Type("4242");
                device.Expect("0:Откройте документ!");
                device.Finish();
            }
        }

        [Fact]
        public void GlobalFieldKeyAsksForItsValue()
        {
            using (var device = new Device(db => { var f = db.CreateGlobalField("G1"); f.Name = "Партия"; f.KeyInput = "LOT"; f.Value = ""; db.AddGlobalField(f); }))
            {
                device.Type("LOT");
                device.Expect("0:Заполните поле");
                device.Expect("1:Партия");
                device.Type("A15");
                device.Expect("0:Откройте документ!");
                device.Finish();
                Assert.Equal("A15", device.Read(db => db.SelectGlobalFieldByExtId("G1").Value));
            }
        }

        [Fact]
        public void UpdateLeavesFlagForUpdaterAndEnds()
        {
            using (var device = new Device())
            {
                Directory.CreateDirectory(Path.Combine(device.Flash, "BravaTro"));
                device.Type("*12");
                device.Finish(close: false);
                Assert.True(File.Exists(Path.Combine(device.Flash, "BravaTro", "Update.txt")));
                Assert.DoesNotContain("Программа будет закрыта", device.File("PSP_log"));
            }
        }
    }
}
