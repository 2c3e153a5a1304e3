/*
 * Groups one data-context object per content page into a single holder, each a plain settable
 * property with no defaults or checks, so any of them stays null until assigned.
 */
using AlriDex.WPF;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content
{
    public class PageDataContextContainer
    {
        /// <summary>
        /// These auto-properties raise no change notification, so replacing an instance later is
        /// not announced by this class.
        /// </summary>
        public Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition.DesignCondition DesignCondition { get; set; }

        public Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData.DistrictData DistrictData { get; set; }

        public Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData.IndoorData IndoorData { get; set; }

        public Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure.GlassStructure GlassStructure { get; set; }

        public Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist.RoomRegist RoomRegist { get; set; }

        public Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist.ZoneRegist ZoneRegist { get; set; }

        public Belnedex.Brarerex.AcLoad7.Presentation.Content.LoadCheck.LoadCheck LoadCheck { get; set; }

        /// <summary>
        /// Typed as the notification base rather than a specific page class, so any object deriving
        /// from it can be assigned here.
        /// </summary>
        public NotifyPropertyChangedBase MultiContent { get; set; }
    }
}
