/*
 * Follows items on a conveyor between two motion sensors and pairs each with a QR code and a
 * DataMatrix code from network scanners. An entry event appends an empty CodeState to
 * codeStateList, and AddBarcodeInList fills the earliest cell lacking that kind of code. An exit
 * event removes the head cell and passes it to the database controller only when both codes are
 * present. The constructor starts the sensor threads, the TCP accept thread, the database
 * controller and the web server, and Stop ends them.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Collections.Generic;


namespace BravaTro
{
    public class EgaisConveyor
    {
        /// <summary>
        /// Guards codeStateList and countScannerConnect.
        /// </summary>
        private object _lock = new object();
        List<CodeState> codeStateList = new List<CodeState>();

        public EgaisConveyor()
        {
            run = true;
            motionSensor = new MotionSensor();
            motionSensor.Start();

            serverProcess = new Thread(ServerProcess);
            serverProcess.Start();

            dbController = new DataBaseController();
            dbController.Start();
            webServer = new WebServer();
            webServer.Start();
        }

        /// <summary>
        /// listener.Stop makes the blocked AcceptTcpClient throw SocketException, which ends
        /// ServerProcess; the thread is aborted if it has not finished within 2 s.
        /// </summary>
        public void Stop()
        {
            run = false;
            listener.Stop();
            serverProcess.Interrupt();
            if (!serverProcess.Join(2000))
                serverProcess.Abort();
            motionSensor.Stop();
            dbController.Stop();
            webServer.Stop();
        }

        public void AddCellFromAlcoBarcode()
        {
            lock (_lock)
            {
                codeStateList.Add(new CodeState { });
            }
        }

        /// <summary>
        /// Removes the head cell whenever one exists. Returns true and copies both codes into
        /// codeState only when that cell has both; an empty list or an incomplete cell gives false
        /// with codeState left empty.
        /// </summary>
        public bool CheckFirstCellAlcoBarcode(out CodeState codeState)
        {
            codeState = new CodeState();
            lock (_lock)
            {
                if (codeStateList.Count == 0)
                    return false;
                if (String.IsNullOrEmpty(codeStateList[0].qr) || String.IsNullOrEmpty(codeStateList[0].dataMatrix))
                {
                    codeStateList.RemoveAt(0);
                    return false;
                }
                codeState.dataMatrix = codeStateList[0].dataMatrix;
                codeState.qr = codeStateList[0].qr;
                codeStateList.RemoveAt(0);
            }
            return true;
        }

        /// <summary>
        /// Adds val, which may be negative, to the scanner count and queues the matching screen.
        /// The nested lock taken in UpdateScreen does not block, because C# locks are re-entrant.
        /// </summary>
        public void EditCountScannerConnect(int val)
        {
            lock (_lock)
            {
                countScannerConnect += val;
                UpdateScreen();
            }
        }

        /// <summary>
        /// Reads the count through MainClass.egaisConveyor, not this instance. With no scanners it
        /// shows the waiting text on a blue backlight, otherwise the count on green. The third line
        /// shows the IP address and the fourth is cleared.
        /// </summary>
        public void UpdateScreen()
        {
            lock (_lock)
            {
                string beepBackground = "BLUE";
                string notcountScannerConnect = "Ожидаем подключения ";
                string notcountScannerConnect2 = "сканера...";
                string ipAddress = DisplayTypes.GetIpFromShow();
                string bottomLine = "";
                if (MainClass.egaisConveyor.countScannerConnect > 0)
                {
                    beepBackground = "GREEN";
                    notcountScannerConnect = "Подключено сканеров:" + MainClass.egaisConveyor.countScannerConnect;
                    notcountScannerConnect2 = "";
                }
                Display.UpdateData(setLine1: notcountScannerConnect, setLine2: notcountScannerConnect2, setLine3: ipAddress, setLine4: bottomLine, setColor: beepBackground, setbuzzer_count: 0);
            }
        }


        MotionSensor motionSensor;
        private int countScannerConnect;
        DataBaseController dbController;
        WebServer webServer;
        /// <summary>
        /// msg[0] names the code kind, "QR" or "MA", and msg[1] holds the code. The code goes into
        /// the earliest cell lacking that kind, so cells fill in arrival order: with cells [QR set,
        /// empty], a new QR lands in the second cell. Other kinds, and codes arriving when every
        /// cell already has one, are dropped.
        /// </summary>
        public void AddBarcodeInList(string[] msg)
        {
            lock (_lock)
            {
                if (codeStateList.Count == 0)
                    return;
                for (int i = 0; codeStateList.Count > i; i++)
                {
                    CodeState temp = codeStateList[i];
                    if (msg[0] == "QR" && String.IsNullOrEmpty(temp.qr))
                    {
                        temp.qr = msg[1];
                        codeStateList[i] = temp;
                        return;
                    }
                    if (msg[0] == "MA" && String.IsNullOrEmpty(temp.dataMatrix))
                    {
                        temp.dataMatrix = msg[1];
                        codeStateList[i] = temp;
                        return;
                    }
                }
            }
        }

        public void AddCodeStateInListDataBase(CodeState barcode)
        {
            dbController.AddBarcodeInList(barcode);
        }

        public void AddTotalBoxBarcode(string scannerString)
        {
            dbController.UpdateCodeStateInBox(scannerString);
        }

        public string GetWebData()
        {
            lock (_lock)
            {
                return dbController.webData;
            }
        }

        bool run;
        Thread serverProcess;
        TcpListener listener;

        /// <summary>
        /// Runs on its own thread per accepted connection and hands the client to a Scanner.
        /// </summary>
        void ClientThread(Object StateInfo)
        {
            Scanner scanner = new Scanner((TcpClient)StateInfo);
        }

        /// <summary>
        /// Listens on TCP port 6099 on every interface. This loop only ever adds 1 to the scanner
        /// count, once per accepted client.
        /// </summary>
        void ServerProcess()
        {
            Display.UpdateData(setLine1: "Ожидаем подключения сканера...", setLine2: "", setLine3: "", setLine4: "", setColor: "BLUE");
            listener = new TcpListener(IPAddress.Any, 6099);
            listener.Start();

            try //Stop() прерывает ожидание потока
            {
            while (run)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread t = new Thread(new ParameterizedThreadStart(ClientThread));
                t.Start(client);
                MainClass.egaisConveyor.EditCountScannerConnect(1);
            }
            }
            catch (SocketException) { }
        }
    }
}
