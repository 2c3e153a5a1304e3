/*
 * Contract for content that holds an AppWindowManager and a BindManager and exposes Init and
 * SetDataContext for setup.
 */
namespace Belnedex.Brarerex.AcLoad7.Presentation.Content
{
    public interface IContent
    {
        AppWindowManager WM { get; set;  }

        BindManager BM { get; set; }

        void Init();

        void SetDataContext(BindManager binder);
    }
}
