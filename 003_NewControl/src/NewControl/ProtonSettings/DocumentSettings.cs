using System.Drawing;
using System.Windows.Forms;
using NewControl.Utils;

namespace NewControl.ProtonSettings
{
    /// <summary>
    /// Настройки BravaTro: документы
    /// </summary>
    public class DocumentSettings : UserControl
    {
        public CheckBox AllowToCreateNewDocumentCheckBox;
        public CheckBox AllowToMakeMoreCheckBox;
        public CheckBox FindBarcodeOnlyInPlanCheckBox;
        public CheckBox CreateDocumentOnStartCheckBox;
        public CheckBox PrintDocumentIdWhenItIsCreatedCheckBox;

        public DocumentSettings()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            BackColor = Color.White;
            Dock = DockStyle.Fill;
            AllowToCreateNewDocumentCheckBox = FormLayout.CheckBox(this, "Разрешить создавать новые документы", 10, 10, 455);
            AllowToMakeMoreCheckBox = FormLayout.CheckBox(this, "Разрешить выпуск сверх плана", 10, 46, 455);
            FindBarcodeOnlyInPlanCheckBox = FormLayout.CheckBox(this, "Искать штрих-код только в плане документа", 10, 82, 455);
            CreateDocumentOnStartCheckBox = FormLayout.CheckBox(this, "Создавать документ при запуске", 10, 118, 455);
            PrintDocumentIdWhenItIsCreatedCheckBox = FormLayout.CheckBox(this, "Печатать номер документа при создании", 10, 154, 455);
        }
    }
}
