/*
 * Shows a dialog where the user picks which tables to clear on the server given by IP and port,
 * then starts the clear when the dialog closes with OK. The checkbox handlers keep dependent boxes
 * in step: document history and details follow the document box, and barcodes follow items or
 * templates. Only CreateButton sets DialogResult.OK, and the FormClosed handler reads the checkbox
 * states and passes them to DatabaseFactory.StartClearDB. The mouse handlers give the pressed
 * button a blue background and swap its image while it is held down.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValroDor;
namespace NewControl.Forms
{
    public class ClearForm : MetroForm
    {
        /// <summary>
        /// Server address and port from the constructor; they are kept only to be handed to
        /// StartClearDB when the form closes.
        /// </summary>
        private string ip;
        private int port;
        /// <summary>
        /// Created only when the form closes with OK, so it stays null after a cancel.
        /// </summary>
        public DatabaseFactory clearFactory;
        private System.ComponentModel.IContainer components = null;
        private Label TemplateLabel;
        private CheckBox ItemCheckBox;
        private CheckBox UserCheckBox;
        private CheckBox DocHistoryCheckBox;
        private CheckBox DocDetailCheckBox;
        private CheckBox DocumentCheckBox;
        private CheckBox BarcodeCheckBox;
        private CheckBox TemplateCheckBox;
        private Button CancelButton1;
        private Button CreateButton;
        private CheckBox GlobalFieldCheckBox;
        public ClearForm(string IP,int Port)
        {
            this.InitializeComponent();
            this.ip = IP;
            this.port = Port;
            // Keeps the close button 2 pixels from the right edge of the form and stretches the
            // drag panel up to 2 pixels short of it.
            this.CloseButton.Left = this.Width - 2 - this.CloseButton.Width;
            this.MovePanel.Width = this.CloseButton.Left - 2;
        }

        private void ClearForm_Load(object sender, EventArgs e)
        {
            this.MinimizeButton.Visible = false;
            this.MaximizeButton.Visible = false;
            this.Resizable = false;
        }

        private void ClearForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing by any route other than CreateButton starts nothing; CancelButton1 sets
            // DialogResult.Cancel.
            if (this.DialogResult != DialogResult.OK)
            {
                return;
            }
            this.ItemCheckBox.Enabled = false;
            this.TemplateCheckBox.Enabled = false;
            this.BarcodeCheckBox.Enabled = false;
            this.UserCheckBox.Enabled = false;
            this.DocumentCheckBox.Enabled = false;
            this.DocHistoryCheckBox.Enabled = false;
            this.DocDetailCheckBox.Enabled = false;
            this.GlobalFieldCheckBox.Enabled = false;
            this.CreateButton.Enabled = false;
            this.clearFactory = new DatabaseFactory();
            // The flags go in this order: item, template, barcode, document, history, detail,
            // user, global field, so any new option must match StartClearDB's parameter order.
            this.clearFactory.StartClearDB(this.ip, this.port, this.ItemCheckBox.Checked, this.TemplateCheckBox.Checked, this.BarcodeCheckBox.Checked, this.DocumentCheckBox.Checked,this.DocHistoryCheckBox.Checked, this.DocDetailCheckBox.Checked, this.UserCheckBox.Checked, this.GlobalFieldCheckBox.Checked);
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// History and details are forced to match documents and locked while documents is checked.
        /// The designer starts all three checked, with the two dependent boxes disabled, which
        /// matches this rule.
        /// </summary>
        private void DocumentCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.DocHistoryCheckBox.Checked = this.DocumentCheckBox.Checked;
            this.DocHistoryCheckBox.Enabled = !this.DocumentCheckBox.Checked;
            this.DocDetailCheckBox.Checked = this.DocumentCheckBox.Checked;
            this.DocDetailCheckBox.Enabled = !this.DocumentCheckBox.Checked;
        }


        /// <summary>
        /// Only CreateButton subscribes to this handler and to Button_MouseUp in
        /// InitializeComponent. A disabled button keeps its look.
        /// </summary>
        private void Button_MouseDown(object sender, MouseEventArgs e)
        {
            Button b = sender as Button;
            if (!b.Enabled)
            {
                return;
            }
            b.BackColor = Color.DodgerBlue;
            string name = b.Name;
            if (name == "CreateButton")
            {
                b.BackgroundImage = Properties.Resources.AcceptInvert;
                return;
            }
            if (name != "CancelButton")
            {
                return;
            }
            b.BackgroundImage = Properties.Resources.CancelInvert;
        }

        private void Button_MouseUp(object sender, MouseEventArgs e)
        {
            Button button = sender as Button;
            if (!button.Enabled)
            {
                return;
            }
            switch (button.Name)
            {
                case "CreateButton":
                    button.BackgroundImage = Properties.Resources.Accept;
                    break;
                case "CancelButton":
                    button.BackgroundImage = Properties.Resources.Cancel;
                    break;
            }
            // Restores the white background that Button_MouseDown replaced with DodgerBlue.
            button.BackColor = Color.White;
        }

        /// <summary>
        /// Barcodes stay checked and locked while items or templates is checked. For example,
        /// checking items then templates, then unchecking items, leaves barcodes locked until
        /// templates is unchecked too.
        /// </summary>
        private void ItemCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.TemplateCheckBox.Checked)
            {
                return;
            }
            this.BarcodeCheckBox.Checked = this.ItemCheckBox.Checked;
            this.BarcodeCheckBox.Enabled = !this.ItemCheckBox.Checked;
        }

        /// <summary>
        /// Same rule as ItemCheckBox_CheckedChanged, from the templates side: if items is already
        /// checked, barcodes stay as they are.
        /// </summary>
        private void TemplateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.ItemCheckBox.Checked)
            {
                return;
            }
            this.BarcodeCheckBox.Checked = this.TemplateCheckBox.Checked;
            this.BarcodeCheckBox.Enabled = !this.TemplateCheckBox.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Wires the event handlers, and CreateButton acts as the form's AcceptButton, so pressing
        /// Enter also raises its Click and closes the form with OK.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ClearForm));
            this.TemplateLabel = new Label();
            this.ItemCheckBox = new CheckBox();
            this.TemplateCheckBox = new CheckBox();
            this.BarcodeCheckBox = new CheckBox();
            this.DocumentCheckBox = new CheckBox();
            this.DocDetailCheckBox = new CheckBox();
            this.DocHistoryCheckBox = new CheckBox();
            this.UserCheckBox = new CheckBox();
            this.CancelButton1 = new Button();
            this.CreateButton = new Button();
            this.GlobalFieldCheckBox = new CheckBox();
            this.MovePanel.SuspendLayout();
            this.BorderPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MinimizeButton
            // 
            this.MinimizeButton.FlatAppearance.BorderSize = 0;
            this.MinimizeButton.Location = new System.Drawing.Point(339, 81);
            this.MinimizeButton.Margin = new Padding(5, 0, 5, 0);
            // 
            // MaximizeButton
            // 
            this.MaximizeButton.BackgroundImage = ((Image)(resources.GetObject("MaximizeButton.BackgroundImage")));
            this.MaximizeButton.FlatAppearance.BorderSize = 0;
            this.MaximizeButton.Location = new System.Drawing.Point(339, 42);
            this.MaximizeButton.Margin = new Padding(5, 0, 5, 0);
            // 
            // CloseButton
            // 
            this.CloseButton.FlatAppearance.BorderSize = 0;
            this.CloseButton.Location = new System.Drawing.Point(339, 2);
            this.CloseButton.Margin = new Padding(0, 0, 4, 0);
            // 
            // CaptionLabel
            // 
            this.CaptionLabel.Margin = new Padding(5, 0, 5, 0);
            this.CaptionLabel.Size = new System.Drawing.Size(266, 28);
            this.CaptionLabel.Text = "Очистка BravaTro";
            // 
            // MovePanel
            // 
            this.MovePanel.BackColor = System.Drawing.Color.DodgerBlue;
            this.MovePanel.Location = new System.Drawing.Point(3, 2);
            this.MovePanel.Margin = new Padding(4, 4, 0, 4);
            this.MovePanel.Size = new System.Drawing.Size(339, 39);
            // 
            // BorderPanel
            // 
            this.BorderPanel.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            this.BorderPanel.BackColor = System.Drawing.Color.White;
            this.BorderPanel.Controls.Add(this.GlobalFieldCheckBox);
            this.BorderPanel.Controls.Add(this.CancelButton1);
            this.BorderPanel.Controls.Add(this.CreateButton);
            this.BorderPanel.Controls.Add(this.UserCheckBox);
            this.BorderPanel.Controls.Add(this.DocHistoryCheckBox);
            this.BorderPanel.Controls.Add(this.DocDetailCheckBox);
            this.BorderPanel.Controls.Add(this.DocumentCheckBox);
            this.BorderPanel.Controls.Add(this.BarcodeCheckBox);
            this.BorderPanel.Controls.Add(this.TemplateCheckBox);
            this.BorderPanel.Controls.Add(this.TemplateLabel);
            this.BorderPanel.Controls.Add(this.ItemCheckBox);
            this.BorderPanel.Margin = new Padding(5);
            this.BorderPanel.Size = new System.Drawing.Size(384, 463);
            this.BorderPanel.Controls.SetChildIndex(this.MaximizeButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.CloseButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.MinimizeButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.MovePanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.ItemCheckBox, 0);
            this.BorderPanel.Controls.SetChildIndex(this.TemplateLabel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.TemplateCheckBox, 0);
            this.BorderPanel.Controls.SetChildIndex(this.BarcodeCheckBox, 0);
            this.BorderPanel.Controls.SetChildIndex(this.DocumentCheckBox, 0);
            this.BorderPanel.Controls.SetChildIndex(this.DocDetailCheckBox, 0);
            this.BorderPanel.Controls.SetChildIndex(this.DocHistoryCheckBox, 0);
            this.BorderPanel.Controls.SetChildIndex(this.UserCheckBox, 0);
            this.BorderPanel.Controls.SetChildIndex(this.CreateButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.CancelButton1, 0);
            this.BorderPanel.Controls.SetChildIndex(this.GlobalFieldCheckBox, 0);
            // 
            // TemplateLabel
            // 
            this.TemplateLabel.AutoSize = true;
            this.TemplateLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, FontStyle.Bold, GraphicsUnit.Point, (byte)204);
            this.TemplateLabel.ForeColor = System.Drawing.Color.DodgerBlue;
            this.TemplateLabel.Location = new System.Drawing.Point(7, 57);
            this.TemplateLabel.Margin = new Padding(4, 0, 4, 0);
            this.TemplateLabel.Name = "TemplateLabel";
            this.TemplateLabel.Size = new System.Drawing.Size(321, 28);
            this.TemplateLabel.TabIndex = 34;
            this.TemplateLabel.Text = "Выберите таблицы для очистки:";
            // 
            // ItemCheckBox
            // 
            this.ItemCheckBox.AutoSize = true;
            this.ItemCheckBox.FlatStyle = FlatStyle.Flat;
            this.ItemCheckBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, FontStyle.Bold, GraphicsUnit.Point, (byte)204);
            this.ItemCheckBox.ForeColor = System.Drawing.Color.DodgerBlue;
            this.ItemCheckBox.Location = new System.Drawing.Point(12, 90);
            this.ItemCheckBox.Margin = new Padding(4);
            this.ItemCheckBox.Name = "ItemCheckBox";
            this.ItemCheckBox.Size = new System.Drawing.Size(168, 32);
            this.ItemCheckBox.TabIndex = 35;
            this.ItemCheckBox.Text = "Номенклатура";
            this.ItemCheckBox.UseVisualStyleBackColor = true;
            this.ItemCheckBox.CheckedChanged += ItemCheckBox_CheckedChanged;
            // 
            // TemplateCheckBox
            // 
            this.TemplateCheckBox.AutoSize = true;
            this.TemplateCheckBox.FlatStyle = FlatStyle.Flat;
            this.TemplateCheckBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, FontStyle.Bold, GraphicsUnit.Point, (byte)204);
            this.TemplateCheckBox.ForeColor = System.Drawing.Color.DodgerBlue;
            this.TemplateCheckBox.Location = new System.Drawing.Point(12, 128);
            this.TemplateCheckBox.Margin = new Padding(4);
            this.TemplateCheckBox.Name = "TemplateCheckBox";
            this.TemplateCheckBox.Size = new System.Drawing.Size(122, 32);
            this.TemplateCheckBox.TabIndex = 36;
            this.TemplateCheckBox.Text = "Шаблоны";
            this.TemplateCheckBox.UseVisualStyleBackColor = true;
            this.TemplateCheckBox.CheckedChanged += TemplateCheckBox_CheckedChanged;
            // 
            // BarcodeCheckBox
            // 
            this.BarcodeCheckBox.AutoSize = true;
            this.BarcodeCheckBox.FlatStyle = FlatStyle.Flat;
            this.BarcodeCheckBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, FontStyle.Bold, GraphicsUnit.Point, (byte)204);
            this.BarcodeCheckBox.ForeColor = System.Drawing.Color.DodgerBlue;
            this.BarcodeCheckBox.Location = new System.Drawing.Point(12, 166);
            this.BarcodeCheckBox.Margin = new Padding(4);
            this.BarcodeCheckBox.Name = "BarcodeCheckBox";
            this.BarcodeCheckBox.Size = new System.Drawing.Size(151, 32);
            this.BarcodeCheckBox.TabIndex = 37;
            this.BarcodeCheckBox.Text = "Штрих-коды";
            this.BarcodeCheckBox.UseVisualStyleBackColor = true;
            // 
            // DocumentCheckBox
            // 
            this.DocumentCheckBox.AutoSize = true;
            this.DocumentCheckBox.Checked = true;
            this.DocumentCheckBox.CheckState = CheckState.Checked;
            this.DocumentCheckBox.FlatStyle = FlatStyle.Flat;
            this.DocumentCheckBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, FontStyle.Bold, GraphicsUnit.Point, (byte)204);
            this.DocumentCheckBox.ForeColor = System.Drawing.Color.DodgerBlue;
            this.DocumentCheckBox.Location = new System.Drawing.Point(12, 204);
            this.DocumentCheckBox.Margin = new Padding(4);
            this.DocumentCheckBox.Name = "DocumentCheckBox";
            this.DocumentCheckBox.Size = new System.Drawing.Size(140, 32);
            this.DocumentCheckBox.TabIndex = 38;
            this.DocumentCheckBox.Text = "Документы";
            this.DocumentCheckBox.UseVisualStyleBackColor = true;
            this.DocumentCheckBox.CheckedChanged += DocumentCheckBox_CheckedChanged;
            // 
            // DocDetailCheckBox
            // 
            this.DocDetailCheckBox.AutoSize = true;
            this.DocDetailCheckBox.Checked = true;
            this.DocDetailCheckBox.CheckState = CheckState.Checked;
            this.DocDetailCheckBox.Enabled = false;
            this.DocDetailCheckBox.FlatStyle = FlatStyle.Flat;
            this.DocDetailCheckBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, FontStyle.Bold, GraphicsUnit.Point, (byte)204);
            this.DocDetailCheckBox.ForeColor = System.Drawing.Color.DodgerBlue;
            this.DocDetailCheckBox.Location = new System.Drawing.Point(12, 242);
            this.DocDetailCheckBox.Margin = new Padding(4);
            this.DocDetailCheckBox.Name = "DocDetailCheckBox";
            this.DocDetailCheckBox.Size = new System.Drawing.Size(206, 32);
            this.DocDetailCheckBox.TabIndex = 39;
            this.DocDetailCheckBox.Text = "Детали документа";
            this.DocDetailCheckBox.UseVisualStyleBackColor = true;
            // 
            // DocHistoryCheckBox
            // 
            this.DocHistoryCheckBox.AutoSize = true;
            this.DocHistoryCheckBox.Checked = true;
            this.DocHistoryCheckBox.CheckState = CheckState.Checked;
            this.DocHistoryCheckBox.Enabled = false;
            this.DocHistoryCheckBox.FlatStyle = FlatStyle.Flat;
            this.DocHistoryCheckBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, FontStyle.Bold, GraphicsUnit.Point, (byte)204);
            this.DocHistoryCheckBox.ForeColor = System.Drawing.Color.DodgerBlue;
            this.DocHistoryCheckBox.Location = new System.Drawing.Point(12, 281);
            this.DocHistoryCheckBox.Margin = new Padding(4);
            this.DocHistoryCheckBox.Name = "DocHistoryCheckBox";
            this.DocHistoryCheckBox.Size = new System.Drawing.Size(110, 32);
            this.DocHistoryCheckBox.TabIndex = 40;
            this.DocHistoryCheckBox.Text = "История";
            this.DocHistoryCheckBox.UseVisualStyleBackColor = true;
            // 
            // UserCheckBox
            // 
            this.UserCheckBox.AutoSize = true;
            this.UserCheckBox.FlatStyle = FlatStyle.Flat;
            this.UserCheckBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, FontStyle.Bold, GraphicsUnit.Point, (byte)204);
            this.UserCheckBox.ForeColor = System.Drawing.Color.DodgerBlue;
            this.UserCheckBox.Location = new System.Drawing.Point(12, 319);
            this.UserCheckBox.Margin = new Padding(4);
            this.UserCheckBox.Name = "UserCheckBox";
            this.UserCheckBox.Size = new System.Drawing.Size(164, 32);
            this.UserCheckBox.TabIndex = 41;
            this.UserCheckBox.Text = "Пользователи";
            this.UserCheckBox.UseVisualStyleBackColor = true;
            // 
            // CancelButton1
            // 
            this.CancelButton1.BackColor = System.Drawing.Color.White;
            this.CancelButton1.BackgroundImage = ((Image)(resources.GetObject("CancelButton1.BackgroundImage")));
            this.CancelButton1.BackgroundImageLayout = ImageLayout.Zoom;
            this.CancelButton1.DialogResult = DialogResult.Cancel;
            this.CancelButton1.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.CancelButton1.FlatAppearance.BorderSize = 0;
            this.CancelButton1.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.CancelButton1.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.CancelButton1.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.CancelButton1.FlatStyle = FlatStyle.Flat;
            this.CancelButton1.Font = new System.Drawing.Font("Segoe UI", 15.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            this.CancelButton1.ForeColor = System.Drawing.Color.DodgerBlue;
            this.CancelButton1.Location = new System.Drawing.Point(309, 394);
            this.CancelButton1.Margin = new Padding(4, 0, 3, 2);
            this.CancelButton1.Name = "CancelButton1";
            this.CancelButton1.Size = new System.Drawing.Size(72, 66);
            this.CancelButton1.TabIndex = 43;
            this.CancelButton1.TabStop = false;
            this.CancelButton1.UseVisualStyleBackColor = false;
            // 
            // CreateButton
            // 
            this.CreateButton.BackColor = System.Drawing.Color.White;
            this.CreateButton.BackgroundImage = ((Image)(resources.GetObject("CreateButton.BackgroundImage")));
            this.CreateButton.BackgroundImageLayout = ImageLayout.Zoom;
            this.CreateButton.Cursor = Cursors.Default;
            this.CreateButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.CreateButton.FlatAppearance.BorderSize = 0;
            this.CreateButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.CreateButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.CreateButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.CreateButton.FlatStyle = FlatStyle.Flat;
            this.CreateButton.Font = new System.Drawing.Font("Segoe UI", 15.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            this.CreateButton.ForeColor = System.Drawing.Color.DodgerBlue;
            this.CreateButton.Location = new System.Drawing.Point(3, 394);
            this.CreateButton.Margin = new Padding(3, 0, 4, 2);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(72, 66);
            this.CreateButton.TabIndex = 42;
            this.CreateButton.TabStop = false;
            this.CreateButton.UseVisualStyleBackColor = false;
            this.CreateButton.Click += CreateButton_Click;
            this.CreateButton.MouseDown += Button_MouseDown;
            this.CreateButton.MouseUp += Button_MouseUp;
            // 
            // GlobalFieldCheckBox
            // 
            this.GlobalFieldCheckBox.AutoSize = true;
            this.GlobalFieldCheckBox.FlatStyle = FlatStyle.Flat;
            this.GlobalFieldCheckBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, FontStyle.Bold, GraphicsUnit.Point, (byte)204);
            this.GlobalFieldCheckBox.ForeColor = System.Drawing.Color.DodgerBlue;
            this.GlobalFieldCheckBox.Location = new System.Drawing.Point(12, 358);
            this.GlobalFieldCheckBox.Margin = new Padding(4);
            this.GlobalFieldCheckBox.Name = "GlobalFieldCheckBox";
            this.GlobalFieldCheckBox.Size = new System.Drawing.Size(149, 32);
            this.GlobalFieldCheckBox.TabIndex = 44;
            this.GlobalFieldCheckBox.Text = "Общие поля";
            this.GlobalFieldCheckBox.UseVisualStyleBackColor = true;
            // 
            // ClearForm
            // 
            this.AcceptButton = this.CreateButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8f, 16f);
            this.CancelButton = this.CancelButton1;
            this.ClientSize = new System.Drawing.Size(384, 463);
            this.Margin = new Padding(5);
            this.MaximumSize = new System.Drawing.Size(2560, 1270);
            this.Name = "ClearForm";
            this.Padding = new Padding(4, 2, 4, 2);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormClosed += ClearForm_FormClosed;
            this.Load += ClearForm_Load;
            this.MovePanel.ResumeLayout(false);
            this.MovePanel.PerformLayout();
            this.BorderPanel.ResumeLayout(false);
            this.BorderPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
