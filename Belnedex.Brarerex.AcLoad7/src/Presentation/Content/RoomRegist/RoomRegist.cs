/*
 * Holds the room registration page data, made up of view items and the room list, along with
 * static counters that hand out room and room structure IDs. The counters are shared by all
 * instances, and constructing an instance resets both of them.
 */
using C1.WPF.FlexGrid;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Model;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
	public class RoomRegist
	{
		static public bool DoCheck = true;

		static public int MaxRoomID = 0;
		static public int MaxRoomStructureID = 0;

		[DataMember]
		public List<ViewItemDc> ViewItemItemSource { get; set; } = new List<ViewItemDc>();

		[DataMember]
		public RoomListDc Room { get; set; } = new RoomListDc();

		/// <summary>
		/// Creating an instance restarts both ID sequences, so the next IDs issued are 1.
		/// </summary>
		public RoomRegist()
		{
			ClearRoomID();
			ClearRoomStructureID();
		}

		public static void ClearRoomID()
		{
			MaxRoomID = 0;
		}

		/// <summary>
		/// The counter is incremented before it is returned, so from 0 the first call gives 1.
		/// </summary>
		public static int GetNewRoomID()
		{
			return MaxRoomID = MaxRoomID + 1;
		}

		public static void ClearRoomStructureID()
		{
			MaxRoomStructureID = 0;
		}

		public static int GetNewRoomStructureID()
		{
			return MaxRoomStructureID = MaxRoomStructureID + 1;
		}

		public static bool isExistName(Dictionary<int, string> dct, string name)
		{
			// This scans every value with exact string equality and ignores the keys.
			var found = dct.Where(x => x.Value == name).ToList();
			if (found.Count == 0)
			{
				return false;
			}
			return true;
		}

	}

	public class ViewItemDc
	{

		[DataMember]
		public RoomRegistViewItemType RoomRegistViewItemType { get; set; }
		[ScriptIgnore]
		[IgnoreDataMember]
		[DataMember]
		public string Name { get => Common.Constant.RoomRegistViewItemName(RoomRegistViewItemType); set { } }
	}
}
