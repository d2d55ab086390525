/*
 * Stores network settings as rows of the NETWORK_CONFIG table: addressing mode, IPv4 addresses,
 * wireless SSID, pass and type. Addresses are held in memory as four-byte arrays but stored in the
 * database as dotted text. SetNetworkConfig converts them with IpToString on write, and
 * GetNetworkConfig converts them back with StringToIp on read. Column names and order come from
 * Fields, which RequestBuilder turns into SQL and both mapping methods index by position. Updates
 * and deletes locate the row by ext_id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace ValroDor
{
	public class NetworkConfig : DatabaseRecord
    {
        public string EthernetType {get;set;}
        public byte[] IpAddress {get;set;}
        public byte[] Mask {get;set;}
        public byte[] Network {get;set;}
        public byte[] Broadcast {get;set;}
        public byte[] GateWay {get;set;}
        public string SSID {get;set;}
        public string Pass {get;set;}
        public string WLanType {get;set;}

		/// <summary>
		/// SetNetworkConfig and GetNetworkConfig rely on positions 0 to 9. The second column is
		/// spelled ip_adress, and that spelling goes into every generated statement, so it has to
		/// match the table's actual column name.
		/// </summary>
		public static readonly RequestBuilder.Field[] Fields = new RequestBuilder.Field[]{
			new RequestBuilder.Field{Name = "ethernet_type", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = "DHCP"},
			new RequestBuilder.Field{Name = "ip_adress", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
			new RequestBuilder.Field{Name = "mask", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
			new RequestBuilder.Field{Name = "network", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
			new RequestBuilder.Field{Name = "broadcast", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
			new RequestBuilder.Field{Name = "gateway", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
			new RequestBuilder.Field{Name = "ssid", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
			new RequestBuilder.Field{Name = "pass", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
			new RequestBuilder.Field{Name = "wlan_type", NotNull = false, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""},
			new RequestBuilder.Field{Name = "ext_id", NotNull = true, Type = RequestBuilder.DBType.TEXT, DefaultValue = ""}
		};

        #region Абстрактные методы

		#region Добавление

		internal override void Add(SqliteConnection connection)
		{
			try
			{
				using (SqliteCommand command = connection.CreateCommand())
				{
					// Any exception from the insert is rethrown unchanged.
					command.CommandText = RequestBuilder.AddRequest("NETWORK_CONFIG",Fields);
					command.Parameters.AddRange(SetNetworkConfig());
					command.ExecuteNonQuery();
				}
			}
			catch(Exception )
			{
				throw;
			}
		}
		#endregion

		#region Обновление

		internal override void Update(SqliteConnection connection)
		{
			using (SqliteCommand command = connection.CreateCommand())
			{
				// ext_id appears both in the SET list and as the WHERE filter, bound to a single
				// parameter, so the row's key stays as it is. A missing row means zero rows
				// change.
				command.CommandText = RequestBuilder.UpdateRequest("NETWORK_CONFIG",Fields);
				command.Parameters.AddRange(SetNetworkConfig());
				command.ExecuteNonQuery();
			}
		}
		#endregion
		#region Удаление 
		internal override void Delete(SqliteConnection connection)
		{
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = "DELETE FROM NETWORK_CONFIG WHERE ext_id = @ext_id";
				command.Parameters.Add (new SqliteParameter("@ext_id", ExtId));
				command.ExecuteNonQuery();
			}
		}
		#endregion
		#endregion
		
        #region Методы получения данных

        /// <summary>
        /// Returns every row in whatever order SQLite yields. An empty table gives an empty array,
        /// not null.
        /// </summary>
        static internal NetworkConfig [] SelectNetworkConfigs(SqliteConnection connection)
        {
            List<NetworkConfig> networkConfigList = new List<NetworkConfig>();

            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = RequestBuilder.SelectRequest("NETWORK_CONFIG",Fields);
                SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                    networkConfigList.Add(GetNetworkConfig(reader));	
                reader.Close();
            }
            return networkConfigList.ToArray();
        }
        #endregion

		#region //Установка параметров

		/// <summary>
		/// A null or wrong-length address array becomes a null parameter, so the stored column is
		/// NULL. On the next read StringToIp turns that NULL into {0,0,0,0}, so an unset address
		/// does not come back as null.
		/// </summary>
		SqliteParameter [] SetNetworkConfig()
		{
			return new SqliteParameter []{new SqliteParameter("@"+Fields[0].Name,EthernetType),
				new SqliteParameter("@"+Fields[1].Name,IpToString(IpAddress)),
				new SqliteParameter("@"+Fields[2].Name,IpToString(Mask)),
				new SqliteParameter("@"+Fields[3].Name,IpToString(Network)),
				new SqliteParameter("@"+Fields[4].Name,IpToString(Broadcast)),
				new SqliteParameter("@"+Fields[5].Name,IpToString(GateWay)),
				new SqliteParameter("@"+Fields[6].Name,SSID),
				new SqliteParameter("@"+Fields[7].Name,Pass),
				new SqliteParameter("@"+Fields[8].Name,WLanType),
				new SqliteParameter("@"+Fields[9].Name,ExtId)
			};
		}

		#endregion
		#region //Получение параметров

        /// <summary>
        /// NULL text columns come back as null strings, while the five address columns always come
        /// back as four-byte arrays.
        /// </summary>
        static public NetworkConfig GetNetworkConfig(SqliteDataReader reader)
        {
            NetworkConfig networkConfig = new NetworkConfig();
            networkConfig.EthernetType = reader[Fields[0].Name] as string;
            networkConfig.IpAddress = StringToIp(reader[Fields[1].Name] as string);
            networkConfig.Mask = StringToIp(reader[Fields[2].Name] as string);
            networkConfig.Network = StringToIp(reader[Fields[3].Name] as string);
            networkConfig.Broadcast = StringToIp(reader[Fields[4].Name] as string);
            networkConfig.GateWay = StringToIp(reader[Fields[5].Name] as string);
            networkConfig.SSID = reader[Fields[6].Name] as string;
            networkConfig.Pass = reader[Fields[7].Name] as string;
            networkConfig.WLanType = reader[Fields[8].Name] as string;
            networkConfig.ExtId = reader[Fields[9].Name] as string;

            return networkConfig;
        }


		
		#endregion

		#region Convert Functions
        
        static public string IpToString(byte[] IP)
        {
            if(IP==null)
                return null;
            if(IP.Length!=4)
                return null;
            return (IP[0]).ToString()+"."+(IP[1]).ToString()+"."+(IP[2]).ToString()+"."+(IP[3]).ToString();
        }
        static public byte[] StringToIp(string IP)
        {
            if(!string.IsNullOrEmpty(IP))
            {
                string[] bytes = IP.Split('.');
                if(bytes.Length==4)
                {
                    try
                    {
                        return new byte[4]{   System.Convert.ToByte(bytes[0]),
                            System.Convert.ToByte(bytes[1]),
                            System.Convert.ToByte(bytes[2]),
                            System.Convert.ToByte(bytes[3])
                        };
                    }
                    catch(Exception )
                    {
                        return new byte[4]{0,0,0,0};
                    }
                }
            }
            return new byte[4]{0,0,0,0};
        }
		#endregion
	}
}
