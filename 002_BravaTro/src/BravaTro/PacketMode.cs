/*
 * Handles one scan while working in packets. A barcode known to the database opens a packet,
 * prints the open packet, or adds one item record to it. An unknown barcode is routed by its
 * length and the open packet's PacketType to the EAN-13, ITF-14, GS1 Omnidirectional or GS1-128
 * check, which on success leaves a pending single record in Global. The matching private Parse
 * method fills that record through the format's parser, saves it, raises the line's Fact and
 * TotalCount, adds the item's price and gross weight to the packet record, saves that record and
 * prints the packet when PrintPacketControl allows. Errors are reported only through
 * Global.ErrorMessage.
 */
using System;
using System.Linq;
namespace BravaTro
{
    using static BravaTro.DatabaseAccess; //Database - это DatabaseAccess.Database, а не тип ValroDor.Database
    public class PacketMode
    {
        public static void parseBarcode(string scanner_string)
        {
            //Если штрихкода нет в базе, то пытаемся разобрать составной, как GS128
            if (Database.SelectBarcodeByBarcode(scanner_string) != null)
            {
                ValroDor.Barcode itemBarcode;
                ValroDor.Item scannedItem;
                ValroDor.Template scannedTemplate;
                ValroDor.DocDetail docDetail;
                if (!GetObject.GetItemObjectComplect(scanner_string, out itemBarcode, out scannedItem, out scannedTemplate, out docDetail))
                return;

                // A packet barcode opens a packet when none is open. While one is open, the packet
                // is printed if Print.CanPrintPacket allows; otherwise nothing happens.
                if (itemBarcode.Packet)
                {
                    if (!Global.state.Packet)
                    {
                        DocDetailTools.FillPacket(itemBarcode.Code);
                        return;
                    }
                    else
                    {
                        if (Print.CanPrintPacket(scanner_string, false, true))
                        {
                            Print.PrintPacket(true);
                            return;
                        }
                    }
                }
                else
                {
                    if (!Global.state.Packet)
                    {
                        // Without an open packet, the item must have exactly one packet barcode,
                        // which is then opened automatically; zero or several packet barcodes ask
                        // the operator to choose one.
                        var packets = Database.SelectBarcodesForItem(scannedItem).FindAll(x => x.Packet == true); //Только упаковки
                        if (packets.Count != 1)
                        {
                            Global.ErrorMessage = "Выберите упаковку!";
                            return;
                        }

                        if (!DocDetailTools.FillPacket(packets[0].Code))
                            return;
                    }

                    // Plain item barcodes from the database are only counted into packets whose
                    // PacketType is All.
                    if (Global.packetBarcode.PacketType != ValroDor.Barcode.PacketTypes.All)
                    {
                        Global.ErrorMessage = "Не удалось распознать штрихкод!";
                        return;
                    }

                    if (!DocDetailTools.FillSingle(itemBarcode.Code))
                        return;

                    // The item's own barcode doubles as the printer barcode, so MarkDocDetail.Mark
                    // can later find this record by that scan.
                    Global.singleDocHistoryRecord.PrinterBarcode = Global.singleDocHistoryRecord.ItemBarcode;
                    Global.singleDocHistoryRecord.PrintDateTime = DateTime.Now;
                    Database.AddDocHistoryRecordToDocument(Global.document, Global.singleDocHistoryRecord,Global.docHistoryRecords,Global.setting);

                    // Fact is raised on the line returned by the lookup above, not on
                    // Global.singleDocDetail.
                    docDetail.Fact++;
                    Database.UpdateDocDetail(docDetail);

                    Global.TotalCount++;
                    // With PrintPacketControl, the packet prints as soon as CanPrintPacket agrees;
                    // otherwise any earlier error message is cleared.
                    if( Global.setting.PrintPacketControl && Print.CanPrintPacket(Global.packetBarcode.Code,true,false))
                    {
                        Print.PrintPacket(true);
                        return;
                    }
                    else
                        Global.ErrorMessage = "";
                    return;
                }
            }
            else
            {
                //Не удалось найти штрихкод в базе и проверить его CD
                if (scanner_string.Length < 13)
                 {
                    // Routing by length: under 13 is refused; 13, or 18 for types All, GTIN13 or
                    // UPC, goes to EAN-13; 14 goes to ITF-14; 16 goes to GS1 Omnidirectional; over
                    // 16 goes to GS1-128 for its types. The chain stops at the first branch whose
                    // condition holds. An 18-character scan with type GS1_128 therefore skips the
                    // EAN-13 branch and reaches GS1-128, while a 15-character scan, or a type that
                    // fits no branch, ends in the final else.
                    Global.ErrorMessage = "Не удалось распознать штрихкод!";
                    return;
                }

                else if (scanner_string.Length == 13 || (scanner_string.Length == 18 && (Global.packetBarcode.PacketType == ValroDor.Barcode.PacketTypes.All || Global.packetBarcode.PacketType == ValroDor.Barcode.PacketTypes.GTIN13 || Global.packetBarcode.PacketType == ValroDor.Barcode.PacketTypes.UPC)))
                {
                    // A failed check leaves its own error message in place. The final else keeps
                    // any existing message and only fills in a default when none is set.
                    if (EAN13Tools.CheckEAN13(scanner_string))
                    {
                        ParseEAN13(scanner_string);
                        return;
                    }
                }

                else if (scanner_string.Length == 14  && (Global.packetBarcode.PacketType == ValroDor.Barcode.PacketTypes.All || Global.packetBarcode.PacketType == ValroDor.Barcode.PacketTypes.ITF))
                {
                    if (ITF14Tools.CheckITF14(scanner_string))
                    {
                        ParseITF14(scanner_string);
                        return;
                    }
                }

                else if (scanner_string.Length == 16 && (Global.packetBarcode.PacketType == ValroDor.Barcode.PacketTypes.All || Global.packetBarcode.PacketType == ValroDor.Barcode.PacketTypes.GS1Omnidirectional || Global.packetBarcode.PacketType == ValroDor.Barcode.PacketTypes.GS1_14))
                {
                    if (GS1OmnidirectionalTools.GS1OmnidirectionalCheck(scanner_string) == true)
                    {
                        ParseGS1Omnidirectional(scanner_string);
                        return;
                    }
                }

                else if (scanner_string.Length > 16  && (Global.packetBarcode.PacketType == ValroDor.Barcode.PacketTypes.All || Global.packetBarcode.PacketType == ValroDor.Barcode.PacketTypes.GS1_128 || Global.packetBarcode.PacketType == ValroDor.Barcode.PacketTypes.GTIN14 || Global.packetBarcode.PacketType == ValroDor.Barcode.PacketTypes.GTIN_GS1_128)) 
                {
                    if (EAN128Tools.CheckEAN128(scanner_string))
                    {
                     ParseGS128(scanner_string);
                     return;
                    }

                 }
                else
                    Global.ErrorMessage = string.IsNullOrEmpty(Global.ErrorMessage) ? "Не удалось распознать штрихкод!" : Global.ErrorMessage;

            }
        }

