/*
 * A modal dialog that collects the fields of a new barcode and, only when it closes with OK,
 * builds the result in the public barcode field for the caller to read. The load handler fills the
 * item and template lists from DBList and stops if either is empty. Three tab-like header panels
 * switch between the main, weight-and-count and user-field pages. The text handlers filter input
 * and re-run CreateCheck, which enables the create button. The close handler turns the selected
 * rule indices, the typed numbers and the user-field values into the Barcode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ValroDor;
using NewControl.Forms;
using NewControl.Properties;
using NewControl.Utils;

namespace NewControl.AddForms
{
	public class AddBarcode : MetroForm
	{
		/// <summary>
		/// One entry in the user-field combo box: the description's Name, Number and ExtId, plus
		/// the Value typed for it on this form. ToString returns Name, so the combo shows names
		/// while each object keeps its own value across selection changes.
		/// </summary>
		private class ItemUserFieldFromComboBox
		{
			public string Name;

			public int Number;

			public string ExtId;

			public string Value;

			public ItemUserFieldFromComboBox(string NameIn, int NumberIn, string ExtIdIn)
			{
				Name = NameIn;
				Number = NumberIn;
				ExtId = ExtIdIn;
			}

			public override string ToString()
			{
				return Name;
			}
		}

		/// <summary>
		/// Stays null unless the form closed with DialogResult.OK; it is set in the FormClosed
		/// handler.
		/// </summary>
		public Barcode barcode;

		private IContainer components;

		private Button CancelButton1;

		private Button CreateButton;

		private TextBox BarcodeTextBox;

		private Label BarcodeLabel;

		private Label ItemLabel;

		private ComboBox ItemComboBox;

		private Label TemplateLabel;

		private ComboBox TemplateComboBox;

		private CheckBox PacketCheckBox;

		private CheckBox MainBarcodeCheckBox;

		private Label WeightRuleLabel;

		private ComboBox WeightRuleComboBox;

		private TextBox MinWeightTextBox;

		private Label MinWeightLabel;

		private TextBox MinWeightAccuracyTextBox;

		private Label MinWeightAccuracyLabel;

		private TextBox MaxWeightTextBox;

		private Label MaxWeightLabel;

		private TextBox MaxWeightAccuracyTextBox;

		private Label MaxWeightAccuracyLabel;

		private Label CountRuleLabel;

		private ComboBox CountRuleComboBox;

		private TextBox MaxCountTextBox;

		private Label MaxCountLabel;

		private TextBox MinCountTextBox;

		private Label MinCountLabel;

		private Label MainControlLabel;

		private Panel MainControlPanel;

		private Label RuleControlLabel;

		private Panel RuleControlPanel;

		private Label UserControlLabel;

		private Panel UserControlPanel;

		private Panel RulePanel;

		private Panel UserPanel;

		private Panel MainPanel;

		private ComboBox PacketTypeComboBox;

		private Label PacketTypeLabel;

		private Label UserFieldFDesc;

		private TextBox UserFieldValue;

		private Label UserFieldFVDesc;

		private ComboBox UserFieldComboBox;

		public AddBarcode()
		{
			InitializeComponent();
		}

		private void AddBarcode_Load(object sender, EventArgs e)
		{
			// Locks the size, hides minimize and maximize, and pulls the close button and the drag
			// panel to the right edge of the current width.
			base.Resizable = false;
			base.MinimizeButton.Visible = false;
			base.MaximizeButton.Visible = false;
			CloseButton.Left = Width - 3 - CloseButton.Width;
			MovePanel.Width = CloseButton.Left - 2;
			// These checks must stay ahead of the fills below, because setting SelectedIndex = 0
			// on an empty combo box would throw.
			if (DBList.ItemList().Count == 0)
			{
				MessageBox.Show("В базе данных нет ни одной номенклатуры!");
				Close();
				return;
			}
			if (DBList.TemplateList().Count == 0)
			{
				MessageBox.Show("В базе данных нет ни одного шаблона!");
				Close();
				return;
			}
			// The combos are filled in list order. The close handler maps SelectedIndex straight
			// back into DBList.ItemList() and TemplateList(), so both orders must stay the same.
			ItemComboBox.Items.Clear();
			foreach (Item item in DBList.ItemList())
			{
				ItemComboBox.Items.Add(item.PrinterName);
			}
			ItemComboBox.SelectedIndex = 0;
			TemplateComboBox.Items.Clear();
			foreach (Template template in DBList.TemplateList())
			{
				TemplateComboBox.Items.Add(template.Name);
			}
			TemplateComboBox.SelectedIndex = 0;
			// Setting the index raises SelectedIndexChanged, which sets the visibility of the
			// min/max fields and resets their text.
			WeightRuleComboBox.SelectedIndex = 0;
			CountRuleComboBox.SelectedIndex = 0;
			// All three pages get the same bounds under the header strip, so switching pages only
			// toggles Visible.
			SetPanelSize(MainPanel);
			SetPanelSize(UserPanel);
			SetPanelSize(RulePanel);
			SetSelect(MainControlPanel, MainControlLabel);
			// Only enabled descriptions become choices. With none, the header panel is disabled,
			// so the user-field page cannot be opened.
			List<UserFieldDescription> list = (from x in MainForm.DB.SelectUserFieldsByTable(UserFieldDescription.Table.ОписаниеПолейШтриходов)
				where x.Enable
				select x).ToList();
			if (list.Count == 0)
			{
				UserControlPanel.Enabled = false;
			}
			foreach (UserFieldDescription field in list)
			{
				UserFieldComboBox.Items.Add(new ItemUserFieldFromComboBox(field.Name, field.Number, field.ExtId));
			}
			// Starts disabled until an entered barcode passes CreateCheck; the EnabledChanged
			// handler swaps the image to match.
			CreateButton.Enabled = false;
			PacketTypeComboBox.SelectedIndex = 0;
		}

		private void AddBarcode_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Cancel or the close button leaves barcode null, so the caller can tell that nothing
			// was created.
			if (base.DialogResult != DialogResult.OK)
			{
				return;
			}
			// PacketType casts the combo index to the enum, so the nine combo items must follow
			// the enum's order. A new GUID becomes ExtId.
			barcode = new Barcode
			{
				ExtId = Guid.NewGuid().ToString(),
				Code = BarcodeTextBox.Text,
				ItemId = DBList.ItemList()[ItemComboBox.SelectedIndex].ExtId,
				IdTemplate = DBList.TemplateList()[TemplateComboBox.SelectedIndex].ExtId,
				MainBarcode = MainBarcodeCheckBox.Checked,
				Packet = PacketCheckBox.Checked,
				PacketType = (Barcode.PacketTypes)PacketTypeComboBox.SelectedIndex,
				PrintCount = 1
			};
			// Weight rule indices: 0 none, 1 not less, 2 not more, 3 range, 4 exact. Accuracy is a
			// percent that widens the bound. Example, case 1: min 10, accuracy 5 gives 10 -
			// 10*5/100 = 9.5. Case 4: 2 kg at 1% gives 1.98 to 2.02.
			switch (WeightRuleComboBox.SelectedIndex)
			{
			case 0:
				barcode.WeightRule = Barcode.ValueRule.Значение;
				barcode.MinWeight = 0.0;
				barcode.MaxWeight = 0.0;
				break;
			case 1:
				barcode.WeightRule = Barcode.ValueRule.НеМеньше;
				barcode.MinWeight = Convert.ToDouble(MinWeightTextBox.Text) - Convert.ToDouble(MinWeightTextBox.Text) * Convert.ToDouble(MinWeightAccuracyTextBox.Text) / 100;
				barcode.MaxWeight = 0.0;
				break;
			case 2:
				// For "not more", MinWeightTextBox holds the maximum (its label is changed to
				// "Максимальный вес"), so the widened value goes to MaxWeight.
				barcode.WeightRule = Barcode.ValueRule.Диапазон;
				barcode.MinWeight = 0.0;
				barcode.MaxWeight = Convert.ToDouble(MinWeightTextBox.Text) + Convert.ToDouble(MinWeightTextBox.Text) * Convert.ToDouble(MinWeightAccuracyTextBox.Text) / 100;
				break;
			case 3:
				barcode.WeightRule = Barcode.ValueRule.Диапазон;
				barcode.MinWeight = Convert.ToDouble(MinWeightTextBox.Text) - Convert.ToDouble(MinWeightTextBox.Text) * Convert.ToDouble(MinWeightAccuracyTextBox.Text) / 100;
				barcode.MaxWeight = Convert.ToDouble(MaxWeightTextBox.Text) + Convert.ToDouble(MaxWeightTextBox.Text) * Convert.ToDouble(MaxWeightAccuracyTextBox.Text) / 100;
				break;
			case 4:
				barcode.WeightRule = Barcode.ValueRule.Диапазон;
				barcode.MinWeight = Convert.ToDouble(MinWeightTextBox.Text) - Convert.ToDouble(MinWeightTextBox.Text) * Convert.ToDouble(MinWeightAccuracyTextBox.Text) / 100;
				barcode.MaxWeight = Convert.ToDouble(MinWeightTextBox.Text) + Convert.ToDouble(MinWeightTextBox.Text) * Convert.ToDouble(MinWeightAccuracyTextBox.Text) / 100;
				break;
			}
			// Count bounds are plain integers with no accuracy, and they use the same index
			// meaning as the weight rule. Index 2 again reads its maximum from MinCountTextBox.
			if (barcode.Packet)
			{
				switch (CountRuleComboBox.SelectedIndex)
				{
				case 0:
					barcode.CountRule = Barcode.ValueRule.Значение;
					barcode.MinPacketCount = 0;
					barcode.MaxPacketCount = 0;
					break;
				case 1:
					barcode.CountRule = Barcode.ValueRule.НеМеньше;
					barcode.MinPacketCount = Convert.ToInt32(MinCountTextBox.Text);
					barcode.MaxPacketCount = 0;
					break;
				case 2:
					barcode.CountRule = Barcode.ValueRule.Диапазон;
					barcode.MinPacketCount = 0;
					barcode.MaxPacketCount = Convert.ToInt32(MinCountTextBox.Text);
					break;
				case 3:
					barcode.CountRule = Barcode.ValueRule.Диапазон;
					barcode.MinPacketCount = Convert.ToInt32(MinCountTextBox.Text);
					barcode.MaxPacketCount = Convert.ToInt32(MaxCountTextBox.Text);
					break;
				case 4:
					barcode.CountRule = Barcode.ValueRule.Диапазон;
					barcode.MinPacketCount = Convert.ToInt32(MinCountTextBox.Text);
					barcode.MaxPacketCount = Convert.ToInt32(MinCountTextBox.Text);
					break;
				}
			}
			else
			{
				barcode.CountRule = Barcode.ValueRule.Значение;
			}
			// Each field's Value is written by reflection into the Barcode property named "F" plus
			// its Number. Fields the user never touched pass a null Value.
			foreach (ItemUserFieldFromComboBox item in UserFieldComboBox.Items)
			{
				barcode.GetType().GetProperty("F" + item.Number).SetValue(barcode, item.Value, null);
			}
		}

		private void CreateButton_Click(object sender, EventArgs e)
		{
			// Setting DialogResult before Close is what makes the FormClosed handler build the
			// barcode.
			base.DialogResult = DialogResult.OK;
			Close();
		}

		private void SetPanelSize(Panel panel)
		{
			// Example with the designer sizes: tab 337 wide at top 42, height 46, CreateButton.Top
			// 554 gives top 88, width 1007, height 466.
			panel.Top = MainControlPanel.Height + MainControlPanel.Top;
			panel.Left = 2;
			panel.Width = MainControlPanel.Width * 3 - 4;
			panel.Height = CreateButton.Top - MainControlPanel.Height - MainControlPanel.Top;
		}

		/// <summary>
		/// Selected tab: white panel with blue text. Deselected is the inverse, which makes the
		/// chosen page merge with the white content area.
		/// </summary>
		private void SetSelect(Panel panel, Label label)
		{
			panel.BackColor = Color.White;
			label.BackColor = Color.White;
			label.ForeColor = Color.DodgerBlue;
		}

		private void SetDeSelect(Panel panel, Label label)
		{
			panel.BackColor = Color.DodgerBlue;
			label.BackColor = Color.DodgerBlue;
			label.ForeColor = Color.White;
		}

		private void MainControl_Click(object sender, EventArgs e)
		{
			MainPanel.Visible = true;
			UserPanel.Visible = false;
			RulePanel.Visible = false;
			SetSelect(MainControlPanel, MainControlLabel);
			SetDeSelect(UserControlPanel, UserControlLabel);
			SetDeSelect(RuleControlPanel, RuleControlLabel);
		}

		private void RuleControl_Click(object sender, EventArgs e)
		{
			MainPanel.Visible = false;
			UserPanel.Visible = false;
			RulePanel.Visible = true;
			SetDeSelect(MainControlPanel, MainControlLabel);
			SetDeSelect(UserControlPanel, UserControlLabel);
			SetSelect(RuleControlPanel, RuleControlLabel);
		}

		private void UserControl_Click(object sender, EventArgs e)
		{
			MainPanel.Visible = false;
			UserPanel.Visible = true;
			RulePanel.Visible = false;
			SetDeSelect(MainControlPanel, MainControlLabel);
			SetSelect(UserControlPanel, UserControlLabel);
			SetDeSelect(RuleControlPanel, RuleControlLabel);
		}

		private void BarcodeTextBox_TextChanged(object sender, EventArgs e)
		{
			// The handler unsubscribes while it replaces Text, so the assignment does not re-enter
			// it. It subscribes again afterwards.
			BarcodeTextBox.TextChanged -= BarcodeTextBox_TextChanged;
			int selectionStart = BarcodeTextBox.SelectionStart;
			int textLength = BarcodeTextBox.TextLength;
			BarcodeTextBox.Text = TestValue.TestBarcode(BarcodeTextBox.Text);
			// Moves the caret back by the number of characters the filter removed. Example: caret
			// 6 in "12345a" filtered to "12345" ends at 5. Negative results are clamped to 0.
			if (BarcodeTextBox.TextLength != textLength)
			{
				selectionStart -= textLength - BarcodeTextBox.TextLength;
			}
			BarcodeTextBox.SelectionStart = ((selectionStart < 0) ? 0 : selectionStart);
			BarcodeTextBox.SelectionLength = 0;
			BarcodeTextBox.TextChanged += BarcodeTextBox_TextChanged;
			CreateButton.Enabled = CreateCheck();
		}

		private void PacketCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			CountRuleComboBox.Visible = PacketCheckBox.Checked;
			CountRuleLabel.Visible = PacketCheckBox.Checked;
			// Count inputs show only when packet is checked and a rule above 0 is chosen. The max
			// field shows only for range (3).
			MinCountLabel.Visible = CountRuleComboBox.SelectedIndex > 0 && PacketCheckBox.Checked;
			MinCountTextBox.Visible = CountRuleComboBox.SelectedIndex > 0 && PacketCheckBox.Checked;
			MaxCountLabel.Visible = CountRuleComboBox.SelectedIndex == 3 && PacketCheckBox.Checked;
			MaxCountTextBox.Visible = CountRuleComboBox.SelectedIndex == 3 && PacketCheckBox.Checked;
			PacketTypeComboBox.Enabled = PacketCheckBox.Checked;
			PacketTypeLabel.Enabled = PacketCheckBox.Checked;
		}

		private void WeightRuleComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			MinWeightLabel.Visible = WeightRuleComboBox.SelectedIndex > 0;
			MinWeightTextBox.Visible = WeightRuleComboBox.SelectedIndex > 0;
			MinWeightAccuracyLabel.Visible = WeightRuleComboBox.SelectedIndex > 0;
			MinWeightAccuracyTextBox.Visible = WeightRuleComboBox.SelectedIndex > 0;
			MaxWeightLabel.Visible = WeightRuleComboBox.SelectedIndex == 3;
			MaxWeightTextBox.Visible = WeightRuleComboBox.SelectedIndex == 3;
			MaxWeightAccuracyLabel.Visible = WeightRuleComboBox.SelectedIndex == 3;
			MaxWeightAccuracyTextBox.Visible = WeightRuleComboBox.SelectedIndex == 3;
			// The single "min" field is relabelled: it holds the exact weight for index 4 and the
			// maximum for index 2.
			MinWeightLabel.Text = ((WeightRuleComboBox.SelectedIndex == 4) ? "Точный вес, кг" : ((WeightRuleComboBox.SelectedIndex == 2) ? "Максимальный вес, кг" : "Минимальный вес, кг"));
			// Every rule change resets all four weight fields to "0", so values from the previous
			// rule never carry over.
			MinWeightTextBox.Text = "0";
			MinWeightAccuracyTextBox.Text = "0";
			MaxWeightTextBox.Text = "0";
			MaxWeightAccuracyTextBox.Text = "0";
		}

		private void CountRuleComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			MinCountLabel.Visible = CountRuleComboBox.SelectedIndex > 0;
			MinCountTextBox.Visible = CountRuleComboBox.SelectedIndex > 0;
			MaxCountLabel.Visible = CountRuleComboBox.SelectedIndex == 3;
			MaxCountTextBox.Visible = CountRuleComboBox.SelectedIndex == 3;
			MinCountLabel.Text = ((CountRuleComboBox.SelectedIndex == 4) ? "Количество" : ((CountRuleComboBox.SelectedIndex == 2) ? "Максимальное количество" : "Минимальное количество"));
			// Count fields reset to "1" on each rule change.
			MinCountTextBox.Text = "1";
			MaxCountTextBox.Text = "1";
		}

		private void TextBox_TextChanged(object sender, EventArgs e)
		{
			if (!(sender is TextBox textBox))
			{
				return;
			}
			textBox.TextChanged -= TextBox_TextChanged;
			int selectionStart = textBox.SelectionStart;
			int textLength = textBox.TextLength;
			// The filter is chosen by control name: names containing "Count" get the integer
			// filter, the rest the decimal one. Renaming a text box changes how its input is
			// checked.
			textBox.Text = (textBox.Name.Contains("Count") ? TestValue.TestInt(textBox.Text) : TestValue.TestDouble(textBox.Text));
			if (textBox.TextLength != textLength)
			{
				selectionStart -= textLength - textBox.TextLength;
			}
			textBox.SelectionStart = ((selectionStart < 0) ? 0 : selectionStart);
			textBox.SelectionLength = 0;
			textBox.TextChanged += TextBox_TextChanged;
			CreateButton.Enabled = CreateCheck();
		}

		/// <summary>
		/// Returns true only when the barcode is non-empty and not already in DBList.BarcodeList().
		/// Every field the chosen rules need must be filled. For range rules the max must not be
		/// below the min. This compares the raw entered values, before any accuracy is applied.
		/// </summary>
		private bool CreateCheck()
		{
			if (string.IsNullOrEmpty(BarcodeTextBox.Text))
			{
				return false;
			}
			if (DBList.BarcodeList().Exists((Barcode x) => x.Code == BarcodeTextBox.Text))
			{
				return false;
			}
			if (WeightRuleComboBox.SelectedIndex != 0 && (string.IsNullOrEmpty(MinWeightTextBox.Text) || string.IsNullOrEmpty(MinWeightAccuracyTextBox.Text)))
			{
				return false;
			}
			if (WeightRuleComboBox.SelectedIndex == 3 && (string.IsNullOrEmpty(MaxWeightTextBox.Text) || string.IsNullOrEmpty(MaxWeightAccuracyTextBox.Text)))
			{
				return false;
			}
			if (WeightRuleComboBox.SelectedIndex == 3 && Convert.ToDouble(MaxWeightTextBox.Text) < Convert.ToDouble(MinWeightTextBox.Text))
			{
				return false;
			}
			if (PacketCheckBox.Checked)
			{
				if (CountRuleComboBox.SelectedIndex != 0 && string.IsNullOrEmpty(MinCountTextBox.Text))
				{
					return false;
				}
				if (CountRuleComboBox.SelectedIndex == 3 && string.IsNullOrEmpty(MaxCountTextBox.Text))
				{
					return false;
				}
				if (CountRuleComboBox.SelectedIndex == 3 && Convert.ToInt32(MaxCountTextBox.Text) < Convert.ToInt32(MinCountTextBox.Text))
				{
					return false;
				}
			}
			return true;
		}

		private void CreateButton_EnabledChanged(object sender, EventArgs e)
		{
			var oldImage = CreateButton.BackgroundImage;
			CreateButton.BackgroundImage = (CreateButton.Enabled ? Resources.Accept : Resources.AcceptGray);
			oldImage?.Dispose(); // прежний рисунок кнопки больше не нужен
		}

		private void Button_MouseDown(object sender, MouseEventArgs e)
		{
			// Disabled buttons keep their look. The pressed state shows a blue background and the
			// inverted image for the two named buttons.
			if (!(sender is Button button) || !button.Enabled)
			{
				return;
			}
			button.BackColor = Color.DodgerBlue;
			// Any other name returns early with only the colour changed. CancelButton1 leaves the
			// switch and gets the inverted cancel image below it.
			switch (button.Name)
			{
			default:
				return;
			case "CreateButton":
				button.BackgroundImage = Resources.AcceptInvert;
				return;
			case "CancelButton1":
				break;
			}
			button.BackgroundImage = Resources.CancelInvert;
		}

		private void Button_MouseUp(object sender, MouseEventArgs e)
		{
			if (!(sender is Button button) || !button.Enabled)
			{
				return;
			}
			// Restores the normal image and the white background after the press.
			switch (button.Name)
			{
			case "CreateButton":
				button.BackgroundImage = Resources.Accept;
				break;
			case "CancelButton1":
				button.BackgroundImage = Resources.Cancel;
				break;
			}
			button.BackColor = Color.White;
		}

		private void UserFieldValue_TextChanged(object sender, EventArgs e)
		{
			// Typed text is stored on the selected entry right away, so each field keeps its own
			// value when the selection changes.
			if (UserFieldComboBox.SelectedItem is ItemUserFieldFromComboBox selectedField)
			{
				selectedField.Value = UserFieldValue.Text;
			}
		}

		private void UserFieldComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// Reloads the chosen field's stored value into the text box. The resulting TextChanged
			// writes that same value back to the entry.
			ItemUserFieldFromComboBox itemUserFieldFromComboBox = (ItemUserFieldFromComboBox)UserFieldComboBox.SelectedItem;
			UserFieldValue.Text = itemUserFieldFromComboBox.Value;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the three pages and header panels. CreateButton is the AcceptButton, and
		/// CancelButton1 closes with DialogResult.Cancel. The layout and every event handler above
		/// are wired here. SetPanelSize later replaces the page bounds given here.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(NewControl.AddForms.AddBarcode));
			CancelButton1 = new System.Windows.Forms.Button();
			this.CreateButton = new System.Windows.Forms.Button();
			this.BarcodeTextBox = new System.Windows.Forms.TextBox();
			this.BarcodeLabel = new System.Windows.Forms.Label();
			this.ItemLabel = new System.Windows.Forms.Label();
			this.ItemComboBox = new System.Windows.Forms.ComboBox();
			this.TemplateLabel = new System.Windows.Forms.Label();
			this.TemplateComboBox = new System.Windows.Forms.ComboBox();
			this.PacketCheckBox = new System.Windows.Forms.CheckBox();
			this.MainBarcodeCheckBox = new System.Windows.Forms.CheckBox();
			this.WeightRuleLabel = new System.Windows.Forms.Label();
			this.WeightRuleComboBox = new System.Windows.Forms.ComboBox();
			this.MinWeightTextBox = new System.Windows.Forms.TextBox();
			this.MinWeightLabel = new System.Windows.Forms.Label();
			this.MinWeightAccuracyTextBox = new System.Windows.Forms.TextBox();
			this.MinWeightAccuracyLabel = new System.Windows.Forms.Label();
			this.MaxWeightTextBox = new System.Windows.Forms.TextBox();
			this.MaxWeightLabel = new System.Windows.Forms.Label();
			this.MaxWeightAccuracyTextBox = new System.Windows.Forms.TextBox();
			this.MaxWeightAccuracyLabel = new System.Windows.Forms.Label();
			this.CountRuleLabel = new System.Windows.Forms.Label();
			this.CountRuleComboBox = new System.Windows.Forms.ComboBox();
			this.MaxCountTextBox = new System.Windows.Forms.TextBox();
			this.MaxCountLabel = new System.Windows.Forms.Label();
			this.MinCountTextBox = new System.Windows.Forms.TextBox();
			this.MinCountLabel = new System.Windows.Forms.Label();
			this.MainControlLabel = new System.Windows.Forms.Label();
			this.MainControlPanel = new System.Windows.Forms.Panel();
			this.RuleControlLabel = new System.Windows.Forms.Label();
			this.RuleControlPanel = new System.Windows.Forms.Panel();
			this.UserControlLabel = new System.Windows.Forms.Label();
			this.UserControlPanel = new System.Windows.Forms.Panel();
			this.RulePanel = new System.Windows.Forms.Panel();
			this.UserPanel = new System.Windows.Forms.Panel();
			this.UserFieldComboBox = new System.Windows.Forms.ComboBox();
			this.UserFieldValue = new System.Windows.Forms.TextBox();
			this.UserFieldFVDesc = new System.Windows.Forms.Label();
			this.UserFieldFDesc = new System.Windows.Forms.Label();
			this.MainPanel = new System.Windows.Forms.Panel();
			this.PacketTypeComboBox = new System.Windows.Forms.ComboBox();
			this.PacketTypeLabel = new System.Windows.Forms.Label();
			this.MovePanel.SuspendLayout();
			this.BorderPanel.SuspendLayout();
			this.MainControlPanel.SuspendLayout();
			this.RuleControlPanel.SuspendLayout();
			this.UserControlPanel.SuspendLayout();
			this.RulePanel.SuspendLayout();
			this.UserPanel.SuspendLayout();
			this.MainPanel.SuspendLayout();
			base.SuspendLayout();
			base.MinimizeButton.FlatAppearance.BorderSize = 0;
			base.MinimizeButton.Location = new System.Drawing.Point(528, 2);
			base.MinimizeButton.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
			base.MaximizeButton.BackgroundImage = (System.Drawing.Image)resources.GetObject("MaximizeButton.BackgroundImage");
			base.MaximizeButton.FlatAppearance.BorderSize = 0;
			base.MaximizeButton.Location = new System.Drawing.Point(579, 2);
			base.MaximizeButton.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
			CloseButton.FlatAppearance.BorderSize = 0;
			CloseButton.Location = new System.Drawing.Point(972, 2);
			CloseButton.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
			CaptionLabel.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
			CaptionLabel.Size = new System.Drawing.Size(189, 28);
			CaptionLabel.Text = "Новый Штрих-код";
			MovePanel.BackColor = System.Drawing.Color.DodgerBlue;
			MovePanel.Location = new System.Drawing.Point(3, 2);
			MovePanel.Margin = new System.Windows.Forms.Padding(4, 4, 0, 4);
			MovePanel.Size = new System.Drawing.Size(969, 39);
			BorderPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
			BorderPanel.BackColor = System.Drawing.Color.White;
			BorderPanel.Controls.Add(UserPanel);
			BorderPanel.Controls.Add(RuleControlPanel);
			BorderPanel.Controls.Add(CancelButton1);
			BorderPanel.Controls.Add(MainPanel);
			BorderPanel.Controls.Add(CreateButton);
			BorderPanel.Controls.Add(RulePanel);
			BorderPanel.Controls.Add(UserControlPanel);
			BorderPanel.Controls.Add(MainControlPanel);
			BorderPanel.Margin = new System.Windows.Forms.Padding(0);
			BorderPanel.Size = new System.Drawing.Size(1017, 623);
			BorderPanel.Controls.SetChildIndex(MainControlPanel, 0);
			BorderPanel.Controls.SetChildIndex(base.MaximizeButton, 0);
			BorderPanel.Controls.SetChildIndex(UserControlPanel, 0);
			BorderPanel.Controls.SetChildIndex(CloseButton, 0);
			BorderPanel.Controls.SetChildIndex(base.MinimizeButton, 0);
			BorderPanel.Controls.SetChildIndex(RulePanel, 0);
			BorderPanel.Controls.SetChildIndex(MovePanel, 0);
			BorderPanel.Controls.SetChildIndex(CreateButton, 0);
			BorderPanel.Controls.SetChildIndex(MainPanel, 0);
			BorderPanel.Controls.SetChildIndex(CancelButton1, 0);
			BorderPanel.Controls.SetChildIndex(RuleControlPanel, 0);
			BorderPanel.Controls.SetChildIndex(UserPanel, 0);
			CancelButton1.BackColor = System.Drawing.Color.White;
			CancelButton1.BackgroundImage = (System.Drawing.Image)resources.GetObject("CancelButton1.BackgroundImage");
			CancelButton1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			CancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			CancelButton1.FlatAppearance.BorderColor = System.Drawing.Color.White;
			CancelButton1.FlatAppearance.BorderSize = 0;
			CancelButton1.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
			CancelButton1.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			CancelButton1.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
			CancelButton1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			CancelButton1.Font = new System.Drawing.Font("Segoe UI", 15.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
			CancelButton1.ForeColor = System.Drawing.Color.DodgerBlue;
			CancelButton1.Location = new System.Drawing.Point(943, 554);
			CancelButton1.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			CancelButton1.Name = "CancelButton1";
			CancelButton1.Size = new System.Drawing.Size(72, 66);
			CancelButton1.TabIndex = 23;
			CancelButton1.TabStop = false;
			CancelButton1.UseVisualStyleBackColor = false;
			CancelButton1.MouseDown += new System.Windows.Forms.MouseEventHandler(Button_MouseDown);
			CancelButton1.MouseUp += new System.Windows.Forms.MouseEventHandler(Button_MouseUp);
			CreateButton.BackColor = System.Drawing.Color.White;
			CreateButton.BackgroundImage = NewControl.Properties.Resources.AcceptGray;
			CreateButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			CreateButton.Cursor = System.Windows.Forms.Cursors.Default;
			CreateButton.Enabled = false;
			CreateButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
			CreateButton.FlatAppearance.BorderSize = 0;
			CreateButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
			CreateButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			CreateButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
			CreateButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			CreateButton.Font = new System.Drawing.Font("Segoe UI", 15.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
			CreateButton.ForeColor = System.Drawing.Color.DodgerBlue;
			CreateButton.Location = new System.Drawing.Point(3, 554);
			CreateButton.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			CreateButton.Name = "CreateButton";
			CreateButton.Size = new System.Drawing.Size(72, 66);
			CreateButton.TabIndex = 22;
			CreateButton.TabStop = false;
			CreateButton.UseVisualStyleBackColor = false;
			CreateButton.EnabledChanged += new System.EventHandler(CreateButton_EnabledChanged);
			CreateButton.Click += new System.EventHandler(CreateButton_Click);
			CreateButton.MouseDown += new System.Windows.Forms.MouseEventHandler(Button_MouseDown);
			CreateButton.MouseUp += new System.Windows.Forms.MouseEventHandler(Button_MouseUp);
			this.BarcodeTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.BarcodeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.BarcodeTextBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.BarcodeTextBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.BarcodeTextBox.Location = new System.Drawing.Point(452, 15);
			this.BarcodeTextBox.Margin = new System.Windows.Forms.Padding(4);
			this.BarcodeTextBox.Name = "BarcodeTextBox";
			this.BarcodeTextBox.Size = new System.Drawing.Size(183, 34);
			this.BarcodeTextBox.TabIndex = 29;
			this.BarcodeTextBox.TextChanged += new System.EventHandler(BarcodeTextBox_TextChanged);
			this.BarcodeLabel.AutoSize = true;
			this.BarcodeLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.BarcodeLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.BarcodeLabel.Location = new System.Drawing.Point(11, 17);
			this.BarcodeLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.BarcodeLabel.Name = "BarcodeLabel";
			this.BarcodeLabel.Size = new System.Drawing.Size(118, 28);
			this.BarcodeLabel.TabIndex = 28;
			this.BarcodeLabel.Text = "Штрих-код";
			this.ItemLabel.AutoSize = true;
			this.ItemLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.ItemLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.ItemLabel.Location = new System.Drawing.Point(11, 62);
			this.ItemLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.ItemLabel.Name = "ItemLabel";
			this.ItemLabel.Size = new System.Drawing.Size(68, 28);
			this.ItemLabel.TabIndex = 27;
			this.ItemLabel.Text = "Товар";
			this.ItemComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.ItemComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ItemComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ItemComboBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.ItemComboBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.ItemComboBox.FormattingEnabled = true;
			this.ItemComboBox.Location = new System.Drawing.Point(452, 58);
			this.ItemComboBox.Margin = new System.Windows.Forms.Padding(4);
			this.ItemComboBox.Name = "ItemComboBox";
			this.ItemComboBox.Size = new System.Drawing.Size(183, 36);
			this.ItemComboBox.TabIndex = 26;
			this.TemplateLabel.AutoSize = true;
			this.TemplateLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.TemplateLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.TemplateLabel.Location = new System.Drawing.Point(11, 105);
			this.TemplateLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.TemplateLabel.Name = "TemplateLabel";
			this.TemplateLabel.Size = new System.Drawing.Size(89, 28);
			this.TemplateLabel.TabIndex = 31;
			this.TemplateLabel.Text = "Шаблон";
			this.TemplateComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.TemplateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.TemplateComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.TemplateComboBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.TemplateComboBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.TemplateComboBox.FormattingEnabled = true;
			this.TemplateComboBox.Location = new System.Drawing.Point(452, 101);
			this.TemplateComboBox.Margin = new System.Windows.Forms.Padding(4);
			this.TemplateComboBox.Name = "TemplateComboBox";
			this.TemplateComboBox.Size = new System.Drawing.Size(183, 36);
			this.TemplateComboBox.TabIndex = 30;
			this.PacketCheckBox.AutoSize = true;
			this.PacketCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.PacketCheckBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.PacketCheckBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.PacketCheckBox.Location = new System.Drawing.Point(16, 188);
			this.PacketCheckBox.Margin = new System.Windows.Forms.Padding(4);
			this.PacketCheckBox.Name = "PacketCheckBox";
			this.PacketCheckBox.Size = new System.Drawing.Size(119, 32);
			this.PacketCheckBox.TabIndex = 32;
			this.PacketCheckBox.Text = "Упаковка";
			this.PacketCheckBox.UseVisualStyleBackColor = true;
			this.PacketCheckBox.CheckedChanged += new System.EventHandler(PacketCheckBox_CheckedChanged);
			this.MainBarcodeCheckBox.AutoSize = true;
			this.MainBarcodeCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.MainBarcodeCheckBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.MainBarcodeCheckBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MainBarcodeCheckBox.Location = new System.Drawing.Point(16, 145);
			this.MainBarcodeCheckBox.Margin = new System.Windows.Forms.Padding(4);
			this.MainBarcodeCheckBox.Name = "MainBarcodeCheckBox";
			this.MainBarcodeCheckBox.Size = new System.Drawing.Size(223, 32);
			this.MainBarcodeCheckBox.TabIndex = 33;
			this.MainBarcodeCheckBox.Text = "Главный Штрих-код";
			this.MainBarcodeCheckBox.UseVisualStyleBackColor = true;
			this.WeightRuleLabel.AutoSize = true;
			this.WeightRuleLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.WeightRuleLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.WeightRuleLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.WeightRuleLabel.Location = new System.Drawing.Point(16, 18);
			this.WeightRuleLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.WeightRuleLabel.Name = "WeightRuleLabel";
			this.WeightRuleLabel.Size = new System.Drawing.Size(150, 28);
			this.WeightRuleLabel.TabIndex = 35;
			this.WeightRuleLabel.Text = "Контроль веса";
			this.WeightRuleComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.WeightRuleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.WeightRuleComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.WeightRuleComboBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.WeightRuleComboBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.WeightRuleComboBox.FormattingEnabled = true;
			this.WeightRuleComboBox.Items.AddRange(new object[5] { "Не контролировать", "Не меньше", "Не больше", "Диапазон", "Точное значение" });
			this.WeightRuleComboBox.Location = new System.Drawing.Point(313, 15);
			this.WeightRuleComboBox.Margin = new System.Windows.Forms.Padding(4);
			this.WeightRuleComboBox.Name = "WeightRuleComboBox";
			this.WeightRuleComboBox.Size = new System.Drawing.Size(205, 36);
			this.WeightRuleComboBox.TabIndex = 34;
			this.WeightRuleComboBox.SelectedIndexChanged += new System.EventHandler(WeightRuleComboBox_SelectedIndexChanged);
			this.MinWeightTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.MinWeightTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.MinWeightTextBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.MinWeightTextBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MinWeightTextBox.Location = new System.Drawing.Point(313, 57);
			this.MinWeightTextBox.Margin = new System.Windows.Forms.Padding(4);
			this.MinWeightTextBox.Name = "MinWeightTextBox";
			this.MinWeightTextBox.Size = new System.Drawing.Size(206, 34);
			this.MinWeightTextBox.TabIndex = 37;
			this.MinWeightTextBox.TextChanged += new System.EventHandler(TextBox_TextChanged);
			this.MinWeightLabel.AutoSize = true;
			this.MinWeightLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.MinWeightLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MinWeightLabel.Location = new System.Drawing.Point(16, 62);
			this.MinWeightLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.MinWeightLabel.Name = "MinWeightLabel";
			this.MinWeightLabel.Size = new System.Drawing.Size(219, 28);
			this.MinWeightLabel.TabIndex = 36;
			this.MinWeightLabel.Text = "Минимальный вес, кг";
			this.MinWeightAccuracyTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.MinWeightAccuracyTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.MinWeightAccuracyTextBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.MinWeightAccuracyTextBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MinWeightAccuracyTextBox.Location = new System.Drawing.Point(313, 100);
			this.MinWeightAccuracyTextBox.Margin = new System.Windows.Forms.Padding(4);
			this.MinWeightAccuracyTextBox.Name = "MinWeightAccuracyTextBox";
			this.MinWeightAccuracyTextBox.Size = new System.Drawing.Size(206, 34);
			this.MinWeightAccuracyTextBox.TabIndex = 39;
			this.MinWeightAccuracyTextBox.TextChanged += new System.EventHandler(TextBox_TextChanged);
			this.MinWeightAccuracyLabel.AutoSize = true;
			this.MinWeightAccuracyLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.MinWeightAccuracyLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MinWeightAccuracyLabel.Location = new System.Drawing.Point(16, 103);
			this.MinWeightAccuracyLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.MinWeightAccuracyLabel.Name = "MinWeightAccuracyLabel";
			this.MinWeightAccuracyLabel.Size = new System.Drawing.Size(168, 28);
			this.MinWeightAccuracyLabel.TabIndex = 38;
			this.MinWeightAccuracyLabel.Text = "Погрешность, %";
			this.MaxWeightTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.MaxWeightTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.MaxWeightTextBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.MaxWeightTextBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MaxWeightTextBox.Location = new System.Drawing.Point(313, 143);
			this.MaxWeightTextBox.Margin = new System.Windows.Forms.Padding(4);
			this.MaxWeightTextBox.Name = "MaxWeightTextBox";
			this.MaxWeightTextBox.Size = new System.Drawing.Size(206, 34);
			this.MaxWeightTextBox.TabIndex = 41;
			this.MaxWeightTextBox.TextChanged += new System.EventHandler(TextBox_TextChanged);
			this.MaxWeightLabel.AutoSize = true;
			this.MaxWeightLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.MaxWeightLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MaxWeightLabel.Location = new System.Drawing.Point(16, 146);
			this.MaxWeightLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.MaxWeightLabel.Name = "MaxWeightLabel";
			this.MaxWeightLabel.Size = new System.Drawing.Size(225, 28);
			this.MaxWeightLabel.TabIndex = 40;
			this.MaxWeightLabel.Text = "Максимальный вес, кг";
			this.MaxWeightAccuracyTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.MaxWeightAccuracyTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.MaxWeightAccuracyTextBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.MaxWeightAccuracyTextBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MaxWeightAccuracyTextBox.Location = new System.Drawing.Point(313, 186);
			this.MaxWeightAccuracyTextBox.Margin = new System.Windows.Forms.Padding(4);
			this.MaxWeightAccuracyTextBox.Name = "MaxWeightAccuracyTextBox";
			this.MaxWeightAccuracyTextBox.Size = new System.Drawing.Size(206, 34);
			this.MaxWeightAccuracyTextBox.TabIndex = 43;
			this.MaxWeightAccuracyTextBox.TextChanged += new System.EventHandler(TextBox_TextChanged);
			this.MaxWeightAccuracyLabel.AutoSize = true;
			this.MaxWeightAccuracyLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.MaxWeightAccuracyLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MaxWeightAccuracyLabel.Location = new System.Drawing.Point(16, 190);
			this.MaxWeightAccuracyLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.MaxWeightAccuracyLabel.Name = "MaxWeightAccuracyLabel";
			this.MaxWeightAccuracyLabel.Size = new System.Drawing.Size(168, 28);
			this.MaxWeightAccuracyLabel.TabIndex = 42;
			this.MaxWeightAccuracyLabel.Text = "Погрешность, %";
			this.CountRuleLabel.AutoSize = true;
			this.CountRuleLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.CountRuleLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.CountRuleLabel.Location = new System.Drawing.Point(16, 234);
			this.CountRuleLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.CountRuleLabel.Name = "CountRuleLabel";
			this.CountRuleLabel.Size = new System.Drawing.Size(217, 28);
			this.CountRuleLabel.TabIndex = 45;
			this.CountRuleLabel.Text = "Контроль количества";
			this.CountRuleLabel.Visible = false;
			this.CountRuleComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.CountRuleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CountRuleComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.CountRuleComboBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.CountRuleComboBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.CountRuleComboBox.FormattingEnabled = true;
			this.CountRuleComboBox.Items.AddRange(new object[5] { "Не контролировать", "Не меньше", "Не больше", "Диапазон", "Точное значение" });
			this.CountRuleComboBox.Location = new System.Drawing.Point(313, 229);
			this.CountRuleComboBox.Margin = new System.Windows.Forms.Padding(4);
			this.CountRuleComboBox.Name = "CountRuleComboBox";
			this.CountRuleComboBox.Size = new System.Drawing.Size(205, 36);
			this.CountRuleComboBox.TabIndex = 44;
			this.CountRuleComboBox.Visible = false;
			this.CountRuleComboBox.SelectedIndexChanged += new System.EventHandler(CountRuleComboBox_SelectedIndexChanged);
			this.MaxCountTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.MaxCountTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.MaxCountTextBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.MaxCountTextBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MaxCountTextBox.Location = new System.Drawing.Point(313, 315);
			this.MaxCountTextBox.Margin = new System.Windows.Forms.Padding(4);
			this.MaxCountTextBox.Name = "MaxCountTextBox";
			this.MaxCountTextBox.Size = new System.Drawing.Size(206, 34);
			this.MaxCountTextBox.TabIndex = 49;
			this.MaxCountTextBox.Visible = false;
			this.MaxCountTextBox.TextChanged += new System.EventHandler(TextBox_TextChanged);
			this.MaxCountLabel.AutoSize = true;
			this.MaxCountLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.MaxCountLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MaxCountLabel.Location = new System.Drawing.Point(16, 319);
			this.MaxCountLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.MaxCountLabel.Name = "MaxCountLabel";
			this.MaxCountLabel.Size = new System.Drawing.Size(270, 28);
			this.MaxCountLabel.TabIndex = 48;
			this.MaxCountLabel.Text = "Максимальное количество";
			this.MaxCountLabel.Visible = false;
			this.MinCountTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.MinCountTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.MinCountTextBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.MinCountTextBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MinCountTextBox.Location = new System.Drawing.Point(313, 272);
			this.MinCountTextBox.Margin = new System.Windows.Forms.Padding(4);
			this.MinCountTextBox.Name = "MinCountTextBox";
			this.MinCountTextBox.Size = new System.Drawing.Size(206, 34);
			this.MinCountTextBox.TabIndex = 47;
			this.MinCountTextBox.Visible = false;
			this.MinCountTextBox.TextChanged += new System.EventHandler(TextBox_TextChanged);
			this.MinCountLabel.AutoSize = true;
			this.MinCountLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.MinCountLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MinCountLabel.Location = new System.Drawing.Point(16, 276);
			this.MinCountLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.MinCountLabel.Name = "MinCountLabel";
			this.MinCountLabel.Size = new System.Drawing.Size(264, 28);
			this.MinCountLabel.TabIndex = 46;
			this.MinCountLabel.Text = "Минимальное количество";
			this.MinCountLabel.Visible = false;
			this.MainControlLabel.AutoSize = true;
			this.MainControlLabel.BackColor = System.Drawing.Color.White;
			this.MainControlLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 15.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.MainControlLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MainControlLabel.Location = new System.Drawing.Point(13, 4);
			this.MainControlLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.MainControlLabel.Name = "MainControlLabel";
			this.MainControlLabel.Size = new System.Drawing.Size(296, 37);
			this.MainControlLabel.TabIndex = 0;
			this.MainControlLabel.Text = "Основные параметры";
			this.MainControlLabel.Click += new System.EventHandler(MainControl_Click);
			this.MainControlPanel.BackColor = System.Drawing.Color.White;
			this.MainControlPanel.Controls.Add(this.MainControlLabel);
			this.MainControlPanel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.MainControlPanel.Location = new System.Drawing.Point(3, 42);
			this.MainControlPanel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.MainControlPanel.Name = "MainControlPanel";
			this.MainControlPanel.Size = new System.Drawing.Size(337, 46);
			this.MainControlPanel.TabIndex = 70;
			this.MainControlPanel.Click += new System.EventHandler(MainControl_Click);
			this.RuleControlLabel.AutoSize = true;
			this.RuleControlLabel.BackColor = System.Drawing.Color.DodgerBlue;
			this.RuleControlLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 15.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.RuleControlLabel.ForeColor = System.Drawing.Color.White;
			this.RuleControlLabel.Location = new System.Drawing.Point(0, 4);
			this.RuleControlLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.RuleControlLabel.Name = "RuleControlLabel";
			this.RuleControlLabel.Size = new System.Drawing.Size(237, 37);
			this.RuleControlLabel.TabIndex = 0;
			this.RuleControlLabel.Text = "Вес и количество";
			this.RuleControlLabel.Click += new System.EventHandler(RuleControl_Click);
			this.RuleControlPanel.BackColor = System.Drawing.Color.DodgerBlue;
			this.RuleControlPanel.Controls.Add(this.RuleControlLabel);
			this.RuleControlPanel.ForeColor = System.Drawing.Color.White;
			this.RuleControlPanel.Location = new System.Drawing.Point(340, 42);
			this.RuleControlPanel.Margin = new System.Windows.Forms.Padding(0);
			this.RuleControlPanel.Name = "RuleControlPanel";
			this.RuleControlPanel.Size = new System.Drawing.Size(337, 46);
			this.RuleControlPanel.TabIndex = 71;
			this.RuleControlPanel.Click += new System.EventHandler(RuleControl_Click);
			this.UserControlLabel.AutoSize = true;
			this.UserControlLabel.BackColor = System.Drawing.Color.DodgerBlue;
			this.UserControlLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 15.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.UserControlLabel.ForeColor = System.Drawing.Color.White;
			this.UserControlLabel.Location = new System.Drawing.Point(0, 4);
			this.UserControlLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.UserControlLabel.Name = "UserControlLabel";
			this.UserControlLabel.Size = new System.Drawing.Size(319, 37);
			this.UserControlLabel.TabIndex = 0;
			this.UserControlLabel.Text = "Пользовательские поля";
			this.UserControlLabel.Click += new System.EventHandler(UserControl_Click);
			this.UserControlPanel.BackColor = System.Drawing.Color.DodgerBlue;
			this.UserControlPanel.Controls.Add(this.UserControlLabel);
			this.UserControlPanel.ForeColor = System.Drawing.Color.White;
			this.UserControlPanel.Location = new System.Drawing.Point(677, 42);
			this.UserControlPanel.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.UserControlPanel.Name = "UserControlPanel";
			this.UserControlPanel.Size = new System.Drawing.Size(337, 46);
			this.UserControlPanel.TabIndex = 72;
			this.UserControlPanel.Click += new System.EventHandler(UserControl_Click);
			this.RulePanel.BackColor = System.Drawing.Color.White;
			this.RulePanel.Controls.Add(this.WeightRuleLabel);
			this.RulePanel.Controls.Add(this.WeightRuleComboBox);
			this.RulePanel.Controls.Add(this.MinWeightLabel);
			this.RulePanel.Controls.Add(this.MinWeightTextBox);
			this.RulePanel.Controls.Add(this.MinWeightAccuracyLabel);
			this.RulePanel.Controls.Add(this.MinWeightAccuracyTextBox);
			this.RulePanel.Controls.Add(this.MaxWeightLabel);
			this.RulePanel.Controls.Add(this.MaxWeightTextBox);
			this.RulePanel.Controls.Add(this.MaxWeightAccuracyLabel);
			this.RulePanel.Controls.Add(this.MaxWeightAccuracyTextBox);
			this.RulePanel.Controls.Add(this.CountRuleComboBox);
			this.RulePanel.Controls.Add(this.CountRuleLabel);
			this.RulePanel.Controls.Add(this.MinCountLabel);
			this.RulePanel.Controls.Add(this.MinCountTextBox);
			this.RulePanel.Controls.Add(this.MaxCountLabel);
			this.RulePanel.Controls.Add(this.MaxCountTextBox);
			this.RulePanel.Location = new System.Drawing.Point(425, 91);
			this.RulePanel.Margin = new System.Windows.Forms.Padding(4);
			this.RulePanel.Name = "RulePanel";
			this.RulePanel.Size = new System.Drawing.Size(536, 374);
			this.RulePanel.TabIndex = 73;
			this.RulePanel.Visible = false;
			this.UserPanel.BackColor = System.Drawing.Color.White;
			this.UserPanel.Controls.Add(this.UserFieldComboBox);
			this.UserPanel.Controls.Add(this.UserFieldValue);
			this.UserPanel.Controls.Add(this.UserFieldFVDesc);
			this.UserPanel.Controls.Add(this.UserFieldFDesc);
			this.UserPanel.Location = new System.Drawing.Point(3, 86);
			this.UserPanel.Margin = new System.Windows.Forms.Padding(4);
			this.UserPanel.Name = "UserPanel";
			this.UserPanel.Size = new System.Drawing.Size(415, 464);
			this.UserPanel.TabIndex = 74;
			this.UserPanel.Visible = false;
			this.UserFieldComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.UserFieldComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.UserFieldComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.UserFieldComboBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold);
			this.UserFieldComboBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.UserFieldComboBox.FormattingEnabled = true;
			this.UserFieldComboBox.Location = new System.Drawing.Point(76, 12);
			this.UserFieldComboBox.Name = "UserFieldComboBox";
			this.UserFieldComboBox.Size = new System.Drawing.Size(336, 36);
			this.UserFieldComboBox.TabIndex = 3;
			this.UserFieldComboBox.SelectionChangeCommitted += new System.EventHandler(UserFieldComboBox_SelectionChangeCommitted);
			this.UserFieldValue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.UserFieldValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.UserFieldValue.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.UserFieldValue.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold);
			this.UserFieldValue.ForeColor = System.Drawing.Color.DodgerBlue;
			this.UserFieldValue.Location = new System.Drawing.Point(116, 67);
			this.UserFieldValue.Name = "UserFieldValue";
			this.UserFieldValue.Size = new System.Drawing.Size(296, 34);
			this.UserFieldValue.TabIndex = 2;
			this.UserFieldValue.TextChanged += new System.EventHandler(UserFieldValue_TextChanged);
			this.UserFieldFVDesc.AutoSize = true;
			this.UserFieldFVDesc.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold);
			this.UserFieldFVDesc.ForeColor = System.Drawing.Color.DodgerBlue;
			this.UserFieldFVDesc.Location = new System.Drawing.Point(9, 73);
			this.UserFieldFVDesc.Name = "UserFieldFVDesc";
			this.UserFieldFVDesc.Size = new System.Drawing.Size(103, 28);
			this.UserFieldFVDesc.TabIndex = 1;
			this.UserFieldFVDesc.Text = "Значение";
			this.UserFieldFDesc.AutoSize = true;
			this.UserFieldFDesc.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold);
			this.UserFieldFDesc.ForeColor = System.Drawing.Color.DodgerBlue;
			this.UserFieldFDesc.Location = new System.Drawing.Point(9, 20);
			this.UserFieldFDesc.Name = "UserFieldFDesc";
			this.UserFieldFDesc.Size = new System.Drawing.Size(61, 28);
			this.UserFieldFDesc.TabIndex = 0;
			this.UserFieldFDesc.Text = "Поле";
			this.MainPanel.BackColor = System.Drawing.Color.White;
			this.MainPanel.Controls.Add(this.PacketTypeComboBox);
			this.MainPanel.Controls.Add(this.PacketTypeLabel);
			this.MainPanel.Controls.Add(this.BarcodeLabel);
			this.MainPanel.Controls.Add(this.ItemComboBox);
			this.MainPanel.Controls.Add(this.ItemLabel);
			this.MainPanel.Controls.Add(this.BarcodeTextBox);
			this.MainPanel.Controls.Add(this.TemplateComboBox);
			this.MainPanel.Controls.Add(this.TemplateLabel);
			this.MainPanel.Controls.Add(this.MainBarcodeCheckBox);
			this.MainPanel.Controls.Add(this.PacketCheckBox);
			this.MainPanel.Location = new System.Drawing.Point(7, 97);
			this.MainPanel.Margin = new System.Windows.Forms.Padding(4);
			this.MainPanel.Name = "MainPanel";
			this.MainPanel.Size = new System.Drawing.Size(652, 295);
			this.MainPanel.TabIndex = 75;
			this.PacketTypeComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.PacketTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.PacketTypeComboBox.Enabled = false;
			this.PacketTypeComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.PacketTypeComboBox.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.PacketTypeComboBox.ForeColor = System.Drawing.Color.DodgerBlue;
			this.PacketTypeComboBox.FormattingEnabled = true;
			this.PacketTypeComboBox.Items.AddRange(new object[9] { "Все типы", "EAN 13", "EAN 128", "ITF14", "EAN 13 + 5", "GS1 Omnidirectional", "GS1 Stacked Omnidirectional", "GS1 Expanded", "GS1 Stacked Expanded" });
			this.PacketTypeComboBox.Location = new System.Drawing.Point(452, 228);
			this.PacketTypeComboBox.Margin = new System.Windows.Forms.Padding(4);
			this.PacketTypeComboBox.Name = "PacketTypeComboBox";
			this.PacketTypeComboBox.Size = new System.Drawing.Size(183, 36);
			this.PacketTypeComboBox.TabIndex = 34;
			this.PacketTypeLabel.AutoSize = true;
			this.PacketTypeLabel.Enabled = false;
			this.PacketTypeLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			this.PacketTypeLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.PacketTypeLabel.Location = new System.Drawing.Point(11, 231);
			this.PacketTypeLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.PacketTypeLabel.Name = "PacketTypeLabel";
			this.PacketTypeLabel.Size = new System.Drawing.Size(412, 28);
			this.PacketTypeLabel.TabIndex = 35;
			this.PacketTypeLabel.Text = "Тип допустимых в упаковке штрих-кодов";
			base.AcceptButton = CreateButton;
			base.AutoScaleDimensions = new System.Drawing.SizeF(8f, 16f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = System.Drawing.Color.White;
			base.ClientSize = new System.Drawing.Size(1019, 623);
			base.Margin = new System.Windows.Forms.Padding(5);
			base.MaximizeBox = false;
			base.MaximumSize = new System.Drawing.Size(2560, 1270);
			base.Name = "AddBarcode";
			base.Padding = new System.Windows.Forms.Padding(4, 2, 4, 2);
			base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = "Новый Штрих-код";
			base.FormClosed += new System.Windows.Forms.FormClosedEventHandler(AddBarcode_FormClosed);
			base.Load += new System.EventHandler(AddBarcode_Load);
			MovePanel.ResumeLayout(false);
			MovePanel.PerformLayout();
			BorderPanel.ResumeLayout(false);
			MainControlPanel.ResumeLayout(false);
			MainControlPanel.PerformLayout();
			RuleControlPanel.ResumeLayout(false);
			RuleControlPanel.PerformLayout();
			UserControlPanel.ResumeLayout(false);
			UserControlPanel.PerformLayout();
			RulePanel.ResumeLayout(false);
			RulePanel.PerformLayout();
			UserPanel.ResumeLayout(false);
			UserPanel.PerformLayout();
			MainPanel.ResumeLayout(false);
			MainPanel.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
