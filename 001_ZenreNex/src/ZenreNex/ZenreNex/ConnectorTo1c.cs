/*
 * Passes barcode messages to a 1C application base over its COM connector and records them in
 * documents there, creating documents and adding goods rows as needed. A background worker thread,
 * started by the constructor, reconnects when needed, drains a shared queue once a second and
 * sends each queued message. addMSG either queues a message or, when it has no barcode, creates
 * the document at once and returns its identifier. One lock guards the queue, the error list and
 * every use of the COM connection, so the worker and callers never use the connection at the same
 * time. Per-document behaviour comes from the PSP settings matched by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ZenreNex
{
    public class ConnectorTo1c
    {
        /// <summary>
        /// Type resolved from the configured ProgID; besides creating the connector it serves as
        /// the late-binding entry point for InvokeMember calls against the connection and the
        /// objects obtained from it. Replaced on each Create1CConnection.
        /// </summary>
        Type type1C;
        /// <summary>
        /// Instance of type1C; used only to call Connect.
        /// </summary>
        object connector;
        /// <summary>
        /// Result of Connect, or null while there is no connection. Every NewObject and String call
        /// goes through it. It is reset to null on any connect failure so that the next ConnectTo1C
        /// builds a new one.
        /// </summary>
        object connection;
        SettingsServer settings;
        /// <summary>
        /// Worker thread running ProcessMSG; started by the constructor and ended by stop().
        /// </summary>
        Thread process;
        /// <summary>
        /// Two-way flag: stop() clears it to end the worker loop, and the worker sets it back to
        /// true once it has left the loop, which stop() waits for.
        /// </summary>
        bool runProc;
        /// <summary>
        /// Write-mode values cached by ConnectTo1C and passed to Записать in SaveDocumentIn1C; they
        /// stay null until the first successful connect.
        /// </summary>
        object writeModeSave;
        object writeModeSpend;

        /// <summary>
        /// Guards msgPool, msgErrorPool and all COM calls, so the worker's sends and addMSG's
        /// synchronous document creation never overlap on the connection.
        /// </summary>
        private object _lock = new object();
        //очередь команды на отправку пакетов с штриш-кодами у коннектора
        private List<string[]> msgPool = new List<string[]>();
        //документы по которым были ошибки, вычищаются после чтения с очереди msgPool
        private List<string> msgErrorPool = new List<string>();

        /// <summary>
        /// Stops the worker in three stages: a cooperative exit through runProc, then an interrupt,
        /// then an abort if the thread still has not ended.
        /// </summary>
        public void stop()
        {
            runProc = false;

            if (process == null)
                return;

            // Waits at most 3000 ms for the worker to set runProc back to true. If the worker is
            // inside its 30 s reconnect sleep the flag cannot change, so the wait runs until the
            // cap and the Interrupt below ends the sleep.
            Stopwatch watch = new Stopwatch();
            watch.Start();
            while (!runProc)
            {
                if(watch.ElapsedMilliseconds > 3000)
                    break;
            }

            // Interrupt raises ThreadInterruptedException in a sleeping or blocked worker;
            // ProcessMSG catches it and exits. Join then allows 2000 ms more before Abort.
            process.Interrupt();
            if(!process.Join(2000))
                process.Abort();
        }


        /// <summary>
        /// Starts the worker at once, so connecting begins during construction; settingsServer must
        /// already hold settings1C.
        /// </summary>
        public ConnectorTo1c(SettingsServer settingsServer)
        {
            settings = settingsServer;
            runProc = true;
            process = new Thread(ProcessMSG);
            process.Start();
        }

        /// <summary>
        /// Message layout as read by this class: data[1] is the PSP name, data[2] the barcode,
        /// data[3] a document identifier and an optional data[4] packed extra fields; data[0] is
        /// not read here. An empty barcode is handled synchronously; otherwise the message is
        /// queued. docId is filled only on the synchronous path.
        /// </summary>
        public bool addMSG(string[] data, out string docId)
        {            
            docId = "";
            if(string.IsNullOrEmpty(data[2]))  //шк пустой, значит создание документа, проверим, подключится к 1С и создадим документ
            {
                lock (_lock)
                {
                    // Uses the connection opened by the worker and does not connect itself, so
                    // before the worker's first successful connect this logs and returns false.
                    return sendBarcodeTo1C(data, out docId);
                }
            }
            else // добавляяем данные в очередь на добавление и отправка в 1С
            {
                lock (_lock)
                {
                    // The message is queued even when false is returned below. False reports a
                    // failure the worker recorded earlier for the same PSP name, not a failure of
                    // this message. The name is removed, so each recorded failure is reported to
                    // exactly one later call.
                    msgPool.Add(data);
                    if (msgErrorPool.Contains(data[1]))
                    {
                        msgErrorPool.Remove(data[1]);
                        return false;
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// Worker loop: ensure a connection, take all queued messages, send them one by one and
        /// remember the PSP names of failures, then pause 1 s. It exits when runProc is cleared or
        /// the thread is interrupted.
        /// </summary>
        private void ProcessMSG()
        {
            try
            {
                while(runProc)
                {
                    bool connected;
                    lock (_lock)
                    {
                        // Runs every round, not only after a failure; this also refreshes the
                        // cached write modes.
                        connected = ConnectTo1C();
                    }
                    if (!connected)
                    {
                        // Retries the connection after 30 s; an Interrupt from stop() ends this
                        // sleep early.
                        Thread.Sleep(30000);
                        continue;
                    }

                    List<string[]> msgPoolTmp;
                    lock (_lock)
                    {
                        // The copy and the clear happen under one lock, so a message added
                        // meanwhile is neither lost nor sent twice; it waits for the next round.
                        msgPoolTmp = new List<string[]>(msgPool);
                        msgPool.Clear();
                    }

                    foreach(string[] data in msgPoolTmp)
                    {
                        string docId = "";
                        // Locking per message, not for the whole batch, lets addMSG's synchronous
                        // path run between two sends.
                        lock (_lock)
                        {
                            if(!sendBarcodeTo1C(data, out docId))
                            {
                                // A failed message is not queued again; only its PSP name is kept,
                                // once, for addMSG to report.
                                if (!msgErrorPool.Contains(data[1]))
                                    msgErrorPool.Add(data[1]);
                            }
                        }
                    }

                    Thread.Sleep(1000);
                }
            }
            catch (ThreadInterruptedException) //служба остановлена во время ожидания (Thread.Sleep), выходим из потока
            {
            }
            // Handshake for stop(): tells it the loop has been left.
            runProc = true;
            return;
        }

        /// <summary>
        /// Linear search of the configured PSP list; the first entry whose namePSP equals the name
        /// wins.
        /// </summary>
        private Doc1CPSP GetPSPSettingsForName(string name)
        {
            for(int i = 0; i < settings.settings1C.doc1CPSPList.Count; i++)
            {
                if(settings.settings1C.doc1CPSPList[i].namePSP == name)
                {
                    return settings.settings1C.doc1CPSPList[i];
                }
            }
            // No match gives a fresh settings object; sendBarcodeTo1C treats a null nameDoc as not
            // found.
            return new Doc1CPSP();
        }

        /// <summary>
        /// Sets field.name on the target object to the result of an arithmetic expression over two
        /// of that object's own properties.
        /// </summary>
        private void CreateDocument_InsertValueFieldForMatch(AdditionalField field, object data)
        {
            object value = field.value;
            // field.match must have the form "A|op|B"; any other number of parts returns without
            // writing anything.
            var matchParts = field.match.Split('|');
            
            if (matchParts.Length != 3)
                return;

            // Both operands are read as properties of the target object, such as a document or a
            // table row.
            var first = type1C.InvokeMember(matchParts[0], BindingFlags.Public | BindingFlags.GetProperty, null, data, new object[] { });
            var second = type1C.InvokeMember(matchParts[2], BindingFlags.Public | BindingFlags.GetProperty, null, data, new object[] { });
            // The dynamic casts apply C# operator rules to the runtime types. Example: 3 and 2.5
            // with "*" give 7.5, while the ints 7 and 2 with "/" give 3. An operator outside the
            // four cases leaves value as field.value.
            switch (matchParts[1])// может быть один из  "*" "/" "+" "-"
            {
                case "*":
                    value = (dynamic)first * (dynamic)second;
                    break;
                case "/":
                    value = (dynamic)first / (dynamic)second;
                    break;
                case "+":
                    value = (dynamic)first + (dynamic)second;
                    break;
                case "-":
                    value = (dynamic)first - (dynamic)second;
                    break;
            }

            data.GetType().InvokeMember(field.name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.PutDispProperty | BindingFlags.DeclaredOnly, null, data, new object[] { value });
        }

        /// <summary>
        /// Runs field.query against the base, with parameters taken from recordData, and writes the
        /// first row's Value column into field.name.
        /// </summary>
        private void CreateDocument_InsertValueFieldForQuery(AdditionalField field, object data, Hashtable recordData)
        {
            object objQuery = type1C.InvokeMember("NewObject",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         connection,
                                         new object[] { "Запрос" });

            string query = field.query;

            // Parameters are numbered p1, p2, ... only for keys that appear in the text, in
            // Hashtable enumeration order. That order is not fixed, so a parameter's number does
            // not depend on where its key appears in the query.
            int i = 0;
            foreach (String s in recordData.Keys)
            {
                if (query.Contains("[" + s + "]"))
                {
                    i++;
                    string p = "p" + i;
                    string paramValue = recordData[s] as string;

                    // An "int[key]" marker sends the value as Int32 and replaces that marker;
                    // Convert.ToInt32 throws on non-numeric text, which
                    // CreateDocument_InsertValueField logs.
                    if (query.Contains("int[" + s + "]"))
                    {
                        objQuery.GetType().InvokeMember("УстановитьПараметр",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objQuery,
                                         new object[] { p, Convert.ToInt32(paramValue) });
                        query = query.Replace("int[" + s + "]", "&" + p);
                    }
                    else
                    {
                        objQuery.GetType().InvokeMember("УстановитьПараметр",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objQuery,
                                         new object[] { p, paramValue });
                        // Example: with recordData {IdItem: "A7"}, "... = [IdItem]" becomes "... =
                        // &p1" with p1 set to "A7".
                        query = query.Replace("[" + s + "]", "&" + p);
                    }
                }
            }

            objQuery.GetType().InvokeMember("Текст",
                                                BindingFlags.PutDispProperty |
                                                BindingFlags.Public |
                                                BindingFlags.NonPublic |
                                                BindingFlags.Instance |
                                                BindingFlags.DeclaredOnly,
                                                null,
                                                objQuery,
                                                new object[] { query });
            var objResult = objQuery.GetType().InvokeMember("Выполнить",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objQuery,
                                         new object[] { });
            var objTable = objResult.GetType().InvokeMember("Выгрузить",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objResult,
                                         new object[] { });

            int count = Convert.ToInt32(objTable.GetType().InvokeMember("Количество",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objTable,
                                         new object[] { }));
            // An empty result leaves the field unchanged.
            if (count == 0)
            {
                return;
            }

            var objRecord = objTable.GetType().InvokeMember("Get",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objTable,
                                         new object[] { 0 });
            // The query must name its result column Value; only row 0 is used.
            var getV = type1C.InvokeMember("Value", BindingFlags.Public | BindingFlags.GetProperty, null, objRecord, new object[] { });
 
            object[] arryP = { getV };
            data.GetType().InvokeMember(field.name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.PutDispProperty | BindingFlags.DeclaredOnly, null, data, arryP);

            Marshal.ReleaseComObject(objResult);
            Marshal.ReleaseComObject(objTable);
            Marshal.ReleaseComObject(objQuery);
        }

        /// <summary>
        /// Turns a raw string from recordData into a value of the type its setter expects, wrapped
        /// in a one-element array that can be passed straight to InvokeMember as the argument list.
        /// </summary>
        private object[] GetRecordDataFromKey(Hashtable recordData, string key)
        {
            switch(key)
            {
                case "BadDocDetail":
                    return new object[] { Convert.ToBoolean(recordData[key]) };
                case "BestBefore":
                    return new object[] { Convert.ToDateTime(recordData[key]) };
                case "ExtId":
                    return new object[] { recordData[key] };
                case "IdDoc":
                    return new object[] { recordData[key] };
                case "IdDocDetail":
                    return new object[] { recordData[key] };
                case "IdItem":
                    return new object[] { recordData[key] };
                case "ItemBarcode":
                    return new object[] { recordData[key] };
                case "Number":
                    return new object[] { Convert.ToInt32(recordData[key]) };
                case "PacketId":
                    return new object[] { recordData[key] };
                case "Price":
                    return new object[] { Convert.ToDouble(recordData[key].ToString().Replace('.', ',')) };
                case "PrintDateTime":
                    return new object[] { Convert.ToDateTime(recordData[key]) };
                case "PrinterBarcode":
                    return new object[] { recordData[key] };
                case "PrinterLabel":
                    return new object[] { recordData[key] };
                case "Reject":
                    return new object[] { Convert.ToBoolean(recordData[key]) };
                case "WeightBrutto":
                    return new object[] { Convert.ToDouble(recordData[key].ToString().Replace('.', ',')) };
                case "WeightNetto":
                    return new object[] { Convert.ToDouble(recordData[key].ToString().Replace('.', ',')) };
            }
            // Any other key with a capital F anywhere in it is passed through as the raw string.
            if (key.Contains("F"))
                return new object[] { recordData[key] };

            // An unknown key yields a single null argument, so the setter receives null.
            return new object[1];
        }

        /// <summary>
        /// Writes field.name either from a lookup through a 1C manager, from a typed recordData
        /// value, or as the literal field.value, in that order of preference.
        /// </summary>
        private void CreateDocument_InsertValueFieldForFind(AdditionalField field, object data, Hashtable recordData)
        {
            // Used when neither branch below applies.
            var value = new object[] { field.value };
            if (field.dataName != null && field.dataMetchName != null && 
                field.dataTabel != null)
            {
                var findArgs = new object[] { field.value };
                // For НайтиПоРеквизиту with dataFind set, the call takes (dataFind, value);
                // otherwise it takes value alone.
                if (field.dataMetchName == "НайтиПоРеквизиту" && field.dataFind != null)
                {
                    findArgs = new object[] { field.dataFind, field.value };
                }
                
                // Справочники maps to СправочникМенеджер, ПланыСчетов to ПланСчетовМенеджер and
                // any other dataName to ДокументМенеджер. Example: dataName "ПланыСчетов" with
                // dataTabel "X" creates "ПланСчетовМенеджер.X".
                string name = "СправочникМенеджер";
                if (field.dataName != "Справочники")
                {
                    name = "ДокументМенеджер";
                }
                if (field.dataName == "ПланыСчетов")
                {
                    name = "ПланСчетовМенеджер";
                }

                var manager = type1C.InvokeMember("NewObject", BindingFlags.Public | BindingFlags.InvokeMethod, null, connection, new object[] { name + "." + field.dataTabel });
                // The result of the named method, as returned, becomes the value written below.
                value[0] = manager.GetType().InvokeMember(field.dataMetchName, BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Static, null, manager, findArgs);
                Marshal.ReleaseComObject(manager);
            }
            else if(recordData.ContainsKey(field.value))
            {
                // Here field.value names a recordData key rather than a literal.
                value = GetRecordDataFromKey(recordData, field.value);
            }

            data.GetType().InvokeMember(field.name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.PutDispProperty | BindingFlags.DeclaredOnly, null, data, value);
        }

        /// <summary>
        /// Writes one configured field onto a document or table row, choosing the strategy from
        /// which settings are present.
        /// </summary>
        private void CreateDocument_InsertValueField(AdditionalField field, object data, Hashtable recordData)
        {
            if(field.name == null)
            {
                Logger.AddLog("Ошибка при записи документа, у одного из полей не указан атрибут name", 1);
                return;
            }


            try
            { 
                // Precedence is match, then query, then value; a field with none of them writes
                // nothing.
                if (field.match != null)
                {
                    CreateDocument_InsertValueFieldForMatch(field, data);
                }
                else if (field.query != null)
                {                    
                    CreateDocument_InsertValueFieldForQuery(field, data, recordData);                    
                }
                else if (field.value != null)
                {                    
                    CreateDocument_InsertValueFieldForFind(field, data, recordData);
                }
            }
            catch(Exception ex)
            {
                // The exception is logged and swallowed, so one bad field does not stop the
                // document or the other fields.
                Logger.AddLog("При создание документа произошла критическая ошибка, во время записи значени поля " + field.name + " у документа, данные поля:\r\n" + ex.ToString(), 1);
            }
        }

        /// <summary>
        /// Finds the goods item for a barcode by running queryFindGoods with the barcode bound to
        /// parameter ШК, and returns the Goods column of the first row, or null if there are no
        /// rows.
        /// </summary>
        private object CreateDocument_FindGoods(string barcode, string queryFindGoods)
        {
            object objQuery = type1C.InvokeMember("NewObject",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         connection,
                                         new object[] { "Запрос" });

            // An "[int]" marker sends the barcode as Int32 and is removed from the text. A barcode
            // above 2147483647, such as 4600000000000, makes Convert.ToInt32 throw, and
            // AddBarcodeInDocument catches and logs this.
            if (queryFindGoods.Contains("[int]"))
            {
                objQuery.GetType().InvokeMember("УстановитьПараметр",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objQuery,
                                         new object[] { "ШК", Convert.ToInt32(barcode) });
                queryFindGoods = queryFindGoods.Replace("[int]", "");
            }
            else
            {
                objQuery.GetType().InvokeMember("УстановитьПараметр",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objQuery,
                                         new object[] { "ШК", barcode });
            }
            objQuery.GetType().InvokeMember("Текст", 
                                                BindingFlags.PutDispProperty |
                                                BindingFlags.Public | 
                                                BindingFlags.NonPublic |
                                                BindingFlags.Instance |
                                                BindingFlags.DeclaredOnly, 
                                                null,
                                                objQuery, 
                                                new object[] { queryFindGoods });
            var objResult = objQuery.GetType().InvokeMember("Выполнить",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objQuery,
                                         new object[] { });
            var objTable = objResult.GetType().InvokeMember("Выгрузить",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objResult,
                                         new object[] { });


            if (Convert.ToInt32(objTable.GetType().InvokeMember("Количество",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objTable,
                                         new object[] { })) == 0)
            {
                return null;
            }


            var objRecord = objTable.GetType().InvokeMember("Get",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objTable,
                                         new object[] { 0 });

            // The query must name its result column Goods.
            var obj = type1C.InvokeMember("Goods",
                                        BindingFlags.GetProperty | BindingFlags.Public,
                                        null,
                                        objRecord,
                                        new object[] { });

            Marshal.ReleaseComObject(objResult);
            Marshal.ReleaseComObject(objTable);
            Marshal.ReleaseComObject(objQuery);

            return obj;
        }

        /// <summary>
        /// Adds one unit, or the configured recordData quantity, of the barcode's goods to the
        /// document's tabular section, reusing the row that already holds the same goods. Returns
        /// false after logging on any failure.
        /// </summary>
        private bool AddBarcodeInDocument(object doc, string barcode, Doc1CPSP pspSetting, Hashtable recordData)
        {
            // All four settings are needed to find the goods and to address the table, its goods
            // column and its count column.
            if(pspSetting.queryFindGoods == null || pspSetting.tabelName == null || pspSetting.fieldName == null || pspSetting.fieldCountName == null)
            {
                Logger.AddLog("Ошибка при записи документа, не указаны настройки для PSP с именем " + pspSetting.namePSP + "\r\n" +
                                    " pspSetting.queryFindGoods == null || pspSetting.tabelName == null || pspSetting.fieldName == null || pspSetting.fieldCountName == null",
                                    1);
                return false;
            }

            try
            {
                object goods = CreateDocument_FindGoods(barcode, pspSetting.queryFindGoods);

                if(goods == null)
                {
                    Logger.AddLog("Ошибка при записи документа, не удалось найти товар по штрих-коду для PSP с именем " + pspSetting.namePSP + " шк=" + barcode, 1);
                    return false;
                }

                var objGUID = type1C.InvokeMember("УникальныйИдентификатор",
                                         BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Static,
                                         null,
                                         goods,
                                         new object[] { });
                // Goods are matched by the string form of their unique identifier, which is
                // computed once here and compared for each row, not by comparing COM objects.
                string objStringGUID = Convert.ToString(type1C.InvokeMember("String",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         connection,
                                         new object[] { objGUID }));

                object objTable = doc.GetType().InvokeMember(pspSetting.tabelName,
                                         BindingFlags.Public | BindingFlags.GetProperty,
                                         null,
                                         doc,
                                         null);

                int count = Convert.ToInt32(objTable.GetType().InvokeMember("Количество",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objTable,
                                         new object[] { }));
                object objFindNode = null;
                double count_goods = 0.0;
                // Linear scan over the rows; the first row with the same goods identifier wins.
                for (int i = 0; i < count; ++i)
                {
                    var objTableRecord = objTable.GetType().InvokeMember("Получить",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objTable,
                                         new object[] { i });

                    var objTableRecordGoods = objTableRecord.GetType().InvokeMember(pspSetting.fieldName,
                                         BindingFlags.Public | BindingFlags.GetProperty,
                                         null,
                                         objTableRecord,
                                         null);
                    objGUID = type1C.InvokeMember("УникальныйИдентификатор",
                                         BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Static,
                                         null,
                                         objTableRecordGoods,
                                         new object[] { });

                    if (Convert.ToString(type1C.InvokeMember("String",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         connection,
                                         new object[] { objGUID })) == objStringGUID)
                    {
                        objFindNode = objTableRecord;
                        count_goods = Convert.ToDouble(objFindNode.GetType().InvokeMember(pspSetting.fieldCountName,
                                         BindingFlags.Public | BindingFlags.GetProperty,
                                         null,
                                         objFindNode,
                                         null));
                        break;
                    }
                }

                if (objFindNode == null)
                {
                    // No matching row: a new row is added and its count starts from 0.
                    objFindNode = objTable.GetType().InvokeMember("Добавить",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objTable,
                                         new object[] {  });
                }

                // Example: an existing row holds 2. If pspSetting.value names WeightNetto and
                // recordData has "1.5", the count becomes 3.5; without such a key it becomes 3.
                if(pspSetting.value != null && recordData.ContainsKey(pspSetting.value))
                {
                    var recordDataAdd = GetRecordDataFromKey(recordData, pspSetting.value);
                    count_goods += Convert.ToDouble(recordDataAdd[0]);
                }
                else
                {
                    count_goods += 1;
                }
                
                objFindNode.GetType().InvokeMember(pspSetting.fieldName,
                                         BindingFlags.PutDispProperty |
                                         BindingFlags.Public |
                                         BindingFlags.NonPublic |
                                         BindingFlags.Instance |
                                         BindingFlags.DeclaredOnly,
                                         null,
                                         objFindNode,
                                         new object[] { goods });

                objFindNode.GetType().InvokeMember(pspSetting.fieldCountName,
                                         BindingFlags.PutDispProperty |
                                         BindingFlags.Public |
                                         BindingFlags.NonPublic |
                                         BindingFlags.Instance |
                                         BindingFlags.DeclaredOnly,
                                         null,
                                         objFindNode,
                                         new object[] { count_goods });

                // Additional table fields are written on every add, including to a row that
                // already existed, so they end up with the latest message's values.
                for (int i=0; i < pspSetting.additionalFieldsTabel.Count; i++)
                {
                    CreateDocument_InsertValueField(pspSetting.additionalFieldsTabel[i], objFindNode, recordData);                    
                }
            }
            catch (Exception ex) 
            {
                Logger.AddLog(" Критическая ошибка при добавление товара в документ, " + pspSetting.namePSP + " , " + barcode +  " ,текст:\r\n" + ex.ToString(), 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the document and returns its unique identifier as a string in docId; false after
        /// logging if anything throws.
        /// </summary>
        private bool SaveDocumentIn1C(object doc, Doc1CPSP pspSetting, out string docId)
        {
            docId = "";
            try
            {
                // These modes come from ConnectTo1C, so a successful connect must come first;
                // spend selects Проведение, otherwise Запись is used.
                object writeMode = writeModeSave;
                if (pspSetting.spend)
                {
                    writeMode = writeModeSpend;
                }
                var valueWrite = doc.GetType().InvokeMember("Записать",
                                         BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Static,
                                         null,
                                         doc,
                                         new[] { writeMode });

                var docRefParam = doc.GetType().InvokeMember("Ссылка",
                                         BindingFlags.Public | BindingFlags.GetProperty,
                                         null,
                                         doc,
                                         new object[] {});

                var guIdParam = type1C.InvokeMember("УникальныйИдентификатор",
                                         BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Static,
                                         null,
                                         docRefParam,
                                         new object[] { });
                // This string is what addMSG hands back; later messages carry it in data[3] so
                // that GetDocument reopens the same document.
                docId = Convert.ToString(type1C.InvokeMember("String",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         connection,
                                         new object[] { guIdParam }));
            }
            catch (Exception ex)
            {
                Logger.AddLog(" Критическая ошибка при записи документа, " + pspSetting.namePSP + " ,текст:\r\n" + ex.ToString(), 1);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the document whose identifier is docId, or creates a new one when docId is empty
        /// or cannot be opened. Returns null after logging on any other failure.
        /// </summary>
        private object GetDocument(string docId ,Doc1CPSP pspSetting, Hashtable recordData) 
        {
            object doc = null;
            bool newDoc = false;

            try
            {
                object objMetaData = type1C.InvokeMember("NewObject",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         connection,
                                         new object[] { "ДокументМенеджер." + pspSetting.nameDoc });

                //пытаемся найти документ сначала
                if (!string.IsNullOrEmpty(docId))
                {
                    // Builds a 1C unique identifier from the string; a malformed string throws
                    // here, outside the inner catch, and the outer catch returns null.
                    object guid = type1C.InvokeMember("NewObject",
                                             BindingFlags.Public | BindingFlags.InvokeMethod,
                                             null,
                                             connection,
                                             new object[] { "УникальныйИдентификатор", docId });
                    try
                    {
                        object ссылка = objMetaData.GetType().InvokeMember("ПолучитьСсылку",
                                             BindingFlags.Public | BindingFlags.InvokeMethod,
                                             null,
                                             objMetaData,
                                             new object[] { guid });
                        doc = ссылка.GetType().InvokeMember("ПолучитьОбъект",
                                             BindingFlags.Public | BindingFlags.InvokeMethod,
                                             null,
                                             ссылка,
                                             new object[] { });
                    }
                    catch(Exception) //если не нашли документа то создадим новый
                    {
                        // A lookup failure is not an error: a new document is created instead.
                        doc = null;
                    }

                    Marshal.ReleaseComObject(guid);
                }

                if (doc == null) //если не нашли то создадим новый
                {
                    doc = type1C.InvokeMember("СоздатьДокумент",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         objMetaData,
                                         new object[] { });

                    // The current local time is passed as a 14-digit yyyyMMddHHmmss value in 1C's
                    // internal string format to build the document date.
                    object dateNow = type1C.InvokeMember("ЗначениеИзСтрокиВнутр",
                                         BindingFlags.Public | BindingFlags.InvokeMethod,
                                         null,
                                         connection,
                                         new object[] { "{\"D\"," + DateTime.Now.ToString("yyyyMMddHHmmss") + "}" });

                    doc.GetType().InvokeMember("Дата",
                                         BindingFlags.PutDispProperty |
                                         BindingFlags.Public |
                                         BindingFlags.NonPublic |
                                         BindingFlags.Instance |
                                         BindingFlags.DeclaredOnly,
                                         null,
                                         doc,
                                         new object[] { dateNow });
                    newDoc = true;
                }

                Marshal.ReleaseComObject(objMetaData);

                // An existing document is returned as is; additional document fields are applied
                // only when the document is created.
                if (!newDoc)
                {
                    return doc;
                }                    

                for (int i = 0; i < pspSetting.additionalFieldsDoc.Count; i++)
                {
                    CreateDocument_InsertValueField(pspSetting.additionalFieldsDoc[i], doc, recordData);
                }
            }
            catch (Exception ex)
            {
                Logger.AddLog(" Критическая ошибка при создание документа, " + pspSetting.namePSP + " ,текст:\r\n" + ex.ToString(), 1);
                return null;
            }
            return doc;
        }



        /// <summary>
        /// Registers the COM class for the system's default surrogate process, so an in-process
        /// server registered in the 32-bit registry view can be started out of process. Returns
        /// false if a needed key is missing or cannot be created.
        /// </summary>
        static bool Add64xApp(string guid)
        {
            const string regPath = @"SOFTWARE\Classes\";
            const string regPathWow = @"SOFTWARE\Wow6432Node\Classes\";
            const string clsId = "CLSID";
            const string appId = "AppID";
            // Registry keys for CLSID and AppID use the braced GUID form.
            guid = "{" + guid + "}";
            var keyPath = regPathWow + clsId + "\\" + guid;
            var appidKeyPath = regPathWow + appId;
            var appidKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(appidKeyPath, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
            var clsidKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (appidKey == null || clsidKey == null)
                return false;
            // Links the class to an AppID of the same GUID. The empty DllSurrogate value makes COM
            // use its default surrogate host for that AppID.
            clsidKey.SetValue(appId, guid);
            var guidKey = appidKey.CreateSubKey(guid, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (guidKey == null)
                return false;
            guidKey.SetValue("DllSurrogate", string.Empty);
            appidKey.Close();
            clsidKey.Close();
            guidKey.Close();

            // а теперь - в HKEY_LOCAL_MACHINE\SOFTWARE\Classes
            keyPath = regPath + appId;
            // Also creates the AppID key under the non-redirected Classes path.
            var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (key == null)
                return false;
            var newKey = key.CreateSubKey(guid);
            key.Close();
            if (newKey == null)
                return false;
            newKey.Close();
            return true;
        }

        /// <summary>
        /// Creates the connector from the configured ProgID and connects with the configured
        /// connection string. If creation fails, it registers the surrogate once and tries one more
        /// time.
        /// </summary>
        private bool Create1CConnection()
        {
            type1C = Type.GetTypeFromProgID(settings.settings1C.connectorName);
            if (type1C != null)
            {
                try
                {
                    connector = Activator.CreateInstance(type1C);
                }
                catch
                {
                    // Needs write access to HKEY_LOCAL_MACHINE; if registration fails, no second
                    // attempt is made.
                    if (!Add64xApp(type1C.GUID.ToString()))
                    {
                        Logger.AddLog("Ошибка! На ПК не найден зарегистрированный COM коннектор " + settings.settings1C.connectorName, 1);
                        return false;
                    }
                    else
                    {
                        try
                        {
                            connector = Activator.CreateInstance(type1C);
                        }
                        catch
                        {
                            Logger.AddLog("Ошибка! На ПК не найден зарегистрированный COM коннектор " + settings.settings1C.connectorName, 1);
                            return false;
                        }
                    }
                }
            }
            else
            {
                Logger.AddLog("Ошибка! На ПК не найден зарегистрированный COM коннектор " + settings.settings1C.connectorName, 1);
                return false;
            }

            // Exceptions from Connect are not caught here and reach ConnectTo1C's outer catch.
            connection = type1C.InvokeMember("Connect",
                                                BindingFlags.Public | BindingFlags.InvokeMethod,
                                                null,
                                                connector,
                                                new object[] { settings.settings1C.connectionString });

            return true;
        }

        /// <summary>
        /// Makes sure the connection works and caches the two write modes. Returns false, with
        /// connection reset to null, on any failure.
        /// </summary>
        private bool ConnectTo1C()
        {
            try
            {
                object modeWriteDocument = null;
                if (connection != null)
                {
                    try
                    {
                        // Reading this property doubles as a liveness probe; if it throws, the
                        // connection is rebuilt and the property read again.
                        modeWriteDocument = type1C.InvokeMember("РежимЗаписиДокумента",
                                                BindingFlags.Public | BindingFlags.GetProperty,
                                                null,
                                                connection,
                                                new object[] { });
                    }
                    catch (Exception)
                    {
                        if (!Create1CConnection())
                        {
                            connection = null;
                            return false;
                        }

                        modeWriteDocument = type1C.InvokeMember("РежимЗаписиДокумента",
                                                BindingFlags.Public | BindingFlags.GetProperty,
                                                null,
                                                connection,
                                                new object[] { });
                    }
                }
                else
                {
                    if (!Create1CConnection())
                    {
                        connection = null;
                        return false;
                    }

                    modeWriteDocument = type1C.InvokeMember("РежимЗаписиДокумента",
                                            BindingFlags.Public | BindingFlags.GetProperty,
                                            null,
                                            connection,
                                            new object[] { });
                }   
                
                
                // Refreshed on every successful call, so the cached modes always belong to the
                // current connection.
                writeModeSave = modeWriteDocument.GetType().InvokeMember("Запись",
                                                        BindingFlags.Public | BindingFlags.GetProperty,
                                                        null,
                                                        modeWriteDocument,
                                                        new object[] { });
                writeModeSpend = modeWriteDocument.GetType().InvokeMember("Проведение",
                                                        BindingFlags.Public | BindingFlags.GetProperty,
                                                        null,
                                                        modeWriteDocument,
                                                        new object[] { });
            }
            catch (Exception ex)
            {
                // Clearing connection forces a full reconnect on the next call.
                connection = null;
                Logger.AddLog("Критическая ошибка при подключение к 1С через COM, текст:\r\n" + ex.ToString(), 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles one message end to end: parse the extra fields, look up the PSP settings, open
        /// or create the document, add the barcode if there is one, and save. Must be called under
        /// _lock.
        /// </summary>
        private bool sendBarcodeTo1C(string[] data, out string docID)
        {
            docID = "";
            // At least four elements are needed because data[3] is read below.
            if (data.Length < 4)
            {
                Logger.AddLog("sendBarcodeTo1C: не верный размер string[] data", 1);
                return false;
            }

            Hashtable recordData = new Hashtable();

            // Only a message of exactly five elements has extra fields. Example:
            // "Number{pn}3{p}Price{pn}12.5" gives {Number: "3", Price: "12.5"}. A piece without
            // exactly one {pn} is skipped, and a repeated name makes Hashtable.Add throw
            // ArgumentException out of this method.
            if (data.Length == 5)
            {
                string[] pairSeparator = { "{p}" };
                string[] nameValueSeparator = { "{pn}" };

                string[] pairs = data[4].Split(pairSeparator, StringSplitOptions.None);
                foreach (string pair in pairs)
                {
                    string[] nameValue = pair.Split(nameValueSeparator, StringSplitOptions.None);
                    if (nameValue.Length == 2)
                    {
                        recordData.Add(nameValue[0], nameValue[1]);
                    }
                }
            }

            // Checked only after parsing; this method never connects.
            if (connection == null)
            {
                Logger.AddLog("Не удалось создать документ, нет соединения с 1С connection == null", 1);
                return false;
            }



            Doc1CPSP pspSetting = GetPSPSettingsForName(data[1]);
            if(pspSetting.nameDoc == null)
            {
                Logger.AddLog("Ошибка при записи, не найдены настройки для PSP с именем " + data[1], 1);
                return false;
            }
            // Without createOnOpen, a message with no barcode counts as done: nothing is created
            // and docID stays empty.
            if(!pspSetting.createOnOpen && string.IsNullOrEmpty(data[2]))
            {
                return true;
            }
            if(!pspSetting.createOnOpen)
            {
                // Without createOnOpen the identifier is discarded, and the caller's array is
                // changed, so each barcode message creates and saves its own new document.
                data[3] = "";
            }
            object document = GetDocument(data[3], pspSetting, recordData);

            if (document == null)
                return false;

            // With an empty barcode the document is only created or reopened and saved, which
            // gives the opening message its identifier.
            if(!string.IsNullOrEmpty(data[2]))
            {
                if (!AddBarcodeInDocument(document, data[2], pspSetting, recordData))
                    return false;
            }
            if (!SaveDocumentIn1C(document, pspSetting, out docID))
                return false;

            // Reached only when every step succeeded.
            Marshal.ReleaseComObject(document);

            return true;
        }
    }
}
