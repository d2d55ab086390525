/*
 * Builds and stages the DocHistory records behind each scan. FillDocHistoryRecord makes a new
 * record for an item against a document line. FillSingle turns a scanned code into the pending
 * single-item record, and FillPacket opens or reopens a packet record that later items point to.
 * FillSingle does not save its record: it only parks the item, barcode, template, line and record
 * in the Global.single* fields and sets state.DocDetail, and callers save the record. FillPacket
 * does save a new packet record and parks it in Global.packet* with state.Packet set, and
 * FillDocHistoryRecord and FillSingle then read those fields.
 */
using System;
using ValroDor;

namespace BravaTro
{
    using static BravaTro.DatabaseAccess; //Database - это DatabaseAccess.Database, а не тип ValroDor.Database
    public class DocDetailTools
    {
        /// <summary>
        /// Returns null with Global.ErrorMessage set when over-production is off and the line's
        /// Fact has reached a positive Plan; a Plan of 0 means no limit. Example: Plan 10 with Fact
        /// 10 is refused, while Plan 0 with Fact 10 goes ahead.
        /// </summary>
        public static DocHistory FillDocHistoryRecord(Item scannedItem, Barcode docDetailBarcode, DocDetail docDetail)
        {
            if(!Global.setting.AllowToMakeMore && docDetail.Fact>=docDetail.Plan && docDetail.Plan>0)
            {
                Global.ErrorMessage = "План по данному штрихкоду выполнен!";
                return null;
            }

            var docHistoryRecord = new DocHistory()
            {
                ExtId = Guid.NewGuid().ToString(),
                IdItem = scannedItem.ExtId,
                ItemBarcode = docDetailBarcode.Code,
                BadDocDetail = false,
                Reject = false,
                PrinterLabel = "",
                PrinterBarcode ="",
                IdDoc = Global.document.ExtId,
                IdDocDetail = docDetail.ExtId,
                F = new string[10]
            };

            // The ten F slots start as empty strings. If Global.docHistoryRecords already holds a
            // record for the same item, the first such record's F array then replaces the whole
            // array, carrying its values over to the new scan.
            for (int i = 0; i < docHistoryRecord.F.Length; i++)
            {
                docHistoryRecord.F[i] = "";
            }
            
            var findResults = Global.docHistoryRecords.Find(x => x.IdItem == docHistoryRecord.IdItem);
            
            if(findResults != null)
            {
                docHistoryRecord.F = findResults.F;
            }

            // In packet mode the record is tied to the open packet through PacketId; FillPacket
            // overwrites this for the packet record itself, so that its PacketId equals its own
            // ExtId.
            if (Global.state.Packet)
                docHistoryRecord.PacketId = Global.packetDocHistoryRecord.ExtId;
            else
                docHistoryRecord.PacketId = "";
            return docHistoryRecord;
        }

        public static bool FillSingle(string scannedBarcode)
        {
            Item scannedItem;
            Barcode itemBarcode;
            Template scannedTemplate;
            DocDetail docDetail;

            if (!GetObject.GetItemObjectComplect(scannedBarcode, out itemBarcode, out scannedItem, out scannedTemplate, out docDetail))
                return false;

            DocHistory docHistoryRecord = FillDocHistoryRecord(scannedItem, itemBarcode, docDetail);
            if (docHistoryRecord == null) return false;

            // Packet checks: with PacketContentControl only the packet's own item may be added.
            // With PrintPacketControl, a count-limited barcode is refused once TotalCount reaches
            // MaxPacketCount, e.g. a limit of 20 with 20 already counted.
            if (Global.state.Packet)
            {
                if(Global.setting.PacketContentControl && Global.packetItem.ExtId != scannedItem.ExtId)
                {
                    Global.ErrorMessage = "Данный товар не может быть добавлен в упаковку!";
                    return false;
                }

                if(Global.setting.PrintPacketControl && Global.packetBarcode.CountRule == Barcode.ValueRule.Rule && Global.TotalCount>=Global.packetBarcode.MaxPacketCount)
                {
                    Global.ErrorMessage = "Упаковка уже заполнена!";
                    return false;
                }
            }

            // The record stays unsaved here; the Global.single* fields and state.DocDetail are
            // what the parse and save steps read next.
            docHistoryRecord.PrinterBarcode = "";
            Global.singleItem = scannedItem;
            Global.singleBarcode = itemBarcode;
            Global.singleTemplate = scannedTemplate;
            Global.singleDocDetail = docDetail;
            Global.singleDocHistoryRecord = docHistoryRecord;
            Global.state.DocDetail = true;
            
            // Outside the stable and packet states, the display is switched to green.
            if (!Global.state.Stable && !Global.state.Packet)
            {
                Display.UpdateData(null, null, null, null, "GREEN", 0);
            }
         
            return true;
        }

