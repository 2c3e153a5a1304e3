/*
 * Calls a callback with an element's culture once at construction, again on each Loaded, and
 * whenever the element's Language changes. A one-way binding copies the element's Language into a
 * private dependency property. That property's change callback routes to OnLanguageChanged, which
 * resolves the culture through GetCulture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.CodeDom.Compiler;

namespace C1.WPF
{
  /// <summary>
  /// Exposes a property that changes whenever the element is loaded,
  /// or when the target culture on the thread changes.
  /// </summary>
  internal class LanguageChangeNotifier : DependencyObject
  {
    /// <summary>
    /// The default is read from the current culture once, at type initialisation; the binding then
    /// replaces it with the element's language.
    /// </summary>
    static readonly DependencyProperty LanguageSinkProperty =
       DependencyProperty.Register("LanguageSink", typeof(XmlLanguage), typeof(LanguageChangeNotifier), new PropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name), OnLanguageSinkChanged));

    private readonly FrameworkElement _element;
    private readonly Action<CultureInfo> _changeCallBack;
    private readonly Binding _langBind;

    public LanguageChangeNotifier(FrameworkElement element, Action<CultureInfo> changeCallBack)
    {
      _element = element;
      _changeCallBack = changeCallBack;

      _langBind = new Binding
      {
        Source = _element,
        Path = new PropertyPath("Language"),
        Mode = BindingMode.OneWay,
      };

      BindingOperations.SetBinding(this, LanguageSinkProperty, _langBind);
      _element.Loaded += (s, e) => OnLanguageChanged();
      // The binding set above may already have raised the callback once, if the element's language
      // differed from the default.
      OnLanguageChanged();
    }

    static void OnLanguageSinkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var notifier = (LanguageChangeNotifier)d;
      notifier.OnLanguageChanged();
    }

    internal virtual void OnLanguageChanged()
    {
      _changeCallBack(GetCulture());
    }

    public CultureInfo GetCulture()
    {
      var ci = CultureInfo.CurrentCulture;

      if (_element != null)
      {
        var lang = (XmlLanguage)_element.GetValue(FrameworkElement.LanguageProperty);
        if (lang != null)
        {
          try
          {
            // If GetSpecificCulture throws InvalidOperationException, the method falls back to
            // en-us with user overrides turned off.
            ci = lang.GetSpecificCulture();
          }
          catch (InvalidOperationException)
          {
            ci = new CultureInfo("en-us", false);
          }
        }
      }

      return ci;
    }
  }
}
