using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using NewControl;
using ValroDor;
using Xunit;

namespace BravaTro.Tests
{
    // NewControl: экраны базы данных, настройки устройства, печать. Все действия - в потоке окна MainForm
    [Collection("NewControlMainForm")]
    public class NewControlScreensTests
    {
        static Control ui;
        static readonly Dictionary<Type, Action<Form>> dialogs = new Dictionary<Type, Action<Form>>();
        internal static readonly List<string> messages = new List<string>();
        static Exception dialogError;

        // поток окон: MainForm на базе в новом файле; окна-сообщения закрываются, записав текст в messages
        internal static void Ui(Action action)
        {
            if (ui == null)
            {
                var ready = new ManualResetEvent(false);
                var thread = new Thread(() =>
                {
                    ui = new Control();
                    ui.CreateControl();
                    var timer = new System.Windows.Forms.Timer { Interval = 150 };
                    timer.Tick += (s, e) => PumpDialogs();
                    timer.Start();
                    ready.Set();
                    Application.Run();
                }) { IsBackground = true };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.WaitOne();
            }
            Exception error = null;
            ui.Invoke((Action)(() =>
            {
                try
                {
                    if (MainForm.mainForm == null || MainForm.mainForm.IsDisposed)
                    {
                        new MainForm().Show();
                        var pfc = typeof(MainForm).GetField("Pfc", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                        ((System.Drawing.Text.PrivateFontCollection)pfc).AddFontFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Barcode.ttf"));
                    }
                    MainForm.useCommonDB = true;
                    MainForm.SetCurrentDb(Path.Combine(Path.GetTempPath(), "screens_" + Guid.NewGuid().ToString("N") + ".sqlite"));
                    messages.Clear();
                    dialogError = null;
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
                dialogs.Clear();
            }));
            Assert.True(error == null && dialogError == null, (error ?? dialogError)?.ToString());
        }

        static void PumpDialogs()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToList())
            {
                Action<Form> act;
                if (dialogs.TryGetValue(form.GetType(), out act))
                {
                    dialogs.Remove(form.GetType());
                    // не в Tick: окна-сообщения из действия закроет следующий Tick
                    ui.BeginInvoke((Action)(() =>
                    {
                        try { act(form); }
                        catch (Exception e) { dialogError = e; form.Close(); }
                    }));
                }
                else if (form.GetType().Name == "MessageBoxForm")
                {
                    messages.Add((string)Field(form, "msgbox_text"));
                    form.Close();
                }
            }
        }

        // действие пользователя в окне типа T, когда оно откроется
        static void OnDialog<T>(Action<T> act) where T : Form
        {
            dialogs[typeof(T)] = f => act((T)f);
        }

        // окно (диалог принтера, вопрос MessageBox) закрывается кнопкой OK
        static void PressOk(Type form) => dialogs[form] = f => Click(f.Controls.Cast<Control>().First(c => c is Button && (c.Text == "OK" || c.Text == "Print")));

        // стандартный диалог Mono (папка, файл, принтер): выбор пользователя в самом диалоге и OK
        internal static void OnCommonDialog(Action<CommonDialog> choose = null)
        {
            dialogs[typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic)] = f =>
            {
                choose?.Invoke(Get<CommonDialog>(f, "owner"));
                f.DialogResult = DialogResult.OK;
            };
        }

        static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                var found = c is T t && match(t) ? t : Find(c, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        static void Select(object control, params string[] extIds)
        {
            Grid(control).ClearSelection();
            foreach (var id in extIds)
                Cell(control, id, 1).Selected = true;
            Call(Grid(control), "OnSelectionChanged", EventArgs.Empty);
        }

        static object Field(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                    return f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        static T Get<T>(object o, string name) => (T)Field(o, name);

        internal static object Call(object o, string name, params object[] args)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                if (m != null)
                    return m.Invoke(o, args);
            }
            throw new MissingMethodException(o.GetType().Name, name);
        }

        static void Click(object control, string name = null)
        {
            Call(name == null ? control : Field(control, name), "OnClick", EventArgs.Empty);
            Application.DoEvents();
        }

        internal static DataGridView Grid(object control) => Get<DataGridView>(control, "MainDataGridView");

