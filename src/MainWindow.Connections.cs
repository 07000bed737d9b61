/*
 * Handles the connection part of the main window: the database connection test and connect, the
 * file card added by drag and drop or the open dialog, the file test and connect, the previews and
 * the database list. The two database handlers start BackgroundWorker threads. These copy the text
 * box values through Dispatcher.Invoke and post every control change back to the UI thread the
 * same way. All state lives on CurrentSession. File test and connect read the path that addFile
 * put in txtFilePath, and the database list fills only after Connect has left a connected DbTools
 * in thisDBTools. Each status mark follows one rule: a null check mark field means the cross, or
 * no mark at all, is showing.
 */
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WpfAnimatedGif;

namespace FileToMySQL
{
    /// <summary>
    /// The database and file connection groups, the attached file, previews, the database list.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Turning Windows authentication off lets the user type credentials again. The null checks
        /// skip a box that has not been assigned yet, but the flag is still cleared.
        /// </summary>
        private void ChkUseWindowsAuthentication_Unchecked(object sender, RoutedEventArgs e)
        {
            // The connection workers read this flag on their own thread to choose between the
            // credential string and the Integrated Security string.
            CurrentSession.UseWindowsAuthentication = false;
            if (CurrentSession.txtUsername != null)
            {
                CurrentSession.txtUsername.IsEnabled = true;
            }

            if (CurrentSession.txtPassword != null)
            {
                CurrentSession.txtPassword.IsEnabled = true;
            }
        }

        /// <summary>
        /// The mirror of the Unchecked handler. The boxes are disabled, not cleared, so their text
        /// is kept and still copied by the workers, but that text is left out of the connection
        /// string.
        /// </summary>
        private void ChkUseWindowsAuthentication_Checked(object sender, RoutedEventArgs e)
        {
            CurrentSession.UseWindowsAuthentication = true;
            if (CurrentSession.txtUsername != null)
            {
                CurrentSession.txtUsername.IsEnabled = false;
            }

            if (CurrentSession.txtPassword != null)
            {
                CurrentSession.txtPassword.IsEnabled = false;
            }
        }

