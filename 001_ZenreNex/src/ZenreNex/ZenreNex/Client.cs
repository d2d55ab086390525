/*
 * Handles one request from a PSP device over an accepted TCP connection, then closes it. Messages
 * in both directions are a 4-byte BitConverter length followed by that many payload bytes. The
 * receiver answers each message with a 4-byte int: 1 for success, 0 for failure. The constructor
 * reads a message through ReadMsg, which calls ReadPacket once for the length and once for the
 * payload. It then decodes the payload as code page 1251, splits it on "{~}", runs the command
 * named by the first part, and returns a text answer through SendMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.IO;

namespace ZenreNex
{
    class Client
    {
        //Чтение пакета
        static bool ReadPacket(ref TcpClient client, ref NetworkStream stream, int len, out byte[] result, out string error)
        {
            //Создаем буфер и перемные
            result = new byte[0];
            // Collects exactly len bytes by polling client.Available, reading no more than is
            // still needed so that later bytes stay in the stream; a len of 0 skips the loop and
            // returns an empty array.
            byte[] resultTemp = new byte[1];
            List<byte> resultListByte = new List<byte>();
            // The default message stays in error on every false return; only success clears it.
            error = "Не удалось получить пакет от PSP!";

            // The 60-second limit counts from the start of this call and covers the whole packet,
            // not each single read.
            System.Diagnostics.Stopwatch SW = new System.Diagnostics.Stopwatch();
            SW.Start();

            try
            {
                int needLength = len;
                int readByte = 0;

                // Example: len 10 with 4 bytes available reads 4 and leaves needLength at 6; if 20
                // bytes then arrive, only 6 are read.
                while (needLength != 0)
                {
                    //Проверка таймаута
                    if (SW.ElapsedMilliseconds > 60000)
                    {
                        return false;
                    }
                    //Если что то есть
                    if (client.Available != 0)
                    {
                        readByte = client.Available;

                        if (readByte > needLength)
                        {
                            readByte = needLength;
                        }
                        //Чтение и добавление во временный лист
                        resultTemp = new byte[readByte];
                        stream.Read(resultTemp, 0, readByte);
                        resultListByte.AddRange(resultTemp);
                        needLength -= readByte;
                    }
                }

                if (resultListByte.Count != len)
                {
                    return false;
                }

                result = resultListByte.ToArray();
            }
            catch (Exception)
            {
                
                //Отправим команду об ошибке
                resultTemp = new byte[1];
                // On a read error a single zero byte is sent to the peer, and the whole packet is
                // read again by a recursive call that starts its own 60-second clock; if that
                // write fails, false is returned.
                try
                {
                    stream.Write(resultTemp, 0, 1);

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
        /// Reads one length-prefixed message and replies 0 if the length read fails, the length is
        /// negative or the payload read fails, or 1 once the whole payload has arrived; the 4-byte
        /// buffer allocated here only sets the size of the first read.
        /// </summary>
        static bool ReadMsg(ref TcpClient client, ref NetworkStream stream, out byte[] result, out string error)
        {
            result = new byte[4];
            error = "";
            byte[] finReply = BitConverter.GetBytes(0);


            if (!ReadPacket(ref client, ref stream, result.Length, out result, out error))
            {
                stream.Write(finReply, 0, finReply.Length);

                return false;
            }

            // The length uses the machine's BitConverter byte order, so both sides must agree on
            // it; a length of 0 yields an empty payload.
            int len = BitConverter.ToInt32(result, 0);

            if (len < 0 || !ReadPacket(ref client, ref stream, len, out result, out error))
            {
                stream.Write(finReply, 0, finReply.Length);

                return false;
            }

            finReply = BitConverter.GetBytes(1);
            stream.Write(finReply, 0, finReply.Length);

            return true;
        }
        /// <summary>
        /// Sending side of the same scheme: writes the 4-byte length and then the payload, and
        /// returns true only when the 4-byte reply decodes to 1; a closed connection (Read
        /// returning 0) or a 0 reply gives false.
        /// </summary>
        bool SendMsg(NetworkStream stream, byte[] msg)
        {

            int msgLen = msg.Length;
            byte[] buffer;

            buffer = BitConverter.GetBytes(msgLen);
            stream.Write(buffer, 0, buffer.Length);
            
            stream.Write(msg, 0, msgLen);


            buffer = new byte[4];

            if (stream.Read(buffer, 0, buffer.Length) == 0 || BitConverter.ToInt32(buffer, 0) != 1)
            {

                return false;
            }
            return true;
        }

        /// <summary>
        /// All work runs in the constructor on the per-connection thread, and the stream and client
        /// are closed on every path that returns normally.
        /// </summary>
        public Client(TcpClient client, SettingsServer settingsServer, ConnectorTo1c connector1c)
        {
            

            NetworkStream stream = client.GetStream();
            string error = "";
            byte[] buffer = new byte[1];

            if (!ReadMsg(ref client, ref stream, out buffer, out error))
            {
                stream.Close();
                client.Close();
                Logger.AddLog("Ошибка при получение пакета от PSP!", 1, false);
                return;
            }
            string[] sepstr = { "{~}" };

            // An empty payload splits into one empty element, so it reaches the final branch as an
            // unknown command.
            string cmd = System.Text.Encoding.GetEncoding(1251).GetString(buffer);
            string[] cmdArray = cmd.Split(sepstr, StringSplitOptions.None);

            // Each successful answer starts with "{OK}", and data such as the time or a document
            // id is appended directly after it.
            string answer = "{OK}";
            byte[] finReply;

            if (cmdArray.Length == 0)
            {
                Logger.AddLog("Ошибка в запросе:" + cmd, 1, false);
                answer = "Ошибка, см. лог на ПК";
            }
            else if (cmdArray[0] == "{getTime}")
            {
                // Twelve digits: month, day, hour in 24-hour form, minute, then the four-digit
                // year.
                answer += DateTime.Now.ToString("MMddHHmmyyyy");
            }
            else if (cmdArray[0] == "{sendBarcodeTo1C}")
            {
                string docId;
                // The connector is null when the 1C settings file failed to load; addMSG receives
                // the whole split request, command included, and supplies the document id on
                // success.
                if (connector1c == null || !connector1c.addMSG(cmdArray, out docId))
                {
                    answer = "Ошибка, см. лог на ПК";
                }
                else
                {
                    answer += docId;
                }
            }
            else if (cmdArray[0] == "{addRowInTxtData}") // {addRowInTxtData}{~}наимНомерТаре{~}строка
            {
                // The TxtData folder under the service directory is created before the argument
                // count is checked, so even a rejected request creates it.
                string pathTxt = settingsServer.appPath + "\\TxtData";

                if (!System.IO.Directory.Exists(pathTxt))
                {
                    System.IO.Directory.CreateDirectory(pathTxt);
                }

                // Exactly three parts are required: the command, a file name without extension,
                // and the line to append; any extra "{~}" inside the line breaks this count.
                if (cmdArray.Length != 3)
                {
                    Logger.AddLog("Для команды {addRowInTxtData}, неверный размер пакета, запрос:" + cmd, 1, false);
                    answer = "Ошибка, см. лог на ПК";
                }
                else if (cmdArray[1].IndexOfAny(new char[] { '\\', '/' }) >= 0)
                {
                    // Names containing a slash or backslash are refused, so the file name is
                    // joined directly onto the TxtData path.
                    Logger.AddLog("Для команды {addRowInTxtData}, имя файла не в папке TxtData, запрос:" + cmd, 1, false);
                    answer = "Ошибка, см. лог на ПК";
                }
                else
                {
                    // Example: "{addRowInTxtData}{~}A{~}x" appends "x" and a newline to
                    // TxtData\A.txt, creating the file if needed; the file is written in UTF-8
                    // although the request was decoded from 1251.
                    System.IO.File.AppendAllText(pathTxt + "\\" + cmdArray[1] + ".txt", cmdArray[2] + Environment.NewLine, System.Text.Encoding.UTF8);
                }

            }

            else
            {
                Logger.AddLog("Нет обработки команды " + cmdArray[0] + ", запрос:" + cmd, 1, false);
                answer = "Ошибка, см. лог на ПК";
            }



            finReply = System.Text.Encoding.GetEncoding(1251).GetBytes(answer);

            // A failed or unconfirmed send is only logged; the connection is closed either way.
            if (!SendMsg(stream, finReply))
            {
                Logger.AddLog("Ошибка при отправке пакета PSP!", 1, false);
            }

            stream.Close();
            client.Close();
        }
    }
}
