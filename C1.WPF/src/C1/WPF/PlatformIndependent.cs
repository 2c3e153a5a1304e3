/*
 * Small WPF helpers that don't depend on one another, sharing no state beyond the public DPI
 * field. They cover loading objects from XAML strings and testing whether an element's ancestor
 * chain ends in a Window or a Windows Forms host. They also queue dispatcher work, look up focused
 * elements, convert keys to virtual-key codes and supply a ContentControl template.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;

namespace C1.WPF
{
  internal static class PlatformIndependent
  {
    internal static T C1LoadXaml<T>(string strXaml) where T : class
    {
      return (T)XamlReader.Load(XmlReader.Create(new System.IO.StringReader(strXaml)));
    }

    internal static bool IsInVisualTree(this FrameworkElement elem)
    {
      var curElem = elem;
      FrameworkElement parentElem;

      // Climbs through the logical Parent, or the visual parent when there is none, and stops at
      // the first ancestor that is not a FrameworkElement; the topmost FrameworkElement reached
      // decides the result.
      while ((parentElem = (curElem.Parent ?? VisualTreeHelper.GetParent(curElem)) as FrameworkElement) != null)
      {
        curElem = parentElem;
      }

      return (curElem is Window || IsWinFormsHost(curElem));
    }

    private static bool IsWinFormsHost(FrameworkElement elem)
    {
      // The host may sit under an AdornerDecorator, so that decorator's child is tested instead;
      // the type is matched by its full name string.
      UIElement subElem = elem;
      var adorner = elem as AdornerDecorator;
      if (adorner != null)
      {
        subElem = adorner.Child;
      }
      return subElem.GetType().FullName == "System.Windows.Forms.Integration.AvalonAdapter";
    }

    internal static void C1BeginInvoke(this FrameworkElement elem, Action action)
    {
      elem.Dispatcher.BeginInvoke(action);
    }

    /// <summary>
    /// Queues the action at Background priority, after higher-priority dispatcher work such as
    /// input and rendering.
    /// </summary>
    internal static DispatcherOperation BeginInvoke(this Dispatcher dispatcher, Action action)
    {
      return dispatcher.BeginInvoke(DispatcherPriority.Background, action);
    }

    internal static FrameworkElement C1GetLogicalFocusedElement(this FrameworkElement relativeToElement)
    {
      if (relativeToElement == null)
      {
        return null;
      }

      // Returns null if the element has no focus scope, or if the focused element is not a
      // FrameworkElement.
      var focusScope = FocusManager.GetFocusScope(relativeToElement);
      if (focusScope == null)
      {
        return null;
      }

      return FocusManager.GetFocusedElement(focusScope) as FrameworkElement;
    }

    internal static FrameworkElement GetKeyboardFocusedElement()
    {
      return Keyboard.FocusedElement as FrameworkElement;
    }

    internal static int C1GetPlatformKeyCode(this KeyEventArgs e)
    {
      return KeyInterop.VirtualKeyFromKey(e.Key);
    }

    internal static ControlTemplate AdjustContentControlTemplate(ControlTemplate template)
    {
      if (template == null)
      {
        template = PlatformIndependent.C1LoadXaml<ControlTemplate>(@"
                    <ControlTemplate
                        xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
                        TargetType='ContentControl'
                    >
                        <ContentPresenter />
                    </ControlTemplate>
                ");
      }
      else
      {
        // A sealed template can't be changed, so TargetType is filled in only on an unsealed
        // template that has none.
        if (!template.IsSealed && template.TargetType == null)
        {
          template.TargetType = typeof(ContentControl);
        }
      }
      return template;
    }

    internal static bool IsInDesignMode(DependencyObject obj)
    {
      return DesignerProperties.GetIsInDesignMode(obj);
    }

    internal static bool IsWindowsPhoneDevice
    {
      get { return false; }
    }

    public static double DPI = 96d / 72d;
  }
}
