namespace ValroDor
{
	public class RequestBuilder
	{
		#region structs

		public enum DBType
		{
			BOOL,
			DOUBLE,
			INT,
			TEXT,
			DATETIME
		}

		public struct Field
		{
			public string Name;
			public DBType Type;
			public bool NotNull;
			public string DefaultValue;
		}

		#endregion

		/// <summary>
		/// Формирует строку для создания таблицы
		/// Table - Имя таблицы
		/// fields - массив данных таблицы
		/// string Result = "CREATE TABLE [" + Table.ToUpper() + "] ([pid] TEXT, [url_source] TEXT, [local_path] TEXT, CONSTRAINT [sqlite_autoindex_INFO_REQUEST_TABLE_1] PRIMARY KEY ([pid] COLLATE BINARY
		/// ASC));"
		/// </summary>
		public static string TableCreateRequest (string table, Field[] fields)
		{
			string result = "CREATE TABLE [" + table.ToUpper ()+"] (";
			foreach (Field field in fields)
			{
				result += " [" + field.Name + "] " + field.Type.ToString ();
				if (field.NotNull)
					result += " NOT NULL";
				if (!string.IsNullOrEmpty (field.DefaultValue))
					result += " DEFAULT " + field.DefaultValue.ToUpper ();
				result += ",";
			}

			result += "  CONSTRAINT [sqlite_autoindex_" + table.ToUpper () + "_1] PRIMARY KEY ([ext_id] COLLATE BINARY ASC));";
			return result;
		}

		/// <summary>
		/// Формирует строку для добавления записи в таблицу
		/// Table - Имя таблицы
		/// fields - массив данных таблицы
		/// string Result = "INSERT INTO INFO_REQUEST_TABLE (pid, url_source, local_path) VALUES(@pid, @url_source, @local_path)";
		/// </summary>
		public static string AddRequest (string table, Field[] fields)
		{
			string result = "INSERT INTO " + table.ToUpper () + " (";
			foreach (Field field in fields)
				result += field.Name + ", ";
			result = result.Substring (0, result.Length - 2) + ") VALUES(";
			foreach (Field field in fields)
				result += "@" + field.Name + ", ";
			result = result.Substring (0, result.Length - 2) + ")";
			return result;
		}

		/// <summary>
		/// Формирует строку для обновления записи в таблице
		/// Table - Имя таблицы
		/// fields - массив данных таблицы
		/// string Result = "UPDATE INFO_REQUEST_TABLE SET pid = @pid, url_source = @url_source, local_path = @local_path";
		/// </summary>
		public static string UpdateRequest (string table, Field[] fields)
		{
			string result = "UPDATE " + table.ToUpper () + " SET ";
			foreach (Field field in fields)
				result += field.Name + " = @" + field.Name + ", ";
			result = result.Substring (0, result.Length - 2) + " WHERE ext_id = @ext_id";
			return result;
		}

		/// <summary>
		/// Формирует строку для выборки записи из таблице
		/// Table - Имя таблицы
		/// fields - массив данных таблицы
		/// string Result = "SELECT pid, url_source, local_path FROM INFO_REQUEST_TABLE";
		/// </summary>
		public static string SelectRequest (string table, Field[] fields)
		{
			string result = "SELECT ";
			foreach (Field field in fields)
				result += field.Name + ", ";
			result = result.Substring (0, result.Length - 2) + " FROM " + table.ToUpper ();
			return result;
		}

		/// <summary>
		/// Формирует строку для выборки записи из таблице
		/// Table - Имя таблицы
		/// fields - массив данных таблицы
		/// selectedField - поле по которому осуществляется выборка
		/// string Result = "SELECT pid, url_source, local_path FROM INFO_REQUEST_TABLE WHERE pid = @pid";
		/// </summary>
		public static string SelectByRequest (string table, Field[] fields, string selectedField)
		{
			string result = "SELECT ";
			foreach (Field field in fields)
				result += field.Name + ", ";
			result = result.Substring (0, result.Length - 2) + " FROM " + table.ToUpper () +
				" WHERE " + selectedField + " = @" + selectedField;
			return result;
		}

		public static string ReplaceRequest (string tableFrom, string tableTo, Field[] fields)
		{
			string result = "REPLACE INTO " + tableTo + " (";
			foreach (Field field in fields)
				result += field.Name + ", ";
			result = result.Substring (0, result.Length - 2) + ") SELECT ";
			foreach (Field field in fields)
				result += field.Name + ", ";
			result = result.Substring (0, result.Length - 2) + " FROM " + tableFrom;
			return result;
		}

		/// <summary>
		/// Формирует строку для добавления из присоединённой базы SYNC записей, которых ещё нет в таблице
		/// string Result = "INSERT INTO DOCS (number, ext_id) SELECT number, ext_id FROM SYNC.DOCS WHERE ext_id NOT IN (SELECT ext_id FROM DOCS)";
		/// </summary>
		public static string InsertFromSyncBase (string table, Field[] fields)
		{
			string names = "";
			foreach (Field field in fields)
				names += field.Name + ", ";
			names = names.Substring (0, names.Length - 2);
			return "INSERT INTO " + table + " (" + names + ") SELECT " + names + " FROM SYNC." + table +
				" WHERE ext_id NOT IN (SELECT ext_id FROM " + table + ")";
		}
	}
}
