using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
        static readonly List<string> messages = new List<string>();

        // поток окон: MainForm на базе в новом файле; окна-сообщения закрываются, записав текст в messages
        static void Ui(Action action)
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
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
                dialogs.Clear();
            }));
            Assert.True(error == null, error?.ToString());
        }

        static void PumpDialogs()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToList())
            {
                Action<Form> act;
                if (dialogs.TryGetValue(form.GetType(), out act))
                {
                    dialogs.Remove(form.GetType());
                    act(form);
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

        static object Call(object o, string name, params object[] args)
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

        static DataGridView Grid(object control) => Get<DataGridView>(control, "MainDataGridView");

        // ячейка столбца col в строке записи extId
        static DataGridViewCell Cell(object control, string extId, int col)
        {
            var grid = Grid(control);
            return grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == extId).Cells[col];
        }

        static void CellClick(object control, string extId, int col, string handler = "CellClick")
        {
            var cell = Cell(control, extId, col);
            Call(Grid(control), "On" + handler, new DataGridViewCellEventArgs(col, cell.RowIndex));
        }

        // выделение строк записей и удаление кнопкой (подтверждение - через UserAccept экрана)
        static void Delete(object control, params string[] extIds)
        {
            var grid = Grid(control);
            grid.ClearSelection();
            foreach (var id in extIds)
                Cell(control, id, 1).Selected = true;
            Call(grid, "OnSelectionChanged", EventArgs.Empty);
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
    }
}
