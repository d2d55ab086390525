using System;
using System.Drawing;
using System.Windows.Forms;

namespace NewControl.Forms
{
    /// <summary>
    /// Базовое окно без системной рамки: свой заголовок, перемещение мышью за заголовок,
    /// кнопки свернуть/развернуть/закрыть и изменение размера за край окна
    /// </summary>
    public class MetroForm : Form
    {
        private const int ResizeBorder = 6; // ширина края, за который меняется размер окна

        protected Panel BorderPanel;
        protected Panel MovePanel;
        protected Label CaptionLabel;
        protected Button CloseButton;
        protected Button MaximizeButton;
        protected Button MinimizeButton;

        /// <summary>
        /// Можно ли менять размер окна мышью и разворачивать его
        /// </summary>
        public bool Resizable { get; set; }

        private Point _moveOffset;   // смещение курсора от угла окна при перемещении
        private Point _resizeStart;  // точка начала изменения размера
        private Size _resizeStartSize;
        private bool _resizeRight;   // тянется правый край
        private bool _resizeBottom;  // тянется нижний край

        public MetroForm()
        {
            Resizable = true;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            BorderPanel = new Panel();
            MovePanel = new Panel();
            CaptionLabel = new Label();
            CloseButton = new Button();
            MaximizeButton = new Button();
            MinimizeButton = new Button();
            MovePanel.SuspendLayout();
            BorderPanel.SuspendLayout();
            SuspendLayout();
            //
            // CaptionLabel
            //
            CaptionLabel.AutoSize = true;
            CaptionLabel.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 204);
            CaptionLabel.ForeColor = Color.White;
            CaptionLabel.Location = new Point(4, 5);
            CaptionLabel.Name = "CaptionLabel";
            CaptionLabel.MouseDown += Caption_MouseDown;
            CaptionLabel.MouseMove += Caption_MouseMove;
            CaptionLabel.DoubleClick += Caption_DoubleClick;
            //
            // MovePanel
            //
            MovePanel.BackColor = Color.DodgerBlue;
            MovePanel.Controls.Add(CaptionLabel);
            MovePanel.Location = new Point(2, 2);
            MovePanel.Name = "MovePanel";
            MovePanel.Size = new Size(200, 32);
            MovePanel.MouseDown += Caption_MouseDown;
            MovePanel.MouseMove += Caption_MouseMove;
            MovePanel.DoubleClick += Caption_DoubleClick;
            //
            // кнопки заголовка
            //
            SetCaptionButton(MinimizeButton, "MinimizeButton", "_", 202);
            SetCaptionButton(MaximizeButton, "MaximizeButton", "□", 234);
            SetCaptionButton(CloseButton, "CloseButton", "X", 266);
            MinimizeButton.Click += MinimizeButton_Click;
            MaximizeButton.Click += MaximizeButton_Click;
            CloseButton.Click += CloseButton_Click;
            //
            // BorderPanel
            //
            BorderPanel.BackColor = Color.DodgerBlue;
            BorderPanel.Controls.Add(MovePanel);
            BorderPanel.Controls.Add(MinimizeButton);
            BorderPanel.Controls.Add(MaximizeButton);
            BorderPanel.Controls.Add(CloseButton);
            BorderPanel.Dock = DockStyle.Fill;
            BorderPanel.Name = "BorderPanel";
            BorderPanel.MouseDown += BorderPanel_MouseDown;
            BorderPanel.MouseMove += BorderPanel_MouseMove;
            BorderPanel.MouseUp += BorderPanel_MouseUp;
            //
            // MetroForm
            //
            BackColor = Color.DodgerBlue;
            ClientSize = new Size(300, 200);
            Controls.Add(BorderPanel);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            MovePanel.ResumeLayout(false);
            MovePanel.PerformLayout();
            BorderPanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        private static void SetCaptionButton(Button button, string name, string text, int left)
        {
            button.BackgroundImageLayout = ImageLayout.Zoom;
            button.FlatStyle = FlatStyle.Flat;
            button.Font = new Font("Segoe UI", 11F, FontStyle.Bold, GraphicsUnit.Point, 204);
            button.ForeColor = Color.White;
            button.Location = new Point(left, 2);
            button.Name = name;
            button.Size = new Size(32, 32);
            button.TabStop = false;
            button.Text = text;
            button.UseVisualStyleBackColor = false;
        }

        /// <summary>
        /// Кнопки заголовка у правого края окна (закрыть, развернуть, свернуть), MovePanel тянется до них
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            PlaceCaptionButtons();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            PlaceCaptionButtons(); // после масштабирования под шрифт
        }

        private void PlaceCaptionButtons()
        {
            if (CloseButton == null)
                return;
            CloseButton.Left = BorderPanel.Width - 2 - CloseButton.Width;
            MaximizeButton.Left = CloseButton.Left - MaximizeButton.Width;
            MinimizeButton.Left = MaximizeButton.Left - MinimizeButton.Width;
            MovePanel.Width = MinimizeButton.Left - 2;
        }

        #region Кнопки заголовка

        private void MinimizeButton_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        private void MaximizeButton_Click(object sender, EventArgs e)
        {
            if (!Resizable)
                return;
            WindowState = WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region Перемещение окна за заголовок

        private void Caption_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                _moveOffset = new Point(Cursor.Position.X - Left, Cursor.Position.Y - Top);
        }

        private void Caption_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || WindowState == FormWindowState.Maximized)
                return;
            Location = new Point(Cursor.Position.X - _moveOffset.X, Cursor.Position.Y - _moveOffset.Y);
        }

        private void Caption_DoubleClick(object sender, EventArgs e)
        {
            if (MaximizeButton.Visible)
                MaximizeButton_Click(sender, e);
        }

        #endregion

        #region Изменение размера за правый и нижний край

        private bool OnRightEdge(Point p)
        {
            return p.X >= BorderPanel.Width - ResizeBorder;
        }

        private bool OnBottomEdge(Point p)
        {
            return p.Y >= BorderPanel.Height - ResizeBorder;
        }

        private void BorderPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (!Resizable || e.Button != MouseButtons.Left || WindowState == FormWindowState.Maximized)
                return;
            _resizeRight = OnRightEdge(e.Location);
            _resizeBottom = OnBottomEdge(e.Location);
            _resizeStart = Cursor.Position;
            _resizeStartSize = Size;
        }

        private void BorderPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (_resizeRight || _resizeBottom)
            {
                var width = _resizeRight ? _resizeStartSize.Width + Cursor.Position.X - _resizeStart.X : Width;
                var height = _resizeBottom ? _resizeStartSize.Height + Cursor.Position.Y - _resizeStart.Y : Height;
                Size = new Size(Math.Max(width, MinimumSize.Width), Math.Max(height, MinimumSize.Height));
                return;
            }
            if (!Resizable || WindowState == FormWindowState.Maximized)
            {
                BorderPanel.Cursor = Cursors.Default;
                return;
            }
            var right = OnRightEdge(e.Location);
            var bottom = OnBottomEdge(e.Location);
            BorderPanel.Cursor = right && bottom ? Cursors.SizeNWSE : right ? Cursors.SizeWE : bottom ? Cursors.SizeNS : Cursors.Default;
        }

        private void BorderPanel_MouseUp(object sender, MouseEventArgs e)
        {
            _resizeRight = _resizeBottom = false;
        }

        #endregion
    }
}
