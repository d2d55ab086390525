/*
 * Reads text lines from a serial port (9600 baud, 8 data bits, no parity, one stop bit) on a
 * background thread. While Global.state.DocDetail is set, each line is stored in
 * Global.currentCommand and passed on through Print.PrintDetail. Calling Open again switches ports
 * after stopping the running thread.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO.Ports;

namespace BravaTro
{
    public class SerialPortReader
    {
        SerialPort ComPort = new SerialPort();
        Thread dataRead;
        /// <summary>
        /// Cleared by Open to make the reading thread leave its loop before the port closes.
        /// </summary>
        bool continuedataRead;

        public SerialPortReader()
        {
            dataRead = new Thread(dataReadProcess);
            ComPort.BaudRate = 9600;
            ComPort.DataBits = 8;
            ComPort.StopBits = StopBits.One;
            ComPort.Parity = Parity.None;
            ComPort.ReadTimeout = 1000;
        }

        /// <summary>
        /// On reopen it clears continuedataRead, waits for the thread to finish, closes the port
        /// and creates a new Thread, since a finished Thread cannot be started again.
        /// </summary>
        public void Open(string portName)
        {
            if (ComPort.IsOpen)
            {
                continuedataRead = false;
                dataRead.Join();
                ComPort.Close();
                dataRead = new Thread(dataReadProcess);
            }
            ComPort.PortName = portName;
            ComPort.Open();
            continuedataRead = true;
            dataRead.Start();
        }

        /// <summary>
        /// Each outer pass collects one line: bytes are appended until CR or LF, or until 1 s
        /// passes with no new byte. Empty lines, such as the LF after a CR, are ignored, and lines
        /// that arrive while Global.state.DocDetail is false are dropped.
        /// </summary>
        private void dataReadProcess()
        {
            while (continuedataRead && MainClass._continue) //порт читается, пока работает программа
            {
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();
                byte[] buff = new byte[1];
                String str = "";
                do
                {
                    // Checks BytesToRead before ReadByte, so the read does not wait on the 1 s
                    // ReadTimeout.
                    if (ComPort.BytesToRead > 0)
                    {
                        buff[0] = (byte)ComPort.ReadByte();
                        if (buff[0] == 13 || buff[0] == 10)
                            break;
                        str += System.Text.Encoding.UTF8.GetString(buff);
                        stopWatch.Restart(); //код не режется концом окна: окно считается от последнего байта
                    }
                } while (stopWatch.ElapsedMilliseconds <= 1000);
                if (str != "" && Global.state.DocDetail)
                {
                    Global.currentCommand = str;
                    Print.PrintDetail(1, -1);
                }
            }
        }
    }
}