        /// <summary>
        /// The four Parse methods differ only in the parser called first. The single record must be
        /// added to the packet totals before it is nulled, and state.DocDetail is cleared so the
        /// next scan starts a new item.
        /// </summary>
        private static void ParseGS128(string scanner_string)
        {
            EAN128Tools.ParseEAN128(scanner_string);

            Global.docHistoryRecords = Database.AddDocHistoryRecordToDocument(Global.document, Global.singleDocHistoryRecord, Global.docHistoryRecords, Global.setting);
            Global.singleDocDetail.Fact++;
            Database.UpdateDocDetail(Global.singleDocDetail);
            Global.TotalCount++;

            // Only price and gross weight accumulate on the packet record; the packet record is
            // then saved so its totals persist.
            Global.packetDocHistoryRecord.Price = Global.packetDocHistoryRecord.Price + Global.singleDocHistoryRecord.Price;
            Global.packetDocHistoryRecord.WeightBrutto = Global.packetDocHistoryRecord.WeightBrutto + Global.singleDocHistoryRecord.WeightBrutto;
            Global.singleDocHistoryRecord = null;
            Global.state.DocDetail = false;

            Global.docHistoryRecords = Database.UpdateDocHistoryRecord(Global.packetDocHistoryRecord, Global.docHistoryRecords,Global.setting);

            // CanPrintPacket is asked with both flags false here, whereas a database barcode uses
            // true, false.
            if (Global.setting.PrintPacketControl && Print.CanPrintPacket(Global.packetBarcode.Code, false, false))
            {
                Print.PrintPacket(true);
                return;
            }
            else
                Global.ErrorMessage = "";
        }

