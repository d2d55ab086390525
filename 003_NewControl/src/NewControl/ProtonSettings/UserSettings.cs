using System.Drawing;
using System.Windows.Forms;
using NewControl.Utils;

namespace NewControl.ProtonSettings
{
    /// <summary>
    /// Настройки BravaTro: пользователи
    /// </summary>
    public class UserSettings : UserControl
    {
        public CheckBox UseIdChangeCheckBox;
        public CheckBox FindUseridInBdCheckBox;

        public UserSettings()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            BackColor = Color.White;
            Dock = DockStyle.Fill;
            UseIdChangeCheckBox = FormLayout.CheckBox(this, "Запрашивать ИД пользователя (смена пользователя)", 10, 10, 455);
            FindUseridInBdCheckBox = FormLayout.CheckBox(this, "Искать ИД пользователя в БД", 10, 46, 455);
        }
    }
}
