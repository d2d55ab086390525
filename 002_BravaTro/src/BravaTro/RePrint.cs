/*
 * Reprints a label from the current document's history: either the most recent good one, or one
 * chosen by scanning its printed barcode, depending on the PrintLastLabel setting. A stored label
 * is printed by writing it as UTF-16 to xml.txt, choosing a printer from the item template's USB
 * port and calling the native Render function. On success, temp.txt is copied to that printer's
 * USB device. A scanned package label is not reprinted from storage: the package is rechecked
 * against count and weight limits and a new label is produced through Print.PrintLabel. Failures
 * are reported through Global.ErrorMessage.
 */
using System;
using System.IO;
using ValroDor;
using BravaTro;
using BravaTro.Utils.Logging;

namespace BravaTro
{
	public class RePrint
	{
		/// <summary>
		/// Native renderer. This code treats a return of 0 as failure and then reads the error text
		/// from error.txt.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("/home/pi/apps/libHexagonLabelPrinterDriver.so.3.3.1", EntryPoint = "Render")]
		static extern int Render(int Count, bool useSeparator, bool useKnife, int dpi, int VID, int useThermalTransferPrinting, int printSpeed, int density, int xOffset, int yOffset, bool disableForwardWait);

		private static void ReprintLast()
		{
			if (Global.docHistoryRecords.Count > 0)
			{
				// Searches from the end, skipping records flagged bad or rejected and records
				// without a stored label.
				DocHistory docHistory = Global.docHistoryRecords.FindLast(x => x.BadDocDetail == false && x.Reject == false && string.IsNullOrEmpty(x.PrinterLabel) == false);

				if(docHistory == null)
				{
					Global.ErrorMessage = "Не удалось перепечатать последнюю этикетку!";
					return;
				}

				using(var fs = new FileStream("/home/pi/xml.txt", FileMode.Create))
				{
					// The label is written as UTF-16 with two bytes per char, so Length * 2 is the
					// exact byte count. For example, a 500-char label gives 1000 bytes, the same
					// count passed to Render.
					fs.Write(System.Text.Encoding.Unicode.GetBytes(docHistory.PrinterLabel), 0, (docHistory.PrinterLabel.Length * 2));
				}

				Template t = DatabaseAccess.Database.SelectTemplateByBarcode(docHistory.ItemBarcode);

				// With no printers known yet, detection is run once before giving up.
				if(Global.printers.Count == 0)
				{
					if(!PrinterCheck.StartPrinterChecking() )
					{
						Global.ErrorMessage = "Не могу определить принтер";
						return;
					}
				}

				// Port 0 in the template means any printer, and the first detected one is used.
				// Any other port must match a detected printer.
				if(Global.printers.FindIndex(x => x.USBPort == t.USBPort) == -1 && t.USBPort != 0)
				{
					Global.ErrorMessage = "К USB-порту " + t.USBPort.ToString() + " не подключен принтер!";
					return;
				}

				Global.PrinterInfo printerInfo = (t.USBPort == 0) ? Global.printers[0] : Global.printers.Find(x => x.USBPort == t.USBPort);

				int error;

				try
				{
					// The knife is always off here. The last argument is true only for a Godex
					// printer with DisableForwardWait set.
					error = Render(docHistory.PrinterLabel.Length * 2, printerInfo.setting.UseSeparator ,false ,printerInfo.setting.DPI, printerInfo.VID, printerInfo.setting.PrintingType, printerInfo.setting.Speed, printerInfo.setting.Density, printerInfo.setting.XOffset,printerInfo.setting.YOffset, printerInfo.setting.Manufacturer == Setting.Manufacturers.Godex && printerInfo.setting.DisableForwardWait);
				}
				catch(Exception ex)
				{
					Global.logger.AddRecord("Render error: " + ex.ToString(), Severity.Error);
					Global.ErrorMessage = "Ошибка рендера этикетки, печать отменена.";
					return;
				}

				if(error == 0)
				{
					// error.txt is read whole and decoded as UTF-16 to become the displayed
					// message.
					using(FileStream fs = new FileStream("/home/pi/error.txt", FileMode.Open))
					{
						byte[] buffer = new byte[fs.Length];
						fs.Read(buffer, 0, buffer.Length);

						Global.ErrorMessage = System.Text.Encoding.Unicode.GetString(buffer);
					}
				}
				else
				{
					// Quotes are removed from the device file name because it sits inside quotes
					// in the copy command.
					System.Diagnostics.Process.Start("sudo", String.Format("cp /home/pi/temp.txt \"/dev/usb/{0}\"", printerInfo.FileName.Replace("\"", "")));
				}
			}
			else
			{
				Global.ErrorMessage = "В документе нет этикеток!";
			}
		}