        /// <summary>
        /// Same steps as ParseGS128, with the record filled by EAN13Tools.ParseEAN13 from the
        /// weight digits of the scan.
        /// </summary>
        private static void ParseEAN13(string scanner_string)
        {
            EAN13Tools.ParseEAN13(scanner_string);

            Global.docHistoryRecords = Database.AddDocHistoryRecordToDocument(Global.document, Global.singleDocHistoryRecord, Global.docHistoryRecords, Global.setting);
            Global.singleDocDetail.Fact++;
            Database.UpdateDocDetail(Global.singleDocDetail);
            Global.TotalCount++;

            Global.packetDocHistoryRecord.Price = Global.packetDocHistoryRecord.Price + Global.singleDocHistoryRecord.Price;
            Global.packetDocHistoryRecord.WeightBrutto = Global.packetDocHistoryRecord.WeightBrutto + Global.singleDocHistoryRecord.WeightBrutto;
            Global.singleDocHistoryRecord = null;
            Global.state.DocDetail = false;

            Global.docHistoryRecords = Database.UpdateDocHistoryRecord(Global.packetDocHistoryRecord, Global.docHistoryRecords,Global.setting);

            if (Global.setting.PrintPacketControl && Print.CanPrintPacket(Global.packetBarcode.Code, false, false))
            {
                Print.PrintPacket(true);
                return;
            }
            else
                Global.ErrorMessage = "";
        }

        /// <summary>
        /// Same steps as ParseGS128, with the record filled by ITF14Tools.ParseITF14.
        /// </summary>
        private static void ParseITF14(string scanner_string)
        {
            ITF14Tools.ParseITF14(scanner_string);

            Global.docHistoryRecords = Database.AddDocHistoryRecordToDocument(Global.document, Global.singleDocHistoryRecord, Global.docHistoryRecords, Global.setting);
            Global.singleDocDetail.Fact++;
            Database.UpdateDocDetail(Global.singleDocDetail);
            Global.TotalCount++;

            Global.packetDocHistoryRecord.Price = Global.packetDocHistoryRecord.Price + Global.singleDocHistoryRecord.Price;
            Global.packetDocHistoryRecord.WeightBrutto = Global.packetDocHistoryRecord.WeightBrutto + Global.singleDocHistoryRecord.WeightBrutto;
            Global.singleDocHistoryRecord = null;
            Global.state.DocDetail = false;

            Global.docHistoryRecords = Database.UpdateDocHistoryRecord(Global.packetDocHistoryRecord, Global.docHistoryRecords,Global.setting);

            if (Global.setting.PrintPacketControl && Print.CanPrintPacket(Global.packetBarcode.Code, false, false))
            {
                Print.PrintPacket(true);
                return;
            }
            else
                Global.ErrorMessage = "";
        }

        /// <summary>
        /// Same steps as ParseGS128, with the record filled by
        /// GS1OmnidirectionalTools.ParseGS1Omnidirectional.
        /// </summary>
        private static void ParseGS1Omnidirectional(string scanned_string)
        {
            GS1OmnidirectionalTools.ParseGS1Omnidirectional(scanned_string);

            Global.docHistoryRecords = Database.AddDocHistoryRecordToDocument(Global.document, Global.singleDocHistoryRecord, Global.docHistoryRecords, Global.setting);
            Global.singleDocDetail.Fact++;
            Database.UpdateDocDetail(Global.singleDocDetail);
            Global.TotalCount++;
            Global.packetDocHistoryRecord.Price = Global.packetDocHistoryRecord.Price + Global.singleDocHistoryRecord.Price;
            Global.packetDocHistoryRecord.WeightBrutto = Global.packetDocHistoryRecord.WeightBrutto + Global.singleDocHistoryRecord.WeightBrutto;
            Global.singleDocHistoryRecord = null;
            Global.state.DocDetail = false;

            Global.docHistoryRecords = Database.UpdateDocHistoryRecord(Global.packetDocHistoryRecord, Global.docHistoryRecords,Global.setting);

            if (Global.setting.PrintPacketControl && Print.CanPrintPacket(Global.packetBarcode.Code, false, false))
            {
                Print.PrintPacket(true);
                return;
            }
            else
                Global.ErrorMessage = "";
        }

    }
}
