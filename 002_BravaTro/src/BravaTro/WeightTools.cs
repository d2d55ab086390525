using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using ValroDor;

namespace BravaTro
{
    /// <summary>
    /// Чтение веса с весового терминала, описанного записью Weighters:
    /// RS-232 на /dev/ttyAMA0 (скорость, чётность, биты из записи) или TCP/IP, если ComParity = "TCPIP~адрес~порт".
    /// Протоколы с ASCII-ответом: 1 - CAS (ENQ, ACK, DC1, кадр со статусом S/U), 2 - MT-SICS (SI), 16 - Ohaus (IP),
    /// остальные ASCII-терминалы CAS передают вес непрерывно строками "ST,GS,+  1.234kg".
    /// </summary>
    public static class WeightTools
    {
        public const string PortName = "/dev/ttyAMA0";     //порт весов (bluetooth pi3 отключается, чтобы освободить его)
        private const int Timeout = 1000;

        //двоичные протоколы (МЕРА, Штрих, CAS CL5000, МАССА-К, ТензоМ) не разбираются
        private static readonly string[] BinaryProtocols = { "3", "5", "6", "7", "9", "11", "15" };

        private static readonly object _lock = new object();
        private static Weighters _weighter;
        private static SerialPort _serial;
        private static TcpClient _tcp;
        private static Stream _stream;

        /// <summary>
        /// Подключение к весам. Без весов в настройках (UseScales) ничего не делает.
        /// </summary>
        public static void connectToWeight(Weighters weighter)
        {
            lock (_lock)
            {
                Disconnect();
                _weighter = weighter;

                if (Global.setting != null && !Global.setting.UseScales)
                    return;
                if (weighter == null)
                    throw new ArgumentException("Весы не выбраны в настройках");
                if (Array.IndexOf(BinaryProtocols, weighter.Protocol) != -1)
                    throw new NotSupportedException(string.Format("Протокол весов {0} ({1}) не поддерживается", weighter.Protocol, weighter.Name));

                if (weighter.ComParity != null && weighter.ComParity.StartsWith("TCPIP"))
                {
                    string[] address = weighter.ComParity.Split('~');
                    _tcp = new TcpClient();
                    if (!_tcp.ConnectAsync(address[1], Convert.ToInt32(address[2])).Wait(Timeout * 3))
                        throw new TimeoutException("Весы не отвечают по адресу " + address[1] + ":" + address[2]);
                    _stream = _tcp.GetStream();
                }
                else
                {
                    _serial = new SerialPort(PortName, weighter.ComSpeed, (Parity)Enum.Parse(typeof(Parity), weighter.ComParity ?? "None", true), weighter.ComDataBits,
                        weighter.ComStopBits == 2 ? StopBits.Two : weighter.ComStopBits == 1.5 ? StopBits.OnePointFive : StopBits.One);
                    _serial.Open();
                    _stream = _serial.BaseStream;
                }
                _stream.ReadTimeout = Timeout;
                Global.logger.AddInfoFormat("Connected to weighter {0}, protocol {1}", weighter.Name, weighter.Protocol);
            }
        }

        private static void Disconnect()
        {
            try
            {
                if (_serial != null)
                    _serial.Close();
                if (_tcp != null)
                    _tcp.Close();
            }
            catch (Exception ex)
            {
                Global.logger.AddErrorFormat("Weighter close error: {0}", ex);
            }
            _serial = null;
            _tcp = null;
            _stream = null;
        }

        /// <summary>
        /// Получение веса. status: 1 - вес стабилен, 0 - не стабилен, -1 - вес не получен.
        /// Если весы не используются, вес 0 и он стабилен.
        /// </summary>
        public static bool GetWeight(out double weight, out int status)
        {
            weight = 0;
            status = -1;

            if (!Global.setting.UseScales)
            {
                status = 1;
                return true;
            }

            lock (_lock)
            {
                try
                {
                    if (_stream == null)
                        connectToWeight(_weighter ?? Global.weighter);

                    string frame = Request(_weighter.Protocol);
                    if (ParseFrame(frame, _weighter.Precision, out weight, out status))
                        return true;

                    Global.logger.AddErrorFormat("Cannot parse weighter answer: {0}", frame);
                }
                catch (Exception ex)
                {
                    Global.logger.AddErrorFormat("Weighter read error: {0}", ex.Message);
                    Disconnect();
                }
            }

            Global.ErrorMessage = "Не удалось получить вес!";
            return false;
        }

        private static string Request(string protocol)
        {
            //старые данные непрерывной передачи не нужны
            if (_serial != null)
                _serial.DiscardInBuffer();
            else
                while (_tcp.Available > 0)
                    _stream.ReadByte();

            switch (protocol)
            {
                case "1":
                    Write(new byte[] { 0x05 });                      //ENQ
                    if (_stream.ReadByte() != 0x06)                  //ACK
                        throw new IOException("No ACK from weighter");
                    Write(new byte[] { 0x11 });                      //DC1
                    break;
                case "2":
                    Write(Encoding.ASCII.GetBytes("SI\r\n"));
                    break;
                case "16":
                    Write(Encoding.ASCII.GetBytes("IP\r\n"));
                    break;
            }

            return ReadFrame(protocol == "1");
        }

        private static void Write(byte[] data)
        {
            _stream.Write(data, 0, data.Length);
            _stream.Flush();
        }

        //строка до перевода строки с весом в ней; кадр CAS - байты от STX до ETX без контрольного BCC
        private static string ReadFrame(bool casFrame)
        {
            var sb = new StringBuilder();
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < Timeout * 2)
            {
                int b = _stream.ReadByte();
                if (b == -1)
                    throw new IOException("Weighter connection closed");
                if (casFrame && b == 0x02)
                    sb.Clear();
                else if (casFrame ? b == 0x03 : b == 0x0A)
                {
                    if (casFrame && sb.Length > 0)
                        sb.Length--;
                    if (Regex.IsMatch(sb.ToString(), @"\d"))
                        return sb.ToString();
                    sb.Clear();
                }
                else if (casFrame || b >= 0x20)
                    sb.Append((char)b);
            }
            throw new TimeoutException("No frame from weighter");
        }

        /// <summary>
        /// Разбор строки весов: знак и число (без точки - с Precision знаками после запятой),
        /// нестабильный вес - US, статус U, "S D" или "?"; перегрузка (OL) и ошибки SICS - вес не получен.
        /// </summary>
        public static bool ParseFrame(string frame, int precision, out double weight, out int status)
        {
            weight = 0;
            status = -1;
            string text = frame.Trim();
            Match m = Regex.Match(text, @"([-+]?)\s*(\d+(?:[.,]\d+)?)");
            if (!m.Success || text.Contains("OL") || Regex.IsMatch(text, @"^S [I+-]"))
                return false;

            string number = m.Groups[2].Value.Replace(',', '.');
            weight = double.Parse(number, System.Globalization.CultureInfo.InvariantCulture);
            if (!number.Contains("."))
                weight /= Math.Pow(10, precision);
            if (m.Groups[1].Value == "-")
                weight = -weight;

            bool unstable = text.StartsWith("U") || text.StartsWith("S D") || text.Contains("?");
            status = unstable ? 0 : 1;
            return true;
        }
    }
}
