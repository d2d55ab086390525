/*
 * Builds the layout of a printed A4 sheet for one document: a barcode made from the document's
 * ExtId, a title line with number and date, and a six-column table with one row per document
 * detail whose barcode matches an item in the database. Every row is an array of
 * MainForm.PrintElement cells that carry text, font, string format, position and size in
 * hundredths of an inch, shifted by the printer's hard margins. Print first fills the cells, then
 * measures all table rows through e.Graphics to size the columns, then places rows top to bottom.
 * It sets NewPage on the last row that fits on a page and returns the list in print order.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Collections.Generic;
using ValroDor;

namespace NewControl
{
    class PrintDoc
    {
        /// <summary>
        /// Rows come back in a fixed order: result[0] is the barcode, result[1] the title,
        /// result[2] the table header, and detail rows follow. The layout loops rely on these
        /// indexes, which is why they start at 2 and why the header reads its position from
        /// result[1].
        /// </summary>
        public static List<MainForm.PrintElement[]> Print(Document doc, Database DB,
                                                          PrintPageEventArgs e, float hardMarginX, float hardMarginY)
        {
            // The details are copied to an array once, so the loop below can index them and number
            // its rows by position.
            DocDetail[] docDetails = DB.SelectDocDetailsByDocId(doc.ExtId).ToArray();

            int docDetailCount = docDetails.Length;

            List<MainForm.PrintElement[]> result = new List<MainForm.PrintElement[]>();

            ///< A4 in hundredths of an inch, 15 mm margins
            float PrintRectX = System.Convert.ToSingle(15 * 100 / 25.4);    //<Start X
            float PrintRectY = System.Convert.ToSingle(15 * 100 / 25.4);    //<Start Y
            SizeF rect = new SizeF();
            // The height leaves out both vertical margins, 1169 − 2 × 59.06 ≈ 1050.89, and this is
            // the bottom limit the page-break test checks. The width stays at the full 827, so
            // every width below subtracts the two side margins itself; for example, 827 − 118.11 ≈
            // 708.89.
            rect.Height = 1169 - PrintRectY * 2;
            rect.Width = 827;

            //<Штрих-код маршрутного листа
            MainForm.PrintElement[] row = new MainForm.PrintElement[1];
            // The ExtId is encoded and then passed through Code128.Calculate, and the result is
            // drawn with the 36-point font returned by MainForm.GetInstalledFont.
            row[0].text = Code128.Calculate(Code128.Encode(doc.ExtId));
            row[0].font = MainForm.GetInstalledFont(0, 36, FontStyle.Regular);
            row[0].H = e.Graphics.MeasureString(row[0].text, row[0].font).Height;
            row[0].W = rect.Width - PrintRectX * 2;
            // The hard margins are subtracted so that the 15 mm margin is measured from the paper
            // edge rather than from the printer's printable border.
            row[0].X = PrintRectX - hardMarginX;
            row[0].Y = PrintRectY - hardMarginY;
            // docY is where the title row starts, directly under the barcode.
            float docY = row[0].Y + row[0].H;
            row[0].NewPage = false;
            row[0].DrawRect = false;
            row[0].SF = new StringFormat();
            row[0].SF.Alignment = StringAlignment.Center;
            row[0].SF.LineAlignment = StringAlignment.Center;

            result.Add(row);
            row = new MainForm.PrintElement[1];
            row[0].text = "Документ № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy");
            row[0].font = new Font("Arial", 12);
            row[0].H = e.Graphics.MeasureString(row[0].text, row[0].font).Height;
            row[0].W = rect.Width - PrintRectX * 2;
            row[0].X = PrintRectX - hardMarginX;
            row[0].Y = docY;
            row[0].NewPage = false;
            row[0].DrawRect = true;
            row[0].SF = new StringFormat();
            row[0].SF.Alignment = StringAlignment.Near;
            row[0].SF.LineAlignment = StringAlignment.Center;
            result.Add(row);

            // The sixth header cell is empty; in detail rows the same cell holds the barcode as
            // plain text.
            row = new MainForm.PrintElement[6];
            row[0].text = "№";
            row[1].text = "Наименование";
            row[2].text = "Упаковка";
            row[3].text = "Количество" + "\r\n" + "План";
            row[4].text = "Штрих-код";
            row[5].text = "";
            for (int i = 0; i < row.Length; i++)
            {
                row[i].font = new Font("Arial", 12);
                row[i].DrawRect = true;
                row[i].SF = new StringFormat();
                row[i].SF.Alignment = StringAlignment.Center;
                row[i].SF.LineAlignment = StringAlignment.Center;
            }
            result.Add(row);

            for (int i = 0; i < docDetailCount; i++)
            {
                // Details whose barcode finds no item are skipped, but the row number still comes
                // from i, so numbering can have gaps. If the second of three details has no item,
                // the rows read 1 and 3.
                if (DB.SelectItemByBarcode(docDetails[i].Barcode) != null)  //<Если позиция существует
                {
                    row = new MainForm.PrintElement[6];
                    for (int j = 0; j < row.Length; j++)
                    {
                        row[j].DrawRect = true;
                        row[j].SF = new StringFormat();
                        row[j].SF.LineAlignment = StringAlignment.Center;
                    }

                    row[0].text = (i + 1).ToString();
                    row[0].font = new Font("Arial", 12);
                    row[0].SF.Alignment = StringAlignment.Center;
                    row[1].text = DB.SelectItemByBarcode(docDetails[i].Barcode).PrinterName;
                    row[1].font = new Font("Arial", 12);
                    row[1].SF.Alignment = StringAlignment.Near;
                    // The packing column is empty when the barcode is missing from
                    // DBList.BarcodeList(); otherwise it shows Да or Нет according to its Packet
                    // flag.
                    Barcode bc = DBList.BarcodeList().Find(x => x.Code == docDetails[i].Barcode);
                    row[2].text = bc == null ? "" : bc.Packet ? "Да" : "Нет";
                    row[2].font = new Font("Arial", 12);
                    row[2].SF.Alignment = StringAlignment.Center;
                    row[3].text = docDetails[i].Plan.ToString();
                    row[3].font = new Font("Arial", 12);
                    row[3].SF.Alignment = StringAlignment.Center;
                    // Column 4 draws the barcode glyphs at the top of its cell, while column 5,
                    // which has no border, carries the same barcode as text aligned to the bottom.
                    row[4].text = Code128.Calculate(docDetails[i].Barcode);
                    row[4].font = MainForm.GetInstalledFont(0, 36, FontStyle.Regular);
                    row[4].SF = new StringFormat()
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Near
                    };
                    row[5].text = docDetails[i].Barcode;
                    row[5].font = new Font("Arial", 12);
                    row[5].SF = new StringFormat()
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Far
                    };
                    row[5].DrawRect = false;
                    result.Add(row);
                }
            }

            // First pass, over the header and detail rows: W collects the widest measured text of
            // columns 0, 2, 3 and 4, and H collects the tallest row. Column 1 is left out because
            // its width is whatever remains.
            float[] W = new float[5];
            float H = 0;
            for (int i = 2; i < result.Count; i++)
            {
                row = result[i];

                SizeF tmp = e.Graphics.MeasureString(row[4].text, row[4].font);
                SizeF tmp2 = e.Graphics.MeasureString(row[5].text, row[5].font);
                if (tmp.Width > W[4])
                {
                    W[4] = tmp.Width;
                }
                // A barcode row needs the barcode height, plus 20, plus the height of the
                // plain-text line. With a barcode 60 tall and text 19 tall, H becomes 99.
                if (tmp.Height + 20 > H)
                {
                    H = tmp.Height + 20 + tmp2.Height;
                }

                tmp = e.Graphics.MeasureString(row[3].text, row[3].font);
                if (tmp.Width > W[3]) { W[3] = tmp.Width; }
                if (tmp.Height > H) { H = tmp.Height; }

                tmp = e.Graphics.MeasureString(row[2].text, row[2].font);
                if (tmp.Width > W[2]) { W[2] = tmp.Width; }
                if (tmp.Height > H) { H = tmp.Height; }

                tmp = e.Graphics.MeasureString(row[0].text, row[0].font);
                if (tmp.Width > W[0]) { W[0] = tmp.Width; }
                if (tmp.Height > H) { H = tmp.Height; }
            }

            // Column 1 takes the rest of the printable width. With W0 = 20, W2 = 40, W3 = 90 and
            // W4 = 300, it gets 708.89 − 450 ≈ 258.89.
            W[1] = rect.Width - 2 * PrintRectX - W[0] - W[2] - W[3] - W[4];

            // The second pass measures names wrapped to column 1's width, so a long name raises
            // the shared row height instead of widening the table.
            for (int i = 2; i < result.Count; i++)
            {
                row = result[i];

                SizeF tmp = new SizeF(W[1], rect.Height);
                SizeF tmp2 = e.Graphics.MeasureString(row[1].text, row[1].font, tmp);
                if (tmp2.Height > H)
                {
                    H = tmp2.Height;
                }
            }

            // The final pass assigns widths and positions to cells 0 to 4, left to right, with
            // each X equal to the previous cell's X plus its width.
            for (int i = 2; i < result.Count; i++)
            {
                row = result[i];

                row[0].W = W[0];
                row[1].W = W[1];
                row[2].W = W[2];
                row[3].W = W[3];
                row[4].W = W[4];

                // The header row gets its own height, the tallest of its cells when wrapped to
                // their column widths, and it starts right below the title row.
                if (i == 2)
                {
                    SizeF tmp = new SizeF(W[0], rect.Height);
                    float tmpH = e.Graphics.MeasureString(row[0].text, row[0].font, tmp).Height;
                    for (int j = 1; j < row.Length - 1; j++)
                    {
                        tmp = new SizeF(W[j], rect.Height);
                        if (e.Graphics.MeasureString(row[j].text, row[j].font, tmp).Height > tmpH)
                        {
                            tmpH = e.Graphics.MeasureString(row[j].text, row[j].font, tmp).Height;
                        }
                    }

                    MainForm.PrintElement[] prevRow = result[1];

                    row[0].Y = prevRow[0].Y + prevRow[0].H;
                    row[0].X = prevRow[0].X;
                    for (int j = 0; j < row.Length - 1; j++)
                    {
                        row[j].H = tmpH;
                        if (j != 0)
                        {
                            row[j].X = row[j - 1].X + row[j - 1].W;
                            row[j].Y = row[0].Y;
                        }
                    }
                }
                else
                {
                    // Detail rows all share the height H and stack under the previous row.
                    MainForm.PrintElement[] prevRow = result[i - 1];
                    for (int j = 0; j < row.Length - 1; j++)
                    {
                        row[j].H = H;
                        if (j == 0)
                        {
                            row[0].X = prevRow[0].X;
                        }
                        else
                        {
                            row[j].X = row[j - 1].X + row[j - 1].W;
                            // row[0].Y is not yet computed at this point, so cells 1 to 4 receive
                            // their Y again after it is set below.
                            row[j].Y = row[0].Y;
                        }
                    }

                    row[0].Y = prevRow[0].Y + prevRow[0].H;
                    // A row whose bottom would pass 1050.89 moves to the top margin, and the row
                    // before it is flagged NewPage. The table header is not repeated on the new
                    // page.
                    if ((row[0].Y + row[0].H) > rect.Height)
                    {
                        row[0].Y = PrintRectY - hardMarginY;
                        prevRow[0].NewPage = true;
                        row[0].NewPage = false;
                    }
                    else
                    {
                        row[0].NewPage = false;
                    }

                    for (int j = 1; j < row.Length - 1; j++)
                    {
                        row[j].Y = row[0].Y;
                    }
                    result[i - 1] = prevRow;
                }
                result[i] = row;
            }

            return result;
        }
    }
}
