/*
 * Collects scanned codes and box scan strings from other threads and handles them on one
 * background worker that runs about once a second. AddBarcodeInList queues code records and
 * UpdateCodeStateInBox replaces the pending box string, both under _lock. Process takes both out
 * under that lock and writes each queued code into the document history through addInHistory. It
 * then passes the box string to ParseBoxDataString, which matches each entry against the current
 * packet's history records, builds the HTML summary kept in webData and may trigger packet
 * printing. Stop relies on the thread that Start creates, so Start must be called first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace BravaTro
{
    class DataBaseController
    {
        /// <summary>
        /// Guards codeAddList, boxData and the write of webData. The worker copies and clears under
        /// it, so producers never wait while database work runs.
        /// </summary>
        private object _lock = new object();
        private List<CodeState> codeAddList = new List<CodeState>();
        /// <summary>
        /// Only the latest box string is kept: a second UpdateCodeStateInBox call before the worker
        /// wakes overwrites the first.
        /// </summary>
        private string boxData = "";

        Thread th_process;
        bool run = false;
        public void Start()
        {
            run = true;
            th_process = new Thread(Process);
            th_process.Start();
        }
        public void Stop()
        {
            run = false;
            th_process.Interrupt();
            if (!th_process.Join(2000))
            {
                th_process.Abort();
            }
        }
        public void AddBarcodeInList(CodeState barcode)
        {
            lock (_lock)
            {
                codeAddList.Add(barcode);
            }
        }
        public void UpdateCodeStateInBox(string scannerData)
        {
            lock (_lock)
            {
                boxData = scannerData;
            }
        }

        /// <summary>
        /// Holds the last HTML summary. It is replaced only when a new box string has been parsed,
        /// and until then it keeps its initial text.
        /// </summary>
        public string webData = "Not data!";
        /// <summary>
        /// Splits the box string on '/' into "qr;x;y" entries. For example, "A;10;20/B;5;x" gives
        /// two entries, and the second gets y=0 because the conversion fails. An entry is valid
        /// when a history record of the current packet has F[0] equal to its qr, and that record's
        /// F[1] becomes its dataMatrix. Entries without exactly three fields are only reported in
        /// the text and are not returned.
        /// </summary>
        List<CodeStateInAllBarcode> ParseBoxDataString(string boxD, out string webData)
        {

            webData = "";
            List<CodeStateInAllBarcode> boxCodesS = new List<CodeStateInAllBarcode>();
            // Only history records whose PacketId equals the packet record's ExtId are searched
            // for matches.
            List<ValroDor.DocHistory> myPackBoxes = Global.docHistoryRecords.FindAll(x => x.PacketId == Global.packetDocHistoryRecord.ExtId);
            
            /*
                    QR1; X1; Y1 / QR2; X2; Y2 / ....
            */
            string[] boxDataStrings = boxD.Split('/');

            bool isValidPacketAll = true;
            foreach (string barcode in boxDataStrings)
            {
                string[] codeState = barcode.Split(';');
                if (codeState.Length != 3)
                {
                    webData += "<br>Not valid data from " + barcode;
                    continue;
                }
                CodeStateInAllBarcode codeStateInBox = new CodeStateInAllBarcode();
                codeStateInBox.qr = codeState[0];
                try { codeStateInBox.x = Convert.ToInt32(codeState[1]); } catch (Exception) { codeStateInBox.x = 0; }
                try { codeStateInBox.y = Convert.ToInt32(codeState[2]); } catch (Exception) { codeStateInBox.y = 0; }
                codeStateInBox.valid = false;
                foreach (ValroDor.DocHistory codeHistory in myPackBoxes)
                {
                    // Besides the ExtId filter above, a match also needs the record's PacketId to
                    // equal the packet record's PacketId, so both conditions must hold.
                    if (codeHistory.F[0] == codeStateInBox.qr && codeHistory.PacketId == Global.packetDocHistoryRecord.PacketId)
                    {
                        codeStateInBox.dataMatrix = codeHistory.F[1];
                        codeStateInBox.valid = true;
                        break;
                    }
                }

                if (!codeStateInBox.valid)
                {
                    // A single unmatched code marks the whole box invalid, which blocks printing
                    // below.
                    isValidPacketAll = false;
                }

                
                webData += "<br>QR=" + codeStateInBox.qr + " DataMatrix=" + codeStateInBox.dataMatrix + " X=" + codeStateInBox.x.ToString() + " Y=" + codeStateInBox.y.ToString() + " Valid=" + codeStateInBox.valid.ToString();
                boxCodesS.Add(codeStateInBox);
            }

            if (String.IsNullOrEmpty(webData))
            {
                webData = "Not data!";
            }
            else
            {
                // Printing needs four things: every code matched, the code count equal to
                // MaxPacketCount, packet control enabled in the settings, and Print.CanPrintPacket
                // agreeing. For example, with a capacity of 6 and 5 codes read, nothing is
                // printed.
                if (isValidPacketAll &&
                     boxCodesS.Count == Global.packetBarcode.MaxPacketCount &&
                     Global.setting.PrintPacketControl &&
                     Print.CanPrintPacket(Global.packetBarcode.Code, false, false))
                {
                    // A failed print rolls the packet back by one unit. TotalCount drops by one,
                    // the single record's price and weights are subtracted from the packet record,
                    // and the change is saved before a reprint is flagged.
                    if (!Print.PrintPacket(Global.setting.PrintOnStable))
                    {
                        Global.TotalCount--;
                        Global.packetDocHistoryRecord.Price -= Global.singleDocHistoryRecord.Price;
                        Global.packetDocHistoryRecord.WeightBrutto -= Global.singleDocHistoryRecord.WeightBrutto;
                        Global.packetDocHistoryRecord.WeightNetto -= Global.singleDocHistoryRecord.WeightNetto;
                        Global.docHistoryRecords = DatabaseAccess.Database.UpdateDocHistoryRecord(
                                                                            Global.packetDocHistoryRecord,
                                                                            Global.docHistoryRecords,
                                                                            Global.setting);

                        Global.NeedRePrintPacket = true;
                    }
                    else
                    {
                        Global.NeedRePrintPacket = false;
                    }
                }
                else
                {
                    // When the printing conditions are not met, the error message is cleared
                    // instead.
                    Global.ErrorMessage = "";
                }
            }    

            return boxCodesS;
        }

        /// <summary>
        /// Adds one history record for the code to the current document unless the same qr and
        /// dataMatrix pair already exists among the current packet's records. After adding, it
        /// increments Fact on the document line, saves it and raises TotalCount. The duplicate
        /// check covers only records whose PacketId is the packet's ExtId. Runs on the worker
        /// thread and changes Global state without taking a lock.
        /// </summary>
        static public void addInHistory(CodeState code)
        {
            // Проверяем чтоб не был уже добавлен, мало ли ошибки в эгаисе
            foreach (ValroDor.DocHistory historyRecord in Global.docHistoryRecords.FindAll(x => x.PacketId == Global.packetDocHistoryRecord.ExtId))
            {
                if (historyRecord.F[0] == code.qr && historyRecord.F[1] == code.dataMatrix)
                {
                    return;

                }
            }

            // Заголовок
            var docHistoryRecord = new ValroDor.DocHistory();

            // Уникальный идентификатор записи
            docHistoryRecord.ExtId = Guid.NewGuid().ToString();

            // Идентификатор документа
            docHistoryRecord.IdDoc = Global.document.ExtId;

            // Идентификатор строки документа
            docHistoryRecord.IdDocDetail = Global.singleDocHistoryRecord.IdDocDetail;

            // Весовые данные
            docHistoryRecord.WeightBrutto = 0;
            // Weights and price are zero because this record carries only the marking codes.
            docHistoryRecord.WeightNetto = 0;
            docHistoryRecord.Price = 0;

            // Срок годности
            docHistoryRecord.BestBefore = BestBefore.Compute(Global.singleItem.BestBefore,
                                                             Global.singleItem.BestBeforeUnit);

            // Дата/время печати
            docHistoryRecord.PrintDateTime = DateTime.Now;

            // Идентификатор позиции документа
            docHistoryRecord.IdItem = Global.singleDocDetail.ExtId;

            // Штриход
            docHistoryRecord.ItemBarcode = Global.singleDocDetail.Barcode;

            // Штриход принтера
            docHistoryRecord.PrinterBarcode = "";

            // The record is tied to the current packet only in packet mode.
            if (Global.state.Packet)
            {
                docHistoryRecord.PacketId = Global.packetDocHistoryRecord.ExtId;
            }
            else
            {
                docHistoryRecord.PacketId = "";
            }

            docHistoryRecord.PrinterLabel = "";

            // For marking codes
            // Для маркированной продукции нужно сохранять КИЗ
            docHistoryRecord.F = new String[10];
            // F has ten slots, and only F[0] and F[1] are filled here. These are the slots that
            // ParseBoxDataString and the duplicate check read.
            docHistoryRecord.F[0] = code.qr;
            docHistoryRecord.F[1] = code.dataMatrix;

            // Добавляем запись в историю для документа
            Global.docHistoryRecords = DatabaseAccess.Database.AddDocHistoryRecordToDocument(
                                                               Global.document,
                                                               docHistoryRecord,
                                                               Global.docHistoryRecords,
                                                               Global.setting);

            Global.singleDocDetail.Fact++;
            DatabaseAccess.Database.UpdateDocDetail(Global.singleDocDetail);


            Global.TotalCount++;
            
        }

        /// <summary>
        /// Queues two codes whose qr and dataMatrix are the current time as text, taken one second
        /// apart so that the two values differ.
        /// </summary>
        void test()
        {
            // For marking codes
            // Для маркированной продукции нужно сохранять КИЗ
            CodeState code;
            code = default(CodeState);
            code.dataMatrix = DateTime.Now.ToString();
            code.qr = code.dataMatrix;
            codeAddList.Add(code);
            System.Threading.Thread.Sleep(1000);
            code = default(CodeState);
            code.dataMatrix = DateTime.Now.ToString();
            code.qr = code.dataMatrix;
            codeAddList.Add(code);
        }

        /// <summary>
        /// Each pass first stores the queued codes, then parses the latest box string, then
        /// publishes the summary and sleeps for a second.
        /// </summary>
        void Process()
        {
            try //Stop() прерывает ожидание потока
            {
            while (run)
            {
                List<CodeState> codesNeedAdd;
                lock (_lock)
                {
                    // The copy is made under the lock, so addInHistory and its database calls run
                    // outside it.
                    codesNeedAdd = new List<CodeState>(codeAddList);
                    codeAddList.Clear();
                }

                foreach (var code in codesNeedAdd)
                {
                    addInHistory(code);
                }

                string boxD = "";
                lock (_lock)
                {
                    boxD = boxData;
                    boxData = "";
                }
                string webData_ = webData; //страница показывает последний короб, пока не придёт следующий
                if (!string.IsNullOrEmpty(boxD))
                {
                    // Only the summary text is used; the returned list is discarded.
                    var arr = ParseBoxDataString(boxD, out webData_);
                }
                lock (_lock)
                {
                    webData = webData_;
                }
                // This sleep sets the pace of the loop. Stop interrupts it, and the resulting
                // ThreadInterruptedException ends the loop.
                Thread.Sleep(1000);

            }
            }
            catch (ThreadInterruptedException) { }
        }
    }
}
