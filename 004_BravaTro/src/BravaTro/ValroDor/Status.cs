using System;
using Mono.Data.Sqlite;

namespace ValroDor
{
	public class Status
	{
		//first column must be "ID"
		public string ID {get;set;}
		//next - are other fields from database

		public string Version {get;set;}
		public string DocumentState {get;set;}
		public string DocumentDate {get;set;}
		public string DocumentUser {get;set;}
		public string LastBarcode {get;set;}
		public string LastPritTime {get;set;}
		public string ProtonName {get;set;}
		#region Constructor

		public Status ()
		{
		}

		#endregion
	}
}
