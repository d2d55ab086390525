/*
 * Moves data between the live database (DatabaseAccess.Database) and a separate SQLite file
 * attached to the live connection under the name SYNC. The constructor picks one of three jobs and
 * runs it on a new thread. Upload merges the file at DB_path into the live tables, applies
 * settings, network, host-name and time-zone changes, processes deletions and then removes the
 * file. Download and DownloadSettings build a fresh file from the live tables and put its path in
 * result. Progress and outcome go through the static fields processing, result and answer, which
 * every instance shares, so a caller starts a job and polls processing until it turns false before
 * reading result.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using Mono.Data.Sqlite;
using ValroDor;
using System.Configuration;
using BravaTro.Utils.Logging;

namespace BravaTro
{
    public class Upload_download 
    {
        /// <summary>
        /// After Upload this is "OK", "REBOOT" or "ERROR:" plus the exception text. After Download
        /// or DownloadSettings it is the new file's path, or "Download error: " plus the exception
        /// text.
        /// </summary>
        public static string result;
        /// <summary>
        /// Holds only the latest progress line; each step overwrites it.
        /// </summary>
        public static string answer;
        /// <summary>
        /// The constructor sets this to true before the thread starts, and each job sets it back to
        /// false after it has set result.
        /// </summary>
        public static bool processing;

        /// <summary>
        /// The file that Upload attaches and afterwards deletes; the two download jobs ignore it
        /// and create their own file.
        /// </summary>
        public static string DB_path;

        /// <summary>
        /// Actions 1, 2 and 3 start Upload, Download and DownloadSettings. Any other value starts
        /// nothing and leaves processing as it was. The thread is not joined, so the constructor
        /// returns at once.
        /// </summary>
        public Upload_download(int action)
        {
            switch (action)
            {
                case 1: //upload
                    processing = true;
                    Thread t_upload = new Thread(new ThreadStart(Upload));
                    t_upload.Start();
                    break;
                case 2: //download
                    processing = true;
                    Thread t_download = new Thread(new ThreadStart(Download));
                    t_download.Start();
                    break;
                case 3: //download settings
                    processing = true;
                    Thread t_download_settings = new Thread(new ThreadStart(DownloadSettings));
                    t_download_settings.Start();
                    break; 
            }
        }

        /// <summary>
        /// tables, tableCodes and fields are parallel arrays: index i pairs a table with its
        /// obj_type in SYNC.DELETED_OBJECTS and with its column list for RequestBuilder, e.g. index
        /// 3 is ITEMS with obj_type 4. A table added to one array needs an entry at the same index
        /// in all three. Indexes 8 to 11 are the tables DownloadSettings copies.
        /// </summary>
        static readonly string[] tables = new string[] { "DOCS",        "DOC_HISTORY", "DOC_DETAILS",  "ITEMS",   "TEMPLATES", "ITEM_BARCODES", "USERS_ID",  "USER_FIELD",       "WEIGHTERS",  "SETTINGS",  "NETWORK_CONFIG", "GLOBAL_FIELD" };
        static readonly int[] tableCodes = new[]   { 5, 6, 9, 4, 3, 7, 8, 0, 10, 11, 12, 13 };
        static readonly List<RequestBuilder.Field[]> fields = new List<RequestBuilder.Field[]>()   {   Document.Fields, DocHistory.Fields,  DocDetail.Fields, Item.Fields, Template.Fields, Barcode.Fields, User.Fields, UserFieldDescription.Fields, Weighters.Fields, Setting.Fields, NetworkConfig.Fields, GlobalField.Fields };
        
        /// <summary>
        /// Steps run in a fixed order. Settings come from the file first. Then, inside one
        /// transaction, come the table replaces, the network config and the deletions. Host name
        /// and time zone follow the commit. The file is detached and deleted in finally whatever
        /// happened inside.
        /// </summary>
        public void Upload()
        {
            Global.logger.AddDebug("Upload START");
            result = "";
            answer = "";
            Database downloadDatabase;
            Setting[] sets;
            try
            {
                downloadDatabase = new DatabaseFactory().OpenFromFile(Upload_download.DB_path);
                sets = downloadDatabase.SelectSettings();
            }
            catch (Exception err)
            {
                result = "ERROR:" + err.ToString();
                Global.logger.AddErrorFormat("Upload Exception = {0}", result);
                processing = false;
                return;
            }
            bool hostName = false;
            bool timezone = false;
            // Each setting row goes to UpdateSettings before the transaction below starts, so a
            // later rollback does not cover those calls; only active rows also update
            // Global.setting. hostName and timezone remember whether those values changed, so the
            // system-level changes can follow the commit.
            foreach (Setting st in sets)
            {
                DatabaseAccess.Database.UpdateSettings(st);
                if (st.Active)
                {
                    if (Global.setting.HostName != st.HostName)
                        hostName = true;
                    Global.setting.HostName = st.HostName;
                    Global.setting.ProtonName = st.ProtonName;
                    if(Global.setting.TimeZone != st.TimeZone)
                    {
                        timezone = true;
                        Global.setting.TimeZone = st.TimeZone;
                    }
                }
            }
            // The file's own connection is closed before the same file is attached to the live
            // connection.
            downloadDatabase.Close();

            using (SqliteCommand cmd = DatabaseAccess.Database.Connection.CreateCommand())
            {
                cmd.CommandText = "ATTACH DATABASE @path as SYNC";
                cmd.Parameters.AddWithValue("@path", Upload_download.DB_path);
                try
                {                   
                    cmd.ExecuteNonQuery();
                    // Parameters are cleared so that @path is not bound to the later statements
                    // that reuse cmd.
                    cmd.Parameters.Clear();
                    // All table changes below share this transaction; if any statement throws, the
                    // using disposes it uncommitted and those changes are rolled back.
                    using (SqliteTransaction transaction = DatabaseAccess.Database.Connection.BeginTransaction())
                    {
                        try
                        {
                            // Live barcodes that share either ext_id or barcode text with any row
                            // in the file are removed first, so after the ITEM_BARCODES replace no
                            // older row keeps that ext_id or barcode.
                            cmd.CommandText = "DELETE FROM ITEM_BARCODES WHERE ext_id IN (SELECT ext_id FROM SYNC.ITEM_BARCODES)";
                            cmd.ExecuteNonQuery();
                            cmd.CommandText = "DELETE FROM ITEM_BARCODES WHERE barcode IN (SELECT barcode FROM SYNC.ITEM_BARCODES)";
                            cmd.ExecuteNonQuery();

                            int answReplaceZero = 0;
                            for (int i = 0; i < Upload_download.tables.Length; i++)
                            {
                                // These four tables are skipped here. SETTINGS went through
                                // UpdateSettings, GLOBAL_FIELD and NETWORK_CONFIG are handled
                                // below, and DOC_HISTORY from the file is not copied at all. The
                                // remaining eight tables are copied from SYNC into the live
                                // database.
                                if (Upload_download.tables[i].Contains("DOC_HISTORY")  || Upload_download.tables[i].Contains("SETTINGS") || Upload_download.tables[i].Contains("NETWORK_CONFIG") || Upload_download.tables[i].Contains("GLOBAL_FIELD"))
                                    continue;
                                cmd.CommandText = RequestBuilder.ReplaceRequest("SYNC." + Upload_download.tables[i], Upload_download.tables[i],  Upload_download.fields[i]);
                                answReplaceZero = cmd.ExecuteNonQuery();
                                // Substring drops the trailing \r\n before logging, e.g. "Upload
                                // ITEMS: 12\r\n" is logged as "Upload ITEMS: 12".
                                answer = "Upload " + Upload_download.tables[i] + ": " + answReplaceZero.ToString() + "\r\n";
                                Global.logger.AddDebug(answer.Substring(0, answer.Length - 2));
                            }
                                                       
                            // GLOBAL_FIELD is copied with a filter appended to the generated
                            // statement, so only file rows whose upload column is set are taken.
                            cmd.CommandText = RequestBuilder.ReplaceRequest("SYNC.GLOBAL_FIELD", "GLOBAL_FIELD", GlobalField.Fields);
                            cmd.CommandText += " Where upload";
                            answReplaceZero = cmd.ExecuteNonQuery();

                            cmd.CommandText = RequestBuilder.SelectRequest("SYNC.NETWORK_CONFIG", NetworkConfig.Fields);
                            List<NetworkConfig> dwnlConfigs = new List<NetworkConfig>();

                            // All file rows are read into a list, and the reader is closed before
                            // further commands run on cmd.
                            SqliteDataReader reader = cmd.ExecuteReader();
                            while (reader.Read())
                            {
                                dwnlConfigs.Add(NetworkConfig.GetNetworkConfig(reader));
                            }
                            reader.Close();
                            NetworkConfig[] configs = DatabaseAccess.Database.SelectNetworkConfigs();
                            // Only the first row on each side is compared, and only when both
                            // exist. IP fields are compared as text from IpToString and the others
                            // directly, and each differing field is copied onto the live row.
                            if (dwnlConfigs.Count > 0 && configs.Length > 0)
                            {
                                bool changed = false;
                                if (NetworkConfig.IpToString(dwnlConfigs[0].Broadcast) != NetworkConfig.IpToString(configs[0].Broadcast))
                                {
                                    configs[0].Broadcast = dwnlConfigs[0].Broadcast;
                                    changed = true;
                                }
                                if (configs[0].EthernetType != dwnlConfigs[0].EthernetType)
                                {
                                    configs[0].EthernetType = dwnlConfigs[0].EthernetType;
                                    changed = true;
                                }
                                if (NetworkConfig.IpToString(configs[0].GateWay) != NetworkConfig.IpToString(dwnlConfigs[0].GateWay))
                                {
                                    configs[0].GateWay = dwnlConfigs[0].GateWay;
                                    changed = true;
                                }
                                if (NetworkConfig.IpToString(configs[0].IpAddress) != NetworkConfig.IpToString(dwnlConfigs[0].IpAddress))
                                {
                                    configs[0].IpAddress = dwnlConfigs[0].IpAddress;
                                    changed = true;
                                }
                                if (NetworkConfig.IpToString(configs[0].Mask) != NetworkConfig.IpToString(dwnlConfigs[0].Mask))
                                {
                                    configs[0].Mask = dwnlConfigs[0].Mask;
                                    changed = true;
                                }
                                if (NetworkConfig.IpToString(configs[0].Network) != NetworkConfig.IpToString(dwnlConfigs[0].Network))
                                {
                                    configs[0].Network = dwnlConfigs[0].Network;
                                    changed = true;
                                }
                                if (configs[0].Pass != dwnlConfigs[0].Pass)
                                {
                                    configs[0].Pass = dwnlConfigs[0].Pass;
                                    changed = true;
                                }
                                if (configs[0].SSID != dwnlConfigs[0].SSID)
                                {
                                    configs[0].SSID = dwnlConfigs[0].SSID;
                                    changed = true;
                                }
                                if (configs[0].WLanType != dwnlConfigs[0].WLanType)
                                {
                                    configs[0].WLanType = dwnlConfigs[0].WLanType;
                                    changed = true;
                                }
                                // Any difference saves the live row, reapplies the network
                                // configuration through NetConfig.Config and sets result to
                                // REBOOT, which the later steps keep unless an exception occurs.
                                if (changed)
                                {
                                    DatabaseAccess.Database.UpdateNetworkConfig(configs[0]);
                                    NetConfig.Config();
                                    result = "REBOOT";
                                    answer = "Upload NETWORK_CONFIG: 1\r\n";
                                    Global.logger.AddDebug(answer.Substring(0, answer.Length - 2));
                                }
                            }
                            int reply_cnt;
                            // Deletions run after the replaces in the same transaction, so an
                            // object that is both present in the file and listed in
                            // DELETED_OBJECTS ends up deleted. Each table i drops rows whose
                            // ext_id is listed with obj_type tableCodes[i], e.g. ITEMS at index 3
                            // drops obj_type 4 entries.
                            for (int i = 0; i < Upload_download.tables.Length; i++)
                            {
                                cmd.CommandText = "DELETE FROM " + Upload_download.tables[i] + " WHERE ext_id IN (SELECT ext_id FROM SYNC.DELETED_OBJECTS WHERE obj_type = " + Upload_download.tableCodes[i].ToString() + ")";
                                reply_cnt = cmd.ExecuteNonQuery();
                                answer = "Delete " + Upload_download.tables[i] + ": " + reply_cnt.ToString() + " tableCodes=" + Upload_download.tableCodes[i].ToString() + "\r\n";
                                Global.logger.AddDebug(answer.Substring(0, answer.Length - 2));
                                // Templates and items also remove dependent rows. DOC_DETAILS is
                                // deleted first because it finds its rows through ITEM_BARCODES,
                                // and the next statement removes those rows from ITEM_BARCODES.
                                switch (Upload_download.tableCodes[i])
                                {
                                    case 3: //Delete Template
                                        cmd.CommandText = "DELETE FROM DOC_DETAILS WHERE barcode IN (SELECT barcode FROM ITEM_BARCODES WHERE id_template IN (SELECT ext_id FROM SYNC.DELETED_OBJECTS WHERE obj_type = 3))";
                                        reply_cnt = cmd.ExecuteNonQuery();
                                        answer = "Delete DOC_DETAILS: " + reply_cnt.ToString() + "\r\n";
                                        Global.logger.AddRecord(answer.Substring(0, answer.Length - 2), BravaTro.Utils.Logging.Severity.Info);

                                        cmd.CommandText = "DELETE FROM ITEM_BARCODES WHERE id_template IN (SELECT ext_id FROM SYNC.DELETED_OBJECTS WHERE obj_type = 3)";
                                        reply_cnt = cmd.ExecuteNonQuery();
                                        answer = "Delete ITEM_BARCODES: " + reply_cnt.ToString() + "\r\n";
                                        Global.logger.AddRecord(answer.Substring(0, answer.Length - 2), BravaTro.Utils.Logging.Severity.Info);                                        
                                        break;
                                    case 4: //Delete Item
                                        cmd.CommandText = "DELETE FROM DOC_DETAILS WHERE barcode IN (SELECT barcode FROM ITEM_BARCODES WHERE item_id IN (SELECT ext_id FROM SYNC.DELETED_OBJECTS WHERE obj_type = 4))";
                                        reply_cnt = cmd.ExecuteNonQuery();
                                        answer = "Delete DOC_DETAILS: " + reply_cnt.ToString() + "\r\n";
                                        Global.logger.AddDebug(answer.Substring(0, answer.Length - 2));
                                        cmd.CommandText = "DELETE FROM ITEM_BARCODES WHERE item_id IN (SELECT ext_id FROM SYNC.DELETED_OBJECTS WHERE obj_type = 4)";
                                        reply_cnt = cmd.ExecuteNonQuery();
                                        answer = "Delete ITEM_BARCODES: " + reply_cnt.ToString() + "\r\n";
                                        Global.logger.AddDebug(answer.Substring(0, answer.Length - 2));
                                        break;
                                    // Deleting a document also removes its history and detail
                                    // rows, matched by id_doc.
                                    case 5: //Delete Doc
                                        cmd.CommandText = "DELETE FROM DOC_HISTORY WHERE id_doc IN (SELECT ext_id FROM SYNC.DELETED_OBJECTS WHERE obj_type = 5)";
                                        reply_cnt = cmd.ExecuteNonQuery();
                                        answer = "Delete DOC_DETAILS: " + reply_cnt.ToString() + "\r\n";
                                        Global.logger.AddDebug(answer.Substring(0, answer.Length - 2));
                                        cmd.CommandText = "DELETE FROM DOC_DETAILS WHERE id_doc IN (SELECT ext_id FROM SYNC.DELETED_OBJECTS WHERE obj_type = 5)";
                                        reply_cnt = cmd.ExecuteNonQuery();
                                        answer = "Delete DOC_DETAILS: " + reply_cnt.ToString() + "\r\n";
                                        Global.logger.AddDebug(answer.Substring(0, answer.Length - 2));
                                        break;
                                }
                            }
                            Global.logger.AddDebug("Upload transaction.Commit()");
                            transaction.Commit();
                            // Host name and time zone are applied only after the commit succeeds,
                            // and each sets REBOOT only when the system call returns true.
                            if (hostName)
                                if (NetConfig.ChangeHostName(Global.setting.HostName))
                                {
                                    if (result != "REBOOT")
                                        result = "REBOOT";
                                }
                            Global.logger.AddDebugFormat("Changing time zone? {0}. To {1}", timezone, Global.setting.TimeZone);
                            if (timezone)
                                if (Global.SetTimeZone(Global.setting.TimeZone))
                                {
                                    result = "REBOOT";
                                    Global.logger.AddDebug("Timezone changed");
                                }
                            // result is still empty here unless a step set REBOOT.
                            if (result != "REBOOT")
                                result = "OK";
                            Global.logger.AddDebugFormat("Upload result = {0}", result);

                        }
                        catch (Exception err)
                        {
                            // A failure inside the transaction overwrites result with ERROR,
                            // including a REBOOT set earlier by the network step.
                            result = "ERROR:" + err.ToString();
                            Global.logger.AddErrorFormat("Upload Exception = {0}", result);
                        }
                    }
                }
                catch (Exception err)
                {
                    // Reached when ATTACH, BeginTransaction or the transaction's disposal throws.
                    result = "ERROR:" + err.ToString();
                    Global.logger.AddErrorFormat("Upload Exception = {0}", result);
                }
                finally
                {
                    // Runs after either outcome. Normally this is one pass: detach, then delete,
                    // after which the file no longer exists. If DETACH throws, for instance
                    // because ATTACH never succeeded, the loop ends and the file stays in place.
                    Global.logger.AddDebug("Upload finally");
                    while (File.Exists(Upload_download.DB_path))
                    {
                        Global.logger.AddDebugFormat("Upload START DETACH DATABASE SYNC DB_path = {0}", Upload_download.DB_path);
                        try
                        {
                            cmd.CommandText = string.Format("DETACH DATABASE SYNC");
                            cmd.ExecuteNonQuery();
                        }
                        catch(Exception excep)
                        {
                            Global.logger.AddErrorFormat("Upload Exception IN DETACH DATABASE SYNC ERROR: {0}", excep);
                            break;
                        }
                        Global.logger.AddDebugFormat("Upload END DETACH DATABASE SYNC DB_path = {0}", Upload_download.DB_path);
                        File.Delete(Upload_download.DB_path);
                        Console.WriteLine( "Delete file");
                        Global.logger.AddDebugFormat("Upload Delete file DB_path = {0}", Upload_download.DB_path);
                    }
                }
            }                
            // answer is cleared only after processing turns false, so a poller may briefly still
            // see the last progress line.
            processing = false;
            answer = "";
            Global.logger.AddDebug("Upload END");
        }
        /// <summary>
        /// Builds a new database file holding a copy of every table in tables and leaves its path
        /// in result. SETTINGS is first filled through AddSettings and then copied again by the
        /// loop. Unlike Upload, this job never uses DB_path.
        /// </summary>
        public void Download()
        {
            answer = "";
            Global.logger.AddDebug("Create Download database");
            answer = "Download Создание базы для передачи";
            var databaseFactory = new DatabaseFactory();
            var downloadDatabase = databaseFactory.CreateDatabase(false);

            foreach (var setLine in DatabaseAccess.Database.SelectSettings())
            {
                downloadDatabase.AddSettings(setLine);
            }
            downloadDatabase.Close();
            // The path is read from the connection string after closing. result holds it from here
            // on and is replaced by error text only if a later step fails, in which case the file
            // is deleted.
            result = new SqliteConnectionStringBuilder(downloadDatabase.Connection.ConnectionString).DataSource;

            try
            {
                using (SqliteCommand cmd = DatabaseAccess.Database.Connection.CreateCommand())
                {
                    cmd.CommandText = "ATTACH DATABASE @path as SYNC";
                    cmd.Parameters.AddWithValue("@path", result);
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                    using (SqliteTransaction transaction = DatabaseAccess.Database.Connection.BeginTransaction())
                    {
                        for (int i = 0; i < tables.Length; i++)
                        {
                            // ReplaceRequest gets its table arguments in the opposite order to
                            // Upload's, so rows flow from the live tables into the attached file.
                            cmd.CommandText = RequestBuilder.ReplaceRequest(tables[i], "SYNC." + tables[i],  fields[i]);
                            int count = cmd.ExecuteNonQuery();
                            answer = "Download " + tables[i] + ": " + count.ToString() + "\r\n";
                            Global.logger.AddDebugFormat("Download {0}: {1}", tables[i], count);
                        }
                        answer = "Download Сохранение передаваемой базы\r\n";
                        // Commit comes before DETACH. A failed DETACH deletes the file and
                        // replaces the path in result with error text.
                        transaction.Commit();

                        answer = "Download DETACH DATABASE SYNC\r\n";
                        try
                        {
                            cmd.CommandText = string.Format("DETACH DATABASE SYNC");
                            cmd.ExecuteNonQuery();
                        }
                        catch (System.Exception er)
                        {
                            File.Delete(result);
                            result = "Download error: " + er.ToString();
                            Global.logger.AddError(result);
                        }
                    }                    
                }
            }
            catch (System.Exception er)
            {
                // Any failure from ATTACH to commit lands here, after the using blocks have
                // disposed the transaction. A best-effort DETACH is tried with its own failure
                // ignored, then the file is deleted.
                try
                {
                    using (SqliteCommand cmd = DatabaseAccess.Database.Connection.CreateCommand())
                    {
                        cmd.CommandText = "DETACH DATABASE SYNC"; // SYNC остаётся присоединённой после ошибки в транзакции
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (System.Exception)
                {
                }
                File.Delete(result);
                result = "Download error: " + er.ToString();
                Global.logger.AddError(result);
            }

            // answer gets this text on success and failure alike; result is what tells them apart.
            answer = "Download База для передачи готова\r\n";
            processing = false;
        }
        /// <summary>
        /// Works like Download, but copies only the tables from index 8 on (WEIGHTERS, SETTINGS,
        /// NETWORK_CONFIG, GLOBAL_FIELD) and sets no final progress text.
        /// </summary>
        public void DownloadSettings()
        {
            answer = "";
            Global.logger.AddDebug("Create Download database");
            var databaseFactory = new DatabaseFactory();
            var downloadDatabase = databaseFactory.CreateDatabase(false);

            foreach (var setLine in DatabaseAccess.Database.SelectSettings())
            {
                downloadDatabase.AddSettings(setLine);
            }
            downloadDatabase.Close();
            result = new SqliteConnectionStringBuilder(downloadDatabase.Connection.ConnectionString).DataSource;

            try
            {
                using (SqliteCommand cmd = DatabaseAccess.Database.Connection.CreateCommand())
                {
                    cmd.CommandText = "ATTACH DATABASE @path as SYNC";
                    cmd.Parameters.AddWithValue("@path", result);
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                    using (SqliteTransaction transaction = DatabaseAccess.Database.Connection.BeginTransaction())
                    {
                        // Starting at 8 ties this method to the array order above; moving a table
                        // across index 8 changes what a settings download contains.
                        for (int i = 8; i < tables.Length; i++)
                        {
                            cmd.CommandText = RequestBuilder.ReplaceRequest(tables[i], "SYNC." + tables[i],  fields[i]);
                            int count = cmd.ExecuteNonQuery();
                            answer = "Download " + tables[i] + ": " + count.ToString() + "\r\n";
                            Global.logger.AddDebugFormat("Download {0}: {1}", tables[i], count);
                        }
                        transaction.Commit();
                        try
                        {
                            cmd.CommandText = string.Format("DETACH DATABASE SYNC");
                            cmd.ExecuteNonQuery();
                        }
                        catch (System.Exception er)
                        {
                            File.Delete(result);
                            result = "Download error: " + er.ToString();
                            Global.logger.AddError(result);
                        }
                    }
                }
            }
            catch (System.Exception er)
            {
                try
                {
                    using (SqliteCommand cmd = DatabaseAccess.Database.Connection.CreateCommand())
                    {
                        cmd.CommandText = "DETACH DATABASE SYNC"; // SYNC остаётся присоединённой после ошибки в транзакции
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (System.Exception)
                {
                }
                // As in Download, the file is removed and result carries the error text.
                File.Delete(result);
                result = "Download error: " + er.ToString();
                Global.logger.AddError(result);
            }
            processing = false;

        } 
    }
}
