using System;
using System.IO;
using System.Xml.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Net.Sockets;
using System.Linq;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

using ValroDor;

using BravaTro;
using BravaTro.Utils;
using Logging = BravaTro.Utils.Logging;
using System.Runtime.CompilerServices;


namespace BravaTro
{
    public class MainClass
    {
        public static bool _continue;
        public static Thread PrintOnStableThread; 		//создание потока для отправки команд на печаать при стабилизации весов
        public static Thread ReadConsole; 				//создание потока для считывания сканируемых линий
        /// <summary>
        /// Stays null until the first successful 1C send on a СТРОНГ device.
        /// </summary>
        public static Thread ReadPipe = null; 			//создание потока для считывания пайплайна при сохронении в 1С
        public static Thread DisplayThread;				//создание потока для вывода информации на экран
        public static Thread LogThread; 				//создание потока для записи в лог, если логгер настроен на запись сообщения в файл
        public static HttpServer httpServer; 			//создание потока для прослушки запросов на сервере HttpServer
		public static EgaisConveyor egaisConveyor = null;	//создание потока для взаимодействия с механическим конвейером
        /// <summary>
        /// Written by the scanner thread and by ExecuteRemoteCommand, and emptied by the main loop.
        /// An empty string means nothing is pending. A second line that arrives before the first is
        /// taken overwrites it.
        /// </summary>
        public static string scannedString = "";		//последняя считанная строка
        /// <summary>
        /// Guards the event handles together with the command text in ExecuteRemoteCommand, and the
        /// cancel check inside the "*10" print loop.
        /// </summary>
        private static readonly object _lock = new object();

        #region HexagonLabelPrinterDriver DLL
                            
		/// <summary>
		/// The driver is loaded from an absolute path. Init runs at startup, and Close only on
		/// normal shutdown.
		/// </summary>
		[DllImport("/home/pi/apps/libHexagonLabelPrinterDriver.so.3.3.1", EntryPoint = "Init")]
		private static extern bool Init();												//загрузка dll библиотеки HexagonLabelPrinterDriver

		[DllImport("/home/pi/apps/libHexagonLabelPrinterDriver.so.3.3.1", EntryPoint = "Close")]
		private static extern bool Close();												//отгрузка dll библиотеки HexagonLabelPrinterDriver

		#endregion

        #region Events
        public static event EventHandler<CommandExecutionEventArgs> CommandExecuted;
        /// <summary>
        /// Reports only commands started through ExecuteRemoteCommand. Local scans also call this,
        /// but do nothing while the flag is down. The flag is lowered afterwards so the next local
        /// scan does not signal the same handles again.
        /// </summary>
        private static void OnCommandExecuted(bool executionFlag)
        {
            if (!Global.ExecutingRemoteCommand)
                return;

            // The handler is copied to a local first so an unsubscribe between the null check and
            // the call cannot leave a null to invoke.
            var handler = CommandExecuted;
            if (handler != null)
            {
                var eventArgs = new CommandExecutionEventArgs()
                {
                    SuccessEvent = _commandExecutedEvent,
                    FailureEvent = _commandFailedEvent,
                    Success = executionFlag
                };
                handler(null, eventArgs);

            }

            Global.ExecutingRemoteCommand = false;
        }

        public static void ExecuteRemoteCommand(RemoteCommand rc, AutoResetEvent[] handles)
        {
            // The flag is raised before the command text is published. Otherwise the main loop
            // could run the command and call OnCommandExecuted while the flag is still false, and
            // no handle would be signalled.
            Global.ExecutingRemoteCommand = true;
            Global.RemoteCmd = rc;

            lock (_lock)
            {
                // Callers must pass at least two handles: [0] is signalled on success, [1] on
                // failure.
                _commandExecutedEvent = handles[0]; //события назначаем до команды: главный цикл может выполнить её сразу
                _commandFailedEvent = handles[1];
                
				// While a value prompt is open, a remote command answers the prompt instead of
				// reaching the main loop, the same way a scan does.
				if ( DisplayTypes.needValueInsert )
					DisplayTypes.valueInsert = rc.Command;
				else
					scannedString = rc.Command;
            }
        }

        private static AutoResetEvent _commandExecutedEvent;
        private static AutoResetEvent _commandFailedEvent;



        #endregion

        #region methods

        //создание потоков для парралельной работы
        private static void StartThreads()
        {
			DisplayThread = new Thread(Display.Job);							//создание потока для вывода информации на экран, без задержек
			DisplayThread.Start();												//запуск потока
            
			PrintOnStableThread = new Thread(PrintOnStable.Print_on_stable);	//создание потока для отправки команд на печаать при стабилизации весов
			PrintOnStableThread.Start();										//запуск потока
            
				ReadConsole = new Thread(GetStringFromScanner);					//создание потока для считывания сканируемых линий
				ReadConsole.Start();											//запуск потока
        }

        //"отключение" потоков
        private static void StopThreads()
        {
            // Cleared first so every loop can leave by itself. Each Join then waits up to 2 s
            // before Abort. The scanner thread blocks in Console.ReadKey and sees the flag only
            // after the next key.
            _continue = false; 	//отключение цикла чтения

			if ( PrintOnStableThread != null && !PrintOnStableThread.Join(2000) ) //проверка на закрытие потока
				PrintOnStableThread.Abort();						//если поток не закрылся, прерываем его

				if ( ReadConsole != null && !ReadConsole.Join(2000)) //проверка на закрытие потока
					ReadConsole.Abort();							//если поток не закрылся, прерываем его
			
			if ( DisplayThread != null && !DisplayThread.Join(2000)) //проверка на закрытие потока
				DisplayThread.Abort();								//если поток не закрылся, прерываем его
            
			if ( ReadPipe != null && !ReadPipe.Join(2000) ) //проверка на закрытие потока
				ReadPipe.Abort();								//если поток не закрылся, прерываем его
            
			if ( httpServer != null) //проверка закрытия потока
				httpServer.Stop();									//остановка сервера HTTPServer 
            
			if ( egaisConveyor != null) //проверка закрытия потока
				egaisConveyor.Stop();								//остановка общения с конвейером

			if ( LogThread != null && !LogThread.Join(2000) )		//проверка на закрытие потока
				LogThread.Abort();									//если поток не закрылся, прерываем его

			// Running is cleared before TearDown.
			if (Global.QuantityCounter != null) {
				Global.QuantityCounter.Running = false;
				Global.QuantityCounter.TearDown();
			}
        }

