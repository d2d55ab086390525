/*
 * Shows the global field records in the inherited paged grid and lets the user create, edit,
 * toggle, sort and delete them, writing each change through MainForm.DB straight away. Init
 * reloads the shared source list from the database and calls the inherited FillTable, while
 * FillTableFromSource turns the part of source from startIndex onward into grid rows. Each row is
 * tied back to its record by the ExtId kept in cell 0: an edit or click looks that id up in
 * DBList.GlobalFieldList(), changes the record and calls UpdateGlobalField. New records get a
 * fresh positive numeric id, and deletes run inside one database transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NewControl
{
    public class GlobalField : TableControl
    {
        #region Events
        public GlobalField()
        {
            InitializeComponent();
            // Init runs after InitializeComponent so the grid and buttons it fills already exist.
            Init();

            MainDataGridView.CellContentClick += MainDataGridViewOnCellContentClick;

            toolTip1.SetToolTip(CreateButton, "Добавить новое поле");
            toolTip1.SetToolTip(DeleteButton, "Удалить поле");
        }

        /// <summary>
        /// Checkbox columns 4 to 6 are toggled here from the record rather than from the cell, so
        /// the stored flag is the truth and the cell is overwritten with it.
        /// </summary>
        private void MainDataGridViewOnCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks arrive with RowIndex -1 and must not reach the ExtId lookup below.
            if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount)
                return;

            if (!(e.ColumnIndex == 4 || e.ColumnIndex == 5 || e.ColumnIndex == 6))
                return;

            // Cell 0 holds the ExtId written by FillTableFromSource, so the record is found by id
            // and not by row position, which differs from the source index once paging moves
            // startIndex.
            var currentField = DBList.GlobalFieldList().Find(x => x.ExtId == MainDataGridView[0, e.RowIndex].Value.ToString());
            switch (e.ColumnIndex)
            {
                case 4:
                {
                    currentField.InputDocOpen = !currentField.InputDocOpen;
                    MainDataGridView.ClearSelection();
                    // Selecting only the clicked cell keeps the focus on the checkbox the user
                    // just toggled.
                    MainDataGridView[e.ColumnIndex, e.RowIndex].Selected = true;
                    MainDataGridView[e.ColumnIndex, e.RowIndex].Value = currentField.InputDocOpen;
                    break;
                }
                case 5:
                {
                    currentField.InputItemSet = !currentField.InputItemSet;
                    MainDataGridView.ClearSelection();
                    MainDataGridView[e.ColumnIndex, e.RowIndex].Selected = true;
                    MainDataGridView[e.ColumnIndex, e.RowIndex].Value = currentField.InputItemSet;
                    break;
                }
                case 6:
                {
                    currentField.Upload = !currentField.Upload;
                    MainDataGridView.ClearSelection();
                    MainDataGridView[e.ColumnIndex, e.RowIndex].Selected = true;
                    MainDataGridView[e.ColumnIndex, e.RowIndex].Value = currentField.Upload;
                    break;
                }
            }
            // Every toggle is saved at once, one database update per click.
            MainForm.DB.UpdateGlobalField(currentField);
        }

        private void UserControl_Load(object sender, EventArgs e)
        {
        }

        public void Init()
        {
            // Reloading always starts on the first page, whatever page was shown before.
            startIndex = 0;

            source.Clear();

            foreach (var t in MainForm.DB.SelectGlobalField())
            {
                source.Add(t);
            }
            FillTable();
        }
        #endregion

        #region Other funcks

        /// <summary>
        /// The column names "1" to "6" are the same numbers used as cell indices 1 to 6 in
        /// FillTableFromSource and in the click and edit handlers.
        /// </summary>
        internal override void SetColumns()
        {
            MainDataGridView.Columns.Add("1", "Имя поля");
            MainDataGridView.Columns.Add("2", "Клавиша ввода");
            MainDataGridView.Columns.Add("3", "Значение");
            MainDataGridView.Columns.Add(new DataGridViewCheckBoxColumn
            {
                Name = "4",
                HeaderText = "Заполнять при открытие документа",
            });

            MainDataGridView.Columns.Add(new DataGridViewCheckBoxColumn
            {
                Name = "5", 
                HeaderText = "Заполнять при выборе товара",
            });

            MainDataGridView.Columns.Add(new DataGridViewCheckBoxColumn
            {
                Name = "6",
                HeaderText = "Выгружать",
            });
        }

        /// <summary>
        /// Fills rows for source[startIndex] up to, but not including, source[endIndex], placing
        /// item i in row i - startIndex; with startIndex 20, item 23 lands in row 3.
        /// </summary>
        internal override void FillTableFromSource(int endIndex)
        {
            for (var i = startIndex; i < endIndex; ++i)
            {
                var globalField = source[i] as ValroDor.GlobalField;
                // Entries of any other type are skipped without adding a row.
                if (globalField == null)
                    continue;

                MainDataGridView.Rows.Add();

                MainDataGridView.Rows[i - startIndex].Cells[0].Value = globalField.ExtId;
                MainDataGridView.Rows[i - startIndex].Cells[1].Value = globalField.Name;
                MainDataGridView.Rows[i - startIndex].Cells[2].Value = globalField.KeyInput;
                MainDataGridView.Rows[i - startIndex].Cells[3].Value = globalField.Value;
                MainDataGridView.Rows[i - startIndex].Cells[4].Value = globalField.InputDocOpen;
                MainDataGridView.Rows[i - startIndex].Cells[5].Value = globalField.InputItemSet;
                MainDataGridView.Rows[i - startIndex].Cells[6].Value = globalField.Upload;
            }
        }

        internal override void SetElementsEnable()
        {
        }
        /// <summary>
        /// Produces a positive int whose text is not already the ExtId of any known global field.
        /// </summary>
        int GetUniqIdFromNewField()
        {
            int uniqInt = 0;

            var fields = DBList.GlobalFieldList();

            // Zero means no id yet: the loop repeats on a clash, on a negative hash, and on a hash
            // that is itself 0.
            while (uniqInt == 0)
            {
                // A GUID hash is an int, so the text always converts back, for example "-12345"
                // becomes -12345 and is then rejected as negative.
                string uniqString = Guid.NewGuid().GetHashCode().ToString();
                if (fields.Find(x => x.ExtId == uniqString) == null)
                    uniqInt = Convert.ToInt32(uniqString);

                /// Если код уже существует и отрицательный, то повторяем опять.
                if (uniqInt < 0)
                    uniqInt = 0;
            }

            return uniqInt;
        }

        internal override void AddButton_Click(object sender, EventArgs e)
        {
            // Puts back the normal look of the add button, the same colours Button_MouseUp
            // restores.
            CreateButton.BackgroundImage = NewControl.Properties.Resources.Add;
            CreateButton.BackColor = Color.White;
            
            // The default name uses the count taken before adding, so with 5 fields already listed
            // the new one is called "Поле 5".
            var globalField = new ValroDor.GlobalField
            {
                ExtId = GetUniqIdFromNewField().ToString(),
                Name = "Поле " + source.Count.ToString(),
                KeyInput = "",
                Value = "",
                InputDocOpen = false,
                InputItemSet = false,
                Upload = false
            };

            // The record goes to the database before it joins source, so the grid only shows
            // stored fields.
            MainForm.DB.AddGlobalField(globalField);

            source.Add(globalField);

            // Steps startIndex forward page by page to the page holding the new last item: with 10
            // per page and 21 items it goes 0, 10, 20 and stops.
            while (startIndex + elementsOnPage < source.Count)
                startIndex += elementsOnPage;

            FillTable();

            MainDataGridView.ClearSelection();
            // The new field is the last row of that page, and column 1 selects its name cell for
            // editing.
            MainDataGridView[1, MainDataGridView.RowCount - 1].Selected = true;
        }

        /// <summary>
        /// Deletes every id in CurrentExtId inside one transaction, committed after the loop.
        /// </summary>
        internal override void DeleteFromBD()
        {
            MainForm.DB.StartTransaction();
            foreach (var extId in CurrentExtId)
            {
                // The position found in DBList.GlobalFieldList() is reused to remove from source,
                // which assumes both lists hold the fields in the same order.
                var indexDelete = DBList.GlobalFieldList().FindIndex(x => x.ExtId == extId);
                var forDelete = DBList.GlobalFieldList()[indexDelete];

                MainForm.DB.DeleteGlobalField(forDelete);
                source.RemoveAt(indexDelete);
            }
            MainForm.DB.CommitTransaction();
        }

        internal override bool UserAccept()
        {
            return true;
        }

        /// <summary>
        /// Copies a text edit in columns 1 to 3 back to the matching record property.
        /// </summary>
        internal override void MainDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount)
                return;

            // As in the click handler, the record is found through the ExtId in cell 0.
            var currentField = DBList.GlobalFieldList().Find(x => x.ExtId == MainDataGridView[0, e.RowIndex].Value.ToString());
            switch (e.ColumnIndex)
            {
                case 1:
                    {
                        // Convert.ToString turns a cleared cell's null into an empty string, so
                        // the stored text is never null.
                        currentField.Name = Convert.ToString(MainDataGridView[e.ColumnIndex, e.RowIndex].Value);
                        break;
                    }
                case 2:
                    {
                        currentField.KeyInput = Convert.ToString(MainDataGridView[e.ColumnIndex, e.RowIndex].Value);
                        break;
                    }
                case 3:
                    {
                        currentField.Value = Convert.ToString(MainDataGridView[e.ColumnIndex, e.RowIndex].Value);
                        break;
                    }
            }
            // The update runs for a change in any column, including those with no case above.
            MainForm.DB.UpdateGlobalField(currentField);
        }

        /// <summary>
        /// Rebuilds source in a new order taken from DBList.GlobalFieldList() for the chosen
        /// column, ascending when smallerFirst is true.
        /// </summary>
        internal override void SortList(int columnIndex, bool smallerFirst)
        {
            if (DBList.GlobalFieldList() == null) return;

            var sortedList = new List<ValroDor.GlobalField>();
            switch (columnIndex)
            {
                case 1:
                    sortedList = smallerFirst ? DBList.GlobalFieldList().OrderBy(x => x.Name).ToList() : DBList.GlobalFieldList().OrderByDescending(x => x.Name).ToList();
                    break;
                case 2:
                    sortedList = smallerFirst ? DBList.GlobalFieldList().OrderBy(x => x.KeyInput).ToList() : DBList.GlobalFieldList().OrderByDescending(x => x.KeyInput).ToList();
                    break;
                case 3:
                    sortedList = smallerFirst ? DBList.GlobalFieldList().OrderBy(x => x.Value).ToList() : DBList.GlobalFieldList().OrderByDescending(x => x.Value).ToList();
                    break;
                case 4:
                    // For the boolean columns, ascending order puts false before true.
                    sortedList = smallerFirst ? DBList.GlobalFieldList().OrderBy(x => x.InputDocOpen).ToList() : DBList.GlobalFieldList().OrderByDescending(x => x.InputDocOpen).ToList();
                    break;
                case 5:
                    sortedList = smallerFirst ? DBList.GlobalFieldList().OrderBy(x => x.InputItemSet).ToList() : DBList.GlobalFieldList().OrderByDescending(x => x.InputItemSet).ToList();
                    break;
                case 6:
                    sortedList = smallerFirst ? DBList.GlobalFieldList().OrderBy(x => x.Upload).ToList() : DBList.GlobalFieldList().OrderByDescending(x => x.Upload).ToList();
                    break;
            }
            // Source is replaced in place, not reassigned, so anything else holding the same list
            // sees the new order.
            source.Clear();
            foreach (var r in sortedList)
            {
                source.Add(r);
            }
        }
        #endregion

        #region MouseDown & MouseUp funcks
        /// <summary>
        /// Gives pressed feedback by painting the button blue, and the print button also switches
        /// to its inverted image.
        /// </summary>
        void Button_MouseDown(object sender, MouseEventArgs e)
        {
            var b = sender as Button;
            // A disabled button keeps its look while pressed.
            if (!b.Enabled) return;

            b.BackColor = Color.DodgerBlue;
            if (b.Name == "PrintButton")
                b.BackgroundImage = NewControl.Properties.Resources.PrintInvert;
        }
        /// <summary>
        /// Undoes Button_MouseDown, restoring the white background and the normal print image.
        /// </summary>
        void Button_MouseUp(object sender, MouseEventArgs e)
        {
            var b = sender as Button;
            if (!b.Enabled) return;

            if (b.Name == "PrintButton")
                b.BackgroundImage = NewControl.Properties.Resources.Print;

            b.BackColor = Color.White;
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Обязательная переменная конструктора.
        /// </summary> 
        private System.ComponentModel.IContainer components = null;
        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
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
            // UserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "GlobalField";
            this.Load += new System.EventHandler(this.UserControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        #endregion
    }
}
