/*
 * Shows backed-up files as a folder tree, a breadcrumb and a grid, and downloads or deletes the
 * chosen items through _awsManger. refreshData validates the token and refreshes the view model.
 * Fill then flattens StructOtherFiles[0].data into a deduplicated list, from which FillNode and
 * FillNodeBC build TreeViewItem and RadBreadcrumbItem hierarchies by matching each row's ParentID
 * to another row's ID. Selecting a tree node lists its children in GridFiles through GetChildren,
 * which reads back the name, icon path and tooltip text stored on each node. Deletes open a
 * confirm dialog whose Closed handler does the work and then rebuilds everything, and lastSelected
 * lets handlers rebuild the grid afterwards.
 */
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using System.IO;
using System.Windows.Media.Imaging;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
using Microsoft.Extensions.Configuration;
using Telerik.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for BackupOtherFilesList.xaml
    /// </summary>
    public partial class BackupOtherFilesList : UserControl
    {
        /// <summary>
        /// View model that supplies StructOtherFiles and LoadingMessage; it is also the
        /// DataContext, which LoaderBehaivor resets so bindings pick up a new LoadingMessage.
        /// </summary>
        private IBackupOtherFilesListViewModel _backupotherfilelistViewModel;
        /// <summary>
        /// Receives exceptions through TrackException and ERROR records through WriteAsync in most
        /// catch blocks; Fill, the Loaded handler and the tree handlers show errors without using
        /// it.
        /// </summary>
        private ITrackingUtil _trackingUtil;
        /// <summary>
        /// Runs the downloads and deletes; each request is a list of MyFiles whose Respaldado holds
        /// the backslash-joined path of the item and whose Archivo holds its name.
        /// </summary>
        private IAWSManager _awsManger;
        /// <summary>
        /// ValidateToken is awaited in refreshData, downloadFromGrid, deleteFromGrid and before
        /// each delete confirm dialog opens; a failure lands in that method's catch and its message
        /// is shown.
        /// </summary>
        private IToken _token;
        /// <summary>
        /// Loaded fires again whenever the control is re-added to a visual tree; this flag keeps
        /// the initial fetch and expansion to the first time only.
        /// </summary>
        bool firstLoad = true;


        /// <summary>
        /// Starts as a plain object whose type name is not "TreeView", so replaying it through
        /// OnTreeViewSelectedItemChanged does nothing until a tree selection stores either the
        /// TreeView itself or the previously selected TreeViewItem here.
        /// </summary>
        object lastSelected = new object();

        public BackupOtherFilesList(IBackupOtherFilesListViewModel backupotherfilelistViewModel, ITrackingUtil trackingUtil, IAWSManager awsManager, IToken token)
        {
            this.InitializeComponent();
            this._trackingUtil = trackingUtil;
            this._backupotherfilelistViewModel = backupotherfilelistViewModel;
            this._awsManger = awsManager;
            this._token = token;
            // Passing true for handledEventsToo makes ShortcutKeyboard run even for key presses
            // that a child control, such as the grid, has already marked handled.
            AddHandler(KeyDownEvent, new KeyEventHandler(ShortcutKeyboard), true);
            this.DataContext = this._backupotherfilelistViewModel;
            // The download button stays disabled until refreshData finishes its first load and
            // re-enables it at its end.
            btn_download.IsEnabled = false;

        }

        private void ShortcutKeyboard(object sender, KeyEventArgs e)
        {
            // Escape clears the grid selection, so the selection-based download and delete actions
            // then find nothing selected.
            if (e.Key == Key.Escape)
            {
                this.GridFiles.UnselectAll();
            }

            // Every key that reaches this handler is marked handled, not only Escape, so handlers
            // further up the route see it as handled.
            e.Handled = true;
        }

        public async void OnTreeViewSelectedItemChanged2(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // Lists the children of the current breadcrumb item in the grid through GetChildrenBC;
            // the item whose text is "Inicio" is skipped and the grid keeps what it showed before.
            if (this.breadcrumb.CurrentItem != null)
            {
                string htodos = this.breadcrumb.CurrentItem.ToString();
                if (!htodos.Equals("Inicio"))
                {
                    FillGrid(GetChildrenBC((RadBreadcrumbItem)this.breadcrumb.CurrentItem));
                }
            }
        }

        public async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The topmost open window owns each dialog opened below, so alerts appear above it;
            // when no window is topmost the main window is used.
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                if (firstLoad)
                {
                    firstLoad = false;
                    btn_download.IsEnabled = false;
                    await refreshData();

                    // The tree is rebuilt collapsed on each refresh; its root items are
                    // TreeViewItem objects added directly, so ContainerFromIndex returns them and
                    // ExpandAllTreeViewItems opens every level.
                    for (int i = 0; i < treeview2.Items.Count; i++)
                    {
                        ExpandAllTreeViewItems(treeview2.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem);
                    }
                }
            }
            catch (Exception y)
            {
                // Errors from expansion or from refreshData's own final steps end here and are
                // shown as an alert but neither tracked nor written.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Telerik.Windows.Controls.DialogParameters dp = new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = y.Message,
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };

                    Telerik.Windows.Controls.RadWindow.Alert(dp);
                }));
            }
        }

        public async Task refreshData()
        {
            // The download button and busy indicator are reset at the end of this method after
            // both success and a caught failure, since neither catch rethrows.
            btn_download.IsEnabled = false;
            LoaderBehaivor(true, "Cargando...", true);
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                // An invalid token throws before anything is cleared, so the old tree stays in
                // place and the outer catch shows the message.
                await this._token.ValidateToken();
                this.breadcrumb.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(this.OnToggleClick));


                // Delete all  ItemsControl TreeView
                Telerik.Windows.Controls.Map.IListExtensions.RemoveAll(this.treeview2.Items);
                // The tree is emptied before Refresh so that Fill, which appends to
                // treeview2.Items, does not add a second copy of the hierarchy.
                ItemCollection collection = this.treeview2.Items;
                this.treeview2.Items.Remove(collection);


                // FromCurrentSynchronizationContext runs the continuation on the UI thread, which
                // Fill needs because it creates controls. Because the lambda is async,
                // ContinueWith yields a nested task; the await here waits for the outer one, which
                // completes when the lambda reaches its first pending await. Fill awaits nothing
                // on its success path, so the tree and breadcrumb are built by the time this await
                // returns.
                await this._backupotherfilelistViewModel.Refresh().ContinueWith(async i =>
                {
                    // i.Exception is the AggregateException of the faulted Refresh task; the check
                    // below reads the message of its first inner exception.
                    if (i.Exception != null)
                    {
                        var msg = "Ocurrió un error al obtener la información de tus respaldos " + Environment.NewLine + "en la nube, por favor intenta de nuevo más tarde.";

                        // The comparison lowercases the message first, so an inner message
                        // containing "Licencia Vencida" also matches and the user sees the short
                        // licence text instead of the general retry message.
                        if (i.Exception.InnerException.Message.ToLower().Contains("licencia vencida"))
                        {
                            msg = "Licencia vencida o no válida";
                        }

                        // The failure is both written as an ERROR record and sent to
                        // TrackException before the alert opens.
                        await this._trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, i.Exception.Message, i.Exception.ToString()));
                        this._trackingUtil.TrackException(i.Exception);
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Telerik.Windows.Controls.DialogParameters dp = new Telerik.Windows.Controls.DialogParameters
                            {
                                Content = msg,
                                Theme = new Office2016TouchTheme(),
                                Header = "Error",
                                IconTemplate = Resources["IconTemplate"] as DataTemplate,
                                Owner = topWindow ?? Application.Current.MainWindow
                            };

                            Telerik.Windows.Controls.RadWindow.Alert(dp);
                        }));
                    }
                    else
                    {
                        // Only on a successful Refresh are the tree and breadcrumb rebuilt from
                        // the new StructOtherFiles data.
                        await Fill();
                    }
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception x)
            {
                // Reached for failures outside the continuation, such as token validation or
                // clearing the tree; these are tracked but not written as an ERROR record.
                this._trackingUtil.TrackException(x);
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Telerik.Windows.Controls.DialogParameters dp = new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = x.Message,
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };

                    Telerik.Windows.Controls.RadWindow.Alert(dp);
                }));
            }


            // Runs after both success and handled failure, so the download button becomes usable
            // even when loading failed.
            btn_download.IsEnabled = true;
            LoaderBehaivor(false, "Cargando...", true);
        }

        public async Task Fill()
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                // getDataSource gives one flat list; both structures below are built from this
                // same list so the tree and breadcrumb agree.
                List<ArrayArchivos> dataSource = this.getDataSource();

                // A null node with parent ID 0 makes FillNode add the rows whose ParentID is 0
                // straight into treeview2.Items and recurse from there.
                FillNode(dataSource, null, 0);
                FillNodeBC(dataSource, null, 0);
            }
            catch (Exception x)
            {
                // Any failure while flattening or building, such as a non-numeric ID, is shown as
                // an alert and leaves the tree partly built.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Telerik.Windows.Controls.DialogParameters dp = new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = x.Message,
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };

                    Telerik.Windows.Controls.RadWindow.Alert(dp);
                }));
            }
        }

        public List<ArrayArchivos> getDataSource()
        {

            // Flattens the first StructOtherFiles entry into new ArrayArchivos rows with numeric
            // IDs, a default size and an icon path, dropping repeated rows.
            var ResultExtract = new List<ArrayArchivos>();

            // Only the first entry's data is read; an empty StructOtherFiles makes this index
            // throw, which Fill's catch turns into an alert.
            foreach (ArrayArchivos itemfile in this._backupotherfilelistViewModel.StructOtherFiles[0].data)
            {
                ArrayArchivos rowfilesextract = new ArrayArchivos
                {

                };
                // IDs and parent IDs are parsed through their text, so a value that is not a whole
                // number throws FormatException and stops the whole list.
                int iD = int.Parse(itemfile.ID.ToString());
                int parentid = int.Parse(itemfile.ParentID.ToString());

                // A row counts as a repeat when ParentID, ID and Name all match one already kept.
                // For example two rows with ID 5, parent 1 and name "a.pdf" yield one row; the
                // first one read is kept.
                var files = ResultExtract.Where(x => x.ParentID.ToString() == parentid.ToString() &&
                    x.ID == iD && x.Name == itemfile.Name).ToList();

                if (files.Count() == 0)
                {
                    rowfilesextract.ID = iD;
                    rowfilesextract.ParentID = parentid;
                    rowfilesextract.Name = itemfile.Name.ToString();
                    rowfilesextract.IsFile = itemfile.IsFile;
                    // An empty or null Date leaves the new row's Date unset, which later becomes
                    // an empty date text in the tooltip.
                    if (!String.IsNullOrEmpty(itemfile.Date))
                    {
                        rowfilesextract.Date = itemfile.Date.ToString();
                    }
                    // A null size becomes "0.0" so the tooltip text built in FillNode always has a
                    // size after the "|".
                    if (itemfile.size == null)
                    {
                        rowfilesextract.size = "0.0";
                    }
                    else
                    {
                        rowfilesextract.size = itemfile.size.ToString();
                    }
                    // The extension is the text after the last dot. For example "report.final.pdf"
                    // gives "pdf" and the icon "/images/of/of_pdf.png"; a name with no dot, such
                    // as "README", gives "/images/of/of_README.png".
                    string ext = rowfilesextract.Name.Split(".").LastOrDefault();

                    // IsFile "0" marks a folder; any other value, including null, takes the file
                    // icon path built from the extension.
                    if (itemfile.IsFile == "0")
                    {
                        rowfilesextract.ImageSource = "/images/of/of_folder.png";
                    }
                    else
                    {
                        // No check is made here that the icon exists; FillNode and FillNodeBC fall
                        // back to the default icon when loading it throws.
                        rowfilesextract.ImageSource = "/images/of/of_" + ext + ".png";
                    }
                    ResultExtract.Add(rowfilesextract);
                }
            }

            return ResultExtract;
        }

        /// <summary>
        /// Inicio del treeview2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Only senders whose runtime type name is exactly "TreeView" are handled. This
            // includes the tree itself and lastSelected when it holds the tree; the initial object
            // or a stored TreeViewItem does nothing.
            if (sender.GetType().Name.ToString() == "TreeView")
            {
                // With nothing selected the cast yields null, GetChildren returns an empty list
                // and the grid is cleared.
                FillGrid(GetChildren((TreeViewItem)((TreeView)((TreeView)(sender))).SelectedItem));

                // When the tree has items the tree itself is stored, so later replays of
                // lastSelected read its current SelectedItem; otherwise the previously selected
                // item is stored from e.OldValue.
                if (((TreeView)(sender)).Items.Count > 0)
                {
                    lastSelected = sender;
                }
                else
                {
                    lastSelected = (TreeViewItem)e.OldValue;
                }
            }

        }

        private void FillNode(List<ArrayArchivos> items, TreeViewItem newNode, int parentID)
        {
            // Fresh caches are created per fill and passed by ref to every recursive call, so each
            // icon path is loaded at most once per rebuild.
            Dictionary<string, BitmapImage> dcImages = null;
            List<string> ltDefaultImages = null;
            this.FillNode(items, newNode, parentID, ref dcImages, ref ltDefaultImages);
        }

        private void FillNode(List<ArrayArchivos> items, TreeViewItem newNode, int parentID, ref Dictionary<string, BitmapImage> dcImages, ref List<string> ltDefaultImages)
        {

            // Parent ID 0 adds to the tree root, as Fill's first call does; any positive ID adds
            // under the node created for that ID.
            ItemCollection newItems = parentID > 0 ? newNode.Items : treeview2.Items;

            if (dcImages == null)
            {
                dcImages = new Dictionary<string, BitmapImage>();
            }

            if (ltDefaultImages == null)
            {
                ltDefaultImages = new List<string>();
            }


            // Rows whose ParentID equals the given ID become children, and each one recurses with
            // its own ID, so the tree is built depth first. A row whose ParentID matches no ID and
            // is not 0 is never reached.
            foreach (var item in items.Where(i => i.ParentID == parentID))
            {
                var newItem = new TreeViewItem();

                BitmapImage bitmap1 = new BitmapImage();

                // The first row with a given icon path loads the image; later rows with the same
                // path reuse the cached BitmapImage.
                if (!dcImages.ContainsKey(item.ImageSource))
                {
                    try
                    {
                        var currentImage = new BitmapImage(new Uri("pack://application:,,," + item.ImageSource));
                        dcImages.Add(item.ImageSource, currentImage);
                    }
                    catch (Exception eE)
                    {

                        // When loading the icon throws, the default icon is cached under the
                        // missing path so later rows with that path skip the failing load.
                        var currentImage = new BitmapImage(new Uri("pack://application:,,,/images/of/of_default.png"));
                        dcImages.Add(item.ImageSource, currentImage);
                        // Recording the path lets the check below store the default path in
                        // DataContext, which GetChildren maps to the embedded default icon.
                        ltDefaultImages.Add(item.ImageSource);
                    }
                }

                bitmap1 = dcImages[item.ImageSource];

                if (ltDefaultImages.Contains(item.ImageSource))
                {
                    newItem.DataContext = "/images/of/of_default.png";
                }
                else
                {
                    // DataContext carries the icon path rather than data for bindings; GetChildren
                    // turns it into an embedded resource name for the grid picture.
                    newItem.DataContext = item.ImageSource;
                }

                var imgDefault = new Image();
                imgDefault.Source = bitmap1;
                imgDefault.MaxWidth = 16;
                imgDefault.MaxHeight = 16;
                imgDefault.VerticalAlignment = VerticalAlignment.Bottom;
                var headerDefault = new TextBlock();
                headerDefault.Inlines.Add(imgDefault);
                headerDefault.Inlines.Add(" " + item.Name);
                newItem.Header = headerDefault;
                // Tag holds the plain name and is read by getFP, GetChildren and the tree download
                // and delete paths; Uid holds the numeric ID as text.
                newItem.Tag = item.Name.ToString();
                newItem.Uid = item.ID.ToString();
                ToolTip tooltip = new ToolTip();
                // The collapsed tooltip only carries data as "date|size", which GetChildren splits
                // on "|". For example a row with no Date and a null size gives "|0.0".
                tooltip.Content = item.Date + "|" + item.size.ToString();
                tooltip.Visibility = Visibility.Collapsed;
                newItem.ToolTip = tooltip;

                // Files are hidden in the tree but stay children of their folder, so GetChildren
                // still lists them in the grid when the folder is selected.
                if (item.IsFile == "1")
                {
                    newItem.Visibility = Visibility.Collapsed;
                }

                newItems.Add(newItem);

                //calling recursively
                FillNode(items, newItem, item.ID, ref dcImages, ref ltDefaultImages);
            }
        }

        public async void OnToggleClick(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is RadToggleButton)
            {
                var dataContext = ((RadToggleButton)e.OriginalSource).DataContext;
            }
        }

        public List<MyFiles> GetChildrenBC(RadBreadcrumbItem parent)
        {
            var returnMyFilesList = new List<MyFiles>();
            var returnItem = new List<RadBreadcrumbItem>();
            if (parent != null)
            {
                foreach (var item in parent.Items)
                {
                    var newOjb = item as RadBreadcrumbItem;
                    returnItem.Add((RadBreadcrumbItem)(newOjb));
                    // MD5 is "Si" when the breadcrumb item has child items and "No" otherwise;
                    // Respaldado comes from the breadcrumb path. No picture, date or size is set
                    // for these rows.
                    returnMyFilesList.Add(new MyFiles() { MD5 = newOjb != null && newOjb.Items != null && newOjb.Items.Count > 0 ? "Si" : "No", Archivo = newOjb != null && newOjb.Header != null ? newOjb.Header.ToString() : "", Respaldado = getFP(newOjb) });
                }
            }
            return returnMyFilesList;
        }

        public List<MyFiles> GetChildren(TreeViewItem parent)
        {
            var returnMyFilesList = new List<MyFiles>();
            var returnItem = new List<TreeViewItem>();
            if (parent != null)
            {
                foreach (var item in parent.Items)
                {
                    // Each item in the tree's Items is a TreeViewItem added by FillNode, so the
                    // cast normally succeeds and the container lookup below is not needed.
                    var newOjb = item as TreeViewItem;

                    if (newOjb == null)
                    {
                        newOjb = parent.ItemContainerGenerator.ContainerFromItem(newOjb) as TreeViewItem;
                    }
                    returnItem.Add((TreeViewItem)newOjb);
                    // Maps the icon path to an embedded resource name. For example,
                    // "/images/of/of_pdf.png" becomes "QuabeTix.Backup.App.images.ofE.of_pdf.png".
                    var rs = newOjb.DataContext.ToString().Replace("/of/", "/ofE/");
                    var pa = "QuabeTix.Backup.App" + rs.Replace("/", ".");

                    // GetManifestResourceStream returns null when no resource has the mapped name;
                    // CopyTo then throws and the catch loads the embedded default icon instead.
                    byte[] ABytes;
                    try
                    {
                        Assembly assem = Assembly.GetExecutingAssembly();
                        using (Stream stream = assem.GetManifestResourceStream(pa))
                        using (MemoryStream ms = new MemoryStream())
                        {
                            stream.CopyTo(ms);
                            ABytes = ms.ToArray();
                        }
                    }
                    catch (Exception e)
                    {
                        Assembly assem = Assembly.GetExecutingAssembly();
                        using (Stream stream = assem.GetManifestResourceStream("QuabeTix.Backup.App.images.ofE.of_default.png"))
                        using (MemoryStream ms = new MemoryStream())
                        {
                            stream.CopyTo(ms);
                            ABytes = ms.ToArray();
                        }
                    }

                    // Items built by FillNode always have a tooltip holding "date|size"; the first
                    // part is the date text and the second the size.
                    if (newOjb.ToolTip != null)
                    {
                        ToolTip t = newOjb.ToolTip as ToolTip;
                        string[] aValues = t.Content.ToString().Split("|");
                        // The date text is parsed with the current culture settings. An empty date
                        // uses the default value, as for items with no tooltip.
                        DateTime daux = string.IsNullOrEmpty(aValues[0]) ? new DateTime() : Convert.ToDateTime(aValues[0]);

                        // Only the time of day is kept here; the date part goes to MostrarFecha.
                        // An empty date gives midnight, 00:00:00.
                        TimeSpan hour = new TimeSpan(daux.Hour, daux.Minute, daux.Second);

                        // MD5 is "Si" when the node has child nodes, that is, it is a folder with
                        // content; Respaldado is the full backslash-joined path that the download
                        // and delete calls use.
                        returnMyFilesList.Add(new MyFiles() { MD5 = newOjb.Items.Count > 0 ? "Si" : "No", Archivo = newOjb.Tag.ToString(), Respaldado = getFP(newOjb), Fecha = aValues[0], MostrarFecha = daux, Hora = hour, Picture = ABytes, size = aValues[1] });

                    }
                    else
                    {
                        // Without a tooltip the row gets the default date, midnight and an empty
                        // Fecha, and its size stays unset.
                        var date = new DateTime();
                        var time = new TimeSpan(0, 0, 0);
                        returnMyFilesList.Add(new MyFiles() { MD5 = newOjb.Items.Count > 0 ? "Si" : "No", Archivo = newOjb.Tag.ToString(), Respaldado = getFP(newOjb), Fecha = "", MostrarFecha = date, Hora = time, Picture = ABytes });

                    }

                }
            }
            return returnMyFilesList;
        }

        public List<MyFiles> GetChildrenrefresh(TreeViewItem parent)
        {
            // Builds the same grid rows as GetChildren but leaves MostrarFecha and Hora unset, so
            // the date text is copied without being parsed.
            var returnMyFilesList = new List<MyFiles>();
            var returnItem = new List<TreeViewItem>();
            if (parent != null)
            {
                foreach (var item in parent.Items)
                {
                    var newOjb = item as TreeViewItem;

                    if (newOjb == null)
                    {
                        newOjb = parent.ItemContainerGenerator.ContainerFromItem(newOjb) as TreeViewItem;
                    }
                    returnItem.Add((TreeViewItem)newOjb);

                    // Same icon path mapping as GetChildren: the "/of/" folder becomes "/ofE/" and
                    // slashes become dots after the assembly prefix.
                    var rs = newOjb.DataContext.ToString().Replace("/of/", "/ofE/");
                    var pa = "QuabeTix.Backup.App" + rs.Replace("/", ".");


                    byte[] ABytes;
                    try
                    {
                        Assembly assem = Assembly.GetExecutingAssembly();
                        using (Stream stream = assem.GetManifestResourceStream(pa))
                        using (MemoryStream ms = new MemoryStream())
                        {
                            stream.CopyTo(ms);
                            ABytes = ms.ToArray();
                        }
                    }
                    catch
                    {
                        Assembly assem = Assembly.GetExecutingAssembly();
                        using (Stream stream = assem.GetManifestResourceStream("QuabeTix.Backup.App.images.ofE.of_default.png"))
                        using (MemoryStream ms = new MemoryStream())
                        {
                            stream.CopyTo(ms);
                            ABytes = ms.ToArray();
                        }
                    }

                    if (newOjb.ToolTip != null)
                    {
                        ToolTip t = newOjb.ToolTip as ToolTip;
                        string[] aValues = t.Content.ToString().Split("|");

                        returnMyFilesList.Add(new MyFiles() { MD5 = newOjb.Items.Count > 0 ? "Si" : "No", Archivo = newOjb.Tag.ToString(), Respaldado = getFP(newOjb), Fecha = aValues[0], Picture = ABytes, size = aValues[1] });

                    }
                    else
                    {

                        returnMyFilesList.Add(new MyFiles() { MD5 = newOjb.Items.Count > 0 ? "Si" : "No", Archivo = newOjb.Tag.ToString(), Respaldado = getFP(newOjb), Fecha = "", Picture = ABytes });
                    }

                }
            }
            return returnMyFilesList;
        }

        public void FillGrid(List<MyFiles> FileList)
        {
            // Replacing ItemsSource drops the previous list, and with it the grid's current
            // selection.
            this.GridFiles.ItemsSource = FileList;
        }

        private void FillNodeBC(List<ArrayArchivos> items, RadBreadcrumbItem newNode, int parentID)
        {
            // A fresh cache per fill, shared by ref through the recursion, so each icon path loads
            // at most once per rebuild.
            Dictionary<string, BitmapImage> dcImages = null;

            this.FillNodeBC(items, newNode, parentID, ref dcImages);
        }

        private void FillNodeBC(List<ArrayArchivos> items, RadBreadcrumbItem newNode, int parentID, ref Dictionary<string, BitmapImage> dcImages)
        {

            if (dcImages == null)
            {
                dcImages = new Dictionary<string, BitmapImage>();
            }

            // Children of parentID are visited depth first, as in FillNode; this overload keeps no
            // list of failed paths because the dropdown header is its only use of the icon.
            foreach (var item in items.Where(i => i.ParentID == parentID))
            {
                var newItem = new RadBreadcrumbItem();

                BitmapImage bitmap1 = new BitmapImage();

                // A failed load caches the default icon under the missing path, as FillNode does.
                if (!dcImages.ContainsKey(item.ImageSource))
                {
                    try
                    {
                        var currentImage = new BitmapImage(new Uri("pack://application:,,," + item.ImageSource));
                        dcImages.Add(item.ImageSource, currentImage);
                    }
                    catch (Exception eE)
                    {
                        var currentImage = new BitmapImage(new Uri("pack://application:,,,/images/of/of_default.png"));
                        dcImages.Add(item.ImageSource, currentImage);
                    }
                }

                bitmap1 = dcImages[item.ImageSource];

                var imgDefault = new Image();
                imgDefault.Source = bitmap1;
                imgDefault.MaxWidth = 16;
                imgDefault.MaxHeight = 16;
                imgDefault.VerticalAlignment = VerticalAlignment.Bottom;
                var headerDefault = new TextBlock();
                headerDefault.Inlines.Add(imgDefault);
                headerDefault.Inlines.Add(" " + item.Name);
                // The dropdown shows the icon and name, while Header holds the plain name that
                // getFP and the duplicate check compare.
                newItem.DropDownHeader = headerDefault;



                newItem.Header = item.Name;

                // AlreadyExists stays true unless an item at the top level of the breadcrumb
                // already has the same header; only then is this row skipped, together with its
                // whole subtree.
                bool AlreadyExists = true;

                foreach (RadBreadcrumbItem itembc in this.breadcrumb.Items)
                {

                    if (itembc.Header.ToString() == item.Name.ToString())
                    {
                        AlreadyExists = false;
                    }

                }
                if (AlreadyExists)
                {
                    // Rows at the top level, parent ID 0, are created here but not added to any
                    // item; only rows with a positive parent ID are attached to their parent
                    // breadcrumb item.
                    if (parentID > 0)
                    {
                        newNode.Items.Add(newItem);
                    }

                    //calling recursively
                    FillNodeBC(items, newItem, item.ID, ref dcImages);
                }


            }
        }


        private string getFP(RadBreadcrumbItem temp)
        {
            // Joins the breadcrumb's current path and the item header. For example path "Docs" and
            // header "a.pdf" give "Docs\a.pdf".
            var htodos = this.breadcrumb.Path + "\\" + temp.Header;
            return htodos;
        }

        private string getFP(TreeViewItem temp)
        {
            // Builds the item's path by walking up its logical parents and putting each Tag in
            // front, joined by a backslash. For example "Docs" > "2020" > "a.pdf" gives
            // "Docs\2020\a.pdf".
            string returnString = "";
            string separador = "";
            try
            {
                while (true)
                {
                    // A Tag that already contains a backslash gets no added separator after it.
                    // For example a parent Tag "C:\" in front of "Docs" gives "C:\Docs" rather
                    // than "C:\\Docs".
                    if (temp.Tag.ToString().Contains("\\"))
                    {
                        separador = "";
                    }
                    returnString = temp.Tag.ToString() + separador + returnString;
                    // The walk ends at the item whose logical parent is the TreeView itself, that
                    // is at a root item, whose Tag becomes the first part of the path.
                    if (temp.Parent.GetType().ToString() == "System.Windows.Controls.TreeView")
                        break;
                    temp = (TreeViewItem)temp.Parent;
                    separador = "\\";
                }
                return returnString;
            }
            catch (Exception)
            {
                // Any failure, such as a missing Tag, reaches the caller unchanged.
                throw;
            }
        }

        private static TreeViewItem GetParentItem(TreeViewItem item)
        {
            // Walks the visual tree upward and returns the nearest enclosing TreeViewItem, or null
            // at the tree root; this needs the item to be loaded in the visual tree.
            for (DependencyObject parent = VisualTreeHelper.GetParent(item); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                {
                    if (parent is TreeViewItem)
                        return (TreeViewItem)parent;
                }
            }
            return null;
        }


        //download from treeview
        private async void Click_DownloadTreeview(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // Downloads the tree's selected node. Its path comes from GetParentItem, a visual
            // walk, while grid rows get theirs from getFP, a logical walk; both give the same text
            // for shown nodes.
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                List<MyFiles> dataSource = new List<MyFiles>() { };
                MyFiles dataInfo = new MyFiles();
                var item = treeview2.SelectedItem as TreeViewItem;

                // With no selected node the message goes to the catch and appears as an error
                // alert.
                if (item == null)
                {
                    throw new Exception("Por favor seleccione un registro.");
                }

                //href for AWS
                var href = Convert.ToString(item.Tag);
                for (TreeViewItem PI = GetParentItem(item); PI != null; PI = GetParentItem(PI))
                {
                    // Each ancestor's Tag is put in front with a backslash. For example selecting
                    // "a.pdf" under "2020" under "Docs" gives "Docs\2020\a.pdf".
                    href = PI.Tag?.ToString() + "\\" + href; ;
                }

                //prepare data to download
                dataInfo.Archivo = Convert.ToString(item.Tag);
                // The download request is a one-item list whose Respaldado holds that path and
                // whose Archivo holds the name.
                dataInfo.Respaldado = href;

                //list of 1
                dataSource.Add(dataInfo);
                this.LoaderBehaivor(true, "Descargando...", true);

                var downloadPath = AssemblyHelper.GetDownloadsFolder();

                // Unlike downloadFromGrid, this download is awaited directly from the UI thread
                // rather than through Task.Run.
                await this._awsManger.DonwloadOtherFiles(dataSource, downloadPath);

                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = $"El archivo y/o archivos se han descargado exitosamente {Environment.NewLine} en la ruta: {downloadPath}",
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = topWindow ?? Application.Current.MainWindow
                    });
                }));

                this.LoaderBehaivor(false, "Descargando...", true);
                // Replaying lastSelected rebuilds the grid from the tree's current selection; e is
                // null here, which the handler does not read while the tree has items.
                OnTreeViewSelectedItemChanged(lastSelected, null);
            }
            catch (Exception x)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Telerik.Windows.Controls.DialogParameters dp = new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = x.Message,
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };

                    RadWindow.Alert(dp);
                }));
                // The busy indicator is hidden on failure as well as after success.
                this.LoaderBehaivor(false, "Descargando...", true);
            }
        }



        //delete from treeview
        public async void Click_DeleteTreeview_Prev(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                // The token is checked before the confirm dialog, so an invalid token shows an
                // error and no confirm dialog opens.
                await this._token.ValidateToken();
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The dialog only asks; Click_DeleteTreeview runs when it closes and does the
                    // deletion.
                    RadWindow.Confirm(new DialogParameters
                    {
                        Content = "¿Estás seguro de eliminar el archivo/carpeta permanentemente?",
                        Closed =  Click_DeleteTreeview,
                        Theme = new Office2016TouchTheme(),
                        Header = "Confirmación",
                        OkButtonContent = "Sí",
                        CancelButtonContent = "Cancelar",
                        Owner = topWindow ?? Application.Current.MainWindow
                    });
                }));
            }
            catch (Exception x)
            {
                // Failures are tracked and written as ERROR records, and the message passes
                // through MessageRepleace before it is shown.
                this._trackingUtil.TrackException(x);
                await this._trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, x.Message, x.ToString()));

                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Telerik.Windows.Controls.DialogParameters dp = new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = x.Message.ToString().MessageRepleace(),
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };

                    RadWindow.Alert(dp);
                }));
            }
        }

        private async void Click_DeleteTreeview(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                // DialogResult is a nullable bool; only an explicit OK, true, deletes, while
                // Cancel or closing the window does nothing.
                if (e.DialogResult == true)
                {
                    List<MyFiles> dataSource = new List<MyFiles>() { };
                    MyFiles dataInfo = new MyFiles();

                    var item = treeview2.SelectedItem as TreeViewItem;

                    if (item == null)
                    {
                        throw new Exception("Por favor seleccione un registro.");
                    }
                    //href for AWS
                    var href = Convert.ToString(item.Tag);
                    // The node path is built exactly as in Click_DownloadTreeview, so the delete
                    // request uses the same text the download would.
                    for (TreeViewItem PI = GetParentItem(item); PI != null; PI = GetParentItem(PI))
                    {
                        href = PI.Tag?.ToString() + "\\" + href; ;
                    }

                    dataInfo.Archivo = Convert.ToString(item.Tag);
                    dataInfo.Respaldado = href;

                    dataSource.Add(dataInfo);
                    //prepare data to delete

                    this.LoaderBehaivor(true, "Eliminando...", true);
                    // The selection is read when the dialog closes, not when the delete was first
                    // requested.
                    await this._awsManger.DeleteOtherFiles(dataSource, false);

                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = "¡Se ha eliminado exitosamente!",
                            Theme = new Office2016TouchTheme(),
                            Header = "Información",
                            Owner = topWindow ?? Application.Current.MainWindow
                        });
                    }));

                    // The deleted item leaves the service side only, so the whole tree is fetched
                    // and rebuilt, then every level is opened again because the new tree starts
                    // collapsed.
                    await this.refreshData();

                    for (int i = 0; i < treeview2.Items.Count; i++)
                    {
                        ExpandAllTreeViewItems(treeview2.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem);
                    }
                    // refreshData already hid the indicator; this call resets the shown message
                    // after the rebuild.
                    this.LoaderBehaivor(false, "Estado: Completado", true);
                }
            }
            catch (Exception x)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Telerik.Windows.Controls.DialogParameters dp = new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = x.Message,
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };

                    Telerik.Windows.Controls.RadWindow.Alert(dp);
                }));
                this.LoaderBehaivor(false, "Eliminando...", true);
            }
        }


        //doble click Descargar
        private void Click_DownloadTreeview2(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            string href = "";
            TreeViewItem item = this.treeview2.SelectedItem as TreeViewItem;
            string headActual =  item?.Header.ToString();
            if (item != null)
            {
                var parent = GetSelectedTreeViewItemParent(item);
                TreeViewItem itemParent = parent as TreeViewItem;
                var headParent = itemParent?.Header.ToString();
            }
        }
        public ItemsControl GetSelectedTreeViewItemParent(TreeViewItem item)
        {
            // Walks the visual tree upward until it reaches a TreeViewItem or the TreeView and
            // returns that as an ItemsControl.
            DependencyObject parent = VisualTreeHelper.GetParent(item);
            while (!(parent is TreeViewItem || parent is TreeView))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as ItemsControl;
        }

        // delete from grid
        public async void Click_DeleteGrid(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                await this._token.ValidateToken();
                // As with the tree delete, this dialog only asks; deleteFromGrid performs the
                // deletion when it closes.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Confirm(new DialogParameters
                    {
                        Content = "¿Estás seguro de eliminar el archivo/carpeta permanentemente?",
                        Closed = deleteFromGrid,
                        Theme = new Office2016TouchTheme(),
                        Header = "Confirmación",
                        OkButtonContent = "Sí",
                        CancelButtonContent = "Cancelar",
                        Owner = topWindow ?? Application.Current.MainWindow
                    });
                }));
            }
            catch (Exception x)
            {
                this._trackingUtil.TrackException(x);
                await this._trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, x.Message, x.ToString()));
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Telerik.Windows.Controls.DialogParameters dp = new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = x.Message.ToString().MessageRepleace(),
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };

                    RadWindow.Alert(dp);
                }));
            }
        }
        private async void Click_DownloadGrid(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // After the download the grid is rebuilt from the tree's current selection through
            // lastSelected.
            await this.downloadFromGrid();
            OnTreeViewSelectedItemChanged(lastSelected, null);
        }


        //ACTIONS
        public async void RadButton_Click_Refresh(object sender, RoutedEventArgs e)
        {
            RadButton button = sender as RadButton;
            // The button stays disabled for the whole refresh and expansion, so a second click
            // cannot start another refresh meanwhile; a sender that is not a RadButton makes the
            // cast yield null.
            button.IsEnabled = false;
            await this.refreshData();
            for (int i = 0; i < treeview2.Items.Count; i++)
            {
                ExpandAllTreeViewItems(treeview2.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem);
            }
            button.IsEnabled = true;
        }
        private void ExpandAllTreeViewItems(TreeViewItem currentTreeViewItem)
        {
            // Null is ignored, so callers can pass the result of a container lookup without
            // checking it.
            if (currentTreeViewItem != null)
            {
                if (!currentTreeViewItem.IsExpanded)
                {
                    // A newly expanded item has not yet generated its child containers; queuing
                    // the same call on the dispatcher runs it again after layout, when it takes
                    // the else branch and descends.
                    currentTreeViewItem.IsExpanded = true;
                    currentTreeViewItem.Dispatcher.BeginInvoke(new Action
                    (
                        () => ExpandAllTreeViewItems(currentTreeViewItem)
                    ));
                }
                else
                {
                    for (int i = 0; i < currentTreeViewItem.Items.Count; i++)
                    {
                        // Children were added as TreeViewItem objects, so each item is its own
                        // container and the cast succeeds.
                        TreeViewItem childTreeViewItem = (TreeViewItem)currentTreeViewItem.ItemContainerGenerator.Items[i];
                        ExpandAllTreeViewItems(childTreeViewItem);
                    }
                }
            }
        }
        private void LoaderBehaivor(bool showIt, string message, bool refreshModel = true)
        {
            try
            {

                // The message is set on the view model, which the busy indicator reads through the
                // DataContext binding.
                this._backupotherfilelistViewModel.LoadingMessage = message;
                this.radBusyIndicator.IsBusy = showIt;

                if (refreshModel)
                {
                    // Assigning the same DataContext again would raise no change, so going through
                    // null forces every binding to re-read the view model, including
                    // LoadingMessage.
                    this.DataContext = null;
                    this.DataContext = this._backupotherfilelistViewModel;
                }
            }
            catch (Exception ex)
            {
                // Failures are tracked and written, without waiting for the write, then rethrown
                // to the caller.
                this._trackingUtil.TrackException(ex);
                this._trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, ex.Message, ex.ToString()));
                throw ex;
            }
        }


        //Eliminar grid
        //STEP 1
        public async void RadButton_Click_Delete_prev(object sender, RoutedEventArgs e)
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                await this._token.ValidateToken();
                // Only selected rows that are MyFiles are taken; an empty selection ends with an
                // information alert and no dialog.
                var selectedItemsList = this.GridFiles.SelectedItems.OfType<MyFiles>().ToList();
                if (selectedItemsList.Count() == 0)
                {
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = "Seleccione un registro para eliminar",
                            Theme = new Office2016TouchTheme(),
                            Header = "Información",
                            Owner = topWindow ?? Application.Current.MainWindow
                        });

                    }));
                    return;
                }
                string msg = string.Empty;

                msg = "¿Estás seguro de eliminar el archivo/carpeta permanentemente?";

                // RadButton_Click_Delete runs when this dialog closes and does the deletion.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Confirm(new DialogParameters
                    {
                        Content = msg,
                        Closed = RadButton_Click_Delete,
                        Theme = new Office2016TouchTheme(),
                        Header = "Confirmación",
                        OkButtonContent = "Sí",
                        CancelButtonContent = "Cancelar",
                        Owner = topWindow ?? Application.Current.MainWindow
                    });
                }));


            }
            catch (Exception x)
            {
                this._trackingUtil.TrackException(x);
                await this._trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, x.Message, x.ToString()));

                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Telerik.Windows.Controls.DialogParameters dp = new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = x.Message.ToString().MessageRepleace(),
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };

                    RadWindow.Alert(dp);
                }));
            }
        }
        //STEP 2
        public async void RadButton_Click_Delete(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                if (e.DialogResult == true)
                {
                    // The selection is read again when the dialog closes, and these rows carry
                    // their own Respaldado paths for DeleteOtherFiles.
                    var selectedItemsList = this.GridFiles.SelectedItems.OfType<MyFiles>().ToList();
                    // The indicator is shown before the empty check, so both branches below hide
                    // it again.
                    this.LoaderBehaivor(true, "Eliminando...", true);

                    if (selectedItemsList.Count() > 0)
                    {
                        await this._awsManger.DeleteOtherFiles(selectedItemsList, false);
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = "¡Se ha eliminado exitosamente!",
                                Theme = new Office2016TouchTheme(),
                                Header = "Información",
                                Owner = topWindow ?? Application.Current.MainWindow
                            });
                        }));
                        await this.refreshData();
                        for (int i = 0; i < treeview2.Items.Count; i++)
                        {
                            ExpandAllTreeViewItems(treeview2.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem);
                        }
                        this.LoaderBehaivor(false, "Estado: Completado", true);
                        // After the rebuild the grid is refilled from lastSelected; it is not
                        // refilled when lastSelected is still the initial object or a node.
                        OnTreeViewSelectedItemChanged(lastSelected, null);
                    }
                    else
                    {
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = "Seleccione un registro parar eliminar.",
                                Theme = new Office2016TouchTheme(),
                                Header = "Información",
                                Owner = topWindow ?? Application.Current.MainWindow
                            });
                        }));
                        this.LoaderBehaivor(false, "Estado: Completado", true);
                    }
                }
            }
            catch (Exception x)
            {
                this._trackingUtil.TrackException(x);
                await this._trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, x.Message, x.ToString()));

                var messagereturncatch = string.Empty;

                // A message containing that English text is replaced with a Spanish note that the
                // database is in use; any other message is shown as it is.
                if (x.Message.Contains("the current backup or file manipulation"))
                {
                    messagereturncatch = "La base de datos está en uso.";
                }
                else
                {
                    messagereturncatch = x.Message;
                }
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Telerik.Windows.Controls.DialogParameters dp = new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = messagereturncatch,
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };

                    Telerik.Windows.Controls.RadWindow.Alert(dp);
                }));
                this.LoaderBehaivor(false, "Estado: Completado", true);
            }
        }

        //Descargar grid
        public async void RadButton_Click_Download(object sender, RoutedEventArgs e)
        {
            // The button is disabled while downloadFromGrid runs, which handles its own errors, so
            // the button is always enabled again afterwards.
            this.btn_download.IsEnabled = false;
            await this.downloadFromGrid();
            this.btn_download.IsEnabled = true;
            OnTreeViewSelectedItemChanged(lastSelected, null);
        }
        //Descargar grid doble click
        public async void RadButton_Click_DownloadDouble(object sender, RoutedEventArgs e)
        {
        }
        //Confirmación de eliminación en grid
        public async void deleteFromGrid(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                if (e.DialogResult == true)
                {
                    // The token is validated again at confirm time, after the user answered the
                    // dialog.
                    await this._token.ValidateToken();
                    var selectedItemsList = this.GridFiles.SelectedItems.OfType<MyFiles>().ToList();

                    if (selectedItemsList.Count() > 0)
                    {
                        this.LoaderBehaivor(true, "Eliminando...", true);
                        var downloadPath = AssemblyHelper.GetDownloadsFolder();
                        // Deletes every selected grid row in one call; the whole tree and grid are
                        // then rebuilt.
                        await this._awsManger.DeleteOtherFiles(selectedItemsList, false);

                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = "¡Se han eliminado exitosamente!",
                                Theme = new Office2016TouchTheme(),
                                Header = "Información",
                                Owner = topWindow ?? Application.Current.MainWindow
                            });
                        }));

                        await this.refreshData();
                        for (int i = 0; i < treeview2.Items.Count; i++)
                        {
                            ExpandAllTreeViewItems(treeview2.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem);
                        }
                        this.LoaderBehaivor(false, "Estado: Completado", true);
                    }
                    else
                    {
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = "Seleccione un registro para eliminar.",
                                Theme = new Office2016TouchTheme(),
                                Header = "Información",
                                Owner = topWindow ?? Application.Current.MainWindow
                            });
                        }));
                        this.LoaderBehaivor(false, "Estado: Completado", true);
                    }
                }
            }
            catch (Exception x)
            {
                this._trackingUtil.TrackException(x);
                await this._trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, x.Message, x.ToString()));
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Telerik.Windows.Controls.DialogParameters dp = new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = x.Message,
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };

                    Telerik.Windows.Controls.RadWindow.Alert(dp);
                }));
                this.LoaderBehaivor(false, "Estado: Completado", true);
            }
        }
        //Proceso de descarga de archivos seleccionados en el grid
        public async Task downloadFromGrid()
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                // A failed token check skips the download and shows the error alert.
                await this._token.ValidateToken();

                // Only MyFiles rows are taken from the grid selection; each row's Respaldado gives
                // the path to fetch.
                var SelectedItemsList = this.GridFiles.SelectedItems.OfType<MyFiles>().ToList();
                if (SelectedItemsList.Count() > 0)
                {
                    this.LoaderBehaivor(true, "Descargando...", true);

                    var downloadPath = AssemblyHelper.GetDownloadsFolder();

                    // The download runs on a thread-pool thread so the UI stays responsive; the
                    // selection and path were read on the UI thread beforehand.
                    await Task.Run(async () =>
                    {
                        await _awsManger.DonwloadOtherFiles(SelectedItemsList, downloadPath);
                    });

                    // Each outcome shows an alert and hides the busy indicator, so callers need
                    // not reset it.
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = $"El archivo y/o archivos se han descargado exitosamente {Environment.NewLine} en la ruta: {downloadPath}",
                            Theme = new Office2016TouchTheme(),
                            Header = "Información",
                            Owner = topWindow ?? Application.Current.MainWindow
                        });
                    }));

                    this.LoaderBehaivor(false, "Estado: Completado", true);


                }
                else
                {
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = "Seleccione un registro para descargar.",
                            Theme = new Office2016TouchTheme(),
                            Header = "Información",
                            Owner = topWindow ?? Application.Current.MainWindow
                        });
                    }));
                    this.LoaderBehaivor(false, "Estado: Completado", true);
                }
            }
            catch (Exception x)
            {
                this._trackingUtil.TrackException(x);
                await this._trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, x.Message, x.ToString()));
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Telerik.Windows.Controls.DialogParameters dp = new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = x.Message,
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };

                    Telerik.Windows.Controls.RadWindow.Alert(dp);
                }));
                this.LoaderBehaivor(false, "Estado: Completado", true);
            }
        }
    }
}