        //функция парралельной работы, чтение сканируемой строки в отдельном потоке
        public static void GetStringFromScanner()
        {
            try
            {
                String str = "";
                while (_continue)									// пока работают потоки
                {
                    var key = Console.ReadKey(true);				//считывание символов из консоли
                    
                    if (key.Key == ConsoleKey.Enter) //если нажали ентер то все, записываем в глобальную переменную
                    {
						// While a prompt is open, Enter answers it. Otherwise the line goes to the
						// main loop.
						if ( DisplayTypes.needValueInsert ) { //если мы ожидаем ввод значения, записываем считанную строку как ответ
							DisplayTypes.valueInsert = str;
							Global.logger.AddInfoFormat("valueInsert: {0}", str);
						} else {
							scannedString = str; 						//записываем считанную строку в глобальную переменную
							Global.logger.AddInfoFormat("Scan: {0}", str);
						}
						str = "";										//очищаем считанную строку
                        
                    }
                    else
                    {
                        if (key.Key == ConsoleKey.Backspace && str.Length != 0) //если нажали кнопку backspace то удаляем последний символ из прочитанной строки
                        {
                            str = str.Remove(str.Length - 1);
                        }
                        else
                        {
                            str += key.KeyChar.ToString();				//если нажали на символьную кнопку, то приписываем его в конец строки
                        }
                        
                        if ( DisplayTypes.needValueInsert ) { //если мы ожидаем ввод значения, то выводим на экран пользователя ввод
							Display.UpdateDataFromValueInsert(str); 		//функция отображения частичной строки
						}
                    }
                    
                    
                }
            }
            catch (ThreadAbortException abortException)
            {
				Console.WriteLine("GetStringFromScanner abortException " + abortException.ToString());
                string s = string.Format("ThreadAbortException ocurred in GetStringFromScanner: {0}", abortException.ToString());
                Global.logger.AddError(s);
            }
            catch (Exception ex)
            {
                string s = string.Format("Exception ocurred in GetStringFromScanner: {0}", ex.ToString());
                Global.logger.AddError(s);
            }
        }

