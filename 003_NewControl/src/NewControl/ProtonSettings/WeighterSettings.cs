using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NewControl.Utils;
using ValroDor;

namespace NewControl.ProtonSettings
{
    /// <summary>
    /// Настройки BravaTro: весы (модель и порт, границы веса, печать по стабильному весу, округление)
    /// </summary>
    public class WeighterSettings : UserControl
    {
        public List<Weighters> weighters;

        public CheckBox UseScalesCheckBox;
        public ComboBox ProtocolComboBox;
        public ComboBox TypeConnectionWeighterComboBox;
        public ComboBox ComSpeedComboBox;
        public ComboBox ComDataBitsComboBox;
        public ComboBox ComParityComboBox;
        public ComboBox ComStopBitsComboBox;
        public MaskedTextBox TCPIPIpAddressMaskedTextBox;
        public MaskedTextBox PortmaskedTextBox;
        public MaskedTextBox PrecisionMaskedTextBox;
        public CheckBox UseCommonMinWeightCheckBox;
        public TextBox MinWeightTextBox;
        public CheckBox UseCommonMaxWeightCheckBox;
        public TextBox MaxWeightTextBox;
        public CheckBox PrintOnStableCheckBox;
        public CheckBox PrintOnStableIfNullCheckBox;
        public ComboBox RoundRuleComboBox;
        private Control[] _comControls;
        private Control[] _tcpControls;

        public string MinWeight
        {
            get { return MinWeightTextBox.Text; }
        }

        public string MaxWeight
        {
            get { return MaxWeightTextBox.Text; }
        }

        public WeighterSettings()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            BackColor = Color.White;
            Dock = DockStyle.Fill;
            UseScalesCheckBox = FormLayout.CheckBox(this, "Использовать весы", 10, 10, 455);
            FormLayout.Label(this, "Весы", 10, 46);
            ProtocolComboBox = FormLayout.ComboBox(this, 200, 46, 260);
            FormLayout.Label(this, "Подключение", 10, 82);
            TypeConnectionWeighterComboBox = FormLayout.ComboBox(this, 200, 82, 260, "RS-232", "TCP/IP");
            _comControls = new Control[]
                {
                    FormLayout.Label(this, "Скорость", 10, 118),
                    ComSpeedComboBox = FormLayout.ComboBox(this, 200, 118, 260, "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200"),
                    FormLayout.Label(this, "Биты данных", 10, 154),
                    ComDataBitsComboBox = FormLayout.ComboBox(this, 200, 154, 260, "5", "6", "7", "8"),
                    FormLayout.Label(this, "Четность", 10, 190),
                    ComParityComboBox = FormLayout.ComboBox(this, 200, 190, 260, "NONE", "ODD", "EVEN", "MARK", "SPACE"),
                    FormLayout.Label(this, "Стоп-биты", 10, 226),
                    ComStopBitsComboBox = FormLayout.ComboBox(this, 200, 226, 260, "1", "2")
                };
            _tcpControls = new Control[]
                {
                    FormLayout.Label(this, "IP-адрес весов", 10, 118),
                    TCPIPIpAddressMaskedTextBox = FormLayout.MaskedTextBox(this, "", 200, 118, 260),
                    FormLayout.Label(this, "Порт весов", 10, 154),
                    PortmaskedTextBox = FormLayout.MaskedTextBox(this, "", 200, 154, 260)
                };
            FormLayout.Label(this, "Знаков после запятой", 10, 262);
            PrecisionMaskedTextBox = FormLayout.MaskedTextBox(this, "0", 250, 262, 210);
            UseCommonMinWeightCheckBox = FormLayout.CheckBox(this, "Общий мин. вес", 10, 298, 235);
            MinWeightTextBox = FormLayout.TextBox(this, 250, 298, 210);
            UseCommonMaxWeightCheckBox = FormLayout.CheckBox(this, "Общий макс. вес", 10, 334, 235);
            MaxWeightTextBox = FormLayout.TextBox(this, 250, 334, 210);
            PrintOnStableCheckBox = FormLayout.CheckBox(this, "Печать по стабильному весу", 10, 370, 455);
            PrintOnStableIfNullCheckBox = FormLayout.CheckBox(this, "Печать по стабильному весу после нуля", 10, 406, 455);
            FormLayout.Label(this, "Округление", 10, 442);
            RoundRuleComboBox = FormLayout.ComboBox(this, 200, 442, 260, "По умолчанию", "В большую сторону", "В меньшую сторону");
            PortmaskedTextBox.TextChanged += (s, e) => PortmaskedTextBox.Text = TestValue.TestInt(PortmaskedTextBox.Text);
            ProtocolComboBox.SelectedIndexChanged += ProtocolComboBox_SelectedIndexChanged;
            TypeConnectionWeighterComboBox.SelectedIndexChanged += TypeConnectionWeighterComboBox_SelectedIndexChanged;
            TypeConnectionWeighterComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Подключение по TCP/IP есть только у весов W00013; у остальных - RS-232
        /// </summary>
        public void ChangeStateTypeConnection(bool tcpIp)
        {
            TypeConnectionWeighterComboBox.Enabled = tcpIp;
            if (!tcpIp)
                TypeConnectionWeighterComboBox.SelectedItem = "RS-232";
        }

        private void TypeConnectionWeighterComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var tcpIp = TypeConnectionWeighterComboBox.SelectedItem.ToString() == "TCP/IP";
            foreach (var control in _comControls)
                control.Visible = !tcpIp;
            foreach (var control in _tcpControls)
                control.Visible = tcpIp;
        }

        // параметры порта выбранных весов
        private void ProtocolComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (weighters == null || ProtocolComboBox.SelectedIndex < 0 || ProtocolComboBox.SelectedIndex >= weighters.Count)
                return;
            var weighter = weighters[ProtocolComboBox.SelectedIndex];
            ComSpeedComboBox.SelectedItem = weighter.ComSpeed.ToString();
            ComDataBitsComboBox.SelectedItem = weighter.ComDataBits.ToString();
            ComStopBitsComboBox.SelectedItem = weighter.ComStopBits.ToString();
            PrecisionMaskedTextBox.Text = weighter.Precision.ToString();
            var tcpIp = weighter.ComParity != null && weighter.ComParity.Contains("TCPIP");
            ComParityComboBox.SelectedItem = tcpIp ? "NONE" : weighter.ComParity;
            if (ComParityComboBox.SelectedItem == null)
                ComParityComboBox.SelectedItem = "NONE";
            ChangeStateTypeConnection(weighter.ExtId == "W00013");
            if (tcpIp)
            {
                var parts = weighter.ComParity.Split('~');
                if (parts.Length == 3)
                {
                    TCPIPIpAddressMaskedTextBox.Text = parts[1];
                    PortmaskedTextBox.Text = parts[2];
                }
                TypeConnectionWeighterComboBox.SelectedItem = "TCP/IP";
            }
        }
    }
}
