/*
 * A settings tab built on TableControl that lists the enabled user-defined fields, lets the user
 * add, rename and disable them, switches the app between one common SQLite database and a
 * per-device one, and starts import and export. Init pulls the fields from MainForm.DB into the
 * inherited source list, grouped by table, and FillTableFromSource writes the current page into
 * the grid. A row is identified by its number in column 0 and its Russian table caption in column
 * 1, so the captions written in FillTableFromSource must match those parsed back in DeleteFromBD
 * and MainDataGridView_CellValueChanged. Which database is active is held in MainForm.useCommonDB
 * and mirrored by the panel colors, which SwitchButton_Click reads back as its toggle state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NewControl.AddForms;
using NewControl.Properties;
using NewControl.Utils;
using ValroDor;
using Path = System.IO.Path;

namespace NewControl.MainControls
{
    public class SettingsControl : TableControl
    {
        /// <summary>
        /// Created once in the constructor and shared by the import and export button handlers.
        /// </summary>
        public ImportExport _importExport;

        private System.ComponentModel.IContainer components = null;
        private Panel LocalDBPanel;
        private Label LocalDBLabel;
        private Panel CommonDBPanel;
        private Label CommonDBLabel;
        private Button SwitchButton;
        private Button ImportButton;
        private Button ExportButton;

        public SettingsControl()
        {
            InitializeComponent();

            // The DodgerBlue panel marks the active database; these colors are also the toggle
            // state, because SwitchButton_Click decides its direction from LocalDBPanel.BackColor.
            if (MainForm.useCommonDB)
            {
                CommonDBLabel.BackColor = System.Drawing.Color.DodgerBlue;
                CommonDBLabel.ForeColor = System.Drawing.Color.White;
                CommonDBPanel.BackColor = System.Drawing.Color.DodgerBlue;
                LocalDBPanel.BackColor = System.Drawing.Color.White;
                LocalDBLabel.BackColor = System.Drawing.Color.White;
                LocalDBLabel.ForeColor = System.Drawing.Color.DodgerBlue;
                SwitchButton.BackgroundImage = new System.Drawing.Bitmap(Properties.Resources.SwitchLeft);
            }
            else
            {
                CommonDBLabel.BackColor = System.Drawing.Color.White;
                CommonDBLabel.ForeColor = System.Drawing.Color.DodgerBlue;
                CommonDBPanel.BackColor = System.Drawing.Color.White;
                LocalDBPanel.BackColor = System.Drawing.Color.DodgerBlue;
                LocalDBLabel.BackColor = System.Drawing.Color.DodgerBlue;
                LocalDBLabel.ForeColor = System.Drawing.Color.White;
                SwitchButton.BackgroundImage = new System.Drawing.Bitmap(Properties.Resources.SwitchRight);
            }

            Init();
            MainDataGridView.CellValidating += MainDataGridViewOnCellValidating;
            toolTip1.SetToolTip(CreateButton, "Добавить пользовательское поле");
            toolTip1.SetToolTip(DeleteButton, "Удалить пользовательское поле");
            toolTip1.SetToolTip(ImportButton, "Импортировать данные из файла");
            toolTip1.SetToolTip(ExportButton, "Экспортировать данные в файл");
            _importExport = new ImportExport();
        }

        /// <summary>
        /// Source items from startIndex up to endIndex go to grid rows starting at 0; with
        /// startIndex 20 and endIndex 25, source[20..24] fill rows 0 to 4. The cast assumes source
        /// holds only UserFieldDescription items, and a table value outside the four cases leaves
        /// the caption cell empty.
        /// </summary>
        internal override void FillTableFromSource(int endIndex)
        {
            for (int i = startIndex; i < endIndex; i++)
            {
                var element = (UserFieldDescription)source[i];
                MainDataGridView.Rows.Add();

                MainDataGridView.Rows[i - startIndex].Cells[0].Value = element.Number;
                switch (element.CurrentTable)
                {
                    case UserFieldDescription.Table.Barcode:
                        MainDataGridView.Rows[i - startIndex].Cells[1].Value = "Штрих-коды";
                        break;
                    case UserFieldDescription.Table.Product:
                        MainDataGridView.Rows[i - startIndex].Cells[1].Value = "Номенклатура";
                        break;
                    case UserFieldDescription.Table.Operations:
                        MainDataGridView.Rows[i - startIndex].Cells[1].Value = "Журнал";
                        break;
                    case UserFieldDescription.Table.Document:
                        MainDataGridView.Rows[i - startIndex].Cells[1].Value = "Документы";
                        break;
                }
                MainDataGridView.Rows[i - startIndex].Cells[2].Value = element.Name;
            }
        }

        /// <summary>
        /// The caption column is read-only because its text is parsed back into a table value when
        /// rows are renamed or deleted; the name column is left editable here.
        /// </summary>
        internal override void SetColumns()
        {
            MainDataGridView.Columns.Add("1", "Таблица");
            MainDataGridView.Columns[1].ReadOnly = true;
            MainDataGridView.Columns.Add("2", "Название");
        }

        private void UserControl_Load(object sender, EventArgs e)
        {
        }

        //Инициализация таблицы
        public void Init()
        {
            // Resets paging to the first page before source is rebuilt.
            startIndex = 0;
            source.Clear();

            // Each of the four queries keeps only enabled fields of one table, so source is
            // grouped as Document, Operations, Barcode, Product; fields disabled by DeleteFromBD
            // drop out here.
            foreach (var value in MainForm.DB.SelectUserFields().ToList()
                .FindAll(x => x.CurrentTable == UserFieldDescription.Table.Document && x.Enable == true))
            {
                source.Add(value);
            }

            foreach (var value in MainForm.DB.SelectUserFields().ToList()
                .FindAll(x => x.CurrentTable == UserFieldDescription.Table.Operations && x.Enable == true))
            {
                source.Add(value);
            }

            foreach (var value in MainForm.DB.SelectUserFields().ToList()
                .FindAll(x => x.CurrentTable == UserFieldDescription.Table.Barcode && x.Enable == true))
            {
                source.Add(value);
            }

            foreach (var value in MainForm.DB.SelectUserFields().ToList()
                .FindAll(x => x.CurrentTable == UserFieldDescription.Table.Product && x.Enable == true))
            {
                source.Add(value);
            }

            FillTable();
        }

        //проверка данных на валидность
        private void MainDataGridViewOnCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {                                         
            // Check if the new value for the cell is correct
            if (e.ColumnIndex != 2)
                return;
            // Ignores events for rows outside the grid.
            if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount)
                return;
            // An empty name is rejected and e.Cancel keeps the edit open; a name made only of
            // spaces still passes.
            if (string.IsNullOrEmpty(e.FormattedValue.ToString()))
            {
                MessageBox.Show("Заполните имя поля!");
                e.Cancel = true;
            }
        }

        //Создание новой элемента
        internal override void AddButton_Click(object sender, EventArgs e)
        {
            CreateButton.BackgroundImage = Properties.Resources.Add;
            CreateButton.BackColor = System.Drawing.Color.White;

            // The main form is disabled while the dialog is open and re-enabled on both the cancel
            // and the OK path.
            MainForm.mainForm.Enabled = false;
            AddUserField addUserField = new AddUserField();
            if (addUserField.ShowDialog() != DialogResult.OK)
            {
                MainForm.mainForm.Enabled = true;
                return;
            }
            MainForm.mainForm.Enabled = true;

            source.Add(addUserField.newUserField);

            // Moves startIndex to the last page so the new item is shown; with elementsOnPage 10
            // and 23 items, startIndex goes from 0 to 10 to 20 and stops, since 30 is not below
            // 23.
            while (startIndex + elementsOnPage < source.Count)
            {
                startIndex += elementsOnPage;
            }
            FillTable();

            MainDataGridView.ClearSelection();
            // Selects the caption cell of the last row, which holds the new item once the last
            // page is displayed.
            MainDataGridView[1, MainDataGridView.RowCount - 1].Selected = true;
        }

        //Удаление элемента
        internal override void DeleteFromBD()
        {
            // Loops over selected cells, not rows, so one row can come up more than once; after
            // its item is removed from source, the lookup returns -1 and the loop skips it.
            for (int i = 0; i < MainDataGridView.SelectedCells.Count; i++)
            {
                var table = MainDataGridView[1, MainDataGridView.SelectedCells[i].RowIndex].Value.ToString();

                // Barcode is the default, covering the "Штрих-коды" caption and any caption not
                // matched below.
                UserFieldDescription.Table currentTable = UserFieldDescription.Table.Barcode;
                switch (table.ToUpper())
                {
                    case "НОМЕНКЛАТУРА":
                        currentTable = UserFieldDescription.Table.Product;
                        break;
                    case "ЖУРНАЛ":
                        currentTable = UserFieldDescription.Table.Operations;
                        break;
                    case "ДОКУМЕНТЫ":
                        currentTable = UserFieldDescription.Table.Document;
                        break;
                }

                var number = Convert.ToInt32(MainDataGridView[0, MainDataGridView.SelectedCells[i].RowIndex].Value.ToString());
                // The table and number together pick the source item; the number alone is not used
                // as the key.
                int index = source.Cast<UserFieldDescription>().ToList().FindIndex(x => x.CurrentTable == currentTable && x.Number == number);

                if (index == -1)
                    continue;

                var item = (UserFieldDescription)source[index];
                // The field is only disabled and saved, not deleted, so Init's Enable filter hides
                // it from then on.
                item.Enable = false;
                MainForm.DB.UpdateUserField(item);
                source.RemoveAt(index);
            }
        }

        internal override bool UserAccept()
        {
            return true;
        }

        //Обновление в базе измененного элемента
        internal override void MainDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Check if the new value for the cell is correct
            if (e.ColumnIndex != 2)
                return;
            if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount)
                return;
            // Ignores a change that leaves the cell null.
            if (MainDataGridView[e.ColumnIndex, e.RowIndex].Value == null)
                return; 

            var table = MainDataGridView[1, e.RowIndex].Value.ToString();

            UserFieldDescription.Table currentTable = UserFieldDescription.Table.Barcode;
            switch (table.ToUpper())
            {
                case "НОМЕНКЛАТУРА":
                    currentTable = UserFieldDescription.Table.Product;
                    break;
                case "ЖУРНАЛ":
                    currentTable = UserFieldDescription.Table.Operations;
                    break;
                case "ДОКУМЕНТЫ":
                    currentTable = UserFieldDescription.Table.Document;
                    break;
            }

            var number = Convert.ToInt32(MainDataGridView[0, e.RowIndex].Value.ToString());

            // Finds the field in DBList.UserFieldList by the same table and number key used for
            // deletion, then stores the edited name from column 2.
            var field = DBList.UserFieldList().Find(
                x => x.CurrentTable == currentTable && x.Number == number);

            field.Name = MainDataGridView[2, e.RowIndex].Value.ToString();

            MainForm.DB.UpdateUserField(field);
        }

        //Метод в котором можно писать запрет на ввод на конкретных ячейках
        internal override void SetElementsEnable()
        {
        }

        private void SwitchButton_Click(object sender, EventArgs e)
        {
            // The direction comes from the current panel color rather than from
            // MainForm.useCommonDB.
            if (LocalDBPanel.BackColor == System.Drawing.Color.DodgerBlue)
            {
                CommonDBLabel.BackColor = System.Drawing.Color.DodgerBlue;
                CommonDBLabel.ForeColor = System.Drawing.Color.White;
                CommonDBPanel.BackColor = System.Drawing.Color.DodgerBlue;
                LocalDBPanel.BackColor = System.Drawing.Color.White;
                LocalDBLabel.BackColor = System.Drawing.Color.White;
                LocalDBLabel.ForeColor = System.Drawing.Color.DodgerBlue;
                SwitchButton.BackgroundImage = new System.Drawing.Bitmap(Properties.Resources.SwitchLeft);
                // Lets the new colors and switch image paint before SetCurrentDb runs.
                Application.DoEvents();

                MainForm.useCommonDB = true;
                // The common database is the file sw_database.sqlite in MainForm.AppDataPath.
                MainForm.SetCurrentDb(Path.Combine(MainForm.AppDataPath, "sw_database.sqlite"));
            }
            else
            {
                CommonDBLabel.BackColor = System.Drawing.Color.White;
                CommonDBLabel.ForeColor = System.Drawing.Color.DodgerBlue;
                CommonDBPanel.BackColor = System.Drawing.Color.White;
                LocalDBPanel.BackColor = System.Drawing.Color.DodgerBlue;
                LocalDBLabel.BackColor = System.Drawing.Color.DodgerBlue;
                LocalDBLabel.ForeColor = System.Drawing.Color.White;
                SwitchButton.BackgroundImage = new System.Drawing.Bitmap(Properties.Resources.SwitchRight);
                Application.DoEvents();

                MainForm.useCommonDB = false;
                // Falls back to empty.sqlite when there is no status list or the entry for the
                // selected device has no ID; the combo box's SelectedIndex is used directly as an
                // index into StatusList.
                if (DBList.StatusList() == null || 
                    DBList.StatusList().Count == 0 || 
                    string.IsNullOrEmpty(DBList.StatusList()[MainForm.dbControl.DeviceComboBox.SelectedIndex].ID))
                {
                    MainForm.SetCurrentDb(Path.Combine(MainForm.AppDataPath, Path.ChangeExtension("empty", "sqlite")));
                    return;
                }
                // The device ID becomes the file name; an ID of "ABC" gives ABC.sqlite inside
                // AppDataPath.
                var baseName = DBList.StatusList()[MainForm.dbControl.DeviceComboBox.SelectedIndex].ID;
                baseName = Path.Combine(MainForm.AppDataPath, Path.ChangeExtension(baseName, "sqlite"));

                MainForm.SetCurrentDb(baseName);
            }
        }

        /// <summary>
        /// Builds the sorted list from DBList.UserFieldList, not from the current source, and
        /// replaces source with it. A table sort orders by the enum value, not by the caption text.
        /// Any column other than 1 or 2 leaves sortedList empty, which clears source.
        /// </summary>
        internal override void SortList(int columnIndex, bool smallerFirst)
        {
            if (DBList.UserFieldList() == null)
                return;

            List<UserFieldDescription> sortedList = new List<UserFieldDescription>();
            switch (columnIndex)
            {
                case 1:
                    sortedList = smallerFirst ? 
                        DBList.UserFieldList().OrderBy(x => x.CurrentTable).ToList() : 
                        DBList.UserFieldList().OrderByDescending(x => x.CurrentTable).ToList();
                    break;
                case 2:
                    sortedList = smallerFirst ? 
                        DBList.UserFieldList().OrderBy(x => x.Name).ToList() : 
                        DBList.UserFieldList().OrderByDescending(x => x.Name).ToList();
                    break;
            }

            source.Clear();
            foreach (var element in sortedList)
            {
                source.Add(element);
            }
        }

        /// <summary>
        /// Resets the import button's image and color, then lets the UI repaint before Import runs.
        /// </summary>
        private void ImportButton_Click(object sender, EventArgs e)
        {
            ImportButton.BackgroundImage = Properties.Resources.LoadItem;
            ImportButton.BackColor = System.Drawing.Color.White;
            Application.DoEvents();

            _importExport.Import();
        }

        /// <summary>
        /// Repaints the UI before Export runs.
        /// </summary>
        private void ExportButton_Click(object sender, EventArgs e)
        {
            ImportButton.BackgroundImage = Properties.Resources.LoadItem;
            ImportButton.BackColor = System.Drawing.Color.White;
            Application.DoEvents();

            _importExport.Export();
        }

        /// <summary>
        /// Disposes the designer components container when disposing managed resources, then lets
        /// the base class finish.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the switch panels, the switch button and the import and export buttons. It also
        /// restyles the inherited create and delete buttons. Each SetChildIndex call with 0 moves a
        /// control to the front of the z-order, so the export button ends up frontmost.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsControl));
            this.LocalDBPanel = new System.Windows.Forms.Panel();
            this.LocalDBLabel = new System.Windows.Forms.Label();
            this.CommonDBPanel = new System.Windows.Forms.Panel();
            this.CommonDBLabel = new System.Windows.Forms.Label();
            this.SwitchButton = new System.Windows.Forms.Button();
            this.ImportButton = new System.Windows.Forms.Button();
            this.ExportButton = new System.Windows.Forms.Button();
            this.LocalDBPanel.SuspendLayout();
            this.CommonDBPanel.SuspendLayout();
            this.SuspendLayout();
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
            // LocalDBPanel
            // 
            this.LocalDBPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.LocalDBPanel.BackColor = System.Drawing.Color.White;
            this.LocalDBPanel.Controls.Add(this.LocalDBLabel);
            this.LocalDBPanel.Location = new System.Drawing.Point(591, 12);
            this.LocalDBPanel.Name = "LocalDBPanel";
            this.LocalDBPanel.Size = new System.Drawing.Size(130, 27);
            this.LocalDBPanel.TabIndex = 41;
            // 
            // LocalDBLabel
            // 
            this.LocalDBLabel.AutoSize = true;
            this.LocalDBLabel.BackColor = System.Drawing.Color.White;
            this.LocalDBLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            this.LocalDBLabel.ForeColor = System.Drawing.Color.DodgerBlue;
            this.LocalDBLabel.Location = new System.Drawing.Point(7, 3);
            this.LocalDBLabel.Name = "LocalDBLabel";
            this.LocalDBLabel.Size = new System.Drawing.Size(116, 21);
            this.LocalDBLabel.TabIndex = 41;
            this.LocalDBLabel.Text = "Локальная БД";
            this.LocalDBLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // CommonDBPanel
            // 
            this.CommonDBPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.CommonDBPanel.BackColor = System.Drawing.Color.DodgerBlue;
            this.CommonDBPanel.Controls.Add(this.CommonDBLabel);
            this.CommonDBPanel.Location = new System.Drawing.Point(395, 12);
            this.CommonDBPanel.Name = "CommonDBPanel";
            this.CommonDBPanel.Size = new System.Drawing.Size(130, 27);
            this.CommonDBPanel.TabIndex = 42;
            // 
            // CommonDBLabel
            // 
            this.CommonDBLabel.AutoSize = true;
            this.CommonDBLabel.BackColor = System.Drawing.Color.DodgerBlue;
            this.CommonDBLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            this.CommonDBLabel.ForeColor = System.Drawing.Color.White;
            this.CommonDBLabel.Location = new System.Drawing.Point(21, 3);
            this.CommonDBLabel.Name = "CommonDBLabel";
            this.CommonDBLabel.Size = new System.Drawing.Size(88, 21);
            this.CommonDBLabel.TabIndex = 1;
            this.CommonDBLabel.Text = "Общая БД";
            this.CommonDBLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // SwitchButton
            // 
            this.SwitchButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.SwitchButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("SwitchButton.BackgroundImage")));
            this.SwitchButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.SwitchButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.SwitchButton.FlatAppearance.BorderSize = 0;
            this.SwitchButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.SwitchButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.SwitchButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.SwitchButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SwitchButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            this.SwitchButton.ForeColor = System.Drawing.Color.DodgerBlue;
            this.SwitchButton.Location = new System.Drawing.Point(531, 12);
            this.SwitchButton.Name = "SwitchButton";
            this.SwitchButton.Size = new System.Drawing.Size(54, 27);
            this.SwitchButton.TabIndex = 43;
            this.SwitchButton.TabStop = false;
            this.SwitchButton.UseVisualStyleBackColor = true;
            this.SwitchButton.Click += new System.EventHandler(this.SwitchButton_Click);
            // 
            // ImportButton
            // 
            this.ImportButton.BackColor = System.Drawing.Color.White;
            this.ImportButton.BackgroundImage = Properties.Resources.LoadItem;
            this.ImportButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ImportButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.ImportButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.ImportButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.DodgerBlue;
            this.ImportButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.ImportButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ImportButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            this.ImportButton.ForeColor = System.Drawing.Color.DodgerBlue;
            this.ImportButton.Location = new System.Drawing.Point(98, 3);
            this.ImportButton.Name = "ImportButton";
            this.ImportButton.Size = new System.Drawing.Size(40, 40);
            this.ImportButton.TabIndex = 44;
            this.ImportButton.TabStop = false;
            this.ImportButton.UseVisualStyleBackColor = false;
            this.ImportButton.Click += new System.EventHandler(this.ImportButton_Click);
            // 
            // ExportButton
            // 
            this.ExportButton.BackColor = System.Drawing.Color.White;
            this.ExportButton.BackgroundImage = Properties.Resources.Save;
            this.ExportButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ExportButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.ExportButton.FlatAppearance.BorderSize = 0;
            this.ExportButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.ExportButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.ExportButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.ExportButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ExportButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            this.ExportButton.ForeColor = System.Drawing.Color.DodgerBlue;
            this.ExportButton.Location = new System.Drawing.Point(144, 6);
            this.ExportButton.Name = "ExportButton";
            this.ExportButton.Size = new System.Drawing.Size(40, 40);
            this.ExportButton.TabIndex = 45;
            this.ExportButton.TabStop = false;
            this.ExportButton.UseVisualStyleBackColor = false;
            this.ExportButton.Click += new System.EventHandler(this.ExportButton_Click);
            // 
            // SettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.ExportButton);
            this.Controls.Add(this.ImportButton);
            this.Controls.Add(this.LocalDBPanel);
            this.Controls.Add(this.CommonDBPanel);
            this.Controls.Add(this.SwitchButton);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "SettingsControl";
            this.Load += new System.EventHandler(this.UserControl_Load);
            this.Controls.SetChildIndex(this.SwitchButton, 0);
            this.Controls.SetChildIndex(this.CommonDBPanel, 0);
            this.Controls.SetChildIndex(this.LocalDBPanel, 0);
            this.Controls.SetChildIndex(this.CreateButton, 0);
            this.Controls.SetChildIndex(this.DeleteButton, 0);
            this.Controls.SetChildIndex(this.ImportButton, 0);
            this.Controls.SetChildIndex(this.ExportButton, 0);
            this.LocalDBPanel.ResumeLayout(false);
            this.LocalDBPanel.PerformLayout();
            this.CommonDBPanel.ResumeLayout(false);
            this.CommonDBPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
