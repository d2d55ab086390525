/*
 * Moves one labelled record into a packet record, or takes it out of its packet, using two scans
 * read from the shared scanned string. The first scan picks the label record from
 * Global.docHistoryRecords by printer barcode. The second picks the target packet: a scanned
 * packet, the currently open packet, or the no-packet command. Before moving the label, it checks
 * the packet's member count, its weight limit and, when enabled, that the item matches. It then
 * shifts the label's gross weight and price from the old packet to the new one and saves each
 * changed record through the database, which returns the list that is stored back in Global.
 */
using System;
using ValroDor;

namespace BravaTro
{
	public class AddToPacket
	{
		public static void Add()
		{
			// Showing the prompt also lets a running remote command put its next argument into
			// MainClass.scannedString.
			DisplayTypes.ShowScanLabelBarcode();
			string barcode = "";
			// Spins until another thread or the remote-command path fills MainClass.scannedString.
			while (string.IsNullOrEmpty(barcode))
				barcode = MainClass.scannedString;

			System.Threading.Interlocked.CompareExchange(ref MainClass.scannedString, "", barcode); //очищаем, если ещё не пришла новая строка
			// NUL characters are stripped before the command and barcode comparisons.
			barcode = barcode.Replace(
				System.Convert.ToChar(0).ToString(), "");
			try
			{
				// Each command has a long form and a short keypad form; closing the document or
				// cancelling ends the method before any record is touched.
				if (barcode == "CloseDocument" || barcode == "*2")
				{
					DocumentTools.CloseDocument();
					return;
				}
				if (barcode == "Cancel" || barcode == "*5")
				{
					return;
				}

				DocHistory labelRecord = Global.docHistoryRecords.Find(x => x.PrinterBarcode == barcode);

				if (labelRecord == null)
				{
					Global.ErrorMessage = "Не удалось найти такой штрихкод!";
					return;
				}
				// A record whose PacketId equals its own ExtId is itself a packet, so a packet is
				// never put inside another packet.
				if (labelRecord.PacketId == labelRecord.ExtId)
				{
					Global.ErrorMessage = "Нельзя добавить упаковку!";
					return;
				}

				DisplayTypes.ShowScanPacketBarcode();
				barcode = "";
				while (string.IsNullOrEmpty(barcode))
					barcode = MainClass.scannedString;

				System.Threading.Interlocked.CompareExchange(ref MainClass.scannedString, "", barcode); //очищаем, если ещё не пришла новая строка
				barcode = barcode.Replace(
					System.Convert.ToChar(0).ToString(), "");
				if (barcode == "CloseDocument" || barcode == "*2")
				{
					DocumentTools.CloseDocument();
					return;
				}
				if (barcode == "Cancel" || barcode == "*5")
				{
					return;
				}
				
				// Taking the label out subtracts its gross weight and price from the packet it
				// points to and then empties its PacketId; the packet is saved before the label.
				if (barcode == "NoPacket" || barcode == "*00")
				{
					DocHistory docHistory = Global.docHistoryRecords.Find(x => x.ExtId == labelRecord.PacketId);
	
					if (docHistory == null)
					{
						Global.ErrorMessage = "Пакет не найден!";
						return;
					}
					
					docHistory.WeightBrutto -= labelRecord.WeightBrutto;
					docHistory.Price -= labelRecord.Price;
					Global.docHistoryRecords = DatabaseAccess.Database.UpdateDocHistoryRecord(docHistory, Global.docHistoryRecords, Global.setting);
					labelRecord.PacketId = "";
					Global.docHistoryRecords = DatabaseAccess.Database.UpdateDocHistoryRecord(labelRecord, Global.docHistoryRecords, Global.setting);
					return;
				}

				if (barcode == "CurrentPacket" || barcode == "000")
				{
					if (!Global.state.Packet)
					{
						Global.ErrorMessage = "Нет открытой упаковки";
						return;
					}
				}

				DocHistory packetForAdd =
					barcode == "CurrentPacket" || barcode == "000" ? Global.packetDocHistoryRecord
						: Global.docHistoryRecords.Find(x => x.PrinterBarcode == barcode);

				if (packetForAdd == null)
				{
					Global.ErrorMessage = "Не удалось найти пакет!";
					return;
				}

				Barcode packetBarcode = DatabaseAccess.Database.SelectBarcodeByBarcode(packetForAdd.ItemBarcode);
				if (packetBarcode == null)
				{
					Global.ErrorMessage = "Не удалось найти упаковочный штрихкод!";
					return;
				}
				// Counts the packet's members, leaving out the packet record itself. With
				// MaxPacketCount 10 and ten members, an eleventh is refused, but only when
				// CountRule is Rule.
				if (Global.docHistoryRecords
					.FindAll(x => x.PacketId == packetForAdd.ExtId && x.ExtId != x.PacketId).Count >= packetBarcode.MaxPacketCount &&
				    packetBarcode.CountRule == Barcode.ValueRule.Rule)
				{
					Global.ErrorMessage = "Упаковка уже заполнена!";
					return;
				}
				double MinWeight = Global.setting.UseCommonMinWeight ? Global.setting.MinWeight : packetBarcode.MinWeight;
				double MaxWeight = Global.setting.UseCommonMaxWeight ? Global.setting.MaxWeight : packetBarcode.MaxWeight;
				// With either common limit on, the weight rule is Rule when MaxWeight >= MinWeight
				// and Control otherwise; with both off, the barcode's own WeightRule applies.
				var rule = Barcode.ValueRule.Rule;
				if (Global.setting.UseCommonMaxWeight || Global.setting.UseCommonMinWeight)
				{
					if (MaxWeight >= MinWeight)
						rule = Barcode.ValueRule.Rule;
				}

				if (Global.setting.UseCommonMaxWeight || Global.setting.UseCommonMinWeight)
				{
					if (MaxWeight < MinWeight)
						rule = Barcode.ValueRule.Control;
				}

				if (!Global.setting.UseCommonMinWeight && !Global.setting.UseCommonMaxWeight)
				{
					rule = packetBarcode.WeightRule;
				}

				// For example, a packet at 4.0 plus a label of 1.5 with MaxWeight 5.0 gives 5.5
				// and is refused; a total of exactly 5.0 passes.
				if (rule == Barcode.ValueRule.Rule && packetForAdd.WeightBrutto + labelRecord.WeightBrutto >
				    MaxWeight)
				{
					Global.ErrorMessage = "Упаковка уже заполнена!";
					return;
				}

				if (Global.setting.PacketContentControl && labelRecord.IdItem != packetForAdd.IdItem)
				{
					Global.ErrorMessage = "Данный товар не может быть помещен в выбранную упаковку!";
					return;
				}

				DocHistory oldPacket =
					Global.docHistoryRecords.Find(x => x.ExtId == labelRecord.PacketId);

				// If the label already sits in the target packet, oldPacket is the same object, so
				// the subtraction here and the addition below cancel out.
				if (oldPacket != null)
				{
					oldPacket.WeightBrutto -= labelRecord.WeightBrutto;
					oldPacket.Price -= labelRecord.Price;
					Global.docHistoryRecords = DatabaseAccess.Database.UpdateDocHistoryRecord(oldPacket,
						Global.docHistoryRecords, Global.setting);
				}

				packetForAdd.WeightBrutto += labelRecord.WeightBrutto;
				packetForAdd.Price += labelRecord.Price;
				labelRecord.PacketId = packetForAdd.ExtId;
				// The packet is saved before the label, and each call returns the list that
				// replaces Global.docHistoryRecords.
				Global.docHistoryRecords =
					DatabaseAccess.Database.UpdateDocHistoryRecord(packetForAdd, Global.docHistoryRecords,
						Global.setting);
				Global.docHistoryRecords =
					DatabaseAccess.Database.UpdateDocHistoryRecord(labelRecord, Global.docHistoryRecords, Global.setting);
			}
			catch (Exception ex)
			{
				// Any failure is logged and turned into a generic error message; records saved
				// before the failure stay saved.
				Global.logger.AddErrorFormat("AddToPacket error: {0}", ex);
				Global.ErrorMessage = "Ошибка при добавлении в пакет!";
			}
		}
	}
}
