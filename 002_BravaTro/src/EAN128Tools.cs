/*
 * Checks and reads GS1-128 scans made of application identifier groups. CheckEAN128 finds the
 * 14-digit GTIN after the 01 identifier, verifies its check digit, matches it to an item and
 * stages a single record through DocDetailTools.FillSingle. ParseEAN128 then fills that record's
 * weights, price and best-before date from the groups that follow the GTIN.
 */
using System;
using Mono.Data.Sqlite;
using ValroDor;
namespace BravaTro
{
    using static BravaTro.DatabaseAccess; //Database - это DatabaseAccess.Database, а не тип ValroDor.Database
    public class EAN128Tools                    

    {
        public static bool CheckEAN128(string barcode)
          
        {

            // With UniqControl, a scan already stored as some record's PrinterBarcode is refused,
            // so the same label cannot be counted twice.
            if (Global.setting.UniqControl && Global.docHistoryRecords.FindIndex(x => x.PrinterBarcode == barcode) != -1)
            {
                Global.ErrorMessage = "Штрихкод уже был отсканирован!";
                return false;
            }
            int p = 0;
            if (barcode[0] != '0' || (barcode[1] != '0' && barcode[1] != '1'))
            {
                Global.ErrorMessage = "Нет 00 или 01 группы";
                return false;
            }

            // The GTIN starts at 2 when the scan opens with 01. When it opens with 00, the
            // 18-digit SSCC plus the next identifier take 22 characters: e.g. 00 + 18 digits + 01
            // + 14 digits is 36 long and the GTIN starts at 22. Only character 21 is tested.
            if (barcode[1] == '1') p = 2;
            else if (barcode.Length >= 36 && barcode[21] == '1') p = 22;
            else
            {
                Global.ErrorMessage = "Нет 00 или 01 группы";
                return false;
            }

            string oneBarcode = barcode.Substring(p, 14);
            // The 14 characters pass if the check digit of the first 12 matches character 12, or
            // if that of the first 13 matches character 13. They are then looked up as all 14
            // characters, falling back to the first 13.
            if (Values.EAN13_check(oneBarcode.Substring(0, 12)).ToString() != oneBarcode[12].ToString())
            {
                if (Values.EAN13_check(oneBarcode.Substring(0, 13)).ToString() != oneBarcode[13].ToString())
                {
                    Global.ErrorMessage = "Неправильный контрольный символ";
                    return false;
                }
            }

            Barcode barcodeRecord = new Barcode();
            Template template = new Template();
            Item item = new Item();
            DocDetail docDetail = new DocDetail();
            if (!GetObject.GetItemObjectComplect(oneBarcode.Substring(0, 14), out barcodeRecord, out item, out template, out docDetail))
                if (!GetObject.GetItemObjectComplect(oneBarcode.Substring(0, 13), out barcodeRecord, out item, out template, out docDetail))
                    return false;



            if (!Global.state.Packet && !GetObject.GetPacket(barcodeRecord.Code))
                return false;

            return DocDetailTools.FillSingle(barcodeRecord.Code);
        }

        public static void ParseEAN128(string barcode)
        {

            // These fields are set before the try, so the record keeps the scan and the current
            // dates even if the parsing below throws.
            Global.singleDocHistoryRecord.PrinterBarcode = barcode;
            Global.singleDocHistoryRecord.BestBefore = DateTime.Now;
            Global.singleDocHistoryRecord.PrintDateTime = DateTime.Now;
            try
            {
                int p = 0;
                if (barcode[1] == '1') p = 2;
                else if (barcode[21] == '1') p = 22;
                // Everything up to the end of the GTIN is cut off, and the identifiers are
                // searched for in what remains.
                barcode = barcode.Substring(p + 14, barcode.Length - p - 14);
                // IndexOf returns -1 when 310 is missing, which gives p = 3, so p > 3 means the
                // group was found. The four identifier characters are skipped and the next six
                // digits are scaled by the weighter precision rather than by the identifier's last
                // digit: e.g. 3103001234 gives 001234, which with precision 3 is a net weight of
                // 1.234.
                p = barcode.IndexOf("310") + 4;
                string weighStr;
                if (p > 3)
                {
                    weighStr = barcode.Substring(p, 6);
                    Global.singleDocHistoryRecord.WeightNetto = Convert.ToDouble(weighStr) / Math.Pow(10, Global.weighter.Precision);
                }

                // The 330 group is read the same way as gross weight, and also sets price as gross
                // weight times the item price.
                p = barcode.IndexOf("330") + 4;
                if (p > 3)
                {
                    weighStr = barcode.Substring(p, 6);
                    Global.singleDocHistoryRecord.WeightBrutto = Convert.ToDouble(weighStr) / Math.Pow(10, Global.weighter.Precision);
                    Global.singleDocHistoryRecord.Price = Global.singleDocHistoryRecord.WeightBrutto * Global.singleItem.Price;
                }

                // When a 17 group is present, best-before is now plus the item's BestBefore in its
                // BestBeforeUnit. The date digits in the scan are not read, and an unknown unit
                // leaves the current time set above.
                p = barcode.IndexOf("17") + 2;
                if (p > 1)
                {
                    switch (Global.singleItem.BestBeforeUnit)
                    {
                        case "YEAR":
                            Global.singleDocHistoryRecord.BestBefore = DateTime.Now.AddYears(Global.singleItem.BestBefore);
                            break;
                        case "MONTH":
                            Global.singleDocHistoryRecord.BestBefore = DateTime.Now.AddMonths(Global.singleItem.BestBefore);
                            break;
                        case "DAY":
                            Global.singleDocHistoryRecord.BestBefore = DateTime.Now.AddDays(Global.singleItem.BestBefore);
                            break;
                        case "HOUR":
                            Global.singleDocHistoryRecord.BestBefore = DateTime.Now.AddHours(Global.singleItem.BestBefore);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parse failure is only logged; fields already set keep their values.
                Global.logger.AddErrorFormat("Fill error: {0}", ex);
            }
        }

    }
}
