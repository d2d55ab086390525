using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using ValroDor;

namespace NewControl.Utils
{
    /// <summary>
    /// Импорт и экспорт справочников текущей БД (номенклатура, штрих-коды, пользователи) в текстовый файл.
    /// Формат файла (UTF-8): для каждой таблицы строка с именем таблицы (ITEMS, ITEM_BARCODES, USERS_ID),
    /// строка с именами полей таблицы через разделитель, затем строки записей через тот же разделитель;
    /// пустая строка завершает таблицу. Разделитель - Separator (SeparatorFromTxt в settings.xml);
    /// \, перевод строки и разделитель в значении пишутся как \\, \r, \n, \s.
    /// При импорте записи с тем же ext_id заменяются.
    /// </summary>
    public class ImportExport
    {
        public string Separator = ";";

        private static readonly string[] Tables = { "ITEMS", "ITEM_BARCODES", "USERS_ID" };
        private static readonly int[] TableCodes = { ObjectRemoval.Table.Item, ObjectRemoval.Table.Barcode, ObjectRemoval.Table.User };
        private static readonly RequestBuilder.Field[][] TableFields = { Item.Fields, Barcode.Fields, User.Fields };

        public void Import()
        {
            var openFileDialog = new OpenFileDialog { DefaultExt = "txt", Filter = "text files (*.txt)|*.txt" };
            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return;
            try
            {
                var count = Import(openFileDialog.FileName);
                if (MainForm.dbControl != null)
                {
                    MainForm.dbControl.itemControl.Init();
                    MainForm.dbControl.barcodeControl.Init();
                    MainForm.dbControl.usersControl.Init();
                }
                MessageBox.Show("Импортировано записей: " + count);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Не удалось импортировать данные: " + ex.Message);
            }
        }

        public void Export()
        {
            var saveFileDialog = new SaveFileDialog { DefaultExt = "txt", Filter = "text files (*.txt)|*.txt" };
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;
            try
            {
                Export(saveFileDialog.FileName);
                MessageBox.Show("Экспорт завершен");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Не удалось экспортировать данные: " + ex.Message);
            }
        }

        /// <summary>
        /// Запись таблиц текущей БД в файл
        /// </summary>
        public void Export(string fileName)
        {
            using (var writer = new StreamWriter(fileName, false, new UTF8Encoding(false)))
            {
                for (int t = 0; t < Tables.Length; t++)
                {
                    var fields = TableFields[t];
                    writer.WriteLine(Tables[t]);
                    writer.WriteLine(String.Join(Separator, fields.Select(x => x.Name).ToArray()));
                    using (var command = MainForm.DB.Connection.CreateCommand())
                    {
                        command.CommandText = RequestBuilder.SelectRequest(Tables[t], fields);
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var values = new string[fields.Length];
                                for (int i = 0; i < fields.Length; i++)
                                    values[i] = Escape(ValueToString(reader.GetValue(i), fields[i].Type));
                                writer.WriteLine(String.Join(Separator, values));
                            }
                        }
                    }
                    writer.WriteLine();
                }
            }
        }

        /// <summary>
        /// Загрузка таблиц из файла в текущую БД, возвращает число загруженных записей
        /// </summary>
        public int Import(string fileName)
        {
            var lines = File.ReadAllLines(fileName, Encoding.UTF8);
            var separator = new[] { Separator };
            var count = 0;
            MainForm.DB.StartTransaction();
            try
            {
                for (int l = 0; l < lines.Length; l++)
                {
                    var t = Array.IndexOf(Tables, lines[l].Trim().ToUpper());
                    if (t == -1 || l + 1 >= lines.Length)
                        continue;
                    var names = lines[l + 1].Split(separator, StringSplitOptions.None);
                    var fields = new RequestBuilder.Field[names.Length];
                    for (int i = 0; i < names.Length; i++)
                    {
                        var index = Array.FindIndex(TableFields[t], x => x.Name == names[i].Trim());
                        if (index == -1)
                            throw new Exception(String.Format("В таблице {0} нет поля \"{1}\"", Tables[t], names[i]));
                        fields[i] = TableFields[t][index];
                    }
                    var extIdIndex = Array.FindIndex(fields, x => x.Name == "ext_id");
                    if (extIdIndex == -1)
                        throw new Exception(String.Format("В таблице {0} нет поля \"ext_id\"", Tables[t]));
                    for (l += 2; l < lines.Length && lines[l].Length > 0; l++)
                    {
                        var values = lines[l].Split(separator, StringSplitOptions.None).Select(Unescape).ToArray();
                        if (values.Length != fields.Length)
                            throw new Exception(String.Format("Строка {0}: полей {1} вместо {2}", l + 1, values.Length, fields.Length));
                        using (var command = MainForm.DB.Connection.CreateCommand())
                        {
                            command.CommandText = "INSERT OR REPLACE INTO " + Tables[t] + " (" +
                                                  String.Join(", ", fields.Select(x => x.Name).ToArray()) + ") VALUES(" +
                                                  String.Join(", ", fields.Select(x => "@" + x.Name).ToArray()) + ")";
                            for (int i = 0; i < fields.Length; i++)
                                command.Parameters.Add(new SqliteParameter("@" + fields[i].Name, StringToValue(values[i], fields[i].Type)));
                            command.ExecuteNonQuery();
                        }
                        MainForm.DB.UnmarkObjectRemoval(values[extIdIndex], TableCodes[t]);
                        count++;
                    }
                }
                MainForm.DB.CommitTransaction();
            }
            catch (Exception)
            {
                MainForm.DB.RollBackTransaction();
                throw;
            }
            return count;
        }

        private string Escape(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n").Replace(Separator, "\\s");
        }

        private string Unescape(string value)
        {
            return Regex.Replace(value, @"\\[\\rns]", m => m.Value == "\\r" ? "\r" : m.Value == "\\n" ? "\n" : m.Value == "\\s" ? Separator : "\\");
        }

        private static string ValueToString(object value, RequestBuilder.DBType type)
        {
            if (value == null || value is DBNull)
                return "";
            switch (type)
            {
                case RequestBuilder.DBType.BOOL:
                    if (value is string)
                        return ((string)value == "1" || ((string)value).ToLower() == "true") ? "1" : "0";
                    return Convert.ToDouble(value) != 0 ? "1" : "0";
                case RequestBuilder.DBType.DATETIME:
                    if (value is DateTime)
                        return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                    break;
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object StringToValue(string value, RequestBuilder.DBType type)
        {
            if (value.Length == 0 && type != RequestBuilder.DBType.TEXT)
                return DBNull.Value;
            switch (type)
            {
                case RequestBuilder.DBType.BOOL:
                    return value == "1";
                case RequestBuilder.DBType.INT:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case RequestBuilder.DBType.DOUBLE:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case RequestBuilder.DBType.DATETIME:
                    return DateTime.Parse(value, CultureInfo.InvariantCulture);
            }
            return value;
        }
    }
}
