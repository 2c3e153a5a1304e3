/*
 * Routed event arguments that can carry a window manager, a binding manager and page data
 * alongside the routed event and its source.
 */
using AlriDex.Common;
using AlriDex.WPF;
using System.Windows;
using Belnedex.Brarerex.AcLoad.Presentation.Content;

namespace Belnedex.Brarerex.AcLoad.Presentation
{
    /// <summary>
    /// 画面制御マネジャークラスのイベント情報
    /// </summary>
    public class AppWindowManagerEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// データバインディングを管理するマネジャークラス
        /// </summary>
        public BindManager BindManager { get; set; }

        /// <summary>
        /// 画面制御マネジャークラス
        /// </summary>
        public AppWindowManager AppWindowManager { get; set; }


        public PageDataContextContainer PageData { get; set; }

        /// <summary>
        /// イベント情報
        /// </summary>
        public AppWindowManagerEventArgs(RoutedEvent routedEvent, object source = null, AppWindowManager awm = null, BindManager bm = null, PageDataContextContainer pageData = null)
        {
            // A null event leaves the base RoutedEvent unset, and it must be set before the args
            // are raised.
            if (routedEvent != null)
            {
                base.RoutedEvent = routedEvent;
            }

            // A null source is left unset, so WPF fills it in with the raising element.
            if (source != null)
            {
                base.Source = source;
            }

            // UndoPageHistory passes the manager as the source argument, so this property stays
            // null for the events it raises.
            this.AppWindowManager = awm;

            this.BindManager = bm;

            this.PageData = pageData;
        }

    }
}
