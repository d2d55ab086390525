using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace ValroDor
{
    /// <summary>
    /// Шаблон этикетки (таблица TEMPLATES)
    /// </summary>
    public class Template : DatabaseRecord
    {
        public static readonly RequestBuilder.Field[] Fields = new RequestBuilder.Field[]
            {
                new RequestBuilder.Field { Name = "name", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "xml", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
                new RequestBuilder.Field { Name = "usb_port", NotNull = true, Type = RequestBuilder.DBType.INT, DefaultValue = "0" },
                new RequestBuilder.Field { Name = "ext_id", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "" },
            };

        public string Name { get; set; }
        public string Xml { get; set; }
        //USB-порт принтера шаблона, 0 - любой
        public int USBPort { get; set; }

        internal override void Add(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.AddRequest("TEMPLATES", Fields);
                command.Parameters.AddRange(SetTemplate());
                command.ExecuteNonQuery();
            }
        }

        internal override void Update(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.UpdateRequest("TEMPLATES", Fields);
                command.Parameters.AddRange(SetTemplate());
                command.ExecuteNonQuery();
            }
        }

        internal override void Delete(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "DELETE FROM TEMPLATES WHERE ext_id = @ext_id";
                command.Parameters.Add(new SqliteParameter("@ext_id", ExtId));
                command.ExecuteNonQuery();
            }
        }

        internal static Template[] SelectTemplates(SqliteConnection connection)
        {
            var result = new List<Template>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectRequest("TEMPLATES", Fields);
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result.Add(GetTemplate(reader));
                reader.Close();
            }
            return result.ToArray();
        }

        internal static Template SelectByExtId(SqliteConnection connection, string extId)
        {
            Template result = null;
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectByRequest("TEMPLATES", Fields, "ext_id");
                command.Parameters.Add(new SqliteParameter("@ext_id", extId));
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result = GetTemplate(reader);
                reader.Close();
            }
            return result;
        }

        internal static List<Template> SelectByName(SqliteConnection connection, string name)
        {
            var result = new List<Template>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectByRequest("TEMPLATES", Fields, "name");
                command.Parameters.Add(new SqliteParameter("@name", name));
                var reader = command.ExecuteReader();
                while (reader.Read())
                    result.Add(GetTemplate(reader));
                reader.Close();
            }
            return result;
        }

        private SqliteParameter[] SetTemplate()
        {
            return new SqliteParameter[]
                {
                    new SqliteParameter("@" + Fields[0].Name, Name),
                    new SqliteParameter("@" + Fields[1].Name, Xml),
                    new SqliteParameter("@" + Fields[2].Name, USBPort),
                    new SqliteParameter("@" + Fields[3].Name, ExtId)
                };
        }

        private static Template GetTemplate(SqliteDataReader reader)
        {
            var result = new Template();
            result.Name = reader[Fields[0].Name] as string;
            result.Xml = reader[Fields[1].Name] as string;
            result.USBPort = (int)reader[Fields[2].Name];
            result.ExtId = reader[Fields[3].Name] as string;
            return result;
        }
    }
}
