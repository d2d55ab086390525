namespace NewControl
{
  partial class DocumentControl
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

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentControl));
      this.DetailsButton = new System.Windows.Forms.Button();
      this.ExportButton = new System.Windows.Forms.Button();
      this.PrintButton = new System.Windows.Forms.Button();
      this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
      this.TemplateComboBox = new System.Windows.Forms.ComboBox();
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
      // DetailsButton
      // 
      this.DetailsButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("DetailsButton.BackgroundImage")));
      this.DetailsButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
      this.DetailsButton.Enabled = false;
      this.DetailsButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
      this.DetailsButton.FlatAppearance.BorderSize = 0;
      this.DetailsButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
      this.DetailsButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
      this.DetailsButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
      this.DetailsButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.DetailsButton.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.DetailsButton.ForeColor = System.Drawing.Color.DodgerBlue;
      this.DetailsButton.Location = new System.Drawing.Point(92, 6);
      this.DetailsButton.Name = "DetailsButton";
      this.DetailsButton.Size = new System.Drawing.Size(40, 40);
      this.DetailsButton.TabIndex = 31;
      this.DetailsButton.TabStop = false;
      this.DetailsButton.UseVisualStyleBackColor = true;
      this.DetailsButton.Click += new System.EventHandler(this.DetailsButton_Click);
      this.DetailsButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Button_MouseDown);
      this.DetailsButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Button_MouseUp);
      // 
      // ExportButton
      // 
      this.ExportButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ExportButton.BackgroundImage")));
      this.ExportButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
      this.ExportButton.Enabled = false;
      this.ExportButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
      this.ExportButton.FlatAppearance.BorderSize = 0;
      this.ExportButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
      this.ExportButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
      this.ExportButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
      this.ExportButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.ExportButton.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.ExportButton.ForeColor = System.Drawing.Color.DodgerBlue;
      this.ExportButton.Location = new System.Drawing.Point(138, 6);
      this.ExportButton.Name = "ExportButton";
      this.ExportButton.Size = new System.Drawing.Size(40, 40);
      this.ExportButton.TabIndex = 33;
      this.ExportButton.TabStop = false;
      this.ExportButton.UseVisualStyleBackColor = true;
      this.ExportButton.Click += new System.EventHandler(this.ExportButton_Click);
      this.ExportButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Button_MouseDown);
      this.ExportButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Button_MouseUp);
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
      this.PrintButton.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.PrintButton.ForeColor = System.Drawing.Color.DodgerBlue;
      this.PrintButton.Location = new System.Drawing.Point(184, 6);
      this.PrintButton.Name = "PrintButton";
      this.PrintButton.Size = new System.Drawing.Size(40, 40);
      this.PrintButton.TabIndex = 34;
      this.PrintButton.TabStop = false;
      this.PrintButton.UseVisualStyleBackColor = true;
      this.PrintButton.Click += new System.EventHandler(this.PrintButton_Click);
      this.PrintButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Button_MouseDown);
      this.PrintButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Button_MouseUp);
      // 
      // dateTimePicker1
      // 
      this.dateTimePicker1.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.dateTimePicker1.Location = new System.Drawing.Point(306, 31);
      this.dateTimePicker1.Margin = new System.Windows.Forms.Padding(0);
      this.dateTimePicker1.Name = "dateTimePicker1";
      this.dateTimePicker1.Size = new System.Drawing.Size(200, 29);
      this.dateTimePicker1.TabIndex = 35;
      this.dateTimePicker1.Visible = false;
      this.dateTimePicker1.ValueChanged += new System.EventHandler(this.dateTimePicker1_ValueChanged);
      this.dateTimePicker1.Leave += new System.EventHandler(this.dateTimePicker1_Leave);
      // 
      // TemplateComboBox
      // 
      this.TemplateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.TemplateComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.TemplateComboBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.TemplateComboBox.ForeColor = System.Drawing.Color.Black;
      this.TemplateComboBox.FormattingEnabled = true;
      this.TemplateComboBox.Location = new System.Drawing.Point(509, 6);
      this.TemplateComboBox.Name = "TemplateComboBox";
      this.TemplateComboBox.Size = new System.Drawing.Size(121, 29);
      this.TemplateComboBox.TabIndex = 36;
      this.TemplateComboBox.Visible = false;
      this.TemplateComboBox.SelectedIndexChanged += new System.EventHandler(this.TemplateComboBox_SelectedIndexChanged);
      this.TemplateComboBox.Leave += new System.EventHandler(this.TemplateComboBox_Leave);
      // 
      // DocumentControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.TemplateComboBox);
      this.Controls.Add(this.dateTimePicker1);
      this.Controls.Add(this.PrintButton);
      this.Controls.Add(this.ExportButton);
      this.Controls.Add(this.DetailsButton);
      this.Name = "DocumentControl";
      this.Load += new System.EventHandler(this.UserControl_Load);
      this.VisibleChanged += new System.EventHandler(this.DocumentControl_VisibleChanged);
      this.Resize += new System.EventHandler(this.DocumentControl_Resize);
      this.Controls.SetChildIndex(this.DeleteButton, 0);
      this.Controls.SetChildIndex(this.CreateButton, 0);
      this.Controls.SetChildIndex(this.DetailsButton, 0);
      this.Controls.SetChildIndex(this.ExportButton, 0);
      this.Controls.SetChildIndex(this.PrintButton, 0);
      this.Controls.SetChildIndex(this.dateTimePicker1, 0);
      this.Controls.SetChildIndex(this.TemplateComboBox, 0);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Button DetailsButton;
    private System.Windows.Forms.Button ExportButton;
    private System.Windows.Forms.Button PrintButton;
    private System.Windows.Forms.DateTimePicker dateTimePicker1;
    private System.Windows.Forms.ComboBox TemplateComboBox;
  }
}
