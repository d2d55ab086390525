/*
 * Serves one connected scanner over TCP for the life of the connection. The constructor itself
 * loops until the client disconnects or MainClass._continue turns false, so it blocks the calling
 * thread. readMsgFromScanner reads bytes until CR LF, decodes them with code page 1251 and splits
 * on "<D>" into a type and a code. Messages of type "AL" go to AddTotalBoxBarcode, and all others
 * go to AddBarcodeInList, except that a code equal to the previous one is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace BravaTro
{
    class Scanner
    {
        public Scanner(TcpClient Client)
        {
            // The one-second timeouts make an idle Read throw, and readMsgFromScanner turns that
            // into null, so the loop rechecks its conditions about once a second.
            Client.ReceiveTimeout = 1000;
            Client.SendTimeout = 1000;
            // Identifier used only to tag this connection's log lines.
            string tmpID = Guid.NewGuid().ToString();

            Global.logger.AddInfoFormat("Подключился сканер {0}", tmpID);
            try
            {
                string lastBarcode = "";
                
                NetworkStream stream = Client.GetStream();
                while (Client != null && Client.Connected && stream.CanRead && stream.CanWrite && MainClass._continue) //сканер читается, пока работает программа
                {
                    Global.logger.AddInfoFormat("Ждем пакет {0}", tmpID);
                    string[] msg = readMsgFromScanner(stream, tmpID);
                    if (msg == null)
                    {
                        Global.logger.AddInfoFormat("Прочитали пакет msg=null {0}", tmpID);
                        continue;
                    }
                    Global.logger.AddInfoFormat("Прочитали пакет msg[0] = {0} msg[1] = {1} {2}", msg[0], msg[1], tmpID);
                    // Only consecutive repeats are filtered: the sequence A, B, A passes all
                    // three. The comparison looks at the code alone, so the same code with a
                    // different type is also skipped.
                    if (lastBarcode == msg[1])
                    {
                        Global.logger.AddInfoFormat("Пропускаем lastBarcode == msg[1] {0}", tmpID);
                        continue;
                    }
                    lastBarcode = msg[1];

                    if (msg[0] == "AL")
                    {
                        Global.logger.AddInfoFormat("Добавляем как AL {0}", tmpID);
                        MainClass.egaisConveyor.AddTotalBoxBarcode(lastBarcode);
                        continue;
                    }
                    Global.logger.AddInfoFormat("Добавляем как QR или AM {0}", tmpID);
                    MainClass.egaisConveyor.AddBarcodeInList(msg);
                }
                
            }
            catch (Exception e)
            {
                Global.logger.AddErrorFormat("Крит ошибка при работе с сканером: {0}", e);
            }

            Global.logger.AddInfo("Отключился сканер.");

        }

        string[] delimiter = new string[]{"<D>" };
        /// <summary>
        /// Returns the trimmed type and code, or null on a read error, a disconnect or a wrong
        /// number of parts. For example, the bytes "QR&lt;D&gt;ABC" followed by CR LF give
        /// ["QR","ABC"].
        /// </summary>
        private string[] readMsgFromScanner(NetworkStream stream, string tmpID)
        {
            List<byte> bytes = new List<byte>();

            do
            {
                byte[] b = new byte[1];
                int res = 0;
                try
                {
                    // Any exception, including a receive timeout, returns null, and the bytes
                    // gathered so far are lost.
                    res = stream.Read(b, 0, b.Length); // Кидает исключение когда устройство отключается
                }
                catch (Exception e)
                {
                    return null;
                }

                if (res == 0)
                {
                    // Дисконект. Сокет не определяет разрыв соединения 
                    // при отсутствии попытки записи в него
                    // Создадим такую ситуацию принудительно
                    try
                    {
                        stream.Write(b, 0, b.Length);
                    }
                    catch (Exception e)
                    {
                        // If the write probe fails, the connected-scanner count is lowered by one.
                        // If the probe succeeds, reading simply continues.
                        MainClass.egaisConveyor.EditCountScannerConnect(-1);
                        return null;
                    }
                }
                else
                {
                    bytes.Add(b[0]);
                }
            }
            while (bytes.Count <= 1 || bytes[bytes.Count - 2] != 0x0D || bytes[bytes.Count - 1] != 0x0A);

            bytes.RemoveAt(bytes.Count - 1);
            bytes.RemoveAt(bytes.Count - 1);

            string s = Encoding.GetEncoding(1251).GetString(bytes.ToArray());

            // Empty parts are removed, so "<D>QR<D>ABC" still yields two parts, while "A<D>B<D>C"
            // yields three and is rejected.
            string[] lines = s.Split( delimiter, StringSplitOptions.RemoveEmptyEntries );

            if (lines.Length != 2)
            {
                Global.logger.AddWarningFormat("EgaisConveyor: Размер переданного пакета не 2, пакет - {0}", s);
                return null;
            }

            lines[0] = lines[0].Trim();
            lines[1] = lines[1].Trim();
            return lines;
        }

    }
}
