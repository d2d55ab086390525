using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace NewControl.MainControls
{
    /// <summary>
    /// Контрол базы данных: вкладки таблиц архива и выбор устройства, чей локальный архив показывается
    /// </summary>
    public class DBControl : UserControl
    {
        public DocumentControl docControl;
        public ItemControl itemControl;
        public BarcodeControl barcodeControl;
        public TemplateControl templateControl;
        public UsersControl usersControl;
        public GlobalField globalField;

        public ComboBox DeviceComboBox;
        private Label DeviceLabel;
        private Panel MenuPanel;
        private Panel MainPanel;
        private bool _fillingDeviceList;

        public DBControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Создание таблиц архива (после открытия базы данных)
        /// </summary>
        public void Init()
        {
            itemControl = new ItemControl();
            templateControl = new TemplateControl();
            barcodeControl = new BarcodeControl();
            usersControl = new UsersControl();
            docControl = new DocumentControl();
            globalField = new GlobalField();

            AddTab("Документы", docControl);
            AddTab("Номенклатура", itemControl);
            AddTab("Штрих-коды", barcodeControl);
            AddTab("Шаблоны", templateControl);
            AddTab("Пользователи", usersControl);
            AddTab("Общие поля", globalField);
            SelectTab((Label)MenuPanel.Controls[0]);

            ChangeStatusList();
        }

        /// <summary>
        /// Обновление списка устройств (после изменения списка на панели управления)
        /// </summary>
        public void ChangeStatusList()
        {
            _fillingDeviceList = true;
            var index = DeviceComboBox.SelectedIndex;
            DeviceComboBox.Items.Clear();
            foreach (var status in DBList.StatusList())
                DeviceComboBox.Items.Add(string.IsNullOrEmpty(status.ProtonName) ? status.IP + ":" + status.Port : status.ProtonName);
            if (DeviceComboBox.Items.Count > 0)
                DeviceComboBox.SelectedIndex = index >= 0 && index < DeviceComboBox.Items.Count ? index : 0;
            _fillingDeviceList = false;
        }

        private void DeviceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_fillingDeviceList || MainForm.useCommonDB || DeviceComboBox.SelectedIndex < 0)
                return;
            var id = DBList.StatusList()[DeviceComboBox.SelectedIndex].ID;
            MainForm.SetCurrentDb(Path.Combine(MainForm.AppDataPath, Path.ChangeExtension(string.IsNullOrEmpty(id) ? "empty" : id, "sqlite")));
        }

        private void AddTab(string caption, Control control)
        {
            var label = new Label
                {
                    AutoSize = false,
                    Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold, GraphicsUnit.Point, 204),
                    Location = new Point(MenuPanel.Controls.Count * 110, 0),
                    Size = new Size(110, 36),
                    Tag = control,
                    Text = caption,
                    TextAlign = ContentAlignment.MiddleCenter
                };
            label.Click += (sender, e) => SelectTab(label);
            MenuPanel.Controls.Add(label);

            control.Parent = MainPanel;
            control.Dock = DockStyle.Fill;
            control.Visible = false;
        }

        private void SelectTab(Label selected)
        {
            foreach (Label label in MenuPanel.Controls)
            {
                label.BackColor = label == selected ? Color.White : Color.DodgerBlue;
                label.ForeColor = label == selected ? Color.DodgerBlue : Color.White;
                ((Control)label.Tag).Visible = label == selected;
            }
        }

        private void InitializeComponent()
        {
            MenuPanel = new Panel();
            MainPanel = new Panel();
            DeviceLabel = new Label();
            DeviceComboBox = new ComboBox();
            SuspendLayout();
            //
            // DeviceLabel
            //
            DeviceLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            DeviceLabel.AutoSize = true;
            DeviceLabel.BackColor = Color.DodgerBlue;
            DeviceLabel.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 204);
            DeviceLabel.ForeColor = Color.White;
            DeviceLabel.Location = new Point(700, 7);
            DeviceLabel.Name = "DeviceLabel";
            DeviceLabel.Text = "BravaTro:";
            //
            // DeviceComboBox
            //
            DeviceComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            DeviceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            DeviceComboBox.Location = new Point(790, 7);
            DeviceComboBox.Name = "DeviceComboBox";
            DeviceComboBox.Size = new Size(228, 21);
            DeviceComboBox.SelectedIndexChanged += DeviceComboBox_SelectedIndexChanged;
            //
            // MenuPanel
            //
            MenuPanel.BackColor = Color.DodgerBlue;
            MenuPanel.Dock = DockStyle.Top;
            MenuPanel.Name = "MenuPanel";
            MenuPanel.Size = new Size(1024, 36);
            //
            // MainPanel
            //
            MainPanel.BackColor = Color.White;
            MainPanel.Dock = DockStyle.Fill;
            MainPanel.Name = "MainPanel";
            //
            // DBControl
            //
            BackColor = Color.White;
            Controls.Add(MainPanel);
            Controls.Add(MenuPanel);
            Controls.Add(DeviceComboBox);
            Controls.Add(DeviceLabel);
            DeviceComboBox.BringToFront();
            DeviceLabel.BringToFront();
            Name = "DBControl";
            Size = new Size(1024, 611);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
