/*
 * Base page that hooks itself to an AppWindowManager's init, data-context, navigation and history
 * events and forwards them to handlers that subclasses override. The constructor prefers an
 * injected manager, and that manager's BindManager when it is non-null, over the defaults. It then
 * subscribes to the events, calls the generated InitializeComponent and runs Init. Any exception
 * in that sequence goes to ExceptionUtility between the start and end log entries. Init runs again
 * on every Init event, and subclasses must implement SetDataContext.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Web.Script.Serialization;
using AlriDex.Common;
using AlriDex.WPF;
using Microsoft.VisualBasic;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System.Runtime.Serialization.Json;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content {
	public abstract class ContentPage : System.Windows.Controls.Page, IContentPage, IContent {
		/// <summary>
		/// Passing null keeps the default WM and BM from their initializers.
		/// </summary>
		public ContentPage() : this(null) {
		}

		#region Log

		/// <summary>
		/// The field initializer runs inside ContentPage's constructor, so the logger is named
		/// after ContentPage, not after the concrete subclass.
		/// </summary>
		private ILogger logger = CustomLogManager.GetLogger(MethodInfo.GetCurrentMethod().ReflectedType.Name);

		#endregion

		public AppWindowManager WM {
			get;
			set;
		} = AppWindowManager.Get();
		public BindManager BM {
			get;
			set;
		} = BindManager.Get();

		public ContentPage(AppWindowManager appWindowManager = null) {
			logger.LogInformation(LogUtility.GetStartLog());
			try {
				if (appWindowManager != null) {
					this.WM = appWindowManager;
					if (appWindowManager.BM != null) {
						this.BM = appWindowManager.BM;
					}
				}
				// Handlers are added on every construction and are never removed here, so the
				// manager keeps a reference to each page created.
				this.WM.Init += this.OnInit;
				this.WM.SetDataContext += this.OnSetDataContext;
				this.WM.Navigating += this.OnNavigating;
				this.WM.UnNavigating += this.OnUnNavigating;
				// 履歴再生移動通知
				WM.HistoryCreating += OnHistoryCreating;
				WM.HistoryCreated += OnHistoryCreated;
				// 履歴再生通知
				this.WM.HistoryRestoring += this.OnHistoryRestoring;
				this.WM.HistoryResotored += this.OnHistoryResotored;
				((dynamic)this).InitializeComponent();
				Init();
			}
			catch (Exception ex) {
				ExceptionUtility.ProcessException(ex, "申し訳ございません。予期せぬエラーが発生しました。");
			}
			logger.LogInformation(LogUtility.GetEndLog());
		}

		/// <summary>
		/// アプリケーション初期化イベント発行時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnInit(object sender, AppWindowManagerEventArgs e) {
			Init();
		}
		/// <summary>
		/// フォーム・データコンテキスト設定イベント発行時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnSetDataContext(object sender, AppWindowManagerEventArgs e) {
			// A BindManager carried by the event wins; otherwise the page's own BM is used.
			if(e != null && e.BindManager != null) {
				SetDataContext(e.BindManager);
			}
			else {
				SetDataContext(BM);
			}
		}
		/// <summary>
		/// ページ遷移時のイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual void OnNavigating(object sender, AppWindowManagerEventArgs e) {
		}
		/// <summary>
		/// ページ遷移時のイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual void OnUnNavigating(object sender, AppWindowManagerEventArgs e) {
		}
		/// <summary>
		/// 履歴作成前通知イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual void OnHistoryCreating(object sender, AppWindowManagerEventArgs e) {
			// 各業務側で定義
		}
		/// <summary>
		/// 履歴作成後通知イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual void OnHistoryCreated(object sender, AppWindowManagerEventArgs e) {
			// 各業務側で定義
		}
		/// <summary>
		/// 履歴再生通知の各ページ通知のイベントハンドラ
		/// 各ページ側で状態を復帰させる為の処理の実装を行う
		/// </summary>
		public virtual void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e) {
		}

		/// <summary>
		/// 履歴移動終了後の通知の各ページ通知のイベントハンドラ
		/// 各ページ側で状態を復帰させる為の処理の実装を行う
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual void OnHistoryResotored(object sender, AppWindowManagerEventArgs e) {
		}

		public bool IsLoadedEventSetting {
			get;
			set;
		} = false;

		public virtual void Init() {
			// Initializes every IContent descendant first, then applies the FlexGrid style to this
			// page's resources.
			var children = WPFUtility.FindChildren<IContent>(this);
			foreach (var child in children) {
				child.Init();
			}
			PresentationUtility.SetC1FlexGridStyle(this.Resources);
		}

		public abstract void SetDataContext(BindManager binder);

		/// <summary>
		/// BackCloseでページをまたがる場合の履歴
		/// </summary>
		public ConcurrentDictionary<HistoryDataSettings, string> HistoryDataContextContainer = new ConcurrentDictionary<HistoryDataSettings, string>();
		/// <summary>
		/// ページ遷移用画面を開く際の対象情報（DataProviderなど）へのパス情報
		/// </summary>
		public class HistoryDataSettings {
			/// <summary>
			/// By default the entry is marked to use JavaScriptSerializer.
			/// </summary>
			public HistoryDataSettings(string path, bool useJavaScriptSerializer = true) {
				this.Path = path;
				this.UseJavaScriptSerializer = useJavaScriptSerializer;
			}
			public string Path {
				get;
				set;
			}
			public bool UseJavaScriptSerializer {
				get;
				set;
			}
		}
	}
}
