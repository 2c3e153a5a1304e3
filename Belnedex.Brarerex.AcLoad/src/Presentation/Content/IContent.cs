/*
 * Content that holds window and binding managers and receives a binder.
 */
namespace Belnedex.Brarerex.AcLoad.Presentation.Content
{
    public interface IContent
    {
        AppWindowManager WM { get; set; }
        BindManager BM { get; set; }
        void Init();
        void SetDataContext(BindManager binder);
    }
}
