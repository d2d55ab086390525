using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NewControl.AddForms;
using NewControl.Properties;
using NewControl.Utils;
using ValroDor;

namespace NewControl
{
    public partial class BarcodeControl : TableControl
    {
        private int selectedRow;
        private static Barcode updateBarcode;

        public bool needFillTableIfVisible;

        public BarcodeControl()
        {
            InitializeComponent();
            Init();

            MainDataGridView.CellClick += MainDataGridViewOnCellClick;
            MainDataGridView.CellContentClick += MainDataGridViewOnCellContentClick;
            MainDataGridView.CellParsing += MainDataGridViewOnCellParsing;
            MainDataGridView.CellLeave += MainDataGridViewOnCellLeave;
            VisibleChanged += BarcodeControl_VisibleChanged;

            toolTip1.SetToolTip(CreateButton, "Добавить новый Штрих-код");
            toolTip1.SetToolTip(DeleteButton, "Удалить Штрих-код");
            toolTip1.SetToolTip(PrintButton, "Распечатать Штрих-код");

            var point = new Point {
                                    X = MainDataGridView.Location.X,
                                    Y = MainDataGridView.Location.Y + 25
                                };
            MainDataGridView.Location = point;   
            
            ShowCellEditTextbox();                         
        }       

        /// <summary>
        /// переключение флага упаковки и главного Штрих-кода
        /// </summary>
        private void MainDataGridViewOnCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount) // попытка клика по заголовку
                return;

