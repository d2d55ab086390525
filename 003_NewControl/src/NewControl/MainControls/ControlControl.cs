using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using NewControl.AddForms;
using NewControl.Forms;
using NewControl.Properties;
using ValroDor;

namespace NewControl.MainControls
{
    public partial class ControlControl : TableControl
    {
        private int _selectedRow;
        private bool _continue;
        private static Status newStatus;
        private static string logFile;
        private static string ip;
        private static int port;
        private static string errorString;

        public ControlControl()
        {
            InitializeComponent();
            MainDataGridView.ContextMenuStrip = contextMenuStrip1;
            MainDataGridView.CellMouseDown += MainDataGridViewOnCellMouseDown;
            MainDataGridView.MouseDown += MainDataGridViewOnMouseDown;
            MainDataGridView.CellParsing += MainDataGridViewOnCellParsing;
            if(Type.GetType("Mono.Runtime") != null) // DataGridView Mono не поднимает CellParsing: тот же обработчик после правки ячейки
                MainDataGridView.CellEndEdit += (sender, e) =>
                {
                    var cell = MainDataGridView[e.ColumnIndex, e.RowIndex];
                    var args = new DataGridViewCellParsingEventArgs(e.RowIndex, e.ColumnIndex, cell.FormattedValue, typeof(string), cell.InheritedStyle);
                    MainDataGridViewOnCellParsing(sender, args);
                    if(args.ParsingApplied) cell.Value = args.Value;
                };
            toolTip1.SetToolTip(CreateButton, "Добавить BravaTro");
            toolTip1.SetToolTip(DeleteButton, "Удалить BravaTro");
            toolTip1.SetToolTip(PrintButton, "Распечатать сервисные Штрих-коды");

            var settingsPath = Path.Combine(MainForm.AppDataPath, "settings.xml");
            if(!File.Exists(settingsPath)) return;
            var settings = XDocument.Load(settingsPath);
            if(settings == null) return;
            var protons = settings.Element("Settings").Elements("Proton").ToArray();
            if(protons.Length == 0) return;
            for(int i = 0; i < protons.Count(); i++)
            {
                source.Add(new Status
                {
                    ProtonName = protons[i].Attribute("Name").Value,
                    ID = protons[i].Attribute("ID") == null ? "" : protons[i].Attribute("ID").Value,
                    IP = protons[i].Attribute("IP").Value,
                    Port = Convert.ToInt32(protons[i].Attribute("Port").Value),
                    DocumentUser = "",
                    DocumentDate = "",
                    DocumentState = "",
                    Version = "",
                    LastBarcode = "",
                    LastPrintTime = ""
                });
                if(protons[i].Attribute("ID") !=null)
                {
                    var id = Path.Combine(MainForm.AppDataPath, protons[i].Attribute("ID").Value); // базы устройств - в папке данных, как у MainForm
                    if(File.Exists(id + ".sqlite"))
                    {
                        var db = new DatabaseFactory().OpenFromFile(id + ".sqlite");
                        db.ClearRemovalTable();
                        db.Close();
                    }
                }
            }
            FillTable();
        }

        #region RenameProton

        private void RenameProtonThread()
        {
            errorString = "";
            var dbf = new DatabaseFactory();
            try
            {
                if(dbf.RenameProton(newStatus.IP, newStatus.Port, newStatus.ProtonName))
                {
                    newStatus.ID =
                        MainDataGridView[0, MainDataGridView.CurrentCell.RowIndex].Value.ToString();
                }
            }
            catch(Exception e)
            {
                errorString = "Не удалось переименовать BravaTro:\r\n" + dbf.GetError();
            }
            MainForm.mainForm.progressBar1.StopTimer();
        }
        #endregion

            private void MainDataGridViewOnCellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            if(e.ColumnIndex != 1) return;
            if(e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount) return;
            var status = DBList.StatusList().Find(x => x.ID == MainDataGridView[0, e.RowIndex].Value.ToString());

            if(String.IsNullOrEmpty(e.Value.ToString()))
            {
                MessageBox.Show(@"Поле ""Имя"" не может быть пустым!");
                e.Value = status.ProtonName;
                e.ParsingApplied = true;
                return;
            }

            MainForm.mainForm.Enabled = false;

            MainForm.mainForm.panel2.Height -= 26;
            MainForm.mainForm.progressBar1.StartTimer(30, true);
            MainForm.mainForm.progressBar1.caption = @"Смена имени BravaTro";
            Application.DoEvents();

