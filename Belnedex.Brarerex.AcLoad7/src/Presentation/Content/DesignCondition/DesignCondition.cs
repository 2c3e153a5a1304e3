/*
 * Holds the design-condition data bound by the page: the project overview fields,
 * building-structure flags, area, direction and design outdoor air. DesignCondition only wraps one
 * PropertyDc, which is created when the wrapper is made. PropertyDc overrides the base Property
 * members. It shows the BuildingStructureTypes flag value as separate bool properties, and each of
 * them reads or writes one bit of the same field.
 */
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition
{
    public class DesignCondition
    {
        public PropertyDc Property { get; set; } = new PropertyDc();
    }

    public class PropertyDc : Property , System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public override string Subject { get; set; }
        public override string Location { get; set; }
        public override string Model { get; set; }
        public override BuildingStructureTypes BuildingStructureType { get; set; }
        /// <summary>
        /// Each of these bool properties reads or changes its own bit and leaves the other bits as
        /// they are. For example, with reinforced concrete and steel frame both set, setting
        /// IsWooden to true adds only the wooden bit.
        /// </summary>
        public bool IsReinforcedConcrete
        {
            get { return IsBuildingStructureBit(BuildingStructureTypes.鉄筋コンクリート造); }
            set { SetBuildingStructureBit(BuildingStructureTypes.鉄筋コンクリート造, value); }
        }
        public bool IsSteelReinforcedConcrete
        {
            get { return IsBuildingStructureBit(BuildingStructureTypes.鉄骨鉄筋コンクリート造); }
            set { SetBuildingStructureBit(BuildingStructureTypes.鉄骨鉄筋コンクリート造, value); }
        }
        public  bool IsSteelFrame
        {
            get { return IsBuildingStructureBit(BuildingStructureTypes.鉄骨造); }
            set { SetBuildingStructureBit(BuildingStructureTypes.鉄骨造, value); }
        }
        public  bool IsWooden
        {
            get { return IsBuildingStructureBit(BuildingStructureTypes.木造); }
            set { SetBuildingStructureBit(BuildingStructureTypes.木造, value); }
        }
        public bool IsOther
        {
            get { return IsBuildingStructureBit(BuildingStructureTypes.その他); }
            set { SetBuildingStructureBit(BuildingStructureTypes.その他, value);
                // Only IsOther raises PropertyChanged. The other structure flags change silently.
                NotifyPropertyChanged(nameof(IsOther));
            }
        }

        public override string BuildingStructureOther
        {
            get {
                // While the Other bit is clear, readers get null, but the stored text is kept.
                // Setting IsOther back to true shows the earlier text again.
                if(!IsOther) { return null;}
                return base.BuildingStructureOther; }
            set { base.BuildingStructureOther = value; }
        }

        [DataMember]
        public override decimal? Area { get; set; }
        [DataMember]
        public override string Writer { get; set; }
        [DataMember]
        public override string Note { get; set; }
        [DataMember]
        public override string Direction { get; set; }
        [DataMember]
        public override decimal DesignOutdoorAir { get; set; }

        private bool IsBuildingStructureBit(BuildingStructureTypes bit)
        {
            // The check is true only when every bit in the mask is set, not just some of them.
            return ((BuildingStructureType & bit) == bit);
        }

        private void SetBuildingStructureBit(BuildingStructureTypes bit, bool value)
        {
            if(value)
            {
                BuildingStructureType |= bit;
            }
            else
            {
                // Clearing uses AND with the complement, so only the given bit is removed.
                BuildingStructureType &= ~bit;
            }
        }
    }
}
