/*
 * Dialog that edits either the weight rule or the packet-count rule of one Barcode, depending on
 * the constructor flag. The constructor maps the barcode's current rule and limits onto a
 * five-item combo box and the value boxes. Changing the selection shows, hides and resets fields.
 * Each text edit is filtered and re-runs CreateCheck to enable or disable the accept button.
 * Nothing is written back until the form closes with DialogResult.OK; AddRule_FormClosed then
 * turns the selection and entered values into the barcode's rule and min/max fields, applying the
 * percentage tolerance for weight.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NewControl.Forms;
using NewControl.Properties;
using NewControl.Utils;
using ValroDor;

#endregion

namespace NewControl.AddForms {
	public class AddRule: MetroForm {
		/// <summary>
		/// True when editing the weight rule, false for the count rule; selects double or int
		/// filtering, accuracy-field visibility and which barcode fields are written on close.
		/// </summary>
		private bool changeValue;
#region Авто-код

		private System.ComponentModel.IContainer components;
		
		
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Value boxes accept at most 9 characters and accuracy boxes 2, so a tolerance can be at
		/// most 99 percent; Enter triggers CreateButton, and CancelButton1 closes with
		/// DialogResult.Cancel.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddRule));
			this.RuleLabel = new System.Windows.Forms.Label();
			this.RuleComboBox = new System.Windows.Forms.ComboBox();
			this.MinValueLabel = new System.Windows.Forms.Label();
			this.MinValueTextBox = new System.Windows.Forms.TextBox();
			this.MinValueAccuracyLabel = new System.Windows.Forms.Label();
			this.MinValueAccuracyTextBox = new System.Windows.Forms.TextBox();
			this.MaxValueLabel = new System.Windows.Forms.Label();
			this.MaxValueTextBox = new System.Windows.Forms.TextBox();
			this.MaxValueAccuracyLabel = new System.Windows.Forms.Label();
			this.MaxValueAccuracyTextBox = new System.Windows.Forms.TextBox();
			this.CreateButton = new System.Windows.Forms.Button();
			this.CancelButton1 = new System.Windows.Forms.Button();
			this.MovePanel.SuspendLayout();
			this.BorderPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// MinimizeButton
			// 
			this.MinimizeButton.FlatAppearance.BorderSize = 0;
			this.MinimizeButton.Location = new System.Drawing.Point(361, 3);
			// 
			// MaximizeButton
			// 
			this.MaximizeButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("MaximizeButton.BackgroundImage")));
			this.MaximizeButton.FlatAppearance.BorderSize = 0;
			this.MaximizeButton.Location = new System.Drawing.Point(399, 3);
			// 
			// CloseButton
			// 
			this.CloseButton.FlatAppearance.BorderSize = 0;
			this.CloseButton.Location = new System.Drawing.Point(434, 2);
			this.CloseButton.Margin = new System.Windows.Forms.Padding(0);
			// 
			// CaptionLabel
			// 
			this.CaptionLabel.Size = new System.Drawing.Size(174, 21);
			this.CaptionLabel.Text = "Контроль количества";
			// 
			// MovePanel
			// 
			this.MovePanel.BackColor = System.Drawing.Color.DodgerBlue;
			this.MovePanel.Location = new System.Drawing.Point(2, 2);
			this.MovePanel.Margin = new System.Windows.Forms.Padding(0);
			this.MovePanel.Size = new System.Drawing.Size(432, 32);
			// 
			// BorderPanel
			// 
			this.BorderPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.BorderPanel.BackColor = System.Drawing.Color.White;
			this.BorderPanel.Controls.Add(this.CancelButton1);
			this.BorderPanel.Controls.Add(this.CreateButton);
			this.BorderPanel.Controls.Add(this.RuleLabel);
			this.BorderPanel.Controls.Add(this.RuleComboBox);
			this.BorderPanel.Controls.Add(this.MinValueLabel);
			this.BorderPanel.Controls.Add(this.MinValueTextBox);
			this.BorderPanel.Controls.Add(this.MaxValueAccuracyTextBox);
			this.BorderPanel.Controls.Add(this.MinValueAccuracyLabel);
			this.BorderPanel.Controls.Add(this.MaxValueAccuracyLabel);
			this.BorderPanel.Controls.Add(this.MinValueAccuracyTextBox);
			this.BorderPanel.Controls.Add(this.MaxValueTextBox);
			this.BorderPanel.Controls.Add(this.MaxValueLabel);
			this.BorderPanel.Size = new System.Drawing.Size(468, 277);
			this.BorderPanel.Controls.SetChildIndex(this.MaxValueLabel, 0);
			this.BorderPanel.Controls.SetChildIndex(this.MaxValueTextBox, 0);
			this.BorderPanel.Controls.SetChildIndex(this.MinValueAccuracyTextBox, 0);
			this.BorderPanel.Controls.SetChildIndex(this.MaxValueAccuracyLabel, 0);
			this.BorderPanel.Controls.SetChildIndex(this.MinValueAccuracyLabel, 0);
			this.BorderPanel.Controls.SetChildIndex(this.MaxValueAccuracyTextBox, 0);
			this.BorderPanel.Controls.SetChildIndex(this.MinValueTextBox, 0);
			this.BorderPanel.Controls.SetChildIndex(this.MaximizeButton, 0);
			this.BorderPanel.Controls.SetChildIndex(this.MinValueLabel, 0);
			this.BorderPanel.Controls.SetChildIndex(this.CloseButton, 0);
			this.BorderPanel.Controls.SetChildIndex(this.RuleComboBox, 0);
			this.BorderPanel.Controls.SetChildIndex(this.RuleLabel, 0);
			this.BorderPanel.Controls.SetChildIndex(this.MinimizeButton, 0);
			this.BorderPanel.Controls.SetChildIndex(this.CreateButton, 0);
			this.BorderPanel.Controls.SetChildIndex(this.MovePanel, 0);
			this.BorderPanel.Controls.SetChildIndex(this.CancelButton1, 0);
			// 
			// RuleLabel
			// 
			this.RuleLabel.AutoSize = true;
			this.RuleLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.RuleLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.RuleLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.RuleLabel.Location = new System.Drawing.Point(5, 49);
			this.RuleLabel.Name = "RuleLabel";
			this.RuleLabel.Size = new System.Drawing.Size(121, 21);
			this.RuleLabel.TabIndex = 45;
			this.RuleLabel.Text = "Контроль веса";
			// 
			// RuleComboBox
			// 
			this.RuleComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.RuleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.RuleComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.RuleComboBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.RuleComboBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.RuleComboBox.FormattingEnabled = true;
			this.RuleComboBox.Items.AddRange(new object[] {
            "Не контролировать",
            "Не меньше",
            "Не больше",
            "Диапазон",
            "Точное значение"});
			this.RuleComboBox.Location = new System.Drawing.Point(226, 46);
			this.RuleComboBox.Margin = new System.Windows.Forms.Padding(6);
			this.RuleComboBox.Name = "RuleComboBox";
			this.RuleComboBox.Size = new System.Drawing.Size(230, 29);
			this.RuleComboBox.TabIndex = 44;
			this.RuleComboBox.SelectedIndexChanged += new System.EventHandler(this.RuleComboBox_SelectedIndexChanged);
			// 
			// MinValueLabel
			// 
			this.MinValueLabel.AutoSize = true;
			this.MinValueLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.MinValueLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MinValueLabel.Location = new System.Drawing.Point(5, 84);
			this.MinValueLabel.Name = "MinValueLabel";
			this.MinValueLabel.Size = new System.Drawing.Size(212, 21);
			this.MinValueLabel.TabIndex = 46;
			this.MinValueLabel.Text = "Минимальное количество";
			// 
			// MinValueTextBox
			// 
			this.MinValueTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.MinValueTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.MinValueTextBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.MinValueTextBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MinValueTextBox.Location = new System.Drawing.Point(226, 82);
			this.MinValueTextBox.Margin = new System.Windows.Forms.Padding(6);
			this.MinValueTextBox.MaxLength = 9;
			this.MinValueTextBox.Name = "MinValueTextBox";
			this.MinValueTextBox.Size = new System.Drawing.Size(230, 29);
			this.MinValueTextBox.TabIndex = 47;
			this.MinValueTextBox.TextChanged += new System.EventHandler(this.ValueTextBox_TextChanged);
			// 
			// MinValueAccuracyLabel
			// 
			this.MinValueAccuracyLabel.AutoSize = true;
			this.MinValueAccuracyLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.MinValueAccuracyLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MinValueAccuracyLabel.Location = new System.Drawing.Point(5, 119);
			this.MinValueAccuracyLabel.Name = "MinValueAccuracyLabel";
			this.MinValueAccuracyLabel.Size = new System.Drawing.Size(133, 21);
			this.MinValueAccuracyLabel.TabIndex = 48;
			this.MinValueAccuracyLabel.Text = "Погрешность, %";
			// 
			// MinValueAccuracyTextBox
			// 
			this.MinValueAccuracyTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.MinValueAccuracyTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.MinValueAccuracyTextBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.MinValueAccuracyTextBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MinValueAccuracyTextBox.Location = new System.Drawing.Point(226, 117);
			this.MinValueAccuracyTextBox.Margin = new System.Windows.Forms.Padding(6);
			this.MinValueAccuracyTextBox.MaxLength = 2;
			this.MinValueAccuracyTextBox.Name = "MinValueAccuracyTextBox";
			this.MinValueAccuracyTextBox.Size = new System.Drawing.Size(230, 29);
			this.MinValueAccuracyTextBox.TabIndex = 49;
			this.MinValueAccuracyTextBox.Text = "0";
			this.MinValueAccuracyTextBox.TextChanged += new System.EventHandler(this.ValueTextBox_TextChanged);
			// 
			// MaxValueLabel
			// 
			this.MaxValueLabel.AutoSize = true;
			this.MaxValueLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.MaxValueLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MaxValueLabel.Location = new System.Drawing.Point(5, 154);
			this.MaxValueLabel.Name = "MaxValueLabel";
			this.MaxValueLabel.Size = new System.Drawing.Size(179, 21);
			this.MaxValueLabel.TabIndex = 50;
			this.MaxValueLabel.Text = "Максимальный вес, кг";
			// 
			// MaxValueTextBox
			// 
			this.MaxValueTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.MaxValueTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.MaxValueTextBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.MaxValueTextBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MaxValueTextBox.Location = new System.Drawing.Point(226, 152);
			this.MaxValueTextBox.Margin = new System.Windows.Forms.Padding(6);
			this.MaxValueTextBox.MaxLength = 9;
			this.MaxValueTextBox.Name = "MaxValueTextBox";
			this.MaxValueTextBox.Size = new System.Drawing.Size(230, 29);
			this.MaxValueTextBox.TabIndex = 51;
			this.MaxValueTextBox.TextChanged += new System.EventHandler(this.ValueTextBox_TextChanged);
			// 
			// MaxValueAccuracyLabel
			// 
			this.MaxValueAccuracyLabel.AutoSize = true;
			this.MaxValueAccuracyLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.MaxValueAccuracyLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MaxValueAccuracyLabel.Location = new System.Drawing.Point(5, 189);
			this.MaxValueAccuracyLabel.Name = "MaxValueAccuracyLabel";
			this.MaxValueAccuracyLabel.Size = new System.Drawing.Size(133, 21);
			this.MaxValueAccuracyLabel.TabIndex = 52;
			this.MaxValueAccuracyLabel.Text = "Погрешность, %";
			// 
			// MaxValueAccuracyTextBox
			// 
			this.MaxValueAccuracyTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.MaxValueAccuracyTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.MaxValueAccuracyTextBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.MaxValueAccuracyTextBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MaxValueAccuracyTextBox.Location = new System.Drawing.Point(226, 187);
			this.MaxValueAccuracyTextBox.Margin = new System.Windows.Forms.Padding(6);
			this.MaxValueAccuracyTextBox.MaxLength = 2;
			this.MaxValueAccuracyTextBox.Name = "MaxValueAccuracyTextBox";
			this.MaxValueAccuracyTextBox.Size = new System.Drawing.Size(230, 29);
			this.MaxValueAccuracyTextBox.TabIndex = 53;
			this.MaxValueAccuracyTextBox.Text = "0";
			this.MaxValueAccuracyTextBox.TextChanged += new System.EventHandler(this.ValueTextBox_TextChanged);
			// 
			// CreateButton
			// 
			this.CreateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.CreateButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("CreateButton.BackgroundImage")));
			this.CreateButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.CreateButton.Cursor = System.Windows.Forms.Cursors.Default;
			this.CreateButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
			this.CreateButton.FlatAppearance.BorderSize = 0;
			this.CreateButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
			this.CreateButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			this.CreateButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
			this.CreateButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.CreateButton.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.CreateButton.ForeColor = System.Drawing.Color.DodgerBlue;
			this.CreateButton.Location = new System.Drawing.Point(2, 221);
			this.CreateButton.Margin = new System.Windows.Forms.Padding(2, 0, 0, 2);
			this.CreateButton.Name = "CreateButton";
			this.CreateButton.Size = new System.Drawing.Size(54, 54);
			this.CreateButton.TabIndex = 54;
			this.CreateButton.TabStop = false;
			this.CreateButton.UseVisualStyleBackColor = true;
			this.CreateButton.EnabledChanged += new System.EventHandler(this.CreateButton_EnabledChanged);
			this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
			this.CreateButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Button_MouseDown);
			this.CreateButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Button_MouseUp);
			// 
			// CancelButton1
			// 
			this.CancelButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelButton1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("CancelButton1.BackgroundImage")));
			this.CancelButton1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.CancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButton1.FlatAppearance.BorderColor = System.Drawing.Color.White;
			this.CancelButton1.FlatAppearance.BorderSize = 0;
			this.CancelButton1.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
			this.CancelButton1.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			this.CancelButton1.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
			this.CancelButton1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.CancelButton1.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.CancelButton1.ForeColor = System.Drawing.Color.DodgerBlue;
			this.CancelButton1.Location = new System.Drawing.Point(412, 221);
			this.CancelButton1.Margin = new System.Windows.Forms.Padding(0, 0, 2, 2);
			this.CancelButton1.Name = "CancelButton1";
			this.CancelButton1.Size = new System.Drawing.Size(54, 54);
			this.CancelButton1.TabIndex = 55;
			this.CancelButton1.TabStop = false;
			this.CancelButton1.UseVisualStyleBackColor = true;
			this.CancelButton1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Button_MouseDown);
			this.CancelButton1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Button_MouseUp);
			// 
			// AddRule
			// 
			this.AcceptButton = this.CreateButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(468, 277);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddRule";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Контроль количества";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AddRule_FormClosed);
			this.Load += new System.EventHandler(this.AddRule_Load);
			this.MovePanel.ResumeLayout(false);
			this.MovePanel.PerformLayout();
			this.BorderPanel.ResumeLayout(false);
			this.BorderPanel.PerformLayout();
			this.ResumeLayout(false);
			
		}
		
		private System.Windows.Forms.ComboBox RuleComboBox;
		private System.Windows.Forms.Label RuleLabel;
		private System.Windows.Forms.Label MinValueLabel;
		private System.Windows.Forms.TextBox MinValueTextBox;
		private System.Windows.Forms.Label MinValueAccuracyLabel;
		private System.Windows.Forms.TextBox MinValueAccuracyTextBox;
		private System.Windows.Forms.Label MaxValueLabel;
		private System.Windows.Forms.TextBox MaxValueTextBox;
		private System.Windows.Forms.Label MaxValueAccuracyLabel;
		private System.Windows.Forms.TextBox MaxValueAccuracyTextBox;
		private System.Windows.Forms.Button CreateButton;
		private System.Windows.Forms.Button CancelButton1;
		
		#endregion
		/// <summary>
		/// The edited object, changed in place on an OK close, so the caller sees the result
		/// through its own reference.
		/// </summary>
		public Barcode barcode;

		public AddRule(Barcode bar, bool changeWeight) {
			InitializeComponent();					
			// Pins the close button 2 pixels from the right edge and stretches the drag panel up
			// to 2 pixels before it.
			CloseButton.Left = Width - 2 - CloseButton.Width;
			MovePanel.Width = CloseButton.Left - 2;
			changeValue = changeWeight;
			
			barcode = bar;
			
			if (changeWeight) {
				CaptionLabel.Text = "Контроль веса";
				MinValueLabel.Text = "Минимальный вес, кг";
				MinValueAccuracyLabel.Text = "Погрешность, %";
				MaxValueLabel.Text = "Максимальный вес, кг";
				MaxValueAccuracyLabel.Text = "Погрешность, %";
				RuleLabel.Text = "Контроль веса";
				
				// dont_control selects index 0 and range selects index 1; any other rule selects 4
				// when min equals max, else 3. Example: MinWeight 9.5 and MaxWeight 10.5 give
				// index 3. Setting SelectedIndex fires RuleComboBox_SelectedIndexChanged, which
				// may reset the boxes.
				if (barcode.WeightRule == Barcode.ValueRule.dont_control)
					RuleComboBox.SelectedIndex = 0;
				else if (barcode.WeightRule == Barcode.ValueRule.range)
					RuleComboBox.SelectedIndex = 1;
				else RuleComboBox.SelectedIndex = barcode.MaxWeight == barcode.MinWeight ? 4 : 3;
				
				// Assigned after SelectedIndex so the handler's resets do not overwrite them. The
				// stored limits already include any tolerance, so they load with the accuracy
				// boxes at 0.
				MaxValueTextBox.Text = barcode.MaxWeight.ToString();
				MinValueTextBox.Text = barcode.MinWeight.ToString();
			}
			else
			{
				CaptionLabel.Text = "Контроль количества";
				MinValueLabel.Text = "Минимальное количество";
				MinValueAccuracyLabel.Text = "Погрешность, %";
				MaxValueLabel.Text = "Максимальное количество";
				MaxValueAccuracyLabel.Text = "Погрешность, %";
				RuleLabel.Text = "Контроль количества";
				// Count rules have no tolerance, so the accuracy fields stay hidden and keep their
				// designer text "0".
				MinValueAccuracyLabel.Visible = false;
				MaxValueAccuracyLabel.Visible = false;
				MinValueAccuracyTextBox.Visible = false;
				MaxValueAccuracyTextBox.Visible = false;
				
				if (barcode.CountRule == Barcode.ValueRule.dont_control)
					RuleComboBox.SelectedIndex = 0;
				else if (barcode.CountRule == Barcode.ValueRule.range)
					RuleComboBox.SelectedIndex = 1;
				else RuleComboBox.SelectedIndex = barcode.MaxPacketCount == barcode.MinPacketCount ? 4 : 3;
				
				MaxValueTextBox.Text = barcode.MaxPacketCount.ToString();
				MinValueTextBox.Text = barcode.MinPacketCount.ToString();
			}
		}
		
		/// <summary>
		/// Close raises FormClosed, where the OK result causes the barcode to be updated.
		/// </summary>
		private void CreateButton_Click(object sender, EventArgs e)
		{		
			DialogResult = DialogResult.OK;
			Close();
		}
		
		private void ValueTextBox_TextChanged(object sender, EventArgs e)
		{
			TextBox tb = sender as TextBox;
			if (tb == null) return;
			// Unsubscribed so that assigning tb.Text below does not re-enter this handler.
			tb.TextChanged -= ValueTextBox_TextChanged;
			int selectionStart = tb.SelectionStart;
			int textLength = tb.TextLength;

			// Weight values go through TestDouble, while accuracy boxes and all count values go
			// through TestInt; the choice depends on the control name containing "Accuracy".
			tb.Text = changeValue && !tb.Name.Contains("Accuracy") ?
				TestValue.TestDouble(tb.Text) :
				TestValue.TestInt(tb.Text);

			// Moves the caret back by the number of characters the filter removed, clamped at 0.
			// Example: 4 characters with the caret at 4, filtered to 3, leaves the caret at 3.
			if (tb.TextLength != textLength) selectionStart -= (textLength - tb.TextLength);
			tb.SelectionStart = selectionStart < 0 ? 0 : selectionStart;
			tb.SelectionLength = 0;
			
			tb.TextChanged += ValueTextBox_TextChanged;
			CreateButton.Enabled = CreateCheck();
		}
		
		void RuleComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{		
			// Each case decides which rows are visible and relabels the min row. Assigning Text
			// here fires ValueTextBox_TextChanged, which recomputes CreateButton.Enabled.
			switch (RuleComboBox.SelectedIndex)
			{
				// With no control, every row is hidden and reset so hidden boxes hold valid
				// numbers: min "0", max "1", accuracies "0".
				case 0:
					MinValueAccuracyLabel.Visible = false;
					MinValueAccuracyTextBox.Visible = false;
					MinValueAccuracyTextBox.Text = "0";
					MinValueLabel.Visible = false;
					MinValueTextBox.Visible = false;
					MinValueTextBox.Text = "0";
					MaxValueAccuracyLabel.Visible = false;
					MaxValueAccuracyTextBox.Visible = false;
					MaxValueAccuracyTextBox.Text = "0";
					MaxValueLabel.Visible = false;
					MaxValueTextBox.Visible = false;
					MaxValueTextBox.Text = "1";
					break;
				case 1:
					MinValueAccuracyLabel.Visible = changeValue;
					MinValueAccuracyTextBox.Visible = changeValue;
					MinValueLabel.Text = changeValue ? "Минимальный вес, кг" : "Минимальное количество";
					MinValueLabel.Visible = true;
					MinValueTextBox.Visible = true;
					MaxValueAccuracyLabel.Visible = false;
					MaxValueAccuracyTextBox.Visible = false;
					MaxValueAccuracyTextBox.Text = "0";
					MaxValueLabel.Visible = false;
					MaxValueTextBox.Visible = false;
					MaxValueTextBox.Text = "1";
					break;
				// "Не больше" reuses the min row under a maximum label; FormClosed reads this
				// limit from MinValueTextBox.
				case 2:
					MinValueAccuracyLabel.Visible = changeValue;
					MinValueAccuracyTextBox.Visible = changeValue;
					MinValueLabel.Text = changeValue ? "Максимальный вес, кг" : "Максимальное количество";
					MinValueLabel.Visible = true;
					MinValueTextBox.Visible = true;
					MaxValueAccuracyLabel.Visible = false;
					MaxValueAccuracyTextBox.Visible = false;
					MaxValueAccuracyTextBox.Text = "0";
					MaxValueLabel.Visible = false;
					MaxValueTextBox.Visible = false;
					MaxValueTextBox.Text = "1";
					break;
				case 3:
					MinValueAccuracyLabel.Visible = changeValue;
					MinValueAccuracyTextBox.Visible = changeValue;
					MinValueLabel.Text = changeValue ? "Минимальный вес, кг" : "Минимальное количество";
					MinValueLabel.Visible = true;
					MinValueTextBox.Visible = true;
					MaxValueAccuracyLabel.Visible = changeValue;
					MaxValueAccuracyTextBox.Visible = changeValue;
					MaxValueLabel.Visible = true;
					MaxValueTextBox.Visible = true;
					// No text changes here, so the range test is repeated directly; with either
					// box empty, the button state is left as it was.
					if (!String.IsNullOrEmpty(MinValueTextBox.Text) && !String.IsNullOrEmpty(MaxValueTextBox.Text))
						CreateButton.Enabled = Convert.ToDouble(MinValueTextBox.Text) <= Convert.ToDouble(MaxValueTextBox.Text);
					break;
				case 4:
					MinValueAccuracyLabel.Visible = changeValue;
					MinValueAccuracyTextBox.Visible = changeValue;
					MinValueLabel.Text = changeValue ? "Вес, кг" : "Количество";
					MinValueLabel.Visible = true;
					MinValueTextBox.Visible = true;
					MaxValueAccuracyLabel.Visible = false;
					MaxValueAccuracyTextBox.Visible = false;
					MaxValueAccuracyTextBox.Text = "0";
					MaxValueLabel.Visible = false;
					MaxValueTextBox.Visible = false;
					MaxValueTextBox.Text = "1";
					break;
			}
		}
		
		void AddRule_FormClosed(object sender, FormClosedEventArgs e)
		{		
			// Any close other than through CreateButton leaves the barcode untouched.
			if (DialogResult != DialogResult.OK) return;
			if (changeValue)
			{
				if (String.IsNullOrEmpty(MinValueAccuracyTextBox.Text)) MinValueAccuracyTextBox.Text = "0";
				if (String.IsNullOrEmpty(MaxValueAccuracyTextBox.Text)) MaxValueAccuracyTextBox.Text = "0";
				
				// Indexes 2, 3 and 4 all map to exact; the index is checked again below to tell
				// them apart.
				barcode.WeightRule = RuleComboBox.SelectedIndex == 0 ? Barcode.ValueRule.dont_control :
					RuleComboBox.SelectedIndex == 1 ? Barcode.ValueRule.range : Barcode.ValueRule.exact;
				
				if (barcode.WeightRule == Barcode.ValueRule.dont_control) {
					barcode.MinWeight = 0;
					barcode.MaxWeight = 0;
				}
				else if (barcode.WeightRule == Barcode.ValueRule.range) {
					barcode.MaxWeight = 0;
					// Lower bound reduced by the tolerance: 10 with 5 percent gives 10 - 0.1 * 5 =
					// 9.5, and MaxWeight 0 marks no upper bound.
					barcode.MinWeight = Convert.ToDouble(MinValueTextBox.Text) - (Convert.ToDouble(MinValueTextBox.Text) / 100)
						* Convert.ToDouble(MinValueAccuracyTextBox.Text);
				}
				else if (RuleComboBox.SelectedIndex == 2) {
					barcode.MinWeight = 0;
					// Upper bound raised by the tolerance: 10 with 5 percent gives 10.5, and
					// MinWeight is 0.
					barcode.MaxWeight = Convert.ToDouble(MinValueTextBox.Text) + (Convert.ToDouble(MinValueTextBox.Text) / 100)
						* Convert.ToDouble(MinValueAccuracyTextBox.Text);
				}
				else if (RuleComboBox.SelectedIndex == 3) {
					barcode.MaxWeight = Convert.ToDouble(MaxValueTextBox.Text) + (Convert.ToDouble(MaxValueTextBox.Text) / 100)
						* Convert.ToDouble(MaxValueAccuracyTextBox.Text);
					barcode.MinWeight = Convert.ToDouble(MinValueTextBox.Text) - (Convert.ToDouble(MinValueTextBox.Text) / 100)
						* Convert.ToDouble(MinValueAccuracyTextBox.Text);
				}
				else {
					// Both limits come from the single min box: 10 with 5 percent gives 10.5 and
					// 9.5. With 0 percent both are 10, which reopens as index 4.
					barcode.MaxWeight = Convert.ToDouble(MinValueTextBox.Text) + (Convert.ToDouble(MinValueTextBox.Text) / 100)
						* Convert.ToDouble(MinValueAccuracyTextBox.Text);
					barcode.MinWeight = Convert.ToDouble(MinValueTextBox.Text) - (Convert.ToDouble(MinValueTextBox.Text) / 100)
						* Convert.ToDouble(MinValueAccuracyTextBox.Text);
				}
			}
			else
			{
				// Counts are stored as entered, without tolerance.
				barcode.CountRule = RuleComboBox.SelectedIndex == 0 ? Barcode.ValueRule.dont_control :
					RuleComboBox.SelectedIndex == 1 ? Barcode.ValueRule.range : Barcode.ValueRule.exact;
				
				if (barcode.CountRule == Barcode.ValueRule.dont_control) {
					barcode.MinPacketCount = 0;
					barcode.MaxPacketCount = 0;
				}
				else if (barcode.CountRule == Barcode.ValueRule.range) {
					barcode.MaxPacketCount = 0;
					barcode.MinPacketCount = Convert.ToInt32(MinValueTextBox.Text);
				}
				else if (RuleComboBox.SelectedIndex == 2) {
					// An upper-bound-only count uses 1 as its lower bound.
					barcode.MinPacketCount = 1;
					barcode.MaxPacketCount = Convert.ToInt32(MinValueTextBox.Text);
				}
				else if (RuleComboBox.SelectedIndex == 3) {
					barcode.MaxPacketCount = Convert.ToInt32(MaxValueTextBox.Text);
					barcode.MinPacketCount = Convert.ToInt32(MinValueTextBox.Text);
				}
				else {
					barcode.MaxPacketCount = Convert.ToInt32(MinValueTextBox.Text);
					barcode.MinPacketCount = Convert.ToInt32(MinValueTextBox.Text);
				}
			}
		}
		void AddRule_Load(object sender, EventArgs e)
		{
			// Hides the minimize and maximize buttons and turns off resizing for this fixed-size
			// dialog.
			this.Resizable = false;
			this.MinimizeButton.Visible = false;
			this.MaximizeButton.Visible = false;
		}
		
		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, each test fails on an empty value box, or on
		/// an empty accuracy box only in weight mode. For a range, the maximum must not be below
		/// the minimum.
		/// </summary>
		bool CreateCheck()
		{
			if (RuleComboBox.SelectedIndex != 0)
				if (String.IsNullOrEmpty(MinValueTextBox.Text) || String.IsNullOrEmpty(MinValueAccuracyTextBox.Text) && changeValue) return false;
			if (RuleComboBox.SelectedIndex == 3)
				if (String.IsNullOrEmpty(MaxValueTextBox.Text) || String.IsNullOrEmpty(MaxValueAccuracyTextBox.Text) && changeValue) return false;
			// Reached only with both boxes filled, so both conversions get text. Example: min 5
			// and max 3 return false.
			if (RuleComboBox.SelectedIndex == 3 && Convert.ToDouble(MaxValueTextBox.Text) < Convert.ToDouble(MinValueTextBox.Text)) return false;
			return true;
		}
		
		#region Контроль кнопок
		
		void CreateButton_EnabledChanged(object sender, EventArgs e)
		{		
			// The old image is kept so it can be disposed after the swap to the gray or normal
			// icon.
			var oldImage = CreateButton.BackgroundImage;
			CreateButton.BackgroundImage = CreateButton.Enabled ? Resources.Accept : Resources.AcceptGray;
			oldImage?.Dispose(); // прежний рисунок кнопки больше не нужен
		}
		
		/// <summary>
		/// Shows the pressed look with an inverted icon on a blue background; buttons are matched
		/// by their Name strings, so renaming a control drops its icon swap.
		/// </summary>
		void Button_MouseDown(object sender, MouseEventArgs e)
		{		
			Button b = sender as Button;
            if (!b.Enabled)
                return;
            b.BackColor = Color.DodgerBlue;
            switch (b.Name) {
                case "CreateButton":
                    b.BackgroundImage = Resources.AcceptInvert;
                    break;
                case "CancelButton1":
                    b.BackgroundImage = Resources.CancelInvert;
                    break;
            }
		}
		
		/// <summary>
		/// Restores the normal icon and white background after a press; disabled buttons are
		/// skipped as in Button_MouseDown.
		/// </summary>
		void Button_MouseUp(object sender, MouseEventArgs e)
		{		
			Button b = sender as Button;
            if (!b.Enabled)
                return;
            switch (b.Name)
            {
                case "CreateButton":
                    b.BackgroundImage = Resources.Accept;
                    break;
                case "CancelButton1":
                    b.BackgroundImage = Resources.Cancel;
                    break;
            }
            b.BackColor = Color.White;
		}
		#endregion
	}
}
