/*
 * Keeps the display names and on/off flags of numbered user fields for several tables in one
 * USER_FIELD table. Table code and field number are packed into a text ext_id as
 * table*100+10+number. SetUserField encodes this scheme, GetUserField decodes it, and Update and
 * the selects match rows by it. AddDefault rebuilds fields 1–10 for tables 1 to 4.
 * CheckDB_1_4_5_TO_1_4_6_Version adds fields 11–30 for tables 3 and 4 when they are missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Data.Sqlite;

namespace ValroDor
{
	public class UserFieldDescription : DatabaseRecord
	{
		//ext_id поля = таблица*100+10+номер; поля журнала (DocHistory) хранятся под кодом 2, глобальные поля не хранятся здесь
		public enum Table { Document = 1, DocumentDetail, Item, Barcode, GlobalField, DocHistory = DocumentDetail, Operations = DocumentDetail, Product = Item, Barcodes = Barcode, ОписаниеПолейШтриходов = Barcode, Dictionary = GlobalField };
		public Table CurrentTable {get;set;}
		public int Number {get;set;}
		public string Name {get;set;}
		public bool Enable {get;set;}

		public static readonly RequestBuilder.Field[] Fields = new RequestBuilder.Field[]{
			new RequestBuilder.Field{Name = "name", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
			new RequestBuilder.Field{Name = "enable", NotNull = true, Type = RequestBuilder.DBType.BOOL, DefaultValue = "false"},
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
					command.CommandText = RequestBuilder.AddRequest("USER_FIELD",Fields);
					command.Parameters.AddRange(SetUserField());
					command.ExecuteNonQuery();
				}
				catch(Exception )
				{
					throw;
				}
			}
		}

		internal static void AddDefault(SqliteConnection connection)
		{
			using (var command = connection.CreateCommand())
			{
				try
				{
					using (var transaction = connection.BeginTransaction ())
					{
						command.CommandText = "DELETE FROM USER_FIELD" + Environment.NewLine + Environment.NewLine;
						command.ExecuteNonQuery ();
						command.CommandText = "";
						for (int i = 1; i < 5; i++) 
						{
							for (int k = 11, n = 1; n < k; n++) 
							{
								command.CommandText = "INSERT INTO USER_FIELD (name, enable, ext_id) VALUES(@name" + i.ToString () + n.ToString () + 
									", @enable" + i.ToString () + n.ToString () + ", @ext_id" + i.ToString () + n.ToString () + ")" + Environment.NewLine + Environment.NewLine;
								command.Parameters.AddRange (new SqliteParameter[] {new SqliteParameter("@"+Fields[0].Name + i.ToString () + n.ToString (),"Поле " + n.ToString ()),
									new SqliteParameter("@"+Fields[1].Name + i.ToString () + n.ToString (), false),
									new SqliteParameter("@"+Fields[2].Name + i.ToString () + n.ToString (),(i * 100 + 10 + n).ToString())
								});
								command.ExecuteNonQuery ();
							}
						}
						// Nothing is stored unless every insert succeeds. An exception leaves the
						// using block before Commit, so the transaction is disposed uncommitted
						// and rolled back.
						transaction.Commit ();
					}

				}
				catch(Exception )
				{
					throw;
				}
			}
		}
		#endregion

		#region Обновление

		/// <summary>
		/// Silently skips invalid numbers: below 1, above 30, or 11–30 for any table other than
		/// Item and Barcode. Example: Document field 12 returns without writing, while Barcode
		/// field 12 updates ext_id 422.
		/// </summary>
		internal override void Update(SqliteConnection connection)
		{
			if (Number > 30)
				return;
			if (Number > 10 && CurrentTable != Table.Item && CurrentTable != Table.Barcode)
				return;
			if (Number < 1)
				return;
			using (var command = connection.CreateCommand())
			{
				command.CommandText = RequestBuilder.UpdateRequest("USER_FIELD",Fields);
				command.Parameters.AddRange(SetUserField());
				command.ExecuteNonQuery();
			}
		}

		#endregion

		#region Удаление 

		/// <summary>
		/// Leaves USER_FIELD unchanged. Rows are only rebuilt through AddDefault.
		/// </summary>
		internal override void Delete(SqliteConnection connection)
		{
		}

		#endregion

		#endregion

		#region Методы получения данных

		internal static UserFieldDescription[] Select (SqliteConnection connection)
		{
			List<UserFieldDescription> userFieldDescriptions = new List<UserFieldDescription>();
			using (var command = connection.CreateCommand())
			{
				command.CommandText = RequestBuilder.SelectRequest("USER_FIELD",Fields);
				SqliteDataReader reader = command.ExecuteReader();
				while (reader.Read())
					userFieldDescriptions.Add(GetUserField(reader));	
				reader.Close();
				return userFieldDescriptions.ToArray();
			}
		}

		#endregion

		internal static UserFieldDescription SelectByTableAndNumber (SqliteConnection connection, Table table, int number)
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = RequestBuilder.SelectByRequest("USER_FIELD",Fields,"ext_id");
				// Encodes the key the same way SetUserField does: Item (3), number 5 gives "315".
				// Returns null when no row has that key.
				command.Parameters.Add(new SqliteParameter("@ext_id",((int)table*100+10+number).ToString()));
				SqliteDataReader reader = command.ExecuteReader();
				UserFieldDescription userFieldDescription = null;
				while (reader.Read())
					userFieldDescription = GetUserField(reader);	
				reader.Close();
				return userFieldDescription;
			}
		}

		/// <summary>
		/// Reads every row, then filters in memory. It keeps ext_ids whose value minus table*100
		/// lies strictly between 0 and 100, so Item (3) keeps 301–399, which covers its fields 1–30
		/// (311–340). A non-numeric ext_id makes Convert.ToInt32 throw.
		/// </summary>
		internal static UserFieldDescription [] SelectByTable (SqliteConnection connection, Table table)
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = RequestBuilder.SelectRequest("USER_FIELD", Fields);
				SqliteDataReader reader = command.ExecuteReader();
				var userFieldDescriptions = new List<UserFieldDescription>();
				while (reader.Read())
					userFieldDescriptions.Add(GetUserField(reader));	
				reader.Close();
				return userFieldDescriptions.FindAll((x)=>Convert.ToInt32(x.ExtId)-((int)table*100)>0 && Convert.ToInt32(x.ExtId) - ((int)table*100) < 100).ToArray();
			}
		}

		#region //Получение параметров

		static private UserFieldDescription GetUserField(SqliteDataReader reader)
		{
			var userFieldDescription = new UserFieldDescription{
				Name = reader[Fields[0].Name] as string,
				Enable = (bool)reader[Fields[1].Name],
				ExtId = reader[Fields[2].Name] as string };
			// Needs an ext_id of at least three characters. The first digit 2, 3 or 4 picks the
			// table, and anything else falls to Document, so a code-5 row reads back as Document.
			// Digits two and three minus 10 give Number, e.g. "440" decodes to Barcode, field 30.
			switch (Convert.ToInt32(userFieldDescription.ExtId.Substring(0,1)))
			{
			case 2: userFieldDescription.CurrentTable = Table.DocumentDetail; break;
			case 3: userFieldDescription.CurrentTable = Table.Item; break;
			case 4: userFieldDescription.CurrentTable = Table.Barcode; break;
			default: userFieldDescription.CurrentTable = Table.Document; break;
			}
			userFieldDescription.Number = Convert.ToInt32(userFieldDescription.ExtId.Substring(1,2))-10;
			return userFieldDescription;
		}

		#endregion

		#region //Установка параметров

		/// <summary>
		/// ext_id is rebuilt from CurrentTable and Number rather than taken from ExtId, so Update
		/// targets the row those two values encode. Example: Document field 3 gives "113".
		/// </summary>
		SqliteParameter [] SetUserField()
		{
			return new SqliteParameter []{new SqliteParameter("@" + Fields[0].Name,Name),
				new SqliteParameter("@" + Fields[1].Name,Enable),
				new SqliteParameter("@" + Fields[2].Name,((int)CurrentTable*100+10+Number).ToString())};
		}
		#endregion

		/// <summary>
		/// Uses ext_id '440' (Barcode field 30, the last row this method inserts) as the marker.
		/// When that row is absent, it inserts fields 11–30 for Item and Barcode, ext_id 321–340
		/// and 421–440, 40 rows in all, without a transaction.
		/// </summary>
		internal static void CheckDB_1_4_5_TO_1_4_6_Version(SqliteConnection connection)
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = "SELECT * From USER_FIELD Where ext_id='440'";
				SqliteDataReader reader = command.ExecuteReader();
				bool needUpdate = false;
				if (!reader.Read())
					needUpdate = true;
				reader.Close();
				if (needUpdate)
				{
					for (int i = 3; i < 5; i++) 
					{
						for (int n = 11; n < 31; n++) 
						{
							command.CommandText = "INSERT INTO USER_FIELD (name, enable, ext_id) VALUES(@name" + i.ToString () + n.ToString () + 
								", @enable" + i.ToString () + n.ToString () + ", @ext_id" + i.ToString () + n.ToString () + ")" + Environment.NewLine + Environment.NewLine;
							command.Parameters.AddRange (new SqliteParameter[] {new SqliteParameter("@"+Fields[0].Name + i.ToString () + n.ToString (),"Поле " + n.ToString ()),
								new SqliteParameter("@"+Fields[1].Name + i.ToString () + n.ToString (), false),
								new SqliteParameter("@"+Fields[2].Name + i.ToString () + n.ToString (),(i * 100 + 10 + n).ToString())
							});
							command.ExecuteNonQuery ();
						}
					}
				}
			}
		}
	}
}
