/*
 * Polls two input pins, 14 for MotionSensorIn and 15 for MotionSensorOut, each on its own thread,
 * and passes each finished pulse to MainClass.egaisConveyor. A pulse on pin 14 adds an empty cell.
 * A pulse on pin 15 takes the oldest cell and stores it, or shows an error with a beep when that
 * cell lacks a full pair of codes. Start exports the pins and sets them as inputs before starting
 * the threads.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace BravaTro
{
    class MotionSensor
    {
        string pinIN = "14";
        string pinOut = "15";

        Thread Thread_MotionSensorIn;
        Thread Thread_MotionSensorOut;
        bool run;

        /// <summary>
        /// Opens the value file fresh for each read and returns 1 only when its first byte is ASCII
        /// '1', otherwise 0.
        /// </summary>
        int pinReadValue(string numPin)
        {
            FileStream fs = new FileStream("/sys/class/gpio/gpio" + numPin + "/value", FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] buff = new byte[1];
            fs.Read(buff, 0, 1);
            int val = 0;
            if (buff[0] == 49)
                val = 1;
            fs.Close();
            return val;
        }

        /// <summary>
        /// Blocks until a pulse ends. More than 5 consecutive high readings (about 60 ms at the 10
        /// ms poll) arm it, and the next low reading returns. Shorter high runs are reset by any
        /// low reading: 1,1,1,1,1,1,0 returns on the 0, while 1,1,1,0 keeps waiting. The Sleep here
        /// is where Stop's Interrupt arrives.
        /// </summary>
        void readChangePin(string numPin)
        {
            int changeStatus = -1;
            int countOne = 0;
            while (true)
            {
                int pinValue = pinReadValue(numPin);
                if (pinValue == 1)
                    countOne++;
                else if (pinValue == 0)
                {
                    countOne = 0;
                    if (changeStatus == 0)
                        return;
                }
                if (countOne > 5)
                    changeStatus = 0;
                Thread.Sleep(10);
            }
        }

        void MotionSensorIn()
        {
            try //Stop() прерывает ожидание потока
            {
            while (run)
            {
                readChangePin(pinIN);
                Global.logger.AddInfoFormat("MotionSensorIn {0}", DateTime.Now);
                // Each finished pulse on pin 14 appends one empty cell at the tail.
                MainClass.egaisConveyor.AddCellFromAlcoBarcode();
            }
            }
            catch (ThreadInterruptedException) { }
        }

        void MotionSensorOut()
        {
            try //Stop() прерывает ожидание потока
            {
            while (run)
            {
                readChangePin(pinOut);
                Global.logger.AddInfoFormat("MotionSensorOut {0}", DateTime.Now);
                CodeState codeState = new CodeState();
                // An empty list and an incomplete head cell both lead to the error; the head cell
                // is dropped either way.
                if (!MainClass.egaisConveyor.CheckFirstCellAlcoBarcode(out codeState))
                {
                    DisplayTypes.ShowError("Сталкиватель", true);
                    DisplayTypes.ClearError();
                    continue;
                }
                MainClass.egaisConveyor.AddCodeStateInListDataBase(codeState);
            }
            }
            catch (ThreadInterruptedException) { }
        }

        /// <summary>
        /// Exports each pin and sets it as an input through sudo shells without waiting for them,
        /// pausing 500 ms after each export before setting its direction, then starts both polling
        /// threads.
        /// </summary>
        public void Start()
        {
            string comm;
            string arg;

            comm = "echo " + pinOut + " > /sys/class/gpio/export";
            arg = string.Format("-c \"sudo {0}\"", comm);
            Process.Start("sh", arg);
            Thread.Sleep(500);
            comm = "echo in > /sys/class/gpio/gpio" + pinOut + "/direction";
            arg = string.Format("-c \"sudo {0}\"", comm);
            Process.Start("sh", arg);

            comm = "echo " + pinIN + " > /sys/class/gpio/export";
            arg = string.Format("-c \"sudo {0}\"", comm);
            Process.Start("sh", arg);
            Thread.Sleep(500);
            comm = "echo in > /sys/class/gpio/gpio" + pinIN + "/direction";
            arg = string.Format("-c \"sudo {0}\"", comm);
            Process.Start("sh", arg);

            run = true;
            Thread_MotionSensorIn = new Thread(MotionSensorIn);
            Thread_MotionSensorIn.Start();
            Thread_MotionSensorOut = new Thread(MotionSensorOut);
            Thread_MotionSensorOut.Start();
        }

        /// <summary>
        /// Interrupts each thread and aborts it if it has not ended within 2 s.
        /// </summary>
        public void Stop()
        {
            run = false;
            Thread_MotionSensorIn.Interrupt();
            if (!Thread_MotionSensorIn.Join(2000))
                Thread_MotionSensorIn.Abort();
            Thread_MotionSensorOut.Interrupt();
            if (!Thread_MotionSensorOut.Join(2000))
                Thread_MotionSensorOut.Abort();
        }
    }
}
