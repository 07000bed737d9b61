using System.Windows;
using System.Windows.Controls;

namespace FileToMySQL
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Ties a session tab to its TransferSession. Index is the tab's position in TabSession,
        /// and the Tag of the tab header's close and save buttons carries it as text.
        /// </summary>
        public class TabItemSession
        {
            private static MainWindow mainWindow;

            public string Name;
            public int Index;
            public TabItem Tab;
            public TransferSession TransferSession;

            public TabItemSession(string name, int index, TabItem tab, TransferSession session)
            {
                Name = name;
                Index = index;
                Tab = tab;
                TransferSession = session;
            }

            public static void setMainWindow(MainWindow window)
            {
                mainWindow = window;
            }

            /// <summary>
            /// Gives the header's close and save buttons the current Index, so
            /// CloseSessionButton_Click and SaveSessionButton_Click find this tab after another one
            /// is closed.
            /// </summary>
            public void ReconfigureButtons()
            {
                foreach (UIElement child in ((Grid)Tab.Header).Children)
                {
                    if (child is CrossButton || child is SaveButton)
                    {
                        ((Button)child).Tag = Index.ToString();
                    }
                }
            }
        }
    }
}
