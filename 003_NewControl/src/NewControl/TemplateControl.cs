/*
 * Lists the label templates from the database in a paged grid with a preview image beside it, and
 * lets the user create, edit, copy, rename, delete and sort them. Init loads every template into
 * the shared source list, and FillTable pages it into the grid through the overrides below. Grid
 * column 0 holds each template's ExtId, which every edit handler uses to find the Template object
 * in DBList.TemplateList(). Creating and editing open MainForm.labelDesigner while the main form
 * is disabled. Preview images live in TemplatePreviewsPath as "<ExtId>.jpg". A hidden combo box is
 * laid over the USB port cell for in-place editing, and selectedRow links where it was placed to
 * where its change is written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ValroDor;

namespace NewControl
{
    public partial class TemplateControl : TableControl
    {
        /// <summary>
        /// Grid row the USB port combo box was last placed over. CalculateObjectPosition sets it
        /// and USBPortComboBox_SelectedIndexChanged writes to that row, so it must be set before
        /// the combo box is shown.
        /// </summary>
        private int selectedRow;

        /// <summary>
        /// Init runs right after InitializeComponent, so rows exist before the layout below. The
        /// grid keeps a 540-pixel minimum width and is anchored left, and the preview sits 12
        /// pixels to its right. The preview's width fills to 6 pixels from the control's right
        /// edge, kept within its 384 to 540 limits: for a 1000-wide control with the grid at left
        /// 0, that gives left 552 and width 442.
        /// </summary>
        public TemplateControl()
        {
            InitializeComponent();
            Init();
            MainDataGridView.CellValidating += MainDataGridViewOnCellValidating;
            MainDataGridView.MinimumSize = new Size { Width = 540, Height = MainDataGridView.Height };
            MainDataGridView.Width = MainDataGridView.MinimumSize.Width;
            MainDataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;

            TemplatePreviewPictureBox.Top = MainDataGridView.Top;
            TemplatePreviewPictureBox.Height = MainDataGridView.Height;
            TemplatePreviewPictureBox.Left = MainDataGridView.Left + MainDataGridView.Width + 12;
            TemplatePreviewPictureBox.MinimumSize = new Size { Width = 384, Height = 384 };
            TemplatePreviewPictureBox.MaximumSize = new Size { Width = 540, Height = MainDataGridView.Height };

            TemplatePreviewPictureBox.Width = Width - TemplatePreviewPictureBox.Left - 6;
            TemplatePreviewPictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            MainDataGridView.CellClick += MainDataGridViewOnCellClick;

            toolTip1.SetToolTip(CreateButton, "Добавить новый шаблон");
            toolTip1.SetToolTip(DeleteButton, "Удалить шаблон");
            toolTip1.SetToolTip(CopyButton, "Скопировать шаблон");
            toolTip1.SetToolTip(ChangeButton, "Редактировать шаблон");
        }

        private void UserControl_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns to the first page and reloads source from the database in its stored order, so
        /// any sort applied through SortList is dropped.
        /// </summary>
        public void Init()
        {
            startIndex = 0;
            source.Clear();
            foreach (var template in MainForm.DB.SelectTemplates())
                source.Add(template);
            FillTable();
        }

        #region Table Actions

        /// <summary>
        /// The port column has auto-sizing and user resizing switched off, so its width changes
        /// only through the AutoResizeColumn call after each fill.
        /// </summary>
        internal override void SetColumns()
        {
            MainDataGridView.Columns.Add("1", "Название");
            MainDataGridView.Columns.Add("2", "USB порт");
            MainDataGridView.Columns["2"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            MainDataGridView.Columns["2"].Resizable = DataGridViewTriState.False;
        }

        /// <summary>
        /// Copies source entries from startIndex up to endIndex into fresh grid rows, where grid
        /// row = i - startIndex. For example, with startIndex 20, item 23 lands in row 3. Port 0 is
        /// shown as the first combo item's text and any other port n as "USB" + n, so port 3
        /// appears as "USB3".
        /// </summary>
        internal override void FillTableFromSource(int endIndex)
        {
            for (var i = startIndex; i < endIndex; i++)
            {
                var template = source[i] as Template;
                if (template == null) continue;
                MainDataGridView.Rows.Add();
                MainDataGridView.Rows[i - startIndex].Cells[0].Value = template.ExtId;
                MainDataGridView.Rows[i - startIndex].Cells[1].Value = template.Name;
                MainDataGridView.Rows[i - startIndex].Cells[2].Value = template.USBPort == 0 ? "Любой" : "USB" + template.USBPort;
            }
            MainDataGridView.AutoResizeColumn(2);
        }

        /// <summary>
        /// Editing and copying need exactly one selected template, and the buttons switch between
        /// the normal and gray icons to show this. When nothing is selected the method returns
        /// early, so the last preview stays on screen.
        /// </summary>
        internal override void SetElementsEnable()
        {
            ChangeButton.Enabled = CurrentExtId.Count == 1;
            CopyButton.Enabled = CurrentExtId.Count == 1;
            ChangeButton.BackgroundImage = ChangeButton.Enabled ? new Bitmap(Properties.Resources.DrawTemplate) : new Bitmap(Properties.Resources.DrawTemplateGray);
            CopyButton.BackgroundImage = CopyButton.Enabled ? new Bitmap(Properties.Resources.Copy) : new Bitmap(Properties.Resources.CopyGray);
            if (CurrentExtId.Count < 1)
                return;
            var templatePreviewFileName = Path.Combine(MainForm.TemplatePreviewsPath, CurrentExtId[0]);
            templatePreviewFileName = Path.ChangeExtension(templatePreviewFileName, ".jpg");
            // The file is read fully into memory before the image is built, so the image does not
            // keep the .jpg open and ChangeButton_Click can delete or replace the file later. A
            // missing file clears the preview.
            TemplatePreviewPictureBox.BackgroundImage = !File.Exists(templatePreviewFileName) ? null : Image.FromStream(new MemoryStream(File.ReadAllBytes(templatePreviewFileName)));
        }

        /// <summary>
        /// Header clicks come with RowIndex -1 and are ignored. Only a click in the port column
        /// (index 2) opens the overlay editor.
        /// </summary>
        private void MainDataGridViewOnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if ((e.RowIndex < 0) || (e.RowIndex >= MainDataGridView.RowCount))
                return;

            if (e.ColumnIndex == 2)
                CalculateObjectPosition(USBPortComboBox, e.RowIndex, e.ColumnIndex);
        }

        /// <summary>
        /// Works out the cell's pixel rectangle inside this control. The left edge adds the widths
        /// of the visible columns before columnIndex, and the top adds the header height plus the
        /// heights of displayed rows above rowIndex. For example, with the grid at (6, 50), column
        /// 0 hidden, column 1 300 wide, a 25-pixel header and two displayed 22-pixel rows, cell (2,
        /// 2) gets left 306 and top 119.
        /// </summary>
        private void CalculateObjectPosition(ComboBox comboBox, int rowIndex, int columnIndex)
        {
            selectedRow = rowIndex;

            comboBox.Left = MainDataGridView.Left;
            for (var i = 0; i < columnIndex; i++)
            {
                if (MainDataGridView.Columns[i].Visible)
                    comboBox.Left += MainDataGridView.Columns[i].Width;
            }

            comboBox.Top = MainDataGridView.Top + MainDataGridView.ColumnHeadersHeight;
            for (var i = 0; i < rowIndex; i++)
            {
                if (MainDataGridView.Rows[i].Displayed)
                    comboBox.Top += MainDataGridView.Rows[i].Height;
            }

            comboBox.Width = MainDataGridView.Columns[columnIndex].Width;
            comboBox.Height = MainDataGridView.Rows[rowIndex].Height;

            // Finds the template through the ExtId held in column 0 of the chosen row.
            var template = DBList.TemplateList().Find(x => x.ExtId == MainDataGridView[0, selectedRow].Value.ToString());

            // The combo items run "any", USB1 to USB4, so item index and port number match (0 to
            // 4). Changing the index here raises SelectedIndexChanged, which writes the same port
            // back to the database.
            comboBox.SelectedIndex = template.USBPort;

            // Focusing it is what lets the Leave handler hide the combo box once the user moves
            // elsewhere.
            comboBox.Visible = true;
            comboBox.Focus();
        }

        /// <summary>
        /// Stores the chosen index as the port number for the template in selectedRow, saves it,
        /// and rewrites that cell's text with the same "any"/"USBn" rule used in
        /// FillTableFromSource.
        /// </summary>
        private void USBPortComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var template = DBList.TemplateList().Find(x => x.ExtId == MainDataGridView[0, selectedRow].Value.ToString());
            template.USBPort = USBPortComboBox.SelectedIndex;
            MainForm.DB.UpdateTemplate(template);
            MainDataGridView[2, selectedRow].Value = template.USBPort == 0 ? "Любой" : "USB" + template.USBPort;
        }

        private void USBPortComboBox_Leave(object sender, EventArgs e)
        {
            USBPortComboBox.Visible = false;
        }

        /// <summary>
        /// A resize would leave the overlay at a stale position, so it is hidden. The grid then
        /// takes the width the preview leaves (minus 6), and the preview is moved back to 12 pixels
        /// right of the grid.
        /// </summary>
        private void TemplateControl_Resize(object sender, EventArgs e)
        {
            USBPortComboBox.Visible = false;
            MainDataGridView.Width = Width - TemplatePreviewPictureBox.Width - 6;
            TemplatePreviewPictureBox.Left = MainDataGridView.Left + MainDataGridView.Width + 12;
        }

        /// <summary>
        /// Builds the field list handed to the designer by appending each global field to the list
        /// DBList.UserFieldList() returns, as a Dictionary-table entry. Convert.ToInt32 throws if a
        /// global field's ExtId is not numeric.
        /// </summary>
        private List<UserFieldDescription> GetUserFieldDescriptionFromDesigner()
        {
            var clonesOfFields = DBList.UserFieldList();
            var globalFields = DBList.GlobalFieldList();
            for (var i = 0; i < globalFields.Count; i++)
            {
                var userFieldDescription = new UserFieldDescription { Name = globalFields[i].Name, CurrentTable = UserFieldDescription.Table.Dictionary, Number = Convert.ToInt32(globalFields[i].ExtId), Enable = true };
                clonesOfFields.Add(userFieldDescription);
            }
            return clonesOfFields;
        }

        /// <summary>
        /// The main form stays disabled while the designer is open and is re-enabled on both cancel
        /// and success. A new template gets a fresh GUID ExtId, a default name and port 0.
        /// </summary>
        internal override void AddButton_Click(object sender, EventArgs e)
        {
            CreateButton.BackgroundImage = Properties.Resources.Add;
            CreateButton.BackColor = Color.White;

            MainForm.mainForm.Enabled = false;
            string xml;
            string imageName;
            var clonesOfFields = GetUserFieldDescriptionFromDesigner();
            if (!MainForm.labelDesigner.ShowDesigner("", 203, out xml, out imageName, clonesOfFields))
            {
                MainForm.mainForm.Enabled = true;
                return;
            }
            var newTemplate = new Template
            {
                ExtId = Guid.NewGuid().ToString(),
                Name = "Новый шаблон",
                Xml = xml,
                USBPort = 0
            };
            if (!Directory.Exists(MainForm.TemplatePreviewsPath))
                Directory.CreateDirectory(MainForm.TemplatePreviewsPath);
            var templatePreviewFileName = Path.Combine(MainForm.TemplatePreviewsPath, newTemplate.ExtId);
            templatePreviewFileName = Path.ChangeExtension(templatePreviewFileName, ".jpg");
            // The designer's preview is expected as this fixed .jpg in My Pictures; it is moved so
            // it takes the new template's ExtId as its name.
            var tempTemplatePreviewFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "hexagon_printer_driver_label_preview.jpg");
            if (File.Exists(tempTemplatePreviewFileName))
            {
                File.Move(tempTemplatePreviewFileName, templatePreviewFileName);
            }
            MainForm.mainForm.Enabled = true;
            MainForm.DB.AddTemplate(newTemplate);
            source.Add(newTemplate);
            // Moves to the page that holds the new last item. With 10 rows per page and 21 items,
            // startIndex steps 0, 10, 20 and stops, because 30 is not below 21.
            while (startIndex + elementsOnPage < source.Count)
                startIndex += elementsOnPage;
            FillTable();
            MainDataGridView.ClearSelection();
            // Selects the name cell in the last row, which is the new template on that page.
            MainDataGridView[1, MainDataGridView.RowCount - 1].Selected = true;
        }

        /// <summary>
        /// Puts back the normal icon and background that Button_MouseDown inverted, then lets the
        /// form repaint before the designer opens. The template is taken from the row of the first
        /// selected cell.
        /// </summary>
        private void ChangeButton_Click(object sender, EventArgs e)
        {
            ChangeButton.BackgroundImage = Properties.Resources.DrawTemplate;
            ChangeButton.BackColor = Color.White;
            System.Windows.Forms.Application.DoEvents();

            MainForm.mainForm.Enabled = false;
            string xml;
            string imageName;
            var template = DBList.TemplateList().Find(x => x.ExtId == MainDataGridView[0, MainDataGridView.SelectedCells[0].RowIndex].Value.ToString());
            var clonesOfFields = GetUserFieldDescriptionFromDesigner();
            // If the designer is cancelled, the template, its preview and the database stay as
            // they were.
            if (!MainForm.labelDesigner.ShowDesigner(template.Xml, 203, out xml, out imageName, clonesOfFields))
            {
                MainForm.mainForm.Enabled = true;
                return;
            }
            template.Xml = xml;
            if (!Directory.Exists(MainForm.TemplatePreviewsPath))
                Directory.CreateDirectory(MainForm.TemplatePreviewsPath);
            var tempTemplatePreviewFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "hexagon_printer_driver_label_preview.jpg");
            if (File.Exists(tempTemplatePreviewFileName))
            {
                var templatePreviewFileName = Path.Combine(MainForm.TemplatePreviewsPath, template.ExtId);
                templatePreviewFileName = Path.ChangeExtension(templatePreviewFileName, ".jpg");
                try
                {
                    // File.Move fails when the target exists, so the old preview is deleted first.
                    // Any file error is swallowed, so the new XML is still saved below.
                    if (File.Exists(templatePreviewFileName))
                        File.Delete(templatePreviewFileName);
                    File.Move(tempTemplatePreviewFileName, templatePreviewFileName);
                    TemplatePreviewPictureBox.BackgroundImage = Image.FromStream(new MemoryStream(File.ReadAllBytes(templatePreviewFileName)));
                }
                catch (Exception)
                {
                }
            }
            MainForm.DB.UpdateTemplate(template);
            MainForm.mainForm.Enabled = true;
        }

        /// <summary>
        /// Deletes every selected template inside one database transaction, marking each removed
        /// row in the removal register. For each template it removes the barcodes that point to it,
        /// together with their cached DBList entries and the doc details using those barcode codes.
        /// It then removes the doc details that refer to the template itself, and finally drops the
        /// template from source.
        /// </summary>
        internal override void DeleteFromBD()
        {
            MainForm.DB.StartTransaction();
            foreach (var extId in CurrentExtId)
            {
                var index = source.Cast<Template>().ToList().FindIndex(x => x.ExtId == extId);
                var template = (Template)source[index];
                MainForm.DB.DeleteTemplate(template);
                MainForm.DB.MarkObjectRemoval(template.ExtId, ObjectRemoval.Table.Template);
                var barcodes = DBList.BarcodeList().FindAll(x => x.IdTemplate == extId);
                foreach (var barcode in barcodes)
                {
                    MainForm.DB.DeleteBarcode(barcode);
                    MainForm.DB.MarkObjectRemoval(barcode.ExtId, ObjectRemoval.Table.Barcode);
                    var indexBarcode = DBList.BarcodeList().FindIndex(x => x.ExtId == barcode.ExtId);
                    DBList.RemoveBarcode(indexBarcode);
                    MainForm.dbControl.barcodeControl.needFillTableIfVisible = true;
                    // Doc details are read again from the database for each barcode, so rows
                    // deleted for earlier barcodes are no longer in the list.
                    var docDetailsList = MainForm.DB.SelectDocDetails().ToList();
                    foreach (var docDetail in docDetailsList.FindAll(x => x.Barcode == barcode.Code)) //delete from main table and register
                    {
                        MainForm.DB.DeleteDocDetail(docDetail);
                        MainForm.DB.MarkObjectRemoval(docDetail.ExtId, ObjectRemoval.Table.DocDetail);
                    }
                }
                var docDetailsListAll = MainForm.DB.SelectDocDetails().ToList();
                foreach (var docDetail in docDetailsListAll.FindAll(x => x.TemplateId == extId)) //delete from main table and register
                {
                    MainForm.DB.DeleteDocDetail(docDetail);
                    MainForm.DB.MarkObjectRemoval(docDetail.ExtId, ObjectRemoval.Table.DocDetail);
                }
                source.RemoveAt(index);
            }
            MainForm.DB.CommitTransaction();
            // The preview is cleared only once no template is left; otherwise SetElementsEnable
            // changes it on the next selection.
            if (source.Count == 0) TemplatePreviewPictureBox.BackgroundImage = null;
        }

        /// <summary>
        /// Returns true only when the user presses OK. The warning describes the same cascade
        /// DeleteFromBD performs: barcodes, their jobs, and jobs that use the template.
        /// </summary>
        internal override bool UserAccept()
        {
            var message = "Вместе с шаблоном будут удалены все Штрих-коды, связанные с ним и задания на них, а также задания, использующие этот шаблон.\r\n";
            message += "Продолжить удаление?";
            return MessageBox.Show(message, "Удаление шаблона", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK;
        }

        private void MainDataGridViewOnCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if ((e.RowIndex < 0) || (e.RowIndex >= MainDataGridView.RowCount))
                return;
            // Setting e.Cancel keeps the name cell in edit mode, so a template cannot be given an
            // empty name.
            if (e.ColumnIndex == 1 && string.IsNullOrEmpty(e.FormattedValue.ToString()))
            {
                e.Cancel = true;
                MessageBox.Show("Заполните наименование!");
            }
        }

        /// <summary>
        /// Only name edits are saved. The barcode control's table is then refilled.
        /// </summary>
        internal override void MainDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex != 1)
                return;
            if ((e.RowIndex < 0) || (e.RowIndex >= MainDataGridView.RowCount))
                return;

            var template = DBList.TemplateList().Find(x => x.ExtId == MainDataGridView[0, e.RowIndex].Value.ToString());
            template.Name = MainDataGridView[1, e.RowIndex].Value.ToString();
            MainForm.DB.UpdateTemplate(template);
            MainForm.dbControl.barcodeControl.FillTable();
        }

        #endregion

        #region Submenu

        /// <summary>
        /// Picks the first free "_n" suffix for the copy's name. For example, from "Label", with
        /// "Label_1" taken, the copy is named "Label_2". Only the name and XML are carried over,
        /// and the source preview is copied under the new ExtId if it exists.
        /// </summary>
        private void CopyButton_Click(object sender, EventArgs e)
        {
            CopyButton.BackgroundImage = Properties.Resources.Copy;
            CopyButton.BackColor = Color.White;
            System.Windows.Forms.Application.DoEvents();

            var sourceTemplate = DBList.TemplateList().Find(x => x.ExtId == CurrentExtId[0]);
            var i = 1;
            while (DBList.TemplateList().Find(x => x.Name == sourceTemplate.Name + "_" + i) != null)
                i++;
            var template = new Template
            {
                ExtId = Guid.NewGuid().ToString(),
                Name = sourceTemplate.Name + "_" + i,
                Xml = sourceTemplate.Xml
            };
            var sourceTemplatePreviewFileName = Path.Combine(MainForm.TemplatePreviewsPath, CurrentExtId[0]);
            sourceTemplatePreviewFileName = Path.ChangeExtension(sourceTemplatePreviewFileName, ".jpg");

            var newTemplatePreviewFileName = Path.Combine(MainForm.TemplatePreviewsPath, template.ExtId);
            newTemplatePreviewFileName = Path.ChangeExtension(newTemplatePreviewFileName, ".jpg");
            if (File.Exists(sourceTemplatePreviewFileName))
            {
                File.Copy(sourceTemplatePreviewFileName, newTemplatePreviewFileName);
            }

            MainForm.DB.AddTemplate(template);
            source.Add(template);
            // The new template is appended to source without changing startIndex, so it shows up
            // only if the current page has room.
            FillTable();
        }

        #endregion

        #region SortButtons

        /// <summary>
        /// Rebuilds source from the full DBList template list ordered by name (column 1) or port
        /// (column 2). Any other column index leaves the list empty and source ends up empty.
        /// </summary>
        internal override void SortList(int columnIndex, bool smallerFirst)
        {
            List<Template> list = new List<Template>();
            switch (columnIndex)
            {
                case 1: list = smallerFirst ? DBList.TemplateList().OrderBy(x => x.Name).ToList() : DBList.TemplateList().OrderByDescending(x => x.Name).ToList(); break;
                case 2: list = smallerFirst ? DBList.TemplateList().OrderBy(x => x.USBPort).ToList() : DBList.TemplateList().OrderByDescending(x => x.USBPort).ToList(); break;
            }

            source.Clear();
            foreach (var template in list)
                source.Add(template);
        }
        #endregion

        #region Buttons behaviour
        /// <summary>
        /// While an enabled button is held down, it shows a blue background with the inverted icon.
        /// Button_MouseUp restores both, and the click handlers restore them too when a dialog
        /// opens first.
        /// </summary>
        private void Button_MouseDown(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            if (!button.Enabled)
                return;
            button.BackColor = Color.DodgerBlue;
            var commandName = button.Name;
            switch (commandName)
            {
                case "ChangeButton":
                    button.BackgroundImage = Properties.Resources.DrawTemplateInvert; break;
                case "CopyButton":
                    button.BackgroundImage = Properties.Resources.CopyInvert; break;
            }
        }

        private void Button_MouseUp(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            if (!button.Enabled)
                return;
            var commandName = button.Name;
            switch (commandName)
            {
                case "ChangeButton":
                    button.BackgroundImage = Properties.Resources.DrawTemplate; break;
                case "CopyButton":
                    button.BackgroundImage = Properties.Resources.Copy; break;
            }
            button.BackColor = Color.White;
        }
        #endregion
    }
}