            try
            {
                var ipPort = MainDataGridView.Rows[e.RowIndex].Cells[2].Value.ToString().Split(':');
                newStatus = new Status
                {
                    ProtonName = e.Value.ToString(),
                    IP = ipPort[0],
                    Port = Convert.ToInt32(ipPort[1]),
                    ID = null
                };
                var thread = new Thread(RenameProtonThread);
                thread.Start();
                while(newStatus.ID == null && MainForm.mainForm.progressBar1.TimerEnabled())
                {
                    Application.DoEvents();
                }
                MainForm.mainForm.progressBar1.StopTimer();
                if(newStatus.ID != null) // ID записи (и пустой) ставит поток, когда устройство подтвердило
                {
                    MessageBox.Show(@"Имя изменено!");
                    status.ProtonName = newStatus.ProtonName;
                    MainForm.dbControl.ChangeStatusList();
                }
                else
                {
                    MessageBox.Show(errorString);
                    e.Value = status.ProtonName;
                    e.ParsingApplied = true;
                }
            }
            catch(Exception exc)
            {
            }

            MainForm.mainForm.panel2.Height += 26;
            MainForm.mainForm.progressBar1.StopTimer();
            MainForm.mainForm.Enabled = true;
        }

            internal override void FillTableFromSource(int endIndex)
        {
            for(int i = startIndex; i < endIndex; i++)
            {
                var status = source[i] as Status;
                if(status != null)
                {
                    MainDataGridView.Rows.Add();
                    MainDataGridView.Rows[i - startIndex].Cells[0].Value = status.ID ?? "";
                    MainDataGridView.Rows[i - startIndex].Cells[1].Value = status.ProtonName ?? "";
                    MainDataGridView.Rows[i - startIndex].Cells[2].Value = status.IP + ":" + status.Port.ToString();
                    MainDataGridView.Rows[i - startIndex].Cells[3].Style.BackColor =
                        !String.IsNullOrEmpty(status.DocumentState)
                            ? Color.Green
                            : Color.Red;
                    MainDataGridView.Rows[i - startIndex].Cells[3].Style.SelectionBackColor =
                        !String.IsNullOrEmpty(status.DocumentState)
                            ? Color.Green
                            : Color.Red;
                    MainDataGridView.Rows[i - startIndex].Cells[4].Value = status.DocumentUser;
                    MainDataGridView.Rows[i - startIndex].Cells[5].Style.BackColor =
                        (status.DocumentState == "OPEN")
                            ? Color.Green
                            : Color.Red;
                    MainDataGridView.Rows[i - startIndex].Cells[5].Style.SelectionBackColor =
                        (status.DocumentState == "OPEN")
                            ? Color.Green
                            : Color.Red;
                    MainDataGridView.Rows[i - startIndex].Cells[6].Value = status.DocumentDate;
                    MainDataGridView.Rows[i - startIndex].Cells[7].Value = status.LastBarcode;
                    MainDataGridView.Rows[i - startIndex].Cells[8].Value = status.LastPrintTime;
                    MainDataGridView.Rows[i - startIndex].Cells[9].Value = status.Version;
                }
            }
        }

        internal override void SetColumns()
        {
            MainDataGridView.Columns.Add("1", "Имя");
            MainDataGridView.Columns.Add("2", "IP адрес");
            MainDataGridView.Columns.Add("3", "Доступен");
            MainDataGridView.Columns.Add("4", "Пользователь");
            MainDataGridView.Columns.Add("5", "Смена");
            MainDataGridView.Columns.Add("6", "Дата");
            MainDataGridView.Columns.Add("7", "Штрих-код");
            MainDataGridView.Columns.Add("8", "Время печати");
            MainDataGridView.Columns.Add("9", "Версия ПО");
            for(int i = 2; i < MainDataGridView.ColumnCount; i++)
            {
                MainDataGridView.Columns[i].ReadOnly = true;
            }
        }

        private void MainDataGridViewOnMouseDown(object sender, MouseEventArgs mouseEventArgs)
        {
            MainDataGridView.ContextMenuStrip = null;
        }

