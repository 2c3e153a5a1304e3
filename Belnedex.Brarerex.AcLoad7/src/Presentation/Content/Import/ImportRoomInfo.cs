/*
 * Wraps one Room entity; the Room can be passed to the constructor or assigned later.
 */
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Import
{
    public class ImportRoomInfo
    {
        public Room Room { get; set; }

        public ImportRoomInfo()
        {

        }

        public ImportRoomInfo(Room room)
        {
            this.Room = room;
        }
    }
}
