using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace ValroDor
{
    /// <summary>
    /// Пользователь (таблица USERS_ID)
    /// </summary>
    public class User : DatabaseRecord
    {
        public static readonly RequestBuilder.Field[] Fields = new RequestBuilder.Field[]
            {
                new RequestBuilder.Field { Name = "name", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "user_id", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "ext_id", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            };

        public string Name { get; set; }
        public string UserID { get; set; }

        internal override void Add(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.AddRequest("USERS_ID", Fields);
                command.Parameters.AddRange(SetUser());
                command.ExecuteNonQuery();
            }
        }

        internal override void Update(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.UpdateRequest("USERS_ID", Fields);
                command.Parameters.AddRange(SetUser());
                command.ExecuteNonQuery();
            }
        }

        internal override void Delete(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "DELETE FROM USERS_ID WHERE ext_id = @ext_id";
                command.Parameters.Add(new SqliteParameter("@ext_id", ExtId));
                command.ExecuteNonQuery();
            }
        }

        internal static User[] Select(SqliteConnection connection)
        {
            var result = new List<User>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectRequest("USERS_ID", Fields);
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result.Add(GetUser(reader));
                reader.Close();
            }
            return result.ToArray();
        }

        internal static User SelectByExtId(SqliteConnection connection, string extId)
        {
            User result = null;
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectByRequest("USERS_ID", Fields, "ext_id");
                command.Parameters.Add(new SqliteParameter("@ext_id", extId));
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result = GetUser(reader);
                reader.Close();
            }
            return result;
        }

        internal static User SelectByUserId(SqliteConnection connection, string userId)
        {
            User result = null;
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectByRequest("USERS_ID", Fields, "user_id");
                command.Parameters.Add(new SqliteParameter("@user_id", userId));
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result = GetUser(reader);
                reader.Close();
            }
            return result;
        }

        //Есть ли пользователь с таким кодом
        internal static bool UserIDChecker(SqliteConnection connection, string userId)
        {
            return SelectByUserId(connection, userId) != null;
        }

        private SqliteParameter[] SetUser()
        {
            return new SqliteParameter[]
                {
                    new SqliteParameter("@" + Fields[0].Name, Name),
                    new SqliteParameter("@" + Fields[1].Name, UserID),
                    new SqliteParameter("@" + Fields[2].Name, ExtId)
                };
        }

        private static User GetUser(SqliteDataReader reader)
        {
            var result = new User();
            result.Name = reader[Fields[0].Name] as string;
            result.UserID = reader[Fields[1].Name] as string;
            result.ExtId = reader[Fields[2].Name] as string;
            return result;
        }
    }
}
