namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// 室登録画面のモデルへの入口
    /// </summary>
    public static class RoomModel
    {
        /// <summary>室登録画面のデータ</summary>
        public static RoomRegist RoomRegist => BindManager.Get("").PageData.RoomRegist;
    }
}
