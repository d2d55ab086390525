/*
 * Backs a settings dialog whose left-hand category list swaps one of seven settings panels in and
 * out of SettingsPanel, with the printer category able to widen the form for a per-port grid. On
 * load it copies the active settings, the first network config and the weighter list from the
 * injected database into the panels, and starts a background thread that builds an empty upload
 * database. Several change handlers keep CreateButton enabled only while weight limits and
 * per-port offsets are valid. When the dialog closes with OK, it waits for that thread, writes the
 * panels back to the injected database in one transaction, and copies the saved rows into the
 * upload database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;
using NewControl.Forms;
using NewControl.ProtonSettings;
using NewControl.Utils;
using ValroDor;
using Convert = System.Convert;

namespace NewControl
{
    public partial class ProtonSettingsForm : MetroForm
    {
        /// <summary>
        /// Each panel is created once with the form and reused for its whole life; Load parents all
        /// seven into SettingsPanel, and the category clicks only toggle their Visible flags.
        /// </summary>
        private readonly DocumentSettings _documentSettings = new DocumentSettings();
        private readonly NetworkSettings _networkSettings = new NetworkSettings();
        private readonly ProtonSettings.OtherSettings _otherSettings = new ProtonSettings.OtherSettings();
        private readonly PacketSettings _packetSettings = new PacketSettings();
        private readonly PrinterSettings _printerSettings = new PrinterSettings();
        private readonly UserSettings _userSettings = new UserSettings();
        private readonly WeighterSettings _weighterSettings = new WeighterSettings();
        /// <summary>
        /// Source of the settings shown on load and target of GetSettings; it is supplied by the
        /// caller and never replaced.
        /// </summary>
        private readonly Database _db;
        /// <summary>
        /// Static, so the caller can read the filled upload database after the form is gone;
        /// CreateEmptyDb assigns it on a worker thread, and FormClosed fills it only after joining
        /// that thread.
        /// </summary>
        public static Database UploadDb;
        /// <summary>
        /// Base form width captured right after InitializeComponent; every width change in this
        /// class is measured from it, so the form can return to exactly this size after the printer
        /// grid has widened it.
        /// </summary>
        private int formWidth;
        /// <summary>
        /// Started in Load and joined in FormClosed; the join is the only thing that guarantees
        /// UploadDb has been assigned before it is used.
        /// </summary>
        private Thread exchangeThread;
        /// <summary>
        /// Set only on an OK close, from the name entered in the other-settings panel.
        /// </summary>
        public string NewName;
        /// <summary>
        /// The database must be usable at once, since Load reads settings from it; the handler
        /// hookups below reach into panels that exist already because the panel fields are
        /// initialised before this body runs.
        /// </summary>
        public ProtonSettingsForm(Database settingDb)
        {
            // Must run first so CreateButton, SettingsPanel and the other designer controls exist
            // before handlers that touch them can fire.
            InitializeComponent();
            _db = settingDb;
            // Recorded before any panel changes the width, so it is the width the designer
            // produced.
            formWidth = Width;
            // Only this panel's button is wired here; the other panels' own controls are handled
            // inside their classes, and these hookups add form-level checks that gate
            // CreateButton.
            _otherSettings.DefaultButton.Click += DefaultButton_Click;
            // Both limit boxes share one handler, which re-validates the pair whenever either
            // changes.
            _weighterSettings.MaxWeightTextBox.TextChanged += TextBoxOnTextChanged;
            _weighterSettings.MinWeightTextBox.TextChanged += TextBoxOnTextChanged;
            // Both checkboxes share one handler, because the enable rule depends on the two flags
            // together.
            _weighterSettings.UseCommonMaxWeightCheckBox.CheckedChanged +=
                UseCommonWeightCheckBoxOnCheckedChanged;
            _weighterSettings.UseCommonMinWeightCheckBox.CheckedChanged +=
                UseCommonWeightCheckBoxOnCheckedChanged;
            // The switch flips between one shared printer setup and the per-port grid.
            _printerSettings.SwitchButton.Click += SwitchButtonOnClick;
            // Cell clicks start editing of the offset columns so the text-change validator can be
            // attached to the editing TextBox.
            _printerSettings.MainDataGridView.CellClick += MainDataGridViewOnCellClick;
        }

        /// <summary>
        /// Only the first four rows and the X/Y offset columns (4 and 5) get the live validator;
        /// clicks anywhere else, including headers with index -1, are ignored.
        /// </summary>
        private void MainDataGridViewOnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex > 3)
                return;
            if (e.ColumnIndex != 4 && e.ColumnIndex != 5)
                return;
            // BeginEdit creates the editing control; without it EditingControl would still be null
            // and no handler could be attached.
            _printerSettings.MainDataGridView.BeginEdit(true);
            // The grid reuses one editing TextBox across cells, so the handler could already be
            // attached from an earlier click.
            var textBox = _printerSettings.MainDataGridView.EditingControl as TextBox;
            if (textBox != null)
            {
                // Removing before adding keeps exactly one subscription, so the validator never
                // runs twice per keystroke.
                textBox.TextChanged -= MainDataGridTextBoxOnTextChanged;
                textBox.TextChanged += MainDataGridTextBoxOnTextChanged;
            }
        }

        /// <summary>
        /// Filters the edited offset to the form TestValue.TestInt returns, then enables
        /// CreateButton only when both offsets of all four rows are filled in.
        /// </summary>
        private void MainDataGridTextBoxOnTextChanged(object sender, EventArgs eventArgs)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;
            // An empty offset box disables saving at once, before any filtering.
            if (String.IsNullOrEmpty(textBox.Text))
            {
                CreateButton.Enabled = false;
                return;
            }

            // Unhooked while the text is rewritten, because assigning Text would otherwise
            // re-enter this handler.
            textBox.TextChanged -= MainDataGridTextBoxOnTextChanged;
            // Caret position and length are saved so the caret can be moved back by however many
            // characters the filter removed.
            var curs = textBox.SelectionStart;
            var length = textBox.TextLength;
            textBox.Text = TestValue.TestInt(textBox.Text);
            // Example: caret 4 in a 4-character text that filters down to 2 characters moves to 4
            // - (4 - 2) = 2; a negative result is clamped to 0 below.
            if (textBox.TextLength != length)
                curs -= length - textBox.TextLength;
            textBox.SelectionStart = curs < 0 ? 0 : curs;
            textBox.SelectionLength = 0;
            // Re-attached only after the rewrite is complete, so later keystrokes are validated
            // again.
            textBox.TextChanged += MainDataGridTextBoxOnTextChanged;
            // Filtering can empty the text, which again blocks saving.
            if (String.IsNullOrEmpty(textBox.Text))
            {
                CreateButton.Enabled = false;
                return;
            }

            // Checks all four offset rows; the edited value is still only in the TextBox, so for
            // the current row only the other offset column is read from the grid.
            for (int i = 0; i < 4; i++)
            {
                if (i == _printerSettings.MainDataGridView.CurrentCell.RowIndex)
                {
                    // Column 4 being edited means column 5 must be checked, and the other way
                    // round.
                    var j = (_printerSettings.MainDataGridView.CurrentCell.ColumnIndex == 4) ? 5 : 4;
                    if (_printerSettings.MainDataGridView[j, i].Value == null || String.IsNullOrEmpty(_printerSettings.MainDataGridView[j, i].Value.ToString()))
                    {
                        CreateButton.Enabled = false;
                        return;
                    }
                }
                else
                {
                    // Any other row needs both its X and Y cells non-null and non-empty.
                    if (_printerSettings.MainDataGridView[4, i].Value == null
                        || _printerSettings.MainDataGridView[5, i].Value == null
                        || String.IsNullOrEmpty(_printerSettings.MainDataGridView[4, i].Value.ToString())
                        || String.IsNullOrEmpty(_printerSettings.MainDataGridView[5, i].Value.ToString()))
                    {
                        CreateButton.Enabled = false;
                        return;
                    }                    
                }
            }
            // Reached only when every one of the four rows has both offsets.
            CreateButton.Enabled = true;
        }

        /// <summary>
        /// Flips between the shared printer setup and the per-port grid; entering grid mode always
        /// rebuilds four default rows and leaving it always resets the shared controls, so no
        /// earlier edits survive a switch.
        /// </summary>
        private void SwitchButtonOnClick(object sender, EventArgs eventArgs)
        {
            // The grid's visibility is the single record of which mode is showing, so its inverse
            // is the mode to switch to.
            var newState = !_printerSettings.MainDataGridView.Visible;
            PrinterSettingsChange(newState);
            // Read after PrinterSettingsChange, which has just set the grid's visibility to
            // newState.
            if (_printerSettings.MainDataGridView.Visible)
            {
                // Rows are cleared first so repeated switching cannot stack more than four rows.
                _printerSettings.MainDataGridView.Rows.Clear();
                for (int i = 0; i < 4; i++)
                {
                    _printerSettings.MainDataGridView.Rows.Add();
                    // Port captions are numbered from 1 ("USB1" to "USB4"); GetSettings takes the
                    // fourth character of this text back as the port number.
                    _printerSettings.MainDataGridView[0, i].Value = "USB" + (i+1).ToString();
                    // Columns in order are: port, separator, speed, density, X offset, Y offset,
                    // printing type text, manufacturer name, DPI text and backfeed flag, the same
                    // layout ShowSettings and GetSettings use.
                    _printerSettings.MainDataGridView[1, i].Value = false;
                    _printerSettings.MainDataGridView[2, i].Value = 3;
                    _printerSettings.MainDataGridView[3, i].Value = 3;
                    _printerSettings.MainDataGridView[4, i].Value = 0;
                    _printerSettings.MainDataGridView[5, i].Value = 0;
                    _printerSettings.MainDataGridView[6, i].Value = "По умолчанию";
                    _printerSettings.MainDataGridView[7, i].Value = "Proton";
                    _printerSettings.MainDataGridView[8, i].Value = "200";
                    _printerSettings.MainDataGridView[9, i].Value = false;
                    // The backfeed cell is set read-only for every row created here.
                    _printerSettings.MainDataGridView[9, i].ReadOnly = true;
                    // Fills the row's drop-down lists for the default manufacturer, matching the
                    // name just written to column 7.
                    _printerSettings.SetLists(i, Printer.Manufacturers.Proton);
                }
            }
            else
            {
                // Stepping to index 1 and then 0 makes the index change even when it was already
                // 0, so SelectedIndexChanged always fires for the reset.
                _printerSettings.ProducerComboBox.SelectedIndex = 1;
                _printerSettings.ProducerComboBox.SelectedIndex = 0;
                // Offsets and DPI go back to zero and the first DPI entry.
                _printerSettings.XOffsetMaskedTextBox.Text = "0";
                _printerSettings.YOffsetMaskedTextBox.Text = "0";
                _printerSettings.DPIComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Re-evaluates CreateButton when either use-common flag flips: with both flags set both
        /// limits must be present and max must be at least min, with only max set its box must not
        /// be empty, and with only min set its box must not be empty.
        /// </summary>
        private void UseCommonWeightCheckBoxOnCheckedChanged(object sender, EventArgs eventArgs)
        {
            if (_weighterSettings.UseCommonMaxWeightCheckBox.Checked)
            {
                if (_weighterSettings.UseCommonMinWeightCheckBox.Checked)
                    CreateButton.Enabled = !String.IsNullOrEmpty(_weighterSettings.MaxWeightTextBox.Text)
                                           && !String.IsNullOrEmpty(_weighterSettings.MinWeightTextBox.Text) &&
                                           (Convert.ToDouble(_weighterSettings.MaxWeightTextBox.Text) >=
                                            Convert.ToDouble(_weighterSettings.MinWeightTextBox.Text));
                else
                    CreateButton.Enabled = !String.IsNullOrEmpty(_weighterSettings.MaxWeightTextBox.Text);
            }
            else
                CreateButton.Enabled = !_weighterSettings.UseCommonMinWeightCheckBox.Checked ||
                                       !String.IsNullOrEmpty(_weighterSettings.MinWeightTextBox.Text);
        }

        /// <summary>
        /// Applies one of two printer modes: true hides every shared-setup control and shows the
        /// grid, false does the reverse; it also sets useCommonPrinterSettings, which GetSettings
        /// reads to decide how printers are saved.
        /// </summary>
        private void PrinterSettingsChange(bool useFewPrinters)
        {
            // The switch image shows which side is active.
            if (useFewPrinters)
                _printerSettings.SwitchButton.BackgroundImage = Properties.Resources.SwitchRight;
            else
                _printerSettings.SwitchButton.BackgroundImage = Properties.Resources.SwitchLeft;
            _printerSettings.ProducerComboBox.Visible = !useFewPrinters;
            _printerSettings.UseSeparatorCheckBox.Visible = !useFewPrinters;
            _printerSettings.SpeedComboBox.Visible = !useFewPrinters;
            _printerSettings.DensityNumericUpDown.Visible = !useFewPrinters;
            _printerSettings.PrintingTypeComboBox.Visible = !useFewPrinters;
            _printerSettings.label1.Visible = !useFewPrinters;
            _printerSettings.label2.Visible = !useFewPrinters;
            _printerSettings.label3.Visible = !useFewPrinters;
            _printerSettings.label4.Visible = !useFewPrinters;
            _printerSettings.label5.Visible = !useFewPrinters;
            _printerSettings.label6.Visible = !useFewPrinters;
            _printerSettings.label7.Visible = !useFewPrinters;            
            _printerSettings.XOffsetMaskedTextBox.Visible = !useFewPrinters;
            _printerSettings.YOffsetMaskedTextBox.Visible = !useFewPrinters;
            _printerSettings.DPIComboBox.Visible = !useFewPrinters;
            _printerSettings.DisableForwardWaitCheckBox.Visible = !useFewPrinters;
            // This flag, not grid visibility, is what decides the saving path in GetSettings and
            // the mode re-applied when the printer category is opened.
            _printerSettings.useCommonPrinterSettings = !useFewPrinters;
            // The two mode headers swap colours so the active one is highlighted in blue.
            _printerSettings.CommonPrinterPanel.BackColor = useFewPrinters ? Color.White : Color.DodgerBlue;
            _printerSettings.CommonPrinterLabel.BackColor = useFewPrinters ? Color.White : Color.DodgerBlue;
            _printerSettings.CommonPrinterLabel.ForeColor = useFewPrinters ? Color.DodgerBlue : Color.White;
            _printerSettings.FewPrintersPanel.BackColor = useFewPrinters ? Color.DodgerBlue : Color.White;
            _printerSettings.FewPrintersLabel.BackColor = useFewPrinters ? Color.DodgerBlue : Color.White;
            _printerSettings.FewPrintersLabel.ForeColor = useFewPrinters ? Color.White : Color.DodgerBlue;
            _printerSettings.MainDataGridView.Visible = useFewPrinters;
            // In grid mode the form grows by half the grid's width; for example a 600-pixel grid
            // adds 300 pixels to formWidth.
            if (useFewPrinters)
            {
                Width = formWidth + _printerSettings.MainDataGridView.Width/2;
            }
            else
            {
                // Only resets when the width actually differs, avoiding a needless resize.
                if (!useFewPrinters && Width != formWidth)
                {
                    Width = formWidth;
                }
            }
        }

        /// <summary>
        /// Normalises a weight limit box through TestValue.TestDouble, then enables CreateButton
        /// only when both limits are non-empty and, if both use-common flags are set, max is not
        /// below min.
        /// </summary>
        private void TextBoxOnTextChanged(object sender, EventArgs eventArgs)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;
            // Unhooked so the Text assignments below do not re-enter this handler.
            textBox.TextChanged -= TextBoxOnTextChanged;
            // A literal "0" is left as typed.
            if (textBox.Text != "0")
            {
                var text = TestValue.TestDouble(textBox.Text);
                // Any other text that the filter turns into "0" clears the box instead, so it ends
                // up empty rather than showing a zero.
                if (text == "0")
                    textBox.Text = "";
                else if (text != textBox.Text)
                {
                    // The caret is restored to its old index after the filtered text replaces the
                    // original.
                    var curs = textBox.SelectionStart;
                    textBox.Text = text;
                    textBox.SelectionStart = curs;
                }
            }

            // Re-attached before the validity checks so later edits are still filtered.
            textBox.TextChanged += TextBoxOnTextChanged;
            // Both limits are required here regardless of the use-common flags, unlike the
            // checkbox handler, which checks only the flagged boxes.
            if (String.IsNullOrEmpty(_weighterSettings.MaxWeightTextBox.Text) ||
                String.IsNullOrEmpty(_weighterSettings.MinWeightTextBox.Text))
            {
                CreateButton.Enabled = false;
                return;
            }
            // Covers the box just cleared above.
            if (String.IsNullOrEmpty(textBox.Text))
            {
                CreateButton.Enabled = false;
                return;
            }
            // Max must be at least min only when both limits are in use; otherwise non-empty boxes
            // are enough.
            if (_weighterSettings.UseCommonMaxWeightCheckBox.Checked && _weighterSettings.UseCommonMinWeightCheckBox.Checked)
                CreateButton.Enabled = Convert.ToDouble(_weighterSettings.MaxWeightTextBox.Text) >=
                                       Convert.ToDouble(_weighterSettings.MinWeightTextBox.Text);
            else
                CreateButton.Enabled = true;
        }

        /// <summary>
        /// Создание пустой базы данных для Exchange
        /// </summary>
        private static void CreateEmptyDb()
        {
            // Runs on exchangeThread; the false argument gives a database separate from the
            // defaults one that DefaultButton_Click builds with true.
            UploadDb = new DatabaseFactory().CreateDatabase(false);
        }

        /// <summary>
        /// Prepares the panels and fills them from the database; on any failure it shows the full
        /// exception text and closes the form.
        /// </summary>
        private void ProtonSettingsForm_Load(object sender, EventArgs e)
        {
            // The settings window has a fixed size and cannot be minimised or maximised.
            Resizable = false;
            MinimizeButton.Visible = false;
            MaximizeButton.Visible = false;
            // The tooltip is attached here because the default button lives inside a panel, not in
            // the designer file.
            toolTip1.SetToolTip(_otherSettings.DefaultButton, "Настроить BravaTro по умолчанию");
            // All seven panels share SettingsPanel; only the document panel stays visible,
            // matching the document category that the designer draws as selected.
            _documentSettings.Parent = SettingsPanel;
            _networkSettings.Parent = SettingsPanel;
            _otherSettings.Parent = SettingsPanel;
            _packetSettings.Parent = SettingsPanel;
            _printerSettings.Parent = SettingsPanel;
            _userSettings.Parent = SettingsPanel;
            _weighterSettings.Parent = SettingsPanel;
            _networkSettings.Visible = false;
            _otherSettings.Visible = false;
            _packetSettings.Visible = false;
            _printerSettings.Visible = false;
            _userSettings.Visible = false;
            _weighterSettings.Visible = false;

            try
            {
                // Only the first network config is read; it indexes the list directly, so an empty
                // list throws and takes the catch path.
                ShowSettings(_db.SelectActiveSettings(), _db.SelectNetworkConfigs()[0],
                    _db.SelectWeighters().ToList());
            }
            catch (Exception ex)
            {
                // The whole exception, stack trace included, is shown before closing.
                MessageBox.Show(ex.ToString());
                Close();
            }

            // Creating the upload database runs on its own thread so the form can appear without
            // waiting; FormClosed joins this thread before using UploadDb.
            exchangeThread = new Thread(CreateEmptyDb);
            exchangeThread.Start();
        }

        /// <summary>
        /// Отображение текущих настроек на форме
        /// </summary>
        /// <param name="settings">Настройки</param>
        /// <param name="network">Параметры сети</param>
        private void ShowSettings(Setting settings, NetworkConfig network, List<Weighters> weighters)
        {
            // Copies every field into the panels; it is also called with defaults, so it must
            // overwrite every control it owns rather than assume fresh controls.
            _documentSettings.AllowToCreateNewDocumentCheckBox.Checked = settings.AllowToCreateNewDocument;
            _documentSettings.AllowToMakeMoreCheckBox.Checked = settings.AllowToMakeMore;
            _documentSettings.FindBarcodeOnlyInPlanCheckBox.Checked = settings.FindBarcodeOnlyInPlan;
            _documentSettings.CreateDocumentOnStartCheckBox.Checked = settings.CreateDocumentOnStart;
            _documentSettings.PrintDocumentIdWhenItIsCreatedCheckBox.Checked =
                settings.PrintDocumentIdWhenItIsCreated;

            _packetSettings.PacketContentControlCheckBox.Checked = settings.PacketContentControl;
            _packetSettings.PrintPacketControlCheckBox.Checked = settings.PrintPacketControl;
            _packetSettings.UniqControlCheckBox.Checked = settings.UniqControl;
            _packetSettings.OnlyPackagesCheckBox.Checked = settings.OnlyPackages;
            _packetSettings.AutoPackagesCheckBox.Checked = settings.AutoPackages;

            _userSettings.UseIdChangeCheckBox.Checked = settings.UseIdChange;
            _userSettings.FindUseridInBdCheckBox.Checked = settings.FindUseridInBd;

            _printerSettings.PrintLastLabelCheckBox.Checked = settings.PrintLastLabel;
            _printerSettings.PrintCopyCheckBox.Checked = settings.PrintCopy;
            // A zero port on the first printer marks shared mode, since GetSettings writes port 0
            // to every printer in that mode; only that first entry is read.
            if (settings.PrinterSettings[0].UsbPort == 0)
            {
                // The producer combo index is taken directly from the manufacturer enum's value,
                // so the combo items must be in enum order.
                _printerSettings.ProducerComboBox.SelectedIndex = (int) settings.PrinterSettings[0].Manufacturer;
                // The manufacturer is also passed to SetComboBox, which runs between setting the
                // producer index and setting the speed item.
                _printerSettings.SetComboBox(settings.PrinterSettings[0].Manufacturer);
                _printerSettings.SpeedComboBox.SelectedItem = settings.PrinterSettings[0].Speed.ToString();
                _printerSettings.UseSeparatorCheckBox.Checked = settings.PrinterSettings[0].UseSeparator;
                _printerSettings.DensityNumericUpDown.Value = settings.PrinterSettings[0].Density;
                // The printing-type combo index is likewise the enum value, the same cast
                // GetSettings reverses.
                _printerSettings.PrintingTypeComboBox.SelectedIndex = (int) settings.PrinterSettings[0].UseThermalTransfer;
                _printerSettings.XOffsetMaskedTextBox.Text = settings.PrinterSettings[0].Xoffset.ToString();
                _printerSettings.YOffsetMaskedTextBox.Text = settings.PrinterSettings[0].Yoffset.ToString();
                _printerSettings.SpeedComboBox.SelectedItem = settings.PrinterSettings[0].Speed.ToString();
                _printerSettings.DensityNumericUpDown.Value = settings.PrinterSettings[0].Density;
                // DPI 300 selects index 1, 600 selects index 2, and any other value (such as 203)
                // falls back to index 0.
                _printerSettings.DPIComboBox.SelectedIndex = settings.PrinterSettings[0].Dpi == 300 ? 1 : (settings.PrinterSettings[0].Dpi == 600 ? 2 : 0);
                _printerSettings.DisableForwardWaitCheckBox.Checked =
                    settings.PrinterSettings[0].DisableBackfeed;
                // Records shared mode; the printer category click re-applies this through
                // PrinterSettingsChange.
                _printerSettings.useCommonPrinterSettings = true;
            }
            else
            {
                // Grid mode: one row per stored printer, built from scratch so rows from an
                // earlier call are not kept.
                _printerSettings.MainDataGridView.Rows.Clear();
                _printerSettings.useCommonPrinterSettings = false;
                for (int i = 0; i < settings.PrinterSettings.Count(); i++)
                {
                    _printerSettings.MainDataGridView.Rows.Add();
                    // Each known manufacturer becomes its display name in column 7; GetSettings
                    // maps the lower-cased name back, so the two lists must stay in step.
                    switch (settings.PrinterSettings[i].Manufacturer)
                    {
                        case Printer.Manufacturers.Proton:
                            _printerSettings.MainDataGridView[7, i].Value = "Proton";
                            break;
                        case Printer.Manufacturers.Zebra:
                            _printerSettings.MainDataGridView[7, i].Value = "Zebra";
                            break;
                        case Printer.Manufacturers.Datamax:
                            _printerSettings.MainDataGridView[7, i].Value = "Datamax";
                            break;
                        case Printer.Manufacturers.Toshiba:
                            _printerSettings.MainDataGridView[7, i].Value = "Toshiba";
                            break;
                        case Printer.Manufacturers.Citizen:
                            _printerSettings.MainDataGridView[7, i].Value = "Citizen";
                            break;
                        case Printer.Manufacturers.Godex:
                            _printerSettings.MainDataGridView[7, i].Value = "Godex";
                            break;
                        case Printer.Manufacturers.Tsc:
                            _printerSettings.MainDataGridView[7, i].Value = "TSC";
                            break;
                        case Printer.Manufacturers.Honeywell:
                            _printerSettings.MainDataGridView[7, i].Value = "Honeywell";
                            break;
                        case Printer.Manufacturers.Sato:
                            _printerSettings.MainDataGridView[7, i].Value = "Sato";
                            break;
                        case Printer.Manufacturers.Cab:
                            _printerSettings.MainDataGridView[7, i].Value = "cab";
                            break;
                    }
                    // Only 300 and 600 are kept as is; every other DPI is shown as "200", which
                    // GetSettings stores back as 203.
                    switch (settings.PrinterSettings[i].Dpi)
                    {
                        case 300:
                            _printerSettings.MainDataGridView[8, i].Value = "300";
                            break;
                        case 600:
                            _printerSettings.MainDataGridView[8, i].Value = "600";
                            break;
                        default:
                            _printerSettings.MainDataGridView[8, i].Value = "200";
                            break;
                    }
                    // Called with the row index and that printer's manufacturer before the grid is
                    // made visible and the remaining cells are filled.
                    _printerSettings.SetLists(i, settings.PrinterSettings[i].Manufacturer);
                    _printerSettings.MainDataGridView.Visible = true;
                    // Rebuilds the "USBn" caption from the stored port number.
                    _printerSettings.MainDataGridView[0, i].Value = "USB" + settings.PrinterSettings[i].UsbPort;
                    _printerSettings.MainDataGridView[1, i].Value = settings.PrinterSettings[i].UseSeparator;
                    _printerSettings.MainDataGridView[2, i].Value = settings.PrinterSettings[i].Speed.ToString();
                    _printerSettings.MainDataGridView[3, i].Value = settings.PrinterSettings[i].Density.ToString();
                    _printerSettings.MainDataGridView[4, i].Value = settings.PrinterSettings[i].Xoffset.ToString();
                    _printerSettings.MainDataGridView[5, i].Value = settings.PrinterSettings[i].Yoffset.ToString();
                    // The enum becomes one of the three captions that GetSettings matches by
                    // substring when saving.
                    _printerSettings.MainDataGridView[6, i].Value =
                        (settings.PrinterSettings[i].UseThermalTransfer == Printer.ThermalTransfer.Default)
                            ? "По умолчанию"
                            : ((settings.PrinterSettings[i].UseThermalTransfer == Printer.ThermalTransfer.Yes)
                                ? "Термотрансферная"
                                : "Термо");
                    _printerSettings.MainDataGridView[9, i].Value = settings.PrinterSettings[i].DisableBackfeed;
                }
            }

            _otherSettings.OneBarcodeCheckBox.Checked = settings.OneBarcode;
            _otherSettings.SaveDocDetailsCheckBox.Checked = settings.SaveDocDetails;
            _otherSettings.ControlDBSizeCheckBox.Checked = settings.ControlDbSize;
            _otherSettings.MaxDBSizeTextBox.Text = settings.MaxDbSize.ToString();
            _otherSettings.ProtonNameTextBox.Text = settings.ProtonName;
            _otherSettings.TimeZoneComboBox.Text = settings.TimeZone;
            _otherSettings.UseConnectionToControl.Checked = settings.UseConnectionToControl;
            _networkSettings.HostNameTextBox.Text = settings.HostName;
            // A null address becomes an empty string here, and that change is made on the settings
            // object passed in.
            if (settings.IpToControl == null)
            {
                settings.IpToControl = "";
            }
            // Round-tripping through StringToIp and IpToString pads each octet to three characters
            // for the masked box; an empty string becomes a single zero octet, shown as "  0".
            _otherSettings.IpToControl.Text = IpToString(StringToIp(settings.IpToControl));
            _otherSettings.UseConnectionTo1C.Checked = settings.UseConnectionTo1C;

            _otherSettings.SendWeightTo1cCheckBox.Checked = settings.SendWeightTo1C;
            // Same normalisation as above, but it also catches an empty string, not just null.
            if (String.IsNullOrEmpty(settings.WeightReceiverIp))
                settings.WeightReceiverIp = "";
            _otherSettings.ReceiverIpMaskedTextBox.Text = IpToString(StringToIp(settings.WeightReceiverIp));
            _otherSettings.ShowNetWeightOnWorkScreenCheckBox.Checked = settings.ShowNetWeightOnWorkScreen;
            _otherSettings.SyncDateTimeCheckBox.Checked = settings.SyncDateTimeWhenExchanging;

            // Combo items are upper-case, so the stored type is upper-cased to match.
            _networkSettings.EthernetTypeComboBox.SelectedItem = network.
                    EthernetType.ToUpper();
            _networkSettings.IpAddressMaskedTextBox.Text = IpToString(network.IpAddress);
            _networkSettings.MaskMaskedTextBox.Text = IpToString(network.Mask);
            _networkSettings.GateWayMaskedTextBox.Text = IpToString(network.GateWay);
            _networkSettings.SSIDTextBox.Text = network.SSID;
            // An empty WLAN type selects the first entry instead of a missing item.
            if (!String.IsNullOrEmpty(network.WLanType))
            {
                _networkSettings.WLanTypeComboBox.SelectedItem = network.WLanType.ToUpper();
            }
            else
            {
                _networkSettings.WLanTypeComboBox.SelectedIndex = 0;
            }
            _networkSettings.PassTextBox.Text = network.Pass;

            _weighterSettings.UseScalesCheckBox.Checked = settings.UseScales;
            _weighterSettings.UseCommonMinWeightCheckBox.Checked = settings.UseCommonMinWeight;
            _weighterSettings.MinWeightTextBox.Text = settings.MinWeight.ToString();
            _weighterSettings.UseCommonMaxWeightCheckBox.Checked = settings.UseCommonMaxWeight;
            _weighterSettings.MaxWeightTextBox.Text = settings.MaxWeight.ToString();
            _weighterSettings.PrintOnStableCheckBox.Checked = settings.PrintOnStable;
            _weighterSettings.PrintOnStableIfNullCheckBox.Checked = settings.PrintOnStableIfNull;
            // Add maps to index 1, Sub to index 2 and anything else to index 0.
            switch (settings.RoundRule)
            {
                case Setting.RoundRules.Add:
                    _weighterSettings.RoundRuleComboBox.SelectedIndex = 1;
                    break;
                case Setting.RoundRules.Sub:
                    _weighterSettings.RoundRuleComboBox.SelectedIndex = 2;
                    break;
                default:
                    _weighterSettings.RoundRuleComboBox.SelectedIndex = 0;
                    break;
            }
           
            // The panel keeps the full list, and the protocol combo gets one name per weighter in
            // list order, so a combo index equals a list index.
            _weighterSettings.weighters = weighters;
            _weighterSettings.ProtocolComboBox.Items.Clear();
            foreach (var t in weighters)
            {
                _weighterSettings.ProtocolComboBox.Items.Add(t.Name);
            }
            // Prefers the weighter whose ExtId matches the saved id, else the first; an empty list
            // leaves the connection fields untouched and returns.
            var weighter = weighters.Find(x => x.ExtId == settings.WeightersId) ?? weighters.FirstOrDefault();
            if (weighter == null)
                return;
            _weighterSettings.ComSpeedComboBox.SelectedItem = weighter.ComSpeed.ToString();
            _weighterSettings.ComDataBitsComboBox.SelectedItem = weighter.ComDataBits.ToString();
            _weighterSettings.ComParityComboBox.SelectedItem = weighter.ComParity;
            // A parity value not in the combo, such as the "TCPIP~" text stored for network
            // scales, leaves SelectedItem null, so "NONE" is chosen instead.
            if (_weighterSettings.ComParityComboBox.SelectedItem == null)
                _weighterSettings.ComParityComboBox.SelectedItem = "NONE";
            _weighterSettings.ComStopBitsComboBox.SelectedItem = weighter.ComStopBits.ToString();
            _weighterSettings.ProtocolComboBox.SelectedIndex = weighters.IndexOf(weighter);
            _weighterSettings.PrecisionMaskedTextBox.Text = weighter.Precision.ToString();
            // Only the weighter with this ExtId gets the connection-type choice; every other
            // weighter is fixed to RS-232.
            if (weighter.ExtId != "W00013")
            {
                _weighterSettings.TypeConnectionWeighterComboBox.SelectedItem = "RS-232";
                _weighterSettings.ChangeStateTypeConnection(false);
            }
            else
            {
                _weighterSettings.ChangeStateTypeConnection(true);
                // For this weighter the parity field can hold "TCPIP~address~port", the format
                // GetSettings writes.
                if (weighter.ComParity.Contains("TCPIP"))
                {
                    var tcpipParts = weighter.ComParity.Split('~');
                    // Only a three-part value fills the address and port boxes; otherwise those
                    // boxes keep their old text while TCP/IP is still selected.
                    if (tcpipParts.Length == 3)
                    {
                        _weighterSettings.TCPIPIpAddressMaskedTextBox.Text = tcpipParts[1];
                        _weighterSettings.PortmaskedTextBox.Text = tcpipParts[2];
                    }
                    _weighterSettings.TypeConnectionWeighterComboBox.SelectedItem = "TCP/IP";
                }
                else
                {
                    _weighterSettings.TypeConnectionWeighterComboBox.SelectedItem = "RS-232";
                }          
            }
        }

        /// <summary>
        /// Запись настроек из формы в базу данных
        /// </summary>
        private void GetSettings()
        {
            // Starts from a fresh copy of the active settings, so only fields set here change and
            // everything else is written back as it was.
            var settings = _db.SelectActiveSettings();
            settings.AllowToCreateNewDocument = _documentSettings.AllowToCreateNewDocumentCheckBox.Checked;
            settings.AllowToMakeMore = _documentSettings.AllowToMakeMoreCheckBox.Checked;
            settings.FindBarcodeOnlyInPlan = _documentSettings.FindBarcodeOnlyInPlanCheckBox.Checked;
            settings.CreateDocumentOnStart = _documentSettings.CreateDocumentOnStartCheckBox.Checked;
            settings.PrintDocumentIdWhenItIsCreated =
                _documentSettings.PrintDocumentIdWhenItIsCreatedCheckBox.Checked;
            settings.ControlDbSize = _otherSettings.ControlDBSizeCheckBox.Checked;

            // Convert.ToInt32 throws if the text is empty or not an integer.
            settings.MaxDbSize = Convert.ToInt32(_otherSettings.MaxDBSizeTextBox.Text);

            settings.OneBarcode = _otherSettings.OneBarcodeCheckBox.Checked;
            settings.SaveDocDetails = _otherSettings.SaveDocDetailsCheckBox.Checked;
            settings.ProtonName = _otherSettings.ProtonName;
            settings.TimeZone = _otherSettings.TimeZoneComboBox.Text;
            settings.HostName = _networkSettings.HostNameTextBox.Text;

            //Контроль
            settings.UseConnectionToControl = _otherSettings.UseConnectionToControl.Checked;
            settings.UseConnectionTo1C = _otherSettings.UseConnectionTo1C.Checked;
            settings.IpToControl = _otherSettings.IpToControl.Text.Replace(" ", "");
            settings.FindUseridInBd = _userSettings.FindUseridInBdCheckBox.Checked;
            settings.UseIdChange = _userSettings.UseIdChangeCheckBox.Checked;
            settings.PrintLastLabel = _printerSettings.PrintLastLabelCheckBox.Checked;
            settings.PrintCopy = _printerSettings.PrintCopyCheckBox.Checked;
            // The saving path follows useCommonPrinterSettings: false reads one grid row per
            // stored printer, true writes the shared controls into every printer.
            if (!_printerSettings.useCommonPrinterSettings)
            {
                // Row i is read for printer i, so the grid needs at least as many rows as there
                // are stored printers.
                for (int i = 0; i < settings.PrinterSettings.Count(); i++)
                {
                    // The fourth character of the caption is the port number: "USB3".Substring(3,
                    // 1) gives "3".
                    settings.PrinterSettings[i].UsbPort = Convert.ToInt32(_printerSettings.MainDataGridView[0, i].Value.ToString().Substring(3, 1));
                    settings.PrinterSettings[i].UseSeparator = Convert.ToBoolean(_printerSettings.MainDataGridView[1, i].Value.ToString());
                    settings.PrinterSettings[i].Speed = Convert.ToInt32(_printerSettings.MainDataGridView[2, i].Value.ToString());
                    settings.PrinterSettings[i].Density = Convert.ToInt32(_printerSettings.MainDataGridView[3, i].Value.ToString());
                    // A null offset cell is saved as 0; an empty string would still go to
                    // Convert.ToInt32.
                    settings.PrinterSettings[i].Xoffset = _printerSettings.MainDataGridView[4, i].Value == null ? 0 : Convert.ToInt32(_printerSettings.MainDataGridView[4, i].Value.ToString());
                    settings.PrinterSettings[i].Yoffset = _printerSettings.MainDataGridView[5, i].Value == null ? 0 : Convert.ToInt32(_printerSettings.MainDataGridView[5, i].Value.ToString());
                    // Matched by lower-case substring: the default caption gives Default, the
                    // "термотрансферная" caption gives Yes, and anything else gives No.
                    settings.PrinterSettings[i].UseThermalTransfer = (_printerSettings.MainDataGridView[6, i].Value.ToString().ToLower().Contains("по умолчанию"))
                                ? Printer.ThermalTransfer.Default
                                : ((_printerSettings.MainDataGridView[6, i].Value.ToString().ToLower().Contains("термотрансферная"))
                                    ? Printer.ThermalTransfer.Yes
                                    : Printer.ThermalTransfer.No);
                    // Names are compared lower-case; any name without a case here becomes the
                    // manufacturer in the default branch.
                    switch (_printerSettings.MainDataGridView[7, i].Value.ToString().ToLower())
                    {
                        case "zebra":
                            settings.PrinterSettings[i].Manufacturer = Printer.Manufacturers.Zebra;
                            break;
                        case "datamax":
                            settings.PrinterSettings[i].Manufacturer = Printer.Manufacturers.Datamax;
                            break;
                        case "toshiba":
                            settings.PrinterSettings[i].Manufacturer = Printer.Manufacturers.Toshiba;
                            break;
                        case "citizen":
                            settings.PrinterSettings[i].Manufacturer = Printer.Manufacturers.Citizen;
                            break;
                        case "godex":
                            settings.PrinterSettings[i].Manufacturer = Printer.Manufacturers.Godex;
                            break;
                        case "tsc":
                            settings.PrinterSettings[i].Manufacturer = Printer.Manufacturers.Tsc;
                            break;
                        case "honeywell":
                            settings.PrinterSettings[i].Manufacturer = Printer.Manufacturers.Honeywell;
                            break;
                        case "sato":
                            settings.PrinterSettings[i].Manufacturer = Printer.Manufacturers.Sato;
                            break;
                        case "cab":
                            settings.PrinterSettings[i].Manufacturer = Printer.Manufacturers.Cab;
                            break;
                        default:
                            settings.PrinterSettings[i].Manufacturer = Printer.Manufacturers.Proton;
                            break;
                    }
                    // The "200" entry is stored as 203; 300 and 600 are parsed as written.
                    settings.PrinterSettings[i].Dpi = _printerSettings.MainDataGridView[8, i].Value.ToString() == "200"
                                                          ? 203
                                                          : Convert.ToInt32(
                                                              _printerSettings.MainDataGridView[8, i].Value.ToString());
                    // A direct unboxing cast, so the cell must hold a bool, as the rows built in
                    // SwitchButtonOnClick and ShowSettings do.
                    settings.PrinterSettings[i].DisableBackfeed =
                        (bool)_printerSettings.MainDataGridView[9, i].Value;
                }
            }
            else
            {
                for (int i = 0; i < settings.PrinterSettings.Count(); i++)
                {
                    // Port 0 marks shared mode for ShowSettings.
                    settings.PrinterSettings[i].UsbPort = 0;
                    settings.PrinterSettings[i].UseSeparator = _printerSettings.UseSeparatorCheckBox.Checked;
                    settings.PrinterSettings[i].Speed =
                        Convert.ToInt32(_printerSettings.SpeedComboBox.SelectedItem);
                    settings.PrinterSettings[i].Density =
                        Convert.ToInt32(_printerSettings.DensityNumericUpDown.Value.ToString());
                    settings.PrinterSettings[i].Xoffset =
                        string.IsNullOrEmpty(_printerSettings.XOffsetMaskedTextBox.Text)
                            ? 0
                            : Convert.ToInt32(_printerSettings.XOffsetMaskedTextBox.Text);
                    settings.PrinterSettings[i].Yoffset =
                        string.IsNullOrEmpty(_printerSettings.YOffsetMaskedTextBox.Text)
                            ? 0
                            : Convert.ToInt32(_printerSettings.YOffsetMaskedTextBox.Text);
                    // Both combo indexes are cast straight to their enums, the reverse of the
                    // casts in ShowSettings.
                    settings.PrinterSettings[i].UseThermalTransfer =
                        (Printer.ThermalTransfer)_printerSettings.PrintingTypeComboBox.SelectedIndex;
                    settings.PrinterSettings[i].Manufacturer =
                        (Printer.Manufacturers)_printerSettings.ProducerComboBox.SelectedIndex;
                    // The same "200" to 203 rule as the grid path, using the shared DPI combo.
                    settings.PrinterSettings[i].Dpi = _printerSettings.DPIComboBox.SelectedItem.ToString() == "200"
                                                          ? 203
                                                          : Convert.ToInt32(
                                                              _printerSettings.DPIComboBox.SelectedItem.ToString());
                    settings.PrinterSettings[i].DisableBackfeed = _printerSettings.DisableForwardWaitCheckBox.Checked;
                }
            }
            settings.OnlyPackages = _packetSettings.OnlyPackagesCheckBox.Checked;
            settings.AutoPackages = _packetSettings.AutoPackagesCheckBox.Checked;
            settings.PacketContentControl = _packetSettings.PacketContentControlCheckBox.Checked;
            settings.PrintPacketControl = _packetSettings.PrintPacketControlCheckBox.Checked;
            settings.UniqControl = _packetSettings.UniqControlCheckBox.Checked;
            settings.SendWeightTo1C = _otherSettings.SendWeightTo1cCheckBox.Checked;
            // The receiver address is kept only while sending is enabled; otherwise it is cleared.
            settings.WeightReceiverIp = (settings.SendWeightTo1C)
                ? _otherSettings.ReceiverIpMaskedTextBox.Text.Replace(" ", "")
                : "";
            settings.ShowNetWeightOnWorkScreen = _otherSettings.ShowNetWeightOnWorkScreenCheckBox.Checked;
            settings.SyncDateTimeWhenExchanging = _otherSettings.SyncDateTimeCheckBox.Checked;
            // An empty limit is saved as 0.
            settings.MaxWeight = String.IsNullOrEmpty(_weighterSettings.MaxWeight)
                ? 0
                : Convert.ToDouble(_weighterSettings.MaxWeight);
            settings.MinWeight = String.IsNullOrEmpty(_weighterSettings.MinWeight)
                ? 0
                : Convert.ToDouble(_weighterSettings.MinWeight);
            settings.UseCommonMaxWeight = _weighterSettings.UseCommonMaxWeightCheckBox.Checked;
            settings.UseCommonMinWeight = _weighterSettings.UseCommonMinWeightCheckBox.Checked;
            settings.PrintOnStable = _weighterSettings.PrintOnStableCheckBox.Checked;
            settings.PrintOnStableIfNull = _weighterSettings.PrintOnStableIfNullCheckBox.Checked;
            // The saved rule is one enum step above the combo index.
            settings.RoundRule = (Setting.RoundRules)_weighterSettings.RoundRuleComboBox.SelectedIndex + 1;
            settings.UseScales = _weighterSettings.UseScalesCheckBox.Checked;
            // The weighter is picked by protocol combo index from a fresh list, which assumes the
            // combo still lists weighters in the order SelectWeighters returns.
            var weighter = _db.SelectWeighters()[_weighterSettings.ProtocolComboBox.SelectedIndex];
            weighter.ComSpeed = Convert.ToInt32(_weighterSettings.ComSpeedComboBox.SelectedItem.ToString());
            weighter.ComDataBits = Convert.ToInt32(_weighterSettings.ComDataBitsComboBox.SelectedItem.ToString());
            weighter.ComParity = _weighterSettings.ComParityComboBox.SelectedItem.ToString();
            // For TCP/IP the parity field is overwritten with "TCPIP~address~port", the format
            // ShowSettings splits on '~'.
            if (_weighterSettings.TypeConnectionWeighterComboBox.SelectedItem.ToString() == "TCP/IP")
            {
                weighter.ComParity = "TCPIP~" + _weighterSettings.TCPIPIpAddressMaskedTextBox.Text + "~" +
                                     _weighterSettings.PortmaskedTextBox.Text;
            }
            weighter.ComStopBits = Convert.ToDouble(_weighterSettings.ComStopBitsComboBox.SelectedItem.ToString());
            weighter.Precision = Convert.ToInt32(_weighterSettings.PrecisionMaskedTextBox.Text);
            settings.WeightersId = weighter.ExtId;
            // Only the first network config is edited, the same one ShowSettings reads.
            var networkConfig = _db.SelectNetworkConfigs()[0];
            networkConfig.EthernetType = _networkSettings.EthernetTypeComboBox.
                    SelectedItem.ToString();
            networkConfig.IpAddress = StringToIp(_networkSettings.IpAddressMaskedTextBox.Text);
            networkConfig.Mask = StringToIp(_networkSettings.MaskMaskedTextBox.Text);
            networkConfig.GateWay = StringToIp(_networkSettings.GateWayMaskedTextBox.Text);
            networkConfig.Broadcast = StringToIp(_networkSettings.IpAddressMaskedTextBox.Text);
            for (var i = 0; i < networkConfig.Broadcast.Length && i < networkConfig.Mask.Length; i++)
                networkConfig.Broadcast[i] |= (byte)~networkConfig.Mask[i]; // по маске сети
            // Network is the address with the host bits cleared: the same example gives
            // 192.168.1.0.
            networkConfig.Network = StringToIp(_networkSettings.IpAddressMaskedTextBox.Text);
            for (var i = 0; i < networkConfig.Network.Length && i < networkConfig.Mask.Length; i++)
                networkConfig.Network[i] &= networkConfig.Mask[i];
            networkConfig.SSID = _networkSettings.SSID;
            networkConfig.WLanType = _networkSettings.WLanTypeComboBox.SelectedItem.ToString();
            networkConfig.Pass = _networkSettings.Password;
            // The three updates are committed as one transaction.
            _db.StartTransaction();

            _db.UpdateSettings(settings);
            _db.UpdateNetworkConfig(networkConfig);
            _db.UpdateWeighter(weighter);
            _db.CommitTransaction();
        }

        /// <summary>
        /// Пребразование IP-адреса в строку
        /// </summary>
        /// <param name="ip">IP-адрес</param>
        /// <returns></returns>
        private string IpToString(byte[] ip)
        {
            // Each octet is left-padded with spaces to three characters for the masked box:
            // [192,168,1,10] becomes "192.168.  1. 10".
            var ipString = ip.Select(ipPart => "   ".Remove(3 - ipPart.ToString().Length) + ipPart).Aggregate("",
                (current, part) => current + (part + "."));
            // Drops the trailing dot left by the join; an empty array would make this length -1
            // and throw.
            return ipString.Substring(0, ipString.Length - 1);
        }

        /// <summary>
        /// Преобразование строки в IP-адрес
        /// </summary>
        /// <param name="ip">Строка</param>
        /// <returns></returns>
        private byte[] StringToIp(string ip)
        {
            // Splits on dots and keeps one byte per part, so the result is exactly as long as the
            // number of parts.
            var ipList = new List<byte>();
            foreach (var ipPart in ip.Split('.'))
            {
                byte num;
                // Byte.TryParse accepts the padding spaces, so "  1" becomes 1, while an empty or
                // out-of-range part becomes 0.
                ipList.Add((Byte.TryParse(ipPart, out num)) ? num : Convert.ToByte(0));
            }
            return ipList.ToArray();
        }

        /// <summary>
        /// Установка параметров по умолчанию
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DefaultButton_Click(object sender, EventArgs e)
        {
            // The form is disabled while defaults are built and shown, and only the panels change;
            // nothing is saved until an OK close.
            Enabled = false;
            // A separate database made with true supplies the defaults; the form's own database is
            // not touched.
            var defaultDb = new DatabaseFactory().CreateDatabase(true);
            ShowSettings(defaultDb.SelectActiveSettings(), defaultDb.SelectNetworkConfigs()[0], defaultDb.SelectWeighters().ToList());
            Enabled = true;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            string NetworkType = _networkSettings.EthernetTypeComboBox.SelectedItem.ToString();
            string IpAddress = _networkSettings.IpAddressMaskedTextBox.Text.Replace(" ", "").Replace("0", "").Replace(".", "");
            string Mask = _networkSettings.MaskMaskedTextBox.Text.Replace(" ", "").Replace("0", "").Replace(".", "");
            string Gateway = _networkSettings.GateWayMaskedTextBox.Text.Replace(" ", "").Replace("0", "").Replace(".", "");
            // Only the static-address mode requires address, mask and gateway; in that mode the
            // dialog stays open until all three are non-zero.
            if (NetworkType == "STATIC IP")
            {
                if (string.IsNullOrEmpty(IpAddress) || string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(Gateway))
                {
                    MessageBox.Show("Не заданы сетевые настройки.");
                    return;
                }
            }
            // The OK result set here is what FormClosed checks before saving.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void CancelButton1_Click(object sender, EventArgs e)
        {
            // With a result other than OK, FormClosed skips every save step.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Saves only on OK: it waits for the upload database, writes the panels into the form's
        /// database, then copies the stored settings, first network config and every weighter into
        /// the upload database.
        /// </summary>
        private void ProtonSettingsForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                return;
            exchangeThread.Join(); // пустая база выгрузки создаётся в потоке, начатом при загрузке
            // Must run before the copy below, because the copy re-reads the rows this call has
            // just updated.
            GetSettings();
            // All additions and ClearUserFields are committed as one transaction on the upload
            // database.
            UploadDb.StartTransaction();
            UploadDb.AddSettings(_db.SelectActiveSettings());
            UploadDb.AddNetworkConfig(_db.SelectNetworkConfigs()[0]);
            foreach (var weighter in _db.SelectWeighters())
            {
                UploadDb.AddWeighter(weighter);
            }
            UploadDb.ClearUserFields();
            UploadDb.CommitTransaction();
            // Reads the name from the panel rather than from the saved settings.
            NewName = _otherSettings.ProtonName;
        }

        /// <summary>
        /// Снятие выделения со всех категорий настроек
        /// </summary>
        private void DeselectAll()
        {
            // Each category is set back to blue with white text and its panel hidden, so exactly
            // one category is shown after a click selects its own.
            DocumentSettingsPanel.BackColor = Color.DodgerBlue;
            DocumentSettingsLabel.BackColor = Color.DodgerBlue;
            DocumentSettingsLabel.ForeColor = Color.White;
            _documentSettings.Visible = false;

            PacketSettingsPanel.BackColor = Color.DodgerBlue;
            PacketSettingsLabel.BackColor = Color.DodgerBlue;
            PacketSettingsLabel.ForeColor = Color.White;
            _packetSettings.Visible = false;

            PrinterSettingsPanel.BackColor = Color.DodgerBlue;
            PrinterSettingsLabel.BackColor = Color.DodgerBlue;
            PrinterSettingsLabel.ForeColor = Color.White;
            _printerSettings.Visible = false;

            WeighterSettingsPanel.BackColor = Color.DodgerBlue;
            WeighterSettingsLabel.BackColor = Color.DodgerBlue;
            WeighterSettingsLabel.ForeColor = Color.White;
            _weighterSettings.Visible = false;

            NetworkSettingsPanel.BackColor = Color.DodgerBlue;
            NetworkSettingsLabel.BackColor = Color.DodgerBlue;
            NetworkSettingsLabel.ForeColor = Color.White;
            _networkSettings.Visible = false;

            UserSettingsPanel.BackColor = Color.DodgerBlue;
            UserSettingsLabel.BackColor = Color.DodgerBlue;
            UserSettingsLabel.ForeColor = Color.White;
            _userSettings.Visible = false;

            OtherSettingsPanel.BackColor = Color.DodgerBlue;
            OtherSettingsLabel.BackColor = Color.DodgerBlue;
            OtherSettingsLabel.ForeColor = Color.White;
            _otherSettings.Visible = false;
        }

        /// <summary>
        /// Categories other than printer always restore the base width, undoing any widening from
        /// the printer grid.
        /// </summary>
        private void DocumentSettings_Click(object sender, EventArgs e)
        {
            if (Width != formWidth)
            {
                Width = formWidth;
            }
            DeselectAll();
            DocumentSettingsPanel.BackColor = Color.White;
            DocumentSettingsLabel.BackColor = Color.White;
            DocumentSettingsLabel.ForeColor = Color.DodgerBlue;
            _documentSettings.Visible = true;
        }

        private void PacketSettings_Click(object sender, EventArgs e)
        {
            if (Width != formWidth)
            {
                Width = formWidth;
            }
            DeselectAll();
            PacketSettingsPanel.BackColor = Color.White;
            PacketSettingsLabel.BackColor = Color.White;
            PacketSettingsLabel.ForeColor = Color.DodgerBlue;
            _packetSettings.Visible = true;
        }

        /// <summary>
        /// The printer category sizes the form to match grid mode (base width plus half the grid's
        /// width) or restores the base width.
        /// </summary>
        private void PrinterSettings_Click(object sender, EventArgs e)
        {
            if (_printerSettings.MainDataGridView.Visible)
            {
                var newWidth = formWidth + _printerSettings.MainDataGridView.Width / 2;
                if (Width != newWidth)
                {
                    Width = newWidth;
                }
            }
            else
            {
                if (Width != formWidth)
                {
                    Width = formWidth;
                }
            }
            DeselectAll();
            PrinterSettingsPanel.BackColor = Color.White;
            PrinterSettingsLabel.BackColor = Color.White;
            PrinterSettingsLabel.ForeColor = Color.DodgerBlue;
            _printerSettings.Visible = true;
            // Re-applies the mode from useCommonPrinterSettings so the controls, colours and grid
            // visibility match what ShowSettings or the switch last set.
            PrinterSettingsChange(!_printerSettings.useCommonPrinterSettings);
        }

        private void WeighterSettings_Click(object sender, EventArgs e)
        {
            if (Width != formWidth)
            {
                Width = formWidth;
            }
            DeselectAll();
            WeighterSettingsPanel.BackColor = Color.White;
            WeighterSettingsLabel.BackColor = Color.White;
            WeighterSettingsLabel.ForeColor = Color.DodgerBlue;
            _weighterSettings.Visible = true;
        }

        private void NetworkSettings_Click(object sender, EventArgs e)
        {
            if (Width != formWidth)
            {
                Width = formWidth;
            }
            DeselectAll();
            NetworkSettingsPanel.BackColor = Color.White;
            NetworkSettingsLabel.BackColor = Color.White;
            NetworkSettingsLabel.ForeColor = Color.DodgerBlue;
            _networkSettings.Visible = true;
        }

        private void UserSettings_Click(object sender, EventArgs e)
        {
            if (Width != formWidth)
            {
                Width = formWidth;
            }
            DeselectAll();
            UserSettingsPanel.BackColor = Color.White;
            UserSettingsLabel.BackColor = Color.White;
            UserSettingsLabel.ForeColor = Color.DodgerBlue;
            _userSettings.Visible = true;
        }

        private void OtherSettings_Click(object sender, EventArgs e)
        {
            if (Width != formWidth)
            {
                Width = formWidth;
            }
            DeselectAll();
            OtherSettingsPanel.BackColor = Color.White;
            OtherSettingsLabel.BackColor = Color.White;
            OtherSettingsLabel.ForeColor = Color.DodgerBlue;
            _otherSettings.Visible = true;
        }


        /// <summary>
        /// Shared by both bottom buttons: while pressed the button turns blue and shows the
        /// inverted image chosen by its Name; a disabled button is left unchanged.
        /// </summary>
        private void Button_MouseDown(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            if (!button.Enabled)
                return;
            button.BackColor = Color.DodgerBlue;
            // Images are chosen by control name, so renaming either button in the designer breaks
            // this switch.
            switch (button.Name)
            {
                case "CreateButton":
                    button.BackgroundImage = Properties.Resources.AcceptInvert;
                    break;
                case "CancelButton1":
                    button.BackgroundImage = Properties.Resources.CancelInvert;
                    break;
            }
        }

        /// <summary>
        /// Restores the normal image and white background on release, again keyed by Name.
        /// </summary>
        private void Button_MouseUp(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            if (!button.Enabled)
                return;
            switch (button.Name)
            {
                case "CreateButton":
                    button.BackgroundImage = Properties.Resources.Accept;
                    break;
                case "CancelButton1":
                    button.BackgroundImage = Properties.Resources.Cancel;
                    break;
            }
            button.BackColor = Color.White;
        }

        /// <summary>
        /// Shows the grey accept image whenever a validator disables CreateButton, and the normal
        /// one when it is enabled again.
        /// </summary>
        private void CreateButton_EnabledChanged(object sender, EventArgs e)
        {
            CreateButton.BackgroundImage = CreateButton.Enabled ? Properties.Resources.Accept : Properties.Resources.AcceptGray;
        }
    }
}
