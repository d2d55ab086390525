using System;
using System.Drawing;
using System.Windows.Forms;
using NewControl.Utils;

namespace NewControl.ProtonSettings
{
    /// <summary>
    /// Настройки BravaTro: сеть (Ethernet: DHCP или статический адрес, Wi-Fi: SSID, тип защиты, пароль)
    /// </summary>
    public class NetworkSettings : UserControl
    {
        public TextBox HostNameTextBox;
        public ComboBox EthernetTypeComboBox;
        public MaskedTextBox IpAddressMaskedTextBox;
        public MaskedTextBox MaskMaskedTextBox;
        public MaskedTextBox GateWayMaskedTextBox;
        public TextBox SSIDTextBox;
        public ComboBox WLanTypeComboBox;
        public TextBox PassTextBox;

        public string SSID
        {
            get { return SSIDTextBox.Text; }
        }

        public string Password
        {
            get { return PassTextBox.Text; }
        }

        public NetworkSettings()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            BackColor = Color.White;
            Dock = DockStyle.Fill;
            FormLayout.Label(this, "Имя хоста", 10, 10);
            HostNameTextBox = FormLayout.TextBox(this, 200, 10, 260);
            FormLayout.Label(this, "Ethernet", 10, 46);
            EthernetTypeComboBox = FormLayout.ComboBox(this, 200, 46, 260, "DHCP", "STATIC IP");
            FormLayout.Label(this, "IP-адрес", 10, 82);
            IpAddressMaskedTextBox = FormLayout.IpTextBox(this, 200, 82, 260);
            FormLayout.Label(this, "Маска подсети", 10, 118);
            MaskMaskedTextBox = FormLayout.IpTextBox(this, 200, 118, 260);
            FormLayout.Label(this, "Шлюз", 10, 154);
            GateWayMaskedTextBox = FormLayout.IpTextBox(this, 200, 154, 260);
            FormLayout.Label(this, "Wi-Fi SSID", 10, 208);
            SSIDTextBox = FormLayout.TextBox(this, 200, 208, 260);
            FormLayout.Label(this, "Защита Wi-Fi", 10, 244);
            WLanTypeComboBox = FormLayout.ComboBox(this, 200, 244, 260, "NONE", "WEP", "WPA", "WPA2");
            FormLayout.Label(this, "Пароль Wi-Fi", 10, 280);
            PassTextBox = FormLayout.TextBox(this, 200, 280, 260);
            PassTextBox.PasswordChar = '*';
            EthernetTypeComboBox.SelectedIndexChanged += EthernetTypeComboBox_SelectedIndexChanged;
            EthernetTypeComboBox.SelectedIndex = 0;
        }

        // адрес, маска и шлюз задаются только для статического адреса
        private void EthernetTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var staticIp = EthernetTypeComboBox.SelectedItem.ToString() == "STATIC IP";
            IpAddressMaskedTextBox.Enabled = staticIp;
            MaskMaskedTextBox.Enabled = staticIp;
            GateWayMaskedTextBox.Enabled = staticIp;
        }
    }
}
