using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Globalization;
using BravaTro.Utils;
using ValroDor;

namespace BravaTro
{
    /// <summary>
    /// Сервер удалённого управления BravaTro для NewControl (DatabaseFactory, RemoteControlForm, ControlControl).
    /// Запрос - строка в cp1251, поля через 0x1C; ответ - размер данных (int32), 0x0D0x0A и данные
    /// (ошибка - "Error:..."), клиент подтверждает получение числом int32 1.
    /// </summary>
    public class HttpServer
    {
        public static IPAddress Address = IPAddress.Any;    //адрес прослушки
        public static int Port = 6010;                      //порт BravaTro, программа обновления слушает Port + 1

        private static readonly Encoding encoding = Encoding.GetEncoding(1251);
        private static readonly char separator = Convert.ToChar(0x1C);
        private readonly object _lock = new object();
        private readonly TcpListener listener;
        private readonly Thread th_process;
        private bool run;

        public HttpServer()
        {
            listener = new TcpListener(Address, Port);
            listener.Start();
            run = true;
            th_process = new Thread(Process) { IsBackground = true };
            th_process.Start();
        }

        public void Stop()
        {
            run = false;
            listener.Stop();
            if (!th_process.Join(2000))
            {
                th_process.Abort();
            }
        }

        void Process()
        {
            while (run)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    break;                                  //сервер остановлен
                }
                new Thread(() => Answer(client)) { IsBackground = true }.Start(); //каждый запрос в своём потоке
            }
        }

        void Answer(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 30000;
                byte[] request = ReadRequest(client, stream);
                string text = encoding.GetString(request);
                string[] fields = text.Split(separator);
                Global.logger.AddDebugFormat("HttpServer request: {0}", fields[0]);

                if (text.StartsWith("/update_firmware,"))
                {
                    //запрос ControlControl.SendRequest перед обновлением: ответ без размера, "OK" или текст ошибки;
                    //после "OK" программа закрывается командой CloseProgram, новую версию запустит BravaTro_update после "/end"
                    string result = SetDateTime(text.Split(',')[1]);
                    byte[] answer = encoding.GetBytes(result);
                    stream.Write(answer, 0, answer.Length);
                    if (result == "OK")
                    {
                        MainClass.scannedString = "CloseProgram";
                    }
                    return;
                }

                byte[] data;
                if (fields[0].StartsWith("/commands:"))
                {
                    var parser = new CommandParser();
                    parser.Execute(parser.Parse(text));
                    data = parser.GetExecutionResult();
                }
                else
                {
                    switch (fields[0])
                    {
                        case "/status":
                            data = encoding.GetBytes(GetStatus().ToRawString());
                            break;
                        case "/rename":
                            Global.ChangeDeviceName(fields[1]);
                            DisplayTypes.UpdateScreen();
                            data = encoding.GetBytes("OK");
                            break;
                        case "/log":
                            data = Global.logger.GetRawLog();
                            break;
                        case "/download":
                            data = Download(2);
                            break;
                        case "/download_settings":
                            data = Download(3);
                            break;
                        case "/upload":
                            data = encoding.GetBytes(Upload(request));
                            break;
                        case "/clear_db":
                            data = encoding.GetBytes(ClearDB(fields.Skip(1).Select(x => Convert.ToBoolean(x)).ToArray()));
                            break;
                        default:
                            data = encoding.GetBytes("Error:Неизвестный запрос " + fields[0]);
                            break;
                    }
                }

                //размер данных, конец строки и данные одним пакетом (см. AsynchronousConnection.ReceiveCallback)
                var message = new byte[data.Length + 6];
                BitConverter.GetBytes(data.Length).CopyTo(message, 0);
                message[4] = 0x0D;
                message[5] = 0x0A;
                data.CopyTo(message, 6);
                stream.Write(message, 0, message.Length);

                var confirm = new byte[4];                  //ждём подтверждения (int32 1)
                stream.Read(confirm, 0, confirm.Length);
            }
            catch (Exception ex)
            {
                Global.logger.AddErrorFormat("HttpServer request error: {0}", ex);
            }
            finally
            {
                client.Close();
            }
        }

        //запрос приходит одной посылкой, выгрузка базы - "/upload", 0x1C, размер, 0x1C и база
        static byte[] ReadRequest(TcpClient client, NetworkStream stream)
        {
            var request = new MemoryStream();
            var buffer = new byte[4096];
            int read = stream.Read(buffer, 0, buffer.Length);
            request.Write(buffer, 0, read);
            while (read > 0 && client.Client.Poll(200000, SelectMode.SelectRead))
            {
                read = stream.Read(buffer, 0, buffer.Length);
                request.Write(buffer, 0, read);
            }

            byte[] data = request.ToArray();
            string[] fields = encoding.GetString(data, 0, Math.Min(data.Length, 64)).Split(separator);
            if (fields[0] == "/upload" && fields.Length > 2)
            {
                long length = encoding.GetByteCount(fields[0] + separator + fields[1] + separator) + Convert.ToInt64(fields[1]);
                while (request.Length < length && read > 0)
                {
                    read = stream.Read(buffer, 0, buffer.Length);
                    request.Write(buffer, 0, read);
                }
                data = request.ToArray();
            }
            return data;
        }

        static Status GetStatus()
        {
            var status = new Status
            {
                ID = Global.setting.ExtId,
                Version = Global.Version,
                DocumentState = Global.state.Document ? "OPEN" : "CLOSE",
                DocumentDate = Global.document != null ? Global.document.Date.ToString("dd.MM.yyyy HH:mm") : "",
                DocumentUser = Global.document != null ? Global.document.UserID : "",
                LastBarcode = Global.currentCommand,
                LastPrintTime = "",
                ProtonName = Global.setting.ProtonName
            };
            var records = Global.docHistoryRecords;
            if (records != null && records.Count > 0)
            {
                status.LastPrintTime = records[records.Count - 1].PrintDateTime.ToString("dd.MM.yyyy HH:mm:ss");
            }
            return status;
        }

        //установка времени как командой SetCurrentDateTime, дата в формате MMddHHmmyyyy (как у "date")
        static string SetDateTime(string date)
        {
            DateTime dateTime;
            if (!DateTime.TryParseExact(date.Trim(), "MMddHHmmyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
            {
                return "Неверный формат даты: " + date;
            }
            if (Global.SetCurrentDateTime(dateTime.ToString("ddMMyyyyHHmm")))
            {
                return "OK";
            }
            string error = Global.ErrorMessage;
            Global.ErrorMessage = "";
            return error;
        }

        //база для NewControl: 2 - вся база, 3 - настройки
        byte[] Download(int action)
        {
            lock (_lock)
            {
                new Upload_download(action);
                while (Upload_download.processing)
                {
                    Thread.Sleep(100);
                }
                if (!File.Exists(Upload_download.result))
                {
                    return encoding.GetBytes("Error:" + Upload_download.result);
                }
                byte[] data = File.ReadAllBytes(Upload_download.result);
                File.Delete(Upload_download.result);
                return data;
            }
        }

        //загрузка базы из NewControl в BravaTro
        string Upload(byte[] request)
        {
            string[] fields = encoding.GetString(request, 0, Math.Min(request.Length, 64)).Split(separator);
            int start = encoding.GetByteCount(fields[0] + separator + fields[1] + separator);
            lock (_lock)
            {
                string path = Path.GetTempFileName();
                using (var file = File.Create(path))
                {
                    file.Write(request, start, request.Length - start);
                }
                Upload_download.DB_path = path;
                new Upload_download(1);
                while (Upload_download.processing)
                {
                    Thread.Sleep(100);
                }
                if (Upload_download.result != "OK" && Upload_download.result != "REBOOT")
                {
                    return "Error:" + Upload_download.result;
                }
                return Upload_download.result;
            }
        }

        //очистка таблиц, выбранных в ClearForm, как командой ClearDB
        string ClearDB(bool[] tables)
        {
            if (Global.state.Document)
            {
                return "Error:Открыт документ.";
            }
            lock (_lock)
            {
                DisplayTypes.ShowDBClear();
                Database database = DatabaseAccess.Database;
                string error = "";
                string errors = "";
                if (tables[0] && !database.DeleteAllItems(out error)) errors += error;
                if (tables[1] && !database.DeleteAllTemplates(out error)) errors += error;
                if (tables[2] && !database.DeleteAllBarcodes(out error)) errors += error;
                if (tables[3] && !database.DeleteAllDocs(out error)) errors += error;
                if (tables[4] && !database.DeleteAllDocHistoryRecords(out error)) errors += error;
                if (tables[5] && !database.DeleteAllDocDetails(out error)) errors += error;
                if (tables[6] && !database.DeleteAllUsers(out error)) errors += error;
                if (tables[7] && !database.DeleteAllGlobalField(out error)) errors += error;
                DisplayTypes.UpdateScreen();
                return errors == "" ? "OK" : "Error:" + errors;
            }
        }
    }
}
