using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NewControl.Utils;
using ValroDor;

namespace NewControl.ProtonSettings
{
    /// <summary>
    /// Настройки BravaTro: принтер. Общие настройки для всех принтеров или таблица MainDataGridView по портам USB1-USB4
    /// (столбцы: порт, разделитель, скорость, плотность, смещение X, смещение Y, тип печати, производитель, DPI, без обратной подачи)
    /// </summary>
    public class PrinterSettings : UserControl
    {
        public bool useCommonPrinterSettings = true;

        public Panel CommonPrinterPanel;
        public Label CommonPrinterLabel;
        public Button SwitchButton;
        public Panel FewPrintersPanel;
        public Label FewPrintersLabel;
        public Label label1;
        public Label label2;
        public Label label3;
        public Label label4;
        public Label label5;
        public Label label6;
        public Label label7;
        public ComboBox ProducerComboBox;
        public ComboBox SpeedComboBox;
        public NumericUpDown DensityNumericUpDown;
        public ComboBox PrintingTypeComboBox;
        public MaskedTextBox XOffsetMaskedTextBox;
        public MaskedTextBox YOffsetMaskedTextBox;
        public ComboBox DPIComboBox;
        public CheckBox UseSeparatorCheckBox;
        public CheckBox DisableForwardWaitCheckBox;
        public CheckBox PrintLastLabelCheckBox;
        public CheckBox PrintCopyCheckBox;
        public DataGridView MainDataGridView;

        // названия производителей в порядке Printer.Manufacturers, как их пишет и читает ProtonSettingsForm
        private static readonly string[] ManufacturerNames =
            { "Proton", "Zebra", "Datamax", "Toshiba", "Godex", "Citizen", "TSC", "Honeywell", "Sato", "cab" };
        private static readonly string[] PrintingTypes = { "По умолчанию", "Термотрансферная", "Термо" };
        private static readonly string[] Dpis = { "200", "300", "600" };
        private const int MaxSpeed = 12;
        private const int MaxDensity = 30;

        public PrinterSettings()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            BackColor = Color.White;
            Dock = DockStyle.Fill;
            CommonPrinterPanel = FormLayout.Place(this, new Panel { BackColor = Color.DodgerBlue, Height = 27 }, 10, 10, 170);
            CommonPrinterLabel = FormLayout.Label(CommonPrinterPanel, "Общие настройки", 5, 0);
            CommonPrinterLabel.BackColor = Color.DodgerBlue;
            CommonPrinterLabel.ForeColor = Color.White;
            SwitchButton = FormLayout.ImageButton(this, Properties.Resources.SwitchLeft, 186, 10);
            SwitchButton.Size = new Size(54, 27);
            FewPrintersPanel = FormLayout.Place(this, new Panel { BackColor = Color.White, Height = 27 }, 246, 10, 215);
            FewPrintersLabel = FormLayout.Label(FewPrintersPanel, "Несколько принтеров", 5, 0);

            label1 = FormLayout.Label(this, "Производитель", 10, 50);
            ProducerComboBox = FormLayout.ComboBox(this, 200, 50, 260, ManufacturerNames);
            label2 = FormLayout.Label(this, "Скорость", 10, 86);
            SpeedComboBox = FormLayout.ComboBox(this, 200, 86, 260, Speeds());
            label3 = FormLayout.Label(this, "Плотность", 10, 122);
            DensityNumericUpDown = FormLayout.Place(this, new NumericUpDown { Minimum = 0, Maximum = MaxDensity }, 200, 122, 260);
            label4 = FormLayout.Label(this, "Тип печати", 10, 158);
            PrintingTypeComboBox = FormLayout.ComboBox(this, 200, 158, 260, PrintingTypes);
            label5 = FormLayout.Label(this, "Смещение по X", 10, 194);
            XOffsetMaskedTextBox = FormLayout.MaskedTextBox(this, "", 200, 194, 260);
            label6 = FormLayout.Label(this, "Смещение по Y", 10, 230);
            YOffsetMaskedTextBox = FormLayout.MaskedTextBox(this, "", 200, 230, 260);
            label7 = FormLayout.Label(this, "Разрешение, dpi", 10, 266);
            DPIComboBox = FormLayout.ComboBox(this, 200, 266, 260, Dpis);
            UseSeparatorCheckBox = FormLayout.CheckBox(this, "Использовать разделитель", 10, 302, 455);
            DisableForwardWaitCheckBox = FormLayout.CheckBox(this, "Отключить обратную подачу (Godex)", 10, 338, 455);
            PrintLastLabelCheckBox = FormLayout.CheckBox(this, "Разрешить повтор последней этикетки", 10, 400, 455);
            PrintCopyCheckBox = FormLayout.CheckBox(this, "Печать копий", 10, 436, 455);

