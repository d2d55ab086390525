using BravaTro.Utils;
using BravaTro.Utils.Logging;
using ValroDor;
using System;
using System.Collections.Generic;

namespace BravaTro
{
    /// <summary>
    /// Глобальный класс проекта
    /// </summary>
    public class Global
    {
        /// <summary>
        /// Структура процесса работы с документом
        /// </summary>
        public struct State
        {
            /// <summary>
            /// Flags of the current scan cycle. CloseDocument clears Packet and DocDetail, and
            /// clears Parse only outside packages-only mode.
            /// </summary>
            public bool DocDetail; //Флаг становится установленным, если существует деталь, соответвующая последнему отсканированному товару или штриход-коду и ранее ни один код-товар не сканировался в текущем документе.             
            public bool Document; //Флаг становится установленным при создании, либо при открытии ранее завершенного документа.
            public bool Packet;      //Флаг становится установленным, если в документе происходила привязка к рабочему ШК.  СБРОС: AUTO - Печать выполнена; MANUAL? - операция Финиш.            
            public bool Stable; //Флаг становится установленным при получении определенного режима работы весов. Между значениями с сигналом «неустойчив» более таймаута.            
            public bool Parse; //Флаг становится установленным, после сканирования ШК упаковки и ранее товара и деталей не было.

        }

        /// <summary>
        /// Информация о привязанном к порту принтере
        /// </summary>
        public struct PrinterInfo
        {
            public UInt16 VID;
            public UInt16 PID;
            public int USBPort;
            public String FileName;
            public Setting.PrinterSetting setting;
        }

        public static Document document;

        public static Setting setting;

        public static ValroDor.Weighters weighter;

        public static Item singleItem;
        public static Template singleTemplate;
        public static Barcode singleBarcode;
        public static DocDetail singleDocDetail;
        public static Item packetItem;
        public static Barcode packetBarcode;
        public static Template packetTemplate;
        public static DocDetail packetDocDetail;
        public static User activeUser;
        public static string activeUserID;

        public static List<PrinterInfo> printers;

        public static DocHistory singleDocHistoryRecord;
        public static DocHistory packetDocHistoryRecord;

        public static string currentCommand = "";

        public static String Version;

        public static int TotalCount;

        public static State state;

        public static List<DocHistory> docHistoryRecords;

        public static String ErrorMessage;

        public static Boolean MainBarcodeRequest = true;

        public static Random rand;

        public static Boolean UnitTest = false; //При запуске программы показывать кнопку Unittest


        public static Boolean NeedRePrintPacket = false; /*Флаг становится установленным, когда при сканировании 1 и 2 штрихкода 
                                                                         ШК относятся к разным единицам товара и в этом случае второе сканирование
                                                                         дополнительной печати ШК (МПЗ, БОКС и т.п. ) не происходит, а документу на 
                                                                         печать передается само сообщение о разных товарах и нужно повторно 
                                                                         напечатать второй ШК*/

        /// <summary>
        /// Объект подключения UDP
        /// </summary>
        public static ConnectorToControl connectorToControl = new ConnectorToControl();
        public static Boolean WaitingCommandFromPipeline = false;

        public static void ChangeDeviceName(string newName)
        {
            // An empty name is ignored, and any open document is kept.
            if (string.IsNullOrEmpty(newName))
            {
                return;
            }

            // An open document is closed and its final label printed under the old name, because
            // CloseDocument picks its print mode by ProtonName.
            if (document != null)
            {
                DocumentTools.CloseDocument();
            }

            // The same lock guards DeviceNameContains, so a name check never runs between the
            // rename and its database write.
            lock (_criticalSection)
            {
                // Настроек может и не быть, т.к. мы можем восстановливаться 
                // после сбоя и база может быть создана только сейчас.

                // поэтому не проверяем setting != null.
                setting.ProtonName = newName;
                DatabaseAccess.Database.SetSettings(setting);
            }
        }

        public static bool DeviceNameContains(string match)
        {
            // Returns false for an empty match. Without this check, IndexOf with an empty string
            // would match every name.
            if (string.IsNullOrEmpty(match))
            {
                return false;
            }

            bool retvalue;

            lock (_criticalSection)
            {
                // Настроек может и не быть, т.к. мы можем восстановливаться 
                // после сбоя и база может быть создана только сейчас.

                // поэтому не проверяем setting != null.
                retvalue = setting.ProtonName.IndexOf(match, StringComparison.OrdinalIgnoreCase) >= 0;
            }

            return retvalue;
        }