		private static void ReprintCustom()
		{
			DisplayTypes.ShowScanLabelBarcode();

			string barcode = "";

			// Busy-waits, with no timeout, until MainClass.scannedString becomes non-empty.
			while(string.IsNullOrEmpty(barcode))
			{
				barcode = MainClass.scannedString;
			}

			System.Threading.Interlocked.CompareExchange(ref MainClass.scannedString, "", barcode); //очищаем, если ещё не пришла новая строка

			// NUL characters are removed before the barcode is compared with commands and with
			// stored label barcodes.
			barcode = barcode.Replace(Convert.ToChar(0).ToString(),"");

			try
			{
				// Two kinds of command are recognised before any lookup: CloseDocument closes the
				// document, and Cancel or *5 leaves without printing.
				if(barcode == "CloseDocument")
				{
					DocumentTools.CloseDocument();
					return;
				}
				else if(barcode == "Cancel" || barcode == "*5")
				{
					return;
				}

				// Takes the first history record whose printed barcode equals the scan.
				DocHistory docHistory = Global.docHistoryRecords.Find(x => x.PrinterBarcode == barcode);

				if(docHistory == null)
				{
					Global.ErrorMessage = "Не удалось найти такой штрихкод!";
					return;
				}

				// A record whose PacketId equals its own ExtId is handled as a package. Any other
				// record is reprinted from its stored label in the same way as ReprintLast.
				if (docHistory.PacketId != docHistory.ExtId)
				{
					using(var fs = new FileStream("/home/pi/xml.txt", FileMode.Create))
					{
						fs.Write(System.Text.Encoding.Unicode.GetBytes(docHistory.PrinterLabel), 0, (docHistory.PrinterLabel.Length * 2));
					}

					Template t = DatabaseAccess.Database.SelectTemplateByBarcode(docHistory.ItemBarcode);

					if(Global.printers.Count == 0)
					{
						if(!PrinterCheck.StartPrinterChecking() )
						{
							Global.ErrorMessage = "Не могу определить принтер";
							return;
						}
					}

					if(Global.printers.FindIndex(x => x.USBPort == t.USBPort) == -1 && t.USBPort != 0)
					{
						Global.ErrorMessage = "К USB-порту " + t.USBPort.ToString() + " не подключен принтер!";
						return;
					}

					Global.PrinterInfo printerInfo = (t.USBPort == 0) ? Global.printers[0] : Global.printers.Find(x => x.USBPort == t.USBPort);

					int error;

					try
					{
						error = Render(docHistory.PrinterLabel.Length * 2, printerInfo.setting.UseSeparator ,false ,printerInfo.setting.DPI, printerInfo.VID, printerInfo.setting.PrintingType, printerInfo.setting.Speed, printerInfo.setting.Density, printerInfo.setting.XOffset,printerInfo.setting.YOffset, printerInfo.setting.Manufacturer == Setting.Manufacturers.Godex && printerInfo.setting.DisableForwardWait);
					}
					catch(Exception ex)
					{
						Global.logger.AddRecord("Render error: " + ex.ToString(), Severity.Error);
						Global.ErrorMessage = "Ошибка рендера этикетки, печать отменена.";
						return;
					}

					if(error == 0)
					{
						using(FileStream fs = new FileStream("/home/pi/error.txt", FileMode.Open))
						{
							byte[] buffer = new byte[fs.Length];
							fs.Read(buffer, 0, buffer.Length);

							Global.ErrorMessage = System.Text.Encoding.Unicode.GetString(buffer);
						}
					}
					else
					{
						System.Diagnostics.Process.Start("sudo", String.Format("cp /home/pi/temp.txt \"/dev/usb/{0}\"", printerInfo.FileName.Replace("\"", "")));
					}
				}
				else
				{
					Barcode packetBarcode = DatabaseAccess.Database.SelectBarcodeByBarcode(docHistory.ItemBarcode);
					// Members are records pointing at this package's ExtId, excluding the package
					// record itself.
					int packetCount = Global.docHistoryRecords.FindAll(x => x.PacketId == docHistory.ExtId && x.PacketId != x.ExtId).Count;

					if (packetCount == 0)
					{
						Global.ErrorMessage = "Пустая упаковка!";
						return;
					}

					// Under Ignore no count check is made. Otherwise a count below MinPacketCount
					// always fails, while going over MaxPacketCount fails only under Rule. For
					// example, with limits 2 to 4 and 5 members, Rule rejects the package but
					// Control lets it through.
					if (packetBarcode.CountRule != Barcode.ValueRule.Ignore)
					{
						if (packetCount < packetBarcode.MinPacketCount)
						{
							Global.ErrorMessage = "Упаковка не заполнена!";
							return;
						}

						if (packetCount > packetBarcode.MaxPacketCount && packetBarcode.CountRule == Barcode.ValueRule.Rule)
						{
							Global.ErrorMessage = "Упаковка переполнена!";
							return;
						}
					}

					// Each weight limit comes from the global settings when its common flag is on,
					// and otherwise from the package barcode.
					double minValue = Global.setting.UseCommonMinWeight == true ? Global.setting.MinWeight : packetBarcode.MinWeight;
					double maxValue = Global.setting.UseCommonMaxWeight == true ? Global.setting.MaxWeight : packetBarcode.MaxWeight;

					Barcode.ValueRule weightRule = Barcode.ValueRule.Ignore;

					// When either common flag is on, the rule is derived from the limits: Rule if
					// max is at least min, Control otherwise. For example, min 5 and max 3 gives
					// Control, so only the lower bound of 5 is checked. With both flags off, the
					// barcode's own WeightRule is used.
					if (Global.setting.UseCommonMaxWeight == true || Global.setting.UseCommonMinWeight == true)
					{
						if (maxValue >= minValue)
						{
							weightRule = Barcode.ValueRule.Rule;
						}
					}

					if (Global.setting.UseCommonMaxWeight == true || Global.setting.UseCommonMinWeight == true)
					{
						if (maxValue < minValue)
						{
							weightRule = Barcode.ValueRule.Control;
						}
					}

					if (Global.setting.UseCommonMinWeight == false && Global.setting.UseCommonMaxWeight == false)
					{
						weightRule = packetBarcode.WeightRule;
					}

					if (weightRule != Barcode.ValueRule.Ignore)
					{
						// The package record's gross weight is checked: below min always fails,
						// and above max fails only under Rule.
						if (docHistory.WeightBrutto < minValue)
						{
							Global.ErrorMessage = "Упаковка не заполнена!";
							return;
						}

						if (docHistory.WeightBrutto > maxValue && weightRule == Barcode.ValueRule.Rule)
						{
							Global.ErrorMessage = "Упаковка переполнена!";
							return;
						}
					}

					Template itemTemplate = DatabaseAccess.Database.SelectTemplateByBarcode(docHistory.ItemBarcode);
					Item item = DatabaseAccess.Database.SelectItemByBarcode(docHistory.ItemBarcode);

					// Without a template nothing is printed and no message is set.
					if (itemTemplate != null)
					{
						string packetLabelBarcode;
						string xml;

						if (Print.PrintLabel(docHistory, itemTemplate, item, packetBarcode, out packetLabelBarcode, out xml, 1, true) == true)
						{
							// On success the record takes the new label barcode and XML, is marked
							// good, and keeps F from the database's copy of the record. The
							// returned list then replaces the whole in-memory history.
							docHistory.PrinterBarcode = packetLabelBarcode;
							docHistory.PrinterLabel = xml;
							docHistory.BadDocDetail = false;
							docHistory.F = DatabaseAccess.Database.SelectDocHistoryRecordByExtId(docHistory.ExtId, Global.docHistoryRecords, Global.setting).F;
							Global.docHistoryRecords = DatabaseAccess.Database.UpdateDocHistoryRecord(docHistory, Global.docHistoryRecords, Global.setting);
						}
					}
				}
			}
			catch(Exception ex)
			{
				// Any exception in the scanned-label path is logged and shown as a general print
				// error.
				Global.logger.AddError("RePrint error:" + ex.ToString());
				Global.ErrorMessage = "Ошибка при печати этикетки!";
			}
		}

		public static void Reprint()
		{
			// PrintLastLabel selects the automatic path. Otherwise the user scans the label to
			// reprint.
			if (Global.setting.PrintLastLabel == true)
			{
				ReprintLast();
			}
			else
			{
				ReprintCustom();
			}
		}
	}
}
