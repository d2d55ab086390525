/*
 * Shows the database's users in a paged grid and lets the operator add, rename, re-ID, delete,
 * sort and print them. Init loads every user into the inherited source list, and the inherited
 * FillTable pages through it using startIndex and elementsOnPage. Grid column 0 holds each row's
 * ExtId, which the handlers use to find the matching User in DBList.UserList(). Edits pass two
 * checks: CellParsing puts back the old value when the input is empty or repeats another user's
 * ID, and CellValueChanged writes accepted values to the user and calls UpdateUserID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NewControl.AddForms;
using NewControl.Utils;
using ValroDor;
using Button = System.Windows.Forms.Button;

namespace NewControl
{
    public class UsersControl : TableControl
    {
        private IContainer components;

        private Button PrintButton;

        /// <summary>
        /// InitializeComponent must run first because Init fills the grid and the tooltips need
        /// PrintButton to exist.
        /// </summary>
        public UsersControl()
        {
            InitializeComponent();
            Init();
            MainDataGridView.CellParsing += MainDataGridViewOnCellParsing;
            MainDataGridView.CellClick += MainDataGridViewOnCellClick;
            toolTip1.SetToolTip(CreateButton, "Добавить нового пользователя");
            toolTip1.SetToolTip(DeleteButton, "Удалить пользователя");
            toolTip1.SetToolTip(PrintButton, "Распечатать ИД пользователя");
        }

        
        /// <summary>
        /// Runs when an edit is committed, before the grid stores the value. Setting ParsingApplied
        /// with the old value makes the grid keep that value and drop the typed one.
        /// </summary>
        private void MainDataGridViewOnCellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount)
            {
                return;
            }
            var user = DBList.UserList().Find(x => x.ExtId == MainDataGridView[0, e.RowIndex].Value.ToString());
            if (e.ColumnIndex == 1 && string.IsNullOrEmpty(e.Value.ToString()))
            {
                MessageBox.Show("Заполните ФИО пользователя!");
                e.Value = user.Name;
                e.ParsingApplied = true;
                return;
            }
            if (e.ColumnIndex != 2) return;
            if (string.IsNullOrEmpty(e.Value.ToString()))
            {
                MessageBox.Show("Заполните ИД пользователя!");
                e.Value = user.UserID;
                e.ParsingApplied = true;
                return;
            }
            // The ExtId condition excludes the row's own user. If user A with ID "123" re-enters
            // "123", nothing matches and the value is kept. If A types "456" and user B already
            // has it, B is found and "123" is put back.
            if (DBList.UserList().FindIndex(x => x.UserID == e.Value.ToString() && x.ExtId != user.ExtId) == -1) return;
            MessageBox.Show("Пользователь с таким ИД уже присутствует в БД!");
            e.Value = user.UserID;
            e.ParsingApplied = true;
        }

        /// <summary>
        /// Only a click on the ID column starts an edit here; BeginEdit(true) selects the existing
        /// text. Removing the handler before adding it keeps at most one copy attached, however
        /// many times the editing TextBox is reached.
        /// </summary>
        private void MainDataGridViewOnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount)
            {
                return;
            }
            if (e.ColumnIndex != 2)
            {
                return;
            }
            MainDataGridView.BeginEdit(true);
            var tb = MainDataGridView.EditingControl as TextBox;
            if (tb == null)
            {
                return;
            }
            tb.TextChanged -= TextBoxOnTextChanged;
            tb.TextChanged += TextBoxOnTextChanged;
        }

        /// <summary>
        /// Passes each change to the ID cell through TestValue.TestBarcode.
        /// </summary>
        private void TextBoxOnTextChanged(object sender, EventArgs eventArgs)
        {
            var tb = sender as TextBox;
            if (tb == null) return;
            // Detached while Text is reassigned, because that assignment raises TextChanged again
            // and would re-enter this handler.
            tb.TextChanged -= TextBoxOnTextChanged;
            var i = tb.SelectionStart;
            var textLength = tb.TextLength;
            tb.Text = TestValue.TestBarcode(tb.Text);
            // Moves the caret by the change in length. Caret 3 in a 4-character text whose result
            // has 3 characters ends at 2. A longer result moves it right, and a negative position
            // is clamped to 0.
            if (tb.TextLength != textLength)
            {
                i -= textLength - tb.TextLength;
            }
            tb.SelectionStart = i < 0 ? 0 : i;
            tb.SelectionLength = 0;
            tb.TextChanged += TextBoxOnTextChanged;
        }

        private void UserControl_Load(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Resets to the first page, then reloads source from the database and redraws.
        /// </summary>
        public void Init()
        {
            startIndex = 0;
            source.Clear();
            foreach (var user in MainForm.DB.SelectUsers())
            {
                source.Add(user);
            }
            FillTable();
        }

        /// <summary>
        /// Cell 0 is written with the ExtId in FillTableFromSource and read back by the handlers.
        /// The two columns added here must therefore land at indices 1 and 2.
        /// </summary>
        internal override void SetColumns()
        {
            MainDataGridView.Columns.Add("1", "ФИО пользователя");
            MainDataGridView.Columns.Add("2", "ИД пользователя");
        }

        /// <summary>
        /// Fills one page of source, from startIndex up to but not including endIndex. Source index
        /// i goes to grid row i - startIndex. With startIndex 20 and endIndex 25, items 20 to 24
        /// become rows 0 to 4.
        /// </summary>
        internal override void FillTableFromSource(int endIndex)
        {
            for (var i = startIndex; i < endIndex; i++)
            {
                var user = source[i] as User;
                if (user == null) continue;
                MainDataGridView.Rows.Add();
                MainDataGridView.Rows[i - startIndex].Cells[0].Value = user.ExtId;
                MainDataGridView.Rows[i - startIndex].Cells[1].Value = user.Name;
                MainDataGridView.Rows[i - startIndex].Cells[2].Value = user.UserID;
            }
        }

        /// <summary>
        /// Printing is allowed only while at least one user is selected. The old background image
        /// is disposed only after the new one is assigned.
        /// </summary>
        internal override void SetElementsEnable()
        {
            PrintButton.Enabled = CurrentExtId.Count != 0;
            var oldImage = PrintButton.BackgroundImage;
            PrintButton.BackgroundImage = PrintButton.Enabled ? Properties.Resources.Print : Properties.Resources.PrintGray;
            oldImage?.Dispose(); // прежний рисунок кнопки больше не нужен
        }

        internal override void AddButton_Click(object sender, EventArgs e)
        {
            CreateButton.BackgroundImage = Properties.Resources.Add;
            CreateButton.BackColor = Color.White;
            // The main form stays disabled while the dialog is open and is enabled again on both
            // the cancel and the OK path.
            MainForm.mainForm.Enabled = false;
            var addUser = new AddUser(source.Cast<User>().ToList());
            if (addUser.ShowDialog() != DialogResult.OK) //to create a new Object and add to the BD
            {
                MainForm.mainForm.Enabled = true;
                return;
            }
            MainForm.mainForm.Enabled = true;
            MainForm.DB.AddUserID(addUser.user);
            source.Add(addUser.user);
            // Moves to the page holding the new last item. With 10 per page and 21 items,
            // startIndex goes 0, 10, 20 and then stops.
            while (startIndex + elementsOnPage < source.Count)
            {
                startIndex += elementsOnPage;
            }
            FillTable();
            MainDataGridView.ClearSelection();
            // Selects the name cell of the last row, which is the user just added.
            MainDataGridView[1, MainDataGridView.RowCount - 1].Selected = true;
        }

        /// <summary>
        /// Deletes every selected user and marks it for removal, all in one transaction. The index
        /// found in DBList.UserList() is also used on source, so both lists must hold the users in
        /// the same order.
        /// </summary>
        internal override void DeleteFromBD()
        {
            MainForm.DB.StartTransaction();
            foreach (var extId in CurrentExtId)
            {
                var index = DBList.UserList().FindIndex(x => x.ExtId == extId);
                var user = DBList.UserList()[index];
                MainForm.DB.DeleteUserID(user);
                MainForm.DB.MarkObjectRemoval(user.ExtId, ObjectRemoval.Table.User);
                source.RemoveAt(index);
            }
            MainForm.DB.CommitTransaction();
        }

        /// <summary>
        /// This control never asks for confirmation.
        /// </summary>
        internal override bool UserAccept()
        {
            return true;
        }

        /// <summary>
        /// Runs after the value is stored. It repeats the checks from CellParsing so that only a
        /// non-empty, unique value reaches the user object and the database. Any column other than
        /// 1 is handled as the ID column.
        /// </summary>
        internal override void MainDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= MainDataGridView.RowCount)
            {
                return;
            }
            var user = DBList.UserList().Find(x => x.ExtId == MainDataGridView[0, e.RowIndex].Value.ToString());
            if (e.ColumnIndex == 1)
            {
                if (MainDataGridView[1, e.RowIndex].Value == null || string.IsNullOrEmpty(MainDataGridView[1, e.RowIndex].Value.ToString()))
                {
                    return;
                }
                user.Name = MainDataGridView[1, e.RowIndex].Value.ToString();
            }
            else
            {
                if (MainDataGridView[2, e.RowIndex].Value == null || string.IsNullOrEmpty(MainDataGridView[2, e.RowIndex].Value.ToString()) ||
                    DBList.UserList().FindIndex(x => x.UserID == MainDataGridView[2, e.RowIndex].Value.ToString() && x.ExtId != user.ExtId) != -1)
                {
                    return;
                }
                user.UserID = MainDataGridView[2, e.RowIndex].Value.ToString();
            }
            MainForm.DB.UpdateUserID(user);
        }

        private void PrintButton_Click(object sender, EventArgs e)
        {
            // Resets the pressed look, and DoEvents lets the button repaint before the modal print
            // dialog opens.
            PrintButton.BackgroundImage = Properties.Resources.Print;
            PrintButton.BackColor = Color.White;
            Application.DoEvents();
            // These shared MainForm fields are set before the main form's printDocument1 prints.
            MainForm.Elements_count = 0;
            MainForm.PrintType = 2;
            var printDialog = new PrintDialog { Document = MainForm.mainForm.printDocument1 };
            if (printDialog.ShowDialog() == DialogResult.OK)
            {
                MainForm.mainForm.printDocument1.Print();
            }
        }

        /// <summary>
        /// Rebuilds source sorted by name (column 1) or ID (column 2), without redrawing the grid.
        /// Any other column leaves the list empty, so source ends up cleared. A null user list
        /// leaves source unchanged.
        /// </summary>
        internal override void SortList(int columnIndex, bool smallerFirst)
        {
            if (DBList.UserList() == null)
            {
                return;
            }
            var list = new List<User>();
            switch (columnIndex)
            {
                case 1:
                    list = smallerFirst ? DBList.UserList().OrderBy(x => x.Name).ToList() : DBList.UserList().OrderByDescending(x => x.Name).ToList();
                    break;
                case 2:
                    list = smallerFirst ? DBList.UserList().OrderBy(x => x.UserID).ToList() : DBList.UserList().OrderByDescending(x => x.UserID).ToList();
                    break;
            }
            source.Clear();
            foreach (var user in list)
            {
                source.Add(user);
            }
        }

        /// <summary>
        /// Gives a pressed look; only the print button also swaps its image. Disabled buttons are
        /// ignored.
        /// </summary>
        private void Button_MouseDown(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            if (!button.Enabled)
            {
                return;
            }
            button.BackColor = Color.DodgerBlue;
            if (button.Name == "PrintButton")
            {
                button.BackgroundImage = Properties.Resources.PrintInvert;
            }
        }

        /// <summary>
        /// Restores the normal look set by Button_MouseDown.
        /// </summary>
        private void Button_MouseUp(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            if (!button.Enabled)
            {
                return;
            }
            if (button.Name == "PrintButton")
            {
                button.BackgroundImage = Properties.Resources.Print;
            }
            button.BackColor = Color.White;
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
        /// PrintButton starts disabled until SetElementsEnable finds a selection. The SetChildIndex
        /// calls bring the three buttons in front of the other child controls.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(UsersControl));
            this.PrintButton = new System.Windows.Forms.Button();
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
            // PrintButton
            // 
            this.PrintButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("PrintButton.BackgroundImage")));
            this.PrintButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.PrintButton.Enabled = false;
            this.PrintButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.PrintButton.FlatAppearance.BorderSize = 0;
            this.PrintButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.PrintButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.PrintButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.PrintButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.PrintButton.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.PrintButton.ForeColor = System.Drawing.Color.DodgerBlue;
            this.PrintButton.Location = new System.Drawing.Point(92, 6);
            this.PrintButton.Name = "PrintButton";
            this.PrintButton.Size = new System.Drawing.Size(40, 40);
            this.PrintButton.TabIndex = 17;
            this.PrintButton.TabStop = false;
            this.PrintButton.UseVisualStyleBackColor = true;
            this.PrintButton.Click += new System.EventHandler(this.PrintButton_Click);
            this.PrintButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Button_MouseDown);
            this.PrintButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Button_MouseUp);
            // 
            // UsersControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PrintButton);
            this.Name = "UsersControl";
            this.Load += new System.EventHandler(this.UserControl_Load);
            this.Controls.SetChildIndex(this.CreateButton, 0);
            this.Controls.SetChildIndex(this.DeleteButton, 0);
            this.Controls.SetChildIndex(this.PrintButton, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