        public static bool FillPacket(string scannedBarcode)
        {
            Item scannedItem = new Item();
            Barcode itemBarcode = new Barcode();
            Template packetTemplate = new Template();
            DocDetail packetDocDetail = new DocDetail();
            
            if(!GetObject.GetItemObjectComplect(scannedBarcode, out itemBarcode, out scannedItem, out packetTemplate, out packetDocDetail))
                    return false;

            // While a single item is pending and content control is on, a packet can only be
            // opened for that same item.
            if(Global.state.DocDetail && scannedItem.ExtId != Global.singleItem.ExtId && Global.setting.PacketContentControl)
            {
                Global.ErrorMessage = "Упаковка не может быть открыта для данного товара!";
                return false;
            }

            // A packet record is one whose PacketId equals its own ExtId. The latest such record
            // for this barcode that has no printer barcode yet is reopened instead of starting a
            // new packet.
            var scannedBarcodeLastDocHistoryRecord = Global.docHistoryRecords.FindLast(x => x.ItemBarcode == itemBarcode.Code &&  x.ExtId == x.PacketId && string.IsNullOrEmpty(x.PrinterBarcode));

            if (scannedBarcodeLastDocHistoryRecord != null)
            {
                Global.packetItem = scannedItem;
                Global.packetBarcode = itemBarcode;
                Global.packetTemplate = packetTemplate;
                Global.packetDocHistoryRecord = scannedBarcodeLastDocHistoryRecord;
                Global.packetDocDetail = packetDocDetail;
                // TotalCount is rebuilt as the number of records that point at the packet,
                // excluding the packet record itself.
                Global.TotalCount = Global.docHistoryRecords.FindAll(x => x.PacketId == scannedBarcodeLastDocHistoryRecord.ExtId && x.ExtId != scannedBarcodeLastDocHistoryRecord.ExtId).Count;
                Global.state.Packet = true;
                Display.UpdateData(null, null, null, null, "WHITE", 0);
                
                return true;
            }

            var packetDocHistoryRecord = FillDocHistoryRecord(scannedItem, itemBarcode, packetDocDetail);
            if (packetDocHistoryRecord == null) return false;
            // For a new packet record, PacketId is set to its own ExtId to mark it as a packet.
            // BadDocDetail true makes MarkDocDetail.Mark refuse it as an already removed label and
            // leave it out of its last-record search.
            packetDocHistoryRecord.PacketId = packetDocHistoryRecord.ExtId;
            packetDocHistoryRecord.BadDocDetail = true;
            packetDocHistoryRecord.BestBefore = DateTime.Now;
            packetDocHistoryRecord.PrintDateTime = DateTime.Now;
            packetDocHistoryRecord.PrinterBarcode = "";
            Global.packetItem = scannedItem;
            Global.packetBarcode = itemBarcode;
            Global.packetDocHistoryRecord = packetDocHistoryRecord;
            Global.packetDocDetail = packetDocDetail;
            Global.packetTemplate = packetTemplate;
            // The record is saved at once and the list is replaced by the one the database call
            // returns, so later lookups in Global.docHistoryRecords find it.
            Global.docHistoryRecords = Database.AddDocHistoryRecordToDocument(Global.document, packetDocHistoryRecord, Global.docHistoryRecords,Global.setting);
            Global.state.Packet = true;

            Display.UpdateData(null, null, null, null, "WHITE", 0);
            
            return true;
        }
    }
}
