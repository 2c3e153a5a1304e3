namespace Belnedex.Brarerex.AcLoad7.Presentation.Content
{
    /// <summary>
    /// A control of a page (ContentUserControl); as an IContent it is initialised by its page's Init.
    /// </summary>
    public interface IContentUserControl : IContent
    {
    }
}
