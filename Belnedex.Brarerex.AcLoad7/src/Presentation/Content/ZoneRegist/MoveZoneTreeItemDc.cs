/*
 * Tree node data for a zone tree, built from a ZoneTreeItemDc by copying its owner flag and name
 * and reducing its room list to a single flag. IconSource picks an icon path from those flags, and
 * Children starts as an empty collection.
 */
namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist
{
    /// <summary>
    /// MoveZoneWindow.xaml で使用しているzoneTreeのIDデータクラスです
    /// ZoneTreeItemDcを編集するとIDがCloneされてしまうので同じ定義で別クラスを作成
    /// </summary>
    class MoveZoneTreeItemDc
    {
        public bool IsSelected { get; set; }

        /// <summary>
        /// Nodes start expanded.
        /// </summary>
        public bool IsExpanded { get; set; } = true;

        public bool IsOwner { get; set; }

        public string IconSource
        {
            get
            {
                // The owner check comes first, so an owner node that also has rooms still gets the
                // building icon.
                if (this.IsOwner)
                {
                    return "../../Image/BmpIcon 16x16/Building_16.png";
                }
                if (this.ExistRoom)
                {
                    return "../../Image/BmpIcon 16x16/DataFolder_16.png";
                }

                return "../../Image/BmpIcon 16x16/Folder_16.png";
            }
        }

        public string Name { get; set; }

        public bool ExistRoom { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<MoveZoneTreeItemDc> Children { get; set; } = new System.Collections.ObjectModel.ObservableCollection<MoveZoneTreeItemDc>();

        public MoveZoneTreeItemDc(ZoneTreeItemDc source)
        {
            this.IsOwner = source.IsOwner;
            this.Name = source.Name;
            // A null room list and an empty one both give false.
            this.ExistRoom = (source.Rooms != null && source.Rooms.Count > 0);
        }
    }
}
