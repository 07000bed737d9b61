// Stand-in for the Autoupdater.NET.Official package, which no registry here serves. Start reads
// the update XML at the address (<item><version>..</version><url>..</url></item>), compares its
// version with the running program's and tells the user, offering to open the download when a
// newer version exists. It downloads and installs nothing itself.
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static void Start(string appCast)
        {
            Version installed = Assembly.GetEntryAssembly().GetName().Version;
            Version available;
            string downloadUrl;
            try
            {
                XElement item = XDocument.Load(appCast).Descendants("item").First();
                available = new Version(item.Element("version").Value.Trim());
                downloadUrl = item.Element("url").Value.Trim();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not read the update information at \"" + appCast + "\":\n" + ex.Message, "Update Check Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (available <= installed)
            {
                MessageBox.Show("You are using the latest version (" + installed + ").", "No Update Available", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            MessageBoxResult answer = MessageBox.Show("Version " + available + " is available; you are using version " + installed + ".\nDo you want to open the download?", "Update Available", MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (answer == MessageBoxResult.Yes)
            {
                Process.Start(downloadUrl);
            }
        }
    }
}
