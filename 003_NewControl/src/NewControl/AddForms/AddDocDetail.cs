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
    /// Добавление строки плана документа: номенклатура, ее штрих-код, шаблон и запланированное количество
    /// </summary>
    public class AddDocDetail : MetroForm
    {
        public DocDetail docDetail;

        private readonly List<Item> _items = DBList.ItemList();
        private readonly List<Template> _templates = DBList.TemplateList();
        private List<Barcode> _barcodes = new List<Barcode>();
        private ComboBox ItemComboBox;
        private ComboBox BarcodeComboBox;
        private ComboBox TemplateComboBox;
        private TextBox PlanTextBox;
        private Button CreateButton;
        private Button CancelButton1;

        public AddDocDetail()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            ClientSize = new Size(468, 240);
            BorderPanel.Size = ClientSize;
            BorderPanel.BackColor = Color.White;
            CaptionLabel.Text = "Новая строка документа";
            Text = CaptionLabel.Text;
            StartPosition = FormStartPosition.CenterParent;
            FormLayout.Label(BorderPanel, "Номенклатура", 5, 46);
            ItemComboBox = FormLayout.ComboBox(BorderPanel, 180, 46, 276);
            FormLayout.Label(BorderPanel, "Штрих-код", 5, 82);
            BarcodeComboBox = FormLayout.ComboBox(BorderPanel, 180, 82, 276);
            FormLayout.Label(BorderPanel, "Шаблон", 5, 118);
            TemplateComboBox = FormLayout.ComboBox(BorderPanel, 180, 118, 276);
            FormLayout.Label(BorderPanel, "Количество", 5, 154);
            PlanTextBox = FormLayout.TextBox(BorderPanel, 180, 154, 276);
            PlanTextBox.MaxLength = 9;
            CreateButton = FormLayout.ImageButton(BorderPanel, Resources.AcceptGray, 5, 187);
            CancelButton1 = FormLayout.ImageButton(BorderPanel, Resources.Cancel, 410, 187);
            CreateButton.Enabled = false;
            CancelButton1.DialogResult = DialogResult.Cancel;
            AcceptButton = CreateButton;
            CancelButton = CancelButton1;
            foreach (var item in _items)
                ItemComboBox.Items.Add(item.PrinterName);
            foreach (var template in _templates)
                TemplateComboBox.Items.Add(template.Name);
            ItemComboBox.SelectedIndexChanged += ItemComboBox_SelectedIndexChanged;
            BarcodeComboBox.SelectedIndexChanged += BarcodeComboBox_SelectedIndexChanged;
            TemplateComboBox.SelectedIndexChanged += (s, e) => CreateButton.Enabled = CreateCheck();
            PlanTextBox.TextChanged += PlanTextBox_TextChanged;
            CreateButton.EnabledChanged += (s, e) => CreateButton.BackgroundImage = CreateButton.Enabled ? Resources.Accept : Resources.AcceptGray;
            CreateButton.Click += CreateButton_Click;
            Load += (s, e) =>
            {
                Resizable = false;
                MinimizeButton.Visible = false;
                MaximizeButton.Visible = false;
            };
        }

        private void ItemComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            _barcodes = DBList.BarcodeList().FindAll(x => x.ItemId == _items[ItemComboBox.SelectedIndex].ExtId);
            BarcodeComboBox.Items.Clear();
            foreach (var barcode in _barcodes)
                BarcodeComboBox.Items.Add(barcode.Code);
            if (_barcodes.Count > 0)
                BarcodeComboBox.SelectedIndex = 0;
            CreateButton.Enabled = CreateCheck();
        }

        // шаблон по умолчанию - шаблон штрих-кода
        private void BarcodeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var index = _templates.FindIndex(x => x.ExtId == _barcodes[BarcodeComboBox.SelectedIndex].IdTemplate);
            if (index != -1)
                TemplateComboBox.SelectedIndex = index;
            CreateButton.Enabled = CreateCheck();
        }

        private void PlanTextBox_TextChanged(object sender, EventArgs e)
        {
            PlanTextBox.TextChanged -= PlanTextBox_TextChanged;
            var start = PlanTextBox.SelectionStart;
            var length = PlanTextBox.TextLength;
            PlanTextBox.Text = TestValue.TestInt(PlanTextBox.Text);
            start -= length - PlanTextBox.TextLength;
            PlanTextBox.SelectionStart = start < 0 ? 0 : start;
            PlanTextBox.TextChanged += PlanTextBox_TextChanged;
            CreateButton.Enabled = CreateCheck();
        }

        private bool CreateCheck()
        {
            return BarcodeComboBox.SelectedIndex != -1 && TemplateComboBox.SelectedIndex != -1 &&
                   !String.IsNullOrEmpty(PlanTextBox.Text);
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            docDetail = MainForm.DB.CreateDocDetail(Guid.NewGuid().ToString());
            docDetail.Barcode = _barcodes[BarcodeComboBox.SelectedIndex].Code;
            docDetail.TemplateId = _templates[TemplateComboBox.SelectedIndex].ExtId;
            docDetail.Plan = Convert.ToInt32(PlanTextBox.Text);
            docDetail.Fact = 0;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