        private void MainDataGridViewOnCellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            MainDataGridView.ContextMenuStrip = (e.Button == MouseButtons.Right) && (e.RowIndex != -1)
                ? contextMenuStrip1
                : null;
            _selectedRow = e.RowIndex;
        }


            internal override void AddButton_Click(object sender, EventArgs e)
        {
            CreateButton.BackgroundImage = Resources.Add;
            CreateButton.BackColor = Color.White;

            MainForm.mainForm.Enabled = false;
            var addForm = new AddProton();
            if(addForm.ShowDialog() != DialogResult.OK)
            {
                MainForm.mainForm.Enabled = true;
                return;
            }
            MainForm.mainForm.Enabled = true;
            if(DBList.StatusList().Exists(x => x.ID == addForm.status.ID))
            {
                var status = DBList.StatusList().Find(x => x.ID == addForm.status.ID);
                status.ProtonName = addForm.status.ProtonName;
                status.IP = addForm.status.IP;
                status.Port = addForm.status.Port;
                status.DocumentDate = addForm.status.DocumentDate;
                status.DocumentState = addForm.status.DocumentState;
                status.DocumentUser = addForm.status.DocumentUser;
                status.LastBarcode = addForm.status.LastBarcode;
                status.LastPrintTime = addForm.status.LastPrintTime;
                status.Version = addForm.status.Version;
            }
            else
            {
                source.Add(addForm.status);
            }
            FillTable();
            MainForm.dbControl.ChangeStatusList();
        }
        internal override void DeleteFromBD()
        {
            foreach(var extId in CurrentExtId)
            {
                var removeIndex = (source.Cast<Status>().ToList()).FindIndex(x => x.ID == extId);
                if(removeIndex > -1)
                {
                    source.RemoveAt(removeIndex);
                }
            }
            MainForm.dbControl.ChangeStatusList();
        }
        internal override bool UserAccept()
        {
            return true;
        }
        internal override void SetElementsEnable()
        {
        }

        private void contextMenuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if(e.ClickedItem == RemoteControlToolStripMenuItem) return; // своё событие Click (под Mono оно теряется, если здесь скрыть меню)
            contextMenuStrip1.Visible = false;
            Application.DoEvents();

            if(e.ClickedItem.Text.ToUpper().Contains("СТАТУС"))
            {
                UpdateStatus();
            }
            else if(e.ClickedItem.Text.ToUpper().Contains("ОФФЛАЙН"))
            {
                SettingsOffline();
            }
            else if(e.ClickedItem.Text.ToUpper().Contains("НАСТРОИТЬ"))
            {
                Settings();
            }
            else if(e.ClickedItem.Text.ToUpper().Contains("ПЕРЕЗАГРУЗИТЬ"))
            {
                Reboot();
            }
            else if(e.ClickedItem.Text.ToUpper().Contains("ЗАПРОСИТЬ"))
            {
                GetLog();
            }
            else if(e.ClickedItem.Text.ToUpper().Contains("ОБНОВИТЬ"))
            {
                UpdateSoftware();
            }
            else if(e.ClickedItem.Text.ToUpper().Contains("ЗАПИСАТЬ"))
            {
                SetLicense();
            }
            
            contextMenuStrip1.Visible = true;
        }

        private void SetLicense()
        {
        }

        #region GetLOG

        private static void GetLogThread()
        {
            errorString = "";
            var dbf = new DatabaseFactory();
            try
            {
                logFile = dbf.GetLogFromPrinter(ip, port); 
                if(String.IsNullOrEmpty(logFile))
                {
                    errorString = dbf.GetError();
                }
            }
            catch(Exception e)
            {
                errorString = "Загрузка лог-файла не удалась:\r\n" + dbf.GetError();
            }
            MainForm.mainForm.progressBar1.StopTimer();
        }

        private void GetLog()
        {
            MainForm.mainForm.Enabled = false;
            MainForm.mainForm.panel2.Height -= 26;
            MainForm.mainForm.progressBar1.StartTimer(30, true);
            Application.DoEvents();
            try
            {
                var ipPort = MainDataGridView.Rows[_selectedRow].Cells[2].Value.ToString().Split(':');
                ip = ipPort[0];
                port = Convert.ToInt32(ipPort[1]);
                logFile = null;

                var thread = new Thread(GetLogThread);
                thread.Start();

                MainForm.mainForm.progressBar1.caption = @"Запрос лог-файла";
                while(logFile == null && MainForm.mainForm.progressBar1.TimerEnabled())
                {
                    Application.DoEvents();
                }
                MainForm.mainForm.progressBar1.StopTimer();

                if(String.IsNullOrEmpty(logFile))
                {
                    MessageBox.Show(errorString);
                }
                else
                {
                    var saveFileDialog1 = new SaveFileDialog {DefaultExt = "txt", Filter = "text files (*.txt)|*.txt"};
                    if(saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        File.WriteAllText(saveFileDialog1.FileName, logFile);
                    }
                }

            }
            catch(Exception e)
            {
            }
            MainForm.mainForm.panel2.Height += 26;
            MainForm.mainForm.progressBar1.StopTimer();
            MainForm.mainForm.Enabled = true;
        }
        #endregion

        #region GetStatus

        private static void GetStatusThread()
        {
            errorString = "";
            var dbf = new DatabaseFactory();
            try
            {
                var status = dbf.GetStatus(ip, port);
                if(status == null)
                {
                    errorString = dbf.GetError();
                }
                else
                {
                    newStatus = status;
                }
            }
            catch(Exception e)
            {
                errorString = "Получение статуса не удалось:\r\n" + dbf.GetError();
            }
            MainForm.mainForm.progressBar1.StopTimer();
        }

        private void UpdateStatus()
        {
            MainForm.mainForm.Enabled = false;
            MainForm.mainForm.panel2.Height -= 26;
            MainForm.mainForm.progressBar1.StartTimer(30, true);

            MainDataGridView.Rows[_selectedRow].Cells[3].Style.BackColor = Color.Orange;
            MainDataGridView.Rows[_selectedRow].Cells[3].Style.SelectionBackColor = Color.Orange;
            for(int i = 4; i < 10; i++)
            {
                MainDataGridView.Rows[_selectedRow].Cells[i].Value = "";
            }
            Application.DoEvents();

            try
            {
                var ipPort = MainDataGridView.Rows[_selectedRow].Cells[2].Value.ToString().Split(':');
                ip = ipPort[0];
                port = Convert.ToInt32(ipPort[1]);
                newStatus = null;

                var thread = new Thread(GetStatusThread);
                thread.Start();

                MainForm.mainForm.progressBar1.caption = @"Запрос статуса";
                while(newStatus == null && MainForm.mainForm.progressBar1.TimerEnabled())
                {
                    Application.DoEvents();
                }
                MainForm.mainForm.progressBar1.StopTimer();

                if (newStatus == null)
                {
                    MainForm.mainForm.panel2.Height += 26;
                    MainForm.mainForm.progressBar1.StopTimer();
                    MainForm.mainForm.Enabled = true;

                    MainDataGridView.Rows[_selectedRow].Cells[3].Style.BackColor = Color.Red;
                    MainDataGridView.Rows[_selectedRow].Cells[3].Style.SelectionBackColor = Color.Red;
                    if (!String.IsNullOrEmpty(errorString))
                    {
                        MessageBox.Show(errorString);
                    }
                    return;
                }

                MainDataGridView.Rows[_selectedRow].Cells[1].Value = newStatus.ProtonName;
                MainDataGridView.Rows[_selectedRow].Cells[3].Style.BackColor = Color.Green;
                MainDataGridView.Rows[_selectedRow].Cells[3].Style.SelectionBackColor = Color.Green;
                MainDataGridView.Rows[_selectedRow].Cells[4].Value = newStatus.DocumentUser;
                MainDataGridView.Rows[_selectedRow].Cells[5].Style.BackColor =
                    (newStatus.DocumentState == "OPEN")
                        ? Color.Green
                        : Color.Red;
                MainDataGridView.Rows[_selectedRow].Cells[5].Style.SelectionBackColor =
                    (newStatus.DocumentState == "OPEN")
                        ? Color.Green
                        : Color.Red;
                MainDataGridView.Rows[_selectedRow].Cells[6].Value = newStatus.DocumentDate;
                MainDataGridView.Rows[_selectedRow].Cells[7].Value = newStatus.LastBarcode;
                MainDataGridView.Rows[_selectedRow].Cells[8].Value = newStatus.LastPrintTime;
                MainDataGridView.Rows[_selectedRow].Cells[9].Value = newStatus.Version;
                MainDataGridView.Rows[_selectedRow].Cells[0].Value = newStatus.ID;

                var n=DBList.StatusList().FindIndex(x => (x.IP == newStatus.IP) && (x.Port == newStatus.Port));
                if(newStatus.ProtonName != DBList.StatusList()[n].ProtonName)
                {
                   
                    source.RemoveAt(n);
                    source.Insert(n, newStatus);
           
                    MainForm.dbControl.ChangeStatusList();
                }
                else
                {
                    source.RemoveAt(n);
                    source.Insert(n, newStatus);
                }
            }
            catch(Exception)
            {
                MainDataGridView.Rows[_selectedRow].Cells[3].Style.BackColor = Color.Red;
                MainDataGridView.Rows[_selectedRow].Cells[3].Style.SelectionBackColor = Color.Red;
            }
            MainForm.mainForm.panel2.Height += 26;
            MainForm.mainForm.progressBar1.StopTimer();
            MainForm.mainForm.Enabled = true;
        }
        #endregion

        private void Settings()
        {
            var ipPort = MainDataGridView.Rows[_selectedRow].Cells[2].Value.ToString().Split(':');
            ip = ipPort[0];
            port = Convert.ToInt32(ipPort[1]);
            var dbControl = DBUtils.DownloadDBNew(ip, port, false, "Получение настроек");
            MainForm.mainForm.panel2.Height += 26;
            MainForm.mainForm.progressBar1.StopTimer();

            if(dbControl == null)
            {
                MainForm.mainForm.Enabled = true;
                MessageBox.Show(DBUtils.GetError());
                return;
            }
            var form = new ProtonSettingsForm(dbControl);
            if(form.ShowDialog() == DialogResult.OK)
            {
                DBUtils.UploadDB(ip, port, ProtonSettingsForm.UploadDb, "Выгрузка настроек.");
                var status = DBList.StatusList().Find(x => x.ID == MainDataGridView[0, _selectedRow].Value.ToString());
                if(status.ProtonName != form.NewName)
                {
                    status.ProtonName = form.NewName;
                    MainDataGridView[1, _selectedRow].Value = status.ProtonName;
                    MainForm.dbControl.ChangeStatusList();
                }
            }
            MainForm.mainForm.Enabled = true;
        }

        private void SettingsOffline()
        {
            MainForm.mainForm.Enabled = false;
            var form = new ProtonSettingsForm(new DatabaseFactory().CreateDatabase(true));
            if(form.ShowDialog() != DialogResult.OK)
            {
                MainForm.mainForm.Enabled = true;
                return;
            }

            var saveFileDialog1 = new SaveFileDialog {DefaultExt = "sqlite", Filter = "database files (*.sqlite)|*.sqlite"};
            if(saveFileDialog1.ShowDialog() != DialogResult.OK)
            {
                MainForm.mainForm.Enabled = true;
                return;
            }

            new DatabaseFactory().SaveToFile(ProtonSettingsForm.UploadDb, saveFileDialog1.FileName);

            var status = DBList.StatusList().Find(x => x.ID == MainDataGridView[0, _selectedRow].Value.ToString());
            if(status.ProtonName != form.NewName)
            {
                status.ProtonName = form.NewName;
                MainForm.dbControl.ChangeStatusList();
            }
            MainForm.mainForm.Enabled = true;
        }

        #region Reboot

        private void RebootThread()
        {
            errorString = "";
            var dbf = new DatabaseFactory();
            try
            {
                if(!dbf.RebootDevice(ip, port + 1))
                {
                    errorString = "Перезагрузка не удалась";
                }
            }
            catch(Exception e)
            {
                errorString = "Перезагрузка не удалась:\r\n" + dbf.GetError();
            }
            MainForm.mainForm.progressBar1.StopTimer();
        }

        private void Reboot()
        {
            var ipPort = MainDataGridView.Rows[_selectedRow].Cells[2].Value.ToString().Split(':');
            ip = ipPort[0];
            port = Convert.ToInt32(ipPort[1]);
            MainForm.mainForm.progressBar1.caption = @"Перезагрузка устройства";

            MainForm.mainForm.Enabled = false;
            MainForm.mainForm.panel2.Height -= 26;
            MainForm.mainForm.progressBar1.StartTimer(30, true);
            Application.DoEvents();

            var thread = new Thread(RebootThread);
            thread.Start();

            while(MainForm.mainForm.progressBar1.TimerEnabled())
            {
                Application.DoEvents();
            }

            MainForm.mainForm.panel2.Height += 26;
            Application.DoEvents();

            if(!String.IsNullOrEmpty(errorString))
            {
                MessageBox.Show(errorString);
            }

            MainForm.mainForm.Enabled = true;
        }

        #endregion

        #region SoftwareUpdate

        private byte[] GetAnswer(Socket sock)
        {
            timer1.Interval = 25000;
            timer1.Stop();
            timer1.Start();
            _continue = true;
            var buffer = new byte[0];

            while(_continue)
            {
                Application.DoEvents();
                var size = sock.Available;
                if(size == 0) continue;
                buffer = new byte[size];
                sock.Receive(buffer);
                timer1.Stop();
                return buffer;
            }

            timer1.Stop();
            return buffer;
        }

        private string SendFile(string[] path)
        {
            MainForm.mainForm.Enabled = false;

            MainForm.mainForm.panel2.Height -= 26;
            MainForm.mainForm.progressBar1.Value = 0;
            MainForm.mainForm.progressBar1.StopTimer();
            MainForm.mainForm.progressBar1.StartTimer(15, false);
            Application.DoEvents();

            string error = "";

            var k = 0;
            var request = "";
            foreach(var currentPath in path)
            {
                var currentPathArray = currentPath.Split('\\', '/');
                MainForm.mainForm.progressBar1.caption = currentPathArray[currentPathArray.Length - 1];
                MainForm.mainForm.progressBar1.Value = Convert.ToInt32((Convert.ToDouble(k) / path.Length) * 100);
                Application.DoEvents();
                var fileBytes = File.ReadAllBytes(currentPath);
                if(fileBytes.Length == 0)
                {
                    request = "/error_end";
                    Socket soc;
                    TcpClient client;
                    byte[] buf;
                    string err;
                    if(!SendRequest(request, ip, port + 1, out soc, out client, out buf, out err))
                    {
                        MainForm.mainForm.panel2.Height += 26;
                        MainForm.mainForm.progressBar1.StopTimer();
                        return err;
                    }
                    MainForm.mainForm.panel2.Height += 26;
                    MainForm.mainForm.progressBar1.StopTimer();
                    return currentPathArray[currentPathArray.Length - 1] + " пустой!";
                }
                try
                {
                    request = "/update_firmware," + fileBytes.Length.ToString() + "," + currentPathArray[currentPathArray.Length - 1];
                    Socket socket;
                    TcpClient tcpclient;
                    byte[] buf;
                    string err;
                    if(!SendRequest(request, ip, port + 1, out socket, out tcpclient, out buf, out err))
                    {
                        MainForm.mainForm.panel2.Height += 26;
                        MainForm.mainForm.progressBar1.StopTimer();
                        return err;
                    }
                    socket.Send(fileBytes);
                    error = Encoding.ASCII.GetString(GetAnswer(socket));
                    socket.Close();
                    tcpclient.Close();
                    if(error != "OK")
                    {
                        request = "/error_end";
                        if(!SendRequest(request, ip, port + 1, out socket, out tcpclient, out buf, out err))
                        {
                            MainForm.mainForm.panel2.Height += 26;
                            MainForm.mainForm.progressBar1.StopTimer();
                            return err;
                        }
                        MainForm.mainForm.panel2.Height += 26;
                        MainForm.mainForm.progressBar1.StopTimer();
                        return "Ответ от BravaTro: " + error;
                    }
                }
                catch(Exception ex)
                {
                    MainForm.mainForm.panel2.Height += 26;
                    MainForm.mainForm.progressBar1.StopTimer();
                    return ex.ToString();
                }
                Application.DoEvents();
                k++;
                Thread.Sleep(1000);
            }

            try
            {
                request = "/end";
                Socket socket;
                TcpClient tcpclient;
                byte[] buf;
                string err;
                if(!SendRequest(request, ip, port + 1, out socket, out tcpclient, out buf, out err))
                {
                    MainForm.mainForm.panel2.Height += 26;
                    MainForm.mainForm.progressBar1.StopTimer();
                    return err;
                }
                socket.Close();
                tcpclient.Close();
            }
            catch(Exception ex)
            {
                MainForm.mainForm.panel2.Height += 26;
                MainForm.mainForm.progressBar1.StopTimer();
                return ex.ToString();
            }
            MainForm.mainForm.panel2.Height += 26;
            MainForm.mainForm.progressBar1.StopTimer();
            return error;
        }

        private bool SendRequest(string request, string ipAddress, int port, out Socket sock, out TcpClient client, out byte[] buffer, out string error)
        {
            error = "";
            buffer = new byte[0];
            sock = null;
            client = new TcpClient();
            //IP address of receiver
            try
            {
                client.Connect(IPAddress.Parse(ipAddress), port);
            }
            catch(Exception)
            {
                error = "Не удалось открыть соединение: " + ipAddress + ":" + port;
                return false;
            }
            sock = client.Client;
            sock.Send(Encoding.ASCII.GetBytes(request));

            Thread.Sleep(100);

            timer1.Interval = 5000;
            timer1.Enabled = true;
            timer1.Start();
            _continue = true;

            while(!sock.Connected && _continue == true)
            {
                sock.Send(Encoding.ASCII.GetBytes(request));
            }

            if(sock.Connected)
            {
                timer1.Stop();
                timer1.Start();
            }
            else
            {
                error = "Не удалось подключиться к BravaTro";
                timer1.Stop();
                sock.Close();
                client.Close();
                return false;
            }

            try
            {
                while(_continue == true)
                {
                    Application.DoEvents();
                    var size = sock.Available;
                    if(size == 0) continue;
                    var received = new byte[size];
                    sock.Receive(received, 0, size, SocketFlags.None);
                    timer1.Stop();
                    if(Encoding.GetEncoding(1251).GetString(received).Substring(0, 2) == "OK")
                    {
                        buffer = new byte[received.Length - 2];
                        Array.Copy(received, 2, buffer, 0, received.Length - 2);
                        return true;
                    }

                    error = Encoding.GetEncoding(1251).GetString(received);
                    timer1.Stop();
                    sock.Close();
                    client.Close();
                    return false;
                }
            }
            catch(Exception ex)
            {
                error = ex.ToString();
                timer1.Stop();
                sock.Close();
                client.Close();
                return false;
            }

            error = "Нет подтверждения команды от BravaTro";
            timer1.Stop();
            sock.Close();
            client.Close();
            return false;
        }

        private void UpdateSoftware()
        {
            var folderBrowserDialog1 = new FolderBrowserDialog();
            var smartPrintPath = Path.Combine(Application.StartupPath, "BravaTroMobile");
            if(Directory.Exists(smartPrintPath))
            {
                folderBrowserDialog1.SelectedPath = smartPrintPath;
            }
            if(folderBrowserDialog1.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            MainForm.mainForm.Enabled = false;

            var updateFolder = folderBrowserDialog1.SelectedPath;
            var ipPort = MainDataGridView.Rows[_selectedRow].Cells[2].Value.ToString().Split(':');
            ip = ipPort[0];
            port = Convert.ToInt32(ipPort[1]);

            try
            {
                var updateFiles = new string[] { "libMera.so", "libHexagonLabelPrinterDriver.so.3.3.1", "Mono.Data.Sqlite.dll", "BravaTro.exe", "ValroDor.dll" };
                var folderFiles = new DirectoryInfo(updateFolder).GetFiles().Select(fileInfo => fileInfo.Name);
                var foundFiles = updateFiles.Intersect(folderFiles).ToArray();
                if(!foundFiles.Any())
                {
                    throw new Exception("В указанной папке нет файлов для обновления!");
                }

                if(foundFiles.Count() < updateFiles.Count())
                {
                    var missed = string.Join(",", updateFiles.Except(foundFiles).ToList());
                    throw new Exception(String.Format("В указанной папке не хватает файлов для корректного обновления. Список отсутствующих файлов: {0}", missed));
                }

                Socket socket;
                TcpClient newClient;
                byte[] buf;
                string err;
                var request = "/update_firmware," + DateTime.Now.ToString("MMddHHmmyyyy");
                if(!SendRequest(request, ip, port, out socket, out newClient, out buf, out err))
                {
                    throw new Exception(err);
                }
                socket.Close();
                newClient.Close();
                Thread.Sleep(2000);

                var result = SendFile(foundFiles.Select(fileName => Path.Combine(folderBrowserDialog1.SelectedPath, fileName)).ToArray());
                if(result != "OK")
                {
                    throw new Exception(result);
                }
            }
            catch(Exception exception)
            {
                MessageBox.Show(String.Format("Ошибка передачи файлов: {0}", exception.Message));
            }
            MainForm.mainForm.Enabled = true;
        }

        #endregion

        private void PrintButton_Click(object sender, EventArgs e)
        {
            PrintButton.BackgroundImage = Resources.Print;
            PrintButton.BackColor = Color.White;
            Application.DoEvents();

            MainForm.needRequestPrintNumbers = 0;
            MainForm.Elements_count = 0;
            MainForm.PrintType = 1;

            var dialog = new PrintDialog {Document = MainForm.mainForm.printDocument1};
            if(dialog.ShowDialog() == DialogResult.OK)
            {
                MainForm.mainForm.printDocument1.Print();
            }
        }
        internal override void SortList(int columnIndex, bool smallerFirst)
        {
            if(DBList.StatusList() == null)
                return;
            List<Status> sortedList = new List<Status>();

            switch(columnIndex)
            {
                case 1:
                    sortedList = smallerFirst
                        ? DBList.StatusList().OrderBy(x => (x.ProtonName)).ToList()
                        : DBList.StatusList().OrderByDescending(x => (x.ProtonName)).ToList();
                    break;
                case 2:
                    sortedList = smallerFirst
                        ? DBList.StatusList().OrderBy(x => (x.IP + ":" + x.Port.ToString())).ToList()
                        : DBList.StatusList().OrderByDescending(x => (x.IP + ":" + x.Port.ToString())).ToList();
                    break;
                case 3:
                    sortedList = smallerFirst
                        ? DBList.StatusList().OrderBy(x => (String.IsNullOrEmpty(x.DocumentState))).ToList()
                        : DBList.StatusList().OrderByDescending(x => (String.IsNullOrEmpty(x.DocumentState))).ToList();
                    break;
                case 4:
                    sortedList = smallerFirst
                        ? DBList.StatusList().OrderBy(x => (x.DocumentUser)).ToList()
                        : DBList.StatusList().OrderByDescending(x => (x.DocumentUser)).ToList();
                    break;
                case 5:
                    sortedList = smallerFirst
                        ? DBList.StatusList().OrderBy(x => (x.DocumentState)).ToList()
                        : DBList.StatusList().OrderByDescending(x => (x.DocumentState)).ToList();
                    break;
                case 6:
                    sortedList = smallerFirst
                        ? DBList.StatusList().OrderBy(x => (x.DocumentDate)).ToList()
                        : DBList.StatusList().OrderByDescending(x => (x.DocumentDate)).ToList();
                    break;
                case 7:
                    sortedList = smallerFirst
                        ? DBList.StatusList().OrderBy(x => (x.LastBarcode)).ToList()
                        : DBList.StatusList().OrderByDescending(x => (x.LastBarcode)).ToList();
                    break;
                case 8:
                    sortedList = smallerFirst
                        ? DBList.StatusList().OrderBy(x => (x.LastPrintTime)).ToList()
                        : DBList.StatusList().OrderByDescending(x => (x.LastPrintTime)).ToList();
                    break;
                case 9:
                    sortedList = smallerFirst
                        ? DBList.StatusList().OrderBy(x => (x.Version)).ToList()
                        : DBList.StatusList().OrderByDescending(x => (x.Version)).ToList();
                    break;
            }
            
            source.Clear();
            foreach(var status in sortedList)
            {
                source.Add(status);
            }
        }

        private void Button_MouseDown(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            if(!button.Enabled) return;
            button.BackColor = Color.DodgerBlue;
            
            if(button.Name == "PrintButton")
            {
                button.BackgroundImage = Resources.PrintInvert;
            }
        }

        private void Button_MouseUp(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            if(!button.Enabled) return;

            if(button.Name == "PrintButton")
            {
                button.BackgroundImage = Resources.Print;
            }
            button.BackColor = Color.White;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            _continue = false;
            timer1.Enabled = false;
        }

        private void RemoteControlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var currentRow = MainDataGridView.CurrentCell.RowIndex;
            var ep = MainDataGridView.Rows[_selectedRow].Cells[2].Value.ToString().Split(':');
            if(ep.Length < 2)
            {
                MessageBox.Show("Не удалось получить адрес выбранного BravaTro! Удалённое управление недоступно.", Application.ProductName, MessageBoxButtons.OK,
                    MessageBoxIcon.Stop);
                return;
            }

            var ip = IPAddress.Parse(ep[0]);
            var port = Convert.ToInt32(ep[1]);
            var endpoint = new IPEndPoint(ip, port);
            
            var remoteControlForm = new RemoteControlForm(MainDataGridView.Rows[_selectedRow].Cells[1].Value.ToString(), endpoint);
            remoteControlForm.ShowDialog();
        }
    }
}
