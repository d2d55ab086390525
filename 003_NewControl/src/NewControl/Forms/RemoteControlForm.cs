/*
 * Sends the multi-line commands typed into the input box to a device over one
 * AsynchronousConnection and shows the device's reply in the read-only display box. Each click of
 * the send button opens the connection if needed, sends the commands, reads and acknowledges a
 * response only when the send succeeded, and then closes the connection again. Timeouts are read
 * from the timeout box in seconds and multiplied by 1000 for the connection calls. While
 * connecting, the form is disabled and the progress bar runs for the same number of seconds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using NewControl.Utils;

namespace NewControl.Forms
{
    public partial class RemoteControlForm : MetroForm
    {
        /// <summary>
        /// Keys are matched case-insensitively, so "red" and "RED" both give Red; a name not listed
        /// falls back to black in RefreshPspDisplayTextBox.
        /// </summary>
        private readonly Dictionary<string, System.Drawing.Color> _displayColors;
        /// <summary>
        /// Created once and reused by every click; OpenConnection and CloseConnection open and
        /// close it around each send.
        /// </summary>
        private readonly AsynchronousConnection _pspConnection;

        public RemoteControlForm(string pspName, IPEndPoint pspEndpoint)
        {
            InitializeComponent();
            #region создание соединения
            _pspConnection = new AsynchronousConnection(pspEndpoint);
            #endregion
            #region для калибровки цвета выводимого текста
            _displayColors =
                new Dictionary<string, System.Drawing.Color>(StringComparer.InvariantCultureIgnoreCase)
                    {
                        {"Red", System.Drawing.Color.Red},
                        {"Blue", System.Drawing.Color.Blue},
                        {"Green", System.Drawing.Color.Green},
                        {"Violet", System.Drawing.Color.Violet},
                        {"LightGreen", System.Drawing.Color.LightGreen},
                        {"LightBlue", System.Drawing.Color.LightBlue}
                    };
            #endregion
            #region отображение имени принтера на заголовке формы
            // Appends the quoted name to the caption set in InitializeComponent, e.g. caption X
            // and name P1 give: X "P1".
            CaptionLabel.Text = string.Format("{0} \"{1}\"", CaptionLabel.Text, pspName);
            #endregion
        }

        /// <summary>
        /// Returns true at once if the connection is already open; otherwise blocks in Connect and
        /// returns its result.
        /// </summary>
        private bool OpenConnection()
        {
            #region если подключение к принтеру уже существует, выходим
            if (_pspConnection.IsOpen)
                return true;
            #endregion
            #region подключаемся
            // The default text "30" gives 30000 ms, and StartTimer gets 30 back; text that is not
            // an integer makes Convert.ToInt32 throw.
            var timeout = Convert.ToInt32(pspTimeoutTextBox.Text)*1000;
            Enabled = false;
            statusProgressBar.Visible = true;
            statusProgressBar.Value = 0;
            statusProgressBar.StartTimer(timeout/1000, true);
            statusProgressBar.caption = "Идёт подключение к BravaTro, пожалуйста подождите.";
            statusProgressBar.Refresh();
            // Whatever Connect returns, the bar is filled, stopped and hidden and the form is
            // enabled again.
            var connectResult = _pspConnection.Connect(timeout);
            statusProgressBar.Value = statusProgressBar.Maximum;
            statusProgressBar.StopTimer();
            statusProgressBar.Visible = false;
            Enabled = true;
            #endregion
            #region возвращаем результат попытки подключения
            return connectResult;
            #endregion
        }

        private void CloseConnection()
        {
            #region закрываем подключение
            // The timeout is parsed before the IsOpen check, so the box is read even when there is
            // nothing to close.
            var timeout = Convert.ToInt32(pspTimeoutTextBox.Text)*1000;
            if (!_pspConnection.IsOpen)
                return;
            statusProgressBar.Visible = true;
            statusProgressBar.Value = 0;
            statusProgressBar.StartTimer(timeout/1000, true);
            statusProgressBar.caption = "Идёт отключение от BravaTro, пожалуйста подождите.";
            statusProgressBar.Refresh();
            _pspConnection.Disconnect(timeout);
            statusProgressBar.Value = statusProgressBar.Maximum;
            statusProgressBar.StopTimer();
            statusProgressBar.Visible = false;
            #endregion
        }

        /// <summary>
        /// Drops lines starting with ';' and joins the rest with character 28 after a "/commands:"
        /// prefix. Example: "A\r\n;x\r\nB" gives lines A, ;x, B, then "A\r\nB", then "/commands:A"
        /// + char 28 + "B". Lines are split only on Environment.NewLine.
        /// </summary>
        private string ProcessInput(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;
            var lines = input.Split(new[] {Environment.NewLine}, StringSplitOptions.None);
            lines = lines.Where(x => !x.StartsWith(";")).ToArray();
            input = string.Join(Environment.NewLine, lines);
            var stringBuilder = new StringBuilder(input);
            stringBuilder.Replace(Environment.NewLine, Convert.ToChar(28).ToString(CultureInfo.InvariantCulture));
            stringBuilder.Insert(0, "/commands:");
            return stringBuilder.ToString();
        }

        private bool SendCommands()
        {
            #region переменные
            var commands = commandInputTextBox.Text;
            #endregion
            #region отчищаем окно ввода
            // The box is cleared before the empty checks, so its text is gone even when nothing is
            // sent.
            commandInputTextBox.Clear();
            #endregion
            #region если команд нет, нечего отправлять, выходим
            if (string.IsNullOrEmpty(commands))
                return false;
            #endregion
            #region обрабатываем входящие команды
            commands = ProcessInput(commands);
            #endregion
            #region если после обработки команд их нет, нечего отправлять, выходим
            if (string.IsNullOrEmpty(commands))
                return false;
            #endregion
            #region переводим входящие команды в байтовый формат в кодировке Windows-1251
            var bytes = Encoding.GetEncoding(1251).GetBytes(commands);
            #endregion
            #region определяем таймаут отправки через расчётные параметры
            // Allows 2 seconds per 100 bytes with a 5000 ms floor: 1000 bytes give 20000 ms, and
            // 150 bytes give 3000, which is raised to 5000.
            var timeout = Convert.ToInt32((bytes.Length/100.0)*1000*2);
            if (timeout < 5000)
                timeout = 5000;
            #endregion
            #region отправляем входящие команды
            return _pspConnection.Send(bytes, timeout);
            #endregion
        }

        private void ReceiveResponse()
        {
            #region переменные
            var timeout = Convert.ToInt32(pspTimeoutTextBox.Text)*1000;
            #endregion
            #region получаем ответ от BravaTro
            // The reply is read from CommState.Buffer further down, not from the return value of
            // Receive.
            _pspConnection.Receive(timeout);
            #endregion
            #region "подтверждаем получение ответа"
            // GetBytes(1) yields the four bytes of the int 1 in machine byte order, sent back as
            // the acknowledgement.
            var response = BitConverter.GetBytes(1);
            _pspConnection.Send(response, 1000);
            #endregion
            #region обработка полученных данных и их вывод на экран
            var responseBuffer = _pspConnection.CommState.Buffer.ToString();
            if (string.IsNullOrEmpty(responseBuffer))
                #region выходим
                return;
            #endregion
            // Fields are separated by character 28, as in the sent commands; indexes 0 to 4
            // require at least five fields, the first four being display lines and the fifth a
            // color name.
            var splitResponseBuffer = responseBuffer.Split(new[] {Convert.ToChar(28)}, StringSplitOptions.None);
            var lines = new List<string>
                            {
                                splitResponseBuffer[0],
                                splitResponseBuffer[1],
                                splitResponseBuffer[2],
                                splitResponseBuffer[3]
                            };
            var color = splitResponseBuffer[4];
            #region заполняем список строк для отображения
            RefreshPspDisplayTextBox(lines, color);
            #endregion
            #endregion
        }

        /// <summary>
        /// Resets to black and clears the box, applies the looked-up color, then shows the four
        /// lines joined by newlines with NUL characters removed.
        /// </summary>
        private void RefreshPspDisplayTextBox(IEnumerable<string> lines, string color)
        {
            #region отображаем полученные НРК в соответствии с их позицией
            pspDisplayTextBox.ForeColor = System.Drawing.Color.Black;
            pspDisplayTextBox.Clear();
            #region вычисляем цвет отображаемого текста
            System.Drawing.Color displayColor;
            if (!_displayColors.TryGetValue(color, out displayColor))
                displayColor = System.Drawing.Color.Black;
            pspDisplayTextBox.ForeColor = displayColor;
            #endregion
            #region объединяем полученные строки и отображаем их в одно окно
            var displayText = string.Join(Environment.NewLine, lines);
            displayText = displayText.Replace("\0", "");
            pspDisplayTextBox.Text = displayText;
            #endregion
            #endregion
        }

        /// <summary>
        /// Hides the minimize and maximize buttons and turns off resizing.
        /// </summary>
        private void RemoteControlForm_Load(object sender, EventArgs e)
        {
            MinimizeButton.Visible = false;
            MaximizeButton.Visible = false;
            Resizable = false;
        }

        private void RemoteControlForm_Shown(object sender, EventArgs e)
        {
        }

        private void RemoteControlForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            #region закрываем предварительно открытый сервисный порт
            // TryParse is used here so that unparsable text closes the connection with a 0 ms
            // timeout instead of throwing during closing.
            var timeout = int.TryParse(pspTimeoutTextBox.Text, out var seconds) ? seconds*1000 : 0; // время ожидания не задано - без ожидания
            _pspConnection.Close(timeout);
            #endregion
        }

        /// <summary>
        /// Runs open, send, receive and close in order; the receive step runs only when the send
        /// succeeded, and the close step runs after both.
        /// </summary>
        private void sendCommandsButton_Click(object sender, EventArgs e)
        {
            #region если не удалось открыть сервисный порт, выходим
            if (!OpenConnection())
                return;
            #endregion
            #region если удалось отправить команды принтеру, считываем ответ из ответ из буфера на порту
            if (SendCommands())
                ReceiveResponse();
            #endregion
            #region закрываем сервисный порт
            CloseConnection();
            #endregion
        }
    }
}
