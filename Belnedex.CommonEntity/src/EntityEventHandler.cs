namespace Belnedex.CommonEntity
{
    /// <summary>
    /// EntityEventHandler デリゲートのための引数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void EntityEventHandler(object sender, EntityEventArgs e);
}
