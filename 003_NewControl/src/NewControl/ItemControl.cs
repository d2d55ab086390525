/*
 * A WinForms user control that lists items in the paged grid inherited from TableControl and saves
 * each in-place edit straight to MainForm.DB. Each row shows name, price, shelf life, shelf-life
 * unit, barcode prefix and up to 30 user fields F1–F30, with the item's ExtId in column 0. Init
 * loads items into the shared source list and normalises each unit to one of four codes. FillTable
 * then pages source into the grid through FillTableFromSource. Edits go through CellClick, which
 * attaches an input filter or opens a floating unit combo box, then CellValidating and
 * CellValueChanged. Search swaps source for name matches, and deletion cascades to barcodes and
 * document details inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ValroDor;
using NewControl.Utils;

#pragma warning disable 169

namespace NewControl
{
	public class ItemControl : TableControl
	{
		/// <summary>
		/// Grid row whose unit combo box is open; CalculateObjectPosition sets it and
		/// BestbeforeUnitComboBox_SelectedIndexChanged reads it.
		/// </summary>
		private int selectedRow;
		private IContainer components;
		private ComboBox BestbeforeUnitComboBox;
		protected Button ClearSearchResultsButton;
		private TextBox SearchTextBox;
		protected Button SearchButton;

		public ItemControl()
		{
			InitializeComponent();
			Init();
			// The captions must stay in the order HOUR, DAY, MONTH, YEAR, because both
			// SelectedIndex switches map indexes 0–3 to those codes; reordering them would change
			// which unit gets stored.
			BestbeforeUnitComboBox.Items.Clear();
			BestbeforeUnitComboBox.Items.AddRange(new object[] { "Час", "День", "Месяц", "Год" });

			MainDataGridView.CellClick += MainDataGridViewOnCellClick;
			MainDataGridView.CellValidating += MainDataGridViewOnCellValidating;
			MainDataGridView.CellLeave += MainDataGridViewOnCellLeave;
			toolTip1.SetToolTip(CreateButton, "Добавить номенклатуру");
			toolTip1.SetToolTip(DeleteButton, "Удалить номенклатуру");
			var newCoordinates = new Point(MainDataGridView.Location.X, MainDataGridView.Location.Y + 25);
			MainDataGridView.Location = newCoordinates;
			ShowCellEditTextbox();
		}

		private void UserControl_Load(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Resets paging to the first page and reloads source from the database. A missing or
		/// unknown unit code becomes "MONTH" on the in-memory item only, because nothing here calls
		/// UpdateItem.
		/// </summary>
		public void Init()
		{
			startIndex = 0;
			source.Clear();
			foreach (var item in MainForm.DB.SelectItems())
			{
				if (string.IsNullOrEmpty(item.BestBeforeUnit))
				{
					item.BestBeforeUnit = "MONTH";
				}

				// A lowercase code such as "day" passes this check unchanged; every later switch
				// also upper-cases the code, so it still matches.
				switch (item.BestBeforeUnit.ToUpper())
				{
					case "HOUR":
					case "DAY":
					case "MONTH":
					case "YEAR":
						break;
					default:
						item.BestBeforeUnit = "MONTH";
						break;
				}
				source.Add(item);
			}
			FillTable();
		}

		/// <summary>
		/// Column 0 already exists, so the five named columns get indices 1–5. The loop adds 30
		/// hidden columns with indices 6–35 for user fields F1–F30, so a field numbered n lands in
		/// column n+5; for example, Number 1 goes to column 6. MaxInputLength limits the prefix
		/// column to two typed characters.
		/// </summary>
		internal override void SetColumns()
		{
			MainDataGridView.Columns.Add("1", "Наименование");
			MainDataGridView.Columns.Add("2", "Цена");
			MainDataGridView.Columns.Add("3", "Срок годности");
			MainDataGridView.Columns.Add("4", "Единицы измерения срока годности");
			MainDataGridView.Columns.Add("5", "Префикс Штрих-кода");
			((MainDataGridView.Columns[5] as DataGridViewTextBoxColumn)).MaxInputLength = 2;


			for (var i = 6; i < 5 + 30 + 1; i++)
			{
				MainDataGridView.Columns.Add(i.ToString(), "");
				MainDataGridView.Columns[MainDataGridView.ColumnCount - 1].Visible = false;

			}
			var userFields = DBList.UserFieldList().FindAll(x => x.CurrentTable == UserFieldDescription.Table.Item);
			foreach (var field in userFields)
			{
				MainDataGridView.Columns[field.Number + 5].HeaderText = field.Name;
				MainDataGridView.Columns[field.Number + 5].Visible = true;
			}
		}

		/// <summary>
		/// Copies source[startIndex] through source[endIndex-1] into grid rows, using i -
		/// startIndex as the row index. For example, with startIndex 20, source item 23 fills row
		/// 3.
		/// </summary>
		internal override void FillTableFromSource(int endIndex)
		{
			for (var i = startIndex; i < endIndex; i++)
			{
				var item = source[i] as Item;
				if (item != null)
				{
					MainDataGridView.Rows.Add();
					MainDataGridView.Rows[i - startIndex].Cells[0].Value = item.ExtId;
					MainDataGridView.Rows[i - startIndex].Cells[1].Value = item.PrinterName;
					MainDataGridView.Rows[i - startIndex].Cells[2].Value = item.Price.ToString();
					MainDataGridView.Rows[i - startIndex].Cells[3].Value = item.BestBefore.ToString();
					if (string.IsNullOrEmpty(item.BestBeforeUnit))
					{
						MainDataGridView.Rows[i - startIndex].Cells[4].Value = "Месяц";
					}
					else
					{
						switch (item.BestBeforeUnit.ToUpper())
						{
							case "HOUR":
								MainDataGridView.Rows[i - startIndex].Cells[4].Value = "Час";
								break;
							case "DAY":
								MainDataGridView.Rows[i - startIndex].Cells[4].Value = "День";
								break;
							case "MONTH":
								MainDataGridView.Rows[i - startIndex].Cells[4].Value = "Месяц";
								break;
							case "YEAR":
								MainDataGridView.Rows[i - startIndex].Cells[4].Value = "Год";
								break;
						}
					}
					// Pads the prefix to two digits, so 7 shows as "07" and 12 as "12".
					MainDataGridView.Rows[i - startIndex].Cells[5].Value = item.PrefixWeight < 10 ? "0" + item.PrefixWeight : item.PrefixWeight.ToString();
					var type = item.GetType();
					// Reads properties F1 to F30 by reflection into columns 6 to 35, the same j+5
					// mapping that SetColumns uses.
					for (var j = 1; j < 30 + 1; j++)
					{
						MainDataGridView.Rows[i - startIndex].Cells[j + 5].Value = type.GetProperty("F" + j).GetValue(item, null);
					}
				}
			}
		}

		internal override void SetElementsEnable()
		{
		}

		/// <summary>
		/// On becoming visible, applies enabled state and header to columns 6, 7, … in the order
		/// the database returns the fields, regardless of their Number. ClearSearchResult must run
		/// before the search box is cleared, because it only reloads while the box still holds
		/// text.
		/// </summary>
		private void ItemControl_VisibleChanged(object sender, EventArgs e)
		{
			if (Visible)
			{
				var index = 6;
				foreach (var userField in MainForm.DB.SelectUserFieldsByTable(UserFieldDescription.Table.Item))
				{
					MainDataGridView.Columns[index].Visible = userField.Enable;
					MainDataGridView.Columns[index].HeaderText = userField.Name;
					index++;
				}
				CellTextEdit.Clear();
			}
			ClearSearchResult();
			SearchTextBox.Clear();
		}

		/// <summary>
		/// Column 4 opens the unit combo box over the cell. Columns 2, 3 and 5 enter edit mode and
		/// attach the numeric filter. Detaching before attaching keeps a single subscription when
		/// the same editing TextBox is reused.
		/// </summary>
		private void MainDataGridViewOnCellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount)
			{
				return;
			}
			var columnIndex = e.ColumnIndex;
			switch (columnIndex)
			{
				case 4:
					CalculateObjectPosition(BestbeforeUnitComboBox, e.RowIndex, e.ColumnIndex);
					break;
				case 2:
				case 3:
				case 5:
					MainDataGridView.BeginEdit(true);
					var textBox = MainDataGridView.EditingControl as TextBox;
					if (textBox == null)
					{
						return;
					}
					textBox.TextChanged -= TextBoxOnTextChanged;
					textBox.TextChanged += TextBoxOnTextChanged;
					break;
			}
		}

		/// <summary>
		/// Detaches the filter when the cell is left, so the shared editing TextBox does not filter
		/// text typed into other columns, such as the name.
		/// </summary>
		private void MainDataGridViewOnCellLeave(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount)
			{
				return;
			}
			var textBox = MainDataGridView.EditingControl as TextBox;
			if (textBox == null)
			{
				return;
			}
			textBox.TextChanged -= TextBoxOnTextChanged;
		}

		/// <summary>
		/// Unsubscribes while rewriting Text, because setting Text raises TextChanged again. The
		/// price column is filtered with TestDouble and columns 3 and 5 with TestInt. If filtering
		/// shortens the text from 3 to 2 characters with the cursor at 3, the cursor moves to 2,
		/// and it is clamped at 0.
		/// </summary>
		private void TextBoxOnTextChanged(object sender, EventArgs eventArgs)
		{
			var textBox = sender as TextBox;
			if (textBox == null)
			{
				return;
			}
			textBox.TextChanged -= TextBoxOnTextChanged;
			var cursorPosition = textBox.SelectionStart;
			var length = textBox.TextLength;
			textBox.Text = MainDataGridView.CurrentCell.ColumnIndex == 2 ? TestValue.TestDouble(textBox.Text) :
				TestValue.TestInt(textBox.Text);
			if (textBox.TextLength != length)
			{
				cursorPosition -= length - textBox.TextLength;
			}
			textBox.SelectionStart = (cursorPosition < 0) ? 0 : cursorPosition;
			textBox.SelectionLength = 0;
			textBox.TextChanged += TextBoxOnTextChanged;
		}

		/// <summary>
		/// Places the combo box over the cell by starting below the header and adding the widths of
		/// visible columns to the left and the heights of displayed rows above. selectedRow is set
		/// first because a changed SelectedIndex raises SelectedIndexChanged, whose handler saves
		/// the item for that row. The item is found in source by the ExtId in column 0.
		/// </summary>
		private void CalculateObjectPosition(ComboBox comboBox, int rowIndex, int columnIndex)
		{
			selectedRow = rowIndex;
			comboBox.Left = MainDataGridView.Left;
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

			var item = source.Cast<Item>().ToList().Find(x => x.ExtId == MainDataGridView[0, rowIndex].Value.ToString());
			switch (item.BestBeforeUnit.ToUpper())
			{
				case "HOUR":
					BestbeforeUnitComboBox.SelectedIndex = 0;
					break;
				case "DAY":
					BestbeforeUnitComboBox.SelectedIndex = 1;
					break;
				case "MONTH":
					BestbeforeUnitComboBox.SelectedIndex = 2;
					break;
				case "YEAR":
					BestbeforeUnitComboBox.SelectedIndex = 3;
					break;
			}
			comboBox.Visible = true;
			comboBox.Focus();
		}

		/// <summary>
		/// Hides the combo box once focus leaves it; the unit was already saved on selection.
		/// </summary>
		private void BestbeforeUnitComboBox_Leave(object sender, EventArgs e)
		{
			BestbeforeUnitComboBox.Visible = false;
		}

		/// <summary>
		/// Maps the chosen index back to a unit code, saves the item, and rewrites the cell
		/// caption. The item is looked up in DBList.ItemList rather than source.
		/// </summary>
		private void BestbeforeUnitComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			var currentItem = DBList.ItemList().Find(x => x.ExtId == MainDataGridView[0, selectedRow].Value.ToString());
			switch (BestbeforeUnitComboBox.SelectedIndex)
			{
				case 0:
					currentItem.BestBeforeUnit = "HOUR";
					break;
				case 1:
					currentItem.BestBeforeUnit = "DAY";
					break;
				case 2:
					currentItem.BestBeforeUnit = "MONTH";
					break;
				case 3:
					currentItem.BestBeforeUnit = "YEAR";
					break;
			}
			MainForm.DB.UpdateItem(currentItem);
			switch (currentItem.BestBeforeUnit.ToUpper())
			{
				case "HOUR":
					MainDataGridView.Rows[selectedRow].Cells[4].Value = "Час";
					break;
				case "DAY":
					MainDataGridView.Rows[selectedRow].Cells[4].Value = "День";
					break;
				case "MONTH":
					MainDataGridView.Rows[selectedRow].Cells[4].Value = "Месяц";
					break;
				case "YEAR":
					MainDataGridView.Rows[selectedRow].Cells[4].Value = "Год";
					break;
			}
		}

		/// <summary>
		/// Hides the combo box, because its computed position no longer matches the cell after a
		/// resize.
		/// </summary>
		private void ItemControl_Resize(object sender, EventArgs e)
		{
			BestbeforeUnitComboBox.Visible = false;
		}

		/// <summary>
		/// Creates an item with a fresh GUID and stores it before adding it to source. startIndex
		/// then advances a page at a time until the last item is on the current page; with 20 per
		/// page and 41 items it goes 0, 20, 40. The new row's name cell is then selected.
		/// </summary>
		internal override void AddButton_Click(object sender, EventArgs e)
		{
			var item = new Item
			{
				ExtId = Guid.NewGuid().ToString(),
				BestBeforeUnit = "MONTH",
				PrinterName = "Новый товар"
			};
			MainForm.DB.AddItem(item);
			source.Add(item);
			while (startIndex + elementsOnPage < source.Count)
			{
				startIndex += elementsOnPage;
			}
			FillTable();
			MainDataGridView.ClearSelection();
			MainDataGridView[1, MainDataGridView.RowCount - 1].Selected = true;
		}

		/// <summary>
		/// For each ExtId in CurrentExtId that is found in source, deletes the item, each barcode
		/// whose ItemId matches, and each document detail whose Barcode equals that barcode's code,
		/// marking every deletion with MarkObjectRemoval. Barcodes are also removed from DBList,
		/// and the barcode control is flagged to refill. All of this runs inside one
		/// StartTransaction/CommitTransaction pair, and ids missing from source are skipped.
		/// </summary>
		internal override void DeleteFromBD()
		{
			MainForm.DB.StartTransaction();
			foreach (var extId in CurrentExtId)
			{
				var sourceIndex = source.Cast<Item>().ToList().FindIndex(x => x.ExtId == extId);
				if (sourceIndex != -1)
				{
					var itemForDeletion = (Item)source[sourceIndex];
					MainForm.DB.DeleteItem(itemForDeletion);
					MainForm.DB.MarkObjectRemoval(itemForDeletion.ExtId, ObjectRemoval.Table.Item);
					var barcodesForDeletion = DBList.BarcodeList().FindAll(x => x.ItemId == extId);
					foreach (var barcode in barcodesForDeletion)
					{
						MainForm.DB.DeleteBarcode(barcode);
						MainForm.DB.MarkObjectRemoval(barcode.ExtId, ObjectRemoval.Table.Barcode);
						DBList.RemoveBarcode(DBList.BarcodeList().FindIndex(x => x.ExtId == barcode.ExtId));
						MainForm.dbControl.barcodeControl.needFillTableIfVisible = true;

						var docsDetailsListForDeletion = MainForm.DB.SelectDocDetails().ToList().FindAll(x => x.Barcode == barcode.Code);
						foreach (var docDetail in docsDetailsListForDeletion)
						{
							MainForm.DB.DeleteDocDetail(docDetail);
							MainForm.DB.MarkObjectRemoval(docDetail.ExtId, ObjectRemoval.Table.DocDetail);
						}
					}
					source.RemoveAt(sourceIndex);
				}
			}
			MainForm.DB.CommitTransaction();
		}

		/// <summary>
		/// Returns true only if the user presses OK on the cascade-deletion warning.
		/// </summary>
		internal override bool UserAccept()
		{
			return MessageBox.Show("Вместе с номенклатурой будут удалены все Штрих-коды, связанные с ним и задания на них.\r\n" +
													"Продолжить удаление?", @"Удаление номенклатуры", MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
														 MessageBoxDefaultButton.Button1) == DialogResult.OK;
		}

		/// <summary>
		/// Rejects an empty name in column 1 with a message; setting e.Cancel keeps the cell in
		/// edit mode.
		/// </summary>
		private void MainDataGridViewOnCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount)
			{
				return;
			}
			if (e.ColumnIndex == 1)
			{
				if (string.IsNullOrEmpty(e.FormattedValue.ToString()))
				{
					MessageBox.Show("Заполните наименование!");
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Finds the item in DBList by the ExtId in column 0, copies the changed cell into the
		/// matching property, and saves it with UpdateItem.
		/// </summary>
		internal override void MainDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount)
			{
				return;
			}
			var currentItem = DBList.ItemList().Find(x => x.ExtId == MainDataGridView[0, e.RowIndex].Value.ToString());
			switch (e.ColumnIndex)
			{
				case 1:
					currentItem.PrinterName = MainDataGridView[e.ColumnIndex, e.RowIndex].Value.ToString();
					//обновить штрихкоды, в случае если изменилось название
					MainForm.dbControl.barcodeControl.FillTable();
					break;
				case 2:
					// An empty price is replaced with "0" and the method runs again so that the
					// zero is parsed and saved; the early return skips saving the empty value.
					if (MainDataGridView[e.ColumnIndex, e.RowIndex].Value == null ||
						 string.IsNullOrEmpty(MainDataGridView[e.ColumnIndex, e.RowIndex].Value.ToString()))
					{
						MainDataGridView.CurrentCell.Value = "0";
						MainDataGridView_CellValueChanged(sender, e);
						return;
					}
					currentItem.Price = Convert.ToDouble(MainDataGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
					break;
				case 3:
					if (MainDataGridView[e.ColumnIndex, e.RowIndex].Value == null ||
						 string.IsNullOrEmpty(MainDataGridView[e.ColumnIndex, e.RowIndex].Value.ToString()))
					{
						MainDataGridView.CurrentCell.Value = "0";
						MainDataGridView_CellValueChanged(sender, e);
						return;
					}
					currentItem.BestBefore = Convert.ToInt32(MainDataGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
					break;
				case 5:
					if (MainDataGridView[e.ColumnIndex, e.RowIndex].Value == null ||
						 string.IsNullOrEmpty(MainDataGridView[e.ColumnIndex, e.RowIndex].Value.ToString()))
					{
						MainDataGridView.CurrentCell.Value = "0";
						MainDataGridView_CellValueChanged(sender, e);
						return;
					}
					currentItem.PrefixWeight = Convert.ToInt32(MainDataGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
					break;
				// The unit cell is written by the combo box handler, which has already saved the
				// item, so nothing is stored here.
				case 4: // единицы срока годности записывает BestbeforeUnitComboBox
					return;
				default:
					var value = MainDataGridView[e.ColumnIndex, e.RowIndex].Value == null ? "" :
						MainDataGridView[e.ColumnIndex, e.RowIndex].Value.ToString();
					// Columns 6 to 35 map to F1 to F30 through ColumnIndex - 5, and a null cell is
					// stored as an empty string.
					currentItem.GetType().GetProperty("F" + (e.ColumnIndex - 5)).SetValue(currentItem, value, null);
					break;
			}
			MainForm.DB.UpdateItem(currentItem);
		}

		/// <summary>
		/// Rebuilds source from the full DBList.ItemList, not from the current source, so an active
		/// search result is replaced by the sorted full list.
		/// </summary>
		internal override void SortList(int columnIndex, bool smallerFirst)
		{
			var sortedList = new List<Item>();
			switch (columnIndex)
			{
				case 1:
					sortedList = smallerFirst ? DBList.ItemList().OrderBy(x => x.PrinterName).ToList() :
						DBList.ItemList().OrderByDescending(x => x.PrinterName).ToList();
					break;
				case 2:
					sortedList = smallerFirst ? DBList.ItemList().OrderBy(x => x.Price).ToList() :
						DBList.ItemList().OrderByDescending(x => x.Price).ToList();
					break;
				case 3:
					sortedList = smallerFirst ? DBList.ItemList().OrderBy(x => x.BestBefore).ToList() :
						DBList.ItemList().OrderByDescending(x => x.BestBefore).ToList();
					break;
				case 4:
					// Groups units by length, HOUR, DAY, MONTH, YEAR, or the reverse when
					// descending; within a group, items keep their DBList order.
					if (smallerFirst)
					{
						sortedList.AddRange(DBList.ItemList().FindAll(x => x.BestBeforeUnit.ToUpper() == "HOUR"));
						sortedList.AddRange(DBList.ItemList().FindAll(x => x.BestBeforeUnit.ToUpper() == "DAY"));
						sortedList.AddRange(DBList.ItemList().FindAll(x => x.BestBeforeUnit.ToUpper() == "MONTH"));
						sortedList.AddRange(DBList.ItemList().FindAll(x => x.BestBeforeUnit.ToUpper() == "YEAR"));
					}
					else
					{
						sortedList.AddRange(DBList.ItemList().FindAll(x => x.BestBeforeUnit.ToUpper() == "YEAR"));
						sortedList.AddRange(DBList.ItemList().FindAll(x => x.BestBeforeUnit.ToUpper() == "MONTH"));
						sortedList.AddRange(DBList.ItemList().FindAll(x => x.BestBeforeUnit.ToUpper() == "DAY"));
						sortedList.AddRange(DBList.ItemList().FindAll(x => x.BestBeforeUnit.ToUpper() == "HOUR"));
					}
					break;
				case 5:
					sortedList = smallerFirst ? DBList.ItemList().OrderBy(x => x.PrefixWeight).ToList() :
						DBList.ItemList().OrderByDescending(x => x.PrefixWeight).ToList();
					break;
				default:
					// User-field columns sort by the F property value read through reflection,
					// using the same ColumnIndex - 5 mapping.
					sortedList = smallerFirst ? DBList.ItemList().OrderBy(x => x.GetType().GetProperty("F" + (columnIndex - 5)).GetValue(x, null)).ToList() :
						DBList.ItemList().OrderByDescending(x => x.GetType().GetProperty("F" + (columnIndex - 5)).GetValue(x, null)).ToList();
					break;
			}
			source.Clear();
			foreach (var item in sortedList)
			{
				source.Add(item);
			}
		}

		/// <summary>
		/// Reloads the full list first, then keeps items whose PrinterName contains the query,
		/// ignoring case under the current culture; for example, "мол" matches "Молоко". An empty
		/// query leaves the reloaded full list in place.
		/// </summary>
		private void Search()
		{
			ClearSearchResult();
			var query = SearchTextBox.Text;
			if (string.IsNullOrEmpty(query))
			{
				return;
			}
			var search = DBList.ItemList().Where(item => item.PrinterName.IndexOf(query, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList();
			source.Clear();
			source.AddRange(search);
			FillTable();
		}

		/// <summary>
		/// Reloads only while the box holds text, and does not clear the box, so the query stays
		/// visible after the results are reset.
		/// </summary>
		private void ClearSearchResult()
		{
			if (!string.IsNullOrEmpty(SearchTextBox.Text))
			{
				Init();
			}
		}

		private void SearchButton_Click(object sender, EventArgs e)
		{
			Search();
		}

		private void ClearSearchResultsButton_Click(object sender, EventArgs e)
		{
			ClearSearchResult();
		}

		/// <summary>
		/// Enter runs the search and Escape restores the full list.
		/// </summary>
		private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Enter:
					Search();
					break;
				case Keys.Escape:
					ClearSearchResult();
					break;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: the unit combo box starts hidden and is a drop-down list, so the user
		/// can only pick one of the four captions.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ItemControl));
			this.BestbeforeUnitComboBox = new System.Windows.Forms.ComboBox();
			this.ClearSearchResultsButton = new System.Windows.Forms.Button();
			this.SearchTextBox = new System.Windows.Forms.TextBox();
			this.SearchButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// PageMaskedTextBox
			// 
			this.PageMaskedTextBox.Location = new System.Drawing.Point(912, 546);
			// 
			// OneMoreButton
			// 
			this.OneMoreButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			this.OneMoreButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
			this.OneMoreButton.Location = new System.Drawing.Point(963, 546);
			// 
			// OneLessButton
			// 
			this.OneLessButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			this.OneLessButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
			this.OneLessButton.Location = new System.Drawing.Point(880, 546);
			// 
			// ToBeginButton
			// 
			this.ToBeginButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			this.ToBeginButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
			this.ToBeginButton.Location = new System.Drawing.Point(848, 546);
			// 
			// ToEndButton
			// 
			this.ToEndButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			this.ToEndButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
			this.ToEndButton.Location = new System.Drawing.Point(992, 546);
			// 
			// ElementsStatisticLabel
			// 
			this.ElementsStatisticLabel.Location = new System.Drawing.Point(2, 551);
			// 
			// CreateButton
			// 
			this.CreateButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
			this.CreateButton.FlatAppearance.BorderSize = 0;
			this.CreateButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
			this.CreateButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			this.CreateButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
			// 
			// DeleteButton
			// 
			this.DeleteButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
			this.DeleteButton.FlatAppearance.BorderSize = 0;
			this.DeleteButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
			this.DeleteButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			this.DeleteButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
			// 
			// CellTextEdit
			// 
			this.CellTextEdit.Location = new System.Drawing.Point(6, 530);
			// 
			// BestbeforeUnitComboBox
			// 
			this.BestbeforeUnitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.BestbeforeUnitComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.BestbeforeUnitComboBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.BestbeforeUnitComboBox.ForeColor = System.Drawing.Color.Black;
			this.BestbeforeUnitComboBox.FormattingEnabled = true;
			this.BestbeforeUnitComboBox.Location = new System.Drawing.Point(253, 33);
			this.BestbeforeUnitComboBox.Name = "BestbeforeUnitComboBox";
			this.BestbeforeUnitComboBox.Size = new System.Drawing.Size(121, 29);
			this.BestbeforeUnitComboBox.TabIndex = 32;
			this.BestbeforeUnitComboBox.Visible = false;
			this.BestbeforeUnitComboBox.SelectedIndexChanged += new System.EventHandler(this.BestbeforeUnitComboBox_SelectedIndexChanged);
			this.BestbeforeUnitComboBox.Leave += new System.EventHandler(this.BestbeforeUnitComboBox_Leave);
			// 
			// ClearSearchResultsButton
			// 
			this.ClearSearchResultsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ClearSearchResultsButton.BackgroundImage = global::NewControl.Properties.Resources.Clear;
			this.ClearSearchResultsButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.ClearSearchResultsButton.Cursor = System.Windows.Forms.Cursors.Default;
			this.ClearSearchResultsButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
			this.ClearSearchResultsButton.FlatAppearance.BorderSize = 0;
			this.ClearSearchResultsButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
			this.ClearSearchResultsButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			this.ClearSearchResultsButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
			this.ClearSearchResultsButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ClearSearchResultsButton.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ClearSearchResultsButton.ForeColor = System.Drawing.Color.DodgerBlue;
			this.ClearSearchResultsButton.Location = new System.Drawing.Point(990, 44);
			this.ClearSearchResultsButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.ClearSearchResultsButton.Name = "ClearSearchResultsButton";
			this.ClearSearchResultsButton.Size = new System.Drawing.Size(30, 30);
			this.ClearSearchResultsButton.TabIndex = 43;
			this.ClearSearchResultsButton.TabStop = false;
			this.toolTip1.SetToolTip(this.ClearSearchResultsButton, "Очистить результаты поиска");
			this.ClearSearchResultsButton.UseVisualStyleBackColor = true;
			this.ClearSearchResultsButton.Click += new System.EventHandler(this.ClearSearchResultsButton_Click);
			// 
			// SearchTextBox
			// 
			this.SearchTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.SearchTextBox.Location = new System.Drawing.Point(848, 50);
			this.SearchTextBox.Name = "SearchTextBox";
			this.SearchTextBox.Size = new System.Drawing.Size(100, 20);
			this.SearchTextBox.TabIndex = 42;
			this.toolTip1.SetToolTip(this.SearchTextBox, "Введите наименование товара для поиска.");
			this.SearchTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SearchTextBox_KeyDown);
			// 
			// SearchButton
			// 
			this.SearchButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.SearchButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("SearchButton.BackgroundImage")));
			this.SearchButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.SearchButton.Cursor = System.Windows.Forms.Cursors.Default;
			this.SearchButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
			this.SearchButton.FlatAppearance.BorderSize = 0;
			this.SearchButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
			this.SearchButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			this.SearchButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
			this.SearchButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.SearchButton.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.SearchButton.ForeColor = System.Drawing.Color.DodgerBlue;
			this.SearchButton.Location = new System.Drawing.Point(954, 44);
			this.SearchButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.SearchButton.Name = "SearchButton";
			this.SearchButton.Size = new System.Drawing.Size(30, 30);
			this.SearchButton.TabIndex = 41;
			this.SearchButton.TabStop = false;
			this.toolTip1.SetToolTip(this.SearchButton, "Поиск по наименованию товара");
			this.SearchButton.UseVisualStyleBackColor = true;
			this.SearchButton.Click += new System.EventHandler(this.SearchButton_Click);
			// 
			// ItemControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.ClearSearchResultsButton);
			this.Controls.Add(this.SearchTextBox);
			this.Controls.Add(this.SearchButton);
			this.Controls.Add(this.BestbeforeUnitComboBox);
			this.Name = "ItemControl";
			this.Size = new System.Drawing.Size(1024, 575);
			this.Load += new System.EventHandler(this.UserControl_Load);
			this.VisibleChanged += new System.EventHandler(this.ItemControl_VisibleChanged);
			this.Resize += new System.EventHandler(this.ItemControl_Resize);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.ElementsOnpageComboBox1, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.ElementsStatisticLabel, 0);
			this.Controls.SetChildIndex(this.ToEndButton, 0);
			this.Controls.SetChildIndex(this.ToBeginButton, 0);
			this.Controls.SetChildIndex(this.OneLessButton, 0);
			this.Controls.SetChildIndex(this.OneMoreButton, 0);
			this.Controls.SetChildIndex(this.PageMaskedTextBox, 0);
			this.Controls.SetChildIndex(this.CellTextEdit, 0);
			this.Controls.SetChildIndex(this.CreateButton, 0);
			this.Controls.SetChildIndex(this.DeleteButton, 0);
			this.Controls.SetChildIndex(this.BestbeforeUnitComboBox, 0);
			this.Controls.SetChildIndex(this.SearchButton, 0);
			this.Controls.SetChildIndex(this.SearchTextBox, 0);
			this.Controls.SetChildIndex(this.ClearSearchResultsButton, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