            MainDataGridView = new DataGridView
            {
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                BackgroundColor = Color.White,
                BorderStyle = BorderStyle.None,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                EditMode = DataGridViewEditMode.EditOnEnter,
                Location = new Point(10, 50),
                RowHeadersVisible = false,
                Size = new Size(900, 330),
                Visible = false
            };
            MainDataGridView.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Порт", ReadOnly = true, Width = 60 });
            MainDataGridView.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Разделитель", Width = 90 });
            MainDataGridView.Columns.Add(new DataGridViewComboBoxColumn { HeaderText = "Скорость", Width = 80 });
            MainDataGridView.Columns.Add(new DataGridViewComboBoxColumn { HeaderText = "Плотность", Width = 80 });
            MainDataGridView.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Смещение X", Width = 90 });
            MainDataGridView.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Смещение Y", Width = 90 });
            var printingTypeColumn = new DataGridViewComboBoxColumn { HeaderText = "Тип печати", Width = 140 };
            printingTypeColumn.Items.AddRange(PrintingTypes);
            MainDataGridView.Columns.Add(printingTypeColumn);
            var manufacturerColumn = new DataGridViewComboBoxColumn { HeaderText = "Производитель", Width = 110 };
            manufacturerColumn.Items.AddRange(ManufacturerNames);
            MainDataGridView.Columns.Add(manufacturerColumn);
            var dpiColumn = new DataGridViewComboBoxColumn { HeaderText = "DPI", Width = 60 };
            dpiColumn.Items.AddRange(Dpis);
            MainDataGridView.Columns.Add(dpiColumn);
            MainDataGridView.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Без обратной подачи", Width = 100 });
            Controls.Add(MainDataGridView);
            MainDataGridView.BringToFront();

            // значения из БД и по умолчанию могут не совпадать со списком ячейки
            MainDataGridView.DataError += (s, e) => e.ThrowException = false;
            MainDataGridView.CellValueChanged += MainDataGridView_CellValueChanged;
            MainDataGridView.CurrentCellDirtyStateChanged += (s, e) =>
            {
                if (MainDataGridView.CurrentCell is DataGridViewComboBoxCell)
                    MainDataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            };
            ProducerComboBox.SelectedIndexChanged += (s, e) =>
            {
                if (ProducerComboBox.SelectedIndex != -1)
                    SetComboBox((Printer.Manufacturers)ProducerComboBox.SelectedIndex);
            };
            XOffsetMaskedTextBox.TextChanged += OffsetTextBox_TextChanged;
            YOffsetMaskedTextBox.TextChanged += OffsetTextBox_TextChanged;
            ProducerComboBox.SelectedIndex = 0;
            PrintingTypeComboBox.SelectedIndex = 0;
            DPIComboBox.SelectedIndex = 0;
        }

        private static object[] Speeds()
        {
            return Enumerable.Range(1, MaxSpeed).Select(x => (object)x.ToString()).ToArray();
        }

        /// <summary>
        /// Общие настройки под производителя: обратную подачу отключают только у Godex (Print.cs)
        /// </summary>
        public void SetComboBox(Printer.Manufacturers manufacturer)
        {
            var speed = SpeedComboBox.SelectedItem;
            SpeedComboBox.Items.Clear();
            SpeedComboBox.Items.AddRange(Speeds());
            SpeedComboBox.SelectedItem = speed ?? "3";
            DisableForwardWaitCheckBox.Enabled = manufacturer == Printer.Manufacturers.Godex;
            if (!DisableForwardWaitCheckBox.Enabled)
                DisableForwardWaitCheckBox.Checked = false;
        }

        /// <summary>
        /// Списки ячеек строки принтера под производителя: скорости, плотности; обратная подача - только у Godex
        /// </summary>
        public void SetLists(int row, Printer.Manufacturers manufacturer)
        {
            SetCellItems((DataGridViewComboBoxCell)MainDataGridView[2, row], Speeds());
            SetCellItems((DataGridViewComboBoxCell)MainDataGridView[3, row],
                Enumerable.Range(0, MaxDensity + 1).Select(x => (object)x.ToString()).ToArray());
            var godex = manufacturer == Printer.Manufacturers.Godex;
            MainDataGridView[9, row].ReadOnly = !godex;
            if (!godex)
                MainDataGridView[9, row].Value = false;
        }

        private static void SetCellItems(DataGridViewComboBoxCell cell, object[] items)
        {
            var value = cell.Value == null ? null : cell.Value.ToString();
            cell.Items.Clear();
            cell.Items.AddRange(items);
            cell.Value = value != null && cell.Items.Contains(value) ? value : items[0];
        }

        private void MainDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex != 7 || MainDataGridView[7, e.RowIndex].Value == null)
                return;
            var index = Array.FindIndex(ManufacturerNames,
                x => x.ToLower() == MainDataGridView[7, e.RowIndex].Value.ToString().ToLower());
            if (index != -1)
                SetLists(e.RowIndex, (Printer.Manufacturers)index);
        }

        // смещение - целое, возможно отрицательное
        private void OffsetTextBox_TextChanged(object sender, EventArgs e)
        {
            var textBox = (MaskedTextBox)sender;
            var text = (textBox.Text.StartsWith("-") ? "-" : "") + TestValue.TestInt(textBox.Text);
            if (text != textBox.Text)
                textBox.Text = text;
        }
    }
}
