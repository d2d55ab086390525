/*
 * Writes the Linux network settings from the first stored NetworkConfig and shows the current
 * addresses on the display. Config picks a path by whether /dev/ttyS0 exists. ConfigPi3 edits a
 * five-line block at the end of /etc/dhcpcd.conf, while ConfigPi2 rewrites
 * /etc/network/interfaces, and on either path a wpa_supplicant file is written when an SSID is
 * set. ClearStaticIP removes static settings, resets the stored config to DHCP and reboots, and
 * ChangeHostName rewrites the hostname files. Apart from that reboot and the hostname script,
 * these methods only write files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using ValroDor;

namespace BravaTro
{
	public class NetConfig
	{
		private static bool TestIP(string Value)
		{
			string[] parts = Value.Split(new char[]
			{
				'.'
			});
			if (parts.Length == 4)
			{
				bool result;
				try
				{
					for (int i = 0; i < 4; i++)
					{
						Convert.ToByte(parts[i]);
					}
					result = true;
				}
				catch
				{
					result = false;
				}
				return result;
			}
			return false;
		}

		/// <summary>
		/// Reads only the first four bytes, so the array needs at least four.
		/// </summary>
		private static string IpToString(byte[] IP)
		{
			return string.Concat(new string[]
			{
				IP[0].ToString(),
				".",
				IP[1].ToString(),
				".",
				IP[2].ToString(),
				".",
				IP[3].ToString()
			});
		}

		private static void ConfigPi2()
		{
			NetworkConfig[] configs = DatabaseAccess.Database.SelectNetworkConfigs();
			// With no stored config, or a type other than "STATIC IP" in any case, the DHCP file
			// below is written instead.
			if (configs.Length != 0)
			{
				NetworkConfig config = configs[0];
				Console.Write(config.EthernetType);
				if (config.EthernetType.ToUpper() == "STATIC IP")
				{
					using (StreamWriter streamWriter = new StreamWriter("/etc/network/interfaces"))
					{
						streamWriter.WriteLine("auto wlan0");
						streamWriter.WriteLine("");
						streamWriter.WriteLine("iface lo inet loopback");
						streamWriter.WriteLine("");
						streamWriter.WriteLine("iface eth0 inet static");
						streamWriter.WriteLine("address " + NetConfig.IpToString(config.IpAddress));
						streamWriter.WriteLine("netmask " + NetConfig.IpToString(config.Mask));
						streamWriter.WriteLine("network " + NetConfig.IpToString(config.Network));
						streamWriter.WriteLine("broadcast " + NetConfig.IpToString(config.Broadcast));
						streamWriter.WriteLine("gateway " + NetConfig.IpToString(config.GateWay));
						streamWriter.WriteLine("");
						streamWriter.WriteLine("allow-hotplug wlan0");
						streamWriter.WriteLine("iface wlan0 inet dhcp");
						streamWriter.WriteLine("wpa-conf /etc/wpa_supplicant/wpa_supplicant.conf");
						streamWriter.WriteLine("iface default inet dhcp");
						// Returning inside the using block still disposes the writer, so the file
						// is flushed and closed.
						return;
					}
				}
			}
			using (StreamWriter streamWriter2 = new StreamWriter("/etc/network/interfaces"))
			{
				streamWriter2.WriteLine("auto wlan0");
				streamWriter2.WriteLine("");
				streamWriter2.WriteLine("iface lo inet loopback");
				streamWriter2.WriteLine("");
				streamWriter2.WriteLine("iface eth0 inet dhcp");
				streamWriter2.WriteLine("");
				streamWriter2.WriteLine("allow-hotplug wlan0");
				streamWriter2.WriteLine("iface wlan0 inet dhcp");
				streamWriter2.WriteLine("wpa-conf /etc/wpa_supplicant/wpa_supplicant.conf");
				streamWriter2.WriteLine("iface default inet dhcp");
			}
		}

		private static void ConfigPi3()
		{
			string[] allLines = File.ReadAllLines("/etc/dhcpcd.conf");
			NetworkConfig[] configs = DatabaseAccess.Database.SelectNetworkConfigs();
			if (configs.Length != 0)
			{
				NetworkConfig networkConfig = configs[0];
				if (networkConfig.EthernetType.ToUpper() == "STATIC IP")
				{
					int prefix = 0; //длина префикса сети по маске из настроек
					foreach (byte b in networkConfig.Mask)
					{
						prefix += Convert.ToString(b, 2).Replace("0", "").Length;
					}
					// The static block is taken to be the last five lines: interface, blank,
					// ip_address, routers and domain_name_servers. If that block is present, it is
					// overwritten in place; the file needs at least five lines.
					if (allLines[allLines.Length - 5].Contains("interface eth0") || allLines[allLines.Length - 5].Contains("interface wlan0"))
					{
						if (string.IsNullOrEmpty(networkConfig.SSID))
						{
							// A stored SSID selects the wireless interface; without one, the wired
							// interface is used.
							allLines[allLines.Length - 5] = "interface eth0";
						}
						else
						{
							allLines[allLines.Length - 5] = "interface wlan0";
						}
						allLines[allLines.Length - 3] = "static ip_address=" + NetConfig.IpToString(networkConfig.IpAddress) + "/" + prefix;
						allLines[allLines.Length - 2] = "static routers=" + NetConfig.IpToString(networkConfig.GateWay);
						// The gateway also serves as the DNS server.
						allLines[allLines.Length - 1] = "static domain_name_servers=" + NetConfig.IpToString(networkConfig.GateWay);
						File.WriteAllLines("/etc/dhcpcd.conf", allLines);
						return;
					}
					// When no block exists yet, the same five lines are appended in the same
					// order.
					System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
					list.AddRange(allLines);
					if (string.IsNullOrEmpty(networkConfig.SSID))
					{
						list.Add("interface eth0");
					}
					else
					{
						list.Add("interface wlan0");
					}
					list.Add("");
					list.Add("static ip_address=" + NetConfig.IpToString(networkConfig.IpAddress) + "/" + prefix);
					list.Add("static routers=" + NetConfig.IpToString(networkConfig.GateWay));
					list.Add("static domain_name_servers=" + NetConfig.IpToString(networkConfig.GateWay));
					File.WriteAllLines("/etc/dhcpcd.conf", list.ToArray());
					return;
				}
			}
			// For a non-static config, the trailing five-line block, if found, is cut off, leaving
			// plain DHCP.
			if (allLines[allLines.Length - 5].Contains("interface eth0") || allLines[allLines.Length - 5].Contains("interface wlan0"))
			{
				string[] dhcpLines = new string[allLines.Length - 5];
				System.Array.Copy(allLines, 0, dhcpLines, 0, allLines.Length - 5);
				File.WriteAllLines("/etc/dhcpcd.conf", dhcpLines);
			}
			string interfaces = File.ReadAllText("/etc/network/interfaces");
			if (interfaces.Contains("auto wlan0"))
			{
				interfaces = interfaces.Replace("auto wlan0", "allow-hotplug wlan0");
				File.WriteAllText("/etc/network/interfaces", interfaces);
			}
		}

		private static byte[] stringToIp(string ip)
		{
			System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
			string[] parts = ip.Split(new char[]
			{
				'.'
			});
			for (int i = 0; i < parts.Length; i++)
			{
				string s = parts[i];
				byte b;
				if (byte.TryParse(s, out b))
				{
					bytes.Add(b);
				}
				else
				{
					bytes.Add(0);
				}
			}
			return bytes.ToArray();
		}

		public static void ClearStaticIP()
		{
			// The version string decides between cutting the dhcpcd.conf block and rewriting the
			// interfaces file for DHCP.
			if (Global.Version.Contains(".pi3"))
			{
				string[] allLines = File.ReadAllLines("/etc/dhcpcd.conf");
				if (allLines[allLines.Length - 5].Contains("interface eth0") || allLines[allLines.Length - 5].Contains("interface wlan0"))
				{
					string[] dhcpLines = new string[allLines.Length - 5];
					System.Array.Copy(allLines, 0, dhcpLines, 0, allLines.Length - 5);
					File.WriteAllLines("/etc/dhcpcd.conf", dhcpLines);
				}
			}
			else
			{
				using (StreamWriter streamWriter2 = new StreamWriter("/etc/network/interfaces"))
				{
					streamWriter2.WriteLine("auto wlan0");
					streamWriter2.WriteLine("");
					streamWriter2.WriteLine("iface lo inet loopback");
					streamWriter2.WriteLine("");
					streamWriter2.WriteLine("iface eth0 inet dhcp");
					streamWriter2.WriteLine("");
					streamWriter2.WriteLine("allow-hotplug wlan0");
					streamWriter2.WriteLine("iface wlan0 inet dhcp");
					streamWriter2.WriteLine("wpa-conf /etc/wpa_supplicant/wpa_supplicant.conf");
					streamWriter2.WriteLine("iface default inet dhcp");
				}
			}
			// The stored config is reset as well, so a later Config call writes DHCP settings.
			NetworkConfig[] configs = DatabaseAccess.Database.SelectNetworkConfigs();
			if (configs.Length != 0)
			{
				configs[0].Broadcast = NetConfig.stringToIp("0.0.0.255");
				configs[0].EthernetType = "DHCP";
				configs[0].GateWay = NetConfig.stringToIp("0.0.0.0");
				configs[0].IpAddress = NetConfig.stringToIp("0.0.0.0");
				configs[0].Mask = NetConfig.stringToIp("0.0.0.0");
				configs[0].Network = NetConfig.stringToIp("0.0.0.0");
				configs[0].Pass = "";
				configs[0].SSID = "";
				configs[0].WLanType = "";
				DatabaseAccess.Database.UpdateNetworkConfig(configs[0]);
			}
			// Reboots through sh with sudo so the rewritten files are applied.
			Process.Start("sh", string.Format("-c \"sudo {0}\"", "reboot"));
		}

		public static bool ChangeHostName(string HostName)
		{
			// Keeps only ASCII letters, digits and hyphens, so "line_2 a" becomes "line2a". When
			// none remain, nothing is written and false is returned.
			string validName = "";
			for (int i = 0; i < HostName.Length; i++)
			{
				char c = HostName[i];
				if (c == '-' || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9'))
				{
					validName += c.ToString();
				}
			}
			if (string.IsNullOrEmpty(validName))
			{
				return false;
			}
			string[] hosts = File.ReadAllLines("/etc/hosts");
			for (int j = 0; j < hosts.Length; j++)
			{
				if (hosts[j].Contains("127.0.1.1"))
				{
					hosts[j] = "127.0.1.1 " + validName;
				}
			}
			
			File.WriteAllLines("/etc/hosts", hosts);
			string[] contents = new string[]
			{
				validName
			};
			File.WriteAllLines("/etc/hostname", contents);
			// Runs the hostname script and waits at most 2000 ms; a slower script keeps running
			// after the method returns.
			Process.Start("sh", string.Format("-c \"sudo {0}\"", "/etc/init.d/hostname.sh")).WaitForExit(2000);
			Global.logger.AddInfoFormat("Changing host name to \"{0}\"", Global.setting.ProtonName);
			return true;
		}

		public static void Config()
		{
			if (File.Exists("/dev/ttyS0"))
			{
				NetConfig.ConfigPi3();
			}
			else
			{
				NetConfig.ConfigPi2();
			}
			NetworkConfig[] configs = DatabaseAccess.Database.SelectNetworkConfigs();
			if (configs.Length != 0)
			{
				NetworkConfig networkConfig = configs[0];
				// The wireless file is written only when an SSID is set; otherwise it is left
				// untouched.
				if (!string.IsNullOrEmpty(networkConfig.SSID))
				{
					using (StreamWriter streamWriter = new StreamWriter("/etc/wpa_supplicant/wpa_supplicant.conf"))
					{
						streamWriter.WriteLine("ctrl_interface=DIR=/var/run/wpa_supplicant GROUP=netdev");
						streamWriter.WriteLine("update_config=1");
						streamWriter.WriteLine("");
						streamWriter.WriteLine("network={");
						streamWriter.WriteLine("ssid=\"" + networkConfig.SSID + "\"");
						// "NONE" in any case writes an open network with only the ssid line. WEP
						// puts the key in wep_key0 with key_mgmt=NONE, while WPA and WPA2 use psk
						// with TKIP/WPA or CCMP/RSN. Any other type gets only the psk line, and
						// the WEP, WPA and WPA2 matches are case-sensitive.
						if (networkConfig.WLanType.ToUpper() != "NONE")
						{
							streamWriter.WriteLine((networkConfig.WLanType == "WEP" ? "wep_key0=\"" : "psk=\"") + networkConfig.Pass + "\"");
							if (networkConfig.WLanType == "WEP")
							{
								streamWriter.WriteLine("key_mgmt=NONE");
							}
							else if (networkConfig.WLanType == "WPA")
							{
								streamWriter.WriteLine("key_mgmt=WPA-PSK");
								streamWriter.WriteLine("pairwise=TKIP");
								streamWriter.WriteLine("proto=WPA");
								streamWriter.WriteLine("auth_alg=OPEN");
							}
							else if (networkConfig.WLanType == "WPA2")
							{
								streamWriter.WriteLine("key_mgmt=WPA-PSK");
								streamWriter.WriteLine("pairwise=CCMP");
								streamWriter.WriteLine("proto=RSN");
								streamWriter.WriteLine("auth_alg=OPEN");
							}
						}
						streamWriter.WriteLine("}");
						return;
					}
				}
			}
		}

		
		/// <summary>
		/// For each interface with a MAC, draws the IP, DHCP server, gateway and MAC; each draw
		/// replaces the previous one, so the last such interface stays on screen.
		/// </summary>
		public static void Show()
		{
			NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
			for (int i = 0; i < allNetworkInterfaces.Length; i++)
			{
				IPInterfaceProperties iPProperties = allNetworkInterfaces[i].GetIPProperties();
				IPAddressCollection dhcpServerAddresses = iPProperties.DhcpServerAddresses;
				GatewayIPAddressInformationCollection gatewayAddresses = iPProperties.GatewayAddresses;
				PhysicalAddress physicalAddress = allNetworkInterfaces[i].GetPhysicalAddress();
				// These are the host name's addresses, so every interface shows the same IP list.
				IPAddress[] hostAddresses = Dns.GetHostAddresses(Dns.GetHostName());
				if (physicalAddress.ToString() != "")
				{
					string ip = "";
					string gateway = "";
					string dhcpServer = "";
					for (int j = 0; j < hostAddresses.Length; j++)
					{
						byte[] addressBytes = hostAddresses[j].GetAddressBytes();

						// Each byte gets a trailing dot, so bytes a,b,c,d give "a.b.c.d.", and any
						// further addresses are appended after it.
						for (int k = 0; k < addressBytes.Length; k++)
						{
							ip = ip + addressBytes[k].ToString() + ".";
						}
					}
					foreach (IPAddress iPAddress in dhcpServerAddresses)
					{
						byte[] addressBytes2 = iPAddress.GetAddressBytes();
						// Reset for each address, so only the last DHCP server is kept, just as
						// only the last gateway is kept below.
						dhcpServer = "";
						for (int k = 0; k < addressBytes2.Length; k++)
						{
							dhcpServer = dhcpServer + addressBytes2[k].ToString() + ".";
						}
					}

					foreach (GatewayIPAddressInformation current in gatewayAddresses)
					{
						gateway = current.Address.ToString();
					}

					Display.UpdateData("IP:" + ip, "DHCP:" + dhcpServer, "ШЛЮЗ:" + gateway, "МАС:" + physicalAddress.ToString(), "BLUE");
				}
			}
		}
	}
}
