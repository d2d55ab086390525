using System.Drawing;
using System.Windows.Forms;
using NewControl.Utils;

namespace NewControl.ProtonSettings
{
    /// <summary>
    /// Настройки BravaTro: имя, часовой пояс, БД, связь с ПК (ZenreNex) и 1С, передача веса
    /// </summary>
    public class OtherSettings : UserControl
    {
        public TextBox ProtonNameTextBox;
        public ComboBox TimeZoneComboBox;
        public CheckBox OneBarcodeCheckBox;
        public CheckBox SaveDocDetailsCheckBox;
        public CheckBox ControlDBSizeCheckBox;
        public TextBox MaxDBSizeTextBox;
        public CheckBox UseConnectionToControl;
        public MaskedTextBox IpToControl;
        public CheckBox UseConnectionTo1C;
        public CheckBox SendWeightTo1cCheckBox;
        public MaskedTextBox ReceiverIpMaskedTextBox;
        public CheckBox ShowNetWeightOnWorkScreenCheckBox;
        public CheckBox SyncDateTimeCheckBox;
        public Button DefaultButton;

        public string ProtonName
        {
            get { return ProtonNameTextBox.Text; }
        }

        public OtherSettings()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            BackColor = Color.White;
            Dock = DockStyle.Fill;
            FormLayout.Label(this, "Имя BravaTro", 10, 10);
            ProtonNameTextBox = FormLayout.TextBox(this, 200, 10, 260);
            FormLayout.Label(this, "Часовой пояс", 10, 46);
            // BravaTro берет пояс до двух пробелов (Global.SetTimeZone)
            TimeZoneComboBox = FormLayout.ComboBox(this, 200, 46, 260,
                "Europe/Kaliningrad  (UTC+2)", "Europe/Moscow  (UTC+3)", "Europe/Samara  (UTC+4)",
                "Asia/Yekaterinburg  (UTC+5)", "Asia/Omsk  (UTC+6)", "Asia/Krasnoyarsk  (UTC+7)",
                "Asia/Irkutsk  (UTC+8)", "Asia/Yakutsk  (UTC+9)", "Asia/Vladivostok  (UTC+10)",
                "Asia/Magadan  (UTC+11)", "Asia/Kamchatka  (UTC+12)", "Etc/UTC");
            TimeZoneComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            OneBarcodeCheckBox = FormLayout.CheckBox(this, "Режим одного штрих-кода", 10, 82, 455);
            SaveDocDetailsCheckBox = FormLayout.CheckBox(this, "Сохранять журнал документов", 10, 118, 455);
            ControlDBSizeCheckBox = FormLayout.CheckBox(this, "Ограничить журнал:", 10, 154, 270);
            MaxDBSizeTextBox = FormLayout.TextBox(this, 300, 154, 160);
            MaxDBSizeTextBox.TextChanged += (s, e) => MaxDBSizeTextBox.Text = TestValue.TestInt(MaxDBSizeTextBox.Text);
            UseConnectionToControl = FormLayout.CheckBox(this, "Связь с ПК, IP:", 10, 190, 270);
            IpToControl = FormLayout.IpTextBox(this, 300, 190, 160);
            UseConnectionTo1C = FormLayout.CheckBox(this, "Передавать штрих-коды в 1С", 10, 226, 455);
            SendWeightTo1cCheckBox = FormLayout.CheckBox(this, "Передавать вес, IP:", 10, 262, 270);
            ReceiverIpMaskedTextBox = FormLayout.IpTextBox(this, 300, 262, 160);
            ShowNetWeightOnWorkScreenCheckBox = FormLayout.CheckBox(this, "Показывать вес нетто на рабочем экране", 10, 298, 455);
            SyncDateTimeCheckBox = FormLayout.CheckBox(this, "Синхронизировать дату и время при обмене", 10, 334, 455);
            DefaultButton = FormLayout.Place(this, new Button { FlatStyle = FlatStyle.Flat, Text = "По умолчанию", Height = 36 }, 10, 380, 200);
            IpToControl.Enabled = false;
            ReceiverIpMaskedTextBox.Enabled = false;
            MaxDBSizeTextBox.Enabled = false;
            UseConnectionToControl.CheckedChanged += (s, e) => IpToControl.Enabled = UseConnectionToControl.Checked;
            SendWeightTo1cCheckBox.CheckedChanged += (s, e) => ReceiverIpMaskedTextBox.Enabled = SendWeightTo1cCheckBox.Checked;
            ControlDBSizeCheckBox.CheckedChanged += (s, e) => MaxDBSizeTextBox.Enabled = ControlDBSizeCheckBox.Checked;
        }
    }
}
