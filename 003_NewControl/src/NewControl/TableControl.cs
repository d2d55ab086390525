using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NewControl
{
    /// <summary>
    /// Основа табличных контролов: таблица с постраничным выводом списка source,
    /// в нулевом (скрытом) столбце таблицы хранится ExtId записи,
    /// кнопки добавления/удаления, сортировка по щелчку на заголовке столбца
    /// </summary>
    public abstract class TableControl : UserControl
    {
        /// <summary>
        /// Записи, отображаемые в таблице
        /// </summary>
        public List<object> source = new List<object>();

        /// <summary>
        /// ExtId выделенных записей
        /// </summary>
        public List<string> CurrentExtId = new List<string>();

        protected int startIndex;          // индекс первой записи текущей страницы
        protected int elementsOnPage = 50; // записей на странице

        private int _sortColumn = -1;
        private bool _smallerFirst;

        protected DataGridView MainDataGridView;
        protected Button CreateButton;
        protected Button DeleteButton;
        protected Button ToBeginButton;
        protected Button OneLessButton;
        protected Button OneMoreButton;
        protected Button ToEndButton;
        protected MaskedTextBox PageMaskedTextBox;
        protected Label ElementsStatisticLabel;
        protected Label label1;
        protected Label label2;
        protected ComboBox ElementsOnpageComboBox1;
        protected TextBox CellTextEdit;
        protected ToolTip toolTip1;
        private IContainer components;

        protected TableControl()
        {
            InitializeComponent();
        }

        #region Переопределяемые действия

        /// <summary>Добавление столбцов таблицы (после нулевого столбца ExtId)</summary>
        internal abstract void SetColumns();

        /// <summary>Заполнение строк таблицы записями source с startIndex до endIndex</summary>
        internal abstract void FillTableFromSource(int endIndex);

        /// <summary>Доступность кнопок в зависимости от выделения</summary>
        internal abstract void SetElementsEnable();

        /// <summary>Создание новой записи</summary>
        internal abstract void AddButton_Click(object sender, EventArgs e);

        /// <summary>Удаление выделенных записей (CurrentExtId) из базы и из source</summary>
        internal abstract void DeleteFromBD();

        /// <summary>Подтверждение удаления пользователем</summary>
        internal abstract bool UserAccept();

        /// <summary>Запись изменённого значения ячейки в базу</summary>
        internal virtual void MainDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>Сортировка source по столбцу</summary>
        internal abstract void SortList(int columnIndex, bool smallerFirst);

        #endregion

        /// <summary>
        /// Вывод текущей страницы source в таблицу
        /// </summary>
        public void FillTable()
        {
            MainDataGridView.CellValueChanged -= OnCellValueChanged;
            if (MainDataGridView.ColumnCount == 0)
            {
                MainDataGridView.Columns.Add("0", "ExtId");
                MainDataGridView.Columns[0].Visible = false;
                SetColumns();
                foreach (DataGridViewColumn column in MainDataGridView.Columns)
                    column.SortMode = DataGridViewColumnSortMode.Programmatic;
            }
            MainDataGridView.Rows.Clear();

            if (startIndex >= source.Count)
                startIndex = source.Count == 0 ? 0 : (source.Count - 1) / elementsOnPage * elementsOnPage;
            if (startIndex < 0)
                startIndex = 0;
            var endIndex = Math.Min(startIndex + elementsOnPage, source.Count);
            FillTableFromSource(endIndex);

            var pages = Math.Max(1, (source.Count + elementsOnPage - 1) / elementsOnPage);
            PageMaskedTextBox.Text = (startIndex / elementsOnPage + 1).ToString();
            ElementsStatisticLabel.Text = string.Format("Записи {0}-{1} из {2}, страниц: {3}",
                                                        source.Count == 0 ? 0 : startIndex + 1, endIndex, source.Count, pages);
            MainDataGridView.CellValueChanged += OnCellValueChanged;
            UpdateCurrentExtId();
        }

        /// <summary>
        /// Показ поля редактирования текста текущей ячейки над таблицей
        /// </summary>
        protected void ShowCellEditTextbox()
        {
            CellTextEdit.Location = new Point(MainDataGridView.Left, MainDataGridView.Top - 25);
            CellTextEdit.Width = MainDataGridView.Width - 190;
            CellTextEdit.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            MainDataGridView.Height -= 25;
            CellTextEdit.Visible = true;
            MainDataGridView.CurrentCellChanged += (sender, e) =>
                {
                    var cell = MainDataGridView.CurrentCell;
                    CellTextEdit.Text = cell == null || cell.Value == null ? "" : cell.Value.ToString();
                    CellTextEdit.ReadOnly = cell == null || cell.ReadOnly;
                };
        }

        private void CellTextEdit_KeyDown(object sender, KeyEventArgs e)
        {
            var cell = MainDataGridView.CurrentCell;
            if (e.KeyCode != Keys.Enter || cell == null || cell.ReadOnly)
                return;
            cell.Value = CellTextEdit.Text;
            e.SuppressKeyPress = true;
        }

        private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            MainDataGridView_CellValueChanged(sender, e);
        }

        private void UpdateCurrentExtId()
        {
            CurrentExtId = MainDataGridView.SelectedCells.Cast<DataGridViewCell>()
                .Select(x => x.RowIndex).Distinct().OrderBy(x => x)
                .Select(x => MainDataGridView[0, x].Value == null ? "" : MainDataGridView[0, x].Value.ToString())
                .ToList();
            SetElementsEnable();
        }

        private void MainDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            UpdateCurrentExtId();
        }

        private void MainDataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex < 1)
                return;
            _smallerFirst = _sortColumn != e.ColumnIndex || !_smallerFirst;
            _sortColumn = e.ColumnIndex;
            MainDataGridView.EndEdit();
            SortList(e.ColumnIndex, _smallerFirst);
            startIndex = 0;
            FillTable();
            foreach (DataGridViewColumn column in MainDataGridView.Columns)
                column.HeaderCell.SortGlyphDirection = SortOrder.None;
            MainDataGridView.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = _smallerFirst ? SortOrder.Ascending : SortOrder.Descending;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            AddButton_Click(sender, e);
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            DeleteButton.BackgroundImage = Properties.Resources.Delete;
            DeleteButton.BackColor = Color.White;
            if (CurrentExtId.Count == 0 || !UserAccept())
                return;
            DeleteFromBD();
            FillTable();
        }

        private void Button_MouseDown(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            if (button == null || !button.Enabled)
                return;
            button.BackColor = Color.DodgerBlue;
            button.BackgroundImage = button == CreateButton ? Properties.Resources.AddInvert : Properties.Resources.DeleteInvert;
        }

        private void Button_MouseUp(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            if (button == null || !button.Enabled)
                return;
            button.BackColor = Color.White;
            button.BackgroundImage = button == CreateButton ? Properties.Resources.Add : Properties.Resources.Delete;
        }

        #region Страницы

        private void ToBeginButton_Click(object sender, EventArgs e)
        {
            startIndex = 0;
            FillTable();
        }

        private void OneLessButton_Click(object sender, EventArgs e)
        {
            startIndex = Math.Max(0, startIndex - elementsOnPage);
            FillTable();
        }

        private void OneMoreButton_Click(object sender, EventArgs e)
        {
            if (startIndex + elementsOnPage < source.Count)
                startIndex += elementsOnPage;
            FillTable();
        }

        private void ToEndButton_Click(object sender, EventArgs e)
        {
            startIndex = int.MaxValue;
            FillTable();
        }

        private void PageMaskedTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
                return;
            int page;
            if (int.TryParse(PageMaskedTextBox.Text.Trim(), out page) && page > 0)
                startIndex = (page - 1) * elementsOnPage;
            FillTable();
            e.SuppressKeyPress = true;
        }

        private void ElementsOnpageComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            elementsOnPage = Convert.ToInt32(ElementsOnpageComboBox1.SelectedItem);
            startIndex = 0;
            if (MainDataGridView.ColumnCount > 0)
                FillTable();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            MainDataGridView = new DataGridView();
            CreateButton = new Button();
            DeleteButton = new Button();
            ToBeginButton = new Button();
            OneLessButton = new Button();
            OneMoreButton = new Button();
            ToEndButton = new Button();
            PageMaskedTextBox = new MaskedTextBox();
            ElementsStatisticLabel = new Label();
            label1 = new Label();
            label2 = new Label();
            ElementsOnpageComboBox1 = new ComboBox();
            CellTextEdit = new TextBox();
            toolTip1 = new ToolTip(components);
            ((ISupportInitialize)MainDataGridView).BeginInit();
            SuspendLayout();
            //
            // MainDataGridView
            //
            MainDataGridView.AllowUserToAddRows = false;
            MainDataGridView.AllowUserToDeleteRows = false;
            MainDataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            MainDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            MainDataGridView.BackgroundColor = Color.White;
            MainDataGridView.BorderStyle = BorderStyle.None;
            MainDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            MainDataGridView.Location = new Point(6, 52);
            MainDataGridView.Name = "MainDataGridView";
            MainDataGridView.RowHeadersVisible = false;
            MainDataGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
            MainDataGridView.Size = new Size(1012, 488);
            MainDataGridView.TabIndex = 0;
            MainDataGridView.SelectionChanged += MainDataGridView_SelectionChanged;
            MainDataGridView.ColumnHeaderMouseClick += MainDataGridView_ColumnHeaderMouseClick;
            //
            // CreateButton, DeleteButton
            //
            SetImageButton(CreateButton, "CreateButton", 6, Properties.Resources.Add);
            SetImageButton(DeleteButton, "DeleteButton", 49, Properties.Resources.Delete);
            CreateButton.Click += CreateButton_Click;
            DeleteButton.Click += DeleteButton_Click;
            //
            // кнопки страниц
            //
            SetPageButton(ToBeginButton, "ToBeginButton", "<<", 848, ToBeginButton_Click);
            SetPageButton(OneLessButton, "OneLessButton", "<", 880, OneLessButton_Click);
            SetPageButton(OneMoreButton, "OneMoreButton", ">", 963, OneMoreButton_Click);
            SetPageButton(ToEndButton, "ToEndButton", ">>", 992, ToEndButton_Click);
            //
            // PageMaskedTextBox
            //
            PageMaskedTextBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            PageMaskedTextBox.Location = new Point(912, 546);
            PageMaskedTextBox.Mask = "99999";
            PageMaskedTextBox.Name = "PageMaskedTextBox";
            PageMaskedTextBox.PromptChar = ' ';
            PageMaskedTextBox.Size = new Size(48, 20);
            PageMaskedTextBox.TextAlign = HorizontalAlignment.Center;
            PageMaskedTextBox.KeyDown += PageMaskedTextBox_KeyDown;
            toolTip1.SetToolTip(PageMaskedTextBox, "Номер страницы (Enter - перейти)");
            //
            // ElementsStatisticLabel
            //
            ElementsStatisticLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            ElementsStatisticLabel.AutoSize = true;
            ElementsStatisticLabel.ForeColor = Color.DodgerBlue;
            ElementsStatisticLabel.Location = new Point(2, 551);
            ElementsStatisticLabel.Name = "ElementsStatisticLabel";
            //
            // label1, ElementsOnpageComboBox1, label2
            //
            label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            label1.AutoSize = true;
            label1.ForeColor = Color.DodgerBlue;
            label1.Location = new Point(590, 551);
            label1.Name = "label1";
            label1.Text = "Показывать по";
            ElementsOnpageComboBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ElementsOnpageComboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            ElementsOnpageComboBox1.Items.AddRange(new object[] { "25", "50", "100", "500" });
            ElementsOnpageComboBox1.Location = new Point(683, 546);
            ElementsOnpageComboBox1.Name = "ElementsOnpageComboBox1";
            ElementsOnpageComboBox1.Size = new Size(60, 21);
            ElementsOnpageComboBox1.SelectedIndex = 1;
            ElementsOnpageComboBox1.SelectedIndexChanged += ElementsOnpageComboBox1_SelectedIndexChanged;
            label2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            label2.AutoSize = true;
            label2.ForeColor = Color.DodgerBlue;
            label2.Location = new Point(748, 551);
            label2.Name = "label2";
            label2.Text = "записей";
            //
            // CellTextEdit
            //
            CellTextEdit.Location = new Point(6, 520);
            CellTextEdit.Name = "CellTextEdit";
            CellTextEdit.Size = new Size(800, 20);
            CellTextEdit.Visible = false;
            CellTextEdit.KeyDown += CellTextEdit_KeyDown;
            toolTip1.SetToolTip(CellTextEdit, "Значение выбранной ячейки (Enter - записать)");
            //
            // TableControl
            //
            BackColor = Color.White;
            Controls.Add(MainDataGridView);
            Controls.Add(CreateButton);
            Controls.Add(DeleteButton);
            Controls.Add(CellTextEdit);
            Controls.Add(ElementsStatisticLabel);
            Controls.Add(label1);
            Controls.Add(ElementsOnpageComboBox1);
            Controls.Add(label2);
            Controls.Add(ToBeginButton);
            Controls.Add(OneLessButton);
            Controls.Add(PageMaskedTextBox);
            Controls.Add(OneMoreButton);
            Controls.Add(ToEndButton);
            Name = "TableControl";
            Size = new Size(1024, 575);
            ((ISupportInitialize)MainDataGridView).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private void SetImageButton(Button button, string name, int left, Image image)
        {
            button.BackgroundImage = image;
            button.BackgroundImageLayout = ImageLayout.Zoom;
            button.FlatStyle = FlatStyle.Flat;
            button.ForeColor = Color.DodgerBlue;
            button.Location = new Point(left, 6);
            button.Name = name;
            button.Size = new Size(40, 40);
            button.TabStop = false;
            button.UseVisualStyleBackColor = true;
            button.MouseDown += Button_MouseDown;
            button.MouseUp += Button_MouseUp;
        }

        private static void SetPageButton(Button button, string name, string text, int left, EventHandler click)
        {
            button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderSize = 0;
            button.ForeColor = Color.DodgerBlue;
            button.Location = new Point(left, 546);
            button.Name = name;
            button.Size = new Size(28, 23);
            button.TabStop = false;
            button.Text = text;
            button.Click += click;
        }
    }
}
