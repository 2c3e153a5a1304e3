/*
 * A WPF content control for one list viewer item that keeps two visual state groups in step:
 * Preview or Full follows the State dependency property, and Normal or Disabled follows IsEnabled.
 * States are set without transitions when the template is applied and when the item loads, and
 * with transitions when State or IsEnabled changes later. Besides its Content, the item carries
 * PreviewContent and PreviewContentTemplate for its template to show. Every state switch goes
 * through VisualStateHelper.GoToState.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
	/// <summary>
	/// Represents an item visual in the list viewer control.
	/// </summary>
	[TemplateVisualState(Name = "Preview", GroupName = "PreviewStates")]
	[TemplateVisualState(Name = "Full", GroupName = "PreviewStates")]
	[TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
	public class C1ListViewerItem : ContentControl
	{
		#region Attributes

		#region State dependency property

		/// <summary>
		/// Defaults to Full. Any change to State runs ChangeVisualStatePreview with transitions, so
		/// a switch to Preview or back is animated.
		/// </summary>
		public static readonly DependencyProperty StateProperty =
			DependencyProperty.Register("State", typeof(C1ListBoxItemState), typeof(C1ListViewerItem), 
			new PropertyMetadata(C1ListBoxItemState.Full, (a, b) => (a as C1ListViewerItem).ChangeVisualStatePreview(true)));

		public C1ListBoxItemState State
		{
			get
			{
				return (C1ListBoxItemState)GetValue(StateProperty);
			}
			set
			{
				SetValue(StateProperty, value);
			}
		}

		#endregion State dependency property

		#region PreviewContent dependency property

		public static readonly DependencyProperty PreviewContentProperty = 
			DependencyProperty.Register("PreviewContent", typeof(object), typeof(C1ListViewerItem), null);

		public object PreviewContent
		{
			get
			{
				return GetValue(PreviewContentProperty);
			}
			set
			{
				SetValue(PreviewContentProperty, value);
			}
		}

		#endregion PreviewContent dependency property

		#region PreviewContentTemplate dependency property

		public static readonly DependencyProperty PreviewContentTemplateProperty = 
			DependencyProperty.Register("PreviewContentTemplate", typeof(DataTemplate), typeof(C1ListViewerItem), null);

		public DataTemplate PreviewContentTemplate
		{
			get
			{
				return (DataTemplate)GetValue(PreviewContentTemplateProperty);
			}
			set
			{
				SetValue(PreviewContentTemplateProperty, value);
			}
		}

		#endregion PreviewContentTemplate dependency property

		#endregion Attributes

		#region Public functions

		static C1ListViewerItem()
		{
			// Points the default style key at this type so the theme style defined for
			// C1ListViewerItem is picked up instead of the ContentControl style.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(C1ListViewerItem), new FrameworkPropertyMetadata(typeof(C1ListViewerItem)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1ListViewerItem"/> class.
		/// </summary>
		public C1ListViewerItem()
		{
			// Loaded re-applies both state groups without transitions, so an item that loads after
			// its template was applied still shows its current State and IsEnabled.
			Loaded += new RoutedEventHandler(OnLoaded);
			// Only the Normal/Disabled group depends on IsEnabled, so only that group is refreshed
			// here, with transitions.
			IsEnabledChanged += new DependencyPropertyChangedEventHandler(OnIsEnabledChanged);
		}

		/// <summary>
		/// Invoked whenever application code or internal processes (such as a rebuilding layout pass) 
		/// call ApplyTemplate. In simplest terms, this means the method is called just before a UI 
		/// element displays in an application.
		/// </summary>
		public override void OnApplyTemplate()
		{
			string templateInvalidMsg = String.Empty;

			base.OnApplyTemplate();

			// Marks the item as having a template applied; it is set back to false when a template
			// error message is present.
			_isLoaded = true;

			if (!string.IsNullOrEmpty(templateInvalidMsg))
			{
				_isLoaded = false;

				// no template yet -> allow template to be corrected
				if (null == this.Template)
				{
					return;
				}
				if (!PlatformIndependent.IsInDesignMode(this))
				{
					throw new InvalidOperationException(String.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Template cannot be applied to C1ListViewerItem.\nDetails: {0}", templateInvalidMsg));
				}
			}
			else
			{
				// Puts the freshly applied template into the states that match State and IsEnabled
				// at once, without animating from its defaults.
				ChangeVisualStatePreview(false);
				ChangeVisualStateCommon(false);
			}
		}

		#endregion Public functions

		#region Protected functions

		protected void ChangeVisualStatePreview(bool useTransitions)
		{
			// Only Preview maps to the Preview state; every other State value shows Full.
			if (State == C1ListBoxItemState.Preview)
			{
				VisualStateHelper.GoToState(this, "Preview", useTransitions);
			}
			else
			{
				VisualStateHelper.GoToState(this, "Full", useTransitions);
			}
		}

		protected void ChangeVisualStateCommon(bool useTransitions)
		{
			if (IsEnabled)
			{
				VisualStateHelper.GoToState(this, "Normal", useTransitions);
			}
			else
			{
				VisualStateHelper.GoToState(this, "Disabled", useTransitions);
			}
		}

		#endregion Protected functions

		#region Private functions

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			ChangeVisualStatePreview(false);
			ChangeVisualStateCommon(false);
		}

		private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ChangeVisualStateCommon(true);
		}

		#endregion Private functions

		#region Implementation

		private bool _visualStateSuppressed = false;
		internal bool VisualStateSuppressed { get { return _visualStateSuppressed; } set { _visualStateSuppressed = value; } }

		internal bool _isLoaded;

		#endregion
	}
}
