/*
 * Attached properties that add keyboard, focus and drag handling to controls from XAML. Each
 * public property's changed callback subscribes static handlers to the element's events when the
 * value becomes true and removes them when it becomes false. Because WPF calls the callback only
 * when the value actually changes, setting true twice does not subscribe twice. EnterCommand moves
 * focus on Enter, and C1FlexGridEnterCommand leaves a grid from its last column. IsFocusSelect
 * selects a text box's content on keyboard focus, and AllowDrop sets text-box drag effects from a
 * global flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Behavior
{
    /// <summary>
    /// UIエレメント用ビヘイビア
    /// </summary>
    public class UIElementBehavior
    {
        /// <summary>Enterキーでフォーカスを移動させる処理のオン/オフ</summary>
        public static readonly DependencyProperty EnterCommandProperty
                = DependencyProperty.RegisterAttached(
                    "EnterCommand",
                    typeof(bool),
                    typeof(UIElementBehavior),
                    new UIPropertyMetadata(false, EnterCommandChanged));
        /// <summary>EnterキーでフォーカスをC1FlexGridの次のセルに移動させる</summary>
        public static readonly DependencyProperty C1FlexGridEnterCommandProperty
               = DependencyProperty.RegisterAttached(
                    "C1FlexGridEnterCommand",
                    typeof(bool),
                    typeof(UIElementBehavior),
                    new UIPropertyMetadata(false, C1FlexGridEnterCommandChanged));
        /// <summary>フォーカスのセル全体を反転させる処理のオン/オフ</summary>
        public static readonly DependencyProperty IsFocusSelectProperty
                = DependencyProperty.RegisterAttached(
                    "IsFocusSelect",
                    typeof(bool),
                    typeof(UIElementBehavior),
                    new UIPropertyMetadata(false, IsFocusSelectChanged));
        // IsFocusSelectの制御に使う。フォーカスを失う際に利用。setter/getterにprivate修飾子を付けて直感的に利用できないようにする
        private static readonly DependencyProperty isMouseFocus
                = DependencyProperty.RegisterAttached(
                    "isMouseFocus",
                    typeof(bool),
                    typeof(UIElementBehavior),
                    new UIPropertyMetadata(false));
        /// <summary>ドラッグアンドドロップの移動の受け入れ (コントロール ドロップ)　データを受け入れるかどうかの値</summary>
        public static readonly DependencyProperty AllowDropProperty = DependencyProperty.RegisterAttached(
            "AllowDrop",
            typeof(bool),
            typeof(UIElementBehavior),
            new UIPropertyMetadata(false, AllowDropChanged));
        #region EnterCommand
        /// <summary>
        /// The Get/Set pair follows the attached-property pattern so XAML can set EnterCommand on
        /// any element. The value defaults to false.
        /// </summary>
        public static bool GetEnterCommand(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnterCommandProperty);
        }
        public static void SetEnterCommand(DependencyObject obj, bool value)
        {
            obj.SetValue(EnterCommandProperty, value);
        }
        // コルール：EnterCommand→EnterCommandChanged→textBox_KeyDown／comboBox_PreviewKeyDown
        public static void EnterCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            UIElement elem = sender as UIElement;
            if (null == elem) return;
            // Combo boxes get a Preview handler so Enter is seen on the tunnelling pass, ahead of
            // the ComboBox's own key handling. Every other UIElement, not only text boxes, gets
            // the plain KeyDown handler.
            ComboBox cb = sender as ComboBox;
            if (GetEnterCommand(elem))
            {
                if (null == cb)
                {
                    elem.KeyDown += textBox_KeyDown;
                }
                else
                {
                    elem.PreviewKeyDown += comboBox_PreviewKeyDown;
                }
            }
            else
            {
                if (null == cb)
                {
                    // Removal mirrors the choice made when subscribing. The element's type is
                    // checked again rather than remembered.
                    elem.KeyDown -= textBox_KeyDown;
                }
                else
                {
                    elem.PreviewKeyDown -= comboBox_PreviewKeyDown;
                }
            }
        }
        // Enterキーが入力された時の処理（テキストボックス用）
        private static void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only a bare Enter moves focus, and with Shift, Ctrl or Alt held the key passes
            // through. The event is not marked handled, so other KeyDown listeners still see it.
            if ((Keyboard.Modifiers == ModifierKeys.None) && (e.Key == Key.Return))
            {
                ((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
        // Enterキーが入力された時の処理（コンボボックス用）
        private static void comboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((Keyboard.Modifiers == ModifierKeys.None) && (e.Key == Key.Return))
            {
                ComboBox cs = sender as ComboBox;
                if (null == cs) return;
                // The first Enter on a closed list opens it and marks the key handled, so nothing
                // else reacts to that press.
                if (!cs.IsDropDownOpen)
                {
                    cs.IsDropDownOpen = true;
                    e.Handled = true;
                }
                else
                {
                    // Enter on an open list only arranges for focus to move once the list closes.
                    // Removing before adding keeps a single subscription however many times Enter
                    // is pressed. The key is left unhandled so the ComboBox still processes it.
                    cs.DropDownClosed -= comboBox_DropDownClosed;
                    cs.DropDownClosed += comboBox_DropDownClosed;
                }
            }
        }
        // コンボボックスのドロップダウンが閉じたとき
        private static void comboBox_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox cs = sender as ComboBox;
            if (null == cs) return;
            // The handler unsubscribes itself, so only the first close after that Enter moves
            // focus.
            cs.DropDownClosed -= comboBox_DropDownClosed;
            ((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
        #endregion EnterCommand
        #region C1FlexGridEnterCommand
        // set/get
        public static bool GetC1FlexGridEnterCommand(DependencyObject obj)
        {
            return (bool)obj.GetValue(C1FlexGridEnterCommandProperty);
        }
        public static void SetC1FlexGridEnterCommand(DependencyObject obj, bool value)
        {
            obj.SetValue(C1FlexGridEnterCommandProperty, value);
        }
        // DependencyPropertyChangedEventArgs
        public static void C1FlexGridEnterCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            UIElement elem = sender as UIElement;
            if (null == elem) return;
            // Only C1FlexGrid instances are wired. On any other element the value is stored but
            // has no effect.
            if (!(sender is C1FlexGrid)) return;
            if (GetC1FlexGridEnterCommand(elem))
            {
                elem.PreviewKeyDown += c1FlexGrid_PreviewKeyDown;
            }
            else
            {
                elem.PreviewKeyDown -= c1FlexGrid_PreviewKeyDown;
            }
        }
        // KeyEventArgs
        private static void c1FlexGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys pressed while the selection is in any column but the last pass through
            // untouched, so inner columns keep the grid's usual behavior. For example, with 5
            // columns only Selection.Column 4 goes on to the Enter check.
            C1FlexGrid grid = sender as C1FlexGrid;
            if (null == grid) return;
            // 右端のセルでなければ処理しない
            if (grid.Selection.Column != grid.Columns.Count - 1) return;
            // Enter Key判定
            if ((Keyboard.Modifiers == ModifierKeys.None) && (e.Key == Key.Return))
            {
                #region C1FlexGridEx内の共通処理実行
                // C1FlexGridの共通処理を実施
                C1FlexGridEx.Grid_PreviewKeyDown(sender, e);
                // The shared grid handler gets the first chance. If it marks the key handled,
                // focus stays in the grid.
                if (e.Handled)
                {
                    // 共通で処理済みであれば、処理終了
                    return;
                }
                #endregion
                // フォーカスを当てる操作を実行する前にFlexGridの編集を完了させる。入力したが編集中で確定していないテキストを正しく扱えるようにする
                // このタイミングで行わないと、フォーカス移動する前にFlexGridの編集が終了しているので、アプリケーションで定義したExitCellEditイベントは呼ばれない
                grid.FinishEditing();

                // フォーカスを次の兄弟要素に移動
                ((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                // 移動後のセルに対して、「Home」キーを送信する
                PresentationUtility.SendKey(System.Windows.Input.Key.Home);

                // Marking the key handled keeps later handlers for this Enter from acting after
                // focus has already left the grid.
                e.Handled = true;
                return;
            }
        }
        #endregion C1FlexGridEnterCommand
        #region IsFocusSelect
        // set/get
        public static bool GetIsFocusSelect(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusSelectProperty);
        }
        public static void SetIsFocusSelect(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusSelectProperty, value);
        }

        // DependencyPropertyChangedEventArgs
        public static void IsFocusSelectChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            UIElement elem = sender as UIElement;
            if (null == elem) return;
            if (GetIsFocusSelect(elem))
            {
                // The three handlers work as a set. PreviewMouseDown flags mouse-started focus,
                // GotFocus selects everything only when the flag is clear, and LostFocus clears
                // the flag for the next time.
                elem.PreviewMouseDown += textBox_PreviewMouseDown;
                elem.GotFocus += textBox_GotFocus;
                elem.LostFocus += textBox_LostFocus;
            }
            else
            {
                elem.PreviewMouseDown -= textBox_PreviewMouseDown;
                elem.GotFocus -= textBox_GotFocus;
                elem.LostFocus -= textBox_LostFocus;
            }
        }

        // マウスでフォーカスを得た場合は全選択しない
        static void textBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            UIElement elem = sender as UIElement;
            if (null == elem) return;
            // The flag is set for any UIElement, before the TextBox check, and stays set until the
            // element loses focus.
            setIsMouseFocus(elem, true);

            TextBox tb = sender as TextBox;
            if (null == tb) return;

            // フォーカスが無い場合は選択を解除する
            if (!tb.IsFocused)
            {
                // A click on an unfocused box drops any selection left from earlier, so the text
                // is not shown highlighted after a mouse focus.
                tb.SelectionLength = 0;
            }
        }

        static void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            UIElement elem = sender as UIElement;
            if (null == elem) return;
            // Focus that arrives by Tab or by MoveFocus, such as through EnterCommand, selects the
            // whole text. Focus that follows a mouse press does not.
            if (getIsMouseFocus(elem)) return;
            TextBox tb = sender as TextBox;
            if (null == tb) return;
            tb.SelectAll();
        }

        static void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            UIElement elem = sender as UIElement;
            if (null == elem) return;
            // Clearing the flag here makes the next keyboard focus select everything again.
            setIsMouseFocus(elem, false);
        }

        /// <summary>
        /// The flag is stored per element as an attached value, so the static handlers share no
        /// state between controls. The private accessors keep it inside this class.
        /// </summary>
        private static bool getIsMouseFocus(DependencyObject obj)
        {
            return (bool)obj.GetValue(isMouseFocus);
        }

        private static void setIsMouseFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(isMouseFocus, value);
        }
        #endregion IsFocusSelect

        #region AllowDrop
        public static bool GetAllowDrop(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowDropProperty);
        }
        public static void SetAllowDrop(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowDropProperty, value);
        }
        public static void AllowDropChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            UIElement elem = sender as UIElement;
            if (null == elem) return;
            // Only TextBox elements are wired, and on other elements the stored value has no
            // effect.
            if (!(sender is TextBox)) return;

            if (GetAllowDrop(elem))
            {
                // Both handlers are needed so that the effect is set when the drag first enters
                // and again on every move over the box.
                elem.PreviewDragOver += textBox_PreviewDragOver;
                elem.PreviewDragEnter += textBox_PreviewDragEnter;

            }
            else
            {
                elem.PreviewDragOver -= textBox_PreviewDragOver;
                elem.PreviewDragEnter -= textBox_PreviewDragEnter;
            }
        }

        // テキスト用
        private static void textBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            // The effect depends only on the static DataManagementSys.IsStartFrom flag, read at
            // each event, and not on the dragged data. True refuses the drop and false allows a
            // move.
            if (DataManagementSys.IsStartFrom)
            {
                e.Effects = DragDropEffects.None;
            }
            else
            {
                e.Effects = DragDropEffects.Move;
            }
            // Handling the preview event stops later DragOver handlers, including the TextBox's
            // own, from replacing the effect set here.
            e.Handled = true;  // Stop propagation
        }

        private static void textBox_PreviewDragEnter(object sender, DragEventArgs e)
        {
            if (DataManagementSys.IsStartFrom)
            {
                e.Effects = DragDropEffects.None;
            }
            else
            {
                e.Effects = DragDropEffects.Move;
            }
            // The same rule is applied on entry, so the effect is already correct when the drag
            // arrives.
            e.Handled = true;  // Stop propagation
        }
        #endregion
    }
}
