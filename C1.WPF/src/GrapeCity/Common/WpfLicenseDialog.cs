/*
 * Builds a fixed-size window that describes the product's license state, taking all its text and
 * icons from LicenseResource. The constructor stores the product, license and optional about-box
 * callback. CreateContent then reads the license's flag, status and remaining days once and
 * configures a LicenseInfoPanel: header colors and icon by severity, then either activation and
 * web links for an unlicensed product or a detail block for a licensed one. Click handlers open
 * the browser, the activation tool or the about box, and the panel's Close event closes the
 * window.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GrapeCity.Common.Resources;

namespace GrapeCity.Common
{
	#region WpfLicenseDialog

	// In the license dialog ...
	//   Web Link: open FAQ, activation or shop page.
	//   Run Activate Tool: open the activation tool.
	//   About: show the product's About box.
	internal class WpfLicenseDialog<T> : Window where T : LicensedProduct, new()
	{

		private T _product;
		private ILicense<T> _license;
		private Action _showAboutBox;

		public WpfLicenseDialog(T product, ILicense<T> license, Action showAboutBox)
		{
			_product = product;
			_license = license;
			_showAboutBox = showAboutBox;

			// OnLoad caching reads the whole logomark stream while the frame is created.
			Icon = BitmapFrame.Create(LicenseResource.LogomarkIcon, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
			Title = LicenseResource.GetDialogTitle();
			ResizeMode = ResizeMode.NoResize;
			// With NoResize, the panel's content alone determines the window size.
			SizeToContent = SizeToContent.WidthAndHeight;
			WindowStartupLocation = WindowStartupLocation.CenterScreen;
			SnapsToDevicePixels = true;
			Content = CreateContent();
		}

		#region private impl

		private LicenseInfoPanel CreateContent()
		{
			var product = _product;
			var isValid = _license.IsLicensed;
			var errorCode = _license.Status;
			// Remaining days feed both the header and the body text. In the body, more than three
			// days enables the random FAQ or activation choice.
			var betaDaysLeft = _license.GetRemainingDays();

			var panel = new LicenseInfoPanel();
			// The panel's OK button raises Close, which closes this window.
			panel.Close += (sender, e) => Close();

			// header
			switch (LicenseResource.GetNotificationLevel(errorCode))
			{
				// The severity from GetNotificationLevel picks the icon stream and the header
				// colors. The first decoded frame becomes the header icon.
				case NotificationLevel.Info:
					var decoder = BitmapDecoder.Create(LicenseResource.InfoIcon, BitmapCreateOptions.None, BitmapCacheOption.Default);
					panel.headerIcon.Source = decoder.Frames[0];
					panel.headerPanel.Background = Brushes.Green;
					panel.headerText.Foreground = Brushes.White;
					break;
				case NotificationLevel.Warning:
					decoder = BitmapDecoder.Create(LicenseResource.WarningIcon, BitmapCreateOptions.None, BitmapCacheOption.Default);
					panel.headerIcon.Source = decoder.Frames[0];
					panel.headerPanel.Background = Brushes.Orange;
					panel.headerText.Foreground = Brushes.Black;
					break;
				case NotificationLevel.Error:
					decoder = BitmapDecoder.Create(LicenseResource.ErrorIcon, BitmapCreateOptions.None, BitmapCacheOption.Default);
					panel.headerIcon.Source = decoder.Frames[0];
					panel.headerPanel.Background = Brushes.Orange;
					panel.headerText.Foreground = Brushes.Black;
					break;
				default:
					// Reached only if GetNotificationLevel returns a value outside the three
					// levels.
					throw new InvalidOperationException();
			}
			panel.headerText.Text = LicenseResource.GetHeaderText(product, isValid, errorCode, betaDaysLeft);
			// The header font is two units larger than the system message font.
			panel.headerText.FontSize = SystemFonts.MessageFontSize + 2;

			// body text
			HelpLinkKind resource;
			// The out value reports which web link, if any, goes with the chosen body text.
			panel.bodyText.Text = LicenseResource.GetBodyText(product, isValid, errorCode, betaDaysLeft, out resource);

			if (!isValid)
			{
				// Unlicensed: the detail block is hidden, and the activation link is shown and
				// wired to RunActivateTool.
				panel.bodyDetailHeader.Visibility = System.Windows.Visibility.Collapsed;
				panel.bodyDetail.Visibility = System.Windows.Visibility.Collapsed;

				// link area
				panel.bodyActivateLinkBlock.Visibility = System.Windows.Visibility.Visible;
				panel.bodyActivateLinkText.Text = LicenseResource.GetActivateLinkText();
				panel.bodyActivateLink.Click += RunActivateTool;

				// The web link is shown only when the status is neither NotExist nor Valid and the
				// body text chose a link kind. This guarantees GetWebLinkText receives the
				// non-None kind it requires.
				if (errorCode != LicenseStatus.NotExist && errorCode != LicenseStatus.Valid)
				{
					if (resource != HelpLinkKind.None)
					{
						panel.bodyWebLinkBlock.Visibility = System.Windows.Visibility.Visible;
						panel.bodyWebLinkText.Text = LicenseResource.GetWebLinkText(resource);
						panel.bodyWebLink.Click += bodyWebLink_Click;

						// Each kind sets the NavigateUri that bodyWebLink_Click later opens. FAQ
						// and Activation share the same target.
						switch (resource)
						{
							case HelpLinkKind.Faq:
								panel.bodyWebLink.NavigateUri = new Uri("http://developer.vendor.example/support");
								break;
							case HelpLinkKind.Activation:
								panel.bodyWebLink.NavigateUri = new Uri("http://developer.vendor.example/support");
								break;
							case HelpLinkKind.Shop:
								panel.bodyWebLink.NavigateUri = new Uri("http://developer.vendor.example/purchase");
								break;
							default:
								break;
						}
					}
				}
				else
				{
					// NotExist and Valid statuses leave the web link hidden.
					panel.bodyWebLinkBlock.Visibility = System.Windows.Visibility.Collapsed;
				}

				// button area
				panel.aboutButton.Content = CreateAccessText(LicenseResource.GetAboutButtonText('_'));
				// Without a callback the about button is hidden. Otherwise its click runs the
				// callback through ShowAboutBox.
				if (_showAboutBox == null)
				{
					panel.aboutButton.Visibility = System.Windows.Visibility.Collapsed;
				}
				else
				{
					panel.aboutButton.Visibility = System.Windows.Visibility.Visible;
					panel.aboutButton.Click += ShowAboutBox;
				}
			}
			else
			{
				// Licensed: the links and about button are hidden, and the detail block is filled
				// from the license's base date, build machine and product key.
				panel.bodyLinkPanel.Visibility = System.Windows.Visibility.Collapsed;
				panel.aboutButton.Visibility = System.Windows.Visibility.Collapsed;
				panel.bodyWebLinkBlock.Visibility = System.Windows.Visibility.Collapsed;

				panel.bodyDetailHeader.Visibility = System.Windows.Visibility.Visible;
				panel.bodyDetailHeader.Text = LicenseResource.GetBodyDetailHeader();
				panel.bodyDetail.Visibility = System.Windows.Visibility.Visible;
				panel.bodyDetail.Text = LicenseResource.GetBodyDetail(product, isValid, errorCode, _license.BaseDate, _license.BuildMachine, _license.ProductKey);
			}
			panel.okButton.Content = CreateAccessText(LicenseResource.GetOkButtonText());

			return panel;
		}

		private void bodyWebLink_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Opens the clicked hyperlink's NavigateUri through the shell. Any failure to
				// start the process is swallowed, and the dialog stays open.
				Process.Start(new ProcessStartInfo { FileName = ((Hyperlink)e.Source).NavigateUri.ToString(), UseShellExecute = true });
			}
			catch
			{ }
		}

		/// <summary>
		/// Wraps text in AccessText, so an underscore in it becomes the keyboard access key.
		/// </summary>
		private static AccessText CreateAccessText(String content)
		{
			return new AccessText { Text = content };
		}

		private void RunActivateTool(object sender, RoutedEventArgs e)
		{
			// Delegates to the static activation entry point of LicenseDialogBase for the same
			// product type.
			LicenseDialogBase<T>.ActivateUsingGraphicUserInterface();
		}

		private void ShowAboutBox(object sender, RoutedEventArgs e)
		{
			// Checked again, although the click handler is wired only when the callback is
			// non-null.
			if (_showAboutBox != null)
			{
				_showAboutBox();
			}
		}

		#endregion
	}
	#endregion
}
