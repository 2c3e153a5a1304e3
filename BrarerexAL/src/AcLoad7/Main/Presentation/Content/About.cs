using System;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.About;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.Credit;

namespace Belnedex.Brarerex.AcLoad7.Main.Presentation.Content
{
  /// <summary>
  /// バージョン情報の表示内容 (AboutWindow)
  /// Application name and version, copyright and the licence texts of Root.LicenseManager.
  /// AboutBase joins the licence parts without separators, so each part carries its own label
  /// and line break. User and company names are read from the licence registry key, as
  /// App.SendSupportInfo does.
  /// </summary>
  public class About : AboutBase
  {
    public About()
    {
      var licenseManager = Root.LicenseManager;

      this.AppName = Constant.AppTitle + Environment.NewLine + "バージョン " + Constant.AppVersion.FileVersion;
      this.Copyright = new Credit().Copyright;

      this.LicenseType = "ライセンス: " + (licenseManager.LicenseType == LicenseManager.LicenseTypes.Online ? "オンライン" : "なし");
      if (!licenseManager.IsLicense)
      {
        this.LicenseStatus = " (未認証)";
      }
      else if (licenseManager.IsServerConnectionDisorderMode)
      {
        this.LicenseStatus = " (仮認証中)";
      }
      else if (licenseManager.ContractRemainderDays >= 0)
      {
        this.LicenseStatus = " (認証済み 残り" + licenseManager.ContractRemainderDays.ToString() + "日)";
      }
      else
      {
        this.LicenseStatus = " (認証済み)";
      }

      this.CompanyName = "会社名: " + (string)Microsoft.Win32.Registry.GetValue(Constant.LicenseRegKey, "CompanyName", null) + Environment.NewLine;
      this.UserName = "使用者名: " + (string)Microsoft.Win32.Registry.GetValue(Constant.LicenseRegKey, "UserName", null) + Environment.NewLine;
      this.ProductKey = "プロダクトキー: " + licenseManager.ProductKey;
    }
  }
}
