#region

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

#endregion

namespace ValroDor
{
    // Запросы NewControl к BravaTro (сервер HttpServer на порту устройства):
    // запрос - строка в cp1251, поля через 0x1C; ответ - размер данных (int32), 0x0D0x0A и данные
    // (ошибка - строка "Error:..."); получение ответа клиент подтверждает числом int32 1.
    public partial class DatabaseFactory
    {
        private const int AnswerTimeout = 30000;
        private static readonly Encoding RequestEncoding = Encoding.GetEncoding(1251);
        private static readonly string Separator = Convert.ToChar(0x1C).ToString();

        private string error = "";
        private string socketStatus = "";
        private Database downloadDatabase;

        public string GetError()
        {
            return error;
        }

        public string GetSocketStatus()
        {
            return socketStatus;
        }

        public Database GetDownloadDB()
        {
            return downloadDatabase;
        }

        public Status GetStatus(string ip, int port)
        {
            string answer = RequestEncoding.GetString(Request(ip, port, "/status"));
            Status status = Status.Parse(answer);
            if (status == null)
            {
                error = "Неверный ответ BravaTro: " + answer;
                return null;
            }
            status.IP = ip;
            status.Port = port;
            return status;
        }

        public bool RenameProton(string ip, int port, string name)
        {
            string answer = RequestEncoding.GetString(Request(ip, port, "/rename" + Separator + name));
            if (answer != "OK")
            {
                error = answer;
            }
            return answer == "OK";
        }

        public string GetLogFromPrinter(string ip, int port)
        {
            string log = RequestEncoding.GetString(Request(ip, port, "/log"));
            if (String.IsNullOrEmpty(log))
            {
                error = "Лог-файл пуст";
            }
            return log;
        }

        // Перезагрузка через программу обновления BravaTro_update (порт устройства + 1): запрос "/reboot", ответ "OK"
        public bool RebootDevice(string ip, int port)
        {
            error = "";
            using (TcpClient client = Connect(ip, port))
            {
                NetworkStream stream = client.GetStream();
                byte[] request = Encoding.ASCII.GetBytes("/reboot");
                stream.Write(request, 0, request.Length);
                string answer = Encoding.ASCII.GetString(ReadBytes(stream, 2));
                if (answer != "OK")
                {
                    error = answer;
                }
                return answer == "OK";
            }
        }

        public Database DownloadFromPrinter(string ip, int port, bool fullDB)
        {
            byte[] data = Request(ip, port, fullDB ? "/download" : "/download_settings");
            string fileName = Path.GetTempFileName();
            File.WriteAllBytes(fileName, data);
            return OpenFromFile(fileName);
        }

        public void StartDownloadFromPrinter(string ip, int port, bool fullDB)
        {
            downloadDatabase = null;
            socketStatus = "Подключение";
            var thread = new Thread(() =>
                                        {
                                            try
                                            {
                                                socketStatus = "Получение базы";
                                                downloadDatabase = DownloadFromPrinter(ip, port, fullDB);
                                                socketStatus = "Finish";
                                            }
                                            catch (Exception e)
                                            {
                                                if (String.IsNullOrEmpty(error))
                                                {
                                                    error = e.Message;
                                                }
                                                socketStatus = "Error:" + error;
                                            }
                                        }) {IsBackground = true};
            thread.Start();
        }

        public void StartDeployToPrinter(Database database, string ip, int port)
        {
            socketStatus = "Подключение";
            var thread = new Thread(DeployToPrinter) {IsBackground = true};
            thread.Start(new Data {database = database, ipAddress = ip, Port = port});
        }

        private void DeployToPrinter(object parameters)
        {
            var data = (Data) parameters;
            try
            {
                string fileName = new SqliteConnectionStringBuilder(data.database.Connection.ConnectionString).DataSource;
                byte[] db;
                using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    db = new byte[stream.Length];
                    stream.Read(db, 0, db.Length);
                }
                byte[] header = RequestEncoding.GetBytes("/upload" + Separator + db.Length + Separator);
                var request = new byte[header.Length + db.Length];
                header.CopyTo(request, 0);
                db.CopyTo(request, header.Length);
                socketStatus = "Передача базы";
                socketStatus = RequestEncoding.GetString(Request(data.ipAddress, data.Port, request));
            }
            catch (Exception e)
            {
                if (String.IsNullOrEmpty(error))
                {
                    error = e.Message;
                }
                socketStatus = "Error:" + error;
            }
        }

        public void StartClearDB(string ip, int port, bool items, bool templates, bool barcodes, bool documents,
                                 bool docHistory, bool docDetails, bool users, bool globalFields)
        {
            socketStatus = "Подключение";
            var thread = new Thread(ClearDB) {IsBackground = true};
            thread.Start(new ClearParametrs
                             {
                                 ipAddress = ip,
                                 Port = port,
                                 Parameters = new[] {items, templates, barcodes, documents, docHistory, docDetails, users, globalFields}
                             });
        }

        private void ClearDB(object parameters)
        {
            var clear = (ClearParametrs) parameters;
            try
            {
                string request = "/clear_db";
                foreach (bool parameter in clear.Parameters)
                {
                    request += Separator + parameter;
                }
                socketStatus = RequestEncoding.GetString(Request(clear.ipAddress, clear.Port, request));
            }
            catch (Exception e)
            {
                if (String.IsNullOrEmpty(error))
                {
                    error = e.Message;
                }
                socketStatus = "Error:" + error;
            }
        }

        private byte[] Request(string ip, int port, string request)
        {
            return Request(ip, port, RequestEncoding.GetBytes(request));
        }

        private byte[] Request(string ip, int port, byte[] request)
        {
            error = "";
            using (TcpClient client = Connect(ip, port))
            {
                NetworkStream stream = client.GetStream();
                stream.Write(request, 0, request.Length);
                int size = BitConverter.ToInt32(ReadBytes(stream, 4), 0);
                byte[] answer = ReadBytes(stream, size + 2);
                stream.Write(BitConverter.GetBytes(1), 0, 4);

                var data = new byte[size];
                Array.Copy(answer, 2, data, 0, size);
                if (RequestEncoding.GetString(data).StartsWith("Error:"))
                {
                    error = RequestEncoding.GetString(data).Substring("Error:".Length);
                    throw new Exception(error);
                }
                return data;
            }
        }

        private TcpClient Connect(string ip, int port)
        {
            var client = new TcpClient {ReceiveTimeout = AnswerTimeout, SendTimeout = AnswerTimeout};
            try
            {
                client.Connect(IPAddress.Parse(ip), port);
            }
            catch (Exception)
            {
                client.Close();
                error = "Не удалось открыть соединение: " + ip + ":" + port;
                throw new Exception(error);
            }
            return client;
        }

        private byte[] ReadBytes(NetworkStream stream, int count)
        {
            var buffer = new byte[count];
            int offset = 0;
            try
            {
                while (offset < count)
                {
                    int read = stream.Read(buffer, offset, count - offset);
                    if (read == 0)
                    {
                        break;
                    }
                    offset += read;
                }
            }
            catch (IOException)
            {
            }
            if (offset < count)
            {
                error = "Нет ответа от BravaTro";
                throw new Exception(error);
            }
            return buffer;
        }
    }
}
