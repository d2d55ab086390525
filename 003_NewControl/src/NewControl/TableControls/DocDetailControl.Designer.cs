namespace NewControl.TableControls
{
	partial class DocDetailControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if ( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ItemComboBox = new System.Windows.Forms.ComboBox();
			this.BarcodeComboBox = new System.Windows.Forms.ComboBox();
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
			// ItemComboBox
			// 
			this.ItemComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ItemComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ItemComboBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ItemComboBox.ForeColor = System.Drawing.Color.Black;
			this.ItemComboBox.FormattingEnabled = true;
			this.ItemComboBox.Location = new System.Drawing.Point(126, 31);
			this.ItemComboBox.Name = "ItemComboBox";
			this.ItemComboBox.Size = new System.Drawing.Size(121, 29);
			this.ItemComboBox.TabIndex = 32;
			this.ItemComboBox.Visible = false;
			this.ItemComboBox.SelectedIndexChanged += new System.EventHandler(this.ItemComboBox_SelectedIndexChanged);
			this.ItemComboBox.Leave += new System.EventHandler(this.ComboBox_Leave);
			// 
			// BarcodeComboBox
			// 
			this.BarcodeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.BarcodeComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.BarcodeComboBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.BarcodeComboBox.ForeColor = System.Drawing.Color.Black;
			this.BarcodeComboBox.FormattingEnabled = true;
			this.BarcodeComboBox.Location = new System.Drawing.Point(253, 31);
			this.BarcodeComboBox.Name = "BarcodeComboBox";
			this.BarcodeComboBox.Size = new System.Drawing.Size(121, 29);
			this.BarcodeComboBox.TabIndex = 33;
			this.BarcodeComboBox.Visible = false;
			this.BarcodeComboBox.SelectedIndexChanged += new System.EventHandler(this.BarcodeComboBox_SelectedIndexChanged);
			this.BarcodeComboBox.VisibleChanged += new System.EventHandler(this.BarcodeComboBox_VisibleChanged);
			this.BarcodeComboBox.Leave += new System.EventHandler(this.ComboBox_Leave);
			// 
			// TemplateComboBox
			// 
			this.TemplateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.TemplateComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.TemplateComboBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.TemplateComboBox.ForeColor = System.Drawing.Color.Black;
			this.TemplateComboBox.FormattingEnabled = true;
			this.TemplateComboBox.Location = new System.Drawing.Point(380, 31);
			this.TemplateComboBox.Name = "TemplateComboBox";
			this.TemplateComboBox.Size = new System.Drawing.Size(121, 29);
			this.TemplateComboBox.TabIndex = 34;
			this.TemplateComboBox.Visible = false;
			this.TemplateComboBox.SelectedIndexChanged += new System.EventHandler(this.TemplateComboBox_SelectedIndexChanged);
			this.TemplateComboBox.Leave += new System.EventHandler(this.ComboBox_Leave);
			// 
			// DocDetailControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.TemplateComboBox);
			this.Controls.Add(this.BarcodeComboBox);
			this.Controls.Add(this.ItemComboBox);
			this.Name = "DocDetailControl";
			this.Load += new System.EventHandler(this.UserControl_Load);
			this.Resize += new System.EventHandler(this.DocDetailControl_Resize);
			this.Controls.SetChildIndex(this.CreateButton, 0);
			this.Controls.SetChildIndex(this.DeleteButton, 0);
			this.Controls.SetChildIndex(this.ItemComboBox, 0);
			this.Controls.SetChildIndex(this.BarcodeComboBox, 0);
			this.Controls.SetChildIndex(this.TemplateComboBox, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.ComboBox ItemComboBox;
		private System.Windows.Forms.ComboBox BarcodeComboBox;
		private System.Windows.Forms.ComboBox TemplateComboBox;
	}
}
