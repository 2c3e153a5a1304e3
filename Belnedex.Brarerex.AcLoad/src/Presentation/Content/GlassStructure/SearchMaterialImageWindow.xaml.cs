/*
 * Lets the user pick a BMP file from the material pictures folder under the application path. Init
 * searches that folder and its subfolders for *.bmp files and makes one SearchMaterialImageDc row
 * per file. If the folder is missing, the list and OK are disabled. A one-time Loaded handler
 * selects the row whose file name equals SelectedImage. OK takes the first row flagged IsSelected,
 * stores its file name and sets Result. Window appearance is saved and restored under OwnerName.
 */
using Belnedex.Brarerex.AcLoad.Common;
using AlriDex.Common;
using AlriDex.WPF.BrarerexAL;
using log4net;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure
{
    public partial class SearchMaterialImageWindow : Window, IContent
    {
        /// <summary>
        /// Holds the file name passed in, and after OK the name of the flagged row, or null if no
        /// row is flagged.
        /// </summary>
        public string SelectedImage { get; private set; }
        /// <summary>
        /// Key passed to RestoreFromAppearanceInfo and SaveToAppearanceInfo, so each caller keeps
        /// its own window appearance.
        /// </summary>
        public string OwnerName { get; private set; }
        public bool Result { get; set; }
        public AppWindowManager WM { get; set; } = AppWindowManager.Get();
        public BindManager BM { get; set; } = BindManager.Get();

        ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        ObservableCollection<SearchMaterialImageDc> imagesItemSource = new ObservableCollection<SearchMaterialImageDc>();

        public SearchMaterialImageWindow()
        {
            logger.Info(LogUtility.GetStartLog());

            InitializeComponent();

            SelectedImage = null;
            OwnerName = null;

            Init();

            logger.Info(LogUtility.GetEndLog());
        }

        public SearchMaterialImageWindow(string defaultImage, string ownerName = null)
        {
            logger.Info(LogUtility.GetStartLog("defaultImage:{0} - ownerName:{1}", defaultImage, ownerName));

            InitializeComponent();

            SelectedImage = defaultImage;
            OwnerName = ownerName;

            Init();

            logger.Info(LogUtility.GetEndLog("defaultImage:{0} - ownerName:{1}", defaultImage, ownerName));
        }

        public void Init()
        {
            logger.Info(LogUtility.GetStartLog());

            // A new collection is built each time Init runs, so rows never pile up.
            imagesItemSource = new ObservableCollection<SearchMaterialImageDc>();

            var dir = Path.Combine(Constant.AppPath, Constant.MaterialPicturesDirectory);
            if (Directory.Exists(dir))
            {
                // Rows keep only the file name as Name, so "a.bmp" in two subfolders gives two
                // rows with the same Name, and matching picks the first.
                foreach (var path in Directory.EnumerateFiles(dir, "*.bmp", SearchOption.AllDirectories))
                {
                    // BMP
                    imagesItemSource.Add(
                        new SearchMaterialImageDc { ImagePath = path, Name = Path.GetFileName(path) }
                        );
                }
                lstImages.IsEnabled = true;
                btnOK.IsEnabled = true;
            }
            else
            {
                // With no folder the list stays empty and OK is disabled, so cancel is the only
                // way to close.
                lstImages.IsEnabled = false;
                btnOK.IsEnabled = false;
            }

            lstImages.ItemsSource = imagesItemSource;

            // Removing before adding keeps each handler single if Init runs again.
            lstImages.Loaded -= lstImages_Loaded;
            lstImages.Loaded += lstImages_Loaded;

            Closing -= Window_Closing;
            Closing += Window_Closing;

            btnOK.Click += btnOK_Click;
            btnCancel.Click += btnCancel_Click;

            this.RestoreFromAppearanceInfo(OwnerName);

            logger.Info(LogUtility.GetEndLog());
        }

        public void SetDataContext(BindManager binder)
        {
        }

        private void lstImages_Loaded(object sender, RoutedEventArgs e)
        {
            var listView = sender as ListView;
            if (listView == null)
            {
                return;
            }

            var source = listView.ItemsSource as ObservableCollection<SearchMaterialImageDc>;
            // Matching uses the file name, not the full path.
            var first = source.FirstOrDefault(x => x.Name == SelectedImage);
            if (first == null)
            {
                first = source.FirstOrDefault();
            }
            if (first == null)
            {
                listView.Loaded -= lstImages_Loaded;
                return;
            }

            listView.SelectedItem = first;
            listView.ScrollIntoView(first);
            (listView.ItemContainerGenerator.ContainerFromItem(first) as ListBoxItem)?.Focus();

            listView.Loaded -= lstImages_Loaded;
        }

        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            btnOK_Click(sender, new RoutedEventArgs());
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Reads the IsSelected flags rather than the list's SelectedItem; Result becomes true
            // even when no row is flagged and SelectedImage becomes null.
            SelectedImage = imagesItemSource.FirstOrDefault(x => x.IsSelected)?.Name;
            Result = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            this.SaveToAppearanceInfo(OwnerName);
        }
    }

    class SearchMaterialImageDc
    {
        public bool IsSelected { get; set; }
        public string ImagePath { get; set; }
        public string Name { get; set; }
    }
}
