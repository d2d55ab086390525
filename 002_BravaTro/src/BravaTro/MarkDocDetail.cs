/*
 * Undoes one recorded label: either the one whose printed barcode the operator scans next or, with
 * lastDelete, the most recently printed record. It lowers the document line's Fact, then removes
 * the record's weight and price from its packet or, for a packet record, detaches its members. It
 * flags the record as deleted or rejected according to action and saves each changed record
 * through Database.UpdateDocHistoryRecord, replacing Global.docHistoryRecords with what that
 * returns. When a last-delete empties the running count, a remaining packet record becomes the
 * open packet again; failures are logged and reported through Global.ErrorMessage.
 */
using System;
using ValroDor;

namespace BravaTro
{
    using static BravaTro.DatabaseAccess; //Database - это DatabaseAccess.Database, а не тип ValroDor.Database
    public class MarkDocDetail
    {
        public static void Mark(string action, bool lastDelete = false)
        {
            try
            {
                string barcode = "";
                DocHistory docHistoryRecord = null;
                DocHistory tmpDocHistRecord = null;

                if (!lastDelete)
                {
                    DisplayTypes.ShowScanLabelBarcode();

                    while (string.IsNullOrEmpty(barcode)) barcode = MainClass.scannedString;

                    System.Threading.Interlocked.CompareExchange(ref MainClass.scannedString, "", barcode); //очищаем, если ещё не пришла новая строка
                    // NUL characters are stripped from the scan. The command codes CloseDocument
                    // or *2 close the document, Cancel or *5 leave without changes, and anything
                    // else is matched against PrinterBarcode.
                    barcode = barcode.Replace(Convert.ToChar(0).ToString(), "");
                    if (barcode == "CloseDocument" || barcode == "*2")
                    {
                        DocumentTools.CloseDocument();
                        return;
                    }
                    if (barcode == "Cancel" || barcode == "*5")
                    {
                        return;
                    }
                    docHistoryRecord = Global.docHistoryRecords.Find(x => x.PrinterBarcode == barcode);
                }
                else
                {
                    // Only records not already deleted are considered. Packet records go to
                    // tmpDocHistRecord, with the last one in list order winning; among the rest,
                    // the one with the strictly latest PrintDateTime wins, so on a tie the earlier
                    // one in the list stays.
                    foreach (var dh in Global.docHistoryRecords)
                    {
                        if (!dh.BadDocDetail)
                        {
                            if (lastDelete && dh.ExtId == dh.PacketId)
                            {
                                tmpDocHistRecord = dh;
                            }
                            else if (docHistoryRecord == null)
                            {
                                docHistoryRecord = dh;
                            }
                            else if (dh.PrintDateTime.CompareTo(docHistoryRecord.PrintDateTime) == 1)
                            {
                                docHistoryRecord = dh;
                            }
                        }
                    }
                    if (docHistoryRecord == null)
                    {
                        Global.ErrorMessage = "Нет товаров для удаления!";
                        return;
                    }
                }

                if (docHistoryRecord == null)
                {
                    Global.ErrorMessage = "Не удалось найти такой штрихкод!";
                    return;
                }

                // A record is undone only once: a label already deleted or rejected is refused.
                if (docHistoryRecord.BadDocDetail)
                {
                    Global.ErrorMessage = "Этикетка уже удалена!";
                    return;
                }

                if (docHistoryRecord.Reject)
                {
                    Global.ErrorMessage = "Этикетка уже помечена как брак!";
                    return;
                }

                // Fact on the document line drops by one if the line still exists.
                var docDetail = Database.SelectDocDetailByExtId(docHistoryRecord.IdDocDetail);
                if (docDetail != null)
                {
                    docDetail.Fact--;
                    Database.UpdateDocDetail(docDetail);
                }

                // A record inside a packet has its gross weight, net weight and price taken off
                // the packet record. A packet record instead releases all its members by clearing
                // their PacketId.
                if (docHistoryRecord.ExtId != docHistoryRecord.PacketId)
                {
                    DocHistory docHistoryPacket = Global.docHistoryRecords.Find(x => x.ExtId == docHistoryRecord.PacketId);
                    
                    if (docHistoryPacket != null)
                    {
                        docHistoryPacket.WeightBrutto -= docHistoryRecord.WeightBrutto;
                        docHistoryPacket.WeightNetto -= docHistoryRecord.WeightNetto;
                        docHistoryPacket.Price -= docHistoryRecord.Price;
                        Global.docHistoryRecords = Database.UpdateDocHistoryRecord(docHistoryPacket, Global.docHistoryRecords, Global.setting);
                    }
                }
                else
                {
                    foreach (var tempDocHistoryRecord in Global.docHistoryRecords.FindAll(x => x.PacketId == docHistoryRecord.ExtId && x.PacketId != x.ExtId))
                    {
                        tempDocHistoryRecord.PacketId = "";
                        Global.docHistoryRecords = Database.UpdateDocHistoryRecord(tempDocHistoryRecord, Global.docHistoryRecords,Global.setting);
                    }
                }

                // DeleteDocDetail sets BadDocDetail and Reject sets Reject; any other action
                // string leaves both false, while Fact and the packet totals are still reduced.
                docHistoryRecord.BadDocDetail = (action == "DeleteDocDetail");
                docHistoryRecord.Reject = (action == "Reject");
                docHistoryRecord.PacketId = "";

                // The running count never goes below zero.
                if (Global.TotalCount > 0)
                    Global.TotalCount--;

                // After a last-delete empties the count, the packet record found during the search
                // is reopened. Its count excludes the record just removed, because that record's
                // PacketId was cleared above.
                if (lastDelete && Global.TotalCount == 0 && tmpDocHistRecord != null)
                {
                    Global.TotalCount = Global.docHistoryRecords.FindAll(x => x.PacketId == tmpDocHistRecord.ExtId && x.ExtId != x.PacketId).Count;
                    Global.packetDocHistoryRecord = tmpDocHistRecord;
                    Global.state.Packet = true;
                }

                Global.docHistoryRecords = Database.UpdateDocHistoryRecord(docHistoryRecord, Global.docHistoryRecords, Global.setting);
            }
            catch (Exception ex)
            {
                Global.logger.AddError("Delete DocDetail error:" + ex);
                Global.ErrorMessage = "Ошибка при удалении этикетки!";
            }
        }
    }
}
