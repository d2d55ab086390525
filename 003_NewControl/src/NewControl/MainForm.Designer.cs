using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValroDor;
using Encoding = System.Text.Encoding;

namespace NewControl
{
    partial class MainForm
    {
        /// <summary>
        /// Требуется переменная конструктора.
        /// </summary>
        private IContainer components = null;
        public static string separatorFromImportExport = ";";
        public static int needRequestPrintNumbers = 0;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.SettingPanel = new System.Windows.Forms.Panel();
            this.SettingLabel = new System.Windows.Forms.Label();
            this.DBPanel = new System.Windows.Forms.Panel();
            this.DBLabel = new System.Windows.Forms.Label();
            this.ControlPanel = new System.Windows.Forms.Panel();
            this.ControlLabel = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.MenuPanel = new System.Windows.Forms.Panel();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.progressBar1 = new NewControl.Utils.MyProgressBar();
            this.MovePanel.SuspendLayout();
            this.BorderPanel.SuspendLayout();
            this.SettingPanel.SuspendLayout();
            this.DBPanel.SuspendLayout();
            this.ControlPanel.SuspendLayout();
            this.MenuPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // MinimizeButton
            //
            this.MinimizeButton.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.MinimizeButton, "MinimizeButton");
            //
            // MaximizeButton
            //
            resources.ApplyResources(this.MaximizeButton, "MaximizeButton");
            this.MaximizeButton.FlatAppearance.BorderSize = 0;
            this.MaximizeButton.Click += new System.EventHandler(this.MaximizeButton_Click);
            //
            // CloseButton
            //
            this.CloseButton.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.CloseButton, "CloseButton");
            //
            // CaptionLabel
            //
            this.CaptionLabel.BackColor = System.Drawing.Color.DodgerBlue;
            resources.ApplyResources(this.CaptionLabel, "CaptionLabel");
            //
            // MovePanel
            //
            resources.ApplyResources(this.MovePanel, "MovePanel");
            //
            // BorderPanel
            //
            this.BorderPanel.Controls.Add(this.progressBar1);
            this.BorderPanel.Controls.Add(this.MenuPanel);
            resources.ApplyResources(this.BorderPanel, "BorderPanel");
            this.BorderPanel.Controls.SetChildIndex(this.MaximizeButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.CloseButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.MinimizeButton, 0);
            this.BorderPanel.Controls.SetChildIndex(this.MovePanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.MenuPanel, 0);
            this.BorderPanel.Controls.SetChildIndex(this.progressBar1, 0);
            //
            // SettingPanel
            //
            this.SettingPanel.BackColor = System.Drawing.Color.DodgerBlue;
            this.SettingPanel.Controls.Add(this.SettingLabel);
            resources.ApplyResources(this.SettingPanel, "SettingPanel");
            this.SettingPanel.Name = "SettingPanel";
            //
            // SettingLabel
            //
            resources.ApplyResources(this.SettingLabel, "SettingLabel");
            this.SettingLabel.BackColor = System.Drawing.Color.DodgerBlue;
            this.SettingLabel.ForeColor = System.Drawing.Color.White;
            this.SettingLabel.Name = "SettingLabel";
            this.SettingLabel.Click += new System.EventHandler(this.SettingPanel_Click);
            //
            // DBPanel
            //
            this.DBPanel.BackColor = System.Drawing.Color.DodgerBlue;
            this.DBPanel.Controls.Add(this.DBLabel);
            resources.ApplyResources(this.DBPanel, "DBPanel");
            this.DBPanel.Name = "DBPanel";
            this.DBPanel.Click += new System.EventHandler(this.DBPanel_Click);
            //
            // DBLabel
            //
            resources.ApplyResources(this.DBLabel, "DBLabel");
            this.DBLabel.BackColor = System.Drawing.Color.DodgerBlue;
            this.DBLabel.ForeColor = System.Drawing.Color.White;
            this.DBLabel.Name = "DBLabel";
            this.DBLabel.Click += new System.EventHandler(this.DBPanel_Click);
            //
            // ControlPanel
            //
            this.ControlPanel.BackColor = System.Drawing.Color.DodgerBlue;
            this.ControlPanel.Controls.Add(this.ControlLabel);
            resources.ApplyResources(this.ControlPanel, "ControlPanel");
            this.ControlPanel.Name = "ControlPanel";
            this.ControlPanel.Click += new System.EventHandler(this.ControlPanel_Click);
            //
            // ControlLabel
            //
            resources.ApplyResources(this.ControlLabel, "ControlLabel");
            this.ControlLabel.BackColor = System.Drawing.Color.DodgerBlue;
            this.ControlLabel.ForeColor = System.Drawing.Color.White;
            this.ControlLabel.Name = "ControlLabel";
            this.ControlLabel.Click += new System.EventHandler(this.ControlPanel_Click);
            //
            // panel2
            //
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Name = "panel2";
            this.panel2.Resize += new System.EventHandler(this.panel2_Resize);
            //
            // MenuPanel
            //
            resources.ApplyResources(this.MenuPanel, "MenuPanel");
            this.MenuPanel.Controls.Add(this.ControlPanel);
            this.MenuPanel.Controls.Add(this.SettingPanel);
            this.MenuPanel.Controls.Add(this.DBPanel);
            this.MenuPanel.Name = "MenuPanel";
            //
            // printDocument1
            //
            this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
            //
            // progressBar1
            //
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            //
            // MainForm
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DodgerBlue;
            this.Controls.Add(this.panel2);
            this.Name = "MainForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.Controls.SetChildIndex(this.BorderPanel, 0);
            this.Controls.SetChildIndex(this.panel2, 0);
            this.MovePanel.ResumeLayout(false);
            this.MovePanel.PerformLayout();
            this.BorderPanel.ResumeLayout(false);
            this.SettingPanel.ResumeLayout(false);
            this.SettingPanel.PerformLayout();
            this.DBPanel.ResumeLayout(false);
            this.DBPanel.PerformLayout();
            this.ControlPanel.ResumeLayout(false);
            this.ControlPanel.PerformLayout();
            this.MenuPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        public Panel panel2;
        private Panel SettingPanel;
        private System.Windows.Forms.Label SettingLabel;
        private Panel ControlPanel;
        private Panel DBPanel;
        private Label DBLabel;
        private System.Windows.Forms.Label ControlLabel;
        public System.Drawing.Printing.PrintDocument printDocument1;
        private Panel MenuPanel;
        public Utils.MyProgressBar progressBar1;
        public static bool errorClose = false;
    }
}
