using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using C1.Util.Licensing;

namespace C1.WPF
{
	/// <summary>
	/// Represents a control for selecting files in a WPF application.
	/// </summary>
	[System.ComponentModel.LicenseProvider]
	[TemplatePart(Name = TextElementName, Type = typeof(C1TextBoxBase))]
	[TemplatePart(Name = BrowseElementName, Type = typeof(Button))]
	[TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
	[TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
	[TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
	[TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
	[TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
	[StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
	public class C1FilePicker : Control, INotifyPropertyChanged
	{
		#region fields

		OpenFileDialog _m_fileDialog;
		bool _m_hasSelectedFiles;

		internal C1TextBoxBase _elementText;
		internal const string TextElementName = "Text";
		internal Button _elementBrowse;
		internal const string BrowseElementName = "Browse";
		public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(C1FilePicker), new PropertyMetadata(TextAlignment.Left));
		/// <summary>
		/// This property is only written through the internal Text setter. The getter reads the
		/// template text box instead, so the two can differ.
		/// </summary>
		internal static readonly DependencyProperty TextProperty = DependencyProperty.Register(TextElementName, typeof(string), typeof(C1FilePicker), null);
		public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.Register("IsFocused", typeof(bool), typeof(C1FilePicker), new PropertyMetadata(IsFocusedPropertyChangedCallback));
		/// <summary>
		/// The default watermark comes from a localized resource and is shown when no file is
		/// selected.
		/// </summary>
		public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(object), typeof(C1FilePicker), new PropertyMetadata(C1.Silverlight.Resources.C1_Silverlight.SelectAFile));
		public static readonly DependencyProperty BrowseContentProperty = DependencyProperty.Register("BrowseContent", typeof(object), typeof(C1FilePicker), new PropertyMetadata("···"));
		public static readonly DependencyProperty MultiselectProperty = DependencyProperty.Register("Multiselect", typeof(bool), typeof(C1FilePicker), new PropertyMetadata(MultiselectChangedCallback));
		public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(string), typeof(C1FilePicker), new PropertyMetadata(FilterChangedCallback));
		public static readonly DependencyProperty FilterIndexProperty = DependencyProperty.Register("FilterIndex", typeof(int), typeof(C1FilePicker), new PropertyMetadata(FilterIndexChangedCallback));
		public static readonly DependencyProperty SelectedFileProperty = DependencyProperty.Register("SelectedFile", typeof(FileInfo), typeof(C1FilePicker), new PropertyMetadata(SelectedFileChangedCallback));
		public static readonly DependencyProperty SelectedFilesProperty = DependencyProperty.Register("SelectedFiles", typeof(IEnumerable<FileInfo>), typeof(C1FilePicker), new PropertyMetadata(SelectedFilesPropertyChangedCallback));
		public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(C1FilePicker), null);
		public static readonly DependencyProperty InitialDirectoryProperty = DependencyProperty.Register("InitialDirectory", typeof(string), typeof(C1FilePicker), new PropertyMetadata(InitialDirectoryChangedCallback));
		public static readonly DependencyProperty FocusCuesVisibilityProperty = DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), typeof(C1FilePicker), new PropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty DisabledCuesVisibilityProperty = DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), typeof(C1FilePicker), new PropertyMetadata(Visibility.Visible));
		private EventHandler<PropertyChangedEventArgs<bool>> _isMouseOverChangedEvent;
		internal static readonly DependencyProperty ForceMouseOverProperty = DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1FilePicker), new PropertyMetadata(ForceMouseOverPropertyChangedCallback));
		public static readonly DependencyProperty ValidationDecoratorStyleProperty = DependencyProperty.Register("ValidationDecoratorStyle", typeof(Style), typeof(C1FilePicker), null);
		public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1FilePicker), null);
		public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register("SelectionBackground", typeof(Brush), typeof(C1FilePicker), null);
		public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register("SelectionForeground", typeof(Brush), typeof(C1FilePicker), null);
		public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1FilePicker), null);
		public static readonly DependencyProperty FocusBrushProperty = DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1FilePicker), null);
		public static readonly DependencyProperty ButtonBackgroundProperty = DependencyProperty.Register("ButtonBackground", typeof(Brush), typeof(C1FilePicker), null);
		public static readonly DependencyProperty ButtonForegroundProperty = DependencyProperty.Register("ButtonForeground", typeof(Brush), typeof(C1FilePicker), null);

		#endregion

		#region type description

		/// <summary>
		/// Updates the common visual state (normal, mouse over or disabled).
		/// </summary>
		/// <param name="useTransitions">if set to <c>true</c> indicates that transitions should be used.</param>
		protected void ChangeVisualStateCommon(bool useTransitions)
		{
			// Disabled takes priority over mouse over, and ForceMouseOver shows the hover state
			// even when the pointer is elsewhere.
			if (IsEnabled)
			{
				if (IsMouseOver || ForceMouseOver)
				{
					VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
					return;
				}
				VisualStateHelper.GoToState(this, "Normal", useTransitions);
				return;
			}
			VisualStateHelper.GoToState(this, "Disabled", useTransitions);
		}

		/// <summary>
		/// Updates the focus visual state (focused or unfocused).
		/// </summary>
		/// <param name="useTransitions">if set to <c>true</c> indicates that transitions should be used.</param>
		protected void ChangeVisualStateFocus(bool useTransitions)
		{
			if (IsFocused)
			{
				VisualStateHelper.GoToState(this, "Focused", useTransitions);
				return;
			}
			VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
		}

		/// <summary>
		/// Initializes the <see cref="C1FilePicker"/> class.
		/// </summary>
		static C1FilePicker()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(C1FilePicker), new FrameworkPropertyMetadata(typeof(C1FilePicker)));
		}

		void Init()
		{
			// The license check runs from the instance constructor, so it happens for every
			// control created.
			C1.Util.Licensing.LicenseHelper.License(typeof(C1FilePicker), this);
			// One dialog instance lives for the whole life of the control, so its chosen names
			// also act as the fallback selection state for OpenRead, SelectedFileName and the
			// multiselect text.
			_m_fileDialog = new OpenFileDialog();
			// Tab moves past the control as a whole instead of cycling through the template parts.
			KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.None);
		}

		void AttachTextEvents()
		{
			// Attaching the handler fills the text right away, so a selection made before the
			// template was applied is shown once the template arrives.
			_elementText.KeyDown += OnTextKeyDown;
			UpdateText();
		}

		void AttachBrowseEvents()
		{
			_elementBrowse.Click += OnBrowseClick;
		}

		void ResetProperties()
		{
			// The text box only shows the selection. Users change it through browsing, or clear it
			// with Delete.
			if (_elementText != null)
			{
				_elementText.IsReadOnly = true;
			}
		}

		/// <summary>
		/// Text is recomputed because the display source changes between the dialog names and
		/// SelectedFileName. The selection itself is kept.
		/// </summary>
		void OnMultiselectChanged(bool oldValue)
		{
			UpdateFileDialog();
			UpdateText();
		}

		void OnFilterChanged(string oldValue)
		{
			UpdateFileDialog();
		}

		void OnFilterIndexChanged(int oldValue)
		{
			UpdateFileDialog();
		}

		/// <summary>
		/// Returns a string representation of the current selection.
		/// </summary>
		/// <returns></returns>
		private string GetText()
		{
			return _elementText.Text;
		}

		/// <summary>
		/// Raises the <see cref="SelectedFilesChanged"/> event.
		/// </summary>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected virtual void OnSelectedFilesChanged(EventArgs e)
		{
			if (SelectedFilesChanged != null)
			{
				SelectedFilesChanged(this, e);
			}
		}

		/// <summary>
		/// Opens the selected file.
		/// </summary>
		/// <returns></returns>
		public Stream OpenRead()
		{
			if (SelectedFile != null)
			{
				return SelectedFile.OpenRead();
			}
			// When SelectedFile is null, for example after a SecurityException or in multiselect
			// mode, this falls back to the dialog's first chosen file. OpenFile throws if no file
			// has ever been chosen.
			return _m_fileDialog.OpenFile();
		}

		/// <summary>
		/// Gets the name of the selected file without the path information. 
		/// </summary>
		public string SelectedFileName
		{
			get
			{
				if (SelectedFile != null)
				{
					return SelectedFile.Name;
				}
				// Returns the dialog's last chosen name when no SelectedFile is set. After Reset
				// this is empty.
				return _m_fileDialog.SafeFileName;
			}
		}

		/// <summary>
		/// Wraps each name in double quotes so that names containing spaces stay distinct in the
		/// joined text. For example, my file.txt becomes "my file.txt".
		/// </summary>
		private List<string> FileNamesWithQuotas
		{
			get
			{
				var list = new List<string>();
				foreach (var name in _m_fileDialog.SafeFileNames)
				{
					list.Add("\"" + name + "\"");
				}
				return list;
			}
		}

		/// <summary>
		/// Indicates whether any file is selected.
		/// </summary>
		public bool HasSelectedFiles
		{
			get
			{
				return _m_hasSelectedFiles;
			}
		}

		/// <summary>
		/// Clears the current file selection.
		/// </summary>
		public void ClearSelection()
		{
			// Reset also clears Filter, FilterIndex, Multiselect and InitialDirectory on the
			// dialog, so UpdateFileDialog must follow it to copy those property values back in.
			// Swapping these two lines would leave the dialog unfiltered.
			_m_fileDialog.Reset();
			UpdateFileDialog();
			// The flag is cleared before the SelectedFile and SelectedFiles setters run, because
			// their change callbacks raise HasSelectedFiles and listeners must read false.
			_m_hasSelectedFiles = false;
			SelectedFile = null;
			SelectedFiles = null;
			// The text is emptied last because the property callbacks above call UpdateText, which
			// could write SafeFileName back in. Once Reset has run, that name is expected to be
			// empty.
			if (_elementText != null)
			{
				_elementText.Text = string.Empty;
			}
			OnSelectedFilesChanged(new EventArgs());
		}

		private void Browse()
		{
			// ShowDialog returns a nullable bool; .Value is safe here because the WPF
			// OpenFileDialog always returns true or false once the dialog closes, never null.
			if (_m_fileDialog.ShowDialog().Value)
			{
				_m_hasSelectedFiles = true;
				try
				{
					if (Multiselect)
					{
						// Only one of SelectedFiles and SelectedFile is set per browse, chosen by
						// the current Multiselect value. The other keeps whatever it held before.
						SelectedFiles = new ReadOnlyCollection<FileInfo>(
							_m_fileDialog.FileNames.Select(s => new FileInfo(s)).ToList());
					}
					else
					{
						SelectedFile = new FileInfo(_m_fileDialog.FileName);
					}
				}
				catch (SecurityException)
				{
					UpdateText();
				}
				// This runs even when the try block hit a SecurityException, so HasSelectedFiles
				// becomes true and SelectedFilesChanged fires whenever the user confirmed the
				// dialog, whether or not a FileInfo was built.
				_m_hasSelectedFiles = true;
				OnSelectedFilesChanged(new EventArgs());
			}
		}

		void OnBrowseClick(object sender, RoutedEventArgs e)
		{
			Browse();
		}

		void OnTextKeyDown(object sender, KeyEventArgs e)
		{
			// Delete clears the whole selection. No other key edits the read-only text.
			if (e.Key == Key.Delete)
			{
				ClearSelection();
			}
		}

		/// <summary>
		/// SelectedFileName depends on SelectedFile, so its change is raised here. SelectedFiles
		/// does not affect it.
		/// </summary>
		private void OnSelectedFileChanged(FileInfo oldValue)
		{
			UpdateText();
			RaisePropertyChanged("HasSelectedFiles");
			RaisePropertyChanged("SelectedFileName");
		}

		private void OnSelectedFilesChanged(IEnumerable<FileInfo> oldValue)
		{
			UpdateText();
			RaisePropertyChanged("HasSelectedFiles");
		}

		void UpdateFileDialog()
		{
			_m_fileDialog.Multiselect = Multiselect;
			// Setting Filter throws ArgumentException when the pattern is malformed, and that
			// exception is not caught here. Only ArgumentOutOfRangeException is swallowed, and in
			// that case the assignments that follow the failing one are skipped.
			try
			{
				_m_fileDialog.Filter = Filter;
				_m_fileDialog.FilterIndex = FilterIndex;
			}
			catch (ArgumentOutOfRangeException)
			{
			}
			// This is set outside the try block so the start folder still reaches the dialog when
			// the filter assignments were skipped.
			_m_fileDialog.InitialDirectory = InitialDirectory;
		}

		void UpdateText()
		{
			// UpdateText can run from property callbacks before any template has been applied, so
			// a missing text part means nothing is shown.
			if (_elementText != null)
			{
				if (Multiselect)
				{
					// In multiselect mode the text always comes from the dialog's names, not from
					// SelectedFiles. For example, a.txt and b.txt show as "a.txt" "b.txt",
					// separated by a single space.
					_elementText.Text = string.Join(" ", FileNamesWithQuotas.ToArray());
				}
				else
				{
					// In single mode, SelectedFileName prefers SelectedFile and falls back to the
					// dialog's SafeFileName.
					_elementText.Text = SelectedFileName;
				}
			}
		}

		void OnInitialDirectoryChanged(string oldValue)
		{
			UpdateFileDialog();
		}

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Sends a notification that a particular property has changed.
		/// </summary>
		/// <param name="propertyName">The name of the property that changed.</param>
		protected void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		#region public interface

		/// <summary>
		/// Gets or sets the alignment of the text.
		/// </summary>
		public TextAlignment TextAlignment
		{
			get { return (TextAlignment)GetValue(TextAlignmentProperty); }
			set { SetValue(TextAlignmentProperty, value); }
		}

		internal string Text
		{
			get { return GetText(); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// Gets a value indicating whether the control has focus.
		/// </summary>
		public bool IsFocused
		{
			get { return (bool)GetValue(IsFocusedProperty); }
			private set { SetValue(IsFocusedProperty, value); }
		}

		private static void IsFocusedPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as C1FilePicker).ChangeVisualStateFocus(true);
		}

		/// <summary>
		/// Gets or sets the object that is displayed in the FilePicker textbox when no file is selected.
		/// </summary>
		public object Watermark
		{
			get { return GetValue(WatermarkProperty); }
			set { SetValue(WatermarkProperty, value); }
		}

		/// <summary>
		/// Gets or sets content of the browse button.
		/// </summary>
		public object BrowseContent
		{
			get { return GetValue(BrowseContentProperty); }
			set { SetValue(BrowseContentProperty, value); }
		}

		/// <summary>
		/// Gets or sets value indicating whether it is allowed to select multiple files.
		/// </summary>
		public bool Multiselect
		{
			get { return (bool)GetValue(MultiselectProperty); }
			set { SetValue(MultiselectProperty, value); }
		}

		private static void MultiselectChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var filePicker = d as C1FilePicker;
			var oldValue = (bool)e.OldValue;
			filePicker.OnMultiselectChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the file type into the file dialog.
		/// </summary>
		public string Filter
		{
			get { return (string)GetValue(FilterProperty); }
			set { SetValue(FilterProperty, value); }
		}

		private static void FilterChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var filePicker = d as C1FilePicker;
			var oldValue = (string)e.OldValue;
			filePicker.OnFilterChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the number that specifies default file filter from Filter property in the file dialog.
		/// </summary>
		public int FilterIndex
		{
			get { return (int)GetValue(FilterIndexProperty); }
			set { SetValue(FilterIndexProperty, value); }
		}

		private static void FilterIndexChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var filePicker = d as C1FilePicker;
			var oldValue = (int)e.OldValue;
			filePicker.OnFilterIndexChanged(oldValue);
		}

		/// <summary>
		/// Gets the selected file.
		/// </summary>
		public FileInfo SelectedFile
		{
			get { return (FileInfo)GetValue(SelectedFileProperty); }
			set { SetValue(SelectedFileProperty, value); }
		}

		private static void SelectedFileChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var filePicker = d as C1FilePicker;
			var oldValue = (FileInfo)e.OldValue;
			filePicker.OnSelectedFileChanged(oldValue);
		}

		/// <summary>
		/// Occurs when selected file(s) have been changed.
		/// </summary>
		public event EventHandler SelectedFilesChanged;

		/// <summary>
		/// Gets the selected files.
		/// </summary>
		public IEnumerable<FileInfo> SelectedFiles
		{
			get { return (IEnumerable<FileInfo>)GetValue(SelectedFilesProperty); }
			set { SetValue(SelectedFilesProperty, value); }
		}

		private static void SelectedFilesPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var filePicker = d as C1FilePicker;
			var oldValue = (IEnumerable<FileInfo>)e.OldValue;
			filePicker.OnSelectedFilesChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the corner radius of the control.
		/// </summary>
		public CornerRadius CornerRadius
		{
			get { return (CornerRadius)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}

		/// <summary>
		/// Gets or sets the initial visible directory in the file dialog.
		/// </summary>
		public string InitialDirectory
		{
			get { return (string)GetValue(InitialDirectoryProperty); }
			set { SetValue(InitialDirectoryProperty, value); }
		}

		private static void InitialDirectoryChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var filePicker = d as C1FilePicker;
			var oldValue = (string)e.OldValue;
			filePicker.OnInitialDirectoryChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the FocusCuesVisibility property. 
		/// </summary>
		public Visibility FocusCuesVisibility
		{
			get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
			set { SetValue(FocusCuesVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets the DisabledCuesVisibility property.
		/// </summary>
		public Visibility DisabledCuesVisibility
		{
			get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
			set { SetValue(DisabledCuesVisibilityProperty, value); }
		}

		/// <summary>
		/// Occurs when the mouse has entered into or left from the FilePicker.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged
		{
			add { _isMouseOverChangedEvent += value; }
			remove { _isMouseOverChangedEvent -= value; }
		}
		private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as C1FilePicker;
			// _raiseIsMouseOverChanged gates only the event. The visual state below is still
			// updated on every change.
			if (control._isMouseOverChangedEvent != null && control._raiseIsMouseOverChanged)
			{
				control._isMouseOverChangedEvent(control, new PropertyChangedEventArgs<bool>
				{
					OldValue = (bool)e.OldValue,
					NewValue = (bool)e.NewValue
				});
			}
			control.ChangeVisualStateCommon(true);
		}

		/// <summary>
		/// Gets or sets a value indicating whether mouse over visual state should be forced.
		/// </summary>
		/// <value><c>true</c> if mouse over visual state is forced, <c>false</c> otherwise.</value>
		internal bool ForceMouseOver
		{
			get { return (bool)GetValue(ForceMouseOverProperty); }
			set { SetValue(ForceMouseOverProperty, value); }
		}
		private static void ForceMouseOverPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as C1FilePicker).ChangeVisualStateCommon(true);
		}

		/// <summary>
		/// Gets or sets the Style property that manages additional aspects of the C1Validation control.
		/// </summary>
		public Style ValidationDecoratorStyle
		{
			get { return (Style)GetValue(ValidationDecoratorStyleProperty); }
			set { SetValue(ValidationDecoratorStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the mouse over brush.
		/// </summary>
		public Brush MouseOverBrush
		{
			get { return (Brush)GetValue(MouseOverBrushProperty); }
			set { SetValue(MouseOverBrushProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value that determines the color of the highlight.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		public Brush SelectionBackground
		{
			get { return (Brush)GetValue(SelectionBackgroundProperty); }
			set { SetValue(SelectionBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating the color of the text shown when part of it is highlighted.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		public Brush SelectionForeground
		{
			get { return (Brush)GetValue(SelectionForegroundProperty); }
			set { SetValue(SelectionForegroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the pressed brush.
		/// </summary>
		public Brush PressedBrush
		{
			get { return (Brush)GetValue(PressedBrushProperty); }
			set { SetValue(PressedBrushProperty, value); }
		}

		/// <summary>
		/// Gets or sets the focus brush.
		/// </summary>
		public Brush FocusBrush
		{
			get { return (Brush)GetValue(FocusBrushProperty); }
			set { SetValue(FocusBrushProperty, value); }
		}

		/// <summary>
		/// Gets or sets the background brush.
		/// </summary>
		public Brush ButtonBackground
		{
			get { return (Brush)GetValue(ButtonBackgroundProperty); }
			set { SetValue(ButtonBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the foreground brush.
		/// </summary>
		public Brush ButtonForeground
		{
			get { return (Brush)GetValue(ButtonForegroundProperty); }
			set { SetValue(ButtonForegroundProperty, value); }
		}
		private void OnLostFocus(object sender, RoutedEventArgs e)
		{
			IsFocused = false;
		}

		private void OnGotFocus(object sender, RoutedEventArgs e)
		{
			IsFocused = true;
		}
		#endregion

		#region overrides

		private bool _raiseIsMouseOverChanged = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1FilePicker"/> class.
		/// </summary>
		public C1FilePicker()
		{
			// Loaded and IsEnabledChanged keep the visual states in step for controls whose
			// template was applied before they were enabled or shown.
			Loaded += OnLoaded;
			IsEnabledChanged += OnIsEnabledChanged;
			GotFocus += OnGotFocus;
			LostFocus += OnLostFocus;
			Init();
		}

		/// <summary>
		/// When overridden in a derived class, is invoked
		/// whenever application code or internal processes (such as a
		/// rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>.
		/// </summary>
		public override void OnApplyTemplate()
		{
			string errorMessage = string.Empty;

			base.OnApplyTemplate();

			// Both parts are requested as optional. Any problem is collected into errorMessage
			// instead of being thrown at once, so every part is checked before a single error is
			// reported.
			_elementText = GetTemplateChild<C1TextBoxBase>(TextElementName, true, ref errorMessage);
			if (_elementText != null)
			{
				AttachTextEvents();
			}

			_elementBrowse = GetTemplateChild<Button>(BrowseElementName, true, ref errorMessage);
			if (_elementBrowse != null)
			{
				AttachBrowseEvents();
			}

			if (!string.IsNullOrEmpty(errorMessage))
			{
				// A null Template means no template has been applied yet, so missing parts are
				// expected and no error is raised.
				if (Template == null)
				{
					// just return, no exception
					return;
				}
				// In the designer a broken template is tolerated so the control can still render.
				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1FilePicker.\nDetails: {0}", errorMessage));
			}
			else
			{
				// Visual states and the read-only flag are only applied when no error was
				// collected. ResetProperties skips a missing text part.
				ChangeVisualStateCommon(false);
				ChangeVisualStateFocus(false);
				ResetProperties();
			}
		}

		private T GetTemplateChild<T>(string targetName, bool isOptional, ref string message) where T : class
		{
			var element = GetTemplateChild(targetName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", targetName, element, isOptional, ref message);
			return element as T;
		}

		/// <summary>
		/// Raises the <see cref="UIElement.IsMouseOver"/> changed event.
		/// </summary>
		/// <param name="e">The Data for the event.</param>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			// WPF has no IsMouseOverChanged event, so changes to the inherited IsMouseOver
			// property are intercepted here.
			if (e.Property == IsMouseOverProperty)
			{
				OnIsMouseOverPropertyChanged(this, e);
			}
		}
		#endregion

		/// <summary>
		/// Raised on initial load of a FilePicker to set the initial disabled
		/// or not visual state.
		/// </summary>
		/// <param name="sender">FilePicker that has been loaded.</param>
		/// <param name="e">Event data for the event.</param>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// States are set without transitions so the first appearance does not animate.
			ChangeVisualStateCommon(false);
			ChangeVisualStateFocus(false);
		}

		/// <summary>
		/// Handler for the IsEnabledChanged event.
		/// </summary>
		/// <param name="sender">FilePicker with a change in its IsEnabled property.</param>
		/// <param name="e">Event data for the event.</param>
		private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ChangeVisualStateCommon(true);
		}
	}
}