        //ожидаем завершения работы конвейера
        public static void ReadPipeWhile() {
			while (_continue) { //будет висеть до конца работы программы
				if (Global.WaitingCommandFromPipeline) {
					// The file is opened afresh on every poll, so each read returns the current
					// pin level.
					using (var read = new StreamReader (new FileStream("/sys/class/gpio/gpio15/value", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) { //считывание пина
						if (read.ReadToEnd().Trim() == "0") { //произошло замыкание
							Global.WaitingCommandFromPipeline = false;
							DisplayTypes.UpdateScreen(); //возвращаемся к штрихкоду
						}
					}
				}
				Thread.Sleep(500); //проверяем раз в 0,5 секунды
			}
		}
		
        public static void Main(string[] args)
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            
			// The logger thread starts first so every later startup message is written.
			LogThread = new Thread(Global.logger.Job); //создание потока для логирования
			LogThread.Start();  //запуск потока для логирования
            
			String logPath = Path.Combine(currentDomain.BaseDirectory, "PSP_log");
            Logging.Severity severity = Logging.Severity.Info;
            Global.logger.AddSink(Logging.SinkType.File, logPath, severity, true);

            // Subscribed before the main loop, so the first remote command already gets its
            // answer.
            CommandExecuted += CommandParser.MainClass_OnCommandExecuted;

            var execAssembly = Assembly.GetExecutingAssembly();
            Version ver = execAssembly.GetName().Version; //получение версии системы относительно ее идентификатора
            Global.Version = string.Format("BravaTro v{0}.{1}.{2}.{3}", ver.Major, ver.Minor, ver.Build, ver.Revision); //запись версии в глобальную переменную
            
            //==============Выяснение типа raspberry==============
			bool raspiExtendedUsbPathExist = false;
			var raspberryUsbPath = "";
			using (var twp = new Process())
			{
				twp.StartInfo = new ProcessStartInfo
				{
					FileName = "sh",
					Arguments = "-c \"cat /proc/device-tree/model\"",
					UseShellExecute = false,
					RedirectStandardOutput = true,
					CreateNoWindow = true
				};
				twp.Start();
				
				while (!twp.StandardOutput.EndOfStream)			//если строка ИЗ ФАЙЛА не пустая
				{
                    string str = twp.StandardOutput.ReadLine(); //считынаем строку
                    if ( str.Contains("Raspberry Pi 3") ) { //если есть вхождение Raspberry Pi 3
						raspberryUsbPath = "3f980000.usb"; //запоминаем путь к распределителю
						Global.Version += ".pi3"; //дописываем это в версию
						Global.logger.AddInfo("This is RPi 3"); //выводим в лог
						
						//указание выпилить блютус eti-702 только для пи3
						if (File.Exists("/boot/config.txt")) 
						{
							// The line is appended only when it is absent and is followed by a
							// reboot, so the next start finds it and does not reboot again.
							string configLine = "dtoverlay=pi3-disable-bt";
							if (!File.ReadAllText("/boot/config.txt").Contains(configLine))
							{
								Global.logger.AddInfo("Disabling Bluetooth.");
								File.AppendAllText("/boot/config.txt", configLine);
		
								Process.Start("sh", "-c \"sudo reboot\"");
							}
						}
					} else if ( str.Contains("Raspberry Pi 2") ) { //если есть вхождение Raspberry Pi 2
						raspberryUsbPath = "20980000.usb";  //запоминаем путь к распределителю
						Global.Version += ".pi2";  //дописываем это в версию
						Global.logger.AddInfo("This is RPi 2");  //выводим в лог
					}
				}
                
                
				twp.WaitForExit(500); //ждем
				
				if ( !String.IsNullOrEmpty(raspberryUsbPath) ) { //если мы нашли
					//==============Выяснение существовования пути к распределителю==============
                    twp.StartInfo = new ProcessStartInfo
                    {
                        FileName = "sh",
                        Arguments = string.Format("-c \"ls /sys/devices/platform/soc/ | grep {0}\"", raspberryUsbPath),
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true
                    };
                    twp.Start();
                
                    while (!twp.StandardOutput.EndOfStream)			//если строка ИЗ ФАЙЛА не пустая
                    {
						// Exact line match is required, because grep also passes lines that merely
						// contain the controller name.
						if ( twp.StandardOutput.ReadLine().Equals(raspberryUsbPath) ) 
								raspiExtendedUsbPathExist = true; //то есть
                    }
                    
                    twp.WaitForExit(500); //ждем
				}
            }
			
			// Bus power is switched off and on again. The 5 s pause comes before the printer
			// driver is loaded by Init further down.
			if ( raspiExtendedUsbPathExist ) { //если путь к распределителю есть то передергиваем питание (виснет питание после выключения принтера)
				Global.logger.AddInfo("Resetting power to all USB devices");
				
				string str = String.Format("/sys/devices/platform/soc/{0}/buspower", raspberryUsbPath);
                string st = string.Format("-c \"sudo echo 0 > {0}\"", str);
                
                Process.Start("sh", st).WaitForExit(500);
                st = string.Format("-c \"sudo echo 1 > {0}\"", str);
                Process.Start("sh", st).WaitForExit(500);

				Thread.Sleep(5000);
			}
			
			//Вырубание ntp отчего решается проблема с неполным применением часового пояса к часам
			if (!File.Exists("/home/pi/ntpOff.txt"))
			{
				var p = Process.Start("sh", "-c \"sudo systemctl stop ntp\"");
				p.WaitForExit(5000);
				
				p = Process.Start("sh", "-c \"sudo systemctl disable ntp\"");
				p.WaitForExit(5000);
				
				File.Create("/home/pi/ntpOff.txt");

				// Перезагрузка
				Process.Start("sh", "-c \"sudo reboot\"");
			}

			//синхронизация системных с аппаратными, чтобы побольше работало
			var p2 = Process.Start("sh", "-c \"sudo hwclock -s\"");
			p2.WaitForExit(5000);
			
            try
            {
                _continue = true;
                
                bool licenseIsActive = License.Check();			//проверка лицензии
				
                Init();											//загрузка dll библиотеки HexagonLabelPrinterDriver
                
				Global.printers = new List<Global.PrinterInfo>(); //инициализация списка портов для принтера
                
                // Any failure below leaves this false. The worker threads are then never started
                // and the main loop is skipped, so the program goes straight to shutdown. The
                // device-specific setup still runs.
                bool success = true;							//флаг для определения завершения функции успешно или с ошибкой
                
                Global.rand = new Random();						//инициализация генератора случайных значений, чтобы в одно время не ходить на сервер
                
                
                if (!Initialize.Start())						//Инициализация и проверка файла
                    success = false;							//чтение файла dbSettings.ini окончилось провалом
                
                
                NetConfig.Config();							//инициализация сетевого устройства

                try
                {
                    Global.logger.AddDebug("Trying to start HTTP Server");
                    httpServer = new HttpServer();					//инициализация и запуск сервера
                }
                catch (Exception ex)							//если сервер не запустился
                {
                    success = false;								//отмечаем флагом ошибку				
                    Global.logger.AddError("Httpserver start error: " + ex.ToString());
                }
                
                if (!SettingsTools.FillSettings(licenseIsActive, false)) //заполнение глобальных свойств
                    success = false;							//если произошла ошибка то отмечаем ее глобально

                if (success) 									//создние потоков для асинхронной работы
                    StartThreads();
                
                

                if (Global.setting.CreateDocumentOnStart) 	//если включена функция автоматического создания заявки при включении
                {
                    if (licenseIsActive) 							//Если лицензия актвиная, то выполняем функцию
                    {
                        DocumentTools.CreateDocument("CreateDocument"); //функция создания заявки
                        DisplayTypes.UpdateScreen();				//функция обновления экрана, так как мы вручную создаем заявку а не со сканера, нужно экран обновить
                    }

                    else
                    {
                        //отображаем ошибку на экране
                        DisplayTypes.ShowError("Нет лицензии!", true);

                    }
                }

				//подключение к 1С, получение времени
				if ( Global.setting.UseConnectionToControl ) {
					string time = Global.connectorToControl.getTime();
					if ( time == null ) {
						Global.logger.AddErrorFormat("Ошибка при подключению к управлению: {0}", Global.connectorToControl.lastError);
					} else if ( !Regex.IsMatch(time, @"^[0-9A-Za-z .:+\-]+$") ) {
						Global.logger.AddErrorFormat("Недопустимый формат времени от управления: {0}", time);
					} else {
						var str = string.Format("-c \"sudo date {0}\"", time);
						Process.Start("sh", str);
		
						// Апишем в аппаратные время (если сломается - не критично)
						Process.Start("sh", "-c \"sudo hwclock -w\"");
					}
				}

				// For this device gpio14 is an output that drives the conveyor and starts low.
				// gpio15 is the input polled by ReadPipeWhile. The 500 ms pause after each export
				// gives sysfs time to create the gpioN directory before its direction is written.
				if (Global.setting.ProtonName.ToUpper().Contains("СТРОНГ")) {

					Process.Start("sh", "-c \"sudo echo 14 > /sys/class/gpio/export\"");
					Thread.Sleep(500);
					Process.Start("sh", "-c \"sudo echo out > /sys/class/gpio/gpio14/direction\"");
					Process.Start("sh", "-c \"sudo echo 0 > /sys/class/gpio/gpio14/value\"");
					
					Process.Start("sh", "-c \"sudo echo 15 > /sys/class/gpio/export\"");
					Thread.Sleep(500);
					Process.Start("sh", "-c \"sudo echo in > /sys/class/gpio/gpio15/direction\"");
				} else if (Global.setting.ProtonName.ToUpper().Contains("COGNEX") || Global.setting.ProtonName.ToUpper().Contains("QUATAVEL")) {
					if ( !Global.setting.UseScales && Global.setting.ProtonName.ToUpper().Contains("COGNEX") ) { 
						var ssp = new SerialPortReader();
						ssp.Open("/dev/ttyAMA0");
					}
					if (Global.document != null) {
						var result = DocDetailTools.FillSingle("123");
					}
				} else if (Global.setting.ProtonName.ToUpper().Contains("EGAIS")) {

					// The conveyor is created only when a document is open, auto-packaging is on
					// and the "bottle" packet was found.
					if (Global.document != null) {
						if (Global.setting.AutoPackages) {
							if (GetObject.GetPacketIfAutoPacket("bottle")) {
								var result = DocDetailTools.FillSingle("bottle");
								egaisConveyor = new EgaisConveyor();												//создание класса и инициализация скрипта
							}
						} else {
							Global.ErrorMessage = "настройка АвтоУпаковки выключена.";
						}
					}
				} else if (Global.DeviceNameContains("Quantitycounter")) {
					Global.QuantityCounter.SetUp();
				}
				





                // Kept across loop passes so that an EGAISV3 pair can arrive in two separate
                // scans, in either order.
                string barString = ""; //строка для считывания со сканера
                string barString2 = "";
                
                if (success)
                {
                    string str = string.Format("ПО BravaTro успешно запущено, версия приложения v{0}.{1}.{2}.{3}", ver.Major, ver.Minor, ver.Build, ver.Revision); //вывод в лог
                    Global.logger.AddInfo(str);
                }
                while (_continue && success)                        //пока работают потоки
                {
                    Console.WriteLine("Start");
					
                    string inputString = "";                        //переменная для считывания
					
					while (String.IsNullOrEmpty(inputString) || !Global.MainBarcodeRequest) { //мы ждем ответа от предыдущего считывания в 1С
						inputString = scannedString; //ждем пока появятся данные
					}
					
					// The buffer is cleared only if it still holds the string just taken. A scan
					// that arrived in the meantime stays in place for the next pass instead of
					// being wiped.
					Interlocked.CompareExchange(ref scannedString, "", inputString); //очищаем буфер, если в нём ещё не новая строка
                    
					// Strips NUL characters from the input.
					inputString = inputString.Replace(Convert.ToChar(0).ToString(), ""); //в сообщениях принтера приходит код 0х0000, удаляем его
                    
                    DisplayTypes.ClearError();					//очищаем ошибку
                    Global.currentCommand = inputString; 		//записываем данные с ШК в глобальное свойство
                    
						// The device branches are checked before the command words. On a COGNEX
						// device with an item selected, every input, commands included, prints one
						// label.
						if ( Global.setting.ProtonName.ToUpper().Contains("COGNEX") && Global.state.DocDetail) { //распечатка этикетки
							Print.PrintDetail(1, -1);
							DisplayTypes.UpdateScreen();
						} else if ( Global.setting.ProtonName.ToUpper().Contains("MELSATIA") && Global.state.DocDetail && inputString.Contains(".") ) { //конфигуратор комплектов
							string str1 = "";
							string str2 = "";
							// The first part is the kit number and the last is the serial. Each
							// empty part before the last adds a dot to the kit number. For
							// example, "A.123" gives "A" and "123", "..123" gives ".." and "123",
							// and "A.B.5" gives "A" and "5".
							string[] numbers = inputString.Split('.');
							
							str1 = numbers[0];
							str2 = numbers[numbers.Length-1];
								
							for (int i = 0; i < numbers.Length-1; i++) {
								if (numbers[i] == "") {
									str1 = str1 + ".";
								}
							}
							
							if ( String.IsNullOrEmpty(str1) ) { //Номер комплекта пуст
								Global.ErrorMessage = "Номер комплекта пуст";
								DisplayTypes.UpdateScreen();
							} else if ( String.IsNullOrEmpty(str2) ) { //СН комплекта пуст
								Global.ErrorMessage = "СН комплекта пуст";
								DisplayTypes.UpdateScreen();
							} else {
								// F1 holds the required serial length as integer text. For
								// example, "6" accepts only a 6-character serial.
								var form = Global.singleItem.F1; //вырезаем из поля длины СН
								if ( String.IsNullOrEmpty(form) ) {
									Global.ErrorMessage = "В БД не заполнена длина СН";
									DisplayTypes.UpdateScreen();
								} else {
									int i = 0;
									try {
										i = Convert.ToInt32(form);
									} catch (Exception ex) {
										Global.ErrorMessage = "Ошибка в длине СН ";
										DisplayTypes.UpdateScreen();
										continue;
									}
									
									if ( i != str2.Length ) { //длина не правильная
										Global.ErrorMessage = "Длина СН в шк не равна заданой";
										DisplayTypes.UpdateScreen();
									} else {
										Global.singleDocHistoryRecord.F[0] = str1;
										Global.singleDocHistoryRecord.F[1] = str2;
										Print.PrintDetail(1, -1);
										
										DisplayTypes.UpdateScreen();
									}
								}
							}
						} else if ( Global.setting.ProtonName.ToUpper().Contains("QUATAVEL") && Global.state.DocDetail && inputString.Length == 24 ) { //разбор ШК из 24 символов на поля
							// 24 = 6 + 5 + 13: characters 0–5, 6–10 and 11–23.
							Global.singleDocHistoryRecord.F[0] = inputString.Substring(0, 6);
							Global.singleDocHistoryRecord.F[1] = inputString.Substring(6, 5);
							Global.singleDocHistoryRecord.F[2] = inputString.Substring(11, 13);
							Print.PrintDetail(1, -1);
							
							DisplayTypes.UpdateScreen();
						} else if ( Global.setting.ProtonName.ToUpper().Contains("EGAISV3") && Global.state.DocDetail && (inputString.Length == 34 || inputString.Length == 68) ) { //сбор пары ШК для одной этикетки
							// A repeat scan of the same length replaces the earlier one. A label
							// is printed only once both parts are present, and then both are
							// cleared.
							if ( inputString.Length == 34 )
								barString = inputString;
							
							if ( inputString.Length == 68 )
								barString2 = inputString;
							
							if ( !String.IsNullOrEmpty(barString) && !String.IsNullOrEmpty(barString2) ) {
								Global.singleDocHistoryRecord.F[0] = barString;
								Global.singleDocHistoryRecord.F[1] = barString2;
								Print.PrintDetail(1, -1);
								
								barString = "";
								barString2 = "";
							}

							DisplayTypes.UpdateScreen();
							
						} else {
							var tmp = DatabaseAccess.Database.SelectGlobalFieldByKeyInput(inputString); //проверяем начинается ли ШК на ^!@#$%^777888999$
							if (tmp != null) {
								GlobalFieldTool.ShowInputField(tmp);		//если начинается то выводием экран на котором надо заполнить поля
								DisplayTypes.UpdateScreen();				//обновляем дисплей
								bool flagTmp = true;						//флаг для выполнения пульт
								OnCommandExecuted(flagTmp);					//выполняем пульт
							}
							else if (inputString == "PrintNetConfig" || inputString == "*11" && (!Global.state.Document)) //если ввели PrintNetConfig
							{
								DisplayTypes.ShowNetConfig();				//отображаем информацию о сети
								var flag = true;							//флаг для выполнения
								OnCommandExecuted(flag);					//выполняем пульт
							}
							else if (inputString == "ChangeProtonName" || inputString == "*25") {
								Global.ChangeDeviceName(DisplayTypes.ShowGetField("Введите новое имя устройства: ", ""));
								var flag = true;	//флаг для выполнения
								OnCommandExecuted(flag);					//выполняем пульт
								DisplayTypes.UpdateScreen();
							}
							else if (inputString == "SetCurrentDateTime" || inputString == "*26") {
								var flag = Global.SetCurrentDateTime(DisplayTypes.ShowGetField("Введите дату в формате ДДММГГГГ ЧЧММ", ""));
								OnCommandExecuted(flag);	//выполняем пульт
								DisplayTypes.UpdateScreen();
							}
							else {
							// Writes the marker file and ends the process at once, so nothing
							// after the Kill runs and no command result is reported.
							if (inputString == "Update" || inputString == "*12") //Обновление микропрограммного обеспечения
							{
								if ( Check_USB() ) {
									//Обновление микропрограммного обеспечения при наличии на флешке папки
									if (Directory.Exists("/home/pi/Flash/BravaTro/"))
									{
										System.IO.FileStream f2 = System.IO.File.Create("/home/pi/Flash/BravaTro/Update.txt");
										f2.Close();
										Process.GetCurrentProcess().Kill();
									}
									else
										Global.ErrorMessage = "Микропрограммное обеспечение на флешке не обнаружено";
								}
							}
							
							else if (inputString == "ClearStaticIP" || inputString == "*13") //очистка стат ip
							{
								NetConfig.ClearStaticIP();					//очищает файл 
								bool flag = true;							//флаг для выполнения
								OnCommandExecuted(flag);					//выполняем пульт
							}
							
							else if (inputString == "DownloadDB" || inputString == "*14") //Скачать БД из ПЗУ на USB (перезаписать)
							{
								if ( Check_USB() ) {
									if (File.Exists("/home/pi/Flash/sw_database.sqlite")) //если файл на флешке существует, то удаляем его
									{
										File.Delete("/home/pi/Flash/sw_database.sqlite");
									}
									if (File.Exists("/home/pi/Flash/sw_database.sqlite")) //если не удалился то ошибка
									{
										Global.ErrorMessage = "Не удалось удалить старую БД на USB";
									}
									else
									{
										if (File.Exists("/home/pi/sw_database_temp.sqlite")) //если временный файл существует то удаляем его
										{
											File.Delete("/home/pi/sw_database_temp.sqlite");
										}
										//Создание копии БД во временном файле
										File.Copy("/home/pi/sw_database.sqlite", "/home/pi/sw_database_temp.sqlite");
										// 8-bit running sum, i.e. the byte total modulo 256. For
										// example, bytes 200 and 100 give 300 - 256 = 44. The sum
										// is taken from the temp copy rather than the live
										// database, so both sums describe the same bytes.
										byte[] byteCounter = File.ReadAllBytes("/home/pi/sw_database_temp.sqlite");
										byte sumOriginal = 0;
										for (int i = 0; i < byteCounter.Length; i++)
										{
											if (byteCounter[i] + sumOriginal > 255)
												sumOriginal = Convert.ToByte(byteCounter[i] + sumOriginal - 256);
											else
												sumOriginal = Convert.ToByte(sumOriginal + byteCounter[i]);
										}
										
										//Копирование данных из временного файла в USB-флеш БД
										File.Copy("/home/pi/sw_database_temp.sqlite", "/home/pi/Flash/sw_database.sqlite");
										byteCounter = File.ReadAllBytes("/home/pi/Flash/sw_database.sqlite");
										byte sumCopied = 0;
										for (int i = 0; i < byteCounter.Length; i++)
										{
											if (byteCounter[i] + sumCopied > 255)
												sumCopied = Convert.ToByte(byteCounter[i] + sumCopied - 256);
											else
												sumCopied = Convert.ToByte(sumCopied + byteCounter[i]);
										}
										
										File.Delete("/home/pi/sw_database_temp.sqlite"); //удаляем временный файл
										// Equal sums are the only check that the file on the flash
										// drive matches the temp copy.
										if (sumOriginal != sumCopied) //если сумма не равна, то файл перезаписался неправильно
										{
											Global.ErrorMessage = "Не удалось скопировать БД на USB";
										}
										else //Если файлы одинаковы, то выводим, что загрузка выполнена
										{
											Display.UpdateData("БД сохранена на USB", "", "", "", null, 0);
										}
									}
									//я делаю отключение флешки в linux через эту строку
									//label для поиска "FLASH_UMOUNT"
									//Если нужно поменять на что то другое, замените строку под указатель
									//и замените указатель "FLASH_UMOUNT" на новый во всем проекте
									Process.Start("sh", "-c \"sudo umount -f /home/pi/Flash\"");
                            	}
							}
							
							else if (inputString == "UploadDB" || inputString == "*15") //Залить БД из USB в ПЗУ (перезаписать)
							{
								if ( Check_USB() ) {
									if (File.Exists("/home/pi/Flash/sw_database.sqlite")) //если на USB есть файл БД
									{
										if (File.Exists("/home/pi/sw_database_temp.sqlite")) //существует ли временный файл
										{
											File.Delete("/home/pi/sw_database_temp.sqlite"); // если существует, то удаляем его
										}
										if (File.Exists("/home/pi/sw_database_temp.sqlite")) //если файл не удалось удалить выводим что не можем удалить файл
										{
											Global.ErrorMessage = "Не удалось удалить временную базу данных";
										}
										else
										{
											// Upload_download reads the static DB_path, so it must
											// be set before the constructor call. The loop then
											// shows its progress text every 2 s until processing
											// ends.
											File.Copy("/home/pi/Flash/sw_database.sqlite", "/home/pi/sw_database_temp.sqlite"); //копируем файл в необходимую папку
											Thread.Sleep(1000); //ждем
											Upload_download.DB_path = "/home/pi/sw_database_temp.sqlite";
											new Upload_download(1);
											Thread.Sleep(1000); //ждем
											while (Upload_download.processing)
											{
												Display.UpdateData(Upload_download.answer.Replace("\r\n", ""), "", "", "", null, 0);
												Thread.Sleep(2000);
											}
											
											// Both "OK" and "REBOOT" count as success.
											if (Upload_download.result != "OK" && Upload_download.result != "REBOOT")
											{
												Global.logger.AddErrorFormat("Upload error: {0}", Upload_download.result);
												DisplayTypes.ShowError(Upload_download.result, true);
											}
											else
											{
												Display.UpdateData("БД загружена с USB", "", "", "", null, 0);
											}
										}
									}
									else
									{
										Global.ErrorMessage = "База данных на флешке не обнаружена";
									}

									//я делаю отключение флешки в linux через эту строку
									//label для поиска "FLASH_UMOUNT"
									//Если нужно поменять на что то другое, замените строку под указатель
									//и замените указатель "FLASH_UMOUNT" на новый во всем проекте
									Process.Start("sh", "-c \"sudo umount -f /home/pi/Flash\"");
								}
							}
							else if ( !Global.state.Document ) {
								if (inputString == "CloseProgram")
								{
									_continue = false;
								}
								else if (inputString == "ClearDB" || inputString == "*16") //очистить БД
								{
									DisplayTypes.ShowDBClear();
									DatabaseAccess.Database.DeleteAllDocs(out Global.ErrorMessage);
								}
								else if (inputString == "SetUserID" || inputString == "*17") //запись ID пользователя
								{
									var userId = DisplayTypes.ShowScanUserID(false);
									if (!String.IsNullOrEmpty(userId)) {
										Global.activeUserID = userId;
										if (Global.setting.FindUseridInBd) {
											Global.activeUser = DatabaseAccess.Database.SelectUsersByUserId(userId);
										}

										bool flag = true;
										OnCommandExecuted(flag);
									}
								}
								else
								{
									bool flag = true;
									// Any other input is taken as a document number. Settings are
									// re-read before creating the document.
									if (SettingsTools.FillSettings(licenseIsActive, true) && licenseIsActive) {
										DocumentTools.CreateDocument(inputString);
									} else {
										Global.ErrorMessage = licenseIsActive ? "Ошибка чтения настроек" : "Не могу прочитать лицензию";
										flag = false;
									}
									
									OnCommandExecuted(flag);
								}
							}
							else {
								if (inputString == "CloseDocument" || inputString == "*2")
								{
									if ( Global.DeviceNameContains("QuantityCounter") ) 
										Global.QuantityCounter.Running = false;
										
									DocumentTools.CloseDocument();
									Global.NeedRePrintPacket = false;
									bool flag = true;	//флаг для выполнения
									OnCommandExecuted(flag);	//выполняем пульт
								}
								else if (inputString == "DeleteDocDetail" || inputString == "Reject" || inputString == "*6" || inputString == "*66") //удалить отмеченные позиции (первый вариант на русском, второй на английском, далее указатели)
								{
									// Short codes are rewritten to the names, because Mark is
									// given the name, not the code.
									if ( inputString == "*6" ) inputString = "DeleteDocDetail";
									if ( inputString == "*66" ) inputString = "Reject";
									MarkDocDetail.Mark(inputString, false); //удаляем отмеченные позиции
									Global.NeedRePrintPacket = false;
									bool flag = true;	//флаг для выполнения
									OnCommandExecuted(flag);	//выполняем пульт
								}
								else if (inputString == "DeleteLastDocDetail" || inputString == "*666") //удалить последнюю позицию
								{
									inputString = "DeleteDocDetail"; //чтобы проверку добавленных документов не перелопачивать
									MarkDocDetail.Mark(inputString, true); //удаляем последнюю позицию
									Global.NeedRePrintPacket = false;
									bool flag = true;	//флаг для выполнения
									OnCommandExecuted(flag);	//выполняем пульт
								}
								else if (inputString == "RePrint" || inputString == "*7") //переулпечатать упаковки
								{
									RePrint.Reprint();
									bool flag = true;	//флаг для выполнения
									OnCommandExecuted(flag);	//выполняем пульт
								}
								else if (inputString == "AddToPacket" || inputString == "*8") //добавить позицию в последнию упаковку
								{
									Global.NeedRePrintPacket = false;
									AddToPacket.Add();
									bool flag = true;	//флаг для выполнения
									OnCommandExecuted(flag);	//выполняем пульт
								}
								else if (inputString == "PrintPacketState" || inputString == "*3") //распечатать состояние упаковки
								{
									bool flag = Print.PrintPacketState();
									OnCommandExecuted(flag);
								}
								else if (inputString == "PrintCurrentPacket" || inputString == "*4") //распечатать текущую упаковку
								{
									var flag = false;
									if (Global.state.Packet)					//если упаковака открыта то печатаем
									{
										flag = Print.PrintPacket(true);
									}
									else
									{
										Global.ErrorMessage = "Упаковка не открыта!";
									}                                 
									OnCommandExecuted(flag);
								}
								else if (inputString == "*10") //распечатать еще штучку
								{
									bool flag = true;
									if (Global.singleDocHistoryRecord != null)
									{
										int count = 0;
										inputString = "";
										var prompt = "Введите кол-во:";
										if ( Global.setting.PrintCopy )
											prompt = "Введите кол-во копий:";
										var needCount = DisplayTypes.ShowGetField(prompt, "");
										try {
											// Non-numeric input gives 0, and then nothing is
											// printed.
											count = Convert.ToInt32(needCount);
										} catch {
											count = 0;
										}
										
										if (inputString == "Cancel" || inputString == "*5") //если ввели Cancel или *5, то кол-во равно 0
											count = 0;

										for (int i = 0; i < count; ++i)
										{
											// In copy mode a single call prints all copies and the
											// loop ends.
											if ( Global.setting.PrintCopy ) { //если печать копий
												Print.PrintDetail(count); //печатаем
												i = count; //выходим из цикла
											} else {
												Print.PrintDetail(1); //печатаем
											}

											lock (_lock)
											{
												// Checked under the lock so a Cancel scanned during
												// printing stops the loop. The Cancel string is not
												// cleared here, so the main loop still handles it as
												// a command on its next pass.
												if (scannedString == "Cancel" || scannedString == "*5" || Global.singleDocHistoryRecord == null || !String.IsNullOrEmpty(Global.ErrorMessage)) //если нажали отмена, или не заполнили документ, или получили ошибку
												{
													i = count; //выходим из цикла
												}
											}

											// The item is re-selected before the next label, and
											// the progress counter is shown as i+1 of count.
											if ( i != count ) { //не выводим данные, если нас вышибли из цикла
												DocDetailTools.FillSingle(Global.singleBarcode.Code);
												Thread.Sleep(1000);
                                    			Display.UpdateData((i+1).ToString() + " из " + count.ToString(), "", "", "", null, 0);
                                    		}
										}
									}
									else
									{
										Global.ErrorMessage = "Товар не выбран";
										flag = false;
									}

									OnCommandExecuted(flag);
								}
								else if (inputString == "Print" || inputString == "+") //распечатать
								{
									bool flag = true;
									if (Global.singleDocHistoryRecord != null)
									{
										Print.PrintDetail(1);
                                        // PrintDetail can clear the record. The item is
                                        // re-selected only while it is still set.
                                        if (Global.singleDocHistoryRecord != null) //распечатали не все
                                        {
                                            DocDetailTools.FillSingle(Global.singleBarcode.Code);
                                        }
                                    }
									else
									{
										Global.ErrorMessage = "Товар не выбран";
										flag = false;
									}

									OnCommandExecuted(flag);
								}
								else if (inputString == "CreatePacket" || inputString == "*9") //открыть упаковку
								{
									Global.NeedRePrintPacket = false;
									// After this, scans that are not commands go to
									// PacketMode.parseBarcode.
									Global.state.Parse = true;
									bool flag = true;
									OnCommandExecuted(flag);									
								}
								else if (inputString == "RemovePacket" || inputString == "*0") //удалить последнюю упаковку
								{
									DeletePacket.RemovePacket();
									Global.NeedRePrintPacket = false;
									bool flag = true;
									OnCommandExecuted(flag);
								}
								else if (inputString == "Cancel" || inputString == "*5") //отмена выделения товара и упаковки
								{
									Global.state.DocDetail = false;
									// The empty packet record is removed before the packet
									// references are cleared below.
									if (Global.state.Packet && Global.TotalCount == 0) //если отмена упаковки сработала, то удаляем пустые упаковки
									{
										Global.docHistoryRecords = DatabaseAccess.Database.DeleteDocHistoryRecord(Global.packetDocHistoryRecord, Global.docHistoryRecords);
									}

									Global.state.Packet = false;
									if ( !Global.setting.OnlyPackages )
                                        Global.state.Parse = false;							//меняем состояние на печать	

									
									Global.singleDocHistoryRecord = null;
									Global.singleBarcode = null;
									Global.singleItem = null;
									Global.singleDocDetail = null;
									Global.singleTemplate = null;
									
									Global.packetDocHistoryRecord = null;
									Global.packetBarcode = null;
									Global.packetItem = null;
									Global.packetDocDetail = null;
									Global.packetTemplate = null;

                                    Global.NeedRePrintPacket = false;

									if (Global.DeviceNameContains("QuantityCounter") ) 
										Global.QuantityCounter.Running = false;

									bool flag = true;		
									OnCommandExecuted(flag);
								}
								else if ( inputString == "CreateServiseDataInDoc" ) {
									bool flag = true;	
									
									if (!Global.state.DocDetail) {										
										Global.ErrorMessage = "Выберите товар!";
										DisplayTypes.UpdateScreen();
										continue;
									}
									
									var service = DisplayTypes.ShowGetField("Укажите сколько", "");
									
									// Both continue statements return to the top of the main loop
									// without reporting a command result.
									if ( service == "Cancel" || service == "*5" )
										continue;
									
									DisplayTypes.UpdateScreen();
									
									int need_for_service = 0;
									try {
										need_for_service = Convert.ToInt32(service);
									} catch (Exception ex) {
										need_for_service = 0;
									}
									int service_i = 0;
									int service_a = 0;
									
									// UnitTest is raised only for the duration of this loop. The
									// screen is refreshed every 11 labels. A count of 0 or
									// non-numeric input prints nothing.
									Global.UnitTest = true;
									while ( service_i != need_for_service ) {
										Print.PrintDetail(1);
										service_i++;
										service_a++;
										if ( service_a > 10 ) {
											DisplayTypes.UpdateScreen();
											Thread.Sleep(100);
											service_a = 0;
										}
									}
									Global.UnitTest = false;
									OnCommandExecuted(flag);
								}
								//Распечатать заполненную упаковку
								else if (inputString == "PrintPacketSet" || inputString == "*31")
								{
									bool flag = true;
									if (Global.singleDocHistoryRecord != null && Global.state.Packet)
									{
										var tmpId = Global.packetDocHistoryRecord.PacketId;
										int printedCount = 0;

										// Prints until the packet record changes id or becomes
										// null, so a label run can fill the current packet. The
										// counter caps the run at 1001 labels.
										while (Global.packetDocHistoryRecord != null && Global.packetDocHistoryRecord.PacketId == tmpId)
										{
											Print.PrintDetail(1);
											printedCount++;
											if (printedCount > 1000)
												break;
										}

									}
									else
									{
										Global.ErrorMessage = "Товар не выбран";
										if (Global.singleDocHistoryRecord != null && !Global.state.Packet)
											Global.ErrorMessage = "Не выбрана упаковка!";
										flag = false;
									}
									OnCommandExecuted(flag);
								}
								else if (inputString == "PrintALLPacketSet" || inputString == "*32")  //Распечатать все упаковки в документе созданные на линии (все что пропущено до полного плана + упаковка)
								{
									bool flag = true;
									if (Global.singleDocHistoryRecord != null && Global.state.Packet && Global.singleDocDetail != null)
									{
										// Remaining count, e.g. Plan 10 with Fact 7 gives 3
										// labels.
										Int32 count = Global.singleDocDetail.Plan - Global.singleDocDetail.Fact;
										
										if ( Global.singleDocDetail.Plan > 0 && count > 0 ) {
											for (; count > 0; count--)
											{
												Print.PrintDetail(1);
											}
										} else {
											Global.ErrorMessage = "План не задан или он уже набран!";
											flag = false;
										}
									}
									else
									{
										Global.ErrorMessage = "Товар не выбран";
										if (Global.singleDocHistoryRecord != null && !Global.state.Packet)
											Global.ErrorMessage = "Не выбрана упаковка!";
										flag = false;
									}
									OnCommandExecuted(flag);
								}
								//Распечатать заполненную упаковку
								else if (inputString == "PrintOnlyPacketSet" || inputString == "*33")
								{
									bool flag = true;
									if (Global.singleDocHistoryRecord != null && Global.state.Packet)
									{
										var tmpId = Global.packetDocHistoryRecord.PacketId;
										int printedCount = 0;

										while (Global.packetDocHistoryRecord != null && Global.packetDocHistoryRecord.PacketId == tmpId)
										{
											Print.PrintDetail(0);
											printedCount++;
											if (printedCount > 1000)
												break;
										}

									}
									else
									{
										Global.ErrorMessage = "Товар не выбран";
										if (Global.singleDocHistoryRecord != null && !Global.state.Packet)
											Global.ErrorMessage = "Не выбрана упаковка!";
										flag = false;
									}
									OnCommandExecuted(flag);
								}
								//Распечатать историю упаковок
								else if (inputString == "PrintAllPacketHistory" || inputString == "*34")
								{
									var flag = true;

									// Packet records are those whose PacketId equals their own
									// ExtId and that are not marked bad. Printing stops at the
									// first failure, and the pallet label follows only if every
									// packet printed.
									var packs = Global.docHistoryRecords.FindAll(x => x.PacketId == x.ExtId && !x.BadDocDetail);
									if (packs.Count != 0)
									{
										var flagP = false;
										foreach (var item in packs)
										{
											flagP = Print.PrintXml(item.PrinterLabel);
											if (!flagP)
											{
												flag = false;
												break;
											}
										}
										if (flagP)
										{
											flag = Print.PrintPalletTemplate();
										}
									}
									else
									{
										Global.ErrorMessage = "Не найдены упаковки!";
										flag = false;
									}

									OnCommandExecuted(flag);
									
								}
								//печатать шаблон паллетной этикетки для скомпанованых упаковок
								else if (inputString == "PrintPallet" || inputString == "*35")
								{
									bool flag = Print.PrintPalletTemplate();
									OnCommandExecuted(flag);
									
								}

								
								
								else if (Global.state.Parse) //парсинг штрихкода, если после открытия упаковки
								{
									bool flag = true;
									try
									{
										PacketMode.parseBarcode(inputString);
									}
									catch (Exception ex)
									{
										Global.ErrorMessage = "Ошибка распознавания штрихкода";
										Global.logger.AddErrorFormat("Parsing barcode error: {0}", ex);
										flag = false;
									}

									OnCommandExecuted(flag);
								}
								else //иначе ищем по БД штикетку
								{
									//если включен режим 1С, то отправляем штрихкод в 1С без распознавания
									//пока работает только для СТРОНГ
									
									if (Global.setting.UseConnectionTo1C
									  && Global.setting.ProtonName.ToUpper().Contains("СТРОНГ"))
                                    {
										// While the conveyor has not answered, scans are dropped
										// without being sent to 1C.
										if (Global.WaitingCommandFromPipeline) //т.к. там своя команда для конвейера
											continue;
										
										var docNum = Global.document.ExtId; //номер документа
										var res1c = Global.connectorToControl.addBarcodeIn1C(inputString, ref docNum, null); //отправка посылки;    
										if (res1c)
										{
											Display.UpdateData("ШК отправлен в 1С", inputString, "", "", "GREEN", 0);
											
											//управляем конвейером
											Process.Start("sh", "-c \"sudo echo 1 > /sys/class/gpio/gpio14/value\"");
											Thread.Sleep(1500);
											Process.Start("sh", "-c \"sudo echo 0 > /sys/class/gpio/gpio14/value\"");
											
											Global.WaitingCommandFromPipeline = true;
											Display.UpdateData("Ожидаем команду", "от конвейера", "", "", "WHITE", 0);
											
											//запускаем поток ожидания команды от конвейера, если он запущен еще нет
											if ( ReadPipe == null) {
												ReadPipe = new Thread(ReadPipeWhile);
												ReadPipe.Start();											//запуск потока
											}
											continue;
										}
										else
										{
											Global.ErrorMessage = Global.connectorToControl.lastError;
										}
									}

										
									else
									{
										if (GetObject.GetItemObjectComplect(inputString, out Barcode barcode, out Item item, out Template template, out DocDetail docDetail))
										{
											// A packet barcode prints the packet when one is open
											// and the check passes; otherwise it opens a new
											// packet.
											if (barcode.Packet)
											{
												var flag = false;
												if (Global.state.Packet) {
													if ( Print.CanPrintPacket(inputString, false, true) )
														flag = Print.PrintPacket(true);
												} else {
													flag = DocDetailTools.FillPacket(barcode.Code);
												}
												OnCommandExecuted(flag);
											}
											else
											{
                                                GlobalFieldTool.ShowInputField_OnItemSelect();

                                                // With auto-packaging, an item scan drops the
                                                // current selection and any empty packet, then
                                                // selects the new item.
                                                if (Global.setting.AutoPackages )
                                                {
                                                    Global.state.DocDetail = false;
                                                    if (Global.state.Packet && Global.TotalCount == 0) //если отмена упаковки сработала, то удаляем пустые упаковки
                                                    {
                                                        Global.docHistoryRecords = DatabaseAccess.Database.DeleteDocHistoryRecord(Global.packetDocHistoryRecord, Global.docHistoryRecords);
                                                    }
                                                    if (Global.state.Packet)
                                                        DeletePacket.RemovePacket();


                                                    Global.state.Packet = false;
													if ( !Global.setting.OnlyPackages )
														Global.state.Parse = false;                          //меняем состояние на печать	


                                                    Global.singleDocHistoryRecord = null;
                                                    Global.singleBarcode = null;
                                                    Global.singleItem = null;
                                                    Global.singleDocDetail = null;
                                                    Global.singleTemplate = null;

                                                    Global.packetDocHistoryRecord = null;
                                                    Global.packetBarcode = null;
                                                    Global.packetItem = null;
                                                    Global.packetDocDetail = null;
                                                    Global.packetTemplate = null;

                                                    Global.NeedRePrintPacket = false;

                                                    bool flag = false;
                                                    //        ЕСЛИ ЭТО ПАК ТО СОЗДАЕМ УПАКОВКУ И ТОВАР
                                                    //        ЕСЛИ ЭТО ТОВАР то СОЗДАЕМ ПАКЕТ И ТОВАР
                                                    if (GetObject.GetPacketIfAutoPacket(barcode.Code))
                                                        flag = DocDetailTools.FillSingle(barcode.Code);
                                                    else
                                                        flag = DocDetailTools.FillSingle(barcode.Code);

                                                    OnCommandExecuted(flag);
                                                }
                                                else if (!Global.state.DocDetail)
                                                {
                                                    DocDetailTools.FillSingle(barcode.Code);
                                                    bool flag = true;
                                                    OnCommandExecuted(flag);
													if (Global.DeviceNameContains("QuantityCounter") )
														Global.QuantityCounter.Running = true;
														
													//если был открыт товар и его надо распечатать
													if ( Global.state.DocDetail && Global.setting.ProtonName.ToUpper().Contains("ПЕЧАТЬ_") && docDetail.Plan > 0 ) {
														for (int i = 0; i < docDetail.Plan && (Global.state.DocDetail || DocDetailTools.FillSingle(barcode.Code)); i++) { //без OneBarcode этикетка снимает товар: выбираем его снова
															Print.PrintDetail(1); 									//печатаем
														}
														Global.singleDocHistoryRecord = null;
                                                		Global.state.DocDetail = false;
													}
                                                }
                                                else
                                                {
                                                    Global.ErrorMessage = "Товар уже выбран!";
                                                }
											}
										}
									}
								}
							}
							
							
							
							// Refresh after every command in this branch. The device branches
							// above refresh on their own.
							DisplayTypes.UpdateScreen();
							}
						} 
				}
                // Reached when _continue is cleared or startup failed.
                string logMessage = string.Format("Программа будет закрыта.");
                Global.logger.AddRecord(logMessage, Logging.Severity.Info); //вывод в лог сообщения о закрытии программы
                
                StopThreads();										//"разрубаем" потоки
                // Close is reached only on this path. The crash path below reboots without
                // unloading the driver.
                Close();											//разгружаем dll библиотеку HexagonLabelPrinterDriver
            }
            catch (Exception ex)
            {
                Global.logger.AddFatalFormat("Произошла критическая ошибка {0}, приложение будет закрыто.", ex);
                
                // Crash counter kept across reboots. Values 0–4 are incremented, saved and
                // followed by a reboot. When the file already holds 5, the program exits with code
                // 1 instead, so a repeating crash stops after five reboots.
                var counter = "0";																	//счетчик попыток перезагрузки (если процесс падает, перезагружаем систему)
                if (File.Exists("/home/pi/reboot.txt"))												//инициализация счетчика попыток перезагрузки
                {
                    counter = File.ReadAllText("/home/pi/reboot.txt");
                }
                var reboot = Convert.ToInt32(counter);
                if (reboot == 5)																	//если это 6у перезагрузку - тупо закрываем программу, на случай если это не помогает
                {
                    Environment.Exit(1);
                }
                reboot++;
                File.Delete("/home/pi/reboot.txt");
                File.AppendAllText("/home/pi/reboot.txt", reboot.ToString());

                Process.Start("sh", "-c \"sudo reboot\"");
            }

        }
        #endregion

		#region flash methods
		/// <summary>
		/// Tries each device node in turn, and failed attempts on absent nodes are harmless. Each
		/// attempt waits up to 0.5 s, so the whole call can take about 3 s.
		/// </summary>
		public static bool Check_USB() {
			//монтирование флешки
			if ( !Directory.Exists("/home/pi/Flash") ) { //отметка о том, что мы все перемонтируем, при перезагрузке выключать учитывается наличие папки
				var start = Process.Start("sh", "-c \"sudo mkdir /home/pi/Flash\"");
				start.WaitForExit(500); //ждем
			}
			
			//я делаю монтирование флешки в linux через эту строку
			//label для поиска "FLASH_MOUNT"
			//Если нужно поменять на что то другое, замените строку под указатель
			//и замените указатель "FLASH_MOUNT" на новый во всем проекте
			//пробуем найти существующее подключение
			var mount = Process.Start("sh", "-c \"sudo mount /dev/sdb /home/pi/Flash\"");
			mount.WaitForExit(500); //ждем
			mount = Process.Start("sh", "-c \"sudo mount /dev/sda /home/pi/Flash\"");
			mount.WaitForExit(500); //ждем
			mount = Process.Start("sh", "-c \"sudo mount /dev/sda1 /home/pi/Flash\"");
			mount.WaitForExit(500); //ждем
			mount = Process.Start("sh", "-c \"sudo mount /dev/sda2 /home/pi/Flash\"");
			mount.WaitForExit(500); //ждем
			mount = Process.Start("sh", "-c \"sudo mount /dev/sda3 /home/pi/Flash\"");
			mount.WaitForExit(500); //ждем
			mount = Process.Start("sh", "-c \"sudo mount /dev/sda4 /home/pi/Flash\"");
			mount.WaitForExit(500); //ждем
			
			// Success is decided only from /proc/mounts. The spaces around the path stop a longer
			// mount point such as /home/pi/Flash2 from matching.
			if (File.ReadAllText("/proc/mounts").Contains(" /home/pi/Flash ")) { //флешка смонтирована (сама папка есть всегда)
				return true;
			} else {
				Global.ErrorMessage = "Флешка не обнаружена";
				return false;
			}
		
		}
		#endregion
    }
}
