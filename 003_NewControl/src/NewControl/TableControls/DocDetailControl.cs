/*
 * Shows the detail lines of one document in the paged grid inherited from TableControl and lets
 * the user edit them in place. The constructor builds lookup lists of items, templates and
 * barcodes, each headed by a placeholder with ExtId "0" at index 0, repairs loaded details whose
 * barcode or template cannot be resolved, fills source and draws the table. Clicking an item,
 * barcode or template cell moves one of three hidden combo boxes over that cell and stores the row
 * in selectedRow. The combo boxes' change handlers then read selectedRow, save the detail through
 * MainForm.DB.UpdateDocDetail and patch the grid cells. Quantity cells are edited as
 * integer-filtered text and saved when the cell value changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NewControl.AddForms;
using ValroDor;
using NewControl.Properties;

namespace NewControl.TableControls
{
	public partial class DocDetailControl : TableControl
	{
		/// <summary>
		/// Document whose details are listed; its ExtId is the filter for loading and becomes IdDoc
		/// of every detail added here.
		/// </summary>
		private Document doc;
		/// <summary>
		/// Grid row under the open combo box, set in CalculateObjectPosition; the combo handlers
		/// use it to find the detail, so it must be set before they fire.
		/// </summary>
		private int selectedRow;
		/// <summary>
		/// Item and template lists are added to their combo boxes in the same order, so a combo
		/// SelectedIndex is also an index into these lists, with 0 being the placeholder.
		/// </summary>
		private List<Item> items;
		private List<Template> templates;
		private List<Barcode> barcodes;

		public DocDetailControl(Document document)
		{
			InitializeComponent();

			doc = document;
			var dbBarcodes = MainForm.DB.SelectBarcodes().ToList(); // все штрих-коды базы: на экране штрих-кодов может стоять фильтр
			items = new List<Item> {new Item {PrinterName = "Номенклатура отсутствует в БД", ExtId = "0"}};
			// Only items having at least one barcode in the database are offered, so any
			// selectable item other than the placeholder has a barcode to switch to.
			items.AddRange(DBList.ItemList().FindAll(x => dbBarcodes.FindAll(y => y.ItemId == x.ExtId).Count > 0));

			ItemComboBox.Items.Clear();
			foreach (var item in items)
			{
				ItemComboBox.Items.Add(item.PrinterName);
			}
			TemplateComboBox.Items.Clear();

			templates = new List<Template> { new Template { Name = "Шаблон отсутствует в БД", ExtId = "0" } };
			templates.AddRange(DBList.TemplateList());

			foreach (var template in templates)
			{
				TemplateComboBox.Items.Add(template.Name);
			}

            // The placeholder barcode points at item "0" and template "0", matching the item and
            // template placeholders; BarcodeComboBox is not filled here but in
            // BarcodeComboBox_VisibleChanged.
            barcodes = new List<Barcode> {new Barcode {Code = "Штрих-код отсутствует в БД", ExtId = "0", ItemId = "0", IdTemplate = "0"}};
			barcodes.AddRange(dbBarcodes);

			foreach (var docDetail in MainForm.DB.SelectDocDetailsByDocId(doc.ExtId))
			{
				#region Костыль. Нужно удалить в случае случайного попадания "левых" деталей документа в БД.
				// Repairs happen only in memory here: an unknown barcode becomes the placeholder,
				// a barcode whose item was filtered out also becomes the placeholder while its
				// template is still taken from the real barcode, and an empty TemplateId falls
				// back to the barcode's template or the placeholder.
				var barcode = barcodes.Find(x => x.Code == docDetail.Barcode);
				if (barcode == null)
				{
					docDetail.Barcode = barcodes[0].Code;
					if(string.IsNullOrEmpty(docDetail.TemplateId))
					{
						docDetail.TemplateId = templates[0].ExtId;
					}
				}
				else
				{
					if (items.Find(x => x.ExtId == barcode.ItemId) == null)
					{
						docDetail.Barcode = barcodes[0].Code;
					}
					var template = templates.Find(x => x.ExtId == barcode.IdTemplate);
					if(string.IsNullOrEmpty(docDetail.TemplateId))
					{
						docDetail.TemplateId = template == null ? templates[0].ExtId : template.ExtId;
					}
				}
				// Runs after the branches above, so a TemplateId pointing at a template absent
				// from the list, such as a barcode default that no longer exists, ends as "0".
				if(!string.IsNullOrEmpty(docDetail.TemplateId) && templates.Find(x => x.ExtId == docDetail.TemplateId) == null)
				{
					docDetail.TemplateId = templates[0].ExtId;
				}
				#endregion
				source.Add(docDetail);
			}
			FillTable();

			MainDataGridView.CellClick += MainDataGridViewOnCellClick;

			toolTip1.SetToolTip(CreateButton, "Добавить деталь документа");
			toolTip1.SetToolTip(DeleteButton, "Удалить деталь документа");

		}

		private void UserControl_Load(object sender, EventArgs e)
		{
		}

		#region Переопределённые методы с реализацией в конкретных классах

		internal override void SetColumns()
		{
			MainDataGridView.Columns.Add("1", "Номенклатура");
			MainDataGridView.Columns.Add("2", "Штрих-код");
			MainDataGridView.Columns.Add("3", "Запланированное количество");
			MainDataGridView.Columns.Add("4", "Фактическое количество");
			MainDataGridView.Columns.Add("5", "Шаблон");
			MainDataGridView.Columns.Add("6", "Общий нетто");
			MainDataGridView.Columns.Add("7", "Общий брутто");
		}

		/// <summary>
		/// Draws source entries from startIndex up to endIndex; grid rows are numbered from the
		/// page start, so with startIndex 20 entry 23 goes to row 3.
		/// </summary>
		internal override void FillTableFromSource(int endIndex)
		{
			for (var i = startIndex; i < endIndex; i++)
			{
				var docDetail = source[i] as DocDetail;
				if (docDetail != null)
				{
					MainDataGridView.Rows.Add();
					var ind = i - startIndex;
					MainDataGridView.Rows[ind].Cells[0].Value = docDetail.ExtId;
					var barcode = barcodes.Find(x => x.Code == docDetail.Barcode) ?? barcodes[0];
					// Looks up the full item list rather than the filtered items field, falling
					// back to the placeholder name.
					var item = DBList.ItemList().Find(x => x.ExtId == barcode.ItemId) ?? items[0];
				    MainDataGridView.Rows[ind].Cells[1].Value = item.PrinterName;
					MainDataGridView.Rows[ind].Cells[2].Value = barcode.Code;
					MainDataGridView.Rows[ind].Cells[3].Value = docDetail.Plan.ToString();
					MainDataGridView.Rows[ind].Cells[4].Value = docDetail.Fact.ToString();
					// A template set on the detail wins over the barcode's default template.
					var templateId = !string.IsNullOrEmpty(docDetail.TemplateId) ? docDetail.TemplateId : barcode.IdTemplate;
					var template = DBList.TemplateList().Find(x => x.ExtId == templateId) ?? templates[0];
					MainDataGridView.Rows[ind].Cells[5].Value = template.Name;
                    // Weights are summed over every history record with this barcode; the query
                    // does not filter by document.
                    var allAccepted = from r in DBList.DocHistoryList() where r.ItemBarcode == docDetail.Barcode select r;
                    var nettoWeight = 0.0;
                    var bruttoWeight = 0.0;
                    foreach (var p in allAccepted)
                    {
                     nettoWeight += p.WeightNetto;
                        bruttoWeight += p.WeightBrutto;
                    }
                    MainDataGridView.Rows[ind].Cells[6].Value = nettoWeight;
                    MainDataGridView.Rows[ind].Cells[7].Value = bruttoWeight;
				}
			}
		}

		/// <summary>
		/// Reloads and redraws the history table on DetailsForm only when its useAllRecords flag is
		/// off.
		/// </summary>
		internal override void SetElementsEnable()
		{
			if (!DetailsForm.docHistoryControl.useAllRecords)
			{
				DetailsForm.docHistoryControl.FillSource(false);
				DetailsForm.docHistoryControl.FillTable();
			}
		}

		#endregion

		#region Обработчики событий

		private void MainDataGridViewOnCellClick(object sender, DataGridViewCellEventArgs e)
		{
			// Header clicks arrive with RowIndex -1 and are ignored.
			if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount)
			{
				return;
			}

			switch (e.ColumnIndex)
			{
				case 1: // Номенклатура
					{
						CalculateObjectPosition(ItemComboBox, e.RowIndex, e.ColumnIndex);
						break;
					}
				case 2: // Штрих-код
					{
						CalculateObjectPosition(BarcodeComboBox, e.RowIndex, e.ColumnIndex);
						break;
					}
				case 5: // Шаблон
					{
						CalculateObjectPosition(TemplateComboBox, e.RowIndex, e.ColumnIndex);
						break;
					}
				case 3: // Запланированное количество
				case 4: // Фактическое количество
					{
						MainDataGridView.BeginEdit(true);
						var textBox = MainDataGridView.EditingControl as TextBox;
						if (textBox == null)
						{
							return;
						}
						// Unsubscribing first keeps the handler attached once when the same
						// editing control is reused by later clicks.
						textBox.TextChanged -= TextBoxOnTextChanged;
						textBox.TextChanged += TextBoxOnTextChanged;
						break;
					}
			}
		}

		/// <summary>
		/// Replaces the text with the TestInt result and shifts the caret left by the number of
		/// characters removed; if a 4-character text shrinks to 3 with the caret at 3, the caret
		/// moves to 2. The handler detaches itself while assigning Text so the assignment does not
		/// re-enter it.
		/// </summary>
		private void TextBoxOnTextChanged(object sender, EventArgs eventArgs)
		{
			var tb = sender as TextBox;
			if (tb == null)
			{
				return;
			}
			tb.TextChanged -= TextBoxOnTextChanged;
			var pos = tb.SelectionStart;
			var textLength = tb.TextLength;
			tb.Text = Utils.TestValue.TestInt(tb.Text);
			if (tb.TextLength != textLength)
			{
				pos -= textLength - tb.TextLength;
			}
			tb.SelectionStart = pos < 0 ? 0 : pos;
			tb.SelectionLength = 0;
			tb.TextChanged += TextBoxOnTextChanged;
		}

		/// <summary>
		/// Overlays the combo box on a cell: Left adds the widths of visible columns before it, so
		/// widths 100 and 120 give grid Left + 220, and Top adds the header height plus the heights
		/// of displayed rows above it. It then preselects the current value and shows the box.
		/// </summary>
		private void CalculateObjectPosition(ComboBox comboBox, int rowIndex, int columnIndex)
		{
			selectedRow = rowIndex;
			comboBox.Left = MainDataGridView.Left;
			var docDetail = DBList.DocDetailList().Find(x => x.ExtId == MainDataGridView[0, rowIndex].Value.ToString());

			for (var i = 0; i < columnIndex; i++)
			{
				if (MainDataGridView.Columns[i].Visible)
				{
					comboBox.Left += MainDataGridView.Columns[i].Width;
				}
			}
			comboBox.Top = MainDataGridView.Top + MainDataGridView.ColumnHeadersHeight;

			for (var i = 0; i < rowIndex; i++)
			{
				if (MainDataGridView.Rows[i].Displayed)
				{
					comboBox.Top += MainDataGridView.Rows[i].Height;
				}
			}
			comboBox.Width = MainDataGridView.Columns[columnIndex].Width;
			comboBox.Height = MainDataGridView.Rows[rowIndex].Height;

            var barcode = barcodes.Find(x => x.Code == docDetail.Barcode);

			switch (columnIndex)
			{
				case 1:		// Номенклатура
					{
						if (barcode == null)
						{
							// Setting SelectedIndex raises ItemComboBox_SelectedIndexChanged,
							// which returns early when the barcode's item already matches the
							// selection.
							comboBox.SelectedIndex = 0;
							BarcodeComboBox.Enabled = false;
						}
						else
						{
							var ind = items.FindIndex(x => x.ExtId == barcode.ItemId);
							comboBox.SelectedIndex = ind == -1 ? 0 : ind;
							BarcodeComboBox.Enabled = ind != -1;
						}
						break;
					}
				case 2:		// Штрих-код
					{
						// The list is empty until the first VisibleChanged fill; on that first
						// open the selection is made by BarcodeComboBox_VisibleChanged instead.
						if (BarcodeComboBox.Items.Count != 0)
						{
							var ind = barcodes.FindIndex(x => x.Code == docDetail.Barcode);
							comboBox.Enabled = ind != -1;
							comboBox.SelectedItem = docDetail.Barcode;
						}
						break;
					}
				case 5:		// Шаблон
					{
						var templateId = !string.IsNullOrEmpty(docDetail.TemplateId) ? docDetail.TemplateId : barcode != null ? barcode.IdTemplate : "";
						var ind = DBList.TemplateList().FindIndex(x => x.ExtId == templateId);

						// The combo list has the placeholder at index 0, so the template list
						// index is shifted by one, and a not-found -1 lands on the placeholder.
						TemplateComboBox.SelectedIndex = ind + 1;
						break;
					}
			}
			// Turning a hidden BarcodeComboBox visible raises its VisibleChanged handler, which
			// refills and reselects it.
			comboBox.Visible = true;
			comboBox.Focus();
		}

		private void ItemComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			var docDetail = DBList.DocDetailList().Find(x => x.ExtId == MainDataGridView[0, selectedRow].Value.ToString());
			var item = items[ItemComboBox.SelectedIndex];
			// No save when the current barcode already belongs to the chosen item.
			if (barcodes.Find(x => x.Code == docDetail.Barcode).ItemId == item.ExtId) {return;}
			
			// Takes the first barcode of the chosen item; choosing the placeholder item selects
			// the placeholder barcode, whose ItemId is also "0".
			docDetail.Barcode = barcodes.Find(x => x.ItemId == item.ExtId).Code;
			MainForm.DB.UpdateDocDetail(docDetail);
			MainDataGridView[1, selectedRow].Value = item.PrinterName;
			MainDataGridView[2, selectedRow].Value = docDetail.Barcode;
		}

		private void BarcodeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
            // Choosing the placeholder text leaves the detail unchanged.
            if (BarcodeComboBox.SelectedItem.ToString() == "Штрих-код отсутствует в БД") { return; }
			var docDetail = DBList.DocDetailList().Find(x => x.ExtId == MainDataGridView[0, selectedRow].Value.ToString());
			docDetail.Barcode = BarcodeComboBox.SelectedItem.ToString();
			MainForm.DB.UpdateDocDetail(docDetail);
			MainDataGridView[2, selectedRow].Value = docDetail.Barcode;
		}

		private void TemplateComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			var docDetail = DBList.DocDetailList().Find(x => x.ExtId == MainDataGridView[0, selectedRow].Value.ToString());
			// Index 0 stores the placeholder id "0".
			docDetail.TemplateId = templates[TemplateComboBox.SelectedIndex].ExtId;
			MainForm.DB.UpdateDocDetail(docDetail);
			MainDataGridView[5, selectedRow].Value = templates[TemplateComboBox.SelectedIndex].Name;
		}

		private void ComboBox_Leave(object sender, EventArgs e)
		{
			var comboBox = sender as ComboBox;
			if (comboBox == null)
			{
				return;
			}
			comboBox.Visible = false;
		}

		private void DocDetailControl_Resize(object sender, EventArgs e)
		{
			// Combo positions come from grid geometry, which a resize invalidates, so all three
			// are hidden.
			ItemComboBox.Visible = false;
			TemplateComboBox.Visible = false;
			BarcodeComboBox.Visible = false;
		}

		#endregion

		internal override void AddButton_Click(object sender, EventArgs e)
		{
			CreateButton.BackgroundImage = Resources.Add;
			CreateButton.BackColor = Color.White;
			MainForm.mainForm.Enabled = false;
			DetailsForm.detailsForm.Enabled = false;
			var docDetailForm = new AddDocDetail();
			if (docDetailForm.ShowDialog() != DialogResult.OK)
			{
				DetailsForm.detailsForm.Enabled = true;
				return;
			}
			DetailsForm.detailsForm.Enabled = true;
			docDetailForm.docDetail.IdDoc = doc.ExtId;
			MainForm.DB.AddDocDetail(docDetailForm.docDetail);
			source.Add(docDetailForm.docDetail);
			// Moves to the page holding the new last entry: with 10 per page, startIndex 0 and 25
			// entries, startIndex becomes 10 then 20, and the new detail is the last grid row,
			// whose column 1 gets selected.
			while (startIndex + elementsOnPage < source.Count)
			{
				startIndex += elementsOnPage;
			}
			FillTable();
			MainDataGridView.ClearSelection();
			MainDataGridView[1, MainDataGridView.RowCount - 1].Selected = true;
		}

		internal override void DeleteFromBD()
		{
			// All deletions and removal marks are committed together in one transaction.
			MainForm.DB.StartTransaction();
			foreach (var extId in CurrentExtId)
			{
				// The position found in DBList.DocDetailList is used as the index into source.
				var index = DBList.DocDetailList().FindIndex(x => x.ExtId == extId);
				var docDetail = (DocDetail)source[index];
				MainForm.DB.DeleteDocDetail(docDetail);
				MainForm.DB.MarkObjectRemoval(docDetail.ExtId, ObjectRemoval.Table.DocDetail);
				source.RemoveAt(index);
			}
			MainForm.DB.CommitTransaction();
		}

		/// <summary>
		/// Deletion goes ahead only when the user presses OK.
		/// </summary>
		internal override bool UserAccept()
		{
            return MessageBox.Show("Вместе с деталью будут удалены все записи из журнала с данным Штрих-кодом.\r\nПродолжить удаление?", "Удаление детали", 
                     MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK;
		}

		internal override void MainDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount)
			{
				return;
			}

			if (e.ColumnIndex != 3 && e.ColumnIndex != 4)
			{
				return;
			}

			var docDetail = DBList.DocDetailList().Find(x => x.ExtId == MainDataGridView[0, e.RowIndex].Value.ToString());
			int value;
			// Text that does not parse as an integer, including an emptied cell, restores the
			// stored quantity; that write raises this event again, which then parses and saves the
			// same value.
			if (!int.TryParse(Convert.ToString(MainDataGridView[e.ColumnIndex, e.RowIndex].Value), out value))
			{
				MainDataGridView[e.ColumnIndex, e.RowIndex].Value = (e.ColumnIndex == 3 ? docDetail.Plan : docDetail.Fact).ToString(); // ячейка очищена: прежнее количество
				return;
			}
			if (e.ColumnIndex == 3)
			{
				docDetail.Plan = value;
			}
			else
			{
				docDetail.Fact = value;
			}
			MainForm.DB.UpdateDocDetail(docDetail);
		}

		/// <summary>
		/// Refills the list only when the box is enabled and has just become visible, offering
		/// every barcode of the current barcode's item; an item with barcodes A and B lists A and
		/// B. An unknown current barcode disables the box instead.
		/// </summary>
		private void BarcodeComboBox_VisibleChanged(object sender, EventArgs e)
		{
			if (!BarcodeComboBox.Enabled) { return; }
			if (!BarcodeComboBox.Visible) { return; }
			var docDetail = DBList.DocDetailList().Find(x => x.ExtId == MainDataGridView[0, selectedRow].Value.ToString());
			var barcode = barcodes.Find(x => x.Code == docDetail.Barcode);
			if (barcode == null)
			{
				BarcodeComboBox.Enabled = false;
				return;
			}
			BarcodeComboBox.Items.Clear();
			foreach (var b in barcodes.FindAll(x => x.ItemId == barcode.ItemId))
			{
				BarcodeComboBox.Items.Add(b.Code);
			}
			BarcodeComboBox.SelectedItem = docDetail.Barcode;
		}

		/// <summary>
		/// Rebuilds source from DBList.DocDetailList ordered by the clicked column; an index
		/// outside 1 to 5 leaves the list empty, so source is cleared.
		/// </summary>
		internal override void SortList(int columnIndex, bool smallerFirst)
		{
			var list = new List<DocDetail>();
			switch (columnIndex)
			{
				case 1:		// Номенклатура
					{
						// Sorts by item name, reached through the detail's barcode and that
						// barcode's ItemId.
						list = smallerFirst ? DBList.DocDetailList().
							OrderBy(x => items.Find(y => y.ExtId == barcodes.Find(z => z.Code == x.Barcode).ItemId).PrinterName).ToList() : 
							DBList.DocDetailList().OrderByDescending(x => items.Find(y => y.ExtId == barcodes.Find(z => z.Code == x.Barcode).ItemId).PrinterName).ToList();
						break;
					}
				case 2:		// Штрих код
					{
						list = smallerFirst ? DBList.DocDetailList().OrderBy(x => x.Barcode).ToList() : DBList.DocDetailList().OrderByDescending(x => x.Barcode).ToList();
						break;
					}
				case 3:		// Запланированное количество
					{
						list = smallerFirst ? DBList.DocDetailList().OrderBy(x => x.Plan).ToList() : DBList.DocDetailList().OrderByDescending(x => x.Plan).ToList();
						break;
					}
				case 4:		// Фактическое количество
					{
						list = smallerFirst ? DBList.DocDetailList().OrderBy(x => x.Fact).ToList() : DBList.DocDetailList().OrderByDescending(x => x.Fact).ToList();
						break;
					}
				case 5:		// Шаблон
					{
						list = smallerFirst ? DBList.DocDetailList().OrderBy(x => templates.Find(y => y.ExtId == x.TemplateId).Name).ToList() : 
							DBList.DocDetailList().OrderByDescending(x => templates.Find(y => y.ExtId == x.TemplateId).Name).ToList();
						break;
					}
			}
			source.Clear();
			foreach (var docDetail in list)
			{
				source.Add(docDetail);
			}
		}
	}
}
