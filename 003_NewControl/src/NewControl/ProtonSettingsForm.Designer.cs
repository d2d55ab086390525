namespace NewControl
{
    partial class ProtonSettingsForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel DocumentSettingsPanel;
        private System.Windows.Forms.Label DocumentSettingsLabel;
        private System.Windows.Forms.Label PacketSettingsLabel;
        private System.Windows.Forms.Panel PacketSettingsPanel;
        private System.Windows.Forms.Label PrinterSettingsLabel;
        private System.Windows.Forms.Panel PrinterSettingsPanel;
        private System.Windows.Forms.Label WeighterSettingsLabel;
        private System.Windows.Forms.Panel WeighterSettingsPanel;
        private System.Windows.Forms.Label NetworkSettingsLabel;
        private System.Windows.Forms.Panel NetworkSettingsPanel;
        private System.Windows.Forms.Label UserSettingsLabel;
        private System.Windows.Forms.Panel UserSettingsPanel;
        private System.Windows.Forms.Label OtherSettingsLabel;
        private System.Windows.Forms.Panel OtherSettingsPanel;
        private System.Windows.Forms.Panel SettingsPanel;
        private System.Windows.Forms.Panel ButtonPanel;
        private System.Windows.Forms.Button CancelButton1;
        private System.Windows.Forms.Button CreateButton;
        private System.Windows.Forms.ToolTip toolTip1;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProtonSettingsForm));
            this.DocumentSettingsPanel = new System.Windows.Forms.Panel();
            this.DocumentSettingsLabel = new System.Windows.Forms.Label();
            this.PacketSettingsLabel = new System.Windows.Forms.Label();
            this.PacketSettingsPanel = new System.Windows.Forms.Panel();
            this.PrinterSettingsLabel = new System.Windows.Forms.Label();
            this.PrinterSettingsPanel = new System.Windows.Forms.Panel();
            this.WeighterSettingsLabel = new System.Windows.Forms.Label();
            this.WeighterSettingsPanel = new System.Windows.Forms.Panel();
            this.NetworkSettingsLabel = new System.Windows.Forms.Label();
            this.NetworkSettingsPanel = new System.Windows.Forms.Panel();
            this.UserSettingsLabel = new System.Windows.Forms.Label();
            this.UserSettingsPanel = new System.Windows.Forms.Panel();
            this.OtherSettingsLabel = new System.Windows.Forms.Label();
            this.OtherSettingsPanel = new System.Windows.Forms.Panel();
            this.SettingsPanel = new System.Windows.Forms.Panel();
            this.ButtonPanel = new System.Windows.Forms.Panel();
            this.CancelButton1 = new System.Windows.Forms.Button();
            this.CreateButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.MovePanel.SuspendLayout();
            this.BorderPanel.SuspendLayout();
            this.DocumentSettingsPanel.SuspendLayout();
            this.PacketSettingsPanel.SuspendLayout();
            this.PrinterSettingsPanel.SuspendLayout();
            this.WeighterSettingsPanel.SuspendLayout();
            this.NetworkSettingsPanel.SuspendLayout();
            this.UserSettingsPanel.SuspendLayout();
            this.OtherSettingsPanel.SuspendLayout();
            this.ButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MinimizeButton
            // 
            this.MinimizeButton.FlatAppearance.BorderSize = 0;
            this.MinimizeButton.Location = new System.Drawing.Point(802, 1);
            this.MinimizeButton.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            // 
            // MaximizeButton
            // 
            this.MaximizeButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("MaximizeButton.BackgroundImage")));
            this.MaximizeButton.FlatAppearance.BorderSize = 0;
            this.MaximizeButton.Location = new System.Drawing.Point(839, 1);
            this.MaximizeButton.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            // 
            // CloseButton
            // 
            this.CloseButton.FlatAppearance.BorderSize = 0;
            this.CloseButton.Location = new System.Drawing.Point(605, 2);
            this.CloseButton.Margin = new System.Windows.Forms.Padding(0, 2, 2, 0);
            // 
            // CaptionLabel
            // 
            this.CaptionLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.CaptionLabel.Size = new System.Drawing.Size(222, 21);
            this.CaptionLabel.Text = "Настройка BravaTro";
            // 
            // MovePanel
            // 
            this.MovePanel.Location = new System.Drawing.Point(2, 2);
            this.MovePanel.Margin = new System.Windows.Forms.Padding(0, 2, 0, 3);
            this.MovePanel.Size = new System.Drawing.Size(606, 32);
            // 
            // BorderPanel
            // 
            this.BorderPanel.Controls.Add(this.ButtonPanel);
            this.BorderPanel.Controls.Add(this.UserSettingsPanel);
            this.BorderPanel.Controls.Add(this.SettingsPanel);
            this.BorderPanel.Controls.Add(this.PacketSettingsPanel);
            this.BorderPanel.Controls.Add(this.PrinterSettingsPanel);
            this.BorderPanel.Controls.Add(this.OtherSettingsPanel);
            this.BorderPanel.Controls.Add(this.DocumentSettingsPanel);
            this.BorderPanel.Controls.Add(this.NetworkSettingsPanel);
            this.BorderPanel.Controls.Add(this.WeighterSettingsPanel);
            this.BorderPanel.Margin = new System.Windows.Forms.Padding(0);
            this.BorderPanel.Size = new System.Drawing.Size(639, 639);
            this.BorderPanel.Controls.SetChildIndex(this.WeighterSettingsPanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.NetworkSettingsPanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.DocumentSettingsPanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.OtherSettingsPanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.PrinterSettingsPanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.PacketSettingsPanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.SettingsPanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.UserSettingsPanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.ButtonPanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.MaximizeButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.MinimizeButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.MovePanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.CloseButton, 0);
            // 
            // DocumentSettingsPanel
            // 
            this.DocumentSettingsPanel.BackColor = System.Drawing.Color.White;
            this.DocumentSettingsPanel.Controls.Add(this.DocumentSettingsLabel);
            this.DocumentSettingsPanel.Location = new System.Drawing.Point(11, 159);
            this.DocumentSettingsPanel.Name = "DocumentSettingsPanel";
            this.DocumentSettingsPanel.Size = new System.Drawing.Size(155, 37);
            this.DocumentSettingsPanel.TabIndex = 76;
            this.DocumentSettingsPanel.Click += new System.EventHandler(this.DocumentSettings_Click);
            // 
            // DocumentSettingsLabel
            // 
            this.DocumentSettingsLabel.AutoSize = true;
            this.DocumentSettingsLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.DocumentSettingsLabel.ForeColor = System.Drawing.Color.DodgerBlue;
            this.DocumentSettingsLabel.Location = new System.Drawing.Point(0, 3);
            this.DocumentSettingsLabel.Name = "DocumentSettingsLabel";
            this.DocumentSettingsLabel.Size = new System.Drawing.Size(126, 30);
            this.DocumentSettingsLabel.TabIndex = 0;
            this.DocumentSettingsLabel.Text = "Документы";
            this.DocumentSettingsLabel.Click += new System.EventHandler(this.DocumentSettings_Click);
            // 
            // PacketSettingsLabel
            // 
            this.PacketSettingsLabel.AutoSize = true;
            this.PacketSettingsLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.PacketSettingsLabel.ForeColor = System.Drawing.Color.White;
            this.PacketSettingsLabel.Location = new System.Drawing.Point(0, 3);
            this.PacketSettingsLabel.Name = "PacketSettingsLabel";
            this.PacketSettingsLabel.Size = new System.Drawing.Size(107, 30);
            this.PacketSettingsLabel.TabIndex = 0;
            this.PacketSettingsLabel.Text = "Упаковки";
            this.PacketSettingsLabel.Click += new System.EventHandler(this.PacketSettings_Click);
            // 
            // PacketSettingsPanel
            // 
            this.PacketSettingsPanel.Controls.Add(this.PacketSettingsLabel);
            this.PacketSettingsPanel.Location = new System.Drawing.Point(11, 196);
            this.PacketSettingsPanel.Name = "PacketSettingsPanel";
            this.PacketSettingsPanel.Size = new System.Drawing.Size(155, 37);
            this.PacketSettingsPanel.TabIndex = 77;
            this.PacketSettingsPanel.Click += new System.EventHandler(this.PacketSettings_Click);
            // 
            // PrinterSettingsLabel
            // 
            this.PrinterSettingsLabel.AutoSize = true;
            this.PrinterSettingsLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.PrinterSettingsLabel.ForeColor = System.Drawing.Color.White;
            this.PrinterSettingsLabel.Location = new System.Drawing.Point(0, 3);
            this.PrinterSettingsLabel.Name = "PrinterSettingsLabel";
            this.PrinterSettingsLabel.Size = new System.Drawing.Size(99, 30);
            this.PrinterSettingsLabel.TabIndex = 0;
            this.PrinterSettingsLabel.Text = "Принтер";
            this.PrinterSettingsLabel.Click += new System.EventHandler(this.PrinterSettings_Click);
            // 
            // PrinterSettingsPanel
            // 
            this.PrinterSettingsPanel.Controls.Add(this.PrinterSettingsLabel);
            this.PrinterSettingsPanel.Location = new System.Drawing.Point(11, 233);
            this.PrinterSettingsPanel.Name = "PrinterSettingsPanel";
            this.PrinterSettingsPanel.Size = new System.Drawing.Size(155, 37);
            this.PrinterSettingsPanel.TabIndex = 77;
            this.PrinterSettingsPanel.Click += new System.EventHandler(this.PrinterSettings_Click);
            // 
            // WeighterSettingsLabel
            // 
            this.WeighterSettingsLabel.AutoSize = true;
            this.WeighterSettingsLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.WeighterSettingsLabel.ForeColor = System.Drawing.Color.White;
            this.WeighterSettingsLabel.Location = new System.Drawing.Point(0, 3);
            this.WeighterSettingsLabel.Name = "WeighterSettingsLabel";
            this.WeighterSettingsLabel.Size = new System.Drawing.Size(63, 30);
            this.WeighterSettingsLabel.TabIndex = 0;
            this.WeighterSettingsLabel.Text = "Весы";
            this.WeighterSettingsLabel.Click += new System.EventHandler(this.WeighterSettings_Click);
            // 
            // WeighterSettingsPanel
            // 
            this.WeighterSettingsPanel.Controls.Add(this.WeighterSettingsLabel);
            this.WeighterSettingsPanel.Location = new System.Drawing.Point(11, 270);
            this.WeighterSettingsPanel.Name = "WeighterSettingsPanel";
            this.WeighterSettingsPanel.Size = new System.Drawing.Size(155, 37);
            this.WeighterSettingsPanel.TabIndex = 77;
            this.WeighterSettingsPanel.Click += new System.EventHandler(this.WeighterSettings_Click);
            // 
            // NetworkSettingsLabel
            // 
            this.NetworkSettingsLabel.AutoSize = true;
            this.NetworkSettingsLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.NetworkSettingsLabel.ForeColor = System.Drawing.Color.White;
            this.NetworkSettingsLabel.Location = new System.Drawing.Point(0, 3);
            this.NetworkSettingsLabel.Name = "NetworkSettingsLabel";
            this.NetworkSettingsLabel.Size = new System.Drawing.Size(57, 30);
            this.NetworkSettingsLabel.TabIndex = 0;
            this.NetworkSettingsLabel.Text = "Сеть";
            this.NetworkSettingsLabel.Click += new System.EventHandler(this.NetworkSettings_Click);
            // 
            // NetworkSettingsPanel
            // 
            this.NetworkSettingsPanel.Controls.Add(this.NetworkSettingsLabel);
            this.NetworkSettingsPanel.Location = new System.Drawing.Point(11, 307);
            this.NetworkSettingsPanel.Name = "NetworkSettingsPanel";
            this.NetworkSettingsPanel.Size = new System.Drawing.Size(155, 37);
            this.NetworkSettingsPanel.TabIndex = 77;
            this.NetworkSettingsPanel.Click += new System.EventHandler(this.NetworkSettings_Click);
            // 
            // UserSettingsLabel
            // 
            this.UserSettingsLabel.AutoSize = true;
            this.UserSettingsLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.UserSettingsLabel.ForeColor = System.Drawing.Color.White;
            this.UserSettingsLabel.Location = new System.Drawing.Point(0, 3);
            this.UserSettingsLabel.Name = "UserSettingsLabel";
            this.UserSettingsLabel.Size = new System.Drawing.Size(155, 30);
            this.UserSettingsLabel.TabIndex = 0;
            this.UserSettingsLabel.Text = "Пользователи";
            this.UserSettingsLabel.Click += new System.EventHandler(this.UserSettings_Click);
            // 
            // UserSettingsPanel
            // 
            this.UserSettingsPanel.Controls.Add(this.UserSettingsLabel);
            this.UserSettingsPanel.Location = new System.Drawing.Point(11, 344);
            this.UserSettingsPanel.Name = "UserSettingsPanel";
            this.UserSettingsPanel.Size = new System.Drawing.Size(154, 37);
            this.UserSettingsPanel.TabIndex = 77;
            this.UserSettingsPanel.Click += new System.EventHandler(this.UserSettings_Click);
            // 
            // OtherSettingsLabel
            // 
            this.OtherSettingsLabel.AutoSize = true;
            this.OtherSettingsLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.OtherSettingsLabel.ForeColor = System.Drawing.Color.White;
            this.OtherSettingsLabel.Location = new System.Drawing.Point(0, 3);
            this.OtherSettingsLabel.Name = "OtherSettingsLabel";
            this.OtherSettingsLabel.Size = new System.Drawing.Size(88, 30);
            this.OtherSettingsLabel.TabIndex = 0;
            this.OtherSettingsLabel.Text = "Прочее";
            this.OtherSettingsLabel.Click += new System.EventHandler(this.OtherSettings_Click);
            // 
            // OtherSettingsPanel
            // 
            this.OtherSettingsPanel.Controls.Add(this.OtherSettingsLabel);
            this.OtherSettingsPanel.Location = new System.Drawing.Point(11, 381);
            this.OtherSettingsPanel.Name = "OtherSettingsPanel";
            this.OtherSettingsPanel.Size = new System.Drawing.Size(155, 37);
            this.OtherSettingsPanel.TabIndex = 78;
            this.OtherSettingsPanel.Click += new System.EventHandler(this.OtherSettings_Click);
            // 
            // SettingsPanel
            // 
            this.SettingsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SettingsPanel.BackColor = System.Drawing.Color.White;
            this.SettingsPanel.Location = new System.Drawing.Point(166, 34);
            this.SettingsPanel.Margin = new System.Windows.Forms.Padding(3, 3, 2, 0);
            this.SettingsPanel.Name = "SettingsPanel";
            this.SettingsPanel.Size = new System.Drawing.Size(471, 549);
            this.SettingsPanel.TabIndex = 78;
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonPanel.BackColor = System.Drawing.Color.White;
            this.ButtonPanel.Controls.Add(this.CancelButton1);
            this.ButtonPanel.Controls.Add(this.CreateButton);
            this.ButtonPanel.Location = new System.Drawing.Point(166, 583);
            this.ButtonPanel.Margin = new System.Windows.Forms.Padding(3, 0, 2, 2);
            this.ButtonPanel.Name = "ButtonPanel";
            this.ButtonPanel.Size = new System.Drawing.Size(471, 54);
            this.ButtonPanel.TabIndex = 79;
            // 
            // CancelButton1
            // 
            this.CancelButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelButton1.BackColor = System.Drawing.Color.White;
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
            this.CancelButton1.Location = new System.Drawing.Point(362, 1);
            this.CancelButton1.Margin = new System.Windows.Forms.Padding(3, 0, 2, 2);
            this.CancelButton1.Name = "CancelButton1";
            this.CancelButton1.Size = new System.Drawing.Size(54, 49);
            this.CancelButton1.TabIndex = 23;
            this.CancelButton1.TabStop = false;
            this.CancelButton1.UseVisualStyleBackColor = false;
            this.CancelButton1.Click += new System.EventHandler(this.CancelButton1_Click);
            this.CancelButton1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Button_MouseDown);
            this.CancelButton1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Button_MouseUp);
            // 
            // CreateButton
            // 
            this.CreateButton.BackColor = System.Drawing.Color.White;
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
            this.CreateButton.Location = new System.Drawing.Point(1, 1);
            this.CreateButton.Margin = new System.Windows.Forms.Padding(2, 0, 3, 2);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(54, 49);
            this.CreateButton.TabIndex = 22;
            this.CreateButton.TabStop = false;
            this.CreateButton.UseVisualStyleBackColor = false;
            this.CreateButton.EnabledChanged += new System.EventHandler(this.CreateButton_EnabledChanged);
            this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
            this.CreateButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Button_MouseDown);
            this.CreateButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Button_MouseUp);
            // 
            // ProtonSettingsForm
            // 
            this.AcceptButton = this.CreateButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DodgerBlue;
            this.CancelButton = this.CancelButton1;
            this.ClientSize = new System.Drawing.Size(639, 639);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1920, 1032);
            this.Name = "ProtonSettingsForm";
            this.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Настройка BravaTro";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ProtonSettingsForm_FormClosed);
            this.Load += new System.EventHandler(this.ProtonSettingsForm_Load);
            this.MovePanel.ResumeLayout(false);
            this.MovePanel.PerformLayout();
            this.BorderPanel.ResumeLayout(false);
            this.DocumentSettingsPanel.ResumeLayout(false);
            this.DocumentSettingsPanel.PerformLayout();
            this.PacketSettingsPanel.ResumeLayout(false);
            this.PacketSettingsPanel.PerformLayout();
            this.PrinterSettingsPanel.ResumeLayout(false);
            this.PrinterSettingsPanel.PerformLayout();
            this.WeighterSettingsPanel.ResumeLayout(false);
            this.WeighterSettingsPanel.PerformLayout();
            this.NetworkSettingsPanel.ResumeLayout(false);
            this.NetworkSettingsPanel.PerformLayout();
            this.UserSettingsPanel.ResumeLayout(false);
            this.UserSettingsPanel.PerformLayout();
            this.OtherSettingsPanel.ResumeLayout(false);
            this.OtherSettingsPanel.PerformLayout();
            this.ButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
