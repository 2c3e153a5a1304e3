/*
 * Lets the user pick a material image from every .bmp file under the material pictures folder,
 * subfolders included. When the folder is missing, Init leaves the list empty and disables both
 * the list and OK. It also restores window appearance keyed by OwnerName. A Loaded handler that
 * runs once selects the row whose file name equals SelectedImage, or the first row. OK sets
 * SelectedImage to the Name of the first row flagged IsSelected and sets Result, and closing saves
 * appearance under the same OwnerName key.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Linq;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// SearchMaterialImageWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SearchMaterialImageWindow : Window, IContent
    {
        #region Properties and Variables
        /// <summary>
        /// Holds a file name without its folder, compared with each row's Name when the list loads.
        /// </summary>
        public string SelectedImage { get; private set; }
        /// <summary>
        /// Passed as the key to both the appearance restore in Init and the save in Window_Closing.
        /// </summary>
        public string OwnerName { get; private set; }
        public bool Result { get; set; } = false;

        public AppWindowManager WM { get; set; } = AppWindowManager.Get();
        public BindManager BM { get; set; } = BindManager.Get();

        // ロガーを生成
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        private ObservableCollection<SearchMaterialImageDc> imagesItemSource = new ObservableCollection<SearchMaterialImageDc>();
        #endregion Properties and Variables

        #region Constructors
        public SearchMaterialImageWindow()
        {
            InitializeComponent();
            this.SelectedImage = null;
            this.OwnerName = null;

            this.Init();

            logger.LogInformation(LogUtility.GetEndLog("[起動]材料図の選択"));
        }

        public SearchMaterialImageWindow(string defaultImage, string ownerName = null)
        {
            InitializeComponent();
            this.SelectedImage = defaultImage;
            this.OwnerName = ownerName;

            this.Init();

            logger.LogInformation(LogUtility.GetEndLog("[起動]材料図の選択 defaultImage:{0} - ownerName:{1}", defaultImage, ownerName));
        }
        #endregion Constructors

        #region Methods
        public void Init()
        {
            this.imagesItemSource = new ObservableCollection<SearchMaterialImageDc>();

            // 材料図フォルダの材料図一覧を取得
            var dir = Path.Combine(Constant.AppPath, Constant.MaterialPicturesDirectory);
            if (Directory.Exists(dir))
            {
                // The search recurses into subfolders, so files with the same name in different
                // folders give rows with equal Name. When a row must match SelectedImage, the
                // first of them is chosen.
                foreach (var file in Directory.EnumerateFiles(dir, "*.bmp", SearchOption.AllDirectories))
                {
                    this.imagesItemSource.Add(new SearchMaterialImageDc { ImagePath = file, Name = Path.GetFileName(file) });
                }

                this.lstImages.IsEnabled = true;
                this.btnOK.IsEnabled = true;
            }
            else
            {
                // With the folder missing, only Cancel or closing the window is left, and Result
                // stays false.
                this.lstImages.IsEnabled = false;
                this.btnOK.IsEnabled = false;
            }

            this.lstImages.ItemsSource = this.imagesItemSource;

            //ロードが完了したら選択行に移動
            this.lstImages.Loaded -= this.lstImages_Loaded;
            this.lstImages.Loaded += this.lstImages_Loaded;

            // Closing handler
            this.Closing -= this.Window_Closing;
            this.Closing += this.Window_Closing;

            this.btnOK.Click += this.btnOK_Click;
            this.btnCancel.Click += this.btnCancel_Click;

            // Decode Save Data
            PresentationUtility.RestoreFromAppearanceInfo(this, this.OwnerName);
        }
        #endregion Methods

        #region IContent Members
        public void SetDataContext(BindManager binder) { }
        #endregion IContent Members

        #region Event Handler
        //ロードが完了したら選択行に移動
        private void lstImages_Loaded(object sender, RoutedEventArgs e)
        {
            ListView targetView = sender as ListView;
            if (targetView == null)
                return;

            ObservableCollection<SearchMaterialImageDc> itemSource = (ObservableCollection<SearchMaterialImageDc>)targetView.ItemsSource;
            // Rows are matched by file name, with the first row as fallback. An empty list
            // detaches the handler without selecting anything.
            SearchMaterialImageDc selectedImage = itemSource.FirstOrDefault(x => x.Name == this.SelectedImage);
            if (selectedImage == null)
                selectedImage = itemSource.FirstOrDefault();
            if (selectedImage == null)
            {
                targetView.Loaded -= this.lstImages_Loaded;
                return;
            }

            targetView.SelectedItem = selectedImage;
            targetView.ScrollIntoView(selectedImage);
            ((ListBoxItem)targetView.ItemContainerGenerator.ContainerFromItem(selectedImage))?.Focus();

            targetView.Loaded -= this.lstImages_Loaded;
        }

        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.btnOK_Click(sender, new RoutedEventArgs());
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The choice comes from the IsSelected flags rather than lstImages.SelectedItem. With
            // no flagged row, SelectedImage becomes null while Result is still set true.
            this.SelectedImage = this.imagesItemSource.FirstOrDefault(x => x.IsSelected)?.Name;
            this.Result = true;

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Save data
            PresentationUtility.SaveToAppearanceInfo(this, this.OwnerName);
        }
        #endregion Event Handler
    }

    //材料図をリストに表示するためのイメージリストクラス
    class SearchMaterialImageDc
    {
        /// <summary>
        /// btnOK_Click reads this flag to find the chosen row, and nothing in this file sets it.
        /// </summary>
        public bool IsSelected
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the full path found by enumeration, while Name keeps only the file name.
        /// </summary>
        public string ImagePath
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }
    }
}
