using System;
using ValroDor;

namespace BravaTro
{
    public class ITF14Tools
    {
        public static bool CheckITF14(string barcode)
        {
            if (barcode.Length != 14)
            {
                Global.ErrorMessage = "Не могу распознать штрихкод! Длина ШК: " + barcode.Length;
                return false;
            }

            if (Values.GetGTINCheckDigit(barcode.Substring(0, 13)).ToString() != barcode[13].ToString())
            {
                Global.ErrorMessage = "Неправильный контрольный символ!";
                return false;
            }

            //Ищем штрихкод целиком, без контрольного символа
            //или вложенный EAN-13 (без индикатора упаковки, со своим контрольным символом)
            Barcode barcodeRecord = new Barcode();
            Template template = new Template();
            Item item = new Item();
            DocDetail docDetail = new DocDetail();

            bool searched = GetObject.GetItemObjectComplect(barcode, out barcodeRecord, out item, out template, out docDetail);

            if (!searched)
                searched = GetObject.GetItemObjectComplect(barcode.Substring(0, 13), out barcodeRecord, out item, out template, out docDetail);

            if (!searched)
            {
                string ean13 = barcode.Substring(1, 12) + Values.EAN13_check(barcode.Substring(1, 12)).ToString();
                searched = GetObject.GetItemObjectComplect(ean13, out barcodeRecord, out item, out template, out docDetail);
            }

            if (!searched)
                return false;

            if (!Global.state.Packet && !GetObject.GetPacket(barcodeRecord.Code))
                return false;

            return DocDetailTools.FillSingle(barcodeRecord.Code);
        }

        public static void ParseITF14(string barcode)
        {
            Global.singleDocHistoryRecord.WeightBrutto = 0;
            Global.singleDocHistoryRecord.Price = 0;
            Global.singleDocHistoryRecord.BestBefore = DateTime.Now;
            Global.singleDocHistoryRecord.PrintDateTime = DateTime.Now;
            Global.singleDocHistoryRecord.PrinterBarcode = barcode;
        }
    }
}
