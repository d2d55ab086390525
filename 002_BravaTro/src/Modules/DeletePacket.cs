using System;
using ValroDor;

namespace BravaTro
{
	public class DeletePacket
	{
		/// <summary>
		/// Удаление последней упаковки: открытой, а если её нет - последней напечатанной.
		/// Товары из упаковки остаются в документе без упаковки.
		/// </summary>
		public static void RemovePacket()
		{
			try
			{
				bool openPacket = Global.state.Packet && Global.packetDocHistoryRecord != null;
				DocHistory packet = openPacket ? Global.packetDocHistoryRecord : null;
				if (!openPacket)
				{
					foreach (var dh in Global.docHistoryRecords.FindAll(x => x.ExtId == x.PacketId && !x.BadDocDetail && !x.Reject))
					{
						if (packet == null || dh.PrintDateTime.CompareTo(packet.PrintDateTime) == 1)
							packet = dh;
					}
				}

				if (packet == null)
				{
					Global.ErrorMessage = "Нет упаковок для удаления!";
					return;
				}

				if (Global.docHistoryRecords.Exists(x => x.ExtId == packet.ExtId)) //пустая упаковка могла быть уже удалена
				{
					foreach (var content in Global.docHistoryRecords.FindAll(x => x.PacketId == packet.ExtId && x.ExtId != packet.ExtId))
					{
						content.PacketId = "";
						Global.docHistoryRecords = DatabaseAccess.Database.UpdateDocHistoryRecord(content, Global.docHistoryRecords, Global.setting);
					}

					if (packet.BadDocDetail) //упаковка не печаталась
					{
						Global.docHistoryRecords = DatabaseAccess.Database.DeleteDocHistoryRecord(packet, Global.docHistoryRecords);
					}
					else
					{
						var docDetail = DatabaseAccess.Database.SelectDocDetailByExtId(packet.IdDocDetail);
						if (docDetail != null)
						{
							docDetail.Fact--;
							DatabaseAccess.Database.UpdateDocDetail(docDetail);
						}
						packet.BadDocDetail = true;
						Global.docHistoryRecords = DatabaseAccess.Database.UpdateDocHistoryRecord(packet, Global.docHistoryRecords, Global.setting);
					}
				}

				if (openPacket)
				{
					Global.state.Packet = false;
					Global.TotalCount = 0;
					Global.packetDocHistoryRecord = null;
					Global.packetItem = null;
					Global.packetBarcode = null;
					Global.packetTemplate = null;
					Global.packetDocDetail = null;
				}
			}
			catch (Exception ex)
			{
				Global.logger.AddErrorFormat("RemovePacket error: {0}", ex);
				Global.ErrorMessage = "Ошибка при удалении упаковки!";
			}
		}
	}
}
