/*
 * Validates an EAN-13 style scan of 13 or 18 characters, finds the item it belongs to and hands it
 * to DocDetailTools.FillSingle. ParseEAN13 then fills weight, price and dates into the pending
 * record that FillSingle staged.
 */
using System;
using ValroDor;
namespace BravaTro
{
    using static BravaTro.DatabaseAccess; //Database - это DatabaseAccess.Database, а не тип ValroDor.Database
    public class EAN13Tools
    {
        public static bool CheckEAN13(string barcode)
        {
            // Any other length is refused before Substring is reached. The check digit computed
            // from the first 12 characters must equal character 12.
            if (barcode.Length != 13 && barcode.Length !=18)
            {
                Global.ErrorMessage = "Не могу распознать штрихкод! Длина ШК: " + barcode.Length;
                return false;
            }

            if (Values.EAN13_check(barcode.Substring(0,12)).ToString() != barcode[12].ToString())
            {
                Global.ErrorMessage = "Неправильный контрольный символ!";
                return false;
            }


           
            //Если есть такой штрихкод, распарсенный по длине 5 символов
            //Или если есть такой штрихкод
            //Или если есть такой штрихкод без вконца
            //Или если есть такой штрихкод без вконца

            Barcode barcodeRecord = new Barcode();
            Template template = new Template();
            Item item = new Item();
            DocDetail docDetail = new DocDetail();

            // Lookups are tried in order and the first hit wins: the five characters starting at
            // index 2, then the whole code, then its first 12 characters, and for 18-character
            // scans its first 13.
            bool searched = (GetObject.GetItemObjectComplect(barcode.Substring(2, 5), out barcodeRecord, out item, out template, out docDetail));

            if (!searched)
                searched = GetObject.GetItemObjectComplect(barcode, out barcodeRecord, out item, out template, out docDetail);

            if (!searched)
                searched = GetObject.GetItemObjectComplect(barcode.Substring(0, 12), out barcodeRecord, out item, out template, out docDetail);

            if (!searched && barcode.Length == 18)
                searched = GetObject.GetItemObjectComplect(barcode.Substring(0, 13), out barcodeRecord, out item, out template, out docDetail);
            
            if(!searched)
                return false;



            // Outside packet mode, a packet must first be found for the matched barcode.
            // FillSingle is given the stored Code rather than the scanned string.
            if (!Global.state.Packet && !GetObject.GetPacket(barcodeRecord.Code))
                return false;



            return DocDetailTools.FillSingle(barcodeRecord.Code);
        }

        public static void ParseEAN13(string barcode)
        {
            
            // Characters 7 to 11 are read as an integer and scaled by the weighter precision, e.g.
            // 01234 with precision 3 gives 1.234; that weight times the item price gives the
            // record's price. This requires FillSingle to have set the single record and the
            // single item.
            Global.singleDocHistoryRecord.WeightBrutto = Convert.ToInt32(barcode.Substring(7, 5)) / Math.Pow(10, Global.weighter.Precision);
            Global.singleDocHistoryRecord.Price = Global.singleItem.Price * Global.singleDocHistoryRecord.WeightBrutto;
            Global.singleDocHistoryRecord.BestBefore = DateTime.Now;
            Global.singleDocHistoryRecord.PrintDateTime = DateTime.Now;
            Global.singleDocHistoryRecord.PrinterBarcode = barcode;
        }
    }
}
