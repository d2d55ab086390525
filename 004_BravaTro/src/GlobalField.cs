/*
 * Maps rows of the GLOBAL_FIELD SQLite table to GlobalField objects and back. The static Fields
 * array fixes the column list and its order. RequestBuilder turns that array into INSERT, UPDATE
 * and SELECT text, SetField binds properties to "@"-prefixed parameters by the same indexes, and
 * GetField reads a row back by them. Writes, deletes and lookups by id are keyed on ext_id, the
 * table's primary key. CreateGlobalFieldTable creates the table if it is absent and adds the
 * upload column to tables that lack it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Data.Sqlite;

namespace ValroDor
{
	public class GlobalField : DatabaseRecord
	{
		public string Name {get;set;}
		public string KeyInput {get;set;}
		public string Value {get;set;}
		public bool InputDocOpen {get;set;}
		public bool InputItemSet {get;set;}
		public bool Upload{ get; set; }

		/// <summary>
		/// Order matters here: SetField and GetField address these entries by index 0 to 6, so
		/// adding or reordering a column means changing both. ext_id is last and is the key for
		/// Update, Delete and SelectByExtId. The empty DefaultValue entries play no part in this
		/// class, since CreateGlobalFieldTable writes its own schema.
		/// </summary>
		public static readonly RequestBuilder.Field[] Fields = new RequestBuilder.Field[]{
			new RequestBuilder.Field{Name = "name", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
			new RequestBuilder.Field{Name = "key_input", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
			new RequestBuilder.Field{Name = "value", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
			new RequestBuilder.Field{Name = "input_doc_open", NotNull = false, Type = RequestBuilder.DBType.BOOL, DefaultValue = ""},
			new RequestBuilder.Field{Name = "input_item_set", NotNull = false, Type = RequestBuilder.DBType.BOOL, DefaultValue = ""},
			new RequestBuilder.Field{Name = "upload", NotNull = false, Type = RequestBuilder.DBType.BOOL, DefaultValue = ""},
			new RequestBuilder.Field{Name = "ext_id", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""}
		};


		#region Абстрактные методы

		#region Добавление

		internal override void Add(SqliteConnection connection)
		{
			using (var command = connection.CreateCommand())
			{
				try
				{
					// AddRequest yields INSERT INTO GLOBAL_FIELD (name, ..., ext_id) VALUES(@name,
					// ..., @ext_id). A duplicate ext_id violates the primary key, and that
					// exception is rethrown unchanged to the caller.
					command.CommandText = RequestBuilder.AddRequest("GLOBAL_FIELD", Fields);
					command.Parameters.AddRange(SetField());
					command.ExecuteNonQuery();
				}
				catch(Exception )
				{
					throw;
				}
			}
		}
		#endregion

		#region Обновление

		internal override void Update(SqliteConnection connection)
		{
			using (var command = connection.CreateCommand())
			{
				// The generated SET list also contains ext_id = @ext_id, and the WHERE clause uses
				// the same parameter, so the key itself never changes. When no row matches,
				// nothing is updated and no error is raised.
				command.CommandText = RequestBuilder.UpdateRequest("GLOBAL_FIELD",Fields);
				command.Parameters.AddRange(SetField());
				command.ExecuteNonQuery();
			}
		}
		#endregion
		#region Удаление 
		internal override void Delete (SqliteConnection connection)
		{
			try
			{
				using (var command = connection.CreateCommand())
				{
					command.CommandText = "DELETE FROM GLOBAL_FIELD WHERE ext_id = @ext_id";
					command.Parameters.Add(new SqliteParameter("@ext_id", ExtId));
					command.ExecuteNonQuery();
				}
			}
			catch (Exception )
			{
				throw;
			}
		}
		#endregion
		#endregion

		#region Методы получения данных
		static internal GlobalField [] Select(SqliteConnection connection)
		{
			List<GlobalField> globalFields = new List<GlobalField>();
			using (var command = connection.CreateCommand())
			{
				command.CommandText = RequestBuilder.SelectRequest("GLOBAL_FIELD", Fields);
				SqliteDataReader reader = command.ExecuteReader();
				while (reader.Read())
					globalFields.Add(GetField(reader));	
				reader.Close();
				return globalFields.ToArray();
			}
		}

		/// <summary>
		/// ext_id is the primary key, so at most one row matches. null is returned when none does.
		/// </summary>
		static internal GlobalField SelectByExtId(SqliteConnection connection, string ExtId)
		{
			GlobalField globalField = null;
			using (var command = connection.CreateCommand())
			{
				command.CommandText = RequestBuilder.SelectByRequest("GLOBAL_FIELD", Fields, "ext_id");
				command.Parameters.Add(new SqliteParameter("@ext_id", ExtId));
				SqliteDataReader reader = command.ExecuteReader();
				while (reader.Read())
					globalField = GetField(reader);	
				reader.Close();
			}
			return globalField;
		}

		/// <summary>
		/// key_input has no unique constraint in the schema below, so several rows may match. The
		/// loop overwrites the result on each row and returns the last one the reader yields, or
		/// null when none matches.
		/// </summary>
		static internal GlobalField SelectByKeyInput(SqliteConnection connection, string KeyInput)
		{
			GlobalField globalField = null;
			using (var command = connection.CreateCommand())
			{
				command.CommandText = RequestBuilder.SelectByRequest("GLOBAL_FIELD", Fields, "key_input");
				command.Parameters.Add(new SqliteParameter("@key_input", KeyInput));
				SqliteDataReader reader = command.ExecuteReader();
				while (reader.Read())
					globalField = GetField(reader);	
				reader.Close();
			}
			return globalField;
		}

		#endregion
		#region //Установка параметров
		SqliteParameter [] SetField()
		{
			return new SqliteParameter []{new SqliteParameter("@"+Fields[0].Name,Name),
				new SqliteParameter("@"+Fields[1].Name,KeyInput),
				new SqliteParameter("@"+Fields[2].Name,Value),
				new SqliteParameter("@"+Fields[3].Name,InputDocOpen),
				new SqliteParameter("@"+Fields[4].Name,InputItemSet),
				new SqliteParameter("@"+Fields[5].Name,Upload),
				new SqliteParameter("@"+Fields[6].Name,ExtId)
			};
		}
		#endregion
		#region //Получение параметров
		/// <summary>
		/// Text columns use as string, so a NULL becomes null. The three flags are cast directly,
		/// so a NULL in any of them would make the cast throw; CreateGlobalFieldTable declares them
		/// NOT NULL DEFAULT FALSE.
		/// </summary>
		static private GlobalField GetField(SqliteDataReader reader)
		{
			GlobalField globalField = new GlobalField();
			globalField.Name = reader[Fields[0].Name] as string;
			globalField.KeyInput = reader[Fields[1].Name] as string;
			globalField.Value = reader[Fields[2].Name] as string;
			globalField.InputDocOpen = (bool)reader[Fields[3].Name];
			globalField.InputItemSet = (bool)reader[Fields[4].Name];

			globalField.Upload = (bool)reader[Fields[5].Name];
			globalField.ExtId = reader[Fields[6].Name] as string;
			return globalField;
		}
		#endregion
		internal static void AddNewColumn (SqliteCommand cmd, string tableName, string columnName, string sqlCreateCommand)
		{
			cmd.CommandText = string.Format("PRAGMA table_info({0})", tableName);
			bool create = true;

			using (SqliteDataReader reader = cmd.ExecuteReader ()) {
				while (reader.Read()) {
					string theName = reader ["name"] as string;
					if (theName == columnName) {
						create = false;
						break;
					}
				}
			}
			if (create) {
				cmd.CommandText = sqlCreateCommand;
				cmd.ExecuteNonQuery ();
			}
		}

		internal static void CreateGlobalFieldTable (SqliteConnection connection)
		{ 
			using (var command = connection.CreateCommand ()) {
				// IF NOT EXISTS leaves an existing table untouched, including a table created
				// before the upload column existed. For that reason upload is checked and added
				// separately in the next step.
				command.CommandText = "CREATE TABLE IF NOT EXISTS GLOBAL_FIELD (name TEXT,key_input TEXT,value TEXT,input_doc_open BOOL NOT NULL DEFAULT FALSE,input_item_set BOOL NOT NULL DEFAULT FALSE,upload BOOL NOT NULL DEFAULT FALSE,ext_id TEXT NOT NULL,CONSTRAINT [sqlite_autoindex_GLOBAL_FIELD_1] PRIMARY KEY ([ext_id] COLLATE BINARY ASC));" + Environment.NewLine + Environment.NewLine;
				command.ExecuteNonQuery ();
				//new version
				AddNewColumn (command, "GLOBAL_FIELD", "upload", "ALTER TABLE GLOBAL_FIELD ADD COLUMN upload BOOL NOT NULL DEFAULT FALSE");
			}
		}
	}
}
