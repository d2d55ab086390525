using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NewControl.Forms;
using NewControl.Properties;
using NewControl.Utils;
using ValroDor;

namespace NewControl.AddForms
{
    /// <summary>
    /// Добавление пользовательского поля: в выбранной таблице включается первое свободное (выключенное) поле с новым именем
    /// </summary>
    public class AddUserField : MetroForm
    {
        public UserFieldDescription newUserField;

        private ComboBox TableComboBox;
        private TextBox NameTextBox;
        private Button CreateButton;
        private Button CancelButton1;

        private static readonly UserFieldDescription.Table[] Tables =
            {
                UserFieldDescription.Table.Document,
                UserFieldDescription.Table.Operations,
                UserFieldDescription.Table.Barcode,
                UserFieldDescription.Table.Product
            };

        public AddUserField()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            ClientSize = new Size(468, 170);
            BorderPanel.Size = ClientSize;
            BorderPanel.BackColor = Color.White;
            CaptionLabel.Text = "Новое пользовательское поле";
            Text = CaptionLabel.Text;
            StartPosition = FormStartPosition.CenterParent;
            FormLayout.Label(BorderPanel, "Таблица", 5, 46);
            TableComboBox = FormLayout.ComboBox(BorderPanel, 150, 46, 306, "Документы", "Журнал", "Штрих-коды", "Номенклатура");
            TableComboBox.SelectedIndex = 0;
            FormLayout.Label(BorderPanel, "Название", 5, 82);
            NameTextBox = FormLayout.TextBox(BorderPanel, 150, 82, 306);
            CreateButton = FormLayout.ImageButton(BorderPanel, Resources.AcceptGray, 5, 117);
            CancelButton1 = FormLayout.ImageButton(BorderPanel, Resources.Cancel, 410, 117);
            CreateButton.Enabled = false;
            CancelButton1.DialogResult = DialogResult.Cancel;
            AcceptButton = CreateButton;
            CancelButton = CancelButton1;
            NameTextBox.TextChanged += (s, e) => CreateButton.Enabled = !String.IsNullOrEmpty(NameTextBox.Text);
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
            var field = MainForm.DB.SelectUserFieldsByTable(Tables[TableComboBox.SelectedIndex])
                .OrderBy(x => x.Number).FirstOrDefault(x => !x.Enable);
            if (field == null)
            {
                MessageBox.Show("Все пользовательские поля этой таблицы уже заняты!");
                return;
            }
            field.Name = NameTextBox.Text;
            field.Enable = true;
            MainForm.DB.UpdateUserField(field);
            newUserField = field;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
