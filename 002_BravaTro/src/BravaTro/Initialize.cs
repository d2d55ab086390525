/*
 * Prepares the program at startup: it resets the shared Global state, then makes sure
 * DatabaseAccess.Database points at a usable SQLite database file. An existing file is checked
 * first. A file that fails the check is deleted and rebuilt empty, settings and network config are
 * copied in from a backup file if one exists, and a reboot is launched. A missing file is simply
 * created. Start returns false only when creating or opening the database throws.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using ValroDor;
using BravaTro;

namespace BravaTro
{
	public class Initialize
	{
		/// <summary>
		/// Builds a fresh database through the factory, saves it to the given path, closes that
		/// instance and reopens it from the file, so the shared Database ends up backed by the
		/// file. On any exception it shows an error, logs it and returns false.
		/// </summary>
		private static bool CreateDataBase(string DatabaseFileName)
		{
			try
			{
				DatabaseFactory tmpDatabaseFactory = new DatabaseFactory ();

				DatabaseAccess.Database = tmpDatabaseFactory.CreateDatabase(true);
				tmpDatabaseFactory.SaveToFile(DatabaseAccess.Database, DatabaseFileName);
				DatabaseAccess.Database.Close();
				DatabaseAccess.Database = tmpDatabaseFactory.OpenFromFile(DatabaseFileName);

				// Gives all users read and write access to the new file. Quotes are stripped from
				// the name because it is wrapped in quotes inside the command.
				Process.Start("sudo", String.Format("chmod a+r+w \"{0}\"", DatabaseFileName.Replace("\"", "")));

				return true;
			}
			catch(Exception ex)
			{
				DisplayTypes.ShowError("Ошибка создания базы данных", true);
				Global.logger.AddErrorFormat("Main database error: {0}", ex);

				return false;
			}
		}

		public static bool Start()
		{
			//инициализация

			Global.document = null;
			Global.singleItem = null;
			Global.singleTemplate = null;
			Global.singleDocHistoryRecord = null;
			Global.packetDocHistoryRecord = null;
			Global.docHistoryRecords = new List<DocHistory>();
			Global.state.DocDetail = false;
			Global.state.Document = false;
			Global.state.Packet = false;
			Global.state.Stable = false;
			Global.state.Parse = false;
			Global.MainBarcodeRequest = true;
			Global.TotalCount = 0;
			//инициализация

			//чтение базы данных

			if (File.Exists("/home/pi/sw_database.sqlite") == true)
			{
				string errorStr = "";

				// A failed check means the file is treated as corrupt. errorStr then holds the
				// check's description, which goes into the log entry written after the rebuild.
				if (new DatabaseFactory().CheckTheDataBase("/home/pi/sw_database.sqlite", out errorStr) == false)
				{
					File.Delete("/home/pi/sw_database.sqlite");

					if (CreateDataBase("/home/pi/sw_database.sqlite") == false)
					{
						return false;
					}

					errorStr = String.Format("Error, database is corrupted: {0}. Restoring to default.", errorStr);
					Global.logger.AddRecord(errorStr, BravaTro.Utils.Logging.Severity.Error);


					if (File.Exists("/home/pi/settingsBackup.sqlite") == true)
					{
						Database backupSettingsDatabase = new DatabaseFactory().OpenFromFile("/home/pi/settingsBackup.sqlite");

						ValroDor.Setting[] backupSettings = backupSettingsDatabase.SelectSettings();

						for (int i = 0; i < backupSettings.Length; ++i)
						{
							DatabaseAccess.Database.AddSettings(backupSettings[i]);
						}

						NetworkConfig[] backupNetworkConfig = backupSettingsDatabase.SelectNetworkConfigs();

						// Only the first backup network config is applied, and NetConfig.Config
						// runs after it is stored.
						DatabaseAccess.Database.UpdateNetworkConfig(backupNetworkConfig[0]);

						NetConfig.Config();

						// The reboot is started without waiting, and Start returns true right
						// away.
						Process.Start("sh", String.Format("-c \"sudo {0}\"", "reboot"));
					}

					// This path returns without the document state pass below, whether or not a
					// backup was found.
					return true;
				}

				try
				{
					DatabaseAccess.Database = new DatabaseFactory().OpenFromFile("/home/pi/sw_database.sqlite");

					Document[] docs = DatabaseAccess.Database.SelectDocuments();

					// Every stored document whose State is not 1 is set to 1 and saved. Records
					// already at 1 are not rewritten.
					for (int i = 0; i < docs.Length; ++i)
					{
						if (docs[i].State != 1)
						{
							docs[i].State = 1;
							DatabaseAccess.Database.UpdateDocument(docs[i]);
						}
					}
				}
				catch(Exception ex)
				{
					DisplayTypes.ShowError("Ошибка чтения базы данных", true);
					Global.logger.AddError("Main database error:" + ex.ToString());
					return false;
				}
			}
			else
			{
				return CreateDataBase("/home/pi/sw_database.sqlite");
			}
			//чтение базы данных

			return true;
		}
	}
}
