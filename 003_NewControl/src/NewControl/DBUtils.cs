/*
 * Moves table data between a Database connection and another database file, and exchanges whole
 * databases with a remote endpoint given by ip and port through DatabaseFactory. The file-based
 * methods attach the other file under the alias SYNC. They walk three parallel arrays (table
 * names, caption text, field lists), copy table by table with statements from RequestBuilder, and
 * detach SYNC in a finally block. The network methods start a transfer and loop on
 * Application.DoEvents so the form keeps repainting while they wait for a result or a status.
 * DownloadDB waits on a worker thread through static fields it shares with that thread. Failures
 * end up in a message box or in errorString, which GetError returns.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using ValroDor;

namespace NewControl
{
    public class DBUtils
    {
        /// <summary>
        /// Tables, TablesName and fields are parallel: entry i of each describes the same table,
        /// and every loop indexes all three with one counter. All three must keep the same
        /// nine-entry order. CreateUploadDataBase also matches the exact name DOC_HISTORY to skip
        /// it.
        /// </summary>
        private static readonly string[] Tables =
            {
                "DOCS",
                "DOC_HISTORY",
                "DOC_DETAILS",
                "ITEMS",
                "TEMPLATES",
                "ITEM_BARCODES",
                "USERS_ID",
                "USER_FIELD",
                "GLOBAL_FIELD"
            };

        /// <summary>
        /// Caption text only, shown on the progress bar while the table at the same index is
        /// processed.
        /// </summary>
        private static readonly string[] TablesName =
            {
                "документов",
                "истории",
                "деталей",
                "номенклатуры",
                "шаблонов",
                "Штрих-кодов",
                "пользователей",
                "пользовательских полей",
                "общие поля"
            };


        /// <summary>
        /// Column lists handed to RequestBuilder together with the table name at the same index to
        /// build the copy statements.
        /// </summary>
        private static readonly List<RequestBuilder.Field[]> fields = new List<RequestBuilder.Field[]>
                                 {
                                     Document.Fields,
                                     DocHistory.Fields,
                                     DocDetail.Fields,
                                     Item.Fields,
                                     Template.Fields,
                                     Barcode.Fields,
                                     User.Fields,
                                     UserFieldDescription.Fields,
                                     ValroDor.GlobalField.Fields
                                 };

        /// <summary>
        /// Merges rows from the file at DBPath into DB's tables without emptying them first. No
        /// transaction is used, so tables finished before a failure keep their new rows.
        /// </summary>
        public static void UpdateCommonDataBase(string DBPath, Database DB)
        {
            MainForm.mainForm.progressBar1.StartTimer(30, false);
            MainForm.mainForm.progressBar1.caption = "Обновление общей базы данных";
            MainForm.mainForm.progressBar1.Value = 0;

            // Refresh plus DoEvents lets the reset bar paint before the blocking SQL work starts.
            MainForm.mainForm.progressBar1.Refresh();
            Application.DoEvents();

            try
            {
                using (var command = DB.Connection.CreateCommand())
                {
                    // The path is bound as a parameter rather than concatenated into the ATTACH
                    // text.
                    command.CommandText = "ATTACH DATABASE @path as SYNC";
                    command.Parameters.AddWithValue("@path", DBPath);
                    command.ExecuteNonQuery();
                }

                // Integer division gives 100 / 9 = 11, so after all nine tables the bar stands at
                // 99, not 100.
                int ProgressStep = 100 / Tables.Length;

                for (int i = 0; i < Tables.Length; i++)
                {
                    MainForm.mainForm.progressBar1.caption = "Обновление общей базы данных: таблица " + TablesName[i];
                    MainForm.mainForm.progressBar1.Value += ProgressStep;
                    MainForm.mainForm.progressBar1.Refresh();
                    Application.DoEvents();

                    using (var command = DB.Connection.CreateCommand())
                    {
                        command.CommandText = RequestBuilder.InsertFromSyncBase(Tables[i], fields[i]); //команда объединения таблиц

                        // The appended text starts with AND, so it only forms valid SQL when the
                        // generated insert already ends in a condition. It keeps barcodes that
                        // already exist locally from being inserted again.
                        if (Tables[i].Contains("ITEM_BARCODES"))
                        {
                            command.CommandText += " AND barcode NOT IN (SELECT barcode FROM ITEM_BARCODES)";
                        }
                        command.ExecuteNonQuery();

                        // Among the nine names only DOCS, DOC_HISTORY and DOC_DETAILS contain
                        // "DOC", so only these three get a second, replacing pass after their
                        // insert.
                        if (Tables[i].Contains("DOC") || Tables[i].Contains("DOC_DETAILS") ||
                            Tables[i].Contains("DOC_HISTORY"))
                        {
                            // The arguments are in the reverse order from the ReplaceRequest call
                            // in CreateUploadDataBase, with the SYNC table given first.
                            command.CommandText =
                                RequestBuilder.ReplaceRequest("SYNC." + Tables[i], Tables[i], fields[i]);
                                //команда замены (на случай, если доки устарели)
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure skips the remaining tables and is only shown to the user; the method
                // still returns normally.
                MessageBox.Show(e.ToString());
            }
            finally
            {
                // Errors from DETACH are swallowed, for example when ATTACH itself failed and no
                // SYNC exists to detach.
                try
                {
                    using (var command = DB.Connection.CreateCommand())
                    {
                        command.CommandText = "DETACH DATABASE SYNC";
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Replaces the contents of all nine local tables with those in the file at DBPath. Each
        /// table is emptied, then refilled with the same insert the merge uses, but without the
        /// barcode filter or the replace pass.
        /// </summary>
        public static void UpdateLocalDataBase(string DBPath, Database DB)
        {
            MainForm.mainForm.progressBar1.StartTimer(30, false);
            MainForm.mainForm.progressBar1.caption = "Обновление локальной базы данных";
            MainForm.mainForm.progressBar1.Value = 0;

            MainForm.mainForm.progressBar1.Refresh();
            Application.DoEvents();

            DB.StartTransaction(); // очистка и загрузка таблиц - одной транзакцией: при ошибке локальные данные остаются
            try
            {
                using (var command = DB.Connection.CreateCommand())
                {
                    foreach (string tableName in Tables)
                    {
                        // Table names come only from the fixed Tables array, which is what makes
                        // concatenating them into the statement workable.
                        command.CommandText = "DELETE FROM " + tableName;
                        command.ExecuteNonQuery();
                    }
                }

                using (var command = DB.Connection.CreateCommand())
                {
                    command.CommandText = "ATTACH DATABASE @path as SYNC";
                    command.Parameters.AddWithValue("@path", DBPath);
                    command.ExecuteNonQuery();
                }
                // The same 100 / 9 = 11 step as the merge, ending at 99.
                int ProgressStep = 100 / Tables.Length;

                for (int i = 0; i < Tables.Length; i++)
                {
                    MainForm.mainForm.progressBar1.caption = "Обновление локальной базы данных: таблица " + TablesName[i];
                    MainForm.mainForm.progressBar1.Value += ProgressStep;
                    MainForm.mainForm.progressBar1.Refresh();
                    Application.DoEvents();
                    using (var command = DB.Connection.CreateCommand())
                    {
                        command.CommandText = RequestBuilder.InsertFromSyncBase(Tables[i], fields[i]);

                        command.ExecuteNonQuery();
                    }
                }
                // The commit is reached only after every table has been deleted and refilled.
                // Otherwise the catch below rolls the whole transaction back.
                DB.CommitTransaction();
            }
            catch (Exception e)
            {
                DB.RollBackTransaction();
                MessageBox.Show(e.ToString());
            }
            finally
            {
                try
                {
                    using (var command = DB.Connection.CreateCommand())
                    {
                        command.CommandText = "DETACH DATABASE SYNC";
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Copies the data of db into a newly created database and returns it. Here db is the
        /// connection doing the work and the new file is attached as SYNC, the reverse of the
        /// update methods. DOC_HISTORY is not copied.
        /// </summary>
        public static Database CreateUploadDataBase(Database db)
        {
            // создаём базу для выгрузки
            var factory = new DatabaseFactory();
            Database uploadDb = factory.CreateDatabase(false);

            uploadDb.Close();

            // Takes the text after the first '=': "Data Source=upload.db" gives "upload.db". This
            // holds only while the connection string has a single key=value pair.
            string fileName = uploadDb.Connection.ConnectionString.Split('=')[1];

            try
            {
                using (var command = db.Connection.CreateCommand())
                {
                    command.CommandText = "ATTACH DATABASE @path as SYNC";
                    command.Parameters.AddWithValue("@path", fileName);
                    command.ExecuteNonQuery();
                }

                // 100 / 8 = 12 by integer division; eight steps reach 96, and the bar is set to
                // 100 explicitly once the loop ends.
                int ProgressStep = 100 / (Tables.Length - 1); // кол-во таблиц минус 1, так как история отдельно

                for (int i = 0; i < Tables.Length; i++)
                {
                    if (Tables[i] != "DOC_HISTORY")
                    {
                        MainForm.mainForm.progressBar1.caption = "Выгрузка " + TablesName[i];
                        MainForm.mainForm.progressBar1.Value += ProgressStep;
                        MainForm.mainForm.progressBar1.Refresh();
                        Application.DoEvents();
                        using (var command = db.Connection.CreateCommand())
                        {
                            command.CommandText = RequestBuilder.ReplaceRequest(Tables[i], "SYNC." + Tables[i], fields[i]);
                            command.ExecuteNonQuery();
                        }
                    }
                }

                using (var command = db.Connection.CreateCommand())
                {
                    // Deleted-object markers are copied after all tables. REPLACE INTO overwrites
                    // a conflicting row in SYNC instead of failing.
                    command.CommandText = "REPLACE INTO SYNC.DELETED_OBJECTS (ext_id, obj_type) SELECT ext_id, obj_type FROM DELETED_OBJECTS";
                    command.ExecuteNonQuery();
                }

                MainForm.mainForm.progressBar1.Value = 100;
                MainForm.mainForm.progressBar1.Refresh();
                Application.DoEvents();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                try
                {
                    using (var command = db.Connection.CreateCommand())
                    {
                        command.CommandText = "DETACH DATABASE SYNC";
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception)
                {

                }
            }

            // uploadDb is returned even when copying failed, so the return value does not tell the
            // caller whether the data arrived.
            return uploadDb;
        }

        /// <summary>
        /// Static state shared by DownloadDB and its worker thread. DownloadDBNew also writes DB
        /// and errorString, and GetError reads errorString. Since the state is static, one download
        /// must finish before another starts.
        /// </summary>
        private static Database DB;
        private static string ip;
        private static int port;
        private static bool getFullDB;
        private static string errorString;

        /// <summary>
        /// Runs the download on a worker thread and pumps UI messages until DB is set or
        /// errorString is non-empty. It returns DB, which is null on failure, with the reason
        /// available from GetError. It disables MainForm and shrinks panel2 by 26 and leaves both
        /// that way on return.
        /// </summary>
        public static Database DownloadDB(string sourceIp, int sourcePort, bool fullDB, string progressBarCaption)
        {
            DB = null;

            ip = sourceIp;
            port = sourcePort;
            getFullDB = fullDB;
            DB = null;
            errorString = "";

            Thread thread = new Thread(DownloadDBThread);
            thread.Start();
            MainForm.mainForm.Enabled = false;
            MainForm.mainForm.panel2.Height -= 26;
            MainForm.mainForm.progressBar1.StartTimer(30, true);
            MainForm.mainForm.progressBar1.caption = progressBarCaption;
            while (DB == null && string.IsNullOrEmpty(errorString))
            {
                Application.DoEvents();
                // The worker calls StopTimer when it ends, and the bar may also stop during the
                // wait. Restarting it here with the caption keeps it running until the loop sees a
                // result.
                if (!MainForm.mainForm.progressBar1.TimerEnabled())
                {
                    MainForm.mainForm.progressBar1.StartTimer(30, true);
                    MainForm.mainForm.progressBar1.caption = progressBarCaption;
                }
            }

            return DB;
        }

        /// <summary>
        /// Fills DB or errorString, and either one ends the wait loop in DownloadDB. A null result
        /// takes the factory's error text as it is. An exception adds a prefix chosen by getFullDB.
        /// </summary>
        private static void DownloadDBThread()
        {
            errorString = "";
            var factory = new DatabaseFactory();
            try
            {
                DB = factory.DownloadFromPrinter(ip, port, getFullDB);
                if (DB == null)
                {
                    errorString = factory.GetError();
                }
            }
            catch (Exception)
            {
                if (getFullDB)
                    errorString = "Загрузка базы данных не удалась:\r\n" + factory.GetError();
                else
                    errorString = "Загрузка настроек не удалась:\r\n" + factory.GetError();
            }
            
            MainForm.mainForm.progressBar1.StopTimer();
        }

        /// <summary>
        /// Same result contract as DownloadDB, but with no thread of its own. It starts the
        /// transfer and polls GetSocketStatus on the calling thread until the status contains
        /// "Error:" or "Finish". The caption shows the caption text, a colon, and the current
        /// status.
        /// </summary>
        public static Database DownloadDBNew(string sourceIp, int sourcePort, bool fullDB, string progressBarCaption)
        {
            DB = null;

            MainForm.mainForm.Enabled = false;
            MainForm.mainForm.panel2.Height -= 26;
            MainForm.mainForm.progressBar1.StartTimer(30, true);
            
            MainForm.mainForm.progressBar1.caption = progressBarCaption;

            DatabaseFactory factory = new DatabaseFactory();
            factory.StartDownloadFromPrinter(sourceIp, sourcePort, fullDB);

            string socketStatus = factory.GetSocketStatus();

            // Statuses are matched as substrings, so any status text containing "Finish" or
            // "Error:" ends the wait.
            while (!socketStatus.Contains("Error:") && (!socketStatus.Contains("Finish")))
            {
                if (!MainForm.mainForm.progressBar1.TimerEnabled())
                    MainForm.mainForm.progressBar1.StartTimer(30, true);

                MainForm.mainForm.progressBar1.caption = progressBarCaption + ":" + socketStatus;
                socketStatus = factory.GetSocketStatus();
                Application.DoEvents();
            }
            // On error the "Error:" marker is removed from the factory's message and a prefix is
            // added, chosen by fullDB. DB stays null.
            if (socketStatus.Contains("Error:"))
            {
                if (fullDB) 
                    errorString = "Загрузка базы данных не удалась:\r\n" + factory.GetError().Replace("Error:","");
                else 
                    errorString = "Загрузка настроек не удалась:\r\n" + factory.GetError().Replace("Error:", "");
            }
            else if (socketStatus.Contains("Finish"))
            {
                // The database is fetched from the factory only after a finished status.
                DB = factory.GetDownloadDB();
            }

            MainForm.mainForm.progressBar1.StopTimer();

            return DB;
        }

        //Выгрузка базы данных

        public static void UploadDB(string sourceIp, int sourcePort, Database sourceDB, string progressBarCaption)
        {
            // Sends sourceDB and blocks, pumping messages, until the status contains OK, REBOOT or
            // Error:, or the progress timer stops. Unlike the download methods, it restores
            // panel2's height, re-enables the form, and reports the outcome itself.
            MainForm.mainForm.Enabled = false;
            MainForm.mainForm.panel2.Height -= 26;
            MainForm.mainForm.progressBar1.Value = 0;
            MainForm.mainForm.progressBar1.StopTimer();
            MainForm.mainForm.progressBar1.StartTimer(30, true);
            MainForm.mainForm.progressBar1.caption = progressBarCaption;
            Application.DoEvents();

            DatabaseFactory factory = new DatabaseFactory();

            factory.StartDeployToPrinter(sourceDB, sourceIp, sourcePort);

            string lastSocketStatus = "";
            
            // Each new status restarts the progress timer, and the loop ends as soon as
            // TimerEnabled() reports false.
            while (!factory.GetSocketStatus().Contains("OK") && (!factory.GetSocketStatus().Contains("REBOOT")) && (!factory.GetSocketStatus().Contains("Error:")) && MainForm.mainForm.progressBar1.TimerEnabled())
            {
                if (factory.GetSocketStatus() != lastSocketStatus)
                {
                    lastSocketStatus = factory.GetSocketStatus();
                    MainForm.mainForm.progressBar1.StopTimer();
                    MainForm.mainForm.progressBar1.StartTimer(30, true);
                    MainForm.mainForm.progressBar1.caption = progressBarCaption + " Статус: " + factory.GetSocketStatus();
                    Application.DoEvents();
                }
            }

            MainForm.mainForm.panel2.Height += 26;
            MainForm.mainForm.progressBar1.StopTimer();
            Application.DoEvents();
            // A status containing OK or REBOOT counts as success. Anything else, including a
            // stopped timer, shows factory.GetError().
            MessageBox.Show((factory.GetSocketStatus().Contains("OK") || factory.GetSocketStatus().Contains("REBOOT")) ? "Выгрузка прошла успешно" : factory.GetError());
            MainForm.mainForm.Enabled = true;
        }

        /// <summary>
        /// Returns the message left by the most recent failed download from either DownloadDB or
        /// DownloadDBNew.
        /// </summary>
        public static string GetError()
        {
            return errorString;
        }
    }
}