        // ячейка столбца col в строке записи extId
        internal static DataGridViewCell Cell(object control, string extId, int col)
        {
            var grid = Grid(control);
            return grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == extId).Cells[col];
        }

        static void CellClick(object control, string extId, int col, string handler = "CellClick")
        {
            var cell = Cell(control, extId, col);
            Call(Grid(control), "On" + handler, new DataGridViewCellEventArgs(col, cell.RowIndex));
        }

        // правка ячейки, как у пользователя: начало правки, ввод, конец правки
        static void Edit(object control, string extId, int col, string text)
        {
            var grid = Grid(control);
            grid.CurrentCell = Cell(control, extId, col);
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            grid.EndEdit();
        }

        // выделение строк записей и удаление кнопкой (подтверждение - через UserAccept экрана)
        static void Delete(object control, params string[] extIds)
        {
            Select(control, extIds);
            Assert.Equal(extIds, ((TableControl)control).CurrentExtId.ToArray());
            Call(control, "DeleteFromBD");
            Call(control, "FillTable");
        }

        static long Count(string sql)
        {
            using (var command = MainForm.DB.Connection.CreateCommand())
            {
                command.CommandText = sql;
                return (long)command.ExecuteScalar();
            }
        }

        [Fact]
        public void ItemsAddEditPageSearchDelete()
        {
            Ui(() =>
            {
                var items = MainForm.dbControl.itemControl;
                for (int i = 0; i < 27; i++)
                    Click(items, "CreateButton");
                var id = ((Item)items.source[0]).ExtId;
                Cell(items, id, 1).Value = "Сыр российский";
                Cell(items, id, 2).Value = "350.5";
                Cell(items, id, 3).Value = "12";
                Cell(items, id, 5).Value = "27";
                CellClick(items, id, 4);
                Get<ComboBox>(items, "BestbeforeUnitComboBox").SelectedIndex = 1;
                var item = MainForm.DB.SelectItemByExtId(id);
                Assert.Equal(("Сыр российский", 350.5, 12, 27, "DAY"), (item.PrinterName, item.Price, item.BestBefore, item.PrefixWeight, item.BestBeforeUnit));

                // 25 на странице: вторая страница - 2 записи
                Get<ComboBox>(items, "ElementsOnpageComboBox1").SelectedIndex = 0;
                Click(items, "OneMoreButton");
                Assert.Equal(2, Grid(items).RowCount);
                Get<TextBox>(items, "SearchTextBox").Text = "сыр";
                Click(items, "SearchButton");
                Assert.Equal(id, Grid(items)[0, 0].Value);
                Assert.Equal(1, Grid(items).RowCount);

                // удаление вместе со штрих-кодом и строкой документа
                var barcode = new Barcode { ExtId = "B1", Code = "4600000000017", ItemId = id };
                MainForm.DB.AddBarcode(barcode);
                MainForm.dbControl.barcodeControl.Init();
                MainForm.DB.AddDocDetail(new DocDetail { ExtId = "D1", Barcode = barcode.Code, IdDoc = "doc" });
                Delete(items, id);
                Assert.Null(MainForm.DB.SelectItemByExtId(id));
                Assert.Equal(26, MainForm.DB.SelectItems().Count());
                Assert.Empty(MainForm.DB.SelectBarcodes());
                Assert.Empty(MainForm.DB.SelectDocDetails());
                Assert.Equal(3, Count("SELECT COUNT(*) FROM DELETED_OBJECTS WHERE (ext_id = '" + id + "' AND obj_type = 4) OR (ext_id = 'B1' AND obj_type = 7) OR (ext_id = 'D1' AND obj_type = 9)"));
            });
        }

        [Fact]
        public void TemplatesAddThroughDesignerRenameUsbCopyEditDelete()
        {
            // заглушка дизайнера изготовителя (stubs/hexagon_driver.c) рядом с ValroDor.dll
            var so = Path.Combine(Path.GetDirectoryName(typeof(LabelDesigner).Assembly.Location), "libHexagonLabelPrinterDriver.so");
            var src = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../stubs/hexagon_driver.c");
            System.Diagnostics.Process.Start("gcc", "-shared -fPIC -o " + so + " " + src).WaitForExit();
            Ui(() =>
            {
                var templates = MainForm.dbControl.templateControl;
                Click(templates, "CreateButton");
                var template = MainForm.DB.SelectTemplates().Single();
                Assert.Equal("Новый шаблон", template.Name);
                var xml = System.Xml.Linq.XDocument.Parse(template.Xml).Element("Data");
                Assert.Equal("80", xml.Element("Formatting").Attribute("Height").Value);
                Assert.Empty(xml.Descendants("UserField"));

                Cell(templates, template.ExtId, 1).Value = "Этикетка 60x80";
                Edit(templates, template.ExtId, 1, "");
                Grid(templates).CancelEdit();
                Assert.Equal(new[] { "Заполните наименование!" }, messages);
                CellClick(templates, template.ExtId, 2);
                Get<ComboBox>(templates, "USBPortComboBox").SelectedIndex = 2;
                Assert.Equal("USB2", Cell(templates, template.ExtId, 2).Value);
                Select(templates, template.ExtId);
                Click(templates, "ChangeButton");
                Click(templates, "CopyButton");
                var all = MainForm.DB.SelectTemplates().OrderBy(x => x.Name).ToArray();
                Assert.Equal(new[] { "Этикетка 60x80", "Этикетка 60x80_1" }, all.Select(x => x.Name));
                Assert.Equal(2, all[0].USBPort);
                Assert.Equal(all[0].Xml, all[1].Xml);
                Assert.Equal(template.Xml, all[0].Xml);

                // удаление вместе со штрих-кодом шаблона и строками документа
                MainForm.DB.AddBarcode(new Barcode { ExtId = "B1", Code = "4600000000017", IdTemplate = template.ExtId });
                MainForm.dbControl.barcodeControl.Init();
                MainForm.DB.AddDocDetail(new DocDetail { ExtId = "D1", Barcode = "2000000000008", TemplateId = template.ExtId, IdDoc = "doc" });
                Delete(templates, template.ExtId);
                Assert.Equal(all[1].ExtId, MainForm.DB.SelectTemplates().Single().ExtId);
                Assert.Empty(MainForm.DB.SelectBarcodes());
                Assert.Empty(MainForm.DB.SelectDocDetails());
                Assert.Equal(3, Count("SELECT COUNT(*) FROM DELETED_OBJECTS WHERE obj_type IN (3, 7, 9)"));
            });
        }

        // номенклатура и шаблон для штрих-кодов и документов
        static (Item, Template) ItemAndTemplate(string name)
        {
            var item = new Item { ExtId = Guid.NewGuid().ToString(), PrinterName = name, BestBeforeUnit = "DAY" };
            var template = new Template { ExtId = Guid.NewGuid().ToString(), Name = "Шаблон " + name, Xml = "" };
            MainForm.DB.AddItem(item);
            MainForm.DB.AddTemplate(template);
            MainForm.dbControl.itemControl.Init();
            MainForm.dbControl.templateControl.Init();
            return (item, template);
        }

        [Fact]
        public void BarcodesAddRulesFlagsFieldsFiltersDelete()
        {
            Ui(() =>
            {
                var (cheese, label) = ItemAndTemplate("Сыр");
                var (milk, milkLabel) = ItemAndTemplate("Молоко");
                var field = MainForm.DB.SelectUserFieldsByTable(UserFieldDescription.Table.Barcode).First(x => x.Number == 1);
                field.Name = "Партия";
                field.Enable = true;
                MainForm.DB.UpdateUserField(field);
                var barcodes = MainForm.dbControl.barcodeControl;
                OnDialog<NewControl.AddForms.AddBarcode>(f =>
                {
                    Get<TextBox>(f, "BarcodeTextBox").Text = "4600000000017";
                    Get<CheckBox>(f, "PacketCheckBox").Checked = true;
                    Get<CheckBox>(f, "MainBarcodeCheckBox").Checked = true;
                    Get<ComboBox>(f, "PacketTypeComboBox").SelectedIndex = 1;
                    Get<ComboBox>(f, "CountRuleComboBox").SelectedIndex = 3;
                    Get<TextBox>(f, "MinCountTextBox").Text = "2";
                    Get<TextBox>(f, "MaxCountTextBox").Text = "6";
                    Get<ComboBox>(f, "WeightRuleComboBox").SelectedIndex = 4;
                    Get<TextBox>(f, "MinWeightTextBox").Text = "2";
                    Get<TextBox>(f, "MinWeightAccuracyTextBox").Text = "5";
                    var fields = Get<ComboBox>(f, "UserFieldComboBox");
                    fields.SelectedIndex = 0;
                    Get<TextBox>(f, "UserFieldValue").Text = "П-17";
                    Click(f, "CreateButton");
                });
                Click(barcodes, "CreateButton");
                var barcode = MainForm.DB.SelectBarcodeByBarcode("4600000000017");
                Assert.Equal((cheese.ExtId, label.ExtId, true, true, Barcode.PacketTypes.EAN13, 1), (barcode.ItemId, barcode.IdTemplate, barcode.Packet, barcode.MainBarcode, barcode.PacketType, barcode.PrintCount));
                Assert.Equal((Barcode.ValueRule.Rule, 2, 6), (barcode.CountRule, barcode.MinPacketCount, barcode.MaxPacketCount));
                Assert.Equal((Barcode.ValueRule.Rule, 1.9, 2.1), (barcode.WeightRule, Math.Round(barcode.MinWeight, 3), Math.Round(barcode.MaxWeight, 3)));
                Assert.Equal("П-17", barcode.F1);

                // правило веса "не меньше", флаг упаковки, второй главный штрих-код товара, количество печати, поле F1
                OnDialog<NewControl.AddForms.AddRule>(f =>
                {
                    Get<ComboBox>(f, "RuleComboBox").SelectedIndex = 1;
                    Get<TextBox>(f, "MinValueTextBox").Text = "3";
                    Get<TextBox>(f, "MinValueAccuracyTextBox").Text = "10";
                    Click(f, "CreateButton");
                });
                CellClick(barcodes, barcode.ExtId, 8);
                CellClick(barcodes, barcode.ExtId, 4, "CellContentClick");
                Cell(barcodes, barcode.ExtId, 9).Value = "3";
                Edit(barcodes, barcode.ExtId, 9, "");
                Assert.Equal((true, "3"), (MainForm.mainForm.Enabled, (string)Cell(barcodes, barcode.ExtId, 9).Value));
                Cell(barcodes, barcode.ExtId, 10).Value = "П-18";
                var second = new Barcode { ExtId = "B2", Code = "4600000000024", ItemId = cheese.ExtId, IdTemplate = label.ExtId };
                MainForm.DB.AddBarcode(second);
                MainForm.DB.AddBarcode(new Barcode { ExtId = "B3", Code = "4600000000031", ItemId = milk.ExtId, IdTemplate = label.ExtId });
                barcodes.Init();
                CellClick(barcodes, "B2", 6, "CellContentClick");
                Thread.Sleep(300);
                barcode = MainForm.DB.SelectBarcodeByBarcode("4600000000017");
                Assert.Equal((Barcode.ValueRule.Control, 2.7, false, false, 3, "П-18"), (barcode.WeightRule, Math.Round(barcode.MinWeight, 3), barcode.Packet, barcode.MainBarcode, barcode.PrintCount, barcode.F1));
                Assert.True(MainForm.DB.SelectBarcodeByBarcode("4600000000024").MainBarcode);

                // фильтр по шаблону: главный штрих-код товара с другим шаблоном (B2, не в таблице) снимается и в базе
                MainForm.DB.AddBarcode(new Barcode { ExtId = "B4", Code = "4600000000048", ItemId = cheese.ExtId, IdTemplate = milkLabel.ExtId });
                barcodes.ReloadFilterComboBox();
                Get<ComboBox>(barcodes, "TemplateFilterComboBox").SelectedIndex = 2;
                CellClick(barcodes, "B4", 6, "CellContentClick");
                Thread.Sleep(300);
                Assert.Equal(new[] { "B4" }, MainForm.DB.SelectBarcodes().Where(x => x.MainBarcode).Select(x => x.ExtId));
                Get<ComboBox>(barcodes, "TemplateFilterComboBox").SelectedIndex = 0;

                // фильтр по номенклатуре и поиск по наименованию
                barcodes.ReloadFilterComboBox();
                Get<ComboBox>(barcodes, "ItemFilterComboBox").SelectedIndex = 2;
                Assert.Equal(new[] { "B3" }, barcodes.source.Cast<Barcode>().Select(x => x.ExtId));
                Get<ComboBox>(barcodes, "ItemFilterComboBox").SelectedIndex = 0;
                Get<TextBox>(barcodes, "SearchTextBox").Text = "сыр";
                Click(barcodes, "SearchButton");
                Assert.Equal(3, Grid(barcodes).RowCount);

                MainForm.DB.AddDocDetail(new DocDetail { ExtId = "D1", Barcode = "4600000000024", IdDoc = "doc" });
                Delete(barcodes, "B2");
                Assert.Null(MainForm.DB.SelectBarcodeByBarcode("4600000000024"));
                Assert.Empty(MainForm.DB.SelectDocDetails());
                Assert.Equal(2, Count("SELECT COUNT(*) FROM DELETED_OBJECTS WHERE (ext_id = 'B2' AND obj_type = 7) OR (ext_id = 'D1' AND obj_type = 9)"));
            });
        }

        [Fact]
        public void UsersAddRefuseDuplicateEditDelete()
        {
            Ui(() =>
            {
                var users = MainForm.dbControl.usersControl;
                foreach (var name in new[] { "Иванов Иван", "Петров Петр" })
                {
                    OnDialog<NewControl.AddForms.AddUser>(f =>
                    {
                        Get<TextBox>(f, "NameTextBox").Text = name;
                        Get<TextBox>(f, "UserIdTextBox").Text = "100200";
                        Click(f, "CreateButton");
                        if (!f.IsDisposed)
                            f.Close();
                    });
                    Click(users, "CreateButton");
                }
                Assert.Equal(new[] { "Пользователь с таким ИД уже присутствует в БД!" }, messages);
                var user = MainForm.DB.SelectUsers().Single();
                Assert.Equal(("Иванов Иван", "100200"), (user.Name, user.UserID));

                Cell(users, user.ExtId, 1).Value = "Иванов Иван Иванович";
                Cell(users, user.ExtId, 2).Value = "100300";
                user = MainForm.DB.SelectUsersByExtId(user.ExtId);
                Assert.Equal(("Иванов Иван Иванович", "100300"), (user.Name, user.UserID));
                Delete(users, user.ExtId);
                Assert.Empty(MainForm.DB.SelectUsers());
                Assert.Equal(1, Count("SELECT COUNT(*) FROM DELETED_OBJECTS WHERE ext_id = '" + user.ExtId + "' AND obj_type = 8"));
            });
        }

        [Fact]
        public void GlobalFieldsAddEditFlagsDelete()
        {
            Ui(() =>
            {
                var fields = MainForm.dbControl.globalField;
                Click(fields, "CreateButton");
                Click(fields, "CreateButton");
                var id = ((ValroDor.GlobalField)fields.source[0]).ExtId;
                Cell(fields, id, 1).Value = "Смена";
                Cell(fields, id, 2).Value = "F2";
                Cell(fields, id, 3).Value = "Ночная";
                foreach (var col in new[] { 4, 5, 6 })
                    CellClick(fields, id, col, "CellContentClick");
                var field = MainForm.DB.SelectGlobalField().Single(x => x.ExtId == id);
                Assert.Equal(("Смена", "F2", "Ночная", true, true, true), (field.Name, field.KeyInput, field.Value, field.InputDocOpen, field.InputItemSet, field.Upload));
                Delete(fields, id);
                Assert.Equal(new[] { "Поле 1" }, MainForm.DB.SelectGlobalField().Select(x => x.Name));
                // другая база (переключатель в настройках): общие поля - из неё
                Click(MainForm.settingControl, "SwitchButton");
                Assert.Equal(MainForm.DB.SelectGlobalField().Select(x => x.ExtId), fields.source.Cast<ValroDor.GlobalField>().Select(x => x.ExtId));
                Click(MainForm.settingControl, "SwitchButton");
            });
        }

        [Fact]
        public void DocumentsDetailsHistoryExportDelete()
        {
            Ui(() =>
            {
                var (cheese, label) = ItemAndTemplate("Сыр");
                MainForm.DB.AddBarcode(new Barcode { ExtId = "B1", Code = "4600000000017", ItemId = cheese.ExtId, IdTemplate = label.ExtId });
                MainForm.dbControl.barcodeControl.Init();
                var docs = MainForm.dbControl.docControl;
                Click(docs, "CreateButton");
                var doc = MainForm.DB.SelectDocuments().Single();
                Cell(docs, doc.ExtId, 1).Value = "Д-15/2";
                Select(docs, doc.ExtId);

                // деталь плана документа: добавление, план и факт
                Click(docs, "DetailsButton");
                OnDialog<NewControl.AddForms.AddDocDetail>(f =>
                {
                    Get<ComboBox>(f, "ItemComboBox").SelectedIndex = 0;
                    Get<TextBox>(f, "PlanTextBox").Text = "5";
                    Click(f, "CreateButton");
                });
                Click(DetailsForm.docDetailControl, "CreateButton");
                var detail = MainForm.DB.SelectDocDetailsByDocId(doc.ExtId).Single();
                Assert.Equal(("4600000000017", label.ExtId, 5), (detail.Barcode, detail.TemplateId, detail.Plan));
                Cell(DetailsForm.docDetailControl, detail.ExtId, 3).Value = "6";
                Cell(DetailsForm.docDetailControl, detail.ExtId, 4).Value = "2";
                Edit(DetailsForm.docDetailControl, detail.ExtId, 3, "");
                Assert.Equal("6", Cell(DetailsForm.docDetailControl, detail.ExtId, 3).Value);
                DetailsForm.detailsForm.Close();
                detail = MainForm.DB.SelectDocDetailsByDocId(doc.ExtId).Single();
                Assert.Equal((6, 2), (detail.Plan, detail.Fact));
                Assert.Equal("1", Cell(docs, doc.ExtId, 4).Value);

                // журнал напечатанных этикеток (пишет устройство): показ по выделенной детали, удаление записи
                foreach (var weight in new[] { 1.25, 1.5 })
                    MainForm.DB.AddDocHistoryRecordToDocument(doc, new DocHistory { ExtId = "H" + weight, IdDocDetail = detail.ExtId, IdItem = cheese.ExtId, WeightBrutto = weight,
                        ItemBarcode = "4600000000017", PrinterBarcode = "2100000012500", PrintDateTime = DateTime.Now, BestBefore = DateTime.Today, PacketId = "", F = new string[10] }, new List<DocHistory>(), new Setting { SaveDocDetails = true });
                // на экране штрих-кодов фильтр по другому шаблону: выбор шаблона детали не трогает её штрих-код
                var (milk, milkLabel) = ItemAndTemplate("Молоко");
                MainForm.DB.AddBarcode(new Barcode { ExtId = "B2", Code = "4600000000024", ItemId = milk.ExtId, IdTemplate = milkLabel.ExtId });
                MainForm.dbControl.barcodeControl.ReloadFilterComboBox();
                Get<ComboBox>(MainForm.dbControl.barcodeControl, "TemplateFilterComboBox").SelectedIndex = 2;
                Click(docs, "DetailsButton");
                CellClick(DetailsForm.docDetailControl, detail.ExtId, 5);
                Assert.Equal("4600000000017", MainForm.DB.SelectDocDetailsByDocId(doc.ExtId).Single().Barcode);
                Get<ComboBox>(MainForm.dbControl.barcodeControl, "TemplateFilterComboBox").SelectedIndex = 0;
                var history = DetailsForm.docHistoryControl;
                Select(DetailsForm.docDetailControl, detail.ExtId);
                Click(history, "SwitchButton");
                Assert.Equal(new[] { "1.25", "1.5" }, Grid(history).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[2].Value));
                Delete(history, "H1.5");
                Assert.Equal(new[] { "H1.25" }, MainForm.DB.SelectDocHistoryRecordsByDocId(doc).Select(x => x.ExtId));
                Assert.Equal(1, Count("SELECT COUNT(*) FROM DELETED_OBJECTS WHERE ext_id = 'H1.5' AND obj_type = 6"));
                DetailsForm.detailsForm.Close();

                // выгрузка в Excel в папку данных программы
                var file = Path.Combine(MainForm.AppDataPath, "Д-15_2_" + DateTime.Today.ToString("yyMMdd") + ".xlsx");
                File.Delete(file);
                OnCommonDialog(d => ((FolderBrowserDialog)d).SelectedPath = MainForm.AppDataPath);
                Click(docs, "ExportButton");
                using (var package = new OfficeOpenXml.ExcelPackage(new FileInfo(file)))
                {
                    var details = package.Workbook.Worksheets["Детали"];
                    Assert.Equal(new object[] { "Д-15/2", "Сыр", "4600000000017", "6", "2" }, new[] { details.Cells[1, 2].Value, details.Cells[3, 1].Value, details.Cells[3, 2].Value, details.Cells[3, 3].Value, details.Cells[3, 4].Value });
                    var printed = package.Workbook.Worksheets["История"];
                    Assert.Equal(new object[] { "Сыр", "1.25", "1" }, new[] { printed.Cells[2, 1].Value, printed.Cells[2, 2].Value, printed.Cells[3, 2].Value });
                }

                Delete(docs, doc.ExtId);
                Assert.Empty(MainForm.DB.SelectDocuments());
                Assert.Empty(MainForm.DB.SelectDocDetails());
                Assert.Empty(MainForm.DB.SelectDocHistoryRecordsByDocId(doc));
                Assert.Equal(1, Count("SELECT COUNT(*) FROM DELETED_OBJECTS WHERE ext_id = '" + doc.ExtId + "' AND obj_type = 5"));
            });
        }

        [Fact]
        public void SettingsUserFieldsSwitchDbImportExport()
        {
            Ui(() =>
            {
                var settings = MainForm.settingControl;
                OnDialog<NewControl.AddForms.AddUserField>(f =>
                {
                    Get<ComboBox>(f, "TableComboBox").SelectedIndex = 3;
                    Get<TextBox>(f, "NameTextBox").Text = "Сорт";
                    Click(f, "CreateButton");
                });
                Click(settings, "CreateButton");
                var row = Grid(settings).Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[2].Value == "Сорт");
                row.Cells[2].Value = "Сорт сыра";
                var field = MainForm.DB.SelectUserFieldsByTable(UserFieldDescription.Table.Item).Single(x => x.Enable);
                Assert.Equal((1, "Сорт сыра"), (field.Number, field.Name));
                Grid(settings).ClearSelection();
                row.Cells[2].Selected = true;
                Call(settings, "DeleteFromBD");
                Assert.DoesNotContain(MainForm.DB.SelectUserFieldsByTable(UserFieldDescription.Table.Item), x => x.Enable);

                // выгрузка справочников текущей базы и загрузка в локальную базу устройства (за диалогом файла), разделитель - из settings.xml
                MainForm.DB.AddItem(new Item { ExtId = "I1", PrinterName = "Сыр", Price = 350, BestBeforeUnit = "DAY" });
                var file = Path.Combine(Path.GetTempPath(), "screens_export.txt");
                settings._importExport.Export(file);
                Assert.Contains("Сыр" + MainForm.separatorFromImportExport, File.ReadAllText(file));
                var common = MainForm.DB;
                Click(settings, "SwitchButton");
                Assert.False(MainForm.useCommonDB);
                Assert.NotSame(common, MainForm.DB);
                Assert.Contains("empty.sqlite", MainForm.DB.Connection.ConnectionString);
                settings._importExport.Import(file);
                Assert.Equal("Сыр", MainForm.DB.SelectItemByExtId("I1").PrinterName);
                MainForm.DB.DeleteItem(MainForm.DB.SelectItemByExtId("I1"));
                Click(settings, "SwitchButton");
                Assert.True(MainForm.useCommonDB);
                Assert.Contains("sw_database.sqlite", MainForm.DB.Connection.ConnectionString);
            });
        }

        [Fact]
        public void DeviceSettingsOfflineReadWriteDefault()
        {
            Ui(() =>
            {
                var control = MainForm.controlControl;
                control.source.Add(new Status { ID = "dev1", ProtonName = "Линия 1", IP = "127.0.0.1", Port = 6001 });
                control.FillTable();
                Call(Grid(control), "OnCellMouseDown", new DataGridViewCellMouseEventArgs(1, control.source.Count - 1, 0, 0, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0)));
                var defaults = new DatabaseFactory().CreateDatabase(true).SelectActiveSettings();
                OnDialog<ProtonSettingsForm>(f =>
                {
                    var other = Get<NewControl.ProtonSettings.OtherSettings>(f, "_otherSettings");
                    var document = Get<NewControl.ProtonSettings.DocumentSettings>(f, "_documentSettings");
                    var weighter = Get<NewControl.ProtonSettings.WeighterSettings>(f, "_weighterSettings");
                    Assert.Equal(defaults.ProtonName, other.ProtonNameTextBox.Text);
                    Assert.Equal(defaults.AllowToMakeMore, document.AllowToMakeMoreCheckBox.Checked);
                    document.AllowToMakeMoreCheckBox.Checked = !defaults.AllowToMakeMore;
                    other.ProtonNameTextBox.Text = "Черновик";
                    Click(other.DefaultButton);
                    Assert.Equal((defaults.ProtonName, defaults.AllowToMakeMore), (other.ProtonNameTextBox.Text, document.AllowToMakeMoreCheckBox.Checked));
                    other.ProtonNameTextBox.Text = "Линия 2";
                    document.AllowToCreateNewDocumentCheckBox.Checked = !defaults.AllowToCreateNewDocument;
                    weighter.MaxWeightTextBox.Text = "15";
                    var network = Get<NewControl.ProtonSettings.NetworkSettings>(f, "_networkSettings");
                    network.EthernetTypeComboBox.SelectedItem = "STATIC IP";
                    network.IpAddressMaskedTextBox.Text = "192.168.  1. 10";
                    network.MaskMaskedTextBox.Text = "255.255.  0.  0";
                    network.GateWayMaskedTextBox.Text = "192.168.  0.  1";
                    OnCommonDialog(); // файл настроек не сохраняется: под Mono диалог файла, закрытый не кнопкой, - отмена
                    Call(f, "ProcessDialogKey", Keys.Enter); // Enter - сохранение
                });
                Call(control, "contextMenuStrip1_ItemClicked", new object[] { null, new ToolStripItemClickedEventArgs(Get<ContextMenuStrip>(control, "contextMenuStrip1").Items.Cast<ToolStripItem>().Single(x => x.Text == "Настроить оффлайн")) });
                var written = ProtonSettingsForm.UploadDb.SelectActiveSettings();
                Assert.Equal(("Линия 2", !defaults.AllowToCreateNewDocument, defaults.AllowToMakeMore, 15.0), (written.ProtonName, written.AllowToCreateNewDocument, written.AllowToMakeMore, written.MaxWeight));
                Assert.Equal(defaults.WeightersId, written.WeightersId);
                var net = ProtonSettingsForm.UploadDb.SelectNetworkConfigs()[0]; // адрес сети и широковещательный - по маске 255.255.0.0
                Assert.Equal(("192.168.0.0", "192.168.255.255"), (string.Join(".", net.Network), string.Join(".", net.Broadcast)));

                // настройки с устройства (как у "Настроить"), весов которых нет в списке: сохраняются с первыми весами списка
                var device = new DatabaseFactory().CreateDatabase(true);
                var stored = device.SelectActiveSettings();
                stored.WeightersId = "W99999";
                device.UpdateSettings(stored);
                OnDialog<ProtonSettingsForm>(f => Click(f, "CreateButton"));
                Assert.Equal(DialogResult.OK, new ProtonSettingsForm(device).ShowDialog());
                Assert.Equal(device.SelectWeighters()[0].ExtId, ProtonSettingsForm.UploadDb.SelectActiveSettings().WeightersId);
            });
        }

        // задание, которое CUPS (принтер PDF, cups-pdf) записал в ~/PDF: текст страниц (pdftotext), пустых страниц нет
        static string[] Printed(Action print)
        {
            var dir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
            var before = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.pdf") : new string[0];
            PressOk(typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic));
            print();
            for (int i = 0; i < 100; i++, Thread.Sleep(200))
            {
                var pdf = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.pdf").Except(before).FirstOrDefault() : null;
                if (pdf == null)
                    continue;
                Thread.Sleep(500);
                var text = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -") { RedirectStandardOutput = true, UseShellExecute = false }).StandardOutput.ReadToEnd();
                var pages = text.Remove(text.Length - 1).Split('\f');
                Assert.DoesNotContain(pages, p => p.Trim() == "");
                return pages;
            }
            throw new TimeoutException("Нет файла печати в " + dir);
        }

        // текст (пробелы схлопнуты) содержит части по порядку
        static void InOrder(string text, params string[] parts) =>
            Assert.Matches(string.Join(".*", parts.Select(Regex.Escape)), Regex.Replace(text, @"\s+", " "));

        [Fact]
        public void PrintingUsersBarcodesDocumentToPdfPrinter()
        {
            Ui(() =>
            {
                // два пользователя одной печатью
                var users = MainForm.dbControl.usersControl;
                MainForm.DB.AddUserID(new User { ExtId = "U1", Name = "Ivanov Ivan", UserID = "1001" });
                MainForm.DB.AddUserID(new User { ExtId = "U2", Name = "Petrov Petr", UserID = "1002" });
                users.Init();
                Select(users, "U1", "U2");
                InOrder(Assert.Single(Printed(() => Click(users, "PrintButton"))), "№ ФИО Штрих-код", "1 Ivanov Ivan", "1001", "2 Petrov Petr", "1002");

                // два штрих-кода
                var (cheese, label) = ItemAndTemplate("Cheese");
                var barcodes = MainForm.dbControl.barcodeControl;
                MainForm.DB.AddBarcode(new Barcode { ExtId = "B1", Code = "4600000000017", ItemId = cheese.ExtId, IdTemplate = label.ExtId });
                MainForm.DB.AddBarcode(new Barcode { ExtId = "B2", Code = "4600000000024", ItemId = cheese.ExtId, IdTemplate = label.ExtId, Packet = true, MinPacketCount = 6 });
                barcodes.Init();
                Select(barcodes, "B1", "B2");
                InOrder(Assert.Single(Printed(() => Click(barcodes, "PrintButton"))), "Наименование Упаковка", "Штрих-код", "1 Cheese Нет 0", "4600000000017", "2 Cheese Да 6", "4600000000024");

                // документ D-15 с деталью
                var docs = MainForm.dbControl.docControl;
                MainForm.DB.AddDocument(new Document { ExtId = "DOC", Number = "D-15", Date = new DateTime(2026, 12, 10) });
                MainForm.DB.AddDocDetail(new DocDetail { ExtId = "D1", Barcode = "4600000000017", IdDoc = "DOC", Plan = 5 });
                docs.Init();
                Select(docs, "DOC");
                InOrder(Assert.Single(Printed(() => Click(docs, "PrintButton"))), "Документ № D-15 от 10.12.2026", "Наименование", "План", "Штрих-код", "1 Cheese Нет 5", "4600000000017");
                // два документа, первый на двух страницах: его вторая страница - до второго документа
                for (int i = 2; i <= 15; i++)
                    MainForm.DB.AddDocDetail(new DocDetail { ExtId = "D" + i, Barcode = "4600000000017", IdDoc = "DOC", Plan = 5 });
                MainForm.DB.AddDocument(new Document { ExtId = "DOC2", Number = "D-16", Date = new DateTime(2026, 12, 11) });
                MainForm.DB.AddDocDetail(new DocDetail { ExtId = "D16", Barcode = "4600000000024", IdDoc = "DOC2", Plan = 7 });
                docs.Init();
                Select(docs, "DOC", "DOC2");
                Assert.Matches("D-15.*15 ?Cheese Нет 5.*D-16.*1 Cheese Да 7", Regex.Replace(string.Concat(Printed(() => Click(docs, "PrintButton"))), @"\s+", " "));

                // сервисные штрих-коды: 30 команд и, с ответом OK на вопрос, цифры 0-9 на своей странице
                PressOk(typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic));
                var pages = Printed(() => Click(MainForm.controlControl, "PrintButton"));
                Assert.Equal(30, Regex.Matches(string.Concat(pages), "Для работы с клавиатурой '[*+0-9]+'").Count);
                InOrder(string.Concat(pages), "№ Действие Штрих-код", "Создать документ", "Печать шаблона с именем PALLET");
                InOrder(pages.Last(), "Цифра Штрих-код", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9");
            });
        }

        [Fact]
        public void MainFormKeepsSettingsXmlAndCompactsDatabaseOnClose()
        {
            var settingsXml = Path.Combine(MainForm.AppDataPath, "settings.xml");
            var deviceDbFile = Path.Combine(MainForm.AppDataPath, "dev1.sqlite");
            string dbFile = null;
            long before = 0;
            Ui(() =>
            {
                MainForm.controlControl.source.Add(new Status { ID = "dev1", ProtonName = "Линия 1", IP = "127.0.0.1", Port = 6001 });
                MainForm.separatorFromImportExport = "|";
                Click(MainForm.mainForm, "DBLabel");
                MainForm.mainForm.Size = new System.Drawing.Size(1100, 800);
                MainForm.DB.StartTransaction();
                for (int i = 0; i < 2000; i++)
                    MainForm.DB.AddItem(new Item { ExtId = "I" + i, PrinterName = new string('x', 200), BestBeforeUnit = "DAY" });
                MainForm.DB.CommitTransaction();
                Count("DELETE FROM ITEMS; SELECT 0");
                dbFile = MainForm.DB.Connection.ConnectionString.Split(';').First(x => x.Trim().StartsWith("Data Source", StringComparison.OrdinalIgnoreCase)).Split('=')[1].Trim();
                before = new FileInfo(dbFile).Length;
                MainForm.mainForm.Close();
            });
            try
            {
                Assert.True(new FileInfo(dbFile).Length < before / 4);
                var xml = System.Xml.Linq.XDocument.Load(settingsXml).Element("Settings");
                Assert.Equal(("1100", "800", "2", "true", "|"), (xml.Element("Window").Attribute("Width").Value, xml.Element("Window").Attribute("Height").Value,
                    xml.Element("TabConrol").Attribute("Selection").Value, xml.Element("CommonDB").Attribute("Use").Value.ToLower(), xml.Element("ImportExport").Attribute("SeparatorFromTxt").Value));
                Assert.Contains(xml.Elements("Proton"), x => x.Attribute("Name").Value == "Линия 1" && x.Attribute("IP").Value == "127.0.0.1" && x.Attribute("ID").Value == "dev1");
                // база устройства dev1 в папке данных с отметкой удаления: новый запуск очищает её (ControlControl)
                var factory = new DatabaseFactory();
                var deviceDb = factory.CreateDatabase(false);
                deviceDb.MarkObjectRemoval("I1", 4);
                factory.SaveToFile(deviceDb, deviceDbFile);
                deviceDb.Close();
                // новый запуск читает их обратно
                Ui(() =>
                {
                    Assert.Equal((1100, "|"), (MainForm.mainForm.Width, MainForm.settingControl._importExport.Separator));
                    Assert.True(MainForm.dbControl.Visible && !MainForm.controlControl.Visible);
                    Assert.Contains(DBList.StatusList(), x => x.ProtonName == "Линия 1" && x.Port == 6001);
                    MainForm.SetCurrentDb(deviceDbFile);
                    Assert.Equal(0, Count("SELECT COUNT(*) FROM DELETED_OBJECTS"));
                });
            }
            finally
            {
                File.Delete(settingsXml);
                File.Delete(deviceDbFile);
                MainForm.separatorFromImportExport = ";";
            }
        }
    }
}
