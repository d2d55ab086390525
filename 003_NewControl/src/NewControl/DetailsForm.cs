/*
 * Shows one document in a borderless form with two tabs, "Детали" and "История", each a control
 * stacked inside MainPanel. The constructor first checks that the database has barcodes, then
 * builds both controls and lays out the caption buttons. Clicking a tab panel or label swaps the
 * tab colours and which control is visible. MainPanel resizes are passed on to both controls.
 */
using System;
using System.Windows.Forms;
using ValroDor;
using System.Windows.Forms.VisualStyles;
using NewControl.TableControls;
using System.Drawing;

namespace NewControl
{
    public partial class DetailsForm : Forms.MetroForm
    {
        /// <summary>
        /// Stays null when the barcode check fails, because the constructor returns before
        /// assigning it.
        /// </summary>
        private readonly Document _doc = null;
        /// <summary>
        /// These static fields point to the controls and form of the most recently initialised
        /// instance.
        /// </summary>
        public static DocDetailControl docDetailControl;
        public static DocHistoryControl docHistoryControl;
        public static DetailsForm detailsForm;
        public DetailsForm(Document document)
        {
            InitializeComponent();
            // If this check fails, Init and the static form assignment are skipped, and
            // DetailsForm_Load then closes the form.
            if (DBList.BarcodeList() == null || DBList.BarcodeList().Count == 0)
            {
                MessageBox.Show("В базе данных нет ни одного штрихкода!");
                return;
            }
            _doc = document;
            Init();
            MinimumSize = new Size(800,600);
            
            DocDetailPanel.BackColor = Color.White;
            DocDetailLabel.BackColor = Color.White;
            DocDetailLabel.ForeColor = Color.DodgerBlue;
            #region изменение кнопок
            // The caption buttons are placed right to left from the form edge. With Width 800 and
            // 32-pixel buttons (the designer spacing), Close is at 766, Maximize at 734 and
            // Minimize at 702, so MovePanel becomes 700 wide.
            CloseButton.Left = Width - 2 - CloseButton.Width;
            MaximizeButton.Left = CloseButton.Left - MaximizeButton.Width;
            MinimizeButton.Left = MaximizeButton.Left - MinimizeButton.Width;

            MovePanel.Width = MinimizeButton.Left - 2; 
            #endregion

            detailsForm = this;
        }

        public void Init()
        {
            // Both controls fill MainPanel and overlap. History starts hidden, so the details tab
            // shows first, matching the colours set in the constructor.
            docHistoryControl = new DocHistoryControl(_doc) { Parent = MainPanel , Height = MainPanel.Height , Width = MainPanel.Width ,Visible = false };
            docDetailControl = new DocDetailControl(_doc) { Parent = MainPanel , Height = MainPanel.Height , Width = MainPanel.Width };
        }

        private void DetailsForm_Load(object sender, EventArgs e)
        {
            if (DBList.BarcodeList() == null || DBList.BarcodeList().Count == 0)
            {
                Close();
            }
        }

        private void panel1_Resize(object sender, EventArgs e)
        {
            try
            {
                // The null checks cover Resize events raised before Init has run. Any exception is
                // ignored.
                if (docDetailControl != null)
                {
                    docDetailControl.Height = MainPanel.Height;
                    docDetailControl.Width = MainPanel.Width;
                }
                if (docHistoryControl != null)
                {
                    docHistoryControl.Height = MainPanel.Height;
                    docHistoryControl.Width = MainPanel.Width;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gives the history tab the selected white style, styles the details tab as unselected,
        /// and switches which control is visible. DocDetail_Click does the reverse.
        /// </summary>
        private void DocHistory_Click(object sender, EventArgs e)
        {
            DocHistoryPanel.BackColor = Color.White;
            DocHistoryLabel.BackColor = Color.White;
            DocHistoryLabel.ForeColor = Color.DodgerBlue;
            DocDetailPanel.BackColor = Color.DodgerBlue;
            DocDetailLabel.BackColor = Color.DodgerBlue;
            DocDetailLabel.ForeColor = Color.White;

            docHistoryControl.Visible = true;
            docDetailControl.Visible = false;
        }

        private void DocDetail_Click(object sender, EventArgs e)
        {
            DocDetailPanel.BackColor = Color.White;
            DocDetailLabel.BackColor = Color.White;
            DocDetailLabel.ForeColor = Color.DodgerBlue;
            DocHistoryPanel.BackColor = Color.DodgerBlue;
            DocHistoryLabel.BackColor = Color.DodgerBlue;
            DocHistoryLabel.ForeColor = Color.White;

            docHistoryControl.Visible = false;
            docDetailControl.Visible = true;
        }

        private void DetailsForm_FormClosed(object sender, FormClosedEventArgs e)
        {

        }
    }
}
