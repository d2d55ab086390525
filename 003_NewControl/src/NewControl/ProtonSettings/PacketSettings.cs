using System.Drawing;
using System.Windows.Forms;
using NewControl.Utils;

namespace NewControl.ProtonSettings
{
    /// <summary>
    /// Настройки BravaTro: упаковки
    /// </summary>
    public class PacketSettings : UserControl
    {
        public CheckBox PacketContentControlCheckBox;
        public CheckBox PrintPacketControlCheckBox;
        public CheckBox UniqControlCheckBox;
        public CheckBox OnlyPackagesCheckBox;
        public CheckBox AutoPackagesCheckBox;

        public PacketSettings()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            BackColor = Color.White;
            Dock = DockStyle.Fill;
            PacketContentControlCheckBox = FormLayout.CheckBox(this, "Контроль содержимого упаковки", 10, 10, 455);
            PrintPacketControlCheckBox = FormLayout.CheckBox(this, "Контроль печати упаковки", 10, 46, 455);
            UniqControlCheckBox = FormLayout.CheckBox(this, "Контроль уникальности штрих-кодов", 10, 82, 455);
            OnlyPackagesCheckBox = FormLayout.CheckBox(this, "Только упаковки", 10, 118, 455);
            AutoPackagesCheckBox = FormLayout.CheckBox(this, "Автоматическое формирование упаковок", 10, 154, 455);
        }
    }
}
