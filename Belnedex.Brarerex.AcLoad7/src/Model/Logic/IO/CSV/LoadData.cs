/*
 * Carries one zone's name and outer directions as given, plus a room list that starts empty and a
 * room count that starts at zero.
 */
using System.Collections.Generic;

using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.CSV
{
    internal class LoadData
    {
        public string ZoneName { get; set; }
        public List<DirectionTypes> OuterDirections { get; set; }
        public int RoomCount { get; set; }
        public List<string> Rooms { get; set; }
        
        public LoadData(string zoneName, List<DirectionTypes> outerDirections)
        {
            this.ZoneName = zoneName;
            this.OuterDirections = outerDirections;
            // RoomCount is set on its own and is not computed from Rooms.
            this.RoomCount = 0;
            this.Rooms = new List<string>();
        }
    }
}
