/*
 * Shows the stored documents as a paged, editable grid and keeps every edit in step with the
 * database through MainForm.DB. Init loads all documents into the shared source list, and the
 * table fill writes one page of them into the grid, one row per document. The document's ExtId
 * sits in cell 0, and every edit handler uses it to find the document again in
 * DBList.DocumentList. The date and template cells are not edited in place: a click on them places
 * a hidden date picker or combo box over the cell. selectedRow remembers which row that overlay
 * belongs to. Toolbar buttons act on the ids in CurrentExtId: details opens a modeless form,
 * export writes one Excel workbook per document, and print runs the main form's print document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OfficeOpenXml;
using ValroDor;

namespace NewControl
{
  public partial class DocumentControl : TableControl
  {
    public DocumentControl()
    {
      // The designer must run first, because Init fills the grid and the later lines use the
      // buttons it creates.
      InitializeComponent();

      Init();

      // Only a click on the date column (2) or template column (6) does anything in this handler;
      // other columns are edited directly in the grid.
      MainDataGridView.CellClick += MainDataGridViewOnCellClick;

      toolTip1.SetToolTip(CreateButton, "Добавить новый документ");
      toolTip1.SetToolTip(DeleteButton, "Удалить документ");

      toolTip1.SetToolTip(PrintButton, "Распечатать документ");
      toolTip1.SetToolTip(ExportButton, "Выгрузить документ в Excel");
      toolTip1.SetToolTip(DetailsButton, "Показать детали документа");
    }

    private void UserControl_Load(Object sender, EventArgs e)
    {
    }

    public void Init()
    {
      // Loading resets paging to the first page, so a reload never points past the end of a
      // shorter list.
      startIndex = 0;

      source.Clear();
      foreach (var document in MainForm.DB.SelectDocuments())
        source.Add(document);

      FillTable();
    }

    /// <summary>
    /// Expects exactly one column, the document id at index 0, to exist already, so "Номер" lands
    /// at index 1 and the indexes below line up with the cells written in FillTableFromSource. Only
    /// the number column stays editable; date and template have their own overlay editors.
    /// </summary>
    internal override void SetColumns()
    {
      MainDataGridView.Columns.Add("1", "Номер");
      MainDataGridView.Columns.Add("2", "Дата создания");
      MainDataGridView.Columns[2].ReadOnly = true;
      MainDataGridView.Columns.Add("3", "Пользователь");
      MainDataGridView.Columns[3].ReadOnly = true;
      MainDataGridView.Columns.Add("4", "Количество деталей");
      MainDataGridView.Columns[4].ReadOnly = true;
      MainDataGridView.Columns.Add("5", "Количество этикеток");
      MainDataGridView.Columns[5].ReadOnly = true;
      MainDataGridView.Columns.Add("6", "Итоговый шаблон");
      MainDataGridView.Columns[6].ReadOnly = true;

      // Adds ten hidden placeholder columns, indexes 7 to 16, for the user fields F1 to F10.
      for (var i = 7; i < 17; i++)
      {
        MainDataGridView.Columns.Add((i).ToString(), "");
        MainDataGridView.Columns[MainDataGridView.ColumnCount - 1].Visible = false;
      }

      // A user field with Number n maps to column n + 6, so Number 1 shows F1 in column 7 and
      // Number 10 shows F10 in column 16. Columns of undefined fields stay hidden.
      var list = DBList.UserFieldList().FindAll(x => x.CurrentTable == UserFieldDescription.Table.Document);
      foreach (var field in list)
      {
        MainDataGridView.Columns[field.Number + 6].HeaderText = field.Name;
        MainDataGridView.Columns[field.Number + 6].Visible = true;
      }
    }

    /// <summary>
    /// Writes source items startIndex to endIndex - 1 into grid rows counted from 0. For example,
    /// startIndex 20 and endIndex 30 put items 20 to 29 into rows 0 to 9. Rows are appended, so the
    /// grid must be empty when this runs.
    /// </summary>
    internal override void FillTableFromSource(Int32 endIndex)
    {
      for (var i = startIndex; i < endIndex; i++)
      {
        var document = source[i] as Document;

        if (document == null)
          continue;

        MainDataGridView.Rows.Add();
        MainDataGridView.Rows[i - startIndex].Cells[0].Value = document.ExtId;
        MainDataGridView.Rows[i - startIndex].Cells[1].Value = document.Number;
        MainDataGridView.Rows[i - startIndex].Cells[2].Value = document.Date.ToString("dd.MM.yyyy");
        // Shows the user's name when the id is found in the user list, otherwise the raw UserID.
        MainDataGridView.Rows[i - startIndex].Cells[3].Value = DBList.UserList().Find(x => x.UserID == document.UserID) == null ? document.UserID : DBList.UserList().Find(x => x.UserID == document.UserID).Name;
        // Detail and label counts come from fresh database queries for each row, so a page costs
        // two extra queries per document.
        MainDataGridView.Rows[i - startIndex].Cells[4].Value = MainForm.DB.SelectDocDetailsByDocId(document.ExtId).Count().ToString();
        MainDataGridView.Rows[i - startIndex].Cells[5].Value = MainForm.DB.SelectDocHistoryRecordsByDocId(document).Count().ToString();

        // An empty TemplateId and an id that matches no template both display "Нет шаблона".
        // TemplateComboBox_SelectedIndexChanged relies on that text.
        if (string.IsNullOrEmpty(document.TemplateId))
          MainDataGridView.Rows[i - startIndex].Cells[6].Value = "Нет шаблона";
        else
        {
          var t = DBList.TemplateList().Find(x => x.ExtId == document.TemplateId);
          MainDataGridView.Rows[i - startIndex].Cells[6].Value = t == null ? "Нет шаблона" : t.Name;
        }
        
        MainDataGridView.Rows[i - startIndex].Cells[7].Value = document.F1;
        MainDataGridView.Rows[i - startIndex].Cells[8].Value = document.F2;
        MainDataGridView.Rows[i - startIndex].Cells[9].Value = document.F3;
        MainDataGridView.Rows[i - startIndex].Cells[10].Value = document.F4;
        MainDataGridView.Rows[i - startIndex].Cells[11].Value = document.F5;
        MainDataGridView.Rows[i - startIndex].Cells[12].Value = document.F6;
        MainDataGridView.Rows[i - startIndex].Cells[13].Value = document.F7;
        MainDataGridView.Rows[i - startIndex].Cells[14].Value = document.F8;
        MainDataGridView.Rows[i - startIndex].Cells[15].Value = document.F9;
        MainDataGridView.Rows[i - startIndex].Cells[16].Value = document.F10;
      }
    }

    internal override void SetElementsEnable()
    {
      // Print and export work on any number of selected documents, one or more; details needs
      // exactly one. Each icon is swapped between its colour and gray version to match the state.
      PrintButton.Enabled = CurrentExtId.Count > 0;
      ExportButton.Enabled = CurrentExtId.Count > 0;
      DetailsButton.Enabled = CurrentExtId.Count == 1;
      PrintButton.BackgroundImage = PrintButton.Enabled ? new Bitmap(Properties.Resources.Print) : new Bitmap(Properties.Resources.PrintGray);
      ExportButton.BackgroundImage = ExportButton.Enabled ? new Bitmap(Properties.Resources.Excel) : new Bitmap(Properties.Resources.ExcelGray);
      DetailsButton.BackgroundImage = DetailsButton.Enabled ? new Bitmap(Properties.Resources.Detail) : new Bitmap(Properties.Resources.DetailGray);
    }

    private void DocumentControl_VisibleChanged(Object sender, EventArgs e)
    {
      // Runs only when the control becomes visible, so user-field changes made elsewhere show up
      // the next time this view opens.
      if (!Visible)
        return;

      // Unlike SetColumns, this assigns fields to columns by their position in the returned list.
      // The first field goes to column 7, the second to 8, and so on, so the list must come back
      // in F1..F10 order.
      var index = 7;
      var list = MainForm.DB.SelectUserFieldsByTable(UserFieldDescription.Table.Document);
      foreach (var userField in list)
      {
        MainDataGridView.Columns[index].Visible = userField.Enable;
        MainDataGridView.Columns[index].HeaderText = userField.Name;
        index++;
      }
    }

    internal override void AddButton_Click(Object sender, EventArgs e)
    {
      // A new document gets a fresh GUID id, today's date and the placeholder number "1". It is
      // saved to the database before it joins the in-memory list.
      var doc = new Document
      {
        ExtId = Guid.NewGuid().ToString(),
        Date = DateTime.Today,
        Number = "1",
        State = 0
      };
      MainForm.DB.AddDocument(doc);
      source.Add(doc);

      // Moves forward page by page until the page holding the new last item. For example, with 20
      // per page and 45 items, startIndex goes 0, then 20, then 40, and the new item shows as row
      // 4.
      while(startIndex + elementsOnPage < source.Count)
        startIndex += elementsOnPage;

      FillTable();
      MainDataGridView.ClearSelection();
      // Selects the number cell of the last row, which is the new document, so the user can type
      // its number at once.
      MainDataGridView[1, MainDataGridView.RowCount - 1].Selected = true;
    }

    internal override void DeleteFromBD()
    {
      // All deletions and removal marks happen in one transaction, committed once after the loop.
      MainForm.DB.StartTransaction();

      foreach (var extId in CurrentExtId)
      {
        // The position is searched again for each id, because RemoveAt below shifts the later
        // items. Ids not in source are skipped.
        var index = source.Cast<Document>().ToList().FindIndex(x => x.ExtId == extId);

        if (index == -1)
          continue;

        var document = (Document)source[index];
        MainForm.DB.DeleteDocument(document);
        // Besides the delete, each removed document and each of its detail rows is recorded with
        // MarkObjectRemoval under its own table kind.
        MainForm.DB.MarkObjectRemoval(document.ExtId, ObjectRemoval.Table.Document);

        foreach (var recordByDocId in MainForm.DB.SelectDocDetailsByDocId(document.ExtId))
        {
          MainForm.DB.DeleteDocDetail(recordByDocId);
          MainForm.DB.MarkObjectRemoval(recordByDocId.ExtId, ObjectRemoval.Table.DocDetail);
        }
        source.RemoveAt(index);
      }

      MainForm.DB.CommitTransaction();
    }

    internal override bool UserAccept()
    {
      // Deletion goes ahead only when the user presses OK; Cancel or closing the box returns
      // false.
      return MessageBox.Show("Вместе с документом будут удалены все детали и журнал, связанные с ним.\r\nПродолжить удаление?", @"Удаление документа", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
    }

    /// <summary>
    /// Row of the last clicked date or template cell. The overlay handlers write back to this row,
    /// so it must be set before the overlay's value is assigned.
    /// </summary>
    private Int32 selectedRow;

    private void MainDataGridViewOnCellClick(Object sender, DataGridViewCellEventArgs e)
    {
      // Header clicks come with RowIndex -1 and are ignored.
      if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount)
        return;
      if (e.ColumnIndex != 2 && e.ColumnIndex != 6)
        return;
      selectedRow = e.RowIndex;

      // The document is found by the id in hidden cell 0, not by row position, because the grid
      // shows only one page of source.
      var document = DBList.DocumentList().Find(x => x.ExtId == MainDataGridView[0, e.RowIndex].Value.ToString());

      if (e.ColumnIndex == 2)
      {
        // Places the picker over the cell. Its left edge is the grid's left plus the widths of the
        // visible columns before it. For example, visible widths of 60 and 100 put it at grid.Left
        // + 160. Its top is the header height plus the heights of the displayed rows above.
        dateTimePicker1.Left = MainDataGridView.Left;
        for (var i = 0; i < e.ColumnIndex; i++)
        {
          if (MainDataGridView.Columns[i].Visible)
            dateTimePicker1.Left += MainDataGridView.Columns[i].Width;
        }
        dateTimePicker1.Top = MainDataGridView.Top + MainDataGridView.ColumnHeadersHeight;
        for (var i = 0; i < e.RowIndex; i++)
        {
          if (MainDataGridView.Rows[i].Displayed)
            dateTimePicker1.Top += MainDataGridView.Rows[i].Height;
        }
        dateTimePicker1.Width = MainDataGridView.Columns[e.ColumnIndex].Width;
        dateTimePicker1.Height = MainDataGridView.Rows[e.RowIndex].Height;
        // selectedRow is already set, so if this assignment raises ValueChanged, the handler
        // writes the document's own date back to the same row.
        dateTimePicker1.Value = document.Date;
        dateTimePicker1.Visible = true;
        dateTimePicker1.Focus();
      }
      else
      {
        TemplateComboBox.Left = MainDataGridView.Left;
        for (var i = 0; i < e.ColumnIndex; i++)
        {
          if (MainDataGridView.Columns[i].Visible)
            TemplateComboBox.Left += MainDataGridView.Columns[i].Width;
        }
        TemplateComboBox.Top = MainDataGridView.Top + MainDataGridView.ColumnHeadersHeight;
        for (var i = 0; i < e.RowIndex; i++)
        {
          if (MainDataGridView.Rows[i].Displayed)
            TemplateComboBox.Top += MainDataGridView.Rows[i].Height;
        }
        TemplateComboBox.Width = MainDataGridView.Columns[e.ColumnIndex].Width;
        TemplateComboBox.Height = MainDataGridView.Rows[e.RowIndex].Height;

        // The list is rebuilt on each click: item 0 means no template, and item k is
        // TemplateList()[k - 1]. SelectedIndexChanged depends on this offset.
        TemplateComboBox.Items.Clear();
        TemplateComboBox.Items.Add("Нет шаблона");
        foreach (var template in DBList.TemplateList())
          TemplateComboBox.Items.Add(template.Name);

        // FindIndex returns -1 for an unknown template id, so the +1 below falls back to item 0,
        // "Нет шаблона".
        if (MainDataGridView[e.ColumnIndex, e.RowIndex].Value.ToString() == "Нет шаблона")
          TemplateComboBox.SelectedIndex = 0;
        else
          TemplateComboBox.SelectedIndex = DBList.TemplateList().FindIndex(x => x.ExtId == document.TemplateId) + 1;

        TemplateComboBox.Visible = true;
        TemplateComboBox.Focus();
      }
    }

    /// <summary>
    /// Saves the picked date right away and writes the grid text back in the same dd.MM.yyyy form
    /// used when the table is filled.
    /// </summary>
    private void dateTimePicker1_ValueChanged(Object sender, EventArgs e)
    {
      var rec = DBList.DocumentList().Find(x => x.ExtId == MainDataGridView[0, selectedRow].Value.ToString());
      rec.Date = dateTimePicker1.Value;
      MainForm.DB.UpdateDocument(rec);
      MainDataGridView[2, selectedRow].Value = rec.Date.ToString("dd.MM.yyyy");
    }

    /// <summary>
    /// The picker is hidden once focus leaves it; the value was already saved on each change.
    /// </summary>
    private void dateTimePicker1_Leave(Object sender, EventArgs e)
    {
      dateTimePicker1.Visible = false;
    }

    /// <summary>
    /// Overlay positions are computed from the layout at click time, so any resize hides both
    /// editors instead of leaving them over the wrong cells.
    /// </summary>
    private void DocumentControl_Resize(Object sender, EventArgs e)
    {
      dateTimePicker1.Visible = false;
      TemplateComboBox.Visible = false;
    }

    private void TemplateComboBox_Leave(Object sender, EventArgs e)
    {
      TemplateComboBox.Visible = false;
    }

    /// <summary>
    /// Index 0 clears TemplateId to an empty string, which the table fill shows as no template. Any
    /// other index maps to TemplateList()[index - 1], matching the list built in the click handler.
    /// </summary>
    private void TemplateComboBox_SelectedIndexChanged(Object sender, EventArgs e)
    {
      var rec = DBList.DocumentList().Find(x => x.ExtId == MainDataGridView[0, selectedRow].Value.ToString());
      if (TemplateComboBox.SelectedIndex == 0)
      {
        rec.TemplateId = "";
        MainDataGridView[6, selectedRow].Value = "Нет шаблона";
      }
      else
      {
        var t = DBList.TemplateList()[TemplateComboBox.SelectedIndex - 1];
        rec.TemplateId = t.ExtId;
        MainDataGridView[6, selectedRow].Value = t.Name;
      }
      MainForm.DB.UpdateDocument(rec);
    }

    /// <summary>
    /// Typed edits are copied into the matching document property, and a null cell value is stored
    /// as an empty string. Columns outside the switch, such as the read-only 2 to 6, change
    /// nothing, but the document is still saved.
    /// </summary>
    internal override void MainDataGridView_CellValueChanged(Object sender, DataGridViewCellEventArgs e)
    {
      if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount)
        return;

      var document = DBList.DocumentList().Find(x => x.ExtId == MainDataGridView[0, e.RowIndex].Value.ToString());
      switch (e.ColumnIndex)
      {
        case 1:
          document.Number = MainDataGridView[1, e.RowIndex].Value == null ? "" : MainDataGridView[1, e.RowIndex].Value.ToString();
          break;
        case 7:
          document.F1 = MainDataGridView[7, e.RowIndex].Value == null ? "" : MainDataGridView[7, e.RowIndex].Value.ToString();
          break;
        case 8:
          document.F2 = MainDataGridView[8, e.RowIndex].Value == null ? "" : MainDataGridView[8, e.RowIndex].Value.ToString();
          break;
        case 9:
          document.F3 = MainDataGridView[9, e.RowIndex].Value == null ? "" : MainDataGridView[9, e.RowIndex].Value.ToString();
          break;
        case 10:
          document.F4 = MainDataGridView[10, e.RowIndex].Value == null ? "" : MainDataGridView[10, e.RowIndex].Value.ToString();
          break;
        case 11:
          document.F5 = MainDataGridView[11, e.RowIndex].Value == null ? "" : MainDataGridView[11, e.RowIndex].Value.ToString();
          break;
        case 12:
          document.F6 = MainDataGridView[12, e.RowIndex].Value == null ? "" : MainDataGridView[12, e.RowIndex].Value.ToString();
          break;
        case 13:
          document.F7 = MainDataGridView[13, e.RowIndex].Value == null ? "" : MainDataGridView[13, e.RowIndex].Value.ToString();
          break;
        case 14:
          document.F8 = MainDataGridView[14, e.RowIndex].Value == null ? "" : MainDataGridView[14, e.RowIndex].Value.ToString();
          break;
        case 15:
          document.F9 = MainDataGridView[15, e.RowIndex].Value == null ? "" : MainDataGridView[15, e.RowIndex].Value.ToString();
          break;
        case 16:
          document.F10 = MainDataGridView[16, e.RowIndex].Value == null ? "" : MainDataGridView[16, e.RowIndex].Value.ToString();
          break;
      }
      MainForm.DB.UpdateDocument(document);
    }

    private void DetailsButton_Click(Object sender, EventArgs e)
    {
      // Puts back the normal icon and white background, because the click starts a long action
      // that can run before MouseUp repaints the button.
      DetailsButton.BackgroundImage = Properties.Resources.Detail;
      DetailsButton.BackColor = Color.White;

      // The main form stays disabled while the modeless details form is open, and
      // DetailFormOnFormClosed enables it again. DoEvents lets the disabled state paint before the
      // form is built.
      MainForm.mainForm.Enabled = false;
      Application.DoEvents();

      // Uses the first selected id; the button is enabled only when exactly one is selected.
      var form = new DetailsForm(DBList.DocumentList().Find(x => x.ExtId == CurrentExtId[0]));
      form.FormClosed += DetailFormOnFormClosed;
      form.Show();
    }

    private void DetailFormOnFormClosed(Object sender, FormClosedEventArgs formClosedEventArgs)
    {
      MainForm.mainForm.Enabled = true;
      // Recounts the document's detail rows after the form closes, since they may have been added
      // or removed there, and writes the count to the row of the first selected cell.
      MainDataGridView[4, MainDataGridView.SelectedCells[0].RowIndex].Value =
        MainForm.DB.SelectDocDetailsByDocId(CurrentExtId[0]).Count().ToString();
    }

    private void ExportButton_Click(Object sender, EventArgs e)
    {
      ExportButton.BackgroundImage = Properties.Resources.Excel;
      ExportButton.BackColor = Color.White;
      Application.DoEvents();

      var dialog = new FolderBrowserDialog
      {
        SelectedPath = MainForm.AppDataPath
      };
      // Cancelling the folder dialog exports nothing.
      if (dialog.ShowDialog() != DialogResult.OK)
        return;

      foreach (var extId in CurrentExtId)
      {
        var currentDoc = DBList.DocumentList().Find(x => x.ExtId == extId);
        // The base name is the document number, an underscore and the date as yyMMdd. Characters
        // not allowed in file names are replaced by underscores, so the number "12/3" becomes
        // "12_3".
        var filePath = Path.Combine(dialog.SelectedPath, string.Join("_", (currentDoc.Number + "_" + currentDoc.Date.ToString("yyMMdd")).Split(Path.GetInvalidFileNameChars()))); // знаки, недопустимые в имени файла ("/" в номере), - "_"
        var fileName = filePath + ".xlsx";
        var i = 0;
        // Existing files are never overwritten. If A.xlsx and A_1.xlsx both exist, the workbook is
        // saved as A_2.xlsx.
        while (File.Exists(fileName))
        {
          i++;
          fileName = filePath + "_" + i + ".xlsx";
        }

        using (var package = new ExcelPackage(new FileInfo(fileName)))
        {
          var worksheet = package.Workbook.Worksheets.Add("Детали");

          worksheet.Cells[1, 1].Value = @"Документ №";
          worksheet.Cells[1, 2].Value = currentDoc.Number;
          worksheet.Cells[1, 3].Value = @"от";
          worksheet.Cells[1, 4].Value = currentDoc.Date.ToString("yyyy.MM.dd HH:mm");

          var docDetails = MainForm.DB.SelectDocDetails().ToList().FindAll(x => x.IdDoc == currentDoc.ExtId);
          var docHistories = MainForm.DB.SelectDocHistoryRecordsByDocId(currentDoc).ToList();

          // Barcodes scanned but not planned get an extra row with plan 0 and a fact equal to
          // their scan count. For example, three scans of an unplanned barcode X give one row X
          // with plan 0 and fact 3. Once added, later scans of X find that row, so each barcode is
          // added only once.
          foreach (var docHistoryRecord in docHistories)
          {
            var docDetailIndex = docDetails.FindIndex(x => x.Barcode == docHistoryRecord.ItemBarcode);
            if (docDetailIndex == -1)
            {
              DocDetail d = new DocDetail
              {
                Plan = 0,
                Fact = docHistories.FindAll(x => x.ItemBarcode == docHistoryRecord.ItemBarcode).Count,
                Barcode = docHistoryRecord.ItemBarcode
              };
              docDetails.Add(d);
            }
          }
          worksheet.Cells[2, 1].Value = "Номенклатура";
          worksheet.Cells[2, 2].Value = "Штрих-код";
          worksheet.Cells[2, 3].Value = "Запланированное количество";
          worksheet.Cells[2, 4].Value = "Количество по факту";

          // Data rows start at sheet row 3, under the title row and the header row. The name comes
          // from barcode, then item, with "Нет номенклатуры" when either lookup fails.
          i = 0;
          foreach (var docDetail in docDetails)
          {
            i++;
            var barcode = DBList.BarcodeList().Find(x => x.Code == docDetail.Barcode);
            var item = barcode == null ? null : DBList.ItemList().Find(x => x.ExtId == barcode.ItemId);
            worksheet.Cells[i + 2, 1].Value = item == null ? "Нет номенклатуры" : item.PrinterName;
            worksheet.Cells[i + 2, 2].Value = docDetail.Barcode;
            worksheet.Cells[i + 2, 3].Value = docDetail.Plan.ToString();
            worksheet.Cells[i + 2, 4].Value = docDetail.Fact.ToString();
          }

          var worksheetHistory = package.Workbook.Worksheets.Add("История");
          worksheetHistory.Cells[1, 1].Value = "Номенклатура";
          worksheetHistory.Cells[1, 2].Value = "Вес";
          worksheetHistory.Cells[1, 3].Value = "Стоимость";
          worksheetHistory.Cells[1, 4].Value = "Дата печати";
          worksheetHistory.Cells[1, 5].Value = "Годен до";
          worksheetHistory.Cells[1, 6].Value = "Просканированный Штрих-код";
          worksheetHistory.Cells[1, 7].Value = "Напечатанный Штрих-код";
          worksheetHistory.Cells[1, 8].Value = "ID упаковки";
          worksheetHistory.Cells[1, 9].Value = "Отметка об ошибочности";
          worksheetHistory.Cells[1, 10].Value = "Отметка о браке";
          worksheetHistory.Cells[1, 11].Value = "Упаковка";

          // Enabled history user fields take the columns from 12 onward, in list order.
          var columnUF = 12;
          var listUF = DBList.UserFieldList().FindAll(x => x.CurrentTable == UserFieldDescription.Table.DocHistory &&
                                                           x.Enable);

          foreach (var field in listUF)
          {
            worksheetHistory.Cells[1, columnUF].Value = field.Name;
            columnUF++;
          }

          var number = 1;
          var packetsID = new List<String>();
          var packetsName = new List<String>();
          // Records whose PacketId equals their own ExtId stand for packages. They are numbered
          // "Упаковка №1", "№2" and so on in the order they come back.
          var list = MainForm.DB.SelectDocHistoryRecordsByDocId(currentDoc).ToList().FindAll(x => x.PacketId == x.ExtId);
          foreach (var packet in list)
          {
            packetsID.Add(packet.ExtId);
            packetsName.Add("Упаковка №" + number);
            number++;
          }

          var packWeight = 0.0;

          number = 0;
          foreach (var detail in docHistories)
          {
            number++;
            // Total weight adds only records that are not package records and are flagged neither
            // as erroneous nor as rejected.
            if (detail.PacketId != detail.ExtId && detail.BadDocDetail == false && detail.Reject == false)
              packWeight += detail.WeightBrutto;
            var itemName = DBList.ItemList().Find(x => x.ExtId == detail.IdItem) == null
                             ? detail.IdItem
                             : DBList.ItemList().Find(x => x.ExtId == detail.IdItem).PrinterName;
            var packageId = "";
            var packageName = "";
            // A member record shows its package's name in column 8, while the package record shows
            // its own name in column 11. Records whose PacketId matches no package leave both
            // cells empty.
            if (!String.IsNullOrEmpty(detail.PacketId))
            {
              var packetIndex = packetsID.FindIndex(x => x == detail.PacketId);
              if (packetIndex != -1)
              {
                if (detail.ExtId != detail.PacketId)
                  packageId = packetsName[packetIndex];
                else
                  packageName = packetsName[packetIndex];
              }
            }

            worksheetHistory.Cells[number + 1, 1].Value = itemName;
            worksheetHistory.Cells[number + 1, 2].Value = detail.WeightBrutto.ToString();
            worksheetHistory.Cells[number + 1, 3].Value = detail.Price.ToString();
            worksheetHistory.Cells[number + 1, 4].Value = detail.PrintDateTime.ToString("yyyy.MM.dd HH:mm");
            worksheetHistory.Cells[number + 1, 5].Value = detail.BestBefore.ToString("yyyy.MM.dd");
            worksheetHistory.Cells[number + 1, 6].Value = detail.ItemBarcode;
            worksheetHistory.Cells[number + 1, 7].Value = detail.PrinterBarcode;
            worksheetHistory.Cells[number + 1, 8].Value = packageId;
            worksheetHistory.Cells[number + 1, 9].Value = detail.BadDocDetail;
            worksheetHistory.Cells[number + 1, 10].Value = detail.Reject;
            worksheetHistory.Cells[number + 1, 11].Value = packageName;

            columnUF = 12;
            foreach (var field in listUF)
            {
              // A user field with Number n reads detail.F[n - 1], so Number 1 is F[0].
              worksheetHistory.Cells[number + 1, columnUF].Value = detail.F[field.Number - 1];

              columnUF++;
            }
          }
          // The summary row goes directly under the data. With 5 records, the data fills rows 2 to
          // 6 and the totals go on row 7. The label count includes package records.
          worksheetHistory.Cells[number + 2, 1].Value = "Всего этикеток:";
          worksheetHistory.Cells[number + 2, 2].Value = number.ToString();
          worksheetHistory.Cells[number + 2, 3].Value = "Общий вес:";
          worksheetHistory.Cells[number + 2, 4].Value = packWeight.ToString();
          package.Save();
        }
      }
    }

    private void PrintButton_Click(Object sender, EventArgs e)
    {
      PrintButton.BackgroundImage = Properties.Resources.Print;
      PrintButton.BackColor = Color.White;
      Application.DoEvents();
      // Resets the main form's shared print counters and sets its print type before the dialog
      // opens, so a print started here runs from a clean state.
      MainForm.printedDoc = 0;
      MainForm.Elements_count = 0;
      MainForm.PrintType = 3;

      var pd = new PrintDialog { Document = MainForm.mainForm.printDocument1 };
      if (pd.ShowDialog() != DialogResult.OK)
        return;
      MainForm.mainForm.printDocument1.Print();
    }

    /// <summary>
    /// Rebuilds source from DBList.DocumentList in the order of the given column. Users sort by
    /// UserID and templates by TemplateId rather than by the names shown. Numbers are compared as
    /// strings, so "10" comes before "9". Any column not listed leaves the list empty and so clears
    /// source.
    /// </summary>
    internal override void SortList(Int32 columnIndex, Boolean smallerFirst)
    {
      var sortedList = new List<Document>();
      switch (columnIndex)
      {
        case 1:
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => x.Number).ToList() : DBList.DocumentList().OrderByDescending(x => x.Number).ToList();
          break;
        case 2:
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => x.Date).ToList() : DBList.DocumentList().OrderByDescending(x => x.Date).ToList();
          break;
        case 3:
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => x.UserID).ToList() : DBList.DocumentList().OrderByDescending(x => x.UserID).ToList();
          break;
        case 4:
          // The count columns run one database query per document to get its sort key.
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => MainForm.DB.SelectDocDetailsByDocId(x.ExtId).Count()).ToList() : DBList.DocumentList().OrderByDescending(x => MainForm.DB.SelectDocDetailsByDocId(x.ExtId).Count()).ToList();
          break;
        case 5:
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => MainForm.DB.SelectDocHistoryRecordsByDocId(x).Count()).ToList() : DBList.DocumentList().OrderByDescending(x => MainForm.DB.SelectDocHistoryRecordsByDocId(x).Count()).ToList();
          break;
        case 6:
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => x.TemplateId).ToList() : DBList.DocumentList().OrderByDescending(x => x.TemplateId).ToList();
          break;
        case 7:
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => x.F1).ToList() : DBList.DocumentList().OrderByDescending(x => x.F1).ToList();
          break;
        case 8:
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => x.F2).ToList() : DBList.DocumentList().OrderByDescending(x => x.F2).ToList();
          break;
        case 9:
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => x.F3).ToList() : DBList.DocumentList().OrderByDescending(x => x.F3).ToList();
          break;
        case 10:
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => x.F4).ToList() : DBList.DocumentList().OrderByDescending(x => x.F4).ToList();
          break;
        case 11:
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => x.F5).ToList() : DBList.DocumentList().OrderByDescending(x => x.F5).ToList();
          break;
        case 12:
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => x.F6).ToList() : DBList.DocumentList().OrderByDescending(x => x.F6).ToList();
          break;
        case 13:
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => x.F7).ToList() : DBList.DocumentList().OrderByDescending(x => x.F7).ToList();
          break;
        case 14:
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => x.F8).ToList() : DBList.DocumentList().OrderByDescending(x => x.F8).ToList();
          break;
        case 15:
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => x.F9).ToList() : DBList.DocumentList().OrderByDescending(x => x.F9).ToList();
          break;
        case 16:
          sortedList = smallerFirst ? DBList.DocumentList().OrderBy(x => x.F10).ToList() : DBList.DocumentList().OrderByDescending(x => x.F10).ToList();
          break;
      }

      source.Clear();
      foreach (var document in sortedList)
        source.Add(document);
    }
    /// <summary>
    /// Gives the pressed look: a blue background and the inverted icon, chosen by the control name
    /// set in the designer. Disabled buttons keep their gray look.
    /// </summary>
    private void Button_MouseDown(Object sender, MouseEventArgs e)
    {
      var button = sender as Button;
      if (!button.Enabled)
        return;

      button.BackColor = Color.DodgerBlue;

      switch (button.Name)
      {
        case "DetailsButton":
          button.BackgroundImage = Properties.Resources.DetailInvert;
          break;
        case "ExportButton":
          button.BackgroundImage = Properties.Resources.ExcelInvert;
          break;
        case "PrintButton":
          button.BackgroundImage = Properties.Resources.PrintInvert;
          break;
      }
    }

    /// <summary>
    /// Puts back the normal icon and white background set on MouseDown.
    /// </summary>
    private void Button_MouseUp(Object sender, MouseEventArgs e)
    {
      var button = sender as Button;
      if (!button.Enabled)
        return;
      switch (button.Name)
      {
        case "DetailsButton":
          button.BackgroundImage = Properties.Resources.Detail;
          break;
        case "ExportButton":
          button.BackgroundImage = Properties.Resources.Excel;
          break;
        case "PrintButton":
          button.BackgroundImage = Properties.Resources.Print;
          break;
      }
      button.BackColor = Color.White;
    }
  }
}