            switch (e.ColumnIndex)
            {
                case 4:
                    Barcode barcode = DBList.BarcodeList().Find(
                        delegate(Barcode x)
                        {
                            return x.ExtId == MainDataGridView[0, e.RowIndex].Value.ToString();
                        });
                    barcode.Packet = !barcode.Packet;
                    if (barcode.CountRule == Barcode.ValueRule.Empty || !barcode.Packet)
                    {
                        MainDataGridView.Rows[e.RowIndex].Cells[7].Value = "Нет";
                    }
                    else if (barcode.CountRule == Barcode.ValueRule.Left)
                    {
                        MainDataGridView.Rows[e.RowIndex].Cells[7].Value = barcode.MinPacketCount + " ≤ Кол-во";
                    }
                    else
                    {
                        MainDataGridView.Rows[e.RowIndex].Cells[7].Value = barcode.MinPacketCount + " ≤ Кол-во ≤ " +
                                                                    barcode.MaxPacketCount;
                    }
                    updateBarcode = barcode;
                    MainForm.DB.UpdateBarcode(updateBarcode);
                    break;

                case 6:
                    var mainBar = source.Cast<Barcode>().ToList().Find(x => x.ExtId == MainDataGridView[0, e.RowIndex].Value.ToString());
                    var needmark = !mainBar.MainBarcode;
                    RemoveMainBarcode(mainBar.ItemId);
                    mainBar.MainBarcode = needmark;
                    MainDataGridView.ClearSelection();
                    MainDataGridView[e.ColumnIndex, e.RowIndex].Selected = true;
                    MainDataGridView[e.ColumnIndex, e.RowIndex].Value = mainBar.MainBarcode;
                    MainForm.DB.UpdateBarcode(mainBar);
                    break;
            }
        }

        private void UserControl_Load(object sender, EventArgs e)
        {
         
        }

        /// <summary>
        /// событие парсинга для таблицы - дополнительная проверка перед внесением в бд
        /// </summary>
        private void MainDataGridViewOnCellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount) // попытка парсинга по заголовку
                return;
            if (e.ColumnIndex != 1)//парсинг не по первому столбцу
                return;
            var barcode = DBList.BarcodeList().Find(x => x.ExtId == MainDataGridView[0, e.RowIndex].Value.ToString());
            if (string.IsNullOrEmpty(e.Value.ToString()))
            {
                MessageBox.Show("Заполните поле Штрих-кода!");
                e.Value = barcode.Code;
                e.ParsingApplied = true;
                return;
            }
            if (DBList.BarcodeList().FindAll(x => x.Code == e.Value.ToString() && x.ExtId != barcode.ExtId).Count > 0)
            {
                MessageBox.Show("Такой Штрих-код уже есть в базе данных!");
                e.Value = barcode.Code;
                e.ParsingApplied = true;
                return;
            }
            var details = MainForm.DB.SelectDocDetails().ToList().FindAll(x => x.Barcode == barcode.Code);
            foreach (var detail in details)
            {
                detail.Barcode = e.Value.ToString();
                MainForm.DB.UpdateDocDetail(detail);
            }
        }

        /// <summary>
        /// инициализация компонеты
        /// </summary>
        public void Init()
        {
            startIndex = 0;

            #region фильтры

            string extItemFilter = "";
            string extTemplateFilter = "";
            if (ItemFilterComboBox.SelectedValue != null)
                extItemFilter = ItemFilterComboBox.SelectedValue.ToString();

            if (TemplateFilterComboBox.SelectedValue != null)
                extTemplateFilter = TemplateFilterComboBox.SelectedValue.ToString();

            #endregion

            List<Barcode> barcodes = MainForm.DB.SelectBarcodes().ToList();

            if (extItemFilter != "")
            {
                barcodes = barcodes.FindAll(x => x.ItemId == extItemFilter);
            }

            if (extTemplateFilter != "")
            {
                barcodes = barcodes.FindAll(x => x.IdTemplate == extTemplateFilter);
            }
            source.Clear();
            source.AddRange(barcodes);

            FillTable();
        }

        /// <summary>
        /// формирование столбцов в dataGridView
        /// </summary>
        internal override void SetColumns()
        {
            MainDataGridView.Columns.Add("1", "Штрих-код");
            MainDataGridView.Columns.Add("2", "Номенклатура");
            MainDataGridView.Columns[2].ReadOnly = true; // комбобоксы нельзя напрямую редактировать нужен incell editing
            MainDataGridView.Columns.Add("3", "Шаблон");
            MainDataGridView.Columns[3].ReadOnly = true;
            MainDataGridView.Columns.Add(new DataGridViewCheckBoxColumn {Name = "4", HeaderText = "Упаковка"});
            MainDataGridView.Columns.Add("5", "Тип штрих-кода в упаковке");
            MainDataGridView.Columns.Add(new DataGridViewCheckBoxColumn { Name = "6", HeaderText = "Главный Штрих-код" });
            MainDataGridView.Columns.Add("7", "Ограничения по количеству");
            MainDataGridView.Columns[6].ReadOnly = true;
            MainDataGridView.Columns.Add("8", "Ограничения по весу");
            MainDataGridView.Columns[7].ReadOnly = true;
            MainDataGridView.Columns.Add("9", "Кол. для печати");


            var userfieldslist = MainForm.settingControl.source.Cast<UserFieldDescription>().ToList().FindAll(x => x.CurrentTable == UserFieldDescription.Table.Barcodes);
            for (int i = 1; i < 31; i++)
            {
                MainDataGridView.Columns.Add((MainDataGridView.ColumnCount).ToString(), "");
                var field = userfieldslist.Find(x => x.Number == i);
                if (field == null)
                    MainDataGridView.Columns[MainDataGridView.ColumnCount - 1].Visible = false;
                else
                    MainDataGridView.Columns[MainDataGridView.ColumnCount - 1].HeaderText = field.Name;
            }          
        }

        /// <summary>
        /// перезагрузка combobox фильтров
        /// </summary>
        public void ReloadFilterComboBox()
        {
            var item = new Item { PrinterName = "Все" };
            var items = DBList.ItemList();
            items.Insert(0, item);
            ItemFilterComboBox.DisplayMember = "PrinterName";
            ItemFilterComboBox.ValueMember = "ExtId";
            ItemFilterComboBox.DataSource = items;

            var template = new Template { Name = "Все"};
            var templates = DBList.TemplateList();
            templates.Insert(0, template);
            TemplateFilterComboBox.DisplayMember = "Name";
            TemplateFilterComboBox.ValueMember = "ExtId";
            TemplateFilterComboBox.DataSource = templates;
        }

        /// <summary>
        /// добавления в dataGridView записей из IEnumerable типа
        /// </summary>
        internal override void FillTableFromSource(int endIndex)
        {
            for (int i = startIndex; i < endIndex; i++)
            {
                var barcode = source[i] as Barcode;
                if (barcode == null) continue;

                Item item = DBList.ItemList().Find(x => x.ExtId == barcode.ItemId);
                Template template = DBList.TemplateList().Find(x => x.ExtId == barcode.IdTemplate);

                MainDataGridView.Rows.Add();
                MainDataGridView.Rows[i - startIndex].Cells[0].Value = barcode.ExtId;
                MainDataGridView.Rows[i - startIndex].Cells[1].Value = barcode.Code;
                MainDataGridView.Rows[i - startIndex].Cells[2].Value = item != null
                                                                           ? item.PrinterName
                                                                           : "Номенклатура отсутствует в БД";
                MainDataGridView.Rows[i - startIndex].Cells[3].Value = template != null
                                                                           ? template.Name
                                                                           : "Шаблон отсутствует в БД";
                MainDataGridView.Rows[i - startIndex].Cells[4].Value = barcode.Packet;
                switch (barcode.PacketType)
                {
                    case Barcode.PacketTypes.Any:
                        MainDataGridView.Rows[i - startIndex].Cells[5].Value = "Все типы";
                        break;
                    case Barcode.PacketTypes.EAN13:
                        MainDataGridView.Rows[i - startIndex].Cells[5].Value = "EAN 13";
                        break;
                    case Barcode.PacketTypes.EAN128:
                        MainDataGridView.Rows[i - startIndex].Cells[5].Value = "EAN 128";
                        break;
                    case Barcode.PacketTypes.ITF14:
                        MainDataGridView.Rows[i - startIndex].Cells[5].Value = "ITF14";
                        break;
                    case Barcode.PacketTypes.EAN13_5:
                        MainDataGridView.Rows[i - startIndex].Cells[5].Value = "EAN 13 + 5";
                        break;
                    case Barcode.PacketTypes.GS1_Omnidirectional:
                        MainDataGridView.Rows[i - startIndex].Cells[5].Value = "GS1 Omnidirectional";
                        break;
                    case Barcode.PacketTypes.GS1_Stacked_Omnidirectional:
                        MainDataGridView.Rows[i - startIndex].Cells[5].Value = "GS1 Stacked Omnidirectional";
                        break;
                    case Barcode.PacketTypes.GS1_Expanded:
                        MainDataGridView.Rows[i - startIndex].Cells[5].Value = "GS1 Expanded";
                        break;
                    case Barcode.PacketTypes.GS1_Stacked_Expanded:
                        MainDataGridView.Rows[i - startIndex].Cells[5].Value = "GS1 Stacked Expanded";
                        break;
                }
                MainDataGridView.Rows[i - startIndex].Cells[6].Value = barcode.MainBarcode; 
                if (barcode.CountRule == Barcode.ValueRule.Empty || !barcode.Packet)
                {
                    MainDataGridView.Rows[i - startIndex].Cells[7].Value = "Нет";

                }
                else if (barcode.CountRule == Barcode.ValueRule.Left)
                {
                    MainDataGridView.Rows[i - startIndex].Cells[7].Value = barcode.MinPacketCount + " ≤ Кол-во";

                }
                else
                {
                    MainDataGridView.Rows[i - startIndex].Cells[7].Value = barcode.MinPacketCount + " ≤ Кол-во ≤ " +
                                                                   barcode.MaxPacketCount;
                }
                switch (barcode.WeightRule)
                {
                    case Barcode.ValueRule.Left:
                        MainDataGridView.Rows[i - startIndex].Cells[8].Value = barcode.MinWeight + " ≤ Вес";
                        break;
                    case Barcode.ValueRule.Empty:
                        MainDataGridView.Rows[i - startIndex].Cells[8].Value = "Нет";
                        break;
                    default:
                        MainDataGridView.Rows[i - startIndex].Cells[8].Value = barcode.MinWeight + " ≤ Вес ≤ " +
                                                barcode.MaxWeight;
                        break;

                }
                MainDataGridView.Rows[i - startIndex].Cells[9].Value = barcode.PrintCount.ToString(); // текстом, как числа других таблиц: очищенную ячейку с числом DataGridView Mono не отпускает (падает при уходе с неё)
                var type = barcode.GetType();
                for (int j = 1; j < 31; j++)
                {                    
                    MainDataGridView.Rows[i - startIndex].Cells[j+9].Value = type.GetProperty("F" + j).GetValue(barcode, null);
                }
            }
        }

        /// <summary>
        /// переключение enable кнопок в tablecontrol
        /// </summary>
        internal override void SetElementsEnable()
        {
            PrintButton.Enabled = CurrentExtId.Count != 0;
            PrintButton.BackgroundImage = PrintButton.Enabled ? new Bitmap(Resources.Print) : new Bitmap(Resources.PrintGray);
        }

        private void BarcodeControl_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                ReloadFilterComboBox();
                UpdateComboBox();
                var index = 10;
                var list = MainForm.DB.SelectUserFieldsByTable(UserFieldDescription.Table.Barcodes).ToList();
                foreach (var description in list)
                {
                    MainDataGridView.Columns[index].Visible = description.Enable;
                    MainDataGridView.Columns[index].HeaderText = description.Name;
                    index++;                   
                }
                CellTextEdit.Clear();
            }
            ClearSearchResult();
            SearchTextBox.Clear();
            if (needFillTableIfVisible)
            {
                FillTable();
                needFillTableIfVisible = false;
            }
        }

        /// <summary>
        /// обновление combobox-ов в dataGridView
        /// </summary>
        private void UpdateComboBox()
        {
            ItemComboBox.Items.Clear();
            TemplateComboBox.Items.Clear();

            foreach (Item item in DBList.ItemList())
            {
                ItemComboBox.Items.Add(item.PrinterName);
                
            }
            foreach (Template template in DBList.TemplateList())
            {
                TemplateComboBox.Items.Add(template.Name);
            }
        }
        
        /// <summary>
        /// обработка клика по ячейке
        /// </summary>
        private void MainDataGridViewOnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount) // попытка клика по заголовку
                return;
            switch (e.ColumnIndex)
            {
                case 2:
                    if (DBList.ItemList().Count == 0)
                        return;
                    CalculateObjectPosition(ItemComboBox, e.RowIndex, e.ColumnIndex);
                    break;

                case 3:
                    if (DBList.TemplateList().Count == 0)
                        return;
                    CalculateObjectPosition(TemplateComboBox, e.RowIndex, e.ColumnIndex);
                    break;
                case 5:
                    if (DBList.TemplateList().Count == 0)
                        return;
                    CalculateObjectPosition(PacketTypeComboBox, e.RowIndex, e.ColumnIndex);
                    break;
                case 7:
                case 8:
                    Barcode barcode = DBList.BarcodeList().Find(
                        delegate(Barcode x)
                        {
                            return x.ExtId == MainDataGridView[0, e.RowIndex].Value.ToString();
                        });
                    if (e.ColumnIndex == 7 && !barcode.Packet)
                    {
                        MessageBox.Show("Данная настройка доступна только для упаковочных Штрих-кодов!");
                        return;
                    }

                    CreateButton.BackgroundImage = Resources.Add;
                    CreateButton.BackColor = Color.White;
                    MainForm.mainForm.Enabled = false;
                    var addRule = e.ColumnIndex == 7 ? new AddRule(barcode, false) : new AddRule(barcode, true);

                    if (addRule.ShowDialog() != DialogResult.OK)
                    {
                        MainForm.mainForm.Enabled = true;
                        return;
                    }
                    MainForm.mainForm.Enabled = true;

                    MainForm.DB.UpdateBarcode(addRule.barcode);
                    if (e.ColumnIndex == 7)
                    {
                        if (barcode.CountRule == Barcode.ValueRule.Empty || !barcode.Packet)
                        {
                            MainDataGridView.Rows[e.RowIndex].Cells[7].Value = "Нет";
                        }
                        else if (barcode.CountRule == Barcode.ValueRule.Left)
                        {
                            MainDataGridView.Rows[e.RowIndex].Cells[7].Value = barcode.MinPacketCount + " ≤ Кол-во";
                        }
                        else
                        {
                            MainDataGridView.Rows[e.RowIndex].Cells[7].Value = barcode.MinPacketCount + " ≤ Кол-во ≤ " +
                                                                        barcode.MaxPacketCount;
                        }
                    }
                    else
                    {
                        if (barcode.WeightRule == Barcode.ValueRule.Empty)
                            MainDataGridView.Rows[e.RowIndex].Cells[8].Value = "Нет";
                        else if (barcode.WeightRule == Barcode.ValueRule.Left)
                            MainDataGridView.Rows[e.RowIndex].Cells[8].Value = barcode.MinWeight + " ≤ Вес";
                        else
                            MainDataGridView.Rows[e.RowIndex].Cells[8].Value = barcode.MinWeight + " ≤ Вес ≤ " +
                                                                        barcode.MaxWeight;
                    }

                    break;               
                case 1:
                case 9:
                    MainDataGridView.BeginEdit(true);
                    var tb = MainDataGridView.EditingControl as TextBox;
                    if (tb == null) return;
                    tb.TextChanged -= TextBoxOnTextChanged;
                    tb.TextChanged += TextBoxOnTextChanged;
                    break;
            }
        }

        private void MainDataGridViewOnCellLeave(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount) // попытка клика по заголовку
                return;

            var tb = MainDataGridView.EditingControl as TextBox;

            if (tb == null) return;
            tb.TextChanged -= TextBoxOnTextChanged;            
        }

        private void TextBoxOnTextChanged(object sender, EventArgs eventArgs)
        {
            var tb = sender as TextBox;
            if (tb == null) return;

            tb.TextChanged -= TextBoxOnTextChanged;
            var start = tb.SelectionStart;
            var length = tb.TextLength;
            tb.Text = MainDataGridView.CurrentCell.ColumnIndex == 1
                          ? TestValue.TestBarcode(tb.Text)
                          : TestValue.TestInt(tb.Text);

            if (tb.TextLength != length)
            {
                start -= length - tb.TextLength;
            }
            tb.SelectionStart = start < 0 ? 0 : start;
            tb.SelectionLength = 0;

            tb.TextChanged += TextBoxOnTextChanged;        
        }

        private void CalculateObjectPosition(ComboBox comboBox, int rowIndex, int columnIndex)
        {
            selectedRow = rowIndex;
            Barcode barcode = DBList.BarcodeList().Find(
                delegate(Barcode x)
                {
                    return x.ExtId == MainDataGridView[0, rowIndex].Value.ToString();
                });

            comboBox.Left = MainDataGridView.Left;

            for (int i = 0; i < columnIndex; i++)
            {
                if (MainDataGridView.Columns[i].Visible)
                    comboBox.Left += MainDataGridView.Columns[i].Width;
            }

            comboBox.Top = MainDataGridView.Top + MainDataGridView.ColumnHeadersHeight;
            for (int i = 0; i < rowIndex; i++)
            {
                if (MainDataGridView.Rows[i].Displayed)
                    comboBox.Top += MainDataGridView.Rows[i].Height;
            }

            comboBox.Width = MainDataGridView.Columns[columnIndex].Width;
            comboBox.Height = MainDataGridView.Rows[rowIndex].Height;

            switch (columnIndex)
            {
                case 2:
                    var indexItem = DBList.ItemList().FindIndex(x => x.ExtId == barcode.ItemId);
                    comboBox.SelectedIndex = indexItem != -1 ? indexItem : 0;
                    break;
                case 3:
                    var index = DBList.TemplateList().FindIndex(x => x.ExtId == barcode.IdTemplate);
                    comboBox.SelectedIndex = index != -1 ? index : 0;
                    break;
                case 5:
                    comboBox.SelectedIndex = (int) barcode.PacketType;
                    break;
            }


            comboBox.Visible = true;
            comboBox.Focus();
        }

        /// <summary>
        /// событие ухода фокуса с комбобокса
        /// </summary>
        private void ItemComboBox_Leave(object sender, EventArgs e)
        {
            ItemComboBox.Visible = false;
        }

        /// <summary>
        /// событие ухода фокуса с комбобокса
        /// </summary>
        private void TemplateComboBox_Leave(object sender, EventArgs e)
        {
            TemplateComboBox.Visible = false;
        }

        /// <summary>
        /// событие ухода фокуса с комбобокса
        /// </summary>
        private void PacketTypeComboBox_Leave(object sender, EventArgs e)
        {
            PacketTypeComboBox.Visible = false;
        }

        /// <summary>
        /// событие смены index в combobox
        /// </summary>
        private void ItemComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Barcode barcode = DBList.BarcodeList().Find(
                delegate(Barcode x)
                {
                    return x.ExtId == MainDataGridView[0, selectedRow].Value.ToString();
                });
            barcode.ItemId = DBList.ItemList()[ItemComboBox.SelectedIndex].ExtId;
            MainForm.DB.UpdateBarcode(barcode);
            MainDataGridView[2, selectedRow].Value =
                DBList.ItemList().Find(x => x.ExtId == barcode.ItemId).PrinterName;
        }

        /// <summary>
        /// событие смены index в combobox
        /// </summary>
        private void TemplateComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Barcode barcode = DBList.BarcodeList().Find(
                delegate(Barcode x)
                {
                    return x.ExtId == MainDataGridView[0, selectedRow].Value.ToString();
                });
            barcode.IdTemplate = DBList.TemplateList()[TemplateComboBox.SelectedIndex].ExtId;
            MainForm.DB.UpdateBarcode(barcode);
            MainDataGridView[3, selectedRow].Value =
                DBList.TemplateList().Find(x => x.ExtId == barcode.IdTemplate).Name;
        }

        private void PacketTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Barcode barcode = DBList.BarcodeList().Find(
                delegate(Barcode x)
                {
                    return x.ExtId == MainDataGridView[0, selectedRow].Value.ToString();
                });

            barcode.PacketType = (Barcode.PacketTypes)PacketTypeComboBox.SelectedIndex;
            MainForm.DB.UpdateBarcode(barcode);
            switch (barcode.PacketType)
            {
                case Barcode.PacketTypes.Any:
                    MainDataGridView.Rows[selectedRow].Cells[5].Value = "Все типы";
                    break;
                case Barcode.PacketTypes.EAN13:
                    MainDataGridView.Rows[selectedRow].Cells[5].Value = "EAN 13";
                    break;
                case Barcode.PacketTypes.EAN128:
                    MainDataGridView.Rows[selectedRow].Cells[5].Value = "EAN 128";
                    break;
                case Barcode.PacketTypes.ITF14:
                    MainDataGridView.Rows[selectedRow].Cells[5].Value = "ITF14";
                    break;
                case Barcode.PacketTypes.EAN13_5:
                    MainDataGridView.Rows[selectedRow].Cells[5].Value = "EAN 13 + 5";
                    break;
                case Barcode.PacketTypes.GS1_Omnidirectional:
                    MainDataGridView.Rows[selectedRow].Cells[5].Value = "GS1 Omnidirectional";
                        break;
                case Barcode.PacketTypes.GS1_Stacked_Omnidirectional:
                        MainDataGridView.Rows[selectedRow].Cells[5].Value = "GS1 Stacked Omnidirectional";
                    break;
                case Barcode.PacketTypes.GS1_Expanded:
                    MainDataGridView.Rows[selectedRow].Cells[5].Value = "GS1 Expanded";
                        break;
                case Barcode.PacketTypes.GS1_Stacked_Expanded:
                        MainDataGridView.Rows[selectedRow].Cells[5].Value = "GS1 Stacked Expanded";
                    break;
            }
        }

        /// <summary>
        /// скрытие комбобоксов
        /// </summary>
        private void BarcodeControl_Resize(object sender, EventArgs e)
        {
            ItemComboBox.Visible = false;
            TemplateComboBox.Visible = false;
            PacketTypeComboBox.Visible = false;
        }

        /// <summary>
        /// обработка нажатия кнопки добавления 
        /// </summary>
        internal override void AddButton_Click(object sender, EventArgs e)
        {
            CreateButton.BackgroundImage = Resources.Add;
            CreateButton.BackColor = Color.White;
            MainForm.mainForm.Enabled = false;
            var addBarcode = new AddBarcode();

            if (addBarcode.ShowDialog() != DialogResult.OK)
            {
                MainForm.mainForm.Enabled = true;
                return;
            }
            MainForm.mainForm.Enabled = true;

            MainForm.DB.AddBarcode(addBarcode.barcode);
            source.Add(addBarcode.barcode);

            while (startIndex + elementsOnPage < source.Count)
            {
                startIndex += elementsOnPage;
            }
            FillTable();
            MainDataGridView.ClearSelection();
            MainDataGridView[1, MainDataGridView.RowCount - 1].Selected = true;
        }

        /// <summary>
        /// удаление из базы данных
        /// </summary>
        internal override void DeleteFromBD()
        {
            MainForm.DB.StartTransaction();
            foreach (var extId in CurrentExtId)
            {
                int index = source.Cast<Barcode>().ToList().FindIndex(x => x.ExtId == extId);
                if (index != -1)
                {
                    var barcode = (Barcode) source[index];
                    MainForm.DB.DeleteBarcode(barcode);
                    MainForm.DB.MarkObjectRemoval(barcode.ExtId, ObjectRemoval.Table.Barcode);
                    var docDetails = MainForm.DB.SelectDocDetails().ToList().FindAll(x => x.Barcode == barcode.Code);
                    foreach (var detail in docDetails)
                    {
                        MainForm.DB.DeleteDocDetail(detail);
                        MainForm.DB.MarkObjectRemoval(detail.ExtId, ObjectRemoval.Table.DocDetail);
                    }
                    source.RemoveAt(index);
                    string path = Path.Combine(MainForm.TemplatePreviewsPath, barcode.ExtId);
                    path = Path.ChangeExtension(path, ".jpg");
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
            }
            MainForm.DB.CommitTransaction();
        }

        /// <summary>
        /// диалоговое окно с предупреждением
        /// </summary>
        internal override bool UserAccept()
        {
            return MessageBox.Show("Вместе со Штрих-кодом будут удалены все задания на него.\r\nПродолжить удаление?", "Удаление Штрих-кода", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK;
        }

        /// <summary>
        /// событие происходящие после редактирования ячейки dataGirdView
        /// </summary>
        internal override void MainDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0  || e.RowIndex >= MainDataGridView.RowCount) // попытка клика по заголовку
                return;  
            MainForm.mainForm.Enabled = false;
            Barcode barcode = DBList.BarcodeList().Find(x => x.ExtId == MainDataGridView[0, e.RowIndex].Value.ToString());
            switch (e.ColumnIndex)
            {
                case 1:
                    if (MainDataGridView[1, e.RowIndex].Value == null || string.IsNullOrEmpty(MainDataGridView[1, e.RowIndex].Value.ToString()))
                    {
                        MainForm.mainForm.Enabled = true;
                        return;
                    }
                    if (DBList.BarcodeList().FindIndex(x => x.Code == MainDataGridView[1, e.RowIndex].Value.ToString()) != -1)
                    {
                        MainForm.mainForm.Enabled = true;
                        return;
                    }
                    var details = MainForm.DB.SelectDocDetails().ToList().FindAll(x => x.Barcode == barcode.Code);
                    foreach (var detail in details)
                    {
                        detail.Barcode = MainDataGridView[1, e.RowIndex].Value.ToString();
                        MainForm.DB.UpdateDocDetail(detail);
                    }
                   barcode.Code = MainDataGridView[1, e.RowIndex].Value.ToString();
                    break;

                case 9:
                    int printCount;
                    if (int.TryParse(Convert.ToString(MainDataGridView[e.ColumnIndex, e.RowIndex].Value), out printCount))
                        barcode.PrintCount = printCount;
                    else
                        MainDataGridView[e.ColumnIndex, e.RowIndex].Value = barcode.PrintCount.ToString(); // ячейка очищена: прежнее количество
                    break;
                default:
                    if (e.ColumnIndex > 9)
                    {
                        var str = MainDataGridView[e.ColumnIndex,e.RowIndex].Value != null
                            ? MainDataGridView[e.ColumnIndex, e.RowIndex].Value.ToString()
                            : null;
                        barcode.GetType().GetProperty("F" + (e.ColumnIndex - 9)).SetValue(barcode, str, null);
                    }
                    break;

            }
            MainForm.DB.UpdateBarcode(barcode);
            MainForm.mainForm.Enabled = true;
        }

        /// <summary>
        /// поиск и снятие отметки главного Штрих-кода
        /// </summary>
        private void RemoveMainBarcode(String itemId)
        {
            int index =
                DBList.BarcodeList().FindIndex(x => x.ItemId == itemId && x.MainBarcode);
            while (index != -1)
            {
                Barcode oldmain = DBList.BarcodeList()[index];

                oldmain.MainBarcode = false;
                MainForm.DB.UpdateBarcode(oldmain); // в потоке окна, до отметки в таблице: запись именно этого Штрих-кода, ошибка базы не теряется

                if (index >= startIndex && index < startIndex + elementsOnPage)
                {
                    MainDataGridView[6, index - startIndex].Value = false;
                }
                index =
                  DBList.BarcodeList().FindIndex(x => x.ItemId == itemId && x.MainBarcode);
            }
            foreach (Barcode hidden in MainForm.DB.SelectBarcodes().Where(x => x.ItemId == itemId && x.MainBarcode && DBList.BarcodeList().FindIndex(y => y.ExtId == x.ExtId) == -1)) // скрытые фильтром таблицы
            {
                hidden.MainBarcode = false;
                MainForm.DB.UpdateBarcode(hidden);
            }
        }

        /// <summary>
        /// событие печати dataGridView
        /// </summary>
        private void PrintButton_Click(object sender, EventArgs e)
        {
            PrintButton.BackgroundImage = Resources.Print;
            PrintButton.BackColor = Color.White;
            Application.DoEvents();

            MainForm.Elements_count = 0;
            MainForm.PrintType = 4;
            var printDialog = new PrintDialog {Document = MainForm.mainForm.printDocument1};
            if (printDialog.ShowDialog() == DialogResult.OK)
            {
                MainForm.mainForm.printDocument1.Print();
            }
        }

        /// <summary>
        /// сортировка для заполнения dataGridView
        /// </summary>
        internal override void SortList(int columnIndex, bool smallerFirst)
        {
            if (DBList.BarcodeList() == null)
                return;
            try
            {
                List<Barcode> sortbarcode = new List<Barcode>();
                switch (columnIndex)
                {
                    case 1:
                        sortbarcode = smallerFirst ? DBList.BarcodeList().OrderBy(x => x.Code).ToList() : DBList.BarcodeList().OrderByDescending(x => x.Code).ToList();
                        break;
                    case 2:
                        var tempItems = DBList.ItemList().Where(i => i != null).ToList();
                        var tempBarcodes = DBList.BarcodeList().Where(b => b != null).ToList();
                        sortbarcode = smallerFirst ? tempBarcodes.OrderBy(b => tempItems.Find(i => i.ExtId == b.ItemId)?.PrinterName).ToList() : tempBarcodes.OrderByDescending(b => tempItems.Find(i => i.ExtId == b.ItemId)?.PrinterName).ToList();
                        break;
                    case 3:
                        var tempTemplates = DBList.TemplateList().Where(i => i != null).ToList();
                        sortbarcode = smallerFirst ? DBList.BarcodeList().OrderBy(b => tempTemplates.Find(t => t.ExtId == b.IdTemplate)?.Name).ToList() : DBList.BarcodeList().OrderByDescending(b => tempTemplates.Find(t => t.ExtId == b.IdTemplate)?.Name).ToList();
                        break;
                    case 4:
                        if (!DBList.BarcodeList()[0].Packet)
                        {
                            sortbarcode.AddRange(DBList.BarcodeList().FindAll(x => x.Packet));
                            sortbarcode.AddRange(DBList.BarcodeList().FindAll(x => !x.Packet));
                        }
                        else
                        {
                            sortbarcode.AddRange(DBList.BarcodeList().FindAll(x => !x.Packet));
                            sortbarcode.AddRange(DBList.BarcodeList().FindAll(x => x.Packet));
                        }
                        break;
                    case 6:
                        if (!DBList.BarcodeList()[0].MainBarcode)
                        {
                            sortbarcode.AddRange(DBList.BarcodeList().FindAll(x => x.MainBarcode));
                            sortbarcode.AddRange(DBList.BarcodeList().FindAll(x => !x.MainBarcode));
                        }
                        else
                        {
                            sortbarcode.AddRange(DBList.BarcodeList().FindAll(x => !x.MainBarcode));
                            sortbarcode.AddRange(DBList.BarcodeList().FindAll(x => x.MainBarcode));
                        }
                        break;
                    case 5:
                        sortbarcode = smallerFirst ? DBList.BarcodeList().OrderBy(x => x.PacketType).ToList() : DBList.BarcodeList().OrderByDescending(x => x.PacketType).ToList();
                        break;
                    case 7:
                        sortbarcode = DBList.BarcodeList();
                        break;
                    case 8:
                        sortbarcode = DBList.BarcodeList();
                        break;
                    case 9:
                        sortbarcode = DBList.BarcodeList();
                        break;
                    default:
                        sortbarcode = smallerFirst ? DBList.BarcodeList().OrderBy(x => x.GetType().GetProperty("F" + (columnIndex - 9)).GetValue(x, null)).ToList() : DBList.BarcodeList().OrderByDescending(x => x.GetType().GetProperty("F" + (columnIndex - 9)).GetValue(x, null)).ToList();
                        break;
                }
                source.Clear();
                foreach (var val in sortbarcode)
                {
                    source.Add(val);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Failed to sort:\n{0}\nDescription:\n{1}", e.Message, e.StackTrace), "BravaTro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }           
        }

        private void Button_MouseDown(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            if (!button.Enabled)
                return;
            button.BackColor = Color.DodgerBlue;
            switch (button.Name)
            {
                case "PrintButton":
                    button.BackgroundImage = Resources.PrintInvert;
                    break;
            }
        }

        private void Button_MouseUp(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            if (!button.Enabled)
                return;

            switch (button.Name)
            {
                case "PrintButton":
                    button.BackgroundImage = Resources.Print;
                    break;
            }
            button.BackColor = Color.White;
        }

        private void ItemFilterComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
             Init();
        }

       private void TemplateFilterComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Init();
        }
        
        /// <summary>
        /// обработка клика по кнопке поиска
        /// </summary>
        private void SearchButton_Click(object sender, EventArgs e)
        {
            Search();
        }

        /// <summary>
        /// обработка клика по кнопке очистки результатов
        /// </summary>
        private void ClearSearchResultsButton_Click(object sender, EventArgs e)
        {
            ClearSearchResult();
        }

        /// <summary>
        /// поиск в dataGridView
        /// </summary>
        private void Search()
        {
            ClearSearchResult();
            var query = SearchTextBox.Text;
            if (string.IsNullOrEmpty(query))
            {
                return;
            }
            var searchItems = DBList.ItemList().Where(item => item.PrinterName.IndexOf(query, StringComparison.CurrentCultureIgnoreCase) >= 0);
            var bars = DBList.BarcodeList();
            var resultBars = new List<Barcode>();
            foreach (var searchItem in searchItems)
            {
                string itemId = searchItem.ExtId;
                var barFind = bars.Where(barcode => barcode.ItemId == itemId);
                resultBars.AddRange(barFind);
            }

            source.Clear();
            source.AddRange(resultBars);
            FillTable();
        }

        /// <summary>
        /// очистка результатов поиска
        /// </summary>
        private void ClearSearchResult()
        {
            if (!string.IsNullOrEmpty(SearchTextBox.Text))
                Init();
        }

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
    }
}
