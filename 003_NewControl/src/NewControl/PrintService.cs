/*
 * Builds two printable tables of service barcodes. Print lists each action caption next to the
 * barcode of its command string, and PrintNumbers lists the digits 0 to 9 next to their barcodes.
 * Both return rows of MainForm.PrintElement cells with text, font, format, size and position in
 * hundredths of an inch on an A4 sheet with 15 mm margins. Each method works in the same order:
 * build the header and data rows, measure every cell through e.Graphics to find column widths and
 * one shared row height, give one column whatever width is left, then place rows top to bottom.
 * Only Print tests the bottom of the page and flags NewPage on the last row that fits, and it can
 * also flag its final row through needPrintNumbers.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Collections.Generic;
using ValroDor;

namespace NewControl
{
    class PrintService
    {
        #region Печать специальных шт. кодов

        /// <summary>
        /// Captions and BarcodeText are parallel arrays: entry i of each describes and encodes the
        /// same command. Print walks Captions by index into BarcodeText, so both need the same
        /// length and order, currently 30 entries. Each caption ends with its keyboard equivalent,
        /// and the \r\n sequences force line breaks inside the wrapped cell.
        /// </summary>
        private static readonly string[] Captions =
        {
            "Создать документ  \r\nДля работы с клавиатурой '*1' ",                                                                                            //<0
            "Закрыть документ  \r\nДля работы с клавиатурой '*2' ",                                                                                            //<1
            "Печать \r\nЕсли печатается только вес брутто, то печать происходит сразу при получении стабильного веса с весов. \r\n" +
            "Если требуется вес нетто, то приложение ждет повторного сканирования " +
            "Штрих-кода: \r\nпри первом сканировании заполняется вес нетто, при втором - брутто  \r\n" +
            "Для работы с клавиатурой '+' ",                                                                                                                    //<2
            "Отменить действие, выбранную\r\nпозицию, закрыть пустую упаковку  \r\n" +
            "Для работы с клавиатурой '*5' ",                                                                                                                   //<3
            "Перейти в режим упаковщика\r\n" +
            "В этом режиме BravaTro не печатает штучные этикетки, " +
            "а ждет ввода готовых Штрих-кодов.  \r\nДля работы с клавиатурой '*9' ",                                                                            //<4
            "Печать с запросом количества \r\nПриложение запросит ввод количества для печати \r\nДля работы с клавиатурой '*10' ",                              //<5
            "Показать сетевые настройки  \r\nДля работы с клавиатурой '*11' ",                                                                                  //<6
            "Обновить ПО с флешки  \r\nДля работы с клавиатурой '*12' ",                                                                                        //<7
            "Записать БД на флешку  \r\nДля работы с клавиатурой '*14' ",                                                                                       //<8
            "Загрузить БД с флешки  \r\nДля работы с клавиатурой '*15' ",                                                                                       //<9
            "Очистить документы, детали документов и историю в базе данных" +
            "\r\nВсе документы должны быть закрыты" +
            "\r\nДля работы с клавиатурой '*16' ",                                                                                                              //<10
            "Пометить на удаление позицию из документа\r\n" + 
            "После сканирования ШК, приложение ждет Штрих-код позиции, которую необходимо удалить" +
            "\r\nДля работы с клавиатурой '*6' ",                                                                                                               //<11
            "Пометить позицию из документа как брак\r\n" +
            "После сканирования ШК, приложение ждет Штрих-код позиции, которую необходимо отметить" +
            "\r\nДля работы с клавиатурой '*66' ",                                                                                                              //<12
            "Пометить на удаление последнюю позицию из документа\r\n" +
            "Для работы с клавиатурой '*666' ",                                                                                                                 //<13
            "Повторная печать выбранной позиции\r\n" +
            "После сканирования ШК, приложение ждет Штрих-код позиции, этикетку которой нужно перепечатать" + 
            "\r\nДля работы с клавиатурой '*7' ",                                                                                                               //<14
            "Добавить позицию к упаковке\r\n" +
            "После сканирования ШК, приложение ждет Штрих-код позиции, которую необходимо добавить и Штрих-код упаковки, к которой необходимо добавить позицию" +
            "\r\nДля работы с клавиатурой '*8' ",                                                                                                               //<15
            "Расформировать текущую упаковку\r\n" + 
            "Для работы с клавиатурой '*0' ",                                                                                                                   //<16
            "Нет упаковки\r\n" +
            "Штрих-код используется, если позицию нужно исключить из упаковки. " +
            "Для этого сканируется Штрих-код 'Добавить позицию к упаковки', далее вместо Штрих-кода упаковки сканируется данный Штрих-код" +
            "\r\nДля работы с клавиатурой '*00' ",                                                                                                              //<17
            "Текущая упаковка\r\n" +
            "Штрих-код используется, если позицию нужно добавить к текущей, еще не распечатанной упаковке." +
            "\r\nДля работы с клавиатурой '*000' ",                                                                                                             //<18
            "Печать текущего состояния упаковки\r\n" +
            "При выполнение данной команды формулы не пересчитываются" +
            "\r\nДля работы с клавиатурой '*3' ",                                                                                                               //<19
            "Печать текущего состояния упаковки\r\n" +
            "При выполнение данной команды формулы пересчитываются" +
            "\r\nДля работы с клавиатурой '*4' ",                                                                                                               //<20
            "Сброс настроек сети на DHCP\r\n" +
            "Для работы с клавиатурой '*13' ",                                                                                                                  //<21
            "Указать ИД пользователя\r\n" +
            "Для работы с клавиатурой '*17' ",                                                                                                                  //<22
            "Ввод нового имени устройства \r\n" +
            "Для работы с клавиатурой '*25' ",                                                                                                                  //<23
            "Установка даты на устройстве \r\n" +
            "Для работы с клавиатурой '*26' ",                                                                                                                  //<24
            "Печать комплекта упаковки \r\n" +
            "Если выбрана упаковка, будет распечатан комплект штучных этикеток \r\n" +
            "Для работы с клавиатурой '*31'",                                                                                                                   //<25
            "Печать всех этикеток из задания \r\n" +
            "Будут распечатаны все этикетки, выбранного товара, в задание \r\n" +
            "Для работы с клавиатурой '*32'",                                                                                                                   //<26
            "Печать упаковочной этикетки \r\n" +
            "Если выбрана упаковка, будет распечатана только её этикетка \r\n" +
            "Для работы с клавиатурой '*33'",                                                                                                                   //<27
            "Печать всех упаковочных этикеток в документе " +
            "\r\nА так же шаблона с именем PALLET \r\n" +
            "Для работы с клавиатурой '*34'",                                                                                                                   //<28
            "Печать шаблона с именем PALLET\r\n" +
            "Используется для паллетных этикеток \r\n" +
            "Для работы с клавиатурой '*35'"                                                                                                                    //<29
        };

        /// <summary>
        /// These are the command strings that Print turns into barcodes; entries such as *10 or *31
        /// are used exactly as written.
        /// </summary>
        private static readonly string[] BarcodeText =
         {
             "CreateDocument",
             "CloseDocument",
             "Print",
             "Cancel",
             "CreatePacket",
             "*10",
             "PrintNetConfig",
             "Update",
             "DownloadDB",
             "UploadDB",
             "ClearDB",
             "DeleteDocDetail",
             "Reject",
             "DeleteLastDocDetail",
             "RePrint",
             "AddToPacket",
             "RemovePacket",
             "NoPacket",
             "CurrentPacket",
             "PrintPacketState",
             "PrintCurrentPacket",
             "ClearStaticIP",
             "SetUserID",
             "ChangeProtonName",
             "SetCurrentDateTime",
             "*31",
             "*32",
             "*33",
             "*34",
             "*35"
         };

        /// <summary>
        /// Returns eleven rows, a header plus one row per digit from 0 to 9, with both columns
        /// bordered and centred.
        /// </summary>
        public static List<MainForm.PrintElement[]> PrintNumbers(PrintPageEventArgs e, float MarginX, float MarginY)
        {
            // Both margins are removed from each dimension here: 827 − 118.11 ≈ 708.89 wide and
            // 1169 − 118.11 ≈ 1050.89 high.
            SizeF rect = new SizeF();   ///< A4 in hundredths of an inch, 15 mm margins
            rect.Height = System.Convert.ToSingle(1169 - 2 * 15 * 100 / 25.4);
            rect.Width = System.Convert.ToSingle(827 - 2 * 15 * 100 / 25.4);

            List<MainForm.PrintElement[]> result = new List<MainForm.PrintElement[]>();

            // The header row is built with object initializers; its cells get no position or size
            // until the final layout loop.
            result.Add(new MainForm.PrintElement[]
            {
                new MainForm.PrintElement()
                {
                    text = "Цифра",
                    font = new Font("Arial", 12),
                    DrawRect = true,
                    SF = new StringFormat()
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Center
                    }
                },
                new MainForm.PrintElement()
                {
                    text = "Штрих-код",
                    font = new Font("Arial", 12),
                    DrawRect = true,
                    SF = new StringFormat()
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Center
                    }
                }
            });

            // The array cells are filled in place, so every field not set here, such as NewPage,
            // keeps its default value.
            for (int i = 0; i < 10; i++)
            {
                MainForm.PrintElement[] row = new MainForm.PrintElement[2];
                row[0].text = i.ToString();
                row[0].font = new Font("Arial", 12);
                // Each digit is passed as a string to Code128.Calculate and drawn with the
                // 36-point font from MainForm.GetInstalledFont.
                row[1].text = Code128.Calculate(i.ToString());
                row[1].font = MainForm.GetInstalledFont(0, 36, FontStyle.Regular);

                for (int j = 0; j < row.Length; j++)
                {
                    row[j].DrawRect = true;
                    row[j].SF = new StringFormat()
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Center
                    };
                }

                result.Add(row);
            }

            // The first pass, over all rows including the header, finds the widest digit cell, the
            // widest barcode cell and the tallest single-line cell.
            float[] W = new float[2];
            float H = 0;
            for (int i = 0; i < result.Count; i++)
            {
                MainForm.PrintElement[] row = result[i];

                // Here H is the plain barcode height; no room is added for a text line below it,
                // since these rows show none.
                SizeF tmp = e.Graphics.MeasureString(row[1].text, row[1].font);
                if (tmp.Width > W[1]) { W[1] = tmp.Width; }
                if (tmp.Height > H) { H = tmp.Height; }

                tmp = e.Graphics.MeasureString(row[0].text, row[0].font);
                if (tmp.Width > W[0]) { W[0] = tmp.Width; }
                if (tmp.Height > H) { H = tmp.Height; }
            }

            // The measured barcode width is discarded, and the barcode column takes everything
            // left after the digit column; with W0 = 50 it becomes ≈ 658.89.
            W[1] = rect.Width - W[0];
            // Re-measuring column 1 wrapped to its final width lets H grow if any cell still needs
            // more height.
            foreach (MainForm.PrintElement[] row in result)
            {
                SizeF tmp = e.Graphics.MeasureString(row[1].text, row[1].font, new SizeF(W[1], rect.Height));
                if (tmp.Height > H)
                {
                    H = tmp.Height;
                }
            }

            for (int i = 0; i < result.Count; i++)
            {
                MainForm.PrintElement[] row = result[i];

                row[0].W = W[0];
                row[1].W = W[1];

                // The header row is sized on its own from its two cells, both measured against
                // W[1], and anchored at the 15 mm corner minus the hard margins.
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
                    row[0].H = tmpH;
                    row[1].H = tmpH;
                    // 15 × 100 / 25.4 ≈ 59.06, minus MarginX, gives the left edge in drawing
                    // coordinates.
                    row[0].X = System.Convert.ToSingle(15 * 100 / 25.4 - MarginX);
                    row[0].Y = System.Convert.ToSingle(15 * 100 / 25.4 - MarginY);
                    row[1].X = row[0].X + row[0].W;
                    row[1].Y = row[0].Y;
                }
                else
                {
                    // Data rows take the shared height H and sit directly under the previous row.
                    // No bottom-of-page test is made here, so all eleven rows stay on one page and
                    // NewPage keeps its default false.
                    MainForm.PrintElement[] prevRow = result[i - 1];

                    row[0].H = H;
                    row[1].H = H;
                    row[0].X = prevRow[0].X;
                    row[1].X = row[0].X + row[0].W;
                    row[0].Y = prevRow[0].Y + prevRow[0].H;
                    row[1].Y = row[0].Y;
                }
                result[i] = row;
            }

            return result;
        }
        /// <summary>
        /// Returns a header plus one row per caption, numbered from 1, with the wrapped caption in
        /// the middle and its command barcode on the right.
        /// </summary>
        public static List<MainForm.PrintElement[]> Print(PrintPageEventArgs e, float MarginX, float MarginY, int needPrintNumbers)
        {
            SizeF rect = new SizeF();   ///< A4 in hundredths of an inch, 15 mm margins
            rect.Height = System.Convert.ToSingle(1169 - 2 * 15 * 100 / 25.4);
            // Uses the same printable area of about 708.89 by 1050.89 as PrintNumbers.
            rect.Width = System.Convert.ToSingle(827 - 2 * 15 * 100 / 25.4);

            List<MainForm.PrintElement[]> result = new List<MainForm.PrintElement[]>();

            result.Add(new MainForm.PrintElement[]
            {
                new MainForm.PrintElement()
                {
                    text = "№",
                    font = new Font("Arial", 12),
                    DrawRect = true,
                    SF = new StringFormat()
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Center
                    }
                },
                new MainForm.PrintElement()
                {
                    text = "Действие",
                    font = new Font("Arial", 12),
                    DrawRect = true,
                    SF = new StringFormat()
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Center
                    }
                },
                new MainForm.PrintElement()
                {
                    text = "Штрих-код",
                    font = new Font("Arial", 12),
                    DrawRect = true,
                    SF = new StringFormat()
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Center
                    }
                }
            });

            // Row i + 1 pairs Captions[i] with BarcodeText[i], and the displayed number is i + 1,
            // so the first command prints as 1.
            for (int i = 0; i < Captions.Length; i++)
            {
                MainForm.PrintElement[] row = new MainForm.PrintElement[3];
                row[0].text = (i + 1).ToString();
                row[0].font = new Font("Arial", 12);
                row[1].text = Captions[i];
                row[1].font = new Font("Arial", 12);
                // The barcode encodes the command string, not the caption.
                row[2].text = Code128.Calculate(BarcodeText[i]);
                row[2].font = MainForm.GetInstalledFont(0, 36, FontStyle.Regular);

                // Every cell, captions included, is bordered and centred both ways, so each line
                // of a multi-line caption is centred on its own.
                for (int j = 0; j < row.Length; j++)
                {
                    row[j].DrawRect = true;
                    row[j].SF = new StringFormat()
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Center
                    };
                }

                result.Add(row);
            }

            // The first pass starts at row 1, so the header labels never set widths: W[0] becomes
            // the widest number and W[2] the widest barcode, measured as single-line text.
            float[] W = new float[3];
            float H = 0;
            for (int i = 1; i < result.Count; i++)
            {
                MainForm.PrintElement[] row = result[i];

                SizeF tmp = e.Graphics.MeasureString(row[2].text, row[2].font);
                if (tmp.Width > W[2]) { W[2] = tmp.Width; }
                if (tmp.Height > H) { H = tmp.Height; }

                tmp = e.Graphics.MeasureString(row[0].text, row[0].font);
                if (tmp.Width > W[0]) { W[0] = tmp.Width; }
                if (tmp.Height > H) { H = tmp.Height; }
            }

            // The caption column gets what is left. With W0 = 25 and W2 = 400 it is 708.89 − 425 ≈
            // 283.89, and captions wrap inside it.
            W[1] = rect.Width - W[0] - W[2];
            // Captions are measured wrapped at that width, so the tallest caption, counting its
            // forced \r\n breaks, sets the height shared by every data row.
            foreach (MainForm.PrintElement[] row in result)
            {
                SizeF tmp = e.Graphics.MeasureString(row[1].text, row[1].font, new SizeF(W[1], rect.Height));
                if (tmp.Height > H)
                {
                    H = tmp.Height;
                }
            }

            for (int i = 0; i < result.Count; i++)
            {
                MainForm.PrintElement[] row = result[i];

                row[0].W = W[0];
                row[1].W = W[1];
                row[2].W = W[2];

                // The header row's height is the tallest of its three cells, each measured against
                // the caption width W[1], and the row starts at the top-left margin.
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
                    row[0].X = System.Convert.ToSingle(15 * 100 / 25.4 - MarginX);
                    row[0].Y = System.Convert.ToSingle(15 * 100 / 25.4 - MarginY);
                    // Cells follow left to right, with each X equal to the previous cell's X plus
                    // its width.
                    row[1].X = row[0].X + row[0].W;
                    row[2].X = row[1].X + row[1].W;
                    row[1].Y = row[0].Y;
                    row[2].Y = row[0].Y;
                }
                else
                {
                    MainForm.PrintElement[] prevRow = result[i - 1];

                    // Every data row gets the same height H, so the grid rows line up evenly.
                    row[0].H = H;
                    row[1].H = H;
                    row[2].H = H;
                    row[0].X = prevRow[0].X;
                    row[1].X = row[0].X + row[0].W;
                    row[2].X = row[1].X + row[1].W;
                    row[0].Y = prevRow[0].Y + prevRow[0].H;
                    // If a row's bottom would pass 1050.89, the row restarts at the top margin and
                    // the previous row is flagged NewPage. For example, with MarginY = 0, a header
                    // 20 tall starting at 59.06, and rows 150 tall, data row k ends at 79.06 +
                    // 150k, so the seventh data row is the first to move.
                    if ((row[0].Y + row[0].H) > rect.Height)
                    {
                        // The restart Y matches the header's top, 15 mm less MarginY; the header
                        // itself is not repeated.
                        row[0].Y = System.Convert.ToSingle(15 * 100 / 25.4 - MarginY);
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
            // The loop always leaves the final row's NewPage false, so this line alone decides it:
            // true only when needPrintNumbers is 1. The list is never empty, because the header is
            // always added.
            result[result.Count - 1][0].NewPage = needPrintNumbers == 1;

            return result;
        }
        #endregion
    }
}
