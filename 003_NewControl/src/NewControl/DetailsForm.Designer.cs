namespace NewControl
{
    partial class DetailsForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetailsForm));
            this.DocHistoryPanel = new System.Windows.Forms.Panel();
            this.DocHistoryLabel = new System.Windows.Forms.Label();
            this.DocDetailPanel = new System.Windows.Forms.Panel();
            this.DocDetailLabel = new System.Windows.Forms.Label();
            this.MainPanel = new System.Windows.Forms.Panel();
            this.MenuPanel = new System.Windows.Forms.Panel();
            this.MovePanel.SuspendLayout();
            this.BorderPanel.SuspendLayout();
            this.DocHistoryPanel.SuspendLayout();
            this.DocDetailPanel.SuspendLayout();
            this.MenuPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MinimizeButton
            // 
            this.MinimizeButton.FlatAppearance.BorderSize = 0;
            this.MinimizeButton.Location = new System.Drawing.Point(527, 2);
            this.MinimizeButton.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            // 
            // MaximizeButton
            // 
            this.MaximizeButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("MaximizeButton.BackgroundImage")));
            this.MaximizeButton.FlatAppearance.BorderSize = 0;
            this.MaximizeButton.Location = new System.Drawing.Point(559, 2);
            this.MaximizeButton.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            // 
            // CloseButton
            // 
            this.CloseButton.FlatAppearance.BorderSize = 0;
            this.CloseButton.Location = new System.Drawing.Point(591, 2);
            this.CloseButton.Margin = new System.Windows.Forms.Padding(0, 2, 2, 2);
            // 
            // CaptionLabel
            // 
            this.CaptionLabel.Size = new System.Drawing.Size(149, 21);
            this.CaptionLabel.Text = "Детали документа";
            // 
            // MovePanel
            // 
            this.MovePanel.Location = new System.Drawing.Point(2, 2);
            this.MovePanel.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.MovePanel.Size = new System.Drawing.Size(525, 32);
            // 
            // BorderPanel
            // 
            this.BorderPanel.Controls.Add(this.DocDetailPanel);
            this.BorderPanel.Controls.Add(this.MenuPanel);
            this.BorderPanel.Controls.Add(this.MainPanel);
            this.BorderPanel.Size = new System.Drawing.Size(625, 195);
            this.BorderPanel.Controls.SetChildIndex(this.MainPanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.MaximizeButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.CloseButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.MinimizeButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.MovePanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.MenuPanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.DocDetailPanel, 0);
            // 
            // DocHistoryPanel
            // 
            this.DocHistoryPanel.Controls.Add(this.DocHistoryLabel);
            this.DocHistoryPanel.Location = new System.Drawing.Point(128, 0);
            this.DocHistoryPanel.Margin = new System.Windows.Forms.Padding(0);
            this.DocHistoryPanel.Name = "DocHistoryPanel";
            this.DocHistoryPanel.Size = new System.Drawing.Size(128, 37);
            this.DocHistoryPanel.TabIndex = 73;
            this.DocHistoryPanel.Click += new System.EventHandler(this.DocHistory_Click);
            // 
            // DocHistoryLabel
            // 
            this.DocHistoryLabel.AutoSize = true;
            this.DocHistoryLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.DocHistoryLabel.ForeColor = System.Drawing.Color.White;
            this.DocHistoryLabel.Location = new System.Drawing.Point(18, 3);
            this.DocHistoryLabel.Name = "DocHistoryLabel";
            this.DocHistoryLabel.Size = new System.Drawing.Size(98, 30);
            this.DocHistoryLabel.TabIndex = 0;
            this.DocHistoryLabel.Text = "История";
            this.DocHistoryLabel.Click += new System.EventHandler(this.DocHistory_Click);
            // 
            // DocDetailPanel
            // 
            this.DocDetailPanel.BackColor = System.Drawing.Color.White;
            this.DocDetailPanel.Controls.Add(this.DocDetailLabel);
            this.DocDetailPanel.Location = new System.Drawing.Point(2, 34);
            this.DocDetailPanel.Margin = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.DocDetailPanel.Name = "DocDetailPanel";
            this.DocDetailPanel.Size = new System.Drawing.Size(128, 37);
            this.DocDetailPanel.TabIndex = 72;
            this.DocDetailPanel.Click += new System.EventHandler(this.DocDetail_Click);
            // 
            // DocDetailLabel
            // 
            this.DocDetailLabel.AutoSize = true;
            this.DocDetailLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.DocDetailLabel.ForeColor = System.Drawing.Color.DodgerBlue;
            this.DocDetailLabel.Location = new System.Drawing.Point(22, 3);
            this.DocDetailLabel.Name = "DocDetailLabel";
            this.DocDetailLabel.Size = new System.Drawing.Size(84, 30);
            this.DocDetailLabel.TabIndex = 0;
            this.DocDetailLabel.Text = "Детали";
            this.DocDetailLabel.Click += new System.EventHandler(this.DocDetail_Click);
            // 
            // MainPanel
            // 
            this.MainPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MainPanel.BackColor = System.Drawing.Color.White;
            this.MainPanel.Location = new System.Drawing.Point(2, 70);
            this.MainPanel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 2);
            this.MainPanel.Name = "MainPanel";
            this.MainPanel.Size = new System.Drawing.Size(621, 123);
            this.MainPanel.TabIndex = 74;
            this.MainPanel.Resize += new System.EventHandler(this.panel1_Resize);
            // 
            // MenuPanel
            // 
            this.MenuPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MenuPanel.Controls.Add(this.DocHistoryPanel);
            this.MenuPanel.Location = new System.Drawing.Point(2, 34);
            this.MenuPanel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.MenuPanel.Name = "MenuPanel";
            this.MenuPanel.Size = new System.Drawing.Size(621, 36);
            this.MenuPanel.TabIndex = 0;
            // 
            // DetailsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DodgerBlue;
            this.ClientSize = new System.Drawing.Size(625, 195);
            this.Name = "DetailsForm";
            this.Text = "Детали документа";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DetailsForm_FormClosed);
            this.Load += new System.EventHandler(this.DetailsForm_Load);
            this.MovePanel.ResumeLayout(false);
            this.MovePanel.PerformLayout();
            this.BorderPanel.ResumeLayout(false);
            this.DocHistoryPanel.ResumeLayout(false);
            this.DocHistoryPanel.PerformLayout();
            this.DocDetailPanel.ResumeLayout(false);
            this.DocDetailPanel.PerformLayout();
            this.MenuPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel DocHistoryPanel;
        private System.Windows.Forms.Label DocHistoryLabel;
        private System.Windows.Forms.Panel DocDetailPanel;
        private System.Windows.Forms.Label DocDetailLabel;
        private System.Windows.Forms.Panel MainPanel;
        private System.Windows.Forms.Panel MenuPanel;
    }
}
