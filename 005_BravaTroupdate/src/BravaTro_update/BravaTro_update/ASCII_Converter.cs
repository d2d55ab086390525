using System;
using System.Text;

namespace RalneRo
{
	// Перевод байтов запроса в строку ASCII и обратно (так кодирует запросы NewControl)
	public static class ASCII_Converter
	{
		public static string BYTE2ASCII (byte[] bytes)
		{
			return Encoding.ASCII.GetString (bytes);
		}

		public static byte[] ASCII2BYTE (string str)
		{
			return Encoding.ASCII.GetBytes (str);
		}
	}
}
