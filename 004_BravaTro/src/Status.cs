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
		public string LastPrintTime {get;set;}
		public string ProtonName {get;set;}
		//адрес BravaTro в сети (в базу не входит)
		public string IP {get;set;}
		public int Port {get;set;}
		#region Constructor

		public Status ()
		{
		}

		#endregion

		//передача статуса BravaTro -> NewControl: поля от "ID" до "ProtonName" через 0x1C
		public string ToRawString ()
		{
			return String.Join (Convert.ToChar (0x1C).ToString (), new [] {ID, Version, DocumentState, DocumentDate, DocumentUser, LastBarcode, LastPrintTime, ProtonName});
		}

		public static Status Parse (string raw)
		{
			string[] fields = raw.Split (Convert.ToChar (0x1C));
			if (fields.Length != 8)
				return null;
			return new Status {ID = fields [0], Version = fields [1], DocumentState = fields [2], DocumentDate = fields [3],
				DocumentUser = fields [4], LastBarcode = fields [5], LastPrintTime = fields [6], ProtonName = fields [7]};
		}
	}
}
