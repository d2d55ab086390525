namespace NewControl
{
    partial class TemplateControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateControl));
            this.ChangeButton = new System.Windows.Forms.Button();
            this.CopyButton = new System.Windows.Forms.Button();
            this.TemplatePreviewPictureBox = new System.Windows.Forms.PictureBox();
            this.USBPortComboBox = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.TemplatePreviewPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // OneMoreButton
            // 
            this.OneMoreButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.OneMoreButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            // 
            // OneLessButton
            // 
            this.OneLessButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.OneLessButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            // 
            // ToBeginButton
            // 
            this.ToBeginButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.ToBeginButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            // 
            // ToEndButton
            // 
            this.ToEndButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.ToEndButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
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
            // ChangeButton
            // 
            this.ChangeButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ChangeButton.BackgroundImage")));
            this.ChangeButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ChangeButton.Enabled = false;
            this.ChangeButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.ChangeButton.FlatAppearance.BorderSize = 0;
            this.ChangeButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.ChangeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.ChangeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.ChangeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ChangeButton.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ChangeButton.ForeColor = System.Drawing.Color.DodgerBlue;
            this.ChangeButton.Location = new System.Drawing.Point(92, 6);
            this.ChangeButton.Name = "ChangeButton";
            this.ChangeButton.Size = new System.Drawing.Size(40, 40);
            this.ChangeButton.TabIndex = 29;
            this.ChangeButton.TabStop = false;
            this.ChangeButton.UseVisualStyleBackColor = true;
            this.ChangeButton.Click += new System.EventHandler(this.ChangeButton_Click);
            this.ChangeButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Button_MouseDown);
            this.ChangeButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Button_MouseUp);
            // 
            // CopyButton
            // 
            this.CopyButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("CopyButton.BackgroundImage")));
            this.CopyButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.CopyButton.Enabled = false;
            this.CopyButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.CopyButton.FlatAppearance.BorderSize = 0;
            this.CopyButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.CopyButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.CopyButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.CopyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CopyButton.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.CopyButton.ForeColor = System.Drawing.Color.DodgerBlue;
            this.CopyButton.Location = new System.Drawing.Point(138, 6);
            this.CopyButton.Name = "CopyButton";
            this.CopyButton.Size = new System.Drawing.Size(40, 40);
            this.CopyButton.TabIndex = 30;
            this.CopyButton.TabStop = false;
            this.CopyButton.UseVisualStyleBackColor = true;
            this.CopyButton.Click += new System.EventHandler(this.CopyButton_Click);
            this.CopyButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Button_MouseDown);
            this.CopyButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Button_MouseUp);
            // 
            // TemplatePreviewPictureBox
            // 
            this.TemplatePreviewPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.TemplatePreviewPictureBox.Location = new System.Drawing.Point(393, 6);
            this.TemplatePreviewPictureBox.Name = "TemplatePreviewPictureBox";
            this.TemplatePreviewPictureBox.Size = new System.Drawing.Size(100, 50);
            this.TemplatePreviewPictureBox.TabIndex = 31;
            this.TemplatePreviewPictureBox.TabStop = false;
            // 
            // USBPortComboBox
            // 
            this.USBPortComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.USBPortComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.USBPortComboBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.USBPortComboBox.ForeColor = System.Drawing.Color.Black;
            this.USBPortComboBox.FormattingEnabled = true;
            this.USBPortComboBox.Items.AddRange(new object[] {
            "Любой",
            "USB1",
            "USB2",
            "USB3",
            "USB4"});
            this.USBPortComboBox.Location = new System.Drawing.Point(499, 27);
            this.USBPortComboBox.Name = "USBPortComboBox";
            this.USBPortComboBox.Size = new System.Drawing.Size(121, 29);
            this.USBPortComboBox.TabIndex = 33;
            this.USBPortComboBox.Visible = false;
            this.USBPortComboBox.SelectedIndexChanged += new System.EventHandler(this.USBPortComboBox_SelectedIndexChanged);
            this.USBPortComboBox.Leave += new System.EventHandler(this.USBPortComboBox_Leave);
            // 
            // TemplateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.USBPortComboBox);
            this.Controls.Add(this.TemplatePreviewPictureBox);
            this.Controls.Add(this.CopyButton);
            this.Controls.Add(this.ChangeButton);
            this.Name = "TemplateControl";
            this.Load += new System.EventHandler(this.UserControl_Load);
            this.Resize += new System.EventHandler(this.TemplateControl_Resize);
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
            this.Controls.SetChildIndex(this.ChangeButton, 0);
            this.Controls.SetChildIndex(this.CopyButton, 0);
            this.Controls.SetChildIndex(this.TemplatePreviewPictureBox, 0);
            this.Controls.SetChildIndex(this.USBPortComboBox, 0);
            ((System.ComponentModel.ISupportInitialize)(this.TemplatePreviewPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button ChangeButton;
        private System.Windows.Forms.Button CopyButton;
        private System.Windows.Forms.PictureBox TemplatePreviewPictureBox;
        private System.Windows.Forms.ComboBox USBPortComboBox;
    }
}
