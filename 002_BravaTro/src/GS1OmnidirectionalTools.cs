/*
 * Checks a scanned code of exactly 16 characters and resolves it to an item set through
 * GetObject.GetItemObjectComplect, after dropping the first two characters. It tries the
 * 14-character remainder, then its first 13 characters, then, if the remainder starts with "0",
 * shorter suffixes. On a match it loads a packet if none is active and fills the detail through
 * DocDetailTools.FillSingle. ParseGS1Omnidirectional resets the shared history record's weight,
 * price and dates and stores the raw code as its printer barcode.
 */
using System;
using ValroDor;

namespace BravaTro
{
    public class GS1OmnidirectionalTools
    {
        public static bool GS1OmnidirectionalCheck(string barcode)
        {
            if (barcode.Length != 16)
            {
                Global.ErrorMessage = "Не могу распознать штрихкод! Длина ШК: " + barcode.Length;
                return false;
            }
            Barcode singleBarcode = new Barcode();
            Template singleTemplate = new Template();
            Item singleItem = new Item();
            DocDetail singleDocDetail = new DocDetail();
            // For a 16-character scan this leaves 14 characters, so the 13-character retry below
            // drops only the last one.
            string barcode_str = barcode.Substring(2, barcode.Length - 2);
            bool isComplect = false;
            isComplect = GetObject.GetItemObjectComplect(barcode_str, out singleBarcode, out singleItem, out singleTemplate, out singleDocDetail);
            if (!isComplect)
            {
                isComplect = GetObject.GetItemObjectComplect(barcode_str.Substring(0, 13), out singleBarcode, out singleItem, out singleTemplate, out singleDocDetail);
            }            
            if (!isComplect && barcode_str.Substring(0, 1) == "0")
            {
                // The index is incremented before use, so the first suffix starts at index 1. Each
                // pass tries the suffix and the same suffix without its last character; for a
                // 14-character remainder the first pass tries 13 and 12 characters.
                for (int i = 0; i < barcode_str.Length - 1;)
                {
                    i++;
                    if (GetObject.GetItemObjectComplect(barcode_str.Substring(i, barcode_str.Length - i), out singleBarcode, out singleItem, out singleTemplate, out singleDocDetail)
                        || GetObject.GetItemObjectComplect(barcode_str.Substring(i, barcode_str.Length - i - 1), out singleBarcode, out singleItem, out singleTemplate, out singleDocDetail))
                    {
                        isComplect = true;
                        break;
                    }
                }
            }            
            if (!isComplect)
            {
                return false;
            }
            // A packet is looked up from the matched barcode only when no packet is loaded, and a
            // failed lookup rejects the scan.
            if (!Global.state.Packet)
            {
                if (!GetObject.GetPacket(singleBarcode.Code))
                {
                    return false;
                }
            }
            return DocDetailTools.FillSingle(singleBarcode.Code);
        }

        public static void ParseGS1Omnidirectional(string barcode)
        {
            Global.singleDocHistoryRecord.WeightBrutto = 0;
            Global.singleDocHistoryRecord.Price = 0;
            Global.singleDocHistoryRecord.BestBefore = DateTime.Now;
            Global.singleDocHistoryRecord.PrintDateTime = DateTime.Now;
            Global.singleDocHistoryRecord.PrinterBarcode = barcode;
        }
    }
}
