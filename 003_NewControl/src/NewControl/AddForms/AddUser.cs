using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NewControl.Forms;
using NewControl.Properties;
using NewControl.Utils;
using ValroDor;

namespace NewControl.AddForms
{
    /// <summary>
    /// Добавление пользователя: ФИО и ИД (штрих-код пользователя), ИД не должен повторяться
    /// </summary>
    public class AddUser : MetroForm
    {
        public User user;

        private readonly List<User> _users;
        private TextBox NameTextBox;
        private TextBox UserIdTextBox;
        private Button CreateButton;
        private Button CancelButton1;

        public AddUser(List<User> users)
        {
            _users = users;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            ClientSize = new Size(468, 170);
            BorderPanel.Size = ClientSize;
            BorderPanel.BackColor = Color.White;
            CaptionLabel.Text = "Новый пользователь";
            Text = CaptionLabel.Text;
            StartPosition = FormStartPosition.CenterParent;
            FormLayout.Label(BorderPanel, "ФИО", 5, 46);
            NameTextBox = FormLayout.TextBox(BorderPanel, 150, 46, 306);
            FormLayout.Label(BorderPanel, "ИД", 5, 82);
            UserIdTextBox = FormLayout.TextBox(BorderPanel, 150, 82, 306);
            CreateButton = FormLayout.ImageButton(BorderPanel, Resources.AcceptGray, 5, 117);
            CancelButton1 = FormLayout.ImageButton(BorderPanel, Resources.Cancel, 410, 117);
            CreateButton.Enabled = false;
            CancelButton1.DialogResult = DialogResult.Cancel;
            AcceptButton = CreateButton;
            CancelButton = CancelButton1;
            NameTextBox.TextChanged += (s, e) => CreateButton.Enabled = CreateCheck();
            UserIdTextBox.TextChanged += UserIdTextBox_TextChanged;
            CreateButton.EnabledChanged += (s, e) => CreateButton.BackgroundImage = CreateButton.Enabled ? Resources.Accept : Resources.AcceptGray;
            CreateButton.Click += CreateButton_Click;
            Load += (s, e) =>
            {
                Resizable = false;
                MinimizeButton.Visible = false;
                MaximizeButton.Visible = false;
            };
        }

        private void UserIdTextBox_TextChanged(object sender, EventArgs e)
        {
            UserIdTextBox.TextChanged -= UserIdTextBox_TextChanged;
            var start = UserIdTextBox.SelectionStart;
            var length = UserIdTextBox.TextLength;
            UserIdTextBox.Text = TestValue.TestBarcode(UserIdTextBox.Text);
            start -= length - UserIdTextBox.TextLength;
            UserIdTextBox.SelectionStart = start < 0 ? 0 : start;
            UserIdTextBox.TextChanged += UserIdTextBox_TextChanged;
            CreateButton.Enabled = CreateCheck();
        }

        private bool CreateCheck()
        {
            return !String.IsNullOrEmpty(NameTextBox.Text) && !String.IsNullOrEmpty(UserIdTextBox.Text);
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            if (_users.Exists(x => x.UserID == UserIdTextBox.Text))
            {
                MessageBox.Show("Пользователь с таким ИД уже присутствует в БД!");
                return;
            }
            user = MainForm.DB.CreateUser(Guid.NewGuid().ToString());
            user.Name = NameTextBox.Text;
            user.UserID = UserIdTextBox.Text;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
