/*
 * Builds a table of print elements, one array per table row, for printing the barcodes listed in
 * CurrentExtId. Each row shows a number, name, packet flag, count per packet and a barcode with
 * its code printed beneath it. A header row is built first, then one row per barcode. All rows are
 * measured with the page's Graphics to size the columns and a shared row height. Cells then get X
 * and Y positions row by row, and a row that would run past the usable height moves to the top
 * margin, with NewPage set on the row before it.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using ValroDor;
using System.Drawing;

namespace NewControl.Print
{
    internal class PrintBarcode
    {
        public static List<MainForm.PrintElement[]> Print(PrintPageEventArgs e, float hardMarginX, float hardMarginY)
        {
            List<MainForm.PrintElement[]> result = new List<MainForm.PrintElement[]>();
            // The usable height is 1169 minus a Y margin at top and bottom; the width stays 827,
            // and the X margins are taken off later when the name column is sized.
            System.Drawing.SizeF pageSize = default(System.Drawing.SizeF);
            float Y = Convert.ToSingle(59.05511811023622);
            float X = Convert.ToSingle(59.05511811023622);
            pageSize.Height = 1169 - Y * 2;
            pageSize.Width = 827;
            // Slot 5 gets no header text here; in data rows it holds the digits printed under the
            // barcode.
            MainForm.PrintElement[] Row = new MainForm.PrintElement[6];
            Row[0].text = "№";
            Row[1].text = "Наименование";
            Row[2].text = "Упаковка";
            Row[3].text = "Количество в\r\nупаковке";
            Row[4].text = "Штрих-код";
            for (int k = 0; k < Row.Length; k++)
            {
                Row[k].font = new Font("Arial", 12);
                Row[k].DrawRect = true;
                Row[k].SF = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            }
            result.Add(Row);
            for (int i = 0; i < MainForm.dbControl.barcodeControl.CurrentExtId.Count; i++)
            {
                // List.Find returns null when no barcode has this ExtId, and then the property
                // reads below throw.
                Barcode barcode = DBList.BarcodeList().Find(x => x.ExtId == MainForm.dbControl.barcodeControl.CurrentExtId[i]);
                Row = new MainForm.PrintElement[6];
                // Slots 0 to 3 share the bordered, vertically centred format; slots 4 and 5 get
                // their own formats below.
                for (int k = 0; k < Row.Length - 2; k++)
                {
                    Row[k].DrawRect = true;
                    Row[k].SF = new StringFormat() { LineAlignment = StringAlignment.Center };
                }
                Row[0].text = (i + 1).ToString();
                Row[0].font = new Font("Arial", 12);
                Row[0].SF.Alignment = StringAlignment.Center;
                Row[1].text = DBList.ItemList().Find(x => x.ExtId == barcode.ItemId).PrinterName;
                Row[1].font = new Font("Arial", 12);
                Row[1].SF.Alignment = StringAlignment.Near;
                Row[2].text = barcode.Packet ? "Да" : "Нет";
                Row[2].font = new Font("Arial", 12);
                Row[2].SF.Alignment = StringAlignment.Center;
                Row[3].text = barcode.MinPacketCount.ToString();
                Row[3].font = new Font("Arial", 12);
                Row[3].SF.Alignment = StringAlignment.Center;
                // The barcode cell shows the string from Code128.Calculate in the font from
                // GetInstalledFont, anchored at the top. Cell 5 shows the plain code anchored at
                // the bottom and has no border, so the two stack inside one cell.
                Row[4].text = Code128.Calculate(barcode.Code);
                Row[4].font = MainForm.GetInstalledFont(0, 36, FontStyle.Regular);
                Row[4].SF = new StringFormat() { LineAlignment = StringAlignment.Near, Alignment = StringAlignment.Center };
                Row[4].DrawRect = true;
                Row[5].text = barcode.Code;
                Row[5].font = new Font("Arial", 12);
                Row[5].SF = new StringFormat() { LineAlignment = StringAlignment.Far, Alignment = StringAlignment.Center };
                Row[5].DrawRect = false;

                result.Add(Row);
            }
            // widths[1] is not measured here, because the name column takes whatever width is left
            // over.
            float[] widths = new float[5];
            float height = 0;
            foreach (MainForm.PrintElement[] resultRow in result)
            {
                Row = resultRow;
                SizeF size1 = e.Graphics.MeasureString(Row[4].text, Row[4].font);
                SizeF size2 = e.Graphics.MeasureString(Row[5].text, Row[5].font);
                // The barcode column gets 20 units of padding. For example, a measured width of
                // 150 gives a column width of 170.
                if (size1.Width + 20 > widths[4])
                    widths[4] = size1.Width + 20;
                // If the barcode is 50 high and the code text under it is 18, height becomes 50 +
                // 20 + 18 = 88. The other columns only raise it when they are taller.
                if (size1.Height + 20 > height)
                    height = size1.Height + 20 + size2.Height;
                size1 = e.Graphics.MeasureString(Row[3].text, Row[3].font);
                if (size1.Width > widths[3])
                    widths[3] = size1.Width;
                if (size1.Height > height)
                    height = size1.Height;

                size1 = e.Graphics.MeasureString(Row[2].text, Row[2].font);
                if (size1.Width > widths[2])
                    widths[2] = size1.Width;
                if (size1.Height > height)
                    height = size1.Height;

                size1 = e.Graphics.MeasureString(Row[0].text, Row[0].font);
                if (size1.Width > widths[0])
                    widths[0] = size1.Width;
                if (size1.Height > height)
                    height = size1.Height;
            }
            // If the margin X is about 59.06 and the other columns take 400, the name column gets
            // 827 - 118.11 - 400 ≈ 308.9.
            widths[1] = pageSize.Width - 2 * X - widths[0] - widths[2] - widths[3] - widths[4];
            foreach (MainForm.PrintElement[] PrintRow in result)
            {
                // Names are measured wrapped to the name column's width, so a long name can make
                // every data row taller.
                SizeF boundSize = new SizeF(widths[1], pageSize.Height);
                SizeF size1 = e.Graphics.MeasureString(PrintRow[1].text, PrintRow[1].font, boundSize);
                if (size1.Height > height) height = size1.Height;
            }
            for (int i = 0; i < result.Count; i++)
            {
                Row = result[i];
                // The loops stop before slot 5, so the code-text element gets no W, H, X or Y in
                // this method.
                for (int k = 0; k < Row.Length - 1; k++)
                {
                    Row[k].W = widths[k];
                }
                // The header row takes the tallest of its wrapped cell heights, not the shared
                // data-row height.
                if (i == 0)
                {
                    SizeF boundSize = new SizeF(widths[0], pageSize.Height);
                    float maxHeight = e.Graphics.MeasureString(Row[0].text, Row[0].font, boundSize).Height;
                    for (int k = 1; k < Row.Length - 1; k++)
                    {
                        boundSize = new SizeF(widths[k], pageSize.Height);
                        if (e.Graphics.MeasureString(Row[k].text, Row[k].font, boundSize).Height > maxHeight)
                        {
                            maxHeight = e.Graphics.MeasureString(Row[k].text, Row[k].font, boundSize).Height;
                        }
                    }
                    for (int k = 0; k < Row.Length - 1; k++)
                    {
                        Row[k].H = maxHeight;
                    }
                    // Positions are shifted back by the printer's hard margins, so the margins X
                    // and Y are measured from the paper edge.
                    Row[0].Y = Y - hardMarginY;
                    Row[0].X = X - hardMarginX;
                    for (int k = 1; k < Row.Length - 1; k++)
                    {
                        Row[k].X = Row[k - 1].X + Row[k - 1].W;
                        Row[k].Y = Row[0].Y;
                    }

                }
                else
                {
                    MainForm.PrintElement[] PrevRow = result[i - 1];
                    for (int k = 0; k < Row.Length - 1; k++)
                    {
                        Row[k].H = height;
                    }
                    Row[0].X = PrevRow[0].X;
                    for (int k = 1; k < Row.Length - 1; k++)
                    {
                        Row[k].X = Row[k - 1].X + Row[k - 1].W;
                    }
                    // Each row starts where the row above ends.
                    Row[0].Y = PrevRow[0].Y + PrevRow[0].H;
                    // When the row's bottom would pass the usable height, it restarts at the top
                    // margin. NewPage is set only on element 0 of the previous row, marking where
                    // the page ends.
                    if (Row[0].Y + Row[0].H > pageSize.Height)
                    {
                        Row[0].Y = Y - hardMarginY;
                        PrevRow[0].NewPage = true;
                        Row[0].NewPage = false;
                    }
                    else Row[0].NewPage = false;
                    for (int k = 1; k < Row.Length - 1; k++)
                    {
                        Row[k].Y = Row[0].Y;

                    }
                    result[i - 1] = PrevRow;
                }
                result[i] = Row;
            }
            return result;
        }
    }
}