        private static readonly object _criticalSection = new object();

        public static Logger logger = new Logger();

        public static Boolean ExecutingRemoteCommand = false;

        /// <param name="dateTime">Текущее время в формате "dd.MM.yyyy; HH:mm" или "ddMMyyyy HHmm"</param>
        public static Boolean SetCurrentDateTime(string dateTime)
        {
            // НЕЛЬЗЯ МЕНЯТЬ ВРЕМЯ ВО ВРЕМЯ ОТКРЫТОГО ДОКУМЕНТА. При создании документа - записываем в БД время его создания,
            // а отчистка старых документов происходит по разнице времени создания документов и текущего значения. Если бы
            // была возможность сменить время во время документа - программа бы очищала данные по открытым документам.
            if (state.Document || document != null)
            {
                Global.ErrorMessage = "Открыт документ.";
                logger.AddError("Cannot change date and time, a document is opened.");
                return false;
            }

            if (string.IsNullOrEmpty(dateTime))
            {
                Global.ErrorMessage = "Пустая дата и время!";
                logger.AddError("Cannot change date and time, value is empty.");
                return false;
            }

            // "ddMMyyyy" alone sets the time to midnight. Any surrounding white space is accepted.
            string[] formats = { "dd.MM.yyyy; HH:mm", "ddMMyyyy HHmm", "ddMMyyyyHHmm", "ddMMyyyy" };

            DateTime retDate;
            if (!DateTime.TryParseExact(dateTime,
                    formats,
                    System.Globalization.CultureInfo.CurrentCulture,
                    System.Globalization.DateTimeStyles.AllowWhiteSpaces,
                    out retDate))
            {
                Global.ErrorMessage = "Неверный формат даты, см лог.";
                logger.AddErrorFormat("Supplied datetime string was {0}", dateTime);
                return false;
            }

            // MMddHHmmyyyy is the month-day-hour-minute-year form that date accepts for setting
            // the clock.
            string args = string.Format("-c \"sudo date {0}\"", retDate.ToString("MMddHHmmyyyy"));
            using (var p = System.Diagnostics.Process.Start("sh", args))
            {
                // Only the date command is awaited. A non-zero exit code fails the call before the
                // hardware clock is written.
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    Global.ErrorMessage = "Не удалось установить дату и время.";
                    logger.AddErrorFormat("Cannot change date and time, date exited with code {0}", p.ExitCode);
                    return false;
                }
            }

            // записываем системное время в железо RTC (Real-Time-Clock) таким образом, при загрузке системы 
            // она восстановит время из RTC.
            using (var p = System.Diagnostics.Process.Start("sh", "-c \"sudo hwclock -w\""))
            { }

            return true;
        }

        public static Boolean SetTimeZone(string timeZone)
        {
            //__Internal_Assumption: "sudo timedatectl list-timezones" при равенстве UTC и времени 
            // на дисплее выдает значение Etc/UTC, будем считать, что это нормальный формат свременной зоны, 
            // что все остальные будут вида Azia/Yakutsk. Если данная команда возвращает нечто другое, будем считать,
            // что форматы разные и надо будет разбираться отдельно, например: или через команду "sudo timedatectl set-timezone UTC +3" 
            // или полный путь до template файла необходимой временной зоны.

            if (state.Document || document != null)
            {
                Global.ErrorMessage = "Открыт документ.";
                logger.AddError("Cannot change time zone, a document is opened.");
                return false;
            }

            if (string.IsNullOrEmpty(timeZone))
            {
                Global.ErrorMessage = "Пустой часовой пояс!";
                logger.AddError("Cannot change time zone, value is empty.");
                return false;
            }

            // Keeps the text before the first double space, so a list line such as "Europe/Moscow
            // (MSK, +0300)" becomes "Europe/Moscow".
            int index = timeZone.IndexOf("  ");
            if (index != -1)
            {
                timeZone = timeZone.Remove(index);
            }

            // The value goes into a shell command line. Only letters, digits and _ + - / are
            // accepted, with white space allowed only at the ends.
            if (!System.Text.RegularExpressions.Regex.IsMatch(timeZone, @"^\s*[A-Za-z0-9_+\-/]+\s*$"))
            {
                Global.ErrorMessage = "Неверный часовой пояс!";
                logger.AddErrorFormat("Invalid time zone {0}", timeZone);
                return false;
            }

            string args = string.Format("-c \"sudo timedatectl set-timezone {0}\"", timeZone);
            // The process is not awaited and its exit code is not read. The result is always true
            // once the value passes the checks above.
            using (var p = System.Diagnostics.Process.Start("sh", args))
            { }

            // записываем системное время в железо RTC (Real-Time-Clock) таким образом, при загрузке системы 
            // она восстановит время из RTC.
            using (var p = System.Diagnostics.Process.Start("sh", "-c \"sudo hwclock -w\""))
            { }
            return true;
        }

