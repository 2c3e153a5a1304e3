/*
 * Provides the helpers that the template and content code relies on. Mouse-up runs the internal
 * callback, releases capture and clears the tab index waiting to capture the mouse.
 * UpdateContentControl re-assigns the selected tab's content when that content is not in a loaded
 * tree. The typed lookups fetch a template child or a resource and pass each result to a check
 * that can record it in the caller's failure list. Two nested types mark the grid and presenters
 * that UpdateContentInternal uses to cache tab content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace C1.WPF
{
    public partial class C1TabControl
    {

        #region MouseLeftButtonUp
        /// <summary>
        /// Used to cover for event subscriber of RoutedEvent. 
        /// </summary>
        internal Action InternalMouseLeftButtonUp = delegate { };

        private void C1TabControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The internal callback runs before capture is released, so its subscribers still see
            // the mouse state as it was during the press.
            InternalMouseLeftButtonUp();
            ReleaseMouseCapture();
            // -1 means no tab is waiting to take the mouse capture when its container is next
            // prepared.
            captureTabIndex = -1;
        }
        #endregion MouseLeftButtonUp

        #region SelectedContentUpdateEvent

        private void UpdateContentControl()
        {
            FrameworkElement element = SelectedContent as FrameworkElement;
            if (element != null)
            {
                if (!element.IsLoaded)
                {
                    C1TabItem selectedItem = SelectedItem as C1TabItem;
                    if (selectedItem != null)
                    {
                        if (selectedItem.IsLoaded)
                        {
                            // Setting Content to null and then back to the same element turns the
                            // assignment into a real change, so the tab item re-hosts an element
                            // that had fallen out of the loaded tree.
                            selectedItem.Content = null;
                            selectedItem.Content = element;
                        }
                    }
                }
            }
        }
        #endregion SelectedContentUpdateEvent

        #region Part Helpers
        private T GetTemplateChild<T>(string name, bool isRequired, ref string failedElements) where T : class
        {
            DependencyObject element = GetTemplateChild(name);

            // The failure list is passed by reference so that this check can add the part to the
            // caller's accumulated list.
            ApplyTemplateHelper.VerifyTemplateChild(
                typeof(T), "template part", name, element, isRequired, ref failedElements);

            return element as T;
        }

        private static T GetTemplateResource<T>(FrameworkElement templatedParent, string name, bool isRequired, ref string failedElements) where T : class
        {
            object resource = templatedParent.Resources[name];
            ApplyTemplateHelper.VerifyTemplateChild(
                typeof(T), "resource", name, resource, isRequired, ref failedElements);

            return resource as T;
        }

        private static Storyboard GetTemplateResource(FrameworkElement templatedParent, string name, bool isRequired, ref string failedElements)
        {
            return GetTemplateResource<Storyboard>(templatedParent, name, isRequired, ref failedElements);
        }
        #endregion Part Helpers

        private class ContentGrid : Grid
        {
            public ContentGrid()
            {
            }
        }

        private class TabContentPresenter : System.Windows.Controls.ContentPresenter
        {
            /// <summary>
            /// Holds the item, not necessarily its container, whose content this presenter shows.
            /// UpdateContentInternal compares it with SelectedItem and looks it up in Items.
            /// </summary>
            public object TabItemKey;
            public TabContentPresenter()
            {
            }
        }
    }
}
