/*
 * Decides whether this machine is licensed by comparing a hash built from each network interface's
 * MAC address with the first 32 bytes of a license file.
 */
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Net.NetworkInformation;

namespace BravaTro
{
	public class License
	{
		/// <summary>
		/// Лицензия действительна, если файл лицензии содержит MD5-хэш mac адреса одного из сетевых интерфейсов, склеенного со строкой "BravaTro".
		/// </summary>
		public static bool Check()
		{
			bool flag = false;

			NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces ();

			// The loop does not stop on a match. Any one matching interface is enough for true.
			foreach (var item in interfaces)
			{
				string s = item.GetPhysicalAddress().ToString() + "BravaTro";

				using (MD5 md5 = MD5.Create())
				{
					// MD5 gives 16 bytes, each written as two lowercase hex digits, so hashString
					// is always 32 characters long and matches the 32-byte buffer.
					byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(s));
					string hashString = string.Empty;

					for (int i = 0; i < hashBytes.Length; i++)
					{
						hashString += hashBytes[i].ToString("x2");
					}

					if(File.Exists("/home/pi/apps/license"))
					{
						byte[] licenseArchive = new byte[32];

						using (FileStream fs = new FileStream("/home/pi/apps/license", FileMode.Open))
						{
							fs.Read (licenseArchive, 0, licenseArchive.Length);
						}

						// A file shorter than 32 bytes leaves zero bytes in the buffer. These
						// decode to NUL characters, which never match the hex string.
						if (hashString == Encoding.GetEncoding(1251).GetString(licenseArchive))
						{
							flag = true;
						}
					}
				}
			}

			return flag;
		}
	}
}