        /// <summary>
        /// Runs on the UI thread. It shows the waiting text and animated ring, then hands the
        /// connect attempt to a worker so the window stays responsive during the connect timeout.
        /// </summary>
        public void TestConnection_Click(object sender, RoutedEventArgs e)
        {
            CurrentSession.lblDataBaseCurrentAction.Content = "Please Wait";
            CurrentSession.imgDataBaseCurrentAction.Width = 23;
            CurrentSession.imgDataBaseCurrentAction.Height = 23;
            BitmapImage loadingImage = new BitmapImage();
            loadingImage.BeginInit();
            loadingImage.UriSource = new Uri("pack://application:,,,/Resources/image-ring_8.gif");
            loadingImage.EndInit();
            // WpfAnimatedGif's ImageBehavior is used instead of Source because a plain Image shows
            // only the first frame of a GIF. The worker later sets the animated source back to
            // null to stop it.
            ImageBehavior.SetAnimatedSource(CurrentSession.imgDataBaseCurrentAction, loadingImage);
            // Each click makes and starts a new worker and overwrites the stored reference. Only
            // DoWork is attached; all result handling happens inside DoWork through the
            // Dispatcher.
            CurrentSession.ConnectionTestWorker = new BackgroundWorker();
            CurrentSession.ConnectionTestWorker.DoWork += ConnectionTestWorker_DoWork;
            CurrentSession.ConnectionTestWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread, so every control access goes through a Dispatcher.Invoke. The
        /// DbTools here is local, so a test never replaces the session's live connection in
        /// thisDBTools.
        /// </summary>
        private void ConnectionTestWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            DataTransfer.DbTools tmpDbTools = new DataTransfer.DbTools();
            // Dispatcher.Invoke blocks until the UI thread has run the copy, so strServerName
            // holds the current text before it is read below.
            CurrentSession.txtServerName.Dispatcher.Invoke(() => { CurrentSession.strServerName = CurrentSession.txtServerName.Text; });
            CurrentSession.txtUsername.Dispatcher.Invoke(() => { CurrentSession.strUsername = CurrentSession.txtUsername.Text; });
            CurrentSession.txtPassword.Dispatcher.Invoke(() => { CurrentSession.strPassword = CurrentSession.txtPassword.Password; });
            // These locals are read after the three blocking Invokes, so they hold the values the
            // boxes had when the worker started.
            string strServer = CurrentSession.strServerName;
            string strUser = CurrentSession.strUsername;
            string strPass = CurrentSession.strPassword;
            // Both values go into the connection string as text: a pool of at most 600 connections
            // and a connect timeout of 5.
            string strMaximumPoolSize = "600";
            string strConnectionTimeout = "5";
            // Example: server db1, user app, password pw gives "SERVER=db1;User
            // Id=app;Password=pw;Max Pool Size=600;Connect Timeout=5". Values are joined as they
            // are, with no quoting.
            string strConn = "SERVER=" + strServer + ";User Id=" + strUser + ";Password=" + strPass + ";Max Pool Size=" + strMaximumPoolSize + ";Connect Timeout=" + strConnectionTimeout;
            // With Windows authentication the whole string is rebuilt without the user and
            // password, so those typed values are ignored.
            if (CurrentSession.UseWindowsAuthentication)
            {
                strConn = "Integrated Security=true;SERVER=" + strServer + ";Max Pool Size=" + strMaximumPoolSize + ";Connect Timeout=" + strConnectionTimeout;
            }

            // DbTools is given only the string. Connect then sets IsConnected, and on failure
            // ConnectionLastError, which the message box below shows.
            tmpDbTools.ConnectionStr = strConn;
            tmpDbTools.Connect();

            if (tmpDbTools.IsConnected)
            {
                CurrentSession.thisGrid3_0.Dispatcher.Invoke(() =>
                {
                    // A non-null thisCMB2 means the check mark is already in place, so a repeated
                    // success adds nothing. Otherwise any cross in thisCMB3 is taken out first.
                    if (CurrentSession.thisCMB2 == null)
                    {
                        CurrentSession.thisGrid3_0.Children.Remove(CurrentSession.thisCMB3);
                        var checkMarkTabResource = CheckMarkTab["CheckMarkButton"] as Style;
                        CurrentSession.thisCMB2 = new CheckMarkButton();
                        CurrentSession.thisCMB2.HorizontalAlignment = HorizontalAlignment.Left;
                        CurrentSession.thisCMB2.VerticalAlignment = VerticalAlignment.Center;
                        CurrentSession.thisCMB2.Style = checkMarkTabResource;
                        CurrentSession.thisCMB2.Width = 15;
                        CurrentSession.thisCMB2.Height = 15;

                        CurrentSession.thisCMB2.IsEnabled = true;
                        CurrentSession.thisCMB2.Name = "checkMbCon";
                        // Row 1, column 2 of thisGrid3_0 is the test's mark cell. Connect_Click
                        // uses row 0 of the same grid for its own mark.
                        Grid.SetRow(CurrentSession.thisCMB2, 1);
                        Grid.SetColumn(CurrentSession.thisCMB2, 2);
                        CurrentSession.thisGrid3_0.Children.Add(CurrentSession.thisCMB2);
                    }

                    // The ring image is not reused. A new, empty Image of the same size replaces
                    // it at row 2, column 1, and the session field is repointed so later Invokes
                    // act on the new one.
                    CurrentSession.thisGrid3_0.Children.Remove(CurrentSession.imgDataBaseCurrentAction);
                    CurrentSession.imgDataBaseCurrentAction = new Image();
                    CurrentSession.imgDataBaseCurrentAction.Width = 23;
                    CurrentSession.imgDataBaseCurrentAction.Height = 23;
                    CurrentSession.imgDataBaseCurrentAction.HorizontalAlignment = HorizontalAlignment.Left;
                    CurrentSession.thisGrid3_0.Children.Add(CurrentSession.imgDataBaseCurrentAction);
                    Grid.SetRow(CurrentSession.imgDataBaseCurrentAction, 2);
                    Grid.SetColumn(CurrentSession.imgDataBaseCurrentAction, 1);
                    CurrentSession.lblDataBaseCurrentAction.Content = "";
                });
                // Each of these Invokes runs separately on the UI thread. imgDataBaseCurrentAction
                // is read here after the grid block has replaced it, so the null source goes to
                // the new image.
                CurrentSession.lblConnectionTestResult.Dispatcher.Invoke(() => { CurrentSession.lblConnectionTestResult.Content = "Success"; });
                CurrentSession.imgDataBaseCurrentAction.Dispatcher.Invoke(() => { ImageBehavior.SetAnimatedSource(CurrentSession.imgDataBaseCurrentAction, null); });
                CurrentSession.lblDataBaseCurrentAction.Dispatcher.Invoke(() => { CurrentSession.lblDataBaseCurrentAction.Content = ""; });
                // The message box is owned by this window and blocks the worker until it is
                // closed, because Invoke waits for the call to return.
                this.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(this, "Connection Test Successful!", "Connection Test Result", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                });
            }
            else
            {
                // The cross only replaces a check mark that is showing. If no check mark was ever
                // shown, no cross is added, and only the message and the "Failure" label report
                // the result.
                if (CurrentSession.thisCMB2 != null)
                {
                    CurrentSession.thisGrid3_0.Dispatcher.Invoke(() =>
                    {
                        CurrentSession.thisGrid3_0.Children.Remove(CurrentSession.thisCMB2);
                        var errorCrossTabResource = ErrorCrossTab["ErrorCrossButton"] as Style;
                        CurrentSession.thisCMB3 = new ErrorCrossButton();
                        CurrentSession.thisCMB3.HorizontalAlignment = HorizontalAlignment.Left;
                        CurrentSession.thisCMB3.VerticalAlignment = VerticalAlignment.Center;
                        CurrentSession.thisCMB3.Style = errorCrossTabResource;
                        CurrentSession.thisCMB3.Width = 15;
                        CurrentSession.thisCMB3.Height = 15;

                        CurrentSession.thisCMB3.IsEnabled = true;
                        CurrentSession.thisCMB3.Name = "checkMbRes";
                        Grid.SetRow(CurrentSession.thisCMB3, 1);
                        Grid.SetColumn(CurrentSession.thisCMB3, 2);
                        CurrentSession.thisGrid3_0.Children.Add(CurrentSession.thisCMB3);
                        CurrentSession.thisCMB2 = null;
                    });
                }

                // The ring is stopped and the waiting text cleared before the error is shown, so
                // they do not keep animating behind the message box.
                CurrentSession.imgDataBaseCurrentAction.Dispatcher.Invoke(() => { ImageBehavior.SetAnimatedSource(CurrentSession.imgDataBaseCurrentAction, null); });
                CurrentSession.lblDataBaseCurrentAction.Dispatcher.Invoke(() => { CurrentSession.lblDataBaseCurrentAction.Content = ""; });
                // The error text comes from the local DbTools. Since Invoke blocks on the message
                // box, the "Failure" label below changes only after the user closes it.
                this.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(this, tmpDbTools.ConnectionLastError, "Connection Test Result", MessageBoxButton.OK, MessageBoxImage.Error);
                });
                CurrentSession.lblConnectionTestResult.Dispatcher.Invoke(() => { CurrentSession.lblConnectionTestResult.Content = "Failure"; });
            }
        }

        /// <summary>
        /// Same start-up steps as TestConnection_Click, but with ConnectionWorker and
        /// ConnectionWorker_DoWork, whose connection is kept on the session.
        /// </summary>
        public void Connect_Click(object sender, RoutedEventArgs e)
        {
            CurrentSession.lblDataBaseCurrentAction.Content = "Please Wait";
            CurrentSession.imgDataBaseCurrentAction.Width = 23;
            CurrentSession.imgDataBaseCurrentAction.Height = 23;
            BitmapImage loadingImage = new BitmapImage();
            loadingImage.BeginInit();
            loadingImage.UriSource = new Uri("pack://application:,,,/Resources/image-ring_8.gif");
            loadingImage.EndInit();
            ImageBehavior.SetAnimatedSource(CurrentSession.imgDataBaseCurrentAction, loadingImage);
            CurrentSession.ConnectionWorker = new BackgroundWorker();
            CurrentSession.ConnectionWorker.DoWork += ConnectionWorker_DoWork;
            CurrentSession.ConnectionWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Like the test worker, except that the DbTools is stored in the session, marks use row 0
        /// with thisCMB0 and thisCMB1, success shows no message box, and the status label reads
        /// "Connected" or "Not Connected".
        /// </summary>
        private void ConnectionWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // From this assignment on, the database list and SelectDatabase use the new object,
            // not any earlier connection.
            CurrentSession.thisDBTools = new DataTransfer.DbTools();
            CurrentSession.txtServerName.Dispatcher.Invoke(() => { CurrentSession.strServerName = CurrentSession.txtServerName.Text; });
            CurrentSession.txtUsername.Dispatcher.Invoke(() => { CurrentSession.strUsername = CurrentSession.txtUsername.Text; });
            CurrentSession.txtPassword.Dispatcher.Invoke(() => { CurrentSession.strPassword = CurrentSession.txtPassword.Password; });
            string strServer = CurrentSession.strServerName;
            string strUser = CurrentSession.strUsername;
            string strPass = CurrentSession.strPassword;
            string strMaximumPoolSize = "600";
            string strConnectionTimeout = "5";
            // This string names the credentials UID and PWD, where the test string uses User Id
            // and Password. Example: "SERVER=db1;UID=app;PWD=pw;Max Pool Size=600;Connect
            // Timeout=5".
            string strConn = "SERVER=" + strServer + ";UID=" + strUser + ";PWD=" + strPass + ";Max Pool Size=" + strMaximumPoolSize + ";Connect Timeout=" + strConnectionTimeout;
            if (CurrentSession.UseWindowsAuthentication)
            {
                strConn = "Integrated Security=true;SERVER=" + strServer + ";Max Pool Size=" + strMaximumPoolSize + ";Connect Timeout=" + strConnectionTimeout;
            }

            CurrentSession.thisDBTools.ConnectionStr = strConn;
            CurrentSession.thisDBTools.Connect();

            // IsConnected on the stored object is the same check the database list and
            // SelectDatabase make before they run any query.
            if (CurrentSession.thisDBTools.IsConnected)
            {
                CurrentSession.thisGrid3_0.Dispatcher.Invoke(() =>
                {
                    // A null thisCMB0 means no check mark is in row 0 yet. Any cross in thisCMB1
                    // is removed, and the new check mark is created once and kept.
                    if (CurrentSession.thisCMB0 == null)
                    {
                        CurrentSession.thisGrid3_0.Children.Remove(CurrentSession.thisCMB1);
                        var checkMarkTabResource = CheckMarkTab["CheckMarkButton"] as Style;
                        CurrentSession.thisCMB0 = new CheckMarkButton();
                        CurrentSession.thisCMB0.HorizontalAlignment = HorizontalAlignment.Left;
                        CurrentSession.thisCMB0.VerticalAlignment = VerticalAlignment.Center;
                        CurrentSession.thisCMB0.Style = checkMarkTabResource;
                        CurrentSession.thisCMB0.Width = 15;
                        CurrentSession.thisCMB0.Height = 15;

                        CurrentSession.thisCMB0.IsEnabled = true;
                        CurrentSession.thisCMB0.Name = "checkMbCon";
                        // Row 0, column 2 is the connect mark cell. Row 1 in the same grid belongs
                        // to the connection test.
                        Grid.SetRow(CurrentSession.thisCMB0, 0);
                        Grid.SetColumn(CurrentSession.thisCMB0, 2);
                        CurrentSession.thisGrid3_0.Children.Add(CurrentSession.thisCMB0);
                    }

                    // Set inside the same UI-thread block that places the check mark, so both
                    // change together.
                    CurrentSession.lblConnectionStatusResult.Content = "Connected";
                });
                CurrentSession.imgDataBaseCurrentAction.Dispatcher.Invoke(() => { ImageBehavior.SetAnimatedSource(CurrentSession.imgDataBaseCurrentAction, null); });
                CurrentSession.lblDataBaseCurrentAction.Dispatcher.Invoke(() => { CurrentSession.lblDataBaseCurrentAction.Content = ""; });
            }
            else
            {
                // As in the test worker, the cross replaces only a showing check mark, and
                // thisCMB0 is then set to null so a later success adds the check mark again.
                if (CurrentSession.thisCMB0 != null)
                {
                    CurrentSession.thisGrid3_0.Dispatcher.Invoke(() =>
                    {
                        CurrentSession.thisGrid3_0.Children.Remove(CurrentSession.thisCMB0);
                        var errorCrossTabResource = ErrorCrossTab["ErrorCrossButton"] as Style;
                        CurrentSession.thisCMB1 = new ErrorCrossButton();
                        CurrentSession.thisCMB1.HorizontalAlignment = HorizontalAlignment.Left;
                        CurrentSession.thisCMB1.VerticalAlignment = VerticalAlignment.Center;
                        CurrentSession.thisCMB1.Style = errorCrossTabResource;
                        CurrentSession.thisCMB1.Width = 15;
                        CurrentSession.thisCMB1.Height = 15;

                        CurrentSession.thisCMB1.IsEnabled = true;
                        CurrentSession.thisCMB1.Name = "checkMbRes";
                        Grid.SetRow(CurrentSession.thisCMB1, 0);
                        Grid.SetColumn(CurrentSession.thisCMB1, 2);
                        CurrentSession.thisGrid3_0.Children.Add(CurrentSession.thisCMB1);
                        CurrentSession.thisCMB0 = null;
                    });
                }

                CurrentSession.imgDataBaseCurrentAction.Dispatcher.Invoke(() => { ImageBehavior.SetAnimatedSource(CurrentSession.imgDataBaseCurrentAction, null); });
                CurrentSession.lblDataBaseCurrentAction.Dispatcher.Invoke(() => { CurrentSession.lblDataBaseCurrentAction.Content = ""; });
                // The caption says Connection Test Result although this is the connect path. The
                // error text is the stored DbTools' ConnectionLastError.
                this.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(this, CurrentSession.thisDBTools.ConnectionLastError, "Connection Test Result", MessageBoxButton.OK, MessageBoxImage.Error);
                });
                CurrentSession.lblConnectionStatusResult.Dispatcher.Invoke(() => { CurrentSession.lblConnectionStatusResult.Content = "Not Connected"; });
            }
        }

        /// <summary>
        /// Returns true or throws; it never returns false. A .txt path returns true without any
        /// check. Any other path is proved by opening and closing an ACE OLE DB connection to it as
        /// a workbook.
        /// </summary>
        public bool IsMicrosoftAccessInstalled(string filePath)
        {
            string fileExtension = System.IO.Path.GetExtension(filePath);
            // Only .txt is listed, so a .csv also goes through the OLE DB open. The comparison
            // trims and upper-cases both sides, so ".TXT" and " .txt" both match.
            string[] goodExtensions = new String[] { ".txt" };
            foreach (string tmpExtension in goodExtensions)
            {
                if (fileExtension.Trim().ToUpper() == tmpExtension.Trim().ToUpper())
                {
                    return true;
                }
            }
            // Example: "book.xlsx" gives "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=book.xlsx
            // ; Extended Properties=...". An empty path gives an empty Data Source, and Open then
            // throws.
            string connStr = ExcelConnectionString(filePath);
            try
            {
                // Open does the real check. It fails when the ACE provider is not installed and
                // when the file cannot be opened as a workbook. Close follows at once, because
                // only success matters here.
                OleDbConnection connOledb = new OleDbConnection(connStr);
                connOledb.Open();
                connOledb.Close();
                return true;
            }
            catch (Exception e)
            {
                // A message containing "not registered" gets a download hint added, with the
                // original error as its inner exception. Every other error is thrown again as it
                // is.
                if (e.Message.IndexOf("not registered") > -1)
                {
                    throw new Exception(e.Message + "\nPlease download Microsoft Access 2013 Runtime and try again.", e);
                }
                else
                {
                    throw;
                }

            }
        }

        /// <summary>
        /// Builds the ACE OLE DB string that both IsMicrosoftAccessInstalled and FileConnect_Click
        /// use, so the file test and the file connect open a workbook the same way.
        /// </summary>
        private static string ExcelConnectionString(string filePath)
        {
            // HDR=No makes the first sheet row read as data rather than column names, and IMEX=1
            // makes mixed-type columns come back as text. The path goes in as it is, without
            // quotes.
            return string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0} ; Extended Properties=\"Excel 12.0;HDR=No;IMEX=1;ImportedMixedTypes=Text;\"", filePath);
        }

        /// <summary>
        /// Builds the file card for an accepted path and moves the drop area into its one-file
        /// state. The path is not checked here: the drop handler checks the extension first, and
        /// the dialog passes what its filter offered.
        /// </summary>
        private void addFile(string thisFile)
        {
            // Clearing the background hides the drop image. With AllowDrop off, the area takes no
            // more drops until RemoveFileButton_Click turns it back on.
            CurrentSession.DragDropGrid.Background = null;
            CurrentSession.DragDropGrid.AllowDrop = false;
            CurrentSession.txtFilePath.Text = thisFile;
            // The card has three columns: 55 px for the icon, the rest for the details grid, and
            // 20 px for the remove button.
            CurrentSession.thisFileGrid = new Grid();
            CurrentSession.thisFileGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            CurrentSession.thisFileGrid.VerticalAlignment = VerticalAlignment.Center;
            var iconColumn = new ColumnDefinition();
            var detailsColumn = new ColumnDefinition();
            var removeButtonColumn = new ColumnDefinition();
            iconColumn.Width = new GridLength(55, GridUnitType.Pixel);
            detailsColumn.Width = new GridLength(1, GridUnitType.Star);
            removeButtonColumn.Width = new GridLength(20, GridUnitType.Pixel);
            CurrentSession.thisFileGrid.ColumnDefinitions.Add(iconColumn);
            CurrentSession.thisFileGrid.ColumnDefinitions.Add(detailsColumn);
            CurrentSession.thisFileGrid.ColumnDefinitions.Add(removeButtonColumn);

            // The 50 by 50 icon fits the 55 px column. The popup below is placed relative to this
            // image.
            Image thisFileImage = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/Resources/file.gif")), Width = 50, Height = 50 };
            CurrentSession.thisFileGrid.Children.Add(thisFileImage);
            Grid.SetRow(thisFileImage, 0);
            Grid.SetColumn(thisFileImage, 0);

            // The details grid has an 80 px label column and a star value column, with two 25 px
            // rows: row 0 for the name and row 1 for the type.
            CurrentSession.thisFileDetailsGrid = new Grid();
            CurrentSession.thisFileDetailsGrid.HorizontalAlignment = HorizontalAlignment.Left;
            CurrentSession.thisFileDetailsGrid.VerticalAlignment = VerticalAlignment.Center;
            var labelColumn = new ColumnDefinition();
            var valueColumn = new ColumnDefinition();
            labelColumn.Width = new GridLength(80, GridUnitType.Pixel);
            valueColumn.Width = new GridLength(1, GridUnitType.Star);
            CurrentSession.thisFileDetailsGrid.ColumnDefinitions.Add(labelColumn);
            CurrentSession.thisFileDetailsGrid.ColumnDefinitions.Add(valueColumn);

            var nameRow = new RowDefinition();
            var typeRow = new RowDefinition();
            nameRow.Height = new GridLength(25, GridUnitType.Pixel);
            typeRow.Height = new GridLength(25, GridUnitType.Pixel);
            CurrentSession.thisFileDetailsGrid.RowDefinitions.Add(nameRow);
            CurrentSession.thisFileDetailsGrid.RowDefinitions.Add(typeRow);
            Label thisFileNameLbl = new Label() { Content = "File Name:", VerticalAlignment = VerticalAlignment.Center };
            Grid.SetRow(thisFileNameLbl, 0);
            Grid.SetColumn(thisFileNameLbl, 0);
            CurrentSession.thisFileDetailsGrid.Children.Add(thisFileNameLbl);

            // The name box is read-only but keeps its caret, so the user can select and copy the
            // name. MinWidth keeps it usable when the card is narrow.
            CurrentSession.txtFileNameValue = new TextBox() { Text = System.IO.Path.GetFileName(thisFile), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Stretch, IsReadOnly = true, MinWidth = 150, IsReadOnlyCaretVisible = true, Height = 22, Margin = new Thickness(0, 0, 10, 0) };
            CurrentSession.txtFileNameValue.MouseEnter += txtFileNameValue_MouseEnter;
            CurrentSession.txtFileNameValue.MouseLeave += txtFileNameValue_MouseLeave;
            // The popup shows the full file name above the icon when the pointer is over the name
            // box. The MouseEnter and MouseLeave handlers open and close it.
            CurrentSession.thisPopUp = new System.Windows.Controls.Primitives.Popup();
            var converter = new BrushConverter();
            Brush popupBrush = (Brush)converter.ConvertFrom("#fcfdff");
            // Freezing makes the brush unchangeable, which lets WPF share it without tracking
            // changes.
            popupBrush.Freeze();
            CurrentSession.thisPopUp.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            CurrentSession.thisPopUp.PlacementTarget = thisFileImage;
            CurrentSession.thisPopUp.IsOpen = false;
            CurrentSession.thisTxtBlockFileName = new TextBlock { Text = System.IO.Path.GetFileName(thisFile), Background = popupBrush };
            CurrentSession.thisPopUp.Child = CurrentSession.thisTxtBlockFileName;
            Grid.SetRow(CurrentSession.txtFileNameValue, 0);
            Grid.SetColumn(CurrentSession.txtFileNameValue, 1);
            CurrentSession.thisFileDetailsGrid.Children.Add(CurrentSession.txtFileNameValue);

            Label thisFileTypeLbl = new Label() { Content = "File Type:", VerticalAlignment = VerticalAlignment.Center };
            Grid.SetRow(thisFileTypeLbl, 1);
            Grid.SetColumn(thisFileTypeLbl, 0);
            CurrentSession.thisFileDetailsGrid.Children.Add(thisFileTypeLbl);
            // GetExtension keeps the dot, so "data.csv" shows ".csv". A name with no extension
            // shows an empty label.
            CurrentSession.lblFileTypeValue = new Label() { Content = System.IO.Path.GetExtension(thisFile), VerticalAlignment = VerticalAlignment.Center };
            Grid.SetRow(CurrentSession.lblFileTypeValue, 1);
            Grid.SetColumn(CurrentSession.lblFileTypeValue, 1);
            CurrentSession.thisFileDetailsGrid.Children.Add(CurrentSession.lblFileTypeValue);
            Grid.SetColumn(CurrentSession.thisFileDetailsGrid, 1);
            CurrentSession.thisFileGrid.Children.Add(CurrentSession.thisFileDetailsGrid);
            // The grey cross style comes from the CloseTabGrey resource dictionary by key. A
            // missing key leaves Style null through the as cast.
            Style greyCrossStyle = CloseTabGrey["CrossButtonGrey"] as Style;
            CrossButtonGrey removeFileButton = new CrossButtonGrey();
            removeFileButton.Style = greyCrossStyle;
            removeFileButton.Width = 15;
            removeFileButton.Height = 15;
            removeFileButton.IsEnabled = true;
            removeFileButton.Name = "crossCntrl";
            // The cross button calls RemoveFileButton_Click, the only path shown here that can end
            // the one-file state.
            removeFileButton.Click += RemoveFileButton_Click;
            CurrentSession.thisFileGrid.Children.Add(removeFileButton);
            Grid.SetRow(removeFileButton, 0);
            Grid.SetColumn(removeFileButton, 2);
            // The card is added to the drop area itself, so removing it from DragDropGrid's
            // children is enough to take it away.
            CurrentSession.DragDropGrid.Children.Add(CurrentSession.thisFileGrid);
            // Set last, after the card is in place. Both the drop handler and selectFile_Click
            // refuse a second file while this is true.
            CurrentSession.IsFileOpen = true;
        }
        /// <summary>
        /// Accepts one dropped file. With several files dropped, only the first is used and the
        /// others are ignored.
        /// </summary>
        private void DragDropGrid_Drop(object sender, DragEventArgs e)
        {
            // This check comes before any look at the dropped data, so a second drop gets this
            // message instead of an extension error.
            if (CurrentSession.IsFileOpen)
            {
                MessageBox.Show(this, "A file has already been selected.\nRemove the current file selected and try again.", "File Connection Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // A null array or an empty array falls through without a message, and nothing
                // changes.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (files != null && files.Length != 0)
                {
                    // Example: "Sales.XLSX" gives ".XLSX", which matches ".xlsx" after
                    // upper-casing. "notes.tar.gz" gives ".gz" and is refused. A name with no
                    // extension gives "" and is refused with "()" in the message.
                    string fileExtension = System.IO.Path.GetExtension(files[0]);
                    // This list is broader than the one in IsMicrosoftAccessInstalled. It takes
                    // the four types that FileConnect_Click can open.
                    string[] goodExtensions = new String[] { ".txt", ".xls", ".xlsx", ".csv" };
                    bool canContinue = false;
                    foreach (string tmpExtension in goodExtensions)
                    {
                        if (fileExtension.Trim().ToUpper() == tmpExtension.Trim().ToUpper())
                        {
                            canContinue = true;
                        }
                    }

                    if (!canContinue)
                    {
                        MessageBox.Show(this, "The file extension (" + fileExtension + ") is not currently supported", "File Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    addFile(files[0]);
                }

            }
        }
        /// <summary>
        /// Closes the file name popup when the pointer leaves the name box.
        /// </summary>
        private void txtFileNameValue_MouseLeave(object sender, MouseEventArgs e)
        {
            // addFile sets thisPopUp before it wires up these handlers.
            CurrentSession.thisPopUp.IsOpen = false;
        }
        /// <summary>
        /// Opens the popup above the file icon while the pointer is over the name box.
        /// </summary>
        private void txtFileNameValue_MouseEnter(object sender, MouseEventArgs e)
        {
            CurrentSession.thisPopUp.IsOpen = true;
        }

        /// <summary>
        /// The dialog path to addFile, guarded by the same IsFileOpen check as a drop. The caption
        /// here reads Connection Test Result.
        /// </summary>
        private void selectFile_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentSession.IsFileOpen)
            {
                MessageBox.Show(this, "A file has already been selected.\nRemove the current file selected and try again.", "Connection Test Result", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The first filter entry lists all four supported types together, and the other
            // entries narrow the list to one type each.
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = "Files|*.txt;*.csv;*.xls;*.xlsx|TEXT Files (*.txt)|*.txt|CSV Files (*.csv)|*.csv|XLS Files (*.xls)|*.xls|XLSX Files (*.xlsx)|*.xlsx";
            // ShowDialog returns a nullable bool. Only an explicit true, meaning a file was
            // chosen, goes on; cancel gives false.
            Nullable<bool> result = openFileDlg.ShowDialog();
            if (result == true)
            {

                string fileName = openFileDlg.FileName;
                addFile(fileName);
            }
        }

        /// <summary>
        /// Undoes addFile: the card goes, and the drop area takes a file again by drop or dialog.
        /// </summary>
        private void RemoveFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the card and the drop area are reset. The file connection fields, FileType and
            // the file status labels keep their values.
            CurrentSession.DragDropGrid.Children.Remove(CurrentSession.thisFileGrid);
            // The drop image brush is rebuilt on each removal and stretched to fill the area,
            // restoring what addFile cleared.
            ImageBrush brush = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Resources/dragdrop.gif")));
            brush.Stretch = Stretch.Fill;
            CurrentSession.DragDropGrid.Background = brush;
            CurrentSession.DragDropGrid.AllowDrop = true;
            // Clearing the path means a file test or connect before the next file is added works
            // on an empty path and fails.
            CurrentSession.txtFilePath.Text = "";
            CurrentSession.IsFileOpen = false;
        }

        /// <summary>
        /// A .txt or .csv file must open for reading; any other file goes through
        /// IsMicrosoftAccessInstalled, which throws on failure. The marks swap in row 1 as the
        /// database connection test swaps them.
        /// </summary>
        public void TestFileConnection_Click(object sender, RoutedEventArgs e)
        {
            // The path comes from txtFilePath, which addFile filled in. An empty path gives an
            // empty extension and goes to the OLE DB branch, where Open fails and the failure
            // branch runs.
            string filePath = CurrentSession.txtFilePath.Text;
            try
            {
                // Trim and ToUpper make the test case-insensitive, so ".Csv" takes the text
                // branch.
                string fileExtension = System.IO.Path.GetExtension(filePath).Trim().ToUpper();
                if (fileExtension == ".TXT" || fileExtension == ".CSV")
                {
                    // Opening for read and closing at once shows that the file exists and can be
                    // read. None of its content is checked.
                    System.IO.File.OpenRead(filePath).Close();
                }
                else
                {
                    // The bool result is ignored, because failure arrives as an exception that the
                    // catch below reports.
                    IsMicrosoftAccessInstalled(filePath);
                }
            }
            catch (Exception ex)
            {
                // Row 1 of thisGrid6_0 is the file test's mark cell, with thisCMB09 as its check
                // mark and thisCMB08 as its cross.
                ShowStatusMark(CurrentSession.thisGrid6_0, 1, false, ref CurrentSession.thisCMB09, ref CurrentSession.thisCMB08);
                MessageBox.Show(this, ex.Message, "File Connection Test Result", MessageBoxButton.OK, MessageBoxImage.Error);
                CurrentSession.lblFileConnectionTestResult.Content = "Failure";
                return;
            }

            ShowStatusMark(CurrentSession.thisGrid6_0, 1, true, ref CurrentSession.thisCMB09, ref CurrentSession.thisCMB08);
            CurrentSession.lblFileConnectionTestResult.Content = "Success";
            MessageBox.Show(this, "File Connection Test Successful!", "File Connection Test Result", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Opens the connection that DataTransferWorker_GetFileData reads: a TextFieldParser for a
        /// .txt or .csv file, an open OleDbConnection for an .xls or .xlsx workbook. The marks swap
        /// in row 0 as the database Connect swaps them.
        /// </summary>
        public void FileConnect_Click(object sender, RoutedEventArgs e)
        {
            // Only one of FileConnectionTxt, FileConnectionCsv and FileConnectionExcel is set on
            // each call. FileType tells the reader which one to use.
            string filePath = CurrentSession.txtFilePath.Text;
            try
            {
                string fileExtension = System.IO.Path.GetExtension(filePath).Trim().ToUpper();
                if (fileExtension == ".TXT")
                {
                    // The TextFieldParser constructor opens the file, so a missing or locked file
                    // fails here and goes to the catch.
                    CurrentSession.FileConnectionTxt = new TextFieldParser(filePath);
                    CurrentSession.FileType = TransferSession.FileConnectionType.Text;
                }
                else if (fileExtension == ".CSV")
                {
                    CurrentSession.FileConnectionCsv = new TextFieldParser(filePath);
                    CurrentSession.FileType = TransferSession.FileConnectionType.Csv;
                }
                else if (fileExtension == ".XLS" || fileExtension == ".XLSX")
                {
                    // The workbook connection is opened here and left open on the session for the
                    // later reads.
                    CurrentSession.FileConnectionExcel = new OleDbConnection(ExcelConnectionString(filePath));
                    CurrentSession.FileConnectionExcel.Open();
                    CurrentSession.FileType = TransferSession.FileConnectionType.Excel;
                }
                else
                {
                    throw new Exception("The file extension (" + System.IO.Path.GetExtension(filePath) + ") is not currently supported");
                }
                // strFileName is set only after the branch succeeds, so a failed connect leaves
                // the earlier value.
                CurrentSession.strFileName = filePath;
            }
            catch (Exception ex)
            {
                // Row 0 of thisGrid6_0 is the file connect's mark cell, with thisCMB07 as its
                // check mark and thisCMB06 as its cross.
                ShowStatusMark(CurrentSession.thisGrid6_0, 0, false, ref CurrentSession.thisCMB07, ref CurrentSession.thisCMB06);
                MessageBox.Show(this, ex.Message, "File Connection Result", MessageBoxButton.OK, MessageBoxImage.Error);
                CurrentSession.lblFileConnectionResult.Content = "Not Connected";
                return;
            }

            ShowStatusMark(CurrentSession.thisGrid6_0, 0, true, ref CurrentSession.thisCMB07, ref CurrentSession.thisCMB06);
            CurrentSession.lblFileConnectionResult.Content = "Connected";
        }

        /// <summary>
        /// Shows the check mark or the error cross in column 2 of a status grid's row in place of
        /// the other. As in the connection workers, a null check means the cross is shown, and
        /// nothing changes when the wanted mark is shown already.
        /// </summary>
        private void ShowStatusMark(Grid grid, int row, bool success, ref CheckMarkButton check, ref ErrorCrossButton cross)
        {
            // Returns when the wanted state already shows: success with a check mark present, or
            // failure with the check mark null. So a first failure, before any check mark, adds no
            // cross.
            if (success == (check != null))
            {
                return;
            }

            // Both mark types are handled as Button, so layout and placement are shared. The ref
            // parameters write the new mark back into the caller's session field.
            Button mark;
            if (success)
            {
                grid.Children.Remove(cross);
                mark = check = new CheckMarkButton();
                mark.Style = CheckMarkTab["CheckMarkButton"] as Style;
            }
            else
            {
                grid.Children.Remove(check);
                mark = cross = new ErrorCrossButton();
                mark.Style = ErrorCrossTab["ErrorCrossButton"] as Style;
                // Nulling check records that the cross now shows. The cross field is not cleared
                // on success; its element is only removed from the grid.
                check = null;
            }
            mark.HorizontalAlignment = HorizontalAlignment.Left;
            mark.VerticalAlignment = VerticalAlignment.Center;
            mark.Width = 15;
            mark.Height = 15;
            // Column 2 is the mark column in every status grid this is used with. Only the row
            // differs.
            Grid.SetRow(mark, row);
            Grid.SetColumn(mark, 2);
            grid.Children.Add(mark);
        }

        /// <summary>
        /// Checking one of the two column-name options unchecks the other. They are told apart by
        /// Name.
        /// </summary>
        private void MutuallyExclusiveHeaderOption_Click(object sender, RoutedEventArgs e)
        {
            // Any sender not named ChkUsePrefixAsColumnNames is treated as the file-header option.
            // Setting IsChecked from code raises no Click, so clearing the other box does not call
            // this handler again.
            CheckBox clickedOption = (CheckBox)sender;
            if (clickedOption.IsChecked == true)
            {
                // Unchecking a box changes nothing else, so both options can end up unchecked, but
                // never both checked.
                if (clickedOption.Name == "ChkUsePrefixAsColumnNames")
                {
                    CurrentSession.ChkUseFileHeaderAsColumnNames.IsChecked = false;
                }
                else
                {
                    CurrentSession.ChkUsePrefixAsColumnNames.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Reads the current session's file as a run would. DataTransferWorker_GetFileData reads
        /// ExecutingSession, so it is pointed at the current session, but only while no transfer
        /// runs. Returns null, after telling the user why, when there is nothing to show.
        /// </summary>
        private Tuple<string[], List<string[]>> GetPreviewFileData()
        {
            // Checked first because the next step repoints ExecutingSession, which a running
            // transfer is using.
            if (IsExecuting)
            {
                MessageBox.Show(this, "A transfer is running. Please wait until it has finished and try again.", "Preview", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }

            // ExecutingSession stays pointed at the current session after the preview returns.
            ExecutingSession = CurrentSession;
            Tuple<string[], List<string[]>> fileData;
            try
            {
                fileData = DataTransferWorker_GetFileData();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "The file could not be read: " + ex.Message, "Preview", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            // A null name array means no column names could be made from the file connection and
            // header options, so there is nothing to show.
            if (fileData.Item1 == null)
            {
                MessageBox.Show(this, "No columns could be read. Connect the file and choose how to name the columns.", "Preview", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }
            return fileData;
        }

        // Shows the column names a run would create.
        private void btnPreviewColumn_Click(object sender, RoutedEventArgs e)
        {
            Tuple<string[], List<string[]>> fileData = GetPreviewFileData();
            if (fileData != null)
            {
                // Example: names Id and Name show as two lines, "Id" then "Name".
                MessageBox.Show(this, string.Join("\n", fileData.Item1), "Header Columns", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        // Shows the rows a run would insert, under the column names, in a plain table window.
        private void PreFileBtn_Click(object sender, RoutedEventArgs e)
        {
            Tuple<string[], List<string[]>> fileData = GetPreviewFileData();
            if (fileData == null)
            {
                return;
            }

            // AutoGenerateColumns is off because each row is a string[], whose own properties such
            // as Length would otherwise become the columns.
            DataGrid thisDataGrid = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, ItemsSource = fileData.Item2 };
            for (int i = 0; i < fileData.Item1.Length; i++)
            {
                // Column i binds to the indexer path "[i]" of each row. Row {"1","Ann"} shows 1
                // under the first name and Ann under the second. A row with fewer fields leaves
                // the missing cells empty.
                thisDataGrid.Columns.Add(new DataGridTextColumn { Header = fileData.Item1[i], Binding = new Binding("[" + i + "]") });
            }
            // The window is modeless and owned by this one, so it stays above the main window and
            // closes with it.
            new Window { Title = "Preview File", Content = thisDataGrid, Owner = this, Width = 700, Height = 450 }.Show();
        }
        /// <summary>
        /// Opening the database list fills it with the databases of the server the session is
        /// connected to. A session that is not connected keeps the list as it is.
        /// </summary>
        private void CmbDataBasesAvail_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Requires the DbTools that ConnectionWorker_DoWork left in the session. A test
            // connection is not stored, so it does not count here.
            if (CurrentSession.thisDBTools == null || !CurrentSession.thisDBTools.IsConnected)
            {
                return;
            }

            try
            {
                // SHOW DATABASES is a MySQL statement. Any failure returns quietly and leaves the
                // list as it was.
                CurrentSession.thisDBTools.RunQuery("SHOW DATABASES", 4000);
            }
            catch (Exception)
            {
                return;
            }
            // The list is requeried on every mouse down. Each name from column 0 becomes both Text
            // and Value of one item.
            CurrentSession.CmbDataBasesAvail.ItemsSource = CurrentSession.thisDBTools.m_objResultSet.Tables[0].Rows.Cast<System.Data.DataRow>()
                .Select(row => new { Text = row[0].ToString(), Value = row[0].ToString() }).ToList();
        }

        /// <summary>
        /// Enter confirms a typed or chosen database name at once, without waiting for focus to
        /// leave.
        /// </summary>
        private void CmbDataBasesAvail_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SelectDatabase();
            }
        }

        /// <summary>
        /// A preview focus event also fires when focus leaves an element inside the box, so the
        /// selection can be tried more than once in one edit.
        /// </summary>
        private void CmbDataBasesAvail_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            SelectDatabase();
        }

        /// <summary>
        /// Marks Database Status as connected when the session's connection can switch to the
        /// database named in the box. No message box here: focus moves often.
        /// </summary>
        private void SelectDatabase()
        {
            // Stays false when there is no connection or when the Use query throws, and both give
            // "Not Connected".
            bool isSelected = false;
            if (CurrentSession.thisDBTools != null && CurrentSession.thisDBTools.IsConnected)
            {
                try
                {
                    // The typed name goes through QuoteIdentifier before it is joined into the Use
                    // statement.
                    CurrentSession.thisDBTools.RunQuery("Use " + QuoteIdentifier(CurrentSession.CmbDataBasesAvail.Text), 4000);
                    isSelected = true;
                }
                catch (Exception)
                {
                }
            }

            // Row 0 of thisGrid8_0 is the database mark cell, with thisCMB11 as its check mark and
            // thisCMB10 as its cross. A failure before any success adds no cross.
            ShowStatusMark(CurrentSession.thisGrid8_0, 0, isSelected, ref CurrentSession.thisCMB11, ref CurrentSession.thisCMB10);
            CurrentSession.lblDatabaseConnectionResult.Content = isSelected ? "Connected" : "Not Connected";
        }
    }
}
