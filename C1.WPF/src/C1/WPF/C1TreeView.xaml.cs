/*
 * Builds and templates the control. The constructor hooks Loaded and the focus events and runs
 * Initialize. OnApplyTemplate looks up the required "Scroll" and "Root" parts and sets up focus
 * state and template parts only when both are found. GotFocus and LostFocus write IsFocused, whose
 * change callback switches the visual state.
 */
#pragma warning disable 108
#pragma warning disable 1591

namespace C1.WPF
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Ink;
	using System.Windows.Media.Animation;

	using C1.Util.Licensing;

	public partial class C1TreeView
	{
		public C1TreeView()
		{
			this.Loaded += OnLoaded;
            this.GotFocus += OnGotFocus;
            this.LostFocus += OnLostFocus;
			this.Initialize();
		}

		/// <summary>
		/// _isLoaded stays true only when both parts resolve. On errors, a null template returns
		/// quietly, design mode returns without an exception, and at run time an
		/// InvalidOperationException carries the collected details.
		/// </summary>
		public override void OnApplyTemplate()
		{
			string errorInfo = string.Empty;

            base.OnApplyTemplate();

			_isLoaded = true;

			_elementScroll = GetTemplateChild<ScrollViewer>(ScrollElementName, true, ref errorInfo);
			_elementRoot = GetTemplateChild<Grid>(RootElementName, true, ref errorInfo);

			if (!string.IsNullOrEmpty(errorInfo))
			{
				_isLoaded = false;

				if (this.Template == null)
					return;

				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
						"Template cannot be applied to C1TreeView.\nDetails: {0}", errorInfo));
			}
			else
			{
                ChangeVisualStateFocus(false);
                PrepareTemplateParts();
            }
		}

		#region private_implementation

		/// <summary>
		/// errorInfo is passed by reference to ApplyTemplateHelper.VerifyTemplateChild, and
		/// OnApplyTemplate treats any non-empty result as failure.
		/// </summary>
		private T GetTemplateChild<T>(string name, bool required, ref string errorInfo) where T : class
		{
			DependencyObject part = GetTemplateChild(name);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, part, required, ref errorInfo);
			return part as T;
		}

		/// <summary>
		/// Looks the name up in the element's own Resources and reports problems through errorInfo
		/// in the same way.
		/// </summary>
		private static T GetResource<T>(FrameworkElement templatedElement, string name, bool required, ref string errorInfo) where T : class
		{
			object resourceItem = templatedElement.Resources[name];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", name, resourceItem, required, ref errorInfo);
			return resourceItem as T;
		}

		private static Storyboard GetExpandersResource(FrameworkElement templatedElement, string name, bool required, ref string errorInfo)
		{
			return GetResource<Storyboard>(templatedElement, name, required, ref errorInfo);
		}


        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            IsFocused = true;
        }

        /// <summary>
        /// Once loaded, sets the initial focus state without transitions.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
		{
			ChangeVisualStateFocus(false);
		}

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            IsFocused = false;
        }



        #endregion
    }
}
