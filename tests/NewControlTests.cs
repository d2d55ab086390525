using System;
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
    // тесты NewControl делят статическое состояние MainForm и идут не параллельно с другими
    // (запуск окна под Mono занимает процессор на секунды)
    [CollectionDefinition("NewControlMainForm", DisableParallelization = true)]
    public class NewControlMainFormCollection
    {
    }

    // NewControl: главное окно на чистом профиле и слияние с общей базой
    [Collection("NewControlMainForm")]
    public class NewControlTests
    {
        [Fact]
        public void MainFormOpensAndSwitchesPanels()
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                // окна-сообщения (нет Barcode.ttf рядом с testhost) закрываются сами
                var dialogCloser = new System.Windows.Forms.Timer { Interval = 200 };
                dialogCloser.Tick += (s, e) =>
                {
                    foreach (var f in Application.OpenForms.Cast<Form>().Where(f => !(f is MainForm)).ToList())
                        f.Close();
                };
                try
                {
                    // чистый профиль: папка данных программы во временной папке
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "NewControlTests_" + Guid.NewGuid().ToString("N")));
                    dialogCloser.Start();
                    var form = new MainForm();
                    form.Show();
                    Application.DoEvents();
                    Assert.True(File.Exists(Path.Combine(MainForm.AppDataPath, "sw_database.sqlite")));
                    Assert.True(MainForm.controlControl.Visible);

                    Click(form, "DBLabel");
                    Assert.True(MainForm.dbControl.Visible && !MainForm.controlControl.Visible && !MainForm.settingControl.Visible);
                    Assert.True(MainForm.dbControl.docControl.Visible);
                    Click(form, "SettingLabel");
                    Assert.True(MainForm.settingControl.Visible && !MainForm.dbControl.Visible);
                    Click(form, "ControlPanel");
                    Assert.True(MainForm.controlControl.Visible && !MainForm.settingControl.Visible);
                    form.Close();
                }
                catch (Exception e)
                {
                    error = e;
                }
                dialogCloser.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            Assert.True(error == null, error?.ToString());
        }

        // щелчок по элементу меню главного окна
        static void Click(Form form, string name)
        {
            var control = form.Controls.Find(name, true).Single();
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        [Fact]
        public void SyncBaseAddsOnlyMissingRecords()
        {
            var factory = new DatabaseFactory();
            var local = factory.CreateDatabase(false);
            var common = factory.CreateDatabase(false);
            local.AddUserID(new User { ExtId = "1", Name = "Локальный", UserID = "100" });
            common.AddUserID(new User { ExtId = "1", Name = "Общий", UserID = "100" });
            common.AddUserID(new User { ExtId = "2", Name = "Новый", UserID = "200" });
            var commonFile = Path.GetTempFileName();
            factory.SaveToFile(common, commonFile);
            common.Close();

            using (var command = local.Connection.CreateCommand())
            {
                command.CommandText = "ATTACH DATABASE '" + commonFile + "' as SYNC";
                command.ExecuteNonQuery();
                command.CommandText = RequestBuilder.InsertFromSyncBase("USERS_ID", User.Fields);
                command.ExecuteNonQuery();
            }

            var users = local.SelectUsers().OrderBy(x => x.ExtId).ToArray();
            Assert.Equal(new[] { "Локальный", "Новый" }, users.Select(x => x.Name).ToArray());
        }
    }
}