        public static RemoteCommand RemoteCmd = new RemoteCommand();

        public static WeightSender WeightSender = new WeightSender();

        public static QuantityCounter QuantityCounter = new QuantityCounter();
    }

    /// <summary>
    /// Методы для получения объектов БД по штриходу
    /// </summary>
    public class GetObject
    {
        /// <summary>
        /// Поиск Итема по штрихкоду (т.е. по коду туары)
        /// </summary>
        public static Item GetItemFromBarcode(string barcode)
        {
            // Two forms are tried in order. A 13-digit code with a valid check digit is looked up
            // by its five digits from position 2. Otherwise the string is read as a longer code
            // that contains an embedded item code.
            Item singleItem = null;

            if (barcode.Length == 13)// штрихкод может быть ШК с единицей товара, тогда берем 5 цифр, начиная с третьей
            {
                if (Values.EAN13_check(barcode.Substring(0, 12)).ToString() == barcode[12].ToString())
                {
                    singleItem = DatabaseAccess.Database.SelectItemByBarcode(barcode.Substring(2, 5));
                }
            }

            // Also reached when the 13-digit form passed its check but found no item.
            if (singleItem == null) // штрихкод может быть KM и тогда ...
            {
                int itemsIndex = 0;

                if (barcode.Length > 1 && barcode[0] == '0') //KMS-33915 В начале штрихкода первый ноль
                {
                    if (barcode[1] == '0' || barcode[1] == '1') //KMS-33915 Второй ноль или 1 без разницы
                    {
                        if (barcode[1] == '1')
                        {
                            // With "01" at the start, the 14-digit item code begins at position 2.
                            itemsIndex = 2;
                        }
                        else if (barcode.Length > 21 && barcode[21] == '1') //если второй 0, проверяем  21-ый символ на 1, определяем следующие 8 цифр
                        {
                            // With "00" at the start, 18 more characters follow. A '1' at index 21
                            // then marks the item code, which starts at position 22.
                            itemsIndex = 22;
                        }

                        // Too short a string, or no marker found, leaves the item null.
                        if (itemsIndex != 0 && barcode.Length >= itemsIndex + 14) //определяем EAN
                        {
                            var innerCode = barcode.Substring(itemsIndex, 14);
                            if (Values.EAN13_check(innerCode.Substring(0, 12)).ToString() == innerCode[12].ToString())
                            {
                                // Both the 13th and the 14th digit must match check digits
                                // computed over the digits before them. Only then is the item
                                // looked up by the first 13 characters.
                                if (Values.EAN13_check(innerCode.Substring(0, 13)).ToString() == innerCode[13].ToString())
                                    singleItem = DatabaseAccess.Database.SelectItemByBarcode(innerCode.Substring(0, 13));
                            }
                        }
                    }
                }
            }

            return singleItem;
        }

        /// <summary>
        /// Поиск отдельных объектов по введенному штрихкоду
        /// </summary>
        public static Boolean GetItemObjectComplect(string code, out Barcode barcode, out Item item, out Template template, out DocDetail docDetail)
        {
            barcode = new Barcode();
            item = new Item();
            template = new Template();
            docDetail = new DocDetail();
            try
            {
                item = DatabaseAccess.Database.SelectItemByBarcode(code);

                if (item == null)
                {
                    Global.ErrorMessage = "В базе данных нет товара с таким штрихкодом!";
                    return false;
                }

            }
            catch (Exception ex)
            {
                Global.logger.AddRecord("Select scanned item or scanned template error: " + ex, Severity.Error);
                Global.ErrorMessage = "Ошибка при поиске товара в базе";
                return false;
            }

            try
            {
                barcode = DatabaseAccess.Database.SelectBarcodeByBarcode(code);

                if (barcode == null)
                {
                    Global.ErrorMessage = "В базе данных нет такого штрихкода!";
                    return false;
                }
            }
            catch (Exception ex)
            {
                Global.logger.AddRecord("Select scanned item or scanned template error: " + ex, Severity.Error);
                Global.ErrorMessage = "Ошибка при поиске штрихкода в базе";
                return false;
            }

            try
            {
                template = DatabaseAccess.Database.SelectTemplateByBarcode(code);

                if (template == null)
                {
                    Global.ErrorMessage = "В базе данных нет шаблона с таким штрихкодом!";
                    return false;
                }

                // With "NO_PRINT" in the device name, no printer checks are made.
                if (!Global.setting.ProtonName.ToUpper().Contains("NO_PRINT")) //KMS-32386 Hack для пилота, когда печать не нужна
                {
                    if (template.USBPort != 0)
                    {
                        var templateUsbPort = template.USBPort;
                        if (Global.printers.Count == 0) // в автоматах если вообще ничего не печатается, то не определились принтеры, их и так нет
                        {
                            if (!PrinterCheck.StartPrinterChecking())
                            {
                                Global.ErrorMessage = "Нет подключенных принтеров!";
                                return false;
                            }
                        }

                        bool printFlag = true; // ошибку о не подключенном принтере выдавать только тогда, когда печать действительно бы была, иначе могут быть ложно
                        if (template.USBPort == 0) printFlag = false; // ошибку о не подключенном принтере выдавать только тогда, когда печать действительно бы была, иначе могут быть ложно
                        // While Parse is set, a non-packet barcode prints nothing, so a missing
                        // printer is not an error for it.
                        if (Global.state.Parse && !barcode.Packet) printFlag = false;

                        //если не нашли порт нужного принтера - пробуем найти заново
                        if (Global.printers.FindIndex(x => x.USBPort == templateUsbPort) == -1)
                        {
                            PrinterCheck.StartPrinterChecking();
                        }

                        if (Global.printers.FindIndex(x => x.USBPort == templateUsbPort) == -1 & printFlag)
                        {
                            Global.ErrorMessage = "К USB-порту " + template.USBPort.ToString() + " не подключен принтер!";
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.logger.AddRecord("Select scanned item or scanned template error: " + ex, Severity.Error);
                Global.ErrorMessage = "Ошибка при поиске шаблона в базе";
                return false;
            }

            try
            {
                docDetail = DatabaseAccess.Database.SelectDocDetailsByDocId(Global.document.ExtId).Find(x => x.Barcode == code);

                if (docDetail == null)
                {
                    // In plan-only mode, a non-packet barcode outside the plan is refused while a
                    // packet is bound. Otherwise a detail with plan and fact 0 is added for it.
                    if (Global.setting.FindBarcodeOnlyInPlan)
                    {
                        if (!barcode.Packet && Global.state.Packet)
                        {
                            Global.ErrorMessage = "Штрихкода нет в плане!";
                            return false;
                        }
                    }

                    docDetail = new DocDetail { IdDoc = Global.document.ExtId, Fact = 0, Plan = 0, Barcode = code, TemplateId = template.ExtId, ExtId = Guid.NewGuid().ToString() };
                    DatabaseAccess.Database.AddDocDetail(docDetail);
                }
            }
            catch (Exception ex)
            {
                Global.logger.AddRecord("Select scanned item or scanned template error: " + ex, Severity.Error);
                Global.ErrorMessage = "Ошибка при поиске детали в базе";
                return false;
            }

            // The template stored in the document detail takes precedence over the template found
            // by barcode.
            if (!string.IsNullOrEmpty(docDetail.TemplateId) && docDetail.TemplateId != template.ExtId)
            {
                try
                {
                    template = DatabaseAccess.Database.SelectTemplateByExtId(docDetail.TemplateId);

                    if (template == null)
                    {
                        Global.ErrorMessage = "В базе данных нет шаблона, указанного в детали документа!";
                        return false;
                    }

                }
                catch (Exception ex)
                {
                    Global.logger.AddRecord("Select scanned item or scanned template error: " + ex, Severity.Error);
                    Global.ErrorMessage = "Ошибка при поиске шаблона в базе";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Метод привязки к рабочему ШК
        /// </summary>
        public static Boolean GetPacket(string barcode)
        {
            Item item = DatabaseAccess.Database.SelectItemByBarcode(barcode);

            if (item == null)
            {
                Global.ErrorMessage = "В базе данных нет товара с таким штрихкодом!";
                return false;
            }

            List<Barcode> barcodes = DatabaseAccess.Database.SelectBarcodesForItem(item).FindAll(x => x.Packet);
            // Exactly one packet barcode is needed. With none or several, the user must choose the
            // packaging.
            if (barcodes.Count != 1)
            {
                Global.ErrorMessage = "Выберите упаковку!";
                return false;
            }

            return DocDetailTools.FillPacket(barcodes[0].Code);
        }

        /// <summary>
        /// Метод для автомата
        /// </summary>
        public static Boolean GetPacketIfAutoPacket(string barcode)
        {
            Item item = DatabaseAccess.Database.SelectItemByBarcode(barcode);

            if (item == null)
            {
                Global.ErrorMessage = "В базе данных нет товара с таким штрихкодом!";
                return false;
            }

            List<Barcode> barcodes = DatabaseAccess.Database.SelectBarcodesForItem(item).FindAll(x => x.Packet);
            // Only the first barcode containing "PALLET" is set aside. With BOX and PALLET, BOX is
            // bound; with BOX, PALLET and PALLET2, two remain and the call fails.
            // Global.ErrorMessage is not set on failure.
            Barcode result = barcodes.Find(x => x.Code.ToUpper().Contains("PALLET") && x.Packet);
            if (result != null)
            {
                var ind = barcodes.IndexOf(result);
                barcodes.RemoveAt(ind);
            }
            if (barcodes.Count != 1)
            {
                return false;
            }

            return DocDetailTools.FillPacket(barcodes[0].Code);
        }
    }

    /// <summary>
    /// Класс для работы с настройками
    /// </summary>
    public class SettingsTools
    {
        #region Установка свойств
        /// <summary>
        /// Заполнить необходимые настройки экземярлярами объектов из базы данных.
        /// </summary>
        /// <returns>Признак успешного завершения операции: True - настройки проинициализированны; False - не получилось прочесть настройки</returns>
        public static bool FillSettings(bool lic, bool needConnectToWeight = true)
        {
            try
            {
                // Settings are read first because the scales, the flags below and every later read
                // depend on them. A failure returns before any other global is set.
                Global.setting = DatabaseAccess.Database.SelectActiveSettings();
            }
            catch (Exception ex)
            {
                DisplayTypes.ShowError("Ошибка чтения настроек", true);
                Global.logger.AddErrorFormat("Settings reading error: {0}", ex);
                return false;
            }

            try
            {
                Global.weighter = DatabaseAccess.Database.SelectWeightersByExtId(Global.setting.WeightersId);
            }
            catch (Exception ex)
            {
                DisplayTypes.ShowError("Ошибка чтения списка весов", true);
                Global.logger.AddErrorFormat("Weighters reading error: {0}", ex);
                return false;
            }

            // Packages-only mode starts in Parse state. CloseDocument keeps it there.
            Global.state.Parse = Global.setting.OnlyPackages;

            if (!Global.setting.UseScales)
            {
                // Without scales, neither stable weight nor a minimum weight is required for
                // printing.
                Global.setting.PrintOnStable = false;
                Global.setting.MinWeight = 0;
            }

            if (Global.setting.PrintOnStable)
            {
                // Stable starts set, so printing on stable weight does not wait for the first
                // reading.
                Global.state.Stable = true;
            }

            //Параметр указывает, нужно ли подключаться к весу при старте программы,
            //KMS-31735 сейчас подключение нужно только через пайп. Подключение через пайп
            //настроено внутри connectToWeight, но сообщения на дисплей оно не выводит, их выводит пайп.
            //Поэтому подключаемся напрямую, не через пайп,
            //чтобы выводить сообщения об ошибках на дисплей.
            if (needConnectToWeight)
            {
                try
                {
                    WeightTools.connectToWeight(Global.weighter);
                }
                catch (Exception ex)
                {
                    DisplayTypes.ShowError("Ошибка инициализации подкл. весов", true);
                    Global.logger.AddErrorFormat("Error occured while connecting to weighter: {0}", ex);
                    return false;
                }
            }

            return true;
        }
        #endregion
    }


}
