using System.Drawing;
using System.Windows.Forms;

namespace NewControl.Utils
{
    /// <summary>
    /// Элементы окон добавления и страниц настроек BravaTro в общем оформлении программы
    /// </summary>
    internal static class FormLayout
    {
        public static readonly Font MainFont = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 204);

        public static T Place<T>(Control parent, T control, int x, int y, int width) where T : Control
        {
            control.Font = MainFont;
            control.ForeColor = Color.DodgerBlue;
            control.Location = new Point(x, y);
            control.Width = width;
            parent.Controls.Add(control);
            control.BringToFront();
            return control;
        }

        public static Label Label(Control parent, string text, int x, int y)
        {
            return Place(parent, new Label { AutoSize = true, Text = text }, x, y + 3, 10);
        }

        public static TextBox TextBox(Control parent, int x, int y, int width)
        {
            return Place(parent, new TextBox { BorderStyle = BorderStyle.FixedSingle }, x, y, width);
        }

        public static CheckBox CheckBox(Control parent, string text, int x, int y, int width)
        {
            return Place(parent, new CheckBox { Text = text, AutoSize = false, Height = 29 }, x, y, width);
        }

        public static ComboBox ComboBox(Control parent, int x, int y, int width, params object[] items)
        {
            var comboBox = Place(parent, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, FlatStyle = FlatStyle.Flat }, x, y, width);
            comboBox.Items.AddRange(items);
            return comboBox;
        }

        public static MaskedTextBox MaskedTextBox(Control parent, string mask, int x, int y, int width)
        {
            return Place(parent, new MaskedTextBox { BorderStyle = BorderStyle.FixedSingle, Mask = mask, PromptChar = ' ' }, x, y, width);
        }

        /// <summary>
        /// Поле IP-адреса: части по три символа, как их пишет ProtonSettingsForm.IpToString
        /// </summary>
        public static MaskedTextBox IpTextBox(Control parent, int x, int y, int width)
        {
            return MaskedTextBox(parent, "990.990.990.990", x, y, width);
        }

        public static Button ImageButton(Control parent, Image image, int x, int y)
        {
            var button = new Button
            {
                BackColor = Color.White,
                BackgroundImage = image,
                BackgroundImageLayout = ImageLayout.Zoom,
                FlatStyle = FlatStyle.Flat,
                Location = new Point(x, y),
                Size = new Size(54, 49),
                TabStop = false
            };
            button.FlatAppearance.BorderSize = 0;
            button.FlatAppearance.BorderColor = Color.White;
            button.FlatAppearance.MouseDownBackColor = Color.DodgerBlue;
            button.FlatAppearance.MouseOverBackColor = Color.White;
            parent.Controls.Add(button);
            button.BringToFront();
            return button;
        }
    }
}
