namespace Belnedex.Brarerex.AcLoad7.Presentation.Content
{
    /// <summary>
    /// A page (ContentPage) that receives its managers and sets its data context from a BindManager.
    /// </summary>
    public interface IContentPage : IContent
    {
    }
}
