/*
 * Helpers for walking the WPF element tree and for popup-like windows. A lazy depth-first walk
 * backs the type and name searches and the bulk event attachment; it uses visual children and
 * falls back to logical ones. A separate recursion walks only the logical tree. Other helpers run
 * pending dispatcher work, find an element's bottom-left screen point, and place a window that
 * closes itself when it loses activation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using AlriDex.Common;

namespace AlriDex.WPF
{
    /// <summary>
    /// WPF関連のユーティリティ
    /// </summary>
    public static class WPFUtility
    {
        /// <summary>
        /// 溜まっている画面処理(描画等)を実行する
        /// </summary>
        public static void DoEvents()
        {
            // Queues a Background-priority callback that ends the frame, then runs a nested
            // message loop. Work queued at higher priority, such as layout, rendering and input,
            // runs before the callback stops the loop.
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(f =>
            {
                ((DispatcherFrame)f).Continue = false;
                return null;
            }), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// 子要素を取得する。
        /// ビジュアルツリーができている場合はビジュアルツリー、まだの場合(未表示のページ等)は論理ツリーをたどる。
        /// </summary>
        private static IEnumerable<DependencyObject> getChildren(DependencyObject parent)
        {
            // Visual children are used only when there are some. An element whose template is not
            // applied yet reports zero and falls through to its logical children.
            if (parent is Visual || parent is Visual3D)
            {
                int count = VisualTreeHelper.GetChildrenCount(parent);
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        yield return VisualTreeHelper.GetChild(parent, i);
                    }
                    yield break;
                }
            }
            // Logical children can be plain objects such as content strings, so only
            // DependencyObject items are yielded.
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                yield return child;
            }
        }

        /// <summary>
        /// 子孫要素を全て取得する(深さ優先)
        /// </summary>
        private static IEnumerable<DependencyObject> getDescendants(DependencyObject parent)
        {
            if (parent == null) { yield break; }
            // Yields each child before its own descendants (pre-order), and does so lazily, so a
            // caller that stops early leaves the rest of the tree unwalked.
            foreach (var child in getChildren(parent))
            {
                yield return child;
                foreach (var descendant in getDescendants(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// 名前が一致するか(名前の指定が無い場合は常に一致)
        /// </summary>
        private static bool isNameMatch(object element, string childName)
        {
            if (string.IsNullOrEmpty(childName)) { return true; }
            // Only FrameworkElement and FrameworkContentElement supply a Name here, so any other
            // element never matches a non-empty name.
            return (element as FrameworkElement)?.Name == childName
                || (element as FrameworkContentElement)?.Name == childName;
        }

        /// <summary>
        /// 指定の型・名前の子孫要素を1つ取得する
        /// </summary>
        /// <typeparam name="T">要素の型</typeparam>
        /// <param name="parent">検索元</param>
        /// <param name="childName">名前(null・空の場合は型のみで検索)</param>
        /// <returns>見つかった要素(見つからない場合はnull)</returns>
        public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
        {
            // Returns the first match in pre-order, so an element is found before anything nested
            // inside it.
            return getDescendants(parent).OfType<T>().FirstOrDefault(c => isNameMatch(c, childName));
        }

        /// <summary>
        /// 指定の型・名前の子孫要素を全て取得する
        /// </summary>
        /// <typeparam name="T">要素の型(インターフェイス可)</typeparam>
        /// <param name="parent">検索元</param>
        /// <param name="childName">名前(null・空の場合は型のみで検索)</param>
        /// <returns>見つかった要素</returns>
        public static List<T> FindChildren<T>(this DependencyObject parent, string childName = null)
        {
            // T has no constraint, so an interface type can be searched for; the list is built at
            // once, so the tree is walked a single time.
            return getDescendants(parent).OfType<T>().Where(c => isNameMatch(c, childName)).ToList();
        }

        /// <summary>
        /// 論理ツリーの子孫要素全てに処理を行う
        /// </summary>
        /// <param name="parent">親要素</param>
        /// <param name="action">各子孫要素への処理</param>
        public static void OperateLogicalChildren(this DependencyObject parent, Action<object> action)
        {
            if (parent == null || action == null) { return; }
            // The children are copied to a list first, so the action may change the collection
            // being walked. Recursion follows only DependencyObject children.
            foreach (var child in LogicalTreeHelper.GetChildren(parent).Cast<object>().ToList())
            {
                action(child);
                if (child is DependencyObject d)
                {
                    OperateLogicalChildren(d, action);
                }
            }
        }

        /// <summary>
        /// 要素の左下の位置をスクリーン座標(デバイスピクセル)で取得する
        /// </summary>
        /// <param name="element">対象要素</param>
        public static Point GetLeftUnderPoint(UIElement element)
        {
            if (element == null) { return new Point(); }
            // PointToScreen needs the element to be connected to a presentation source, which in
            // practice means it is shown.
            return element.PointToScreen(new Point(0, element.RenderSize.Height));
        }

        /// <summary>
        /// ウィンドウを指定位置に表示し、アクティブでなくなったら自動で閉じるようにする
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <param name="window">対象ウィンドウ</param>
        /// <param name="screenPoint">表示位置(スクリーン座標・デバイスピクセル)</param>
        public static void AddAutoCloseEvent(Window owner, Window window, Point screenPoint)
        {
            if (window == null) { return; }

            window.Owner = owner;
            window.WindowStartupLocation = WindowStartupLocation.Manual;

            // デバイスピクセルからWPFの座標へ変換
            var point = screenPoint;
            // For example, at 150% scaling the device point (300, 450) becomes (200, 300). With no
            // owner, or no composition target, the point is used as given.
            var source = owner == null ? null : PresentationSource.FromVisual(owner);
            if (source?.CompositionTarget != null)
            {
                point = source.CompositionTarget.TransformFromDevice.Transform(screenPoint);
            }
            window.Left = point.X;
            window.Top = point.Y;

            // Both handlers share this flag, so a Deactivated raised while the window is already
            // closing, or raised a second time, queues no further Close.
            bool isClosing = false;
            window.Closing += (sender, e) => { isClosing = true; };
            window.Deactivated += (sender, e) =>
            {
                if (isClosing) { return; }
                isClosing = true;
                // Closing inside Deactivated is deferred so the activation change can finish first.
                window.Dispatcher.BeginInvoke(new Action(() => window.Close()));
            };
        }

        /// <summary>
        /// 子孫要素全てに、型の合うイベント定義のイベントを設定する
        /// </summary>
        /// <param name="parent">親要素</param>
        /// <param name="definitions">イベント定義</param>
        public static void AddAllAssignableEventForControls(DependencyObject parent, List<EventDefinition> definitions)
        {
            if (parent == null || definitions == null || definitions.Count == 0) { return; }
            // The descendants are copied to a list first. Each element whose type fits at least
            // one definition's TargetType is passed on with the full definition list.
            foreach (var child in getDescendants(parent).ToList())
            {
                if (definitions.Any(d => d.TargetType != null && d.TargetType.IsAssignableFrom(child.GetType())))
                {
                    EventUtility.AddAllAssignableEvent(child, definitions);
                }
            }
        }
    }
}
