/*
 * Keeps a panel's children for reuse. RemoveChild parks each non-dirty element in a stack keyed by
 * its IGridOperations.GetState() value, and GenerateChild pops from the stack for the requested
 * key before it falls back to the supplied factory. In ActivationMode.Enabled a parked element
 * stays in Children and is only collapsed, while other non-zero modes take it out of Children and
 * add it back on reuse. The zero mode recycles nothing. GenerateChild, ClearChildren and each
 * non-dirty RemoveChild raise PanelChanged. The two clip helpers cut a presenter down to the span
 * between two offsets along one axis.
 */
using C1.WPF;
using C1.WPF.DataGrid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Represents an element that contains a virtualized collection of UIElements. The panel's children and recycled containers.
    /// </summary>
    public abstract class RecyclingPanel : Panel
    {
        /// <summary>
        /// Set to Enabled by the constructor; RemoveChild and GenerateChild compare it against zero
        /// and against Enabled.
        /// </summary>
        internal ActivationMode recyclingMode;
        private EventHandler panelChanged;
        /// <summary>
        /// Parked elements per state key. An element here is either a collapsed child (Enabled
        /// mode) or detached from Children (other non-zero modes); ClearChildren empties the whole
        /// map.
        /// </summary>
        internal Dictionary<object, Stack<UIElement>> recycledStacks = new Dictionary<object, Stack<UIElement>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="RecyclingPanel"/> class.
        /// </summary>
        protected RecyclingPanel()
        {
            recyclingMode = ActivationMode.Enabled;
        }

        internal event EventHandler PanelChanged
        {
            add
            {
                // Lock-free subscribe: combine with a snapshot of the list, publish it with
                // CompareExchange, and retry if another thread swapped the delegate in between.
                EventHandler eventHandler = panelChanged;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref panelChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove.
                EventHandler eventHandler = panelChanged;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref panelChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        private Stack<UIElement> GetRecycledStack(object key)
        {
            Stack<UIElement> value = null;
            // A null key yields null, so the caller skips recycling; a key not seen before gets an
            // empty stack created on first use.
            if (key != null && !recycledStacks.TryGetValue(key, out value))
            {
                value = new Stack<UIElement>();
                recycledStacks[key] = value;
            }
            return value;
        }

        internal virtual void RemoveChild(UIElement element)
        {
            // Direct cast, so an element that does not implement IGridOperations throws here.
            IGridOperations operations = (IGridOperations)element;
            // Dirty elements are left as they are: no reset, no removal and no PanelChanged.
            if (operations.IsDirty)
            {
                return;
            }
            bool flag = false;
            if (recyclingMode != 0)
            {
                Stack<UIElement> stack = GetRecycledStack(operations.GetState());
                if (stack != null)
                {
                    stack.Push(element);
                    // In Enabled mode the element stays among Children, collapsed, so
                    // GenerateChild can show it again without re-adding it.
                    if (recyclingMode == ActivationMode.Enabled)
                    {
                        HideElement(element);
                        flag = true;
                    }
                }
            }
            // Each non-dirty element is reset, whether it was parked or is being dropped.
            operations.Reset();
            // A collapsed child only needs a new measure pass. Any other element is removed from
            // Children, including one parked in a non-Enabled mode or one with a null state key.
            if (flag)
            {
                InvalidateMeasure();
            }
            else
            {
                Children.Remove(element);
            }
            OnPanelChanged();
        }

        internal void RemoveRecyclableChildren()
        {
            // Snapshot first, because RemoveChild can remove entries from Children while the loop
            // runs.
            UIElement[] array = new UIElement[Children.Count];
            Children.CopyTo(array, 0);
            UIElement[] array2 = array;
            foreach (UIElement uIElement in array2)
            {
                if (uIElement as IGridOperations is IGridOperations { IsDirty: false })
                {
                    RemoveChild(uIElement);
                }
            }
        }

        internal virtual void ClearChildren()
        {
            // Reset runs only on non-dirty IGridOperations children, but the Clear below then
            // drops all children, dirty ones included.
            foreach (UIElement element in TypedCollectionWrapperExtensions.GetTypedUIElementCollectionWrapper(Children).ToList())
            {
                IGridOperations item = element as IGridOperations;
                if (!(item is { IsDirty: false }))
                {
                    continue;
                }
                item.Reset();
            }
            Children.Clear();
            // Parked elements are discarded along with their stacks, so later GenerateChild calls
            // build fresh elements.
            foreach (KeyValuePair<object, Stack<UIElement>> item2 in recycledStacks)
            {
                item2.Value.Clear();
            }
            recycledStacks.Clear();
            OnPanelChanged();
        }

        internal virtual UIElement GenerateChild(object key, Func<UIElement> createChild)
        {
            UIElement uIElement = null;
            if (recyclingMode != 0)
            {
                Stack<UIElement> stack = GetRecycledStack(key);
                // A null key or an empty stack falls through to createChild below.
                if (stack != null && stack.Count > 0)
                {
                    uIElement = stack.Pop();
                    IGridOperations operations = (IGridOperations)uIElement;
                    ShowElement(uIElement);
                    // Outside Enabled mode the element was detached when it was parked, so it has
                    // to be added back. Apply runs after the element is visible again.
                    if (recyclingMode != ActivationMode.Enabled)
                    {
                        Children.Add(uIElement);
                    }
                    operations.Apply();
                }
            }
            // Elements from the factory are always added to Children.
            if (uIElement == null)
            {
                uIElement = createChild();
                Children.Add(uIElement);
            }
            OnPanelChanged();
            return uIElement;
        }

        internal void HideElement(UIElement element)
        {
            element.Visibility = Visibility.Collapsed;
        }

        internal void ShowElement(UIElement element)
        {
            element.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Clips the element horizontally at the presenter.
        /// </summary>
        /// <param name="presenter">The presenter element.</param>
        /// <param name="presenterRenderWidth">The render width of the presenter element.</param>
        /// <param name="presenterRenderHeight">The render height of the presenter element.</param>
        /// <param name="topOffset">The top offset which is used by the element to clip.</param>
        /// <param name="bottomOffset">The bottom offsets which is used by the element to clip.</param>
        /// <param name="offset">The current offset of the presenter element.</param>
        protected void ClipPresenterHorizontally(UIElement presenter, double presenterRenderWidth, double presenterRenderHeight, double topOffset, double bottomOffset, double offset)
        {
            // num is the amount cut from the top and num2 is the clip height. Example: offset 90,
            // height 150, topOffset 100 and bottomOffset 200 give num 10 and num2 200 - 90 - 10 =
            // 100. The clip Rect is then (0, 10, width, 100), which shows the part from 100 to
            // 200.
            double num = 0.0;
            double num2 = presenterRenderHeight;
            if (offset < topOffset)
            {
                num = topOffset - offset;
            }
            if (offset + presenterRenderHeight > bottomOffset)
            {
                num2 = Math.Max(0.0, bottomOffset - offset - num);
            }
            // The clip is cleared when the presenter lies fully between the two offsets.
            if (num > 0.0 || num2 != presenterRenderHeight)
            {
                presenter.Clip = new RectangleGeometry
                {
                    Rect = new Rect(0.0, num, presenterRenderWidth, num2)
                };
            }
            else
            {
                presenter.Clip = null;
            }
        }

        /// <summary>
        /// Clips the element vertically at the presenter.
        /// </summary>
        /// <param name="presenter">The presenter element.</param>
        /// <param name="presenterRenderWidth">The render width of the presenter element.</param>
        /// <param name="presenterRenderHeight">The render height of the presenter element.</param>
        /// <param name="leftOffset">The left offset which is used by the element to clip.</param>
        /// <param name="rightOffset">The right offsets which is used by the element to clip.</param>
        /// <param name="offset">The current offset of the presenter element.</param>
        protected void ClipPresenterVertically(UIElement presenter, double presenterRenderWidth, double presenterRenderHeight, double leftOffset, double rightOffset, double offset)
        {
            // Same rule as ClipPresenterHorizontally, applied along x: num is cut from the left,
            // and num2 is the clip width, bounded at zero when the presenter is past rightOffset.
            double num = 0.0;
            double num2 = presenterRenderWidth;
            if (offset < leftOffset)
            {
                num = leftOffset - offset;
            }
            if (offset + presenterRenderWidth > rightOffset)
            {
                num2 = Math.Max(0.0, rightOffset - offset - num);
            }
            if (num > 0.0 || num2 != presenterRenderWidth)
            {
                presenter.Clip = new RectangleGeometry
                {
                    Rect = new Rect(num, 0.0, num2, presenterRenderHeight)
                };
            }
            else
            {
                presenter.Clip = null;
            }
        }

        private void OnPanelChanged()
        {
            if (panelChanged != null)
            {
                panelChanged(this, new EventArgs());
            }
        }

        public override string ToString()
        {
            // For example, "Children 5, Keys [k,2]" means five children and one key k that holds
            // two parked elements.
            return $"Children {Children.Count}, Keys [{string.Join(";", recycledStacks.Select((KeyValuePair<object, Stack<UIElement>> entry) => string.Format("{0},{1}", entry.Key, entry.Value.Count)).ToArray())}]";
        }
    }
}
