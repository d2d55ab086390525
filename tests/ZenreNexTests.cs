using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;
using ZenreNex;

namespace BravaTro.Tests
{
    // Сервер для PSP запускается так же, как его запускает служба (OnStart), и закрывается как в OnStop.
    public class ZenreNexServer : IDisposable
    {
        public readonly string appPath = Path.GetDirectoryName(typeof(ServerFromPSP).Assembly.Location);
        public readonly ServerFromPSP server;

        public ZenreNexServer()
        {
            // служба читает appPath\1CSettings.xml, appPath - папка сборки (у xunit теневая копия): без MONO_IOMAP
            // File.Exists ищет файл с '\' в имени, а XmlReader (путь как URI) - appPath/1CSettings.xml
            foreach (var path in new[] { Path.Combine(appPath, "1CSettings.xml"), appPath + "\\1CSettings.xml" })
                if (!File.Exists(path))
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "1CSettings.xml"), path);
            server = new ServerFromPSP();
        }

        public void Dispose() => server.ServerFromPSPClose();
    }

    [Collection("Port6011")]
    public class ZenreNexTests : IClassFixture<ZenreNexServer>
    {
        const string Error = "Ошибка, см. лог на ПК";
        readonly ZenreNexServer fixture;

        public ZenreNexTests(ZenreNexServer fixture) => this.fixture = fixture;

        // запрос устройства: [int32 длина][текст cp1251], подтверждение int32 1, ответ в том же виде
        static string Request(string text)
        {
            TcpClient client = null;
            for (int i = 0; client == null; i++) // поток сервера мог ещё не начать слушать порт
                try { client = new TcpClient("127.0.0.1", 6011); } catch (SocketException) when (i < 50) { Thread.Sleep(100); }
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new BinaryReader(stream);
                var msg = Encoding.GetEncoding(1251).GetBytes(text);
                stream.Write(BitConverter.GetBytes(msg.Length), 0, 4);
                stream.Write(msg, 0, msg.Length);
                Assert.Equal(1, reader.ReadInt32());
                var answer = reader.ReadBytes(reader.ReadInt32());
                stream.Write(BitConverter.GetBytes(1), 0, 4);
                return Encoding.GetEncoding(1251).GetString(answer);
            }
        }

        [Fact]
        public void GetTimeAnswersPcTime()
        {
            var answer = Request("{getTime}{~}PSP1");
            Assert.StartsWith("{OK}", answer);
            var time = DateTime.ParseExact(answer.Substring(4), "MMddHHmmyyyy", CultureInfo.InvariantCulture);
            Assert.True(Math.Abs((DateTime.Now - time).TotalMinutes) < 2);
            // длина запроса меньше нуля: отказ (int32 0), служба отвечает дальше
            using (var client = new TcpClient("127.0.0.1", 6011))
            {
                client.GetStream().ReadTimeout = 10000;
                client.GetStream().Write(BitConverter.GetBytes(-1), 0, 4);
                Assert.Equal(0, new BinaryReader(client.GetStream()).ReadInt32());
            }
            Assert.StartsWith("{OK}", Request("{getTime}{~}PSP1"));
        }

        [Fact]
        public void AddRowInTxtDataAppendsRow()
        {
            var file = fixture.appPath + "\\TxtData\\PSP1_TXT.txt";
            File.Delete(file);
            Assert.Equal("{OK}", Request("{addRowInTxtData}{~}PSP1_TXT{~}4600000000001;1,5"));
            Assert.Equal("{OK}", Request("{addRowInTxtData}{~}PSP1_TXT{~}Строка 2"));
            Assert.Equal("4600000000001;1,5" + Environment.NewLine + "Строка 2" + Environment.NewLine, File.ReadAllText(file));
            // имя файла - только в папке TxtData
            Assert.Equal(Error, Request("{addRowInTxtData}{~}/../PSP1_TXT{~}Строка 3"));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(fixture.appPath), "PSP1_TXT.txt")));
        }

        [Fact]
        public void AddRowInTxtDataWithoutRowIsError()
        {
            Assert.Equal(Error, Request("{addRowInTxtData}{~}PSP1_TXT"));
        }

        [Fact]
        public void SendBarcodeTo1CQueuesBarcode()
        {
            Assert.Equal("{OK}", Request("{sendBarcodeTo1C}{~}PSP1{~}4600000000001{~}"));
        }

        [Fact]
        public void SendBarcodeTo1COpenDocumentWithout1CIsError()
        {
            // пустой шк: документ создаётся сразу (createOnOpen), а соединения с 1С нет
            Assert.Equal(Error, Request("{sendBarcodeTo1C}{~}PSP1{~}{~}"));
        }

        [Fact]
        public void SettingsFileIsNotLockedWhileServiceRuns()
        {
            Assert.False(ValroDorTests.IsOpen(Path.Combine(fixture.appPath, "1CSettings.xml")));
        }

        [Fact]
        public void SendBarcodeTo1CWithoutDocIdIsError()
        {
            var settings = new SettingsServer();
            settings.settings1C.doc1CPSPList = new List<Doc1CPSP> { new Doc1CPSP { nameDoc = "ВыпускПродукции", namePSP = "PSP1", createOnOpen = true } };
            var connector = new ConnectorTo1c(settings);
            connector.stop();
            // запрос без поля ИД документа при соединении с 1С (connection задан): отказ, а не IndexOutOfRangeException в потоке очереди
            typeof(ConnectorTo1c).GetField("connection", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(connector, new object());
            var args = new object[] { new[] { "{sendBarcodeTo1C}", "PSP1", "4600000000001" }, null };
            Assert.False((bool)typeof(ConnectorTo1c).GetMethod("sendBarcodeTo1C", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(connector, args));
        }

        [Fact]
        public void StopWhileConnectorWaitsFor1CEndsThread()
        {
            var settings = new SettingsServer();
            settings.settings1C.doc1CPSPList = new List<Doc1CPSP>();
            var connector = new ConnectorTo1c(settings);
            Thread.Sleep(500); // 1С недоступна: поток ждёт 30 с до новой попытки
            connector.stop();
            // поток, вышедший из цикла штатно, возвращает runProc = true (его ждёт stop); ThreadInterruptedException уронил бы процесс службы
            Assert.True((bool)typeof(ConnectorTo1c).GetField("runProc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connector));
        }

        [Fact]
        public void UnknownRequestIsError()
        {
            Assert.Equal(Error, Request("{getPrice}{~}PSP1"));
        }
    }
}
