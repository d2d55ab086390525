/*
 * Shows the history records of one document in a read-only grid and lets the user switch between
 * all of the document's records and only those of the details currently selected in
 * DetailsForm.docDetailControl. FillSource rebuilds the inherited source list and resets
 * startIndex, and FillTable follows it both on Load and on each switch. FillTableFromSource then
 * writes rows startIndex to endIndex from DBList.DocHistoryList(). SetColumns builds twelve fixed
 * columns plus ten hidden ones that become visible for user-defined DocHistory fields. The active
 * mode is kept in the background colour of AllDetailsPanel and mirrored in useAllRecords.
 */
using ValroDor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NewControl.TableControls
{
    public class DocHistoryControl : TableControl
    {
        /// <summary>
        /// The document whose history is listed; the full-list mode and the packet numbering both
        /// query by it.
        /// </summary>
        Document doc;
        /// <summary>
        /// Set by FillSource to the mode of its last call: true for every record of doc, false for
        /// the selected details only.
        /// </summary>
        public bool useAllRecords;
        private IContainer components;
        /// <summary>
        /// The two panels with their labels flank SwitchButton and act as the mode indicator; the
        /// one with a DodgerBlue background marks the active mode.
        /// </summary>
        private Panel SelectedDetailsPanel;
        private Label SelectedDetailsLabel;
        private Button SwitchButton;
        private Label AllDetailsLabel;
        private Panel AllDetailsPanel;

        public DocHistoryControl(Document document)
        {
            // The source is filled with every record of the document right away, which matches the
            // designer's start state where AllDetailsPanel is highlighted.
            doc = document;

            InitializeComponent();

            FillSource(true);

            toolTip1.SetToolTip(DeleteButton, "Удалить запись в журнале");
        }

        private void UserControl_Load(object sender, EventArgs e)
        {
            // The grid is drawn only once the control loads, from the source the constructor
            // already filled.
            FillTable();
        }

        /// <summary>Заполняем список записей для отображения в таблице</summary>
        public void FillSource(bool fullList)
        {
            useAllRecords = fullList;

            source.Clear();
            // Numbers start at 1 and run across the whole result; in selected mode they keep
            // counting across detail ids, so two details with 3 and 2 records get numbers 1 to 5.
            int i = 1;

            // Reset so the next fill shows the list from its first record.
            startIndex = 0;

            if (fullList)
                foreach (DocHistory docHistoryRecord in MainForm.DB.SelectDocHistoryRecordsByDocId(doc).ToList())
                {
                    docHistoryRecord.Number = i;
                    source.Add(docHistoryRecord);
                    i++;
                }
            else
            {
                // One query per selected detail id, so records come grouped by detail in the order
                // of CurrentExtId.
                foreach (string extId in DetailsForm.docDetailControl.CurrentExtId)
                    foreach (DocHistory docHistoryRecord in MainForm.DB.SelectDocHistoryRecordsByDocDetailId(new DocDetail() { ExtId = extId}).ToList())
                    {
                        docHistoryRecord.Number = i;
                        // Null extra-field values become empty strings, so the grid and the sorts
                        // on columns 13 to 22 see text; the full-list branch leaves F as loaded.
                        for (int j = 0; j < docHistoryRecord.F.Length; j++)
                            if (string.IsNullOrEmpty(docHistoryRecord.F[j]))
                                docHistoryRecord.F[j] = "";
                        source.Add(docHistoryRecord);
                        i++;
                    }
            }
        }

        internal override void SetColumns()
        {
            // The column names match the cell indices used in FillTableFromSource and the cases of
            // SortList: "№" is the record Number, "Упаковка" is the packet label, and the two
            // check-box columns hold BadDocDetail and Reject.
            MainDataGridView.Columns.Add("1", "№");
            MainDataGridView.Columns.Add("2", "Вес брутто");
            MainDataGridView.Columns.Add("3", "Вес нетто");
            MainDataGridView.Columns.Add("4", "Стоимость");
            MainDataGridView.Columns.Add("5", "Годен до");
            MainDataGridView.Columns.Add("6", "Дата печати этикетки");
            MainDataGridView.Columns.Add("7", "Просканированный Штрих-код");
            MainDataGridView.Columns.Add("8", "Напечатанный Штрих-код");
            MainDataGridView.Columns.Add("9", "ИД упаковки");
            MainDataGridView.Columns.Add("10", "Упаковка");
            MainDataGridView.Columns.Add(new DataGridViewCheckBoxColumn() { Name = "11", HeaderText = "Ошибка" });
            MainDataGridView.Columns.Add(new DataGridViewCheckBoxColumn() { Name = "12", HeaderText = "Брак" });
            // Ten placeholder columns, named 13 to 22, start hidden and receive the extra field
            // value F[j] in cell 13 + j.
            for (int i = 13; i < 23; i++)
            {
                MainDataGridView.Columns.Add(i.ToString(), "");
                MainDataGridView.Columns[MainDataGridView.ColumnCount - 1].Visible = false;
            }

            //Заполняем заголовки доп реквизитов
            foreach (var field in DBList.UserFieldList().FindAll(x => x.CurrentTable == UserFieldDescription.Table.DocHistory))
            {
                // Field numbers are offset by 12, so a field with Number 1 titles and reveals
                // column 13, which holds F[0].
                MainDataGridView.Columns[field.Number + 12].HeaderText = field.Name;
                MainDataGridView.Columns[field.Number + 12].Visible = true;
            }

            // Every column is read-only, which is why the cell-change handler below can ignore
            // edits.
            for (int i = 0; i < MainDataGridView.ColumnCount; i++)
            {
                MainDataGridView.Columns[i].ReadOnly = true;
            }
        }

        internal override void FillTableFromSource(int endIndex)
        {
            // Packets are the records whose ExtId equals their own PacketId; they are numbered 1,
            // 2 and so on in the order the database returns them for the whole document,
            // regardless of the current mode or sort.
            int number = 1;
            List<string[]> packetNum = new List<string[]>();
            foreach (DocHistory record in MainForm.DB.SelectDocHistoryRecordsByDocId(doc).ToList().FindAll(x => x.ExtId == x.PacketId))
            {
                packetNum.Add(new string[] { record.ExtId, "Упаковка №" + number.ToString() });
                number++;
            }


            // Rows are added for indices startIndex to endIndex - 1, so grid row r shows list
            // entry startIndex + r; with startIndex 50 and endIndex 60 the grid gets ten rows for
            // entries 50 to 59.
            for (int i = startIndex; i < endIndex; i++)
            {
                DocHistory docHistoryRecord = DBList.DocHistoryList()[i];
                if (docHistoryRecord != null)
                {
                    MainDataGridView.Rows.Add();
                    // Cell 0 keeps the ExtId of the row, which identifies the record apart from
                    // its visible number.
                    MainDataGridView.Rows[i - startIndex].Cells[0].Value = docHistoryRecord.ExtId;
                    MainDataGridView.Rows[i - startIndex].Cells[1].Value = docHistoryRecord.Number.ToString();
                    MainDataGridView.Rows[i - startIndex].Cells[2].Value = docHistoryRecord.WeightBrutto.ToString();
                    MainDataGridView.Rows[i - startIndex].Cells[3].Value = docHistoryRecord.WeightNetto.ToString();
                    MainDataGridView.Rows[i - startIndex].Cells[4].Value = docHistoryRecord.Price.ToString();
                    MainDataGridView.Rows[i - startIndex].Cells[5].Value = docHistoryRecord.BestBefore.ToString();
                    MainDataGridView.Rows[i - startIndex].Cells[6].Value = docHistoryRecord.PrintDateTime.ToString();
                    MainDataGridView.Rows[i - startIndex].Cells[7].Value = docHistoryRecord.ItemBarcode;
                    MainDataGridView.Rows[i - startIndex].Cells[8].Value = docHistoryRecord.PrinterBarcode;

                    // Column 9 names the packet a record belongs to and column 10 labels a packet
                    // record itself: with packets A and B in that order, B's own row shows
                    // "Упаковка №2" in column 10 and a record with PacketId B shows it in column
                    // 9.
                    if (string.IsNullOrEmpty(docHistoryRecord.PacketId))
                    {
                        MainDataGridView.Rows[i - startIndex].Cells[9].Value = "";
                        MainDataGridView.Rows[i - startIndex].Cells[10].Value = "";
                    }
                    else if (docHistoryRecord.ExtId == docHistoryRecord.PacketId)
                    {
                        MainDataGridView.Rows[i - startIndex].Cells[9].Value = "";
                        MainDataGridView.Rows[i - startIndex].Cells[10].Value = packetNum.Find(x => x[0] == docHistoryRecord.PacketId)[1];
                    }
                    else
                    {
                        MainDataGridView.Rows[i - startIndex].Cells[10].Value = "";
                        MainDataGridView.Rows[i - startIndex].Cells[9].Value = packetNum.Find(x => x[0] == docHistoryRecord.PacketId)[1];
                    }
                    
                    MainDataGridView.Rows[i - startIndex].Cells[11].Value = docHistoryRecord.BadDocDetail;
                    MainDataGridView.Rows[i - startIndex].Cells[12].Value = docHistoryRecord.Reject;
                    // Extra fields fill cells from 13 onward, one per entry of F.
                    for (int j = 0; j < docHistoryRecord.F.Length; j++)
                        MainDataGridView.Rows[i - startIndex].Cells[13 + j].Value = docHistoryRecord.F[j];
                }
            }
        }

        internal override void SetElementsEnable()
        {
            // Nothing to enable or disable, since every column is read-only.
            return;
        }


        internal override void AddButton_Click(object sender, EventArgs e)
        {
            // Adding records is not offered here; CreateButton is hidden in the designer.
            return;
        }
        internal override void DeleteFromBD()
        {
            // All deletions run in one transaction, committed after the loop.
            MainForm.DB.StartTransaction();
            foreach (string extId in CurrentExtId)
            {
                // Each selected ExtId is located in DBList.DocHistoryList(), and the same position
                // is removed from source.
                int index = DBList.DocHistoryList().FindIndex(x => x.ExtId == extId);
                DocHistory record = DBList.DocHistoryList()[index];
                MainForm.DB.DeleteDocumentDetail(record);
                // Besides deleting the record, its ExtId is marked for removal under the
                // dhistories object type.
                MainForm.DB.MarkObjectRemoval(record.ExtId, DatabaseRecord.ObjectTypes.dhistories);
                source.RemoveAt(index);
            }
            MainForm.DB.CommitTransaction();
        }

        internal override bool UserAccept()
        {
            // Accepts unconditionally.
            return true;
        }

        internal override void MainDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Columns are read-only, so value changes need no handling.
            return;
        }

        internal override void SortList(int columnIndex, bool smallerFirst)
        {
            // With no loaded list the source is left as it is.
            if (DBList.DocHistoryList() == null) return;

            List<DocHistory> sortedList = new List<DocHistory>();
            switch (columnIndex)
            {
                // Columns 1 to 8 sort by the matching property, ascending when smallerFirst is
                // true and descending otherwise.
                case 1: sortedList = smallerFirst ? DBList.DocHistoryList().OrderBy(x => x.Number).ToList() : DBList.DocHistoryList().OrderByDescending(x => x.Number).ToList(); break;
                case 2: sortedList = smallerFirst ? DBList.DocHistoryList().OrderBy(x => x.WeightBrutto).ToList() : DBList.DocHistoryList().OrderByDescending(x => x.WeightBrutto).ToList(); break;
                case 3: sortedList = smallerFirst ? DBList.DocHistoryList().OrderBy(x => x.WeightNetto).ToList() : DBList.DocHistoryList().OrderByDescending(x => x.WeightNetto).ToList(); break;
                case 4: sortedList = smallerFirst ? DBList.DocHistoryList().OrderBy(x => x.Price).ToList() : DBList.DocHistoryList().OrderByDescending(x => x.Price).ToList(); break;
                case 5: sortedList = smallerFirst ? DBList.DocHistoryList().OrderBy(x => x.BestBefore).ToList() : DBList.DocHistoryList().OrderByDescending(x => x.BestBefore).ToList(); break;
                case 6: sortedList = smallerFirst ? DBList.DocHistoryList().OrderBy(x => x.PrintDateTime).ToList() : DBList.DocHistoryList().OrderByDescending(x => x.PrintDateTime).ToList(); break;
                case 7: sortedList = smallerFirst ? DBList.DocHistoryList().OrderBy(x => x.ItemBarcode).ToList() : DBList.DocHistoryList().OrderByDescending(x => x.ItemBarcode).ToList(); break;
                case 8: sortedList = smallerFirst ? DBList.DocHistoryList().OrderBy(x => x.PrinterBarcode).ToList() : DBList.DocHistoryList().OrderByDescending(x => x.PrinterBarcode).ToList(); break;
                // The packet label columns keep the current order and do not use smallerFirst.
                case 9: sortedList = DBList.DocHistoryList(); break;
                case 10: sortedList = DBList.DocHistoryList(); break;
                // The two flag columns ignore smallerFirst and toggle on the first record's flag:
                // flags [false, true, false] become [true, false, false], and the next click,
                // seeing true first, puts unflagged records first; FindAll keeps the original
                // relative order within each group.
                case 11: if (!DBList.DocHistoryList()[0].BadDocDetail) { sortedList.AddRange(DBList.DocHistoryList().FindAll(x => x.BadDocDetail)); sortedList.AddRange(DBList.DocHistoryList().FindAll(x => !x.BadDocDetail)); } else { sortedList.AddRange(DBList.DocHistoryList().FindAll(x => !x.BadDocDetail)); sortedList.AddRange(DBList.DocHistoryList().FindAll(x => x.BadDocDetail)); }; break;
                case 12: if (!DBList.DocHistoryList()[0].Reject) { sortedList.AddRange(DBList.DocHistoryList().FindAll(x => x.Reject)); sortedList.AddRange(DBList.DocHistoryList().FindAll(x => !x.Reject)); } else { sortedList.AddRange(DBList.DocHistoryList().FindAll(x => !x.Reject)); sortedList.AddRange(DBList.DocHistoryList().FindAll(x => x.Reject)); }; break;
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                // Extra-field columns sort by the string F[columnIndex - 13], so column 13 uses
                // F[0]; the ordering is textual, so "10" comes before "9".
                case 22: sortedList = (smallerFirst) ? DBList.DocHistoryList().OrderBy(x => x.F[columnIndex - 13]).ToList() : DBList.DocHistoryList().OrderByDescending(x => x.F[columnIndex - 13]).ToList(); break;
            }
            // The sorted list replaces the contents of source; this method does not redraw the
            // grid.
            source.Clear();
            foreach (DocHistory documentDetail in sortedList)
                source.Add(documentDetail);
        }

        private void SwitchButton_Click(object sender, EventArgs e)
        {
            // A DodgerBlue AllDetailsPanel means all records are shown, so the click switches to
            // the selected details; otherwise it switches back to all records.
            if (AllDetailsPanel.BackColor == Color.DodgerBlue)
            {
                SelectedDetailsLabel.BackColor = Color.DodgerBlue;
                SelectedDetailsLabel.ForeColor = Color.White;
                SelectedDetailsPanel.BackColor = Color.DodgerBlue;
                AllDetailsPanel.BackColor = Color.White;
                AllDetailsLabel.BackColor = Color.White;
                AllDetailsLabel.ForeColor = Color.DodgerBlue;
                SwitchButton.BackgroundImage = new Bitmap(Properties.Resources.SwitchLeft);
                // Pending messages are processed so the recoloured panels and new switch image can
                // paint before the per-detail queries run.
                Application.DoEvents();
                FillSource(false);
                FillTable();
            }
            else
            {
                SelectedDetailsLabel.BackColor = Color.White;
                SelectedDetailsLabel.ForeColor = Color.DodgerBlue;
                SelectedDetailsPanel.BackColor = Color.White;
                AllDetailsPanel.BackColor = Color.DodgerBlue;
                AllDetailsLabel.BackColor = Color.DodgerBlue;
                AllDetailsLabel.ForeColor = Color.White;
                SwitchButton.BackgroundImage = new Bitmap(Properties.Resources.SwitchRight);
                FillSource(true);
                FillTable();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call, not from a finalizer; the
            // base class then releases its own resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SelectedDetailsPanel = new System.Windows.Forms.Panel();
            this.SelectedDetailsLabel = new System.Windows.Forms.Label();
            this.SwitchButton = new System.Windows.Forms.Button();
            this.AllDetailsLabel = new System.Windows.Forms.Label();
            this.AllDetailsPanel = new System.Windows.Forms.Panel();
            this.SelectedDetailsPanel.SuspendLayout();
            this.AllDetailsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // CreateButton
            // 
            this.CreateButton.BackgroundImage = global::NewControl.Properties.Resources.AddGray;
            this.CreateButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.CreateButton.FlatAppearance.BorderSize = 0;
            this.CreateButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.CreateButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.CreateButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.CreateButton.Visible = false;
            // 
            // DeleteButton
            // 
            this.DeleteButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.DeleteButton.FlatAppearance.BorderSize = 0;
            this.DeleteButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.DeleteButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.DeleteButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.DeleteButton.Visible = false;
            // 
            // SelectedDetailsPanel
            // 
            this.SelectedDetailsPanel.BackColor = System.Drawing.Color.White;
            this.SelectedDetailsPanel.Controls.Add(this.SelectedDetailsLabel);
            this.SelectedDetailsPanel.Location = new System.Drawing.Point(6, 12);
            this.SelectedDetailsPanel.Name = "SelectedDetailsPanel";
            this.SelectedDetailsPanel.Size = new System.Drawing.Size(183, 27);
            this.SelectedDetailsPanel.TabIndex = 45;
            // 
            // SelectedDetailsLabel
            // 
            this.SelectedDetailsLabel.AutoSize = true;
            this.SelectedDetailsLabel.BackColor = System.Drawing.Color.White;
            this.SelectedDetailsLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.SelectedDetailsLabel.ForeColor = System.Drawing.Color.DodgerBlue;
            this.SelectedDetailsLabel.Location = new System.Drawing.Point(10, 3);
            this.SelectedDetailsLabel.Name = "SelectedDetailsLabel";
            this.SelectedDetailsLabel.Size = new System.Drawing.Size(163, 21);
            this.SelectedDetailsLabel.TabIndex = 1;
            this.SelectedDetailsLabel.Text = "Выделенные детали";
            this.SelectedDetailsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // SwitchButton
            // 
            this.SwitchButton.BackgroundImage = global::NewControl.Properties.Resources.SwitchRight;
            this.SwitchButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.SwitchButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.SwitchButton.FlatAppearance.BorderSize = 0;
            this.SwitchButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.SwitchButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.SwitchButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.SwitchButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SwitchButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.SwitchButton.ForeColor = System.Drawing.Color.DodgerBlue;
            this.SwitchButton.Location = new System.Drawing.Point(195, 12);
            this.SwitchButton.Name = "SwitchButton";
            this.SwitchButton.Size = new System.Drawing.Size(54, 27);
            this.SwitchButton.TabIndex = 46;
            this.SwitchButton.TabStop = false;
            this.SwitchButton.UseVisualStyleBackColor = true;
            this.SwitchButton.Click += new System.EventHandler(this.SwitchButton_Click);
            // 
            // AllDetailsLabel
            // 
            this.AllDetailsLabel.AutoSize = true;
            this.AllDetailsLabel.BackColor = System.Drawing.Color.DodgerBlue;
            this.AllDetailsLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.AllDetailsLabel.ForeColor = System.Drawing.Color.White;
            this.AllDetailsLabel.Location = new System.Drawing.Point(45, 3);
            this.AllDetailsLabel.Name = "AllDetailsLabel";
            this.AllDetailsLabel.Size = new System.Drawing.Size(93, 21);
            this.AllDetailsLabel.TabIndex = 41;
            this.AllDetailsLabel.Text = "Все записи";
            this.AllDetailsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // AllDetailsPanel
            // 
            this.AllDetailsPanel.BackColor = System.Drawing.Color.DodgerBlue;
            this.AllDetailsPanel.Controls.Add(this.AllDetailsLabel);
            this.AllDetailsPanel.Location = new System.Drawing.Point(255, 12);
            this.AllDetailsPanel.Name = "AllDetailsPanel";
            this.AllDetailsPanel.Size = new System.Drawing.Size(183, 27);
            this.AllDetailsPanel.TabIndex = 44;
            // 
            // DocHistoryControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.SelectedDetailsPanel);
            this.Controls.Add(this.SwitchButton);
            this.Controls.Add(this.AllDetailsPanel);
            this.Name = "DocHistoryControl";
            this.Load += new System.EventHandler(this.UserControl_Load);
            this.Controls.SetChildIndex(this.CreateButton, 0);
            this.Controls.SetChildIndex(this.DeleteButton, 0);
            this.Controls.SetChildIndex(this.AllDetailsPanel, 0);
            this.Controls.SetChildIndex(this.SwitchButton, 0);
            this.Controls.SetChildIndex(this.SelectedDetailsPanel, 0);
            this.SelectedDetailsPanel.ResumeLayout(false);
            this.SelectedDetailsPanel.PerformLayout();
            this.AllDetailsPanel.ResumeLayout(false);
            this.AllDetailsPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
