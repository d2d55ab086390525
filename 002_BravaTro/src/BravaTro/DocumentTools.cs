using BravaTro.Utils.Logging;
using ValroDor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace BravaTro
{
    /// <summary>
    /// Методы создания и закрытия документа
    /// </summary>
    public class DocumentTools
    {
        /// <summary>
        /// Returns false only when a user ID scan was requested and came back empty. FillDocument
        /// then drops the document being created or opened.
        /// </summary>
        private static Boolean GetUserID(out string userID)
        {
            userID = "";

            if (String.IsNullOrEmpty(Global.activeUserID) == false) userID = Global.activeUserID;

            // With ID change turned off, the ID comes from Global.activeUserID, or stays empty,
            // and no scan is requested.
            if (Global.setting.UseIdChange == false) return true; // смена пользователя запрещена

            userID = DisplayTypes.ShowScanUserID(false); // Происходит активация готовности сканирвоания ид пользователя.

            if (string.IsNullOrEmpty(userID))
            {
                userID = "";
                return false;
            }

            if (!Global.setting.FindUseridInBd) return true; // В аккаунты не ходим, штрихкод может быть любой.

            // Runs only when scanned IDs are looked up in the database; otherwise any scanned
            // string is used as the user ID.
            Global.activeUser = DatabaseAccess.Database.SelectUsersByUserId(userID);

            return true;
        }

        /// <summary>
        /// В режиме сканирования довериетльного устройства miniScan или ru-Scan неы необходимости захватывать NINE-TEN
        /// эти кнопки будут блокировать ввод штрих-кодов
        /// перекодируем
        /// </summary>
        /// <param name="value">отсканированное значение</param>
        public static string DecodeScanBarcode(string value)
        {
            // Any failure gives an empty string. Callers treat that as "no decoded ID" and look it
            // up like any other ID.
            string res = "";
            try
            {
                // Restores standard base64 from the URL-safe alphabet. Appending "==" turns a
                // 22-character code into 24 characters, which is 16 bytes, the exact length the
                // Guid constructor needs. Any other length or a bad character throws.
                value = value.Replace("_", "/").Replace("-", "+");
                res = new Guid(Convert.FromBase64String(value + "==")).ToString();
            }
            catch (Exception ex)
            {
                return res;
            }

            return res;
        }

        /// <summary>
        /// Создание/открытие существующего документа по штрихкоду
        /// </summary>
        /// <param name="scanner_string">Отсканированная строка</param>
        public static void CreateDocument(string scanner_string)
        {
            // при запуске программы и при создании документа 
            // проверяем таблицу 'Документы' в БД не большое ли она кол-во записей
            if (Global.setting.ControlDBSize && Global.setting.SaveDocDetails)
            {
                // The trim runs only when the size limit and detail saving are both turned on. It
                // happens before the document is created or opened.
                DisplayTypes.ShowDBClear();
                if (DatabaseAccess.Database.LeaveNumberOfLinesInTheTable("DOC_HISTORY", Global.setting.MaxDBSize, out Global.ErrorMessage))
                {
                    //изменим размер файла БД
                    var fi = new FileInfo(@"/home/pi/sw_database.sqlite");
                    // Integer division in megabytes: a file of 524,287,999 bytes gives 499 and is
                    // not vacuumed. VACUUM runs only after the history trim succeeded.
                    if ((fi.Length / 1024 / 1024) >= 500)
                    {
                        string err = string.Empty;
                        if (DatabaseAccess.Database.Vacuum(out err) == false)
                        {
                            var msg = string.Format("Не удалось выполнить команду VACUUM в БД, текст ошибки {0}", err);
                            Global.logger.AddError(msg);
                        }
                    }
                }
                else
                {
                    var msg = string.Format("Не удалось очистить таблицу \"Документы\" в БД! {0}", Global.ErrorMessage);
                    Global.logger.AddError(msg);
                }
            }

            //Если винда сгенерировала команду на открытие файла, который был привязан к программе,
            //DocId будет равно *1, но мы не должны создавать новый документ. Непонятно кто винде что подключил, 
            // файл типа .db не обрабатываем должны.
            if (scanner_string == "CreateDocument" || scanner_string == "*1")
            {
                // The document stays unchanged and the caller gets the reason in
                // Global.ErrorMessage.
                if (!Global.setting.AllowToCreateNewDocument)
                {
                    // KMS-32613 Если сканируют штриход 'создать документ',
                    // установлена настройка 'программа может создавать документы' в значении 'нет' и 
                    // проверить наличие задачи по 1с задачи по заполнению документа.
                    Global.ErrorMessage = "Запрещено создавать новые документы!";
                    return;
                }

                String command = ""; // так же будет ответом на запрос о 1С задаче
                // The 1C reply, when there is one, becomes the new document's ExtId. With no 1C
                // connection or an empty reply, a fresh GUID is used.
                if (!Global.setting.UseConnectionTo1C || Global.connectorToControl.addBarcodeIn1C("", ref command))
                {
                    //Мы либо попросили и пришел ответ, либо не просили и дальше работаем по старому сценарию

                    //Если от 1с нет ответа, вс идем по старому сценарию
                    if (string.IsNullOrEmpty(command))
                    {
                        command = System.Guid.NewGuid().ToString();
                    }
                    // При открытии нового документа устанавливаем ему не очищенные настройки, т. е. не администраторские, хотя часть настроек записываем как администраторские.            
                    Global.document = DatabaseAccess.Database.CreateDocument(command);
                    // A false return has already cleared Global.document, so nothing is written to
                    // the database.
                    if (!FillDocument(false))
                    {
                        return;
                    }

                    // The document row is added before the open flag is set. The UpdateDocument
                    // call afterwards stores the state set by FillDocument.
                    DatabaseAccess.Database.AddDocument(Global.document);

                    // A new document does not limit scanned barcodes to plan details.
                    // GetItemObjectComplect reads this flag.
                    Global.setting.FindBarcodeOnlyInPlan = false;

                    Global.state.Document = true;
                    DatabaseAccess.Database.UpdateDocument(Global.document);

                    // Если в таблице администрирования установлен режим печати номера документа при его создании, то печатаем номера документов.
                    if (Global.setting.PrintDocumentIdWhenItIsCreated)
                    {
                        PrintDocumentId(Global.document.ExtId);
                    }
                }
                else
                {
                    Global.ErrorMessage = Global.connectorToControl.lastError;
                    return;
                }
            }
            else
            {
                // A 32-character ID is taken as a GUID without dashes. Dashes are inserted from
                // the highest offset down so the earlier offsets stay valid: 8-4-4-4-12, 36
                // characters.
                if (scanner_string.Length == 32)
                {
                    var sb = new System.Text.StringBuilder(scanner_string, 36);
                    scanner_string = sb.Insert(20, "-").Insert(16, "-").Insert(12, "-").Insert(8, "-").ToString(); //KMS-30043
                }
                Global.logger.AddDebugFormat("Document id {0}", scanner_string);
                Global.document = DatabaseAccess.Database.SelectDocumentByExtId(scanner_string);
                // The raw string is tried first. The base64 form is decoded only when no document
                // matches.
                if (Global.document == null)
                {
                    // если не смогли найти документ в бд то возможно от того что строка base-64 кодирования - декодируем
                    Global.document = DatabaseAccess.Database.SelectDocumentByExtId(DecodeScanBarcode(scanner_string));
                    if (Global.document == null)
                    {
                        Global.ErrorMessage = "Ошибка: нет документа с таким ID";
                        return;
                    }
                }

                if (!FillDocument(true))
                {
                    return;
                }

                Global.state.Document = true;

                DatabaseAccess.Database.UpdateDocument(Global.document); // без этого не записывается последнее время для открытого документа

                // Reloads the history of the opened document so later counting and closing see its
                // earlier records.
                Global.docHistoryRecords = DatabaseAccess.Database.SelectDocHistoryRecordsByDocId(Global.document, Global.docHistoryRecords, Global.setting);
            }

            // Runs for both new and opened documents, but not after any early return above.
            GlobalFieldTool.ShowInputField_OnCreateDocument();
        }

        /// <summary>
        /// open = true keeps the existing number and date. For a new document, the number is one
        /// more than the largest numeric document number; non-numeric numbers are skipped. With
        /// numbers "3", "7" and "abc" the result is "8"; with no documents it is "1".
        /// </summary>
        private static Boolean FillDocument(bool open)
        {
            try
            {
                string userID;
                if (!GetUserID(out userID))
                {
                    Global.document = null;
                    return false;
                }

                if (!open)
                {
                    int nextNumber = 1;

                    foreach (var doc in DatabaseAccess.Database.SelectDocuments())
                    {
                        try
                        {
                            if (Convert.ToInt32(doc.Number) >= nextNumber)
                            {
                                nextNumber = Convert.ToInt32(doc.Number) + 1;
                            }
                        }
                        catch
                        {

                        }
                    }

                    Global.document.Number = nextNumber.ToString();
                    Global.document.Date = DateTime.Now;
                }

                Global.document.UserID = userID;
                // State 0 means open; CloseDocument sets 1.
                Global.document.State = 0;// Открыт   

                return true;
            }
            catch (Exception ex)
            {
                // Any exception clears Global.document, so a half-filled document is never added.
                Global.logger.AddErrorFormat("Fill document error: {0}", ex);
                Global.ErrorMessage = "Ошибка инициализации документа";
                Global.document = null;
                return false;
            }
        }

        /// <summary>
        /// Закрывает документ
        /// </summary>
        public static void CloseDocument()
        {
            {

                // Все таки не будем отменять привязку к рабочему ШК. Не помешает при новом сканировании документа.
                Global.printers.Clear();

                // A failure here is logged, but closing goes on: the label is still attempted and
                // all globals are reset.
                try
                {
                    Global.document.State = 1;
                    DatabaseAccess.Database.UpdateDocument(Global.document);
                    // A packet binding with nothing counted leaves an empty packet record. It is
                    // removed so it does not stay in the history.
                    if (Global.state.Packet) //KMS-32783
                        if (Global.TotalCount == 0) //KMS-32783
                        {
                            DatabaseAccess.Database.DeleteDocHistoryRecord(Global.packetDocHistoryRecord, Global.docHistoryRecords); //KMS-32783
                        }
                }
                catch (Exception ex)
                {
                    Global.logger.AddErrorFormat("Close document error: {0}", ex);
                    Global.ErrorMessage = "Ошибка при закрытии документа";
                }

                Global.state.Document = false;

                //если конечный шаблон не определен, а запись для конечного шаблона есть - то ставим шаблон в шк, если нет - берем шаблон из упаковки - нужно для новой логики.
                if (string.IsNullOrEmpty(Global.document.TemplateId) && Global.singleItem != null)
                {
                    List<Barcode> barcodes = DatabaseAccess.Database.SelectBarcodesForItem(Global.singleItem).FindAll(x => x.Code.ToUpper().Contains("PALLET") && x.Packet);
                    if (barcodes.Count != 0)
                    {
                        Global.document.TemplateId = barcodes[0].IdTemplate;
                    }
                    else if (Global.packetBarcode != null)
                    {
                        barcodes = DatabaseAccess.Database.SelectBarcodesForItem(Global.singleItem).FindAll(x => x.Code.ToUpper().Contains("PALLET" + Global.packetBarcode.Code) && x.Packet);
                        if (barcodes.Count != 0)
                        {
                            Global.document.TemplateId = barcodes[0].IdTemplate;
                        }
                    }
                }

                if (string.IsNullOrEmpty(Global.document.TemplateId) == false)
                {
                    Template template = DatabaseAccess.Database.SelectTemplateByExtId(Global.document.TemplateId);
                    if (template == null)
                    {
                        Global.ErrorMessage = "Итоговый шаблон не найден";
                    }
                    // KMS-32386 У клиента один принтер Zebra подключен через USB HUB, пишет что к порту 15 не подключен принтер, т.е. видимо 
                    // прога не видит принтер в списке подключенных, который мог включиться после перезагрузки проги
                    else if (Global.printers.Count == 0 && !PrinterCheck.StartPrinterChecking())
                    {
                        Global.ErrorMessage = "Не могу определить принтер";
                    }
                    else if (Global.printers.FindIndex(x => x.USBPort == template.USBPort) == -1 && template.USBPort != 0)
                    {
                        Global.ErrorMessage = "К USB-порту " + template.USBPort.ToString() + " не подключен принтер!";
                    }
                    else
                    {
                        // Bad and rejected details are skipped. An empty result means nothing
                        // valid was scanned, and no label is printed.
                        var dh = Global.docHistoryRecords.FindLast(x => !x.BadDocDetail && !x.Reject); // Последняя дельталь документа
                        if (dh == null)
                        {
                            Global.ErrorMessage = "Документ пуст!";
                        }
                        else if (Global.setting.ProtonName.ToUpper().Contains("MELSATIA")) // будет печать варианта валидного шаблона
                        {
                            XDocument templateDocument = XDocument.Parse(template.Xml); //получили шаблон в формате XML
                            // Records whose ExtId equals their PacketId are left out, so only item
                            // records fill the F fields.
                            List<DocHistory> histories = DatabaseAccess.Database.SelectDocHistoryRecordsByDocId(Global.document, Global.docHistoryRecords, Global.setting).FindAll(x => x.ExtId != x.PacketId);

                            //каждый вариант печатаем отдельно
                            //variantnumber нулевой отдельная печать
                            
                            var index = 0;
                            // Each pass prints one label from a fresh copy of the template parsed
                            // before the loop, so overwriting template.Xml does not affect later
                            // passes. With 2 F barcodes and 5 records, the passes take 2, 2 and 1
                            // records. The last label loses its unused F barcode.
                            while (index < histories.Count)
                            {
                                //KMS - 32883
                                //в цикле удаляем нужные элементы
                                //удаляем все элементы дерева, кроме варианта, который требуем
                                XDocument templ = XDocument.Parse(templateDocument.ToString());
                                int first = index;

                                foreach (XElement lab in templ.Element("Data").Element("Formatting").Elements("barcode").ToList())
                                {
                                    // Once all records are used, the remaining F barcodes are
                                    // removed like every other barcode.
                                    if (lab.Attribute("fieldname").Value == "F" && index != histories.Count)// если нужно печатать эту ветку
                                    {
                                        //указываем необходимый F код в шаблоне и выводим его на печать

                                        if (lab.Attribute("value").Value.Contains("F1"))
                                        {
                                            // "F1" takes the first F value of the record, and "F2"
                                            // takes the second.
                                            lab.Attribute("value").Value = lab.Attribute("value").Value.Replace("F1", histories[index].F[0]);
                                        }
                                        else if (lab.Attribute("value").Value.Contains("F2"))
                                        {
                                            lab.Attribute("value").Value = lab.Attribute("value").Value.Replace("F2", histories[index].F[1]);
                                        }

                                        index++;
                                    }
                                    else
                                    {
                                        //удаляем остальные барокды из этого шаблона
                                        lab.Remove();
                                    }
                                }

                                //возможно будет нужно переиспользовать item и barcode как единицу
                                Item singleItem = Global.singleItem;
                                Barcode singleBarcode = Global.singleBarcode;
                                template.Xml = @"<?xml version='1.0'?> " + templ.ToString();

                                string printerBarcode;
                                string printerLabel;
                                // The first record supplies the other label fields on every pass.
                                // A failed print stops the loop, and the error is already in
                                // Global.ErrorMessage.
                                if (!Print.PrintLabel(histories[0], template, singleItem, singleBarcode, out printerBarcode, out printerLabel, 1))
                                {
                                    // ошибка в Global.ErrorMessage
                                    DisplayTypes.UpdateScreen();
                                    break;
                                }
                                // A pass that used no record means the template has no F barcode.
                                // One label is printed and the loop ends.
                                if (index == first) // в шаблоне нет штрихкода F - печатается одна этикетка
                                    break;

                            }
                        }
                        else//обычный шаблон, а не для того, чтобы печатать варианты
                        {
                            Item item = DatabaseAccess.Database.SelectItemByExtId(dh.IdItem);
                            Barcode barcode = DatabaseAccess.Database.SelectBarcodeByBarcode(dh.ItemBarcode);
                            Barcode barcodePacket = DatabaseAccess.Database.SelectBarcodesForTemplate(template).ToList().Find(x => x.ItemId == item.ExtId);

                            if (barcodePacket != null)
                            {
                                string printerBarcode;
                                string printerLabel;
                                // A PrintCount of 0 means one copy.
                                int count = barcodePacket.PrintCount == 0 ? 1 : barcodePacket.PrintCount;

                                Print.PrintLabel(dh, template, item, barcode, out printerBarcode, out printerLabel, count);
                            }
                            else
                            {
                                Global.ErrorMessage = "ШК упаковки не найден!";
                            }
                        }
                    }
                }

            }

            // The reset below runs even when closing or printing failed, so the next scan always
            // starts without a document.
            Global.document = null;
            Global.singleDocHistoryRecord = null;
            Global.singleItem = null;
            Global.singleBarcode = null;
            Global.singleTemplate = null;
            Global.singleDocDetail = null;
            Global.packetDocHistoryRecord = null;
            Global.packetItem = null;
            Global.packetBarcode = null;
            Global.packetTemplate = null;
            Global.packetDocDetail = null;
            Global.docHistoryRecords = new System.Collections.Generic.List<DocHistory>();

            // In packages-only mode Parse stays as FillSettings set it, true, for the next
            // document.
            if (!Global.setting.OnlyPackages) // Устанавливаем начальное значения статуса только для упаковок
            {
                Global.state.Parse = false;
            }

            Global.state.Packet = false;
            Global.state.DocDetail = false;
            Global.TotalCount = 0;

        }

        /// <summary>
        /// Uses the size of the first template at least 60 wide and 30 high: a 20-high barcode plus
        /// 10. Width or height that fails to parse counts as 0, and that template is skipped.
        /// </summary>
        private static void PrintDocumentId(string documentId)
        {
            Template[] templates = DatabaseAccess.Database.SelectTemplates();
            bool found = false;
            double height = 0;
            double width = 0;
            double barcodeHeight = 20;

            foreach (var template in templates)
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(template.Xml)))
                {
                    reader.MoveToContent();

                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && "Formatting" == reader.Name)
                        {
                            if (reader.HasAttributes)
                            {
                                double.TryParse(reader.GetAttribute("Height"), out height);
                                double.TryParse(reader.GetAttribute("Width"), out width);

                                if (width >= 60 && height >= barcodeHeight + 10)
                                {
                                    found = true;
                                    // This only leaves the XML reader loop; the check below stops
                                    // the search over templates.
                                    break;
                                }
                            }
                        }
                    }

                    if (found)
                    {
                        break;
                    }
                }
            }

            if (!found)
            {
                Global.ErrorMessage = "Не удалось распечатать идентификатор документа.";
                Global.logger.AddError("Failed to print document id label, no suitable template found");
                return;
            }

            Global.logger.AddDebugFormat("Found template, height {0}, width {1}", height, width);

            var xmlData = new StringWriter();
            var xmlSettings = new XmlWriterSettings
            {
                Encoding = System.Text.Encoding.UTF8,
                Indent = true,
                IndentChars = "    "
            };

            using (XmlWriter writer = XmlWriter.Create(xmlData, xmlSettings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Data");
                writer.WriteStartElement("Formatting");
                writer.WriteAttributeString("Width", width.ToString("F0"));
                writer.WriteAttributeString("Height", height.ToString("F0"));

                writer.WriteStartElement("Barcode");
                writer.WriteAttributeString("FieldName", "DocumentId");
                writer.WriteAttributeString("Id", Guid.NewGuid().ToString());
                writer.WriteAttributeString("Type", "Code128");
                writer.WriteAttributeString("Left", "3");
                // Centres the barcode vertically: a height of 40 gives a top of 10. Left 3 plus
                // width 55 is 58, which fits the 60 minimum width.
                double top = height / 2 - barcodeHeight / 2;
                writer.WriteAttributeString("Top", top.ToString("F0"));
                writer.WriteAttributeString("Width", "55");
                writer.WriteAttributeString("Height", barcodeHeight.ToString("F0"));
                writer.WriteAttributeString("Orientation", "0");
                writer.WriteAttributeString("PrintHRI", "false");
                writer.WriteAttributeString("Static", "false");
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("Labels");
                writer.WriteStartElement("Label");
                writer.WriteAttributeString("Quantity", "1");
                writer.WriteStartElement("Record");
                writer.WriteAttributeString("FieldName", "DocumentId");
                writer.WriteAttributeString("Value", documentId);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
            }

            Global.logger.AddDebugFormat("Result: {0}", xmlData);
            Print.PrintXml(xmlData.ToString());
        }
    }
}
