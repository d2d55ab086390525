namespace NewControl
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using NewControl.Properties;

    public partial class BarcodeControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private Button PrintButton;
        private ComboBox ItemComboBox;
        private ComboBox TemplateComboBox;
        private ComboBox PacketTypeComboBox;
        private ComboBox ItemFilterComboBox;
        private Label ItemFilterDesclabel;
        private Label TemplateFilterDesclabel;
        private ComboBox TemplateFilterComboBox;
        protected Button SearchButton;
        private TextBox SearchTextBox;
        protected Button ClearSearchResultsButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(BarcodeControl));
            this.PrintButton = new Button();
            this.ItemComboBox = new ComboBox();
            this.TemplateComboBox = new ComboBox();
            this.PacketTypeComboBox = new ComboBox();
            this.ItemFilterComboBox = new ComboBox();
            this.ItemFilterDesclabel = new Label();
            this.TemplateFilterDesclabel = new Label();
            this.TemplateFilterComboBox = new ComboBox();
            this.SearchButton = new Button();
            this.SearchTextBox = new TextBox();
            this.ClearSearchResultsButton = new Button();
            SuspendLayout();
            // 
            // PageMaskedTextBox
            // 
            this.PageMaskedTextBox.Location = new Point(912, 546);

            // 
            // OneMoreButton
            // 
            this.OneMoreButton.FlatAppearance.MouseDownBackColor = Color.White;            
            this.OneMoreButton.FlatAppearance.MouseOverBackColor = Color.White;
            this.OneMoreButton.Location = new Point(963, 546);
            // 
            // OneLessButton
            // 
            this.OneLessButton.FlatAppearance.MouseDownBackColor = Color.White;
            this.OneLessButton.FlatAppearance.MouseOverBackColor = Color.White;
            this.OneLessButton.Location = new Point(880, 546);
            // 
            // ToBeginButton
            // 
            this.ToBeginButton.FlatAppearance.MouseDownBackColor = Color.White;            
            this.ToBeginButton.FlatAppearance.MouseOverBackColor = Color.White;
            this.ToBeginButton.Location = new Point(848, 546);
            // 
            // ToEndButton
            // 
            this.ToEndButton.FlatAppearance.MouseDownBackColor = Color.White;
            this.ToEndButton.FlatAppearance.MouseOverBackColor = Color.White;
            this.ToEndButton.Location = new Point(992, 546);
            // 
            // ElementsStatisticLabel
            // 
            this.ElementsStatisticLabel.Location = new Point(2, 551);
            // 
            // CreateButton
            // 
            this.CreateButton.FlatAppearance.BorderColor = Color.White;
            this.CreateButton.FlatAppearance.BorderSize = 0;
            this.CreateButton.FlatAppearance.CheckedBackColor = Color.White;
            this.CreateButton.FlatAppearance.MouseDownBackColor = Color.White;
            this.CreateButton.FlatAppearance.MouseOverBackColor = Color.White;
            // 
            // DeleteButton
            // 
            this.DeleteButton.FlatAppearance.BorderColor = Color.White;
            this.DeleteButton.FlatAppearance.BorderSize = 0;
            this.DeleteButton.FlatAppearance.CheckedBackColor = Color.White;
            this.DeleteButton.FlatAppearance.MouseDownBackColor = Color.White;
            this.DeleteButton.FlatAppearance.MouseOverBackColor = Color.White;
            // 
            // CellTextEdit
            // 
            this.CellTextEdit.Location = new Point(12, 520);
            // 
            // PrintButton
            // 
            this.PrintButton.BackgroundImage = (Image)resources.GetObject("PrintButton.BackgroundImage");
            this.PrintButton.BackgroundImageLayout = ImageLayout.Zoom;
            this.PrintButton.Cursor = Cursors.Default;
            this.PrintButton.Enabled = false;
            this.PrintButton.FlatAppearance.BorderColor = Color.White;
            this.PrintButton.FlatAppearance.BorderSize = 0;
            this.PrintButton.FlatAppearance.CheckedBackColor = Color.White;
            this.PrintButton.FlatAppearance.MouseDownBackColor = Color.White;
            this.PrintButton.FlatAppearance.MouseOverBackColor = Color.White;
            this.PrintButton.FlatStyle = FlatStyle.Flat;
            this.PrintButton.Font = new Font("Segoe UI", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.PrintButton.ForeColor = Color.DodgerBlue;
            this.PrintButton.Location = new Point(92, 6);
            this.PrintButton.Margin = new Padding(3, 0, 3, 0);
            this.PrintButton.Name = "PrintButton";
            this.PrintButton.Size = new Size(40, 40);
            this.PrintButton.TabIndex = 30;
            this.PrintButton.TabStop = false;
            this.PrintButton.UseVisualStyleBackColor = true;
            this.PrintButton.Click += this.PrintButton_Click;
            this.PrintButton.MouseDown += this.Button_MouseDown;
            this.PrintButton.MouseUp += this.Button_MouseUp; 
            // 
            // ItemComboBox
            // 
            this.ItemComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ItemComboBox.FlatStyle = FlatStyle.Flat;
            this.ItemComboBox.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 204);
            this.ItemComboBox.ForeColor = Color.Black;
            this.ItemComboBox.FormattingEnabled = true;
            this.ItemComboBox.Location = new Point(187, 38);
            this.ItemComboBox.Name = "ItemComboBox";
            this.ItemComboBox.Size = new Size(121, 29);
            this.ItemComboBox.TabIndex = 31;
            this.ItemComboBox.Visible = false;
            this.ItemComboBox.SelectedIndexChanged += this.ItemComboBox_SelectedIndexChanged;
            this.ItemComboBox.Leave += this.ItemComboBox_Leave; 
            // 
            // TemplateComboBox
            // 
            this.TemplateComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.TemplateComboBox.FlatStyle = FlatStyle.Flat;
            this.TemplateComboBox.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 204);
            this.TemplateComboBox.ForeColor = Color.Black;
            this.TemplateComboBox.FormattingEnabled = true;
            this.TemplateComboBox.Location = new Point(314, 38);
            this.TemplateComboBox.Name = "TemplateComboBox";
            this.TemplateComboBox.Size = new Size(121, 29);
            this.TemplateComboBox.TabIndex = 32;
            this.TemplateComboBox.Visible = false;
            this.TemplateComboBox.SelectedIndexChanged += this.TemplateComboBox_SelectedIndexChanged;
            this.TemplateComboBox.Leave += this.TemplateComboBox_Leave; 

            // 
            // PacketTypeComboBox
            // 
            this.PacketTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.PacketTypeComboBox.FlatStyle = FlatStyle.Flat;
            this.PacketTypeComboBox.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 204);
            this.PacketTypeComboBox.ForeColor = Color.Black;
            this.PacketTypeComboBox.FormattingEnabled = true;
            this.PacketTypeComboBox.Items.AddRange(new object[] {
            "Все типы",
            "EAN 13",
            "EAN 128",
            "ITF14",
            "EAN 13 + 5",
            "GS1 Omnidirectional",
            "GS1 Stacked Omnidirectional",
            "GS1 Expanded",
            "GS1 Stacked Expanded"});
            this.PacketTypeComboBox.Location = new Point(458, 38);
            this.PacketTypeComboBox.Name = "PacketTypeComboBox";
            this.PacketTypeComboBox.Size = new Size(121, 29);
            this.PacketTypeComboBox.TabIndex = 33;
            this.PacketTypeComboBox.Visible = false;
            this.PacketTypeComboBox.SelectedIndexChanged += this.PacketTypeComboBox_SelectedIndexChanged;
            this.PacketTypeComboBox.Leave += this.PacketTypeComboBox_Leave; 
            // 
            // ItemFilterComboBox
            // 
            this.ItemFilterComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ItemFilterComboBox.FlatStyle = FlatStyle.Flat;
            this.ItemFilterComboBox.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 204);
            this.ItemFilterComboBox.ForeColor = Color.DodgerBlue;
            this.ItemFilterComboBox.FormattingEnabled = true;
            this.ItemFilterComboBox.Location = new Point(274, 6);
            this.ItemFilterComboBox.Name = "ItemFilterComboBox";
            this.ItemFilterComboBox.Size = new Size(424, 29);
            this.ItemFilterComboBox.TabIndex = 34;
            this.ItemFilterComboBox.SelectedIndexChanged += this.ItemFilterComboBox_SelectedIndexChanged;  
            // 
            // ItemFilterDesclabel
            // 
            this.ItemFilterDesclabel.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold);
            this.ItemFilterDesclabel.ForeColor = Color.DodgerBlue;
            this.ItemFilterDesclabel.Location = new Point(137, 6);
            this.ItemFilterDesclabel.Margin = new Padding(2, 0, 2, 0);
            this.ItemFilterDesclabel.Name = "ItemFilterDesclabel";
            this.ItemFilterDesclabel.Size = new Size(132, 29);
            this.ItemFilterDesclabel.TabIndex = 35;
            this.ItemFilterDesclabel.Text = "Номенклатура";
            this.ItemFilterDesclabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // TemplateFilterDesclabel
            // 
            this.TemplateFilterDesclabel.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold);
            this.TemplateFilterDesclabel.ForeColor = Color.DodgerBlue;
            this.TemplateFilterDesclabel.Location = new Point(449, 6);
            this.TemplateFilterDesclabel.Margin = new Padding(2, 0, 2, 0);
            this.TemplateFilterDesclabel.Name = "TemplateFilterDesclabel";
            this.TemplateFilterDesclabel.Size = new Size(83, 29);
            this.TemplateFilterDesclabel.TabIndex = 37;
            this.TemplateFilterDesclabel.Text = "Шаблон";
            this.TemplateFilterDesclabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // TemplateFilterComboBox
            // 
            this.TemplateFilterComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.TemplateFilterComboBox.FlatStyle = FlatStyle.Flat;
            this.TemplateFilterComboBox.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 204);
            this.TemplateFilterComboBox.ForeColor = Color.DodgerBlue;
            this.TemplateFilterComboBox.FormattingEnabled = true;
            this.TemplateFilterComboBox.Location = new Point(536, 6);
            this.TemplateFilterComboBox.Name = "TemplateFilterComboBox";
            this.TemplateFilterComboBox.Size = new Size(400, 29);
            this.TemplateFilterComboBox.TabIndex = 36;
            this.TemplateFilterComboBox.SelectedIndexChanged += this.TemplateFilterComboBox_SelectedIndexChanged;  
            // 
            // SearchButton
            // 
            this.SearchButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.SearchButton.BackgroundImage = (Image)resources.GetObject("SearchButton.BackgroundImage");
            this.SearchButton.BackgroundImageLayout = ImageLayout.Zoom;
            this.SearchButton.Cursor = Cursors.Default;
            this.SearchButton.FlatAppearance.BorderColor = Color.White;
            this.SearchButton.FlatAppearance.BorderSize = 0;
            this.SearchButton.FlatAppearance.CheckedBackColor = Color.White;
            this.SearchButton.FlatAppearance.MouseDownBackColor = Color.White;
            this.SearchButton.FlatAppearance.MouseOverBackColor = Color.White;
            this.SearchButton.FlatStyle = FlatStyle.Flat;
            this.SearchButton.Font = new Font("Segoe UI", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.SearchButton.ForeColor = Color.DodgerBlue;
            this.SearchButton.Location = new Point(952, 38);
            this.SearchButton.Margin = new Padding(3, 0, 3, 0);
            this.SearchButton.Name = "SearchButton";
            this.SearchButton.Size = new Size(30, 30);
            this.SearchButton.TabIndex = 38;
            this.SearchButton.TabStop = false;
            this.toolTip1.SetToolTip(this.SearchButton, "Поиск по наименованию товара");
            this.SearchButton.UseVisualStyleBackColor = true;
            this.SearchButton.Click += this.SearchButton_Click;  
            // 
            // SearchTextBox
            // 
            this.SearchTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.SearchTextBox.Location = new Point(846, 44);
            this.SearchTextBox.Name = "SearchTextBox";
            this.SearchTextBox.Size = new Size(100, 20);
            this.SearchTextBox.TabIndex = 39;
            this.toolTip1.SetToolTip(this.SearchTextBox, "Введите наименование товара для поиска.");
            this.SearchTextBox.KeyDown += this.SearchTextBox_KeyDown; 
            // 
            // ClearSearchResultsButton
            // 
            this.ClearSearchResultsButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.ClearSearchResultsButton.BackgroundImage = Resources.Clear;
            this.ClearSearchResultsButton.BackgroundImageLayout = ImageLayout.Zoom;
            this.ClearSearchResultsButton.Cursor = Cursors.Default;
            this.ClearSearchResultsButton.FlatAppearance.BorderColor = Color.White;
            this.ClearSearchResultsButton.FlatAppearance.BorderSize = 0;
            this.ClearSearchResultsButton.FlatAppearance.CheckedBackColor = Color.White;
            this.ClearSearchResultsButton.FlatAppearance.MouseDownBackColor = Color.White;
            this.ClearSearchResultsButton.FlatAppearance.MouseOverBackColor = Color.White;
            this.ClearSearchResultsButton.FlatStyle = FlatStyle.Flat;
            this.ClearSearchResultsButton.Font = new Font("Segoe UI", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.ClearSearchResultsButton.ForeColor = Color.DodgerBlue;
            this.ClearSearchResultsButton.Location = new Point(988, 38);
            this.ClearSearchResultsButton.Margin = new Padding(3, 0, 3, 0);
            this.ClearSearchResultsButton.Name = "ClearSearchResultsButton";
            this.ClearSearchResultsButton.Size = new Size(30, 30);
            this.ClearSearchResultsButton.TabIndex = 40;
            this.ClearSearchResultsButton.TabStop = false;
            this.toolTip1.SetToolTip(this.ClearSearchResultsButton, "Очистить результаты поиска");
            this.ClearSearchResultsButton.UseVisualStyleBackColor = true;
            this.ClearSearchResultsButton.Click += this.ClearSearchResultsButton_Click; 
            // 
            // BarcodeControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.ClearSearchResultsButton);
            this.Controls.Add(this.SearchTextBox);
            this.Controls.Add(this.SearchButton);
            this.Controls.Add(this.TemplateFilterDesclabel);
            this.Controls.Add(this.TemplateFilterComboBox);
            this.Controls.Add(this.ItemFilterDesclabel);
            this.Controls.Add(this.ItemFilterComboBox);
            this.Controls.Add(this.PacketTypeComboBox);
            this.Controls.Add(this.TemplateComboBox);
            this.Controls.Add(this.ItemComboBox);
            this.Controls.Add(this.PrintButton);
            this.Margin = new Padding(5);
            this.Name = "BarcodeControl";
            this.Size = new Size(1024, 575);
            this.Load += this.UserControl_Load;
            this.Resize += this.BarcodeControl_Resize; 

            this.Controls.SetChildIndex(this.CellTextEdit, 0);
            this.Controls.SetChildIndex(this.PrintButton, 0);
            this.Controls.SetChildIndex(this.ItemComboBox, 0);
            this.Controls.SetChildIndex(this.TemplateComboBox, 0);
            this.Controls.SetChildIndex(this.PacketTypeComboBox, 0);
            this.Controls.SetChildIndex(this.ItemFilterComboBox, 0);
            this.Controls.SetChildIndex(this.ItemFilterDesclabel, 0);
            this.Controls.SetChildIndex(this.TemplateFilterComboBox, 0);
            this.Controls.SetChildIndex(this.TemplateFilterDesclabel, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.ElementsOnpageComboBox1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.ElementsStatisticLabel, 0);
            this.Controls.SetChildIndex(this.ToEndButton, 0);
            this.Controls.SetChildIndex(this.ToBeginButton, 0);
            this.Controls.SetChildIndex(this.OneLessButton, 0);
            this.Controls.SetChildIndex(this.OneMoreButton, 0);
            this.Controls.SetChildIndex(this.PageMaskedTextBox, 0);
            this.Controls.SetChildIndex(this.DeleteButton, 0);
            this.Controls.SetChildIndex(this.CreateButton, 0);
            this.Controls.SetChildIndex(this.SearchButton, 0);
            this.Controls.SetChildIndex(this.SearchTextBox, 0);
            this.Controls.SetChildIndex(this.ClearSearchResultsButton, 0);

            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
