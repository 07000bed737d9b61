/*
 * Defines the main window shell and the option getters that read a session's controls.
 * InitializeComponent builds a menu and a tab control in code and keeps one collapsed tab last.
 * The constructor then binds keyboard commands, loads the style dictionaries that AddSession looks
 * up, and adds a first empty session once the window content has rendered. Each getter runs its
 * read through the control's Dispatcher, so a caller on another thread gets the value from the UI
 * thread. The FromExecutingSession set reads ExecutingSession instead of CurrentSession.
 */
using AutoUpdaterDotNET;
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace FileToMySQL
{
    public partial class MainWindow : Window
    {
        internal DockPanel Work_Space;
        internal Menu Menu_Main;
        internal MenuItem menu_new_session;
        internal MenuItem menu_open_session;
        internal MenuItem menu_close_session;
        internal MenuItem menu_save;
        internal MenuItem menu_saveas;
        internal MenuItem menu_exit;
        internal MenuItem menu_check_updates;
        internal MenuItem menu_about;
        internal Grid grid_main;
        internal TabControl TabSession;

        /// <summary>
        /// A DockPanel with LastChildFill set gives the grid holding TabSession all the space below
        /// the top-docked menu.
        /// </summary>
        private void InitializeComponent()
        {
            Work_Space = new DockPanel();
            Work_Space.LastChildFill = true;

            Menu_Main = new Menu();
            DockPanel.SetDock(Menu_Main, Dock.Top);

            MenuItem fileMenu = new MenuItem { Header = "_File" };
            menu_new_session = new MenuItem { Header = "_New Session", InputGestureText = "Ctrl+N" };
            menu_open_session = new MenuItem { Header = "_Open Session" };
            menu_close_session = new MenuItem { Header = "_Close Session" };
            menu_save = new MenuItem { Header = "_Save" };
            menu_saveas = new MenuItem { Header = "Save _As" };
            menu_exit = new MenuItem { Header = "E_xit", InputGestureText = "Ctrl+E" };
            fileMenu.Items.Add(menu_new_session);
            fileMenu.Items.Add(menu_open_session);
            fileMenu.Items.Add(menu_close_session);
            fileMenu.Items.Add(new Separator());
            fileMenu.Items.Add(menu_save);
            fileMenu.Items.Add(menu_saveas);
            fileMenu.Items.Add(new Separator());
            fileMenu.Items.Add(menu_exit);

            MenuItem helpMenu = new MenuItem { Header = "_Help" };
            menu_check_updates = new MenuItem { Header = "Check for _Updates" };
            menu_about = new MenuItem { Header = "_About" };
            helpMenu.Items.Add(menu_check_updates);
            helpMenu.Items.Add(menu_about);

            Menu_Main.Items.Add(fileMenu);
            Menu_Main.Items.Add(helpMenu);

            menu_new_session.Click += new_session_event_click;
            menu_open_session.Click += handle_open_session_click;
            menu_close_session.Click += menu_close_session_Click;
            menu_save.Click += menu_save_Click;
            menu_saveas.Click += menu_saveas_Click;
            menu_exit.Click += (sender, e) => Close();
            // The address of the update XML is the UpdateXmlUrl setting in FileToMySQL.exe.config.
            menu_check_updates.Click += (sender, e) => AutoUpdater.Start(ConfigurationManager.AppSettings["UpdateXmlUrl"]);
            menu_about.Click += (sender, e) => MessageBox.Show(this, "FileToMySQL\nVersion " + Assembly.GetExecutingAssembly().GetName().Version, "About FileToMySQL", MessageBoxButton.OK, MessageBoxImage.Information);

            grid_main = new Grid();
            TabSession = new TabControl();
            // AddSession inserts every session tab before this last item, which is never shown.
            TabSession.Items.Add(new TabItem { Visibility = Visibility.Collapsed });
            TabSession.SelectionChanged += TabSession_SelectionChanged;
            grid_main.Children.Add(TabSession);

            Work_Space.Children.Add(Menu_Main);
            Work_Space.Children.Add(grid_main);

            Content = Work_Space;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the lambda on the control's UI thread and waits for it, so
        /// returnValue holds the check box state when the getter returns. IsChecked.Value throws if
        /// the state is null, which only a three-state box can produce.
        /// </summary>
        public bool GetOptionForHasFieldsEnclosedInQuotes
        {
            get
            {
                bool returnValue=false;
                CurrentSession.thisHasFieldsEnclosedInQuotes.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = CurrentSession.thisHasFieldsEnclosedInQuotes.IsChecked.Value; }));
                return returnValue;
            }
        }
        public string GetOptionForDelimiter
        {
            get
            {
                string returnValue = "";
                // Whitespace around the delimiter is trimmed, but a whitespace-only delimiter such
                // as a single tab is kept as it is.
                CurrentSession.txtDelimiter.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { string delimiter = CurrentSession.txtDelimiter.Text; returnValue = delimiter.Trim().Length > 0 ? delimiter.Trim() : delimiter; }));
                return returnValue;
            }
        }
        public bool GetOptionForUseFileHeaderAsColumnNames
        {
            get
            {
                bool returnValue = false;
                CurrentSession.ChkUseFileHeaderAsColumnNames.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = CurrentSession.ChkUseFileHeaderAsColumnNames.IsChecked.Value; }));
                return returnValue;
            }
        }
        /// <summary>
        /// Trimmed, so a typed " dbo.Data " is returned as "dbo.Data".
        /// </summary>
        public string GetOptionForSchemaTableName
        {
            get
            {
                string returnValue = "";
                CurrentSession.txtSchemaTableName.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = CurrentSession.txtSchemaTableName.Text.Trim(); }));
                return returnValue;
            }
        }
        public bool GetOptionForUsePrefixAsColumnNames
        {
            get
            {
                bool returnValue = false;
                CurrentSession.ChkUsePrefixAsColumnNames.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = CurrentSession.ChkUsePrefixAsColumnNames.IsChecked.Value; }));
                return returnValue;
            }
        }
        public string GetOptionForColumnPrefix
        {
            get
            {
                string returnValue = "";
                CurrentSession.txtColumnPrefix.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = CurrentSession.txtColumnPrefix.Text.Trim(); }));
                return returnValue;
            }
        }
        public bool GetOptionForRecreateTableIfExists
        {
            get
            {
                bool returnValue = false;
                CurrentSession.RecreateTableIfExists.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = CurrentSession.RecreateTableIfExists.IsChecked.Value; }));
                return returnValue;
            }
        }
        public string GetOptionForTableColumnWidth
        {
            get
            {
                string returnValue = "";
                CurrentSession.txtTableColumnWidth.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = CurrentSession.txtTableColumnWidth.Text.Trim(); }));
                return returnValue;
            }
        }
        /// <summary>
        /// Convert.ToInt16 parses the trimmed text and the result widens to Int32. "50" gives 50,
        /// while an empty box or "40000" throws FormatException or OverflowException.
        /// </summary>
        public Int32 GetOptionForMaxSimultaneousConnections
        {
            get
            {
                Int32 returnValue = 0;
                CurrentSession.txtMaxSimConnections.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = Convert.ToInt16(CurrentSession.txtMaxSimConnections.Text.Trim()); }));
                return returnValue;
            }
        }
        /// <summary>
        /// These getters read ExecutingSession, so values for the running transfer stay tied to
        /// that session even when CurrentSession points at another tab.
        /// </summary>
        public bool GetOptionForHasFieldsEnclosedInQuotesFromExecutingSession
        {
            get
            {
                bool returnValue = false;
                ExecutingSession.thisHasFieldsEnclosedInQuotes.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = ExecutingSession.thisHasFieldsEnclosedInQuotes.IsChecked.Value; }));
                return returnValue;
            }
        }
        public string GetOptionForDelimiterFromExecutingSession
        {
            get
            {
                string returnValue = "";
                // Example: " ; " gives ";", while a lone tab trims to an empty string and is
                // therefore returned unchanged.
                ExecutingSession.txtDelimiter.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { string delimiter = ExecutingSession.txtDelimiter.Text; returnValue = delimiter.Trim().Length > 0 ? delimiter.Trim() : delimiter; }));
                return returnValue;
            }
        }
        public bool GetOptionForUseFileHeaderAsColumnNamesFromExecutingSession
        {
            get
            {
                bool returnValue = false;
                ExecutingSession.ChkUseFileHeaderAsColumnNames.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = ExecutingSession.ChkUseFileHeaderAsColumnNames.IsChecked.Value; }));
                return returnValue;
            }
        }
        public string GetOptionForSchemaTableNameFromExecutingSession
        {
            get
            {
                string returnValue = "";
                ExecutingSession.txtSchemaTableName.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = ExecutingSession.txtSchemaTableName.Text.Trim(); }));
                return returnValue;
            }
        }
        public bool GetOptionForUsePrefixAsColumnNamesFromExecutingSession
        {
            get
            {
                bool returnValue = false;
                ExecutingSession.ChkUsePrefixAsColumnNames.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = ExecutingSession.ChkUsePrefixAsColumnNames.IsChecked.Value; }));
                return returnValue;
            }
        }
        public string GetOptionForColumnPrefixFromExecutingSession
        {
            get
            {
                string returnValue = "";
                ExecutingSession.txtColumnPrefix.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = ExecutingSession.txtColumnPrefix.Text.Trim(); }));
                return returnValue;
            }
        }
        public bool GetOptionForRecreateTableIfExistsFromExecutingSession
        {
            get
            {
                bool returnValue = false;
                ExecutingSession.RecreateTableIfExists.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = ExecutingSession.RecreateTableIfExists.IsChecked.Value; }));
                return returnValue;
            }
        }
        public string GetOptionForTableColumnWidthFromExecutingSession
        {
            get
            {
                string returnValue = "";
                ExecutingSession.txtTableColumnWidth.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = ExecutingSession.txtTableColumnWidth.Text.Trim(); }));
                return returnValue;
            }
        }
        public Int32 GetOptionForMaxSimultaneousConnectionsFromExecutingSession
        {
            get
            {
                Int32 returnValue = 0;
                // Same Int16 parse as the CurrentSession version, so the same inputs throw.
                ExecutingSession.txtMaxSimConnections.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { returnValue = Convert.ToInt16(ExecutingSession.txtMaxSimConnections.Text.Trim()); }));
                return returnValue;
            }
        }
        /// <summary>
        /// Ctrl+E and Ctrl+N work through these commands once the constructor gives them gestures
        /// and binds them. The InputGestureText on the menu items only displays the keys.
        /// </summary>
        public static RoutedCommand ExitCommand = new RoutedCommand();
        public static RoutedCommand NewSessionCommand = new RoutedCommand();

        private void handle_close_app_from_command(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void handle_new_session_from_command(object sender, ExecutedRoutedEventArgs e)
        {
            new_session_event_click(sender, e);
        }

        /// <summary>
        /// Style dictionaries whose sources are set in the constructor. AddSession takes the
        /// CrossButton, SaveButton, ErrorCrossButton and PlayButton styles from them.
        /// </summary>
        public ResourceDictionary CloseTab = new ResourceDictionary();
        public ResourceDictionary CloseTabGrey = new ResourceDictionary();
        public ResourceDictionary SaveTab = new ResourceDictionary();
        public ResourceDictionary CheckMarkTab = new ResourceDictionary();
        public ResourceDictionary ErrorCrossTab = new ResourceDictionary();
        public ResourceDictionary PlayTab = new ResourceDictionary();
        public ResourceDictionary StopTab = new ResourceDictionary();
        /// <summary>
        /// AddSession adds one TabItemSession to this list for each tab it creates.
        /// </summary>
        public List<TabItemSession> theseTabs = new List<TabItemSession>();
        /// <summary>
        /// Source of default tab names. AddSession uses the value and then increments it.
        /// </summary>
        public Int32 SessionCount = 1;

        public MainWindow()
        {
            // Runs first, so the menu items and TabSession exist before commands and sessions
            // refer to them.
            InitializeComponent();
            ExitCommand.InputGestures.Add(new KeyGesture(Key.E, ModifierKeys.Control));
            NewSessionCommand.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control));
            CommandBindings.Add(new CommandBinding(ExitCommand, handle_close_app_from_command));
            CommandBindings.Add(new CommandBinding(NewSessionCommand, handle_new_session_from_command));

            CloseTab.Source = new Uri("/Resources_D/CrossButton.xaml", UriKind.RelativeOrAbsolute);
            CloseTabGrey.Source = new Uri("/Resources_D/CrossButtonGrey.xaml", UriKind.RelativeOrAbsolute);
            SaveTab.Source = new Uri("/Resources_D/SaveButton.xaml", UriKind.RelativeOrAbsolute);
            CheckMarkTab.Source = new Uri("/Resources_D/CheckMarkButton.xaml", UriKind.RelativeOrAbsolute);
            ErrorCrossTab.Source = new Uri("/Resources_D/ErrorCrossButton.xaml", UriKind.RelativeOrAbsolute);
            PlayTab.Source = new Uri("/Resources_D/PlayButton.xaml", UriKind.RelativeOrAbsolute);
            StopTab.Source = new Uri("/Resources_D/StopButton.xaml", UriKind.RelativeOrAbsolute);

            // The first session is added only after the content renders, by which time the style
            // dictionaries above are loaded.
            ContentRendered += (sender, eventArgs) => Activate_App();
            // Hands this window to TabItemSession through a static method, before any session is
            // added.
            MainWindow.TabItemSession.setMainWindow(this);
            new DataTransfer.PropertiesManager();
        }

        private void Activate_App()
        {
            AddSession(null, null, null , null, null);
        }

        public TextBox txtUsername5=null;
        public TextBox txtPassword5 = null;
        public TextBox txtUsername7 = null;
        public TextBox txtPassword7 = null;
        public TextBox txtUsername11 = null;
        public TextBox txtPassword11 = null;

        /// <summary>
        /// Null until the first AddSession. Any CurrentSession getter read before then throws
        /// NullReferenceException.
        /// </summary>
        public TransferSession CurrentSession = null;
        public TransferSession ExecutingSession = null;
        /// <summary>
        /// AddSession sets this to the new tab's index, the same value as its Tag.
        /// </summary>
        public int TransferSessionIdx = 0;
        public bool IsExecuting = false;
    }


}
