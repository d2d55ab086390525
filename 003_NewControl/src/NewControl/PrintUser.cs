/*
 * Builds a printable A4 table of the users whose ExtIds are in
 * MainForm.dbControl.usersControl.CurrentExtId. Each row holds a running number, the user's name,
 * a barcode of the UserID and the UserID as plain text. DrawRow gives each new row borders and
 * alignment. Print then adjusts a few cells, measures everything through e.Graphics, narrows the
 * name column to the longest name and centres the table across the page width. Rows stack from the
 * top margin, and a row that would cross the bottom margin starts a new page by flagging NewPage
 * on the row before it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using ValroDor;

namespace NewControl
{
    class PrintUser
    {
        /// <summary>
        /// Gives every cell a border and a fresh StringFormat, centred both ways, except that
        /// column 1 is left-aligned in data rows (i other than 0). It returns the same array it was
        /// given.
        /// </summary>
        private static MainForm.PrintElement[] DrawRow(MainForm.PrintElement[] row, int i)
        {
            for (int j = 0; j < row.Length; j++)
            {
                row[j].DrawRect = true;
                row[j].SF = new StringFormat();
                if (j == 1 && i != 0)
                {
                    row[j].SF.Alignment = StringAlignment.Near;
                }
                else
                {
                    row[j].SF.Alignment = StringAlignment.Center;
                }
                row[j].SF.LineAlignment = StringAlignment.Center;
            }
            return row;
        }

        public static List<MainForm.PrintElement[]> Print(PrintPageEventArgs e, float hardMarginX, float hardMarginY)
        {
            SizeF rect = new SizeF();	///< A4 in hundredths of an inch, 15 mm margins
            rect.Height = System.Convert.ToSingle(1169 - 2 * 15 * 100 / 25.4);
            rect.Width = 827;

            List<MainForm.PrintElement[]> result = new List<MainForm.PrintElement[]>();

            MainForm.PrintElement[] row = new MainForm.PrintElement[4];
            row[0].text = "№";
            row[0].font = new Font("Arial", 12);
            row[1].text = "ФИО";
            row[1].font = new Font("Arial", 12);
            row[2].text = "Штрих-код";
            row[2].font = new Font("Arial", 12);
            row[3].text = "";
            row[3].font = new Font("Arial", 12);
            result.Add(DrawRow(row, 0));

            // Users are looked up one at a time in DBList.UserList() by ExtId, in the order of
            // CurrentExtId.
            for (int i = 0; i < MainForm.dbControl.usersControl.CurrentExtId.Count; i++)
            {
                User user = 
                    DBList.UserList().Find(x => x.ExtId == 
                                                MainForm.dbControl.usersControl.CurrentExtId[i]);
                row = new MainForm.PrintElement[4];
                row[0].text = (i + 1).ToString();
                row[0].font = new Font("Arial", 12);
                row[1].text = user.Name;
                row[1].font = new Font("Arial", 12);
                row[2].text = Code128.Calculate(user.UserID);
                row[2].font = MainForm.GetInstalledFont(0, 36, FontStyle.Regular);
                row[3].text = user.UserID;
                row[3].font = new Font("Arial", 12);
                result.Add(DrawRow(row, i + 1));
                // These changes after result.Add still reach the stored row, because the list
                // holds this same array. They override DrawRow so that the barcode sits at the top
                // of its cell and the borderless UserID text at the bottom.
                row[2].SF = new StringFormat()
                {
                    LineAlignment = StringAlignment.Near,
                    Alignment = StringAlignment.Center
                };
                row[3].SF = new StringFormat()
                {
                    LineAlignment = StringAlignment.Far,
                    Alignment = StringAlignment.Center
                };
                row[3].DrawRect = false;
            }

            // Only columns 0 to 2 get widths. H starts as the barcode height plus 20 plus the
            // UserID text height, for example 60 + 20 + 19 = 99.
            float[] W = new float[3];
            float H = 0;
            foreach (MainForm.PrintElement[] r in result)
            {
                row = r;

                SizeF tmp = e.Graphics.MeasureString(row[2].text, row[2].font);
                SizeF tmp2 = e.Graphics.MeasureString(row[3].text, row[3].font);
                if (tmp.Width > W[2])
                {
                    W[2] = tmp.Width;
                }
                if (tmp.Height + 20 > H)
                {
                    H = tmp.Height + 20 + tmp2.Height;
                }

                tmp = e.Graphics.MeasureString(row[0].text, row[0].font);
                if (tmp.Width > W[0]) { W[0] = tmp.Width; }
                if (tmp.Height > H) { H = tmp.Height; }
            }

            float marginX = System.Convert.ToSingle(15 * 100 / 25.4);
            // The initial name column is the page width less both 15 mm margins and the other two
            // columns.
            W[1] = rect.Width - 2 * marginX - W[0] - W[2];

            float maxWidth = 0;
            foreach (MainForm.PrintElement[] r in result)
            {
                row = r;

                SizeF tmp = new SizeF(W[1], rect.Height);
                SizeF tmp2 = e.Graphics.MeasureString(row[1].text, row[1].font, tmp);
                if (tmp2.Height > H)
                {
                    H = tmp2.Height;
                }

                if (tmp2.Width > maxWidth)
                {
                    maxWidth = tmp2.Width;
                }
            }
            // The name column then shrinks to the widest wrapped name, so a list of short names
            // yields a narrow table rather than one stretched to the margins.
            W[1] = System.Math.Min(W[1], maxWidth);

            // The leftover width is split evenly between the two sides to centre the table. With
            // W0 = 20, W1 = 200 and W2 = 300, marginX = (827 − 520) / 2 = 153.5.
            marginX = (rect.Width - W[0] - W[1] - W[2]) / 2;
            for (int i = 0; i < result.Count; i++)
            {
                row = result[i];

                row[0].W = W[0];
                row[1].W = W[1];
                row[2].W = W[2];

                // The header row's height is the tallest of its three cells, each measured against
                // W[1].
                if (i == 0)
                {
                    SizeF tmp = new SizeF(W[1], rect.Height);
                    SizeF tmpF = e.Graphics.MeasureString(row[0].text, row[0].font, tmp);
                    float tmpH = tmpF.Height;
                    tmpF = e.Graphics.MeasureString(row[1].text, row[1].font, tmp);
                    if (tmpF.Height > tmpH)
                    {
                        tmpF = e.Graphics.MeasureString(row[1].text, row[1].font, tmp);
                        tmpH = tmpF.Height;
                    }
                    tmpF = e.Graphics.MeasureString(row[2].text, row[2].font, tmp);
                    if (tmpF.Height > tmpH)
                    {
                        tmpF = e.Graphics.MeasureString(row[2].text, row[2].font, tmp);
                        tmpH = tmpF.Height;
                    }
                    row[0].H = tmpH;
                    row[1].H = tmpH;
                    row[2].H = tmpH;
                    row[0].Y = System.Convert.ToSingle(15 * 100 / 25.4 - hardMarginY);
                    row[0].X = marginX;
                    row[1].X = row[0].X + row[0].W;
                    row[2].X = row[1].X + row[1].W;
                    row[1].Y = row[0].Y;
                    row[2].Y = row[0].Y;
                }
                else
                {
                    MainForm.PrintElement[] prevRow = result[i - 1];

                    row[0].H = H;
                    row[1].H = H;
                    row[2].H = H;
                    row[0].X = prevRow[0].X;
                    row[1].X = row[0].X + row[0].W;
                    row[2].X = row[1].X + row[1].W;
                    row[0].Y = prevRow[0].Y + prevRow[0].H;
                    // A row that would end below 1050.89 moves to the top margin, and the previous
                    // row gets NewPage; the header is not repeated.
                    if ((row[0].Y + row[0].H) > rect.Height)
                    {
                        row[0].Y = System.Convert.ToSingle(15 * 100 / 25.4 - hardMarginY);
                        prevRow[0].NewPage = true;
                        row[0].NewPage = false;
                    }
                    else
                    {
                        row[0].NewPage = false;
                    }
                    row[1].Y = row[0].Y;
                    row[2].Y = row[0].Y;
                    result[i - 1] = prevRow;
                }
                result[i] = row;
            }

            return result;
        }
    }
}
