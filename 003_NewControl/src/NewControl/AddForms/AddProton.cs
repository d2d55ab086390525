using System;
using System.Drawing;
using System.Windows.Forms;
using NewControl.Forms;
using NewControl.Properties;
using NewControl.Utils;
using ValroDor;

namespace NewControl.AddForms
{
    /// <summary>
    /// Добавление BravaTro в список устройств: по IP-адресу и порту у устройства запрашивается его статус
    /// </summary>
    public class AddProton : MetroForm
    {
        public Status status;

        private MaskedTextBox IpMaskedTextBox;
        private TextBox PortTextBox;
        private Button CreateButton;
        private Button CancelButton1;

        public AddProton()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            ClientSize = new Size(468, 170);
            BorderPanel.Size = ClientSize;
            BorderPanel.BackColor = Color.White;
            CaptionLabel.Text = "Добавить BravaTro";
            Text = CaptionLabel.Text;
            StartPosition = FormStartPosition.CenterParent;
            FormLayout.Label(BorderPanel, "IP-адрес", 5, 46);
            IpMaskedTextBox = FormLayout.IpTextBox(BorderPanel, 150, 46, 306);
            FormLayout.Label(BorderPanel, "Порт", 5, 82);
            PortTextBox = FormLayout.TextBox(BorderPanel, 150, 82, 306);
            PortTextBox.MaxLength = 5;
            PortTextBox.Text = "6010";
            CreateButton = FormLayout.ImageButton(BorderPanel, Resources.Accept, 5, 117);
            CancelButton1 = FormLayout.ImageButton(BorderPanel, Resources.Cancel, 410, 117);
            CancelButton1.DialogResult = DialogResult.Cancel;
            AcceptButton = CreateButton;
            CancelButton = CancelButton1;
            PortTextBox.TextChanged += (s, e) => CreateButton.Enabled = !String.IsNullOrEmpty(TestValue.TestInt(PortTextBox.Text));
            CreateButton.EnabledChanged += (s, e) => CreateButton.BackgroundImage = CreateButton.Enabled ? Resources.Accept : Resources.AcceptGray;
            CreateButton.Click += CreateButton_Click;
            Load += (s, e) =>
            {
                Resizable = false;
                MinimizeButton.Visible = false;
                MaximizeButton.Visible = false;
            };
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            var ip = IpMaskedTextBox.Text.Replace(" ", "");
            int port;
            if (!Int32.TryParse(TestValue.TestInt(PortTextBox.Text), out port))
                return;
            var dbf = new DatabaseFactory();
            Status newStatus = null;
            Cursor = Cursors.WaitCursor;
            try
            {
                newStatus = dbf.GetStatus(ip, port);
            }
            catch (Exception)
            {
            }
            Cursor = Cursors.Default;
            if (newStatus == null)
            {
                MessageBox.Show("Получение статуса не удалось:\r\n" + dbf.GetError());
                return;
            }
            newStatus.IP = ip;
            newStatus.Port = port;
            status = newStatus;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
