namespace NewControl.Forms
{
    partial class RemoteControlForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoteControlForm));
            this.sendCommandButton = new System.Windows.Forms.Button();
            this.commandInputTextBox = new System.Windows.Forms.TextBox();
            this.commandInputLabel = new System.Windows.Forms.Label();
            this.pspDisplayLabel = new System.Windows.Forms.Label();
            this.statusProgressBar = new NewControl.Utils.MyProgressBar();
            this.sendCommandsButton = new System.Windows.Forms.Button();
            this.pspDisplayTextBox = new System.Windows.Forms.RichTextBox();
            this.pspTimeoutLabel = new System.Windows.Forms.Label();
            this.pspTimeoutTextBox = new System.Windows.Forms.TextBox();
            this.MovePanel.SuspendLayout();
            this.BorderPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MinimizeButton
            // 
            this.MinimizeButton.FlatAppearance.BorderSize = 0;
            this.MinimizeButton.Location = new System.Drawing.Point(538, 3);
            // 
            // MaximizeButton
            // 
            this.MaximizeButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("MaximizeButton.BackgroundImage")));
            this.MaximizeButton.FlatAppearance.BorderSize = 0;
            this.MaximizeButton.Location = new System.Drawing.Point(576, 3);
            // 
            // CloseButton
            // 
            this.CloseButton.FlatAppearance.BorderSize = 0;
            this.CloseButton.Location = new System.Drawing.Point(610, 3);
            // 
            // CaptionLabel
            // 
            this.CaptionLabel.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.CaptionLabel.Size = new System.Drawing.Size(324, 21);
            this.CaptionLabel.Text = "Удалённое управление BravaTro";
            // 
            // MovePanel
            // 
            this.MovePanel.Size = new System.Drawing.Size(530, 32);
            // 
            // BorderPanel
            // 
            this.BorderPanel.Controls.Add(this.pspTimeoutTextBox);
            this.BorderPanel.Controls.Add(this.pspTimeoutLabel);
            this.BorderPanel.Controls.Add(this.pspDisplayTextBox);
            this.BorderPanel.Controls.Add(this.statusProgressBar);
            this.BorderPanel.Controls.Add(this.sendCommandsButton);
            this.BorderPanel.Controls.Add(this.sendCommandButton);
            this.BorderPanel.Controls.Add(this.commandInputLabel);
            this.BorderPanel.Controls.Add(this.pspDisplayLabel);
            this.BorderPanel.Controls.Add(this.commandInputTextBox);
            this.BorderPanel.Size = new System.Drawing.Size(645, 521);
            this.BorderPanel.Controls.SetChildIndex(this.commandInputTextBox, 0);
            this.BorderPanel.Controls.SetChildIndex(this.pspDisplayLabel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.commandInputLabel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.sendCommandButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.sendCommandsButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.statusProgressBar, 0);
            this.BorderPanel.Controls.SetChildIndex(this.MaximizeButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.CloseButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.MinimizeButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.MovePanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.pspDisplayTextBox, 0);
            this.BorderPanel.Controls.SetChildIndex(this.pspTimeoutLabel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.pspTimeoutTextBox, 0);
            // 
            // sendCommandButton
            // 
            this.sendCommandButton.Location = new System.Drawing.Point(0, 0);
            this.sendCommandButton.Name = "sendCommandButton";
            this.sendCommandButton.Size = new System.Drawing.Size(75, 23);
            this.sendCommandButton.TabIndex = 36;
            // 
            // commandInputTextBox
            // 
            this.commandInputTextBox.Location = new System.Drawing.Point(10, 265);
            this.commandInputTextBox.Multiline = true;
            this.commandInputTextBox.Name = "commandInputTextBox";
            this.commandInputTextBox.Size = new System.Drawing.Size(616, 167);
            this.commandInputTextBox.TabIndex = 32;
            // 
            // commandInputLabel
            // 
            this.commandInputLabel.AutoSize = true;
            this.commandInputLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.commandInputLabel.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.commandInputLabel.Location = new System.Drawing.Point(7, 249);
            this.commandInputLabel.Name = "commandInputLabel";
            this.commandInputLabel.Size = new System.Drawing.Size(564, 13);
            this.commandInputLabel.TabIndex = 33;
            this.commandInputLabel.Text = "Введите сюда команды для отправки на BravaTro. Каждая команда начинаетс" +
                "я с новой строки.";
            // 
            // pspDisplayLabel
            // 
            this.pspDisplayLabel.AutoSize = true;
            this.pspDisplayLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.pspDisplayLabel.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.pspDisplayLabel.Location = new System.Drawing.Point(9, 37);
            this.pspDisplayLabel.Name = "pspDisplayLabel";
            this.pspDisplayLabel.Size = new System.Drawing.Size(541, 13);
            this.pspDisplayLabel.TabIndex = 33;
            this.pspDisplayLabel.Text = "Здесь будет отображаться ответ от BravaTro, аналогично тому что и на э" +
                "кране устройства.";
            // 
            // statusProgressBar
            // 
            this.statusProgressBar.Location = new System.Drawing.Point(10, 482);
            this.statusProgressBar.Name = "statusProgressBar";
            this.statusProgressBar.Size = new System.Drawing.Size(616, 23);
            this.statusProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.statusProgressBar.TabIndex = 35;
            this.statusProgressBar.Visible = false;
            // 
            // sendCommandsButton
            // 
            this.sendCommandsButton.Location = new System.Drawing.Point(486, 438);
            this.sendCommandsButton.Name = "sendCommandsButton";
            this.sendCommandsButton.Size = new System.Drawing.Size(140, 23);
            this.sendCommandsButton.TabIndex = 34;
            this.sendCommandsButton.Text = "Отправить команду(ы)";
            this.sendCommandsButton.UseVisualStyleBackColor = true;
            this.sendCommandsButton.Click += new System.EventHandler(this.sendCommandsButton_Click);
            // 
            // pspDisplayTextBox
            // 
            this.pspDisplayTextBox.Location = new System.Drawing.Point(10, 53);
            this.pspDisplayTextBox.Name = "pspDisplayTextBox";
            this.pspDisplayTextBox.ReadOnly = true;
            this.pspDisplayTextBox.Size = new System.Drawing.Size(616, 181);
            this.pspDisplayTextBox.TabIndex = 37;
            this.pspDisplayTextBox.Text = "";
            // 
            // pspTimeoutLabel
            // 
            this.pspTimeoutLabel.AutoSize = true;
            this.pspTimeoutLabel.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.pspTimeoutLabel.Location = new System.Drawing.Point(10, 443);
            this.pspTimeoutLabel.Name = "pspTimeoutLabel";
            this.pspTimeoutLabel.Size = new System.Drawing.Size(300, 13);
            this.pspTimeoutLabel.TabIndex = 38;
            this.pspTimeoutLabel.Text = "Интервал ожидания ответа от BravaTro (секунды)";
            // 
            // pspTimeoutTextBox
            // 
            this.pspTimeoutTextBox.Location = new System.Drawing.Point(316, 441);
            this.pspTimeoutTextBox.Name = "pspTimeoutTextBox";
            this.pspTimeoutTextBox.Size = new System.Drawing.Size(100, 20);
            this.pspTimeoutTextBox.TabIndex = 39;
            this.pspTimeoutTextBox.Text = "30";
            // 
            // RemoteControlForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(645, 521);
            this.Name = "RemoteControlForm";
            this.Text = "RemoteControlForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RemoteControlForm_FormClosing);
            this.Load += new System.EventHandler(this.RemoteControlForm_Load);
            this.Shown += new System.EventHandler(this.RemoteControlForm_Shown);
            this.MovePanel.ResumeLayout(false);
            this.MovePanel.PerformLayout();
            this.BorderPanel.ResumeLayout(false);
            this.BorderPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button sendCommandButton;
        private System.Windows.Forms.Label commandInputLabel;
        private System.Windows.Forms.Label pspDisplayLabel;
        private System.Windows.Forms.TextBox commandInputTextBox;
        private NewControl.Utils.MyProgressBar statusProgressBar;
        private System.Windows.Forms.Button sendCommandsButton;
        private System.Windows.Forms.RichTextBox pspDisplayTextBox;
        private System.Windows.Forms.TextBox pspTimeoutTextBox;
        private System.Windows.Forms.Label pspTimeoutLabel;
    }
}
