/*
 * Scans the USB ports 1-1.2 to 1-1.5 in Linux sysfs for printers and rebuilds Global.printers with
 * one PrinterInfo per match. For each port it reads the manufacturer, idVendor and idProduct files
 * and decides, by manufacturer text or vendor number, whether the device counts as a printer. It
 * then settles a VID through a chain of overrides: hardcoded manufacturer matches first, then the
 * configured manufacturer of the matching PrinterSetting. The lp device name under usbmisc and the
 * setting found by port are stored with it, and HexToInt turns the sysfs hex text into a number
 * for the vendor checks.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Collections.Generic;
using System.Linq;
using ValroDor;

namespace BravaTro
{
    public class PrinterCheck
    {
        public static bool StartPrinterChecking()
        {
            // The list is replaced rather than cleared in place, so each call discards earlier
            // results and a scan that finds nothing leaves it empty.
            Global.printers = new List<Global.PrinterInfo>();
            // i runs from 2 to 5, giving sysfs paths 1-1.2 to 1-1.5; port 1-1.1 is never checked,
            // and USBPort below becomes i - 1, so 1 to 4.
            for (int i = 2; i < 6; i++)
                if (Directory.Exists("/sys/bus/usb/devices/1-1." + i.ToString()))
                    if (System.IO.File.Exists("/sys/bus/usb/devices/1-1." + i.ToString() + "/idProduct") )
                        if (System.IO.File.Exists("/sys/bus/usb/devices/1-1." + i.ToString() + "/idVendor"))
                        {
                            // The manufacturer file is optional: without it manuf stays empty, no
                            // name test can match, and only the vendor or product numbers can
                            // qualify the device.
                            string manuf = "";
                            if (System.IO.File.Exists("/sys/bus/usb/devices/1-1." + i.ToString() + "/manufacturer"))
                            {
                                manuf = System.IO.File.ReadAllText("/sys/bus/usb/devices/1-1." + i.ToString() + "/manufacturer");
                                Console.WriteLine(manuf);
                            }
                            // Trailing newlines are stripped so vid and pid hold just the hex
                            // digits, e.g. "1203\n" becomes "1203".
                            string vid = System.IO.File.ReadAllText("/sys/bus/usb/devices/1-1." + i.ToString() + "/idVendor").Replace("\n", "");
                            Console.WriteLine(vid);
                            string pid = System.IO.File.ReadAllText("/sys/bus/usb/devices/1-1." + i.ToString() + "/idProduct").Replace("\n", "");
                            Console.WriteLine(pid);

                            UInt16 k_vid = 0;
                            // Any exception inside this try, such as unparsable hex or a missing
                            // usbmisc directory, silently abandons the rest of this port's steps,
                            // and the scan goes on with the next port.
                            try
                            {
                                k_vid = HexToInt(vid);
                                // Names match as lowercase substrings, so any manufacturer text
                                // containing e.g. "cab", "tsc" or "sato" qualifies. The numeric
                                // tests are decimal forms of hex values (4611 is 0x1203, 2214 is
                                // 0x08A6, 2088 is 0x0828, 2437 is 0x0985), while the "0471" and
                                // "0055" tests look at the raw strings.
                                if (manuf.ToLower().Contains("zebra technologies") || manuf.ToLower().Contains("toshiba") || k_vid == 4611 ||
                                    manuf.ToLower().Contains("datamax") || k_vid == 2214 ||
                                    manuf.ToLower().Contains("citizen") || manuf.ToLower().Contains("tsc") || manuf.ToLower().Contains("godex") ||
                                    manuf.ToLower().Contains("sato") || k_vid == 2088 || manuf.ToLower().Contains("honeywell") ||
                                    manuf.ToLower().Contains("cab") || k_vid == 2437 || vid.Contains("0471") || pid.Contains("0055"))
                                {
                                    Global.PrinterInfo prInfo = new Global.PrinterInfo();
                                    prInfo.VID = k_vid;
                                    // These overrides run in order and the last match wins. The
                                    // "Citizen" and "TSC" tests are case-sensitive, unlike the
                                    // lowercase tests above, so text such as "Tsc" qualifies the
                                    // device but does not change its VID here.
                                    if (manuf.Contains("Citizen"))
                                        prInfo.VID = 0x0A5F;
                                    if (manuf.Contains("TSC"))
                                        prInfo.VID = 0x1203;
                                    if (vid.Contains("0471") || pid.Contains("0055"))
                                        prInfo.VID = 0x1203;
                                    if (manuf.ToLower().Contains("sato"))
                                        prInfo.VID = 0x0828;
                                    if (manuf.ToLower().Contains("cab"))
                                        prInfo.VID = 0x0985;
                                    // PID is always stored as 0; the product id read above serves
                                    // only the qualification and override tests.
                                    prInfo.PID = 0;
                                    prInfo.USBPort = i - 1;

                                    // Throws when the interface directory or its usbmisc subfolder
                                    // is missing, which skips the port. Among entries containing
                                    // "lp" the last one wins and only its final path segment is
                                    // kept, e.g. ".../usbmisc/lp0" gives "lp0"; with no such entry
                                    // FileName keeps its default.
                                    foreach (String fName in Directory.GetDirectories("/sys/bus/usb/devices/1-1." + i.ToString() + "/1-1." + i.ToString() + ":1.0/usbmisc"))
                                    {
                                        if (fName.Contains("lp"))
                                            prInfo.FileName = fName.Split('/')[fName.Split('/').Length - 1];
                                    }

                                    // Check Manufacturer
                                    List<Setting.PrinterSetting> pst = new List<Setting.PrinterSetting>();
                                    pst.AddRange(Global.setting.PrinterSettings);
                                    // Find returns the first setting in list order whose USBPort
                                    // equals this port or is 0, so a port-0 entry earlier in the
                                    // list wins over an exact match after it. With no match it
                                    // returns null: the switch below then throws and the port is
                                    // skipped, but when the switch is bypassed the printer is
                                    // still added and the throw comes from the Speed log line.
                                    prInfo.setting = pst.Find(x => x.USBPort == prInfo.USBPort || x.USBPort == 0);
                                    // VIDs 2827 (0x0B0B), 2655 (0x0A5F), 2214 and 4611 are kept as
                                    // detected. Any other VID is replaced according to the
                                    // configured manufacturer, and a manufacturer the switch does
                                    // not list leaves it unchanged.
                                    if (prInfo.VID != 2827 && prInfo.VID != 2655 && prInfo.VID != 2214 && prInfo.VID != 4611)
                                    {
                                        // Several manufacturers map to the same value here: Zebra
                                        // and TSC both give 0x1203, and Citizen and Argox both
                                        // give 0x0A5F, so the VID alone cannot tell them apart.
                                        switch (prInfo.setting.Manufacturer)
                                        {
                                            case Setting.Manufacturers.Zebra:
                                                prInfo.VID = 0x1203;
                                                break;
                                            case Setting.Manufacturers.Citizen:
                                                prInfo.VID = 0x0A5F;
                                                break;
                                            case Setting.Manufacturers.Godex:
                                                prInfo.VID = 0x0B0B;
                                                break;
                                            case Setting.Manufacturers.Datamax:
                                                prInfo.VID = 0x08A6;
                                                break;
                                            case Setting.Manufacturers.Argox:
                                                prInfo.VID = 0x0A5F;
                                                break;
                                            case Setting.Manufacturers.Toshiba:
                                                prInfo.VID = 0x0001;
                                                break;
                                            case Setting.Manufacturers.TSC:
                                                prInfo.VID = 0x1203;
                                                break;
                                            case Setting.Manufacturers.Honeywell:
                                                prInfo.VID = 0x0002;
                                                break;
                                            case Setting.Manufacturers.SATO:
                                                prInfo.VID = 0x0828;
                                                break;
                                            case Setting.Manufacturers.CAB:
                                                prInfo.VID = 0x0985;
                                                break;
                                        }
                                    }

                                    // The printer is added before the diagnostic lines, so an
                                    // exception in them, such as a null setting, does not remove
                                    // it from the list.
                                    Global.printers.Add(prInfo);
                                    Console.WriteLine("---Printer Add");
                                    Console.WriteLine("VID: " + prInfo.VID.ToString());
                                    Console.WriteLine("Speed: " + prInfo.setting.Speed.ToString());
                                    Console.WriteLine("Density: " + prInfo.setting.Density.ToString());

                                }
                            }
                            catch
                            {;}
                        }
            // True when at least one port yielded a printer.
            return Global.printers.Count != 0;
        } //StartPrinterChecking()

        /// <summary>
        /// Converts hex text to a 16-bit value by summing digit × 16^position from the right,
        /// ignoring case, e.g. "1203" gives 1·4096 + 2·256 + 0·16 + 3 = 4611.
        /// </summary>
        static UInt16 HexToInt(string hex)
        {
            // Parse throws for empty text, most non-hex input and values above FFFF; the exception
            // reaches the caller's catch, and that port is skipped.
            UInt16.Parse(hex, System.Globalization.NumberStyles.HexNumber);
            UInt16 result = 0;
            for (int i = 0; i < hex.Length; i++)
            {
                UInt16 value = 0;
                // Characters outside 0-9 and a-f keep value 0.
                switch (hex.ToLower()[i])
                {
                    case '0':
                        value = 0;
                        break;
                    case '1':
                        value = 1;
                        break;
                    case '2':
                        value = 2;
                        break;
                    case '3':
                        value = 3;
                        break;
                    case '4':
                        value = 4;
                        break;
                    case '5':
                        value = 5;
                        break;
                    case '6':
                        value = 6;
                        break;
                    case '7':
                        value = 7;
                        break;
                    case '8':
                        value = 8;
                        break;
                    case '9':
                        value = 9;
                        break;
                    case 'a':
                        value = 10;
                        break;
                    case 'b':
                        value = 11;
                        break;
                    case 'c':
                        value = 12;
                        break;
                    case 'd':
                        value = 13;
                        break;
                    case 'e':
                        value = 14;
                        break;
                    case 'f':
                        value = 15;
                        break;
                }
                result += Convert.ToUInt16(value * Math.Pow(16, (hex.Length - 1 - i)));
            }
            return result;
        }
    }
}
