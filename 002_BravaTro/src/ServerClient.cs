/*
 * ConnectorToControl talks to a control server at Global.setting.IpToControl on TCP port 6011,
 * opening a new connection for each request. Requests are text fields joined by "{~}", starting
 * with a command tag and the ProtonName, encoded as Windows-1251. SendMsg sends a 4-byte length
 * and the body, then expects a 4-byte acknowledgment equal to 1. ReadMsg reads a length-prefixed
 * reply and answers with 1 on success or 0 on failure. A reply containing "{OK}" counts as
 * success, and that tag is removed to leave the payload. Failures return false or null and leave
 * text in lastError.
 */
using System;
using System.Net.Sockets;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace BravaTro
{   
    public class ConnectorToControl
    {
        /// <summary>
        /// Cleared at the start of each public call and set on each failure path, so it describes
        /// only the latest request.
        /// </summary>
        public string lastError;

        private string separatorRequest = "{~}";

        public ConnectorToControl()
        {

        }

        /// <summary>
        /// Every failure path returns null: a missing address, a failed send (response stays null)
        /// or a reply without "{OK}".
        /// </summary>
        public string getTime()
        {
            lastError = "";
            string response = null;

            if (Global.setting.IpToControl == null || Global.setting.IpToControl.Length == 0)
            {
                lastError = "Не указан ip адрес";
                return response;
            }

            string request = "{getTime}" + separatorRequest + Global.setting.ProtonName;
            if (!SendRequest(request, ref response))
            {
                return response;
            }

            if (!response.Contains("{OK}"))
            {
                return null;
            }

            response = response.Replace("{OK}", "");
            return response;
        }
        /// <summary>
        /// Builds name{pn}value pairs separated by {p}, turning values into text with default
        /// string conversion. The F entries are numbered from 1, so two entries become F1 and F2.
        /// </summary>
        public string addBarcodeIn1CObjToString(ValroDor.DocHistory docHistoryRecord)
        {
            string tab = "{p}";
            string equal = "{pn}";

            string result;
            result = "BadDocDetail" + equal + docHistoryRecord.BadDocDetail;
            result += tab + "BestBefore" + equal + docHistoryRecord.BestBefore;
            result += tab + "ExtId" + equal + docHistoryRecord.ExtId;
            result += tab + "IdDoc" + equal + docHistoryRecord.IdDoc;
            result += tab + "IdDocDetail" + equal + docHistoryRecord.IdDocDetail;
            result += tab + "IdItem" + equal + docHistoryRecord.IdItem;
            result += tab + "ItemBarcode" + equal + docHistoryRecord.ItemBarcode;
            result += tab + "Number" + equal + docHistoryRecord.Number;
            result += tab + "PacketId" + equal + docHistoryRecord.PacketId;
            result += tab + "Price" + equal + docHistoryRecord.Price;
            result += tab + "PrintDateTime" + equal + docHistoryRecord.PrintDateTime;
            result += tab + "PrinterBarcode" + equal + docHistoryRecord.PrinterBarcode;
            result += tab + "PrinterLabel" + equal + docHistoryRecord.PrinterLabel;
            result += tab + "Reject" + equal + docHistoryRecord.Reject;

            result += tab + "WeightBrutto" + equal + docHistoryRecord.WeightBrutto;
            result += tab + "WeightNetto" + equal + docHistoryRecord.WeightNetto;
            int i = 1;
            foreach (string f in docHistoryRecord.F)
            {
                result += tab + "F" + i + equal + f;
                i++;
            }

            return result;
        }

        /// <summary>
        /// The result screen is shown before any checks. docId is sent to the server and, on
        /// success, replaced by the reply payload after "{OK}" is removed.
        /// </summary>
        public bool addBarcodeIn1C(string barcode, ref string docId, ValroDor.DocHistory docHistoryRecord = null)
        {
            DisplayTypes.ShowSendIn1C(barcode);
            string response = null;
            lastError = "";

            if (Global.setting.IpToControl == null || Global.setting.IpToControl.Length == 0)//сервер
            {
                lastError = "Не указан ip адрес";
                return false;
            }

            string request = "{sendBarcodeTo1C}" + separatorRequest + Global.setting.ProtonName + separatorRequest + barcode + separatorRequest + docId;
            if (docHistoryRecord != null)
            {
                // The serialized history record, when given, travels as one extra field after
                // docId.
                request += separatorRequest + addBarcodeIn1CObjToString(docHistoryRecord);
            }
            if (!SendRequest(request, ref response))
            {
                return false;
            }

            if (!response.Contains("{OK}"))
            {
                // A non-OK reply text is kept as the error so the caller can display the server's
                // message.
                lastError = response;
                return false;
            }

            docId = response.Replace("{OK}", "");
            return true;
        }

        /// <summary>
        /// Success needs only "{OK}" in the reply; any payload is ignored.
        /// </summary>
        public bool addRowInTxtData(string rowData)
        {            
            string response = null;
            lastError = "";

            if (Global.setting.IpToControl == null || Global.setting.IpToControl.Length == 0)
            {
                lastError = "Не указан ip адрес";
                return false;
            }

            string request = "{addRowInTxtData}" + separatorRequest + Global.setting.ProtonName + separatorRequest + rowData;
            if (!SendRequest(request, ref response))
            {
                return false;
            }

            if (!response.Contains("{OK}"))
            {
                lastError = response;
                return false;
            }                        
            
            return true;
        }

        bool SendRequest(string request, ref string response)
        {
            TcpClient client = null;
            try
            {
                client = new TcpClient();
                // Connection waits at most 20 seconds; a timeout or an unconnected client reports
                // failure without throwing.
                if (!client.BeginConnect(Global.setting.IpToControl, 6011, null, null).AsyncWaitHandle.WaitOne(20 * 1000, true) || !client.Connected)
                {
                    lastError = "Не удалось открыть соединение: " 
                        + Global.setting.IpToControl + ":6011"; ;
                    return false;
                }

                byte[] msg = Encoding.GetEncoding(1251).GetBytes(request);
                
                NetworkStream stream = client.GetStream();
                if (!SendMsg(stream, msg))
                {
                    stream.Close();
                    client.Close();
                    lastError = "Не удалось отправить пакет: " 
                        + Global.setting.IpToControl + ":6011";
                    return false;
                }
                string error = "";
                if (!ReadMsg(ref client, ref stream, out msg, out error))
                {
                    stream.Close();
                    client.Close();
                    lastError = "Не удалось прочитать пакет: " 
                        + Global.setting.IpToControl + ":6011 " + error;
                    return false;
                }

                // Преобразуем строку из потока байтов в кодировке 1251
                response = Encoding.GetEncoding(1251).GetString(msg, 0, msg.Length);

                stream.Close();
                client.Close();
            }
            catch (ArgumentNullException e)
            {
                lastError = "Не удалось открыть соединение: "
                        + Global.setting.IpToControl + ":6011 " + Environment.NewLine + e.Message; 
                return false;
            }
            catch (SocketException e)
            {
                lastError = "Не удалось открыть соединение: "
                        + Global.setting.IpToControl + ":6011 " + Environment.NewLine + e.Message; 
                return false;
            }
            catch (Exception e)
            {
                lastError = "Не удалось открыть соединение: "
                        + Global.setting.IpToControl + ":6011 " + Environment.NewLine + e.Message; 
                return false;
            }
            finally
            {
                // Runs on every path, including after the explicit Close calls above.
                if (client != null)
                    client.Close(); //закрываем соединение и на путях ошибки
            }
            return true;
        }

        /// <summary>
        /// The length prefix uses BitConverter, so byte order follows the machine. The server must
        /// answer with a 4-byte value of 1; zero bytes read or any other value means failure.
        /// </summary>
        bool SendMsg(NetworkStream stream, byte[] msg)
        {
            int len = msg.Length;

            byte[] send_data = BitConverter.GetBytes(len);
            stream.Write(send_data, 0, send_data.Length);
            stream.Write(msg, 0, len);

            byte[] getData = new byte[4];

            if (stream.Read(getData, 0, getData.Length) == 0)
            {
                return false;
            }

            int ack = BitConverter.ToInt32(getData, 0);
            if (ack != 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Polls client.Available until exactly len bytes are gathered or one minute passes. Each
        /// read is capped at the remaining count so bytes of a following frame are not taken. A
        /// length of 0 succeeds at once with an empty array; a negative length fails. The error
        /// text stays set unless the read completes.
        /// </summary>
        static bool ReadPacket(ref TcpClient client, ref NetworkStream stream, int len, out byte[] result, out string error)
        {
            result = new byte[0];

            byte[] ack_t = new byte[1];
            error = "Не удалось получить пакет от PSP!";
            if (len < 0)
            {
                return false;
            }
            MemoryStream received = new MemoryStream();
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            try
            {
                int needRead = len;
                int read;
                while (needRead != 0)
                {
                    if (stopWatch.ElapsedMilliseconds > 1000 * 60 * 1)//нет ответа более 1 минут то соединение разорвано
                    {
                        return false;
                    }
                    if (client.Available != 0)
                    {
                        read = client.Available;
                        if (read > needRead)
                        {
                            read = needRead;
                        }
                        byte[] temp = new byte[read];
                        int got = stream.Read(temp, 0, read);
                        if (got <= 0)
                        {
                            return false;
                        }
                        received.Write(temp, 0, got);
                        needRead -= got;
                    }                    
                }
                int noRead = needRead;
                if (noRead != 0)
                {
                    return false;
                }
                result = received.ToArray();
            }
            catch (Exception)
            {
                // On an exception a single zero byte is written and the whole packet is read again
                // from the start, dropping bytes already received; a failure during that write
                // ends with false.
                ack_t = new byte[1];
                try
                {
                    stream.Write(ack_t, 0, 1);
                    return ReadPacket(ref client, ref stream, len, out result, out error);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            error = "";
            return true;
        }
        
        /// <summary>
        /// Reads a 4-byte length header and then the body of that length. Any failure sends a
        /// 4-byte 0 to the peer, and full success sends a 4-byte 1.
        /// </summary>
        static bool ReadMsg(ref TcpClient client, ref NetworkStream stream, out byte[] result, out string error)
        {
            result = new byte[4];
            error = "";

            byte[] ack = BitConverter.GetBytes(0);
            if (!ReadPacket(ref client, ref stream, result.Length, out result, out error))
            {
                stream.Write(ack, 0, ack.Length);
                return false;
            }
            int len = BitConverter.ToInt32(result, 0);
            if (len < 0)
            {
                error = "Некорректная длина пакета: " + len;
                stream.Write(ack, 0, ack.Length);
                return false;
            }

            if (!ReadPacket(ref client, ref stream, len, out result, out error))
            {
                stream.Write(ack, 0, ack.Length);
                return false;
            }

            ack = BitConverter.GetBytes(1);
            stream.Write(ack, 0, ack.Length);

            return true;
        }
    }
}
