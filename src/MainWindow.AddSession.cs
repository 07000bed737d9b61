/*
 * Builds the whole user interface of one transfer session in code and registers it with the
 * window. AddSession creates a tab header holding a name label with save and close buttons. Below
 * that is a scrolling page of four group boxes: database connection, file connection,
 * file-to-table options, and results with queries. Each group pairs an input grid on the left with
 * a status grid on the right. Controls that are read or changed after construction are stored as
 * fields on a new TransferSession, while pure layout pieces stay local. Saved XML nodes, where
 * given, overwrite the defaults section by section. The session then becomes CurrentSession, its
 * tab is inserted and selected, and any saved file path is finally handed to addFile.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Timers;
using System.Xml;
using DataTransfer;
using AutoUpdaterDotNET;
using Microsoft.VisualBasic;
using System.Windows.Threading;

namespace FileToMySQL
{
    /// <summary>
    /// Builds a session tab: its header buttons, the four groups and the saved settings.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Builds one transfer-session tab, fills it from saved settings where given, and makes it
        /// the current session. Each node is optional: sessionNode gives the tab name,
        /// dbConnectionNode the server connection, fileConnectionNode the file, dataTransferNode
        /// the table and column options, dataResultsNode the saved queries and notes. A null node
        /// leaves that section at its defaults. A non-null
        /// node must carry every attribute read from it, because GetNamedItem returns null for a
        /// missing one and reading .Value then throws.
        /// </summary>
        public void AddSession(XmlNode sessionNode,XmlNode dbConnectionNode,XmlNode fileConnectionNode,XmlNode dataTransferNode,XmlNode dataResultsNode)
        {
            TabItem thisTabItem = new TabItem();
            TransferSession thisSession = new TransferSession();
            // Items.Count is read before anything is added to the tab control. The window keeps
            // one collapsed tab at the end of TabSession, so the new tab belongs at thisCnt - 1.
            // With only that hidden tab present, thisCnt is 1 and the new tab gets position and
            // index 0. The next call sees 2 and uses 1.
            int thisCnt = TabSession.Items.Count;
            // Header layout: column 0 sizes itself to the label text, and columns 1 and 2 are
            // fixed 25-pixel cells for the save and close buttons. All three sit in a single
            // 25-pixel row.
            Grid thisGrd = new Grid();
            ColumnDefinition thisColdef = new ColumnDefinition();
            thisColdef.Width = new System.Windows.GridLength(0, GridUnitType.Auto);
            ColumnDefinition thisColdef2 = new ColumnDefinition();
            thisColdef2.Width = new System.Windows.GridLength(25, GridUnitType.Pixel);
            ColumnDefinition thisColdef3 = new ColumnDefinition();
            thisColdef3.Width = new System.Windows.GridLength(25, GridUnitType.Pixel);
            RowDefinition tRowDef = new RowDefinition();
            tRowDef.Height = new GridLength(25, GridUnitType.Pixel);
            thisGrd.RowDefinitions.Add(tRowDef);
            thisGrd.ColumnDefinitions.Add(thisColdef);
            thisGrd.ColumnDefinitions.Add(thisColdef2);
            thisGrd.ColumnDefinitions.Add(thisColdef3);
            // Clipping keeps the label and the 15- and 17-pixel buttons from drawing outside the
            // small header grid when the tab strip is tight.
            thisGrd.ClipToBounds = true;
            Label thisLbl = new Label();
            // The default name uses SessionCount before it is incremented. SessionCount starts at
            // 1, so the first unnamed tab is "Session 1" and the second is "Session 2".
            thisLbl.Content = "Session " + SessionCount.ToString();
            if (sessionNode!=null)
            {
                thisLbl.Content = sessionNode.Attributes.GetNamedItem("sessionName", sessionNode.OwnerDocument.BaseURI).Value;
            }
            // The counter moves on even when a saved name replaced the default. A later unnamed
            // tab is therefore numbered after every tab added so far, restored ones included. For
            // example, two restored sessions followed by a new one give "Session 3".
            SessionCount++;
            thisGrd.Children.Add(thisLbl);
            Grid.SetRow(thisLbl, 0);
            Grid.SetColumn(thisLbl, 0);
            // The close button's look comes from the CrossButton style in the CloseTab dictionary.
            // The constructor loads that dictionary from XAML before ContentRendered triggers the
            // first AddSession call.
            Style style = CloseTab["CrossButton"] as Style;
            CrossButton cb = new CrossButton { Style = style};
            cb.Width = 15;
            cb.Height = 15;
            cb.IsEnabled = true;
            cb.Name = "crossCntrl";
            // Header buttons carry the tab's index as text in Tag. Items.Count has not changed
            // since thisCnt was read, so this equals thisCnt - 1. That is the same index later
            // given to the tab's Tag, its TabItemSession and TransferSessionIdx.
            cb.Tag = (TabSession.Items.Count-1).ToString();
            cb.Click += CloseSessionButton_Click;
            // A Z-index of 80 draws the button above the label and the header's other children
            // wherever they overlap.
            Panel.SetZIndex(cb, 80);
            thisGrd.Children.Add(cb);
            Grid.SetRow(cb, 0);
            Grid.SetColumn(cb, 2);
            // The save button is styled from the SaveButton entry in the SaveTab dictionary and is
            // slightly larger, at 17 pixels, than the 15-pixel close button.
            Style style2 = SaveTab["SaveButton"] as Style;
            SaveButton sb = new SaveButton { Style = style2 };
            sb.Width = 17;
            sb.Height = 17;
            sb.IsEnabled = true;
            Panel.SetZIndex(sb, 80);
            // Same index tag as the close button, so both header buttons of a tab point to the
            // same session position.
            sb.Tag = (TabSession.Items.Count - 1).ToString();
            sb.Click += SaveSessionButton_Click;
            thisGrd.Children.Add(sb);
            Grid.SetRow(sb, 0);
            Grid.SetColumn(sb, 1);
            // Using the grid as the header makes the tab strip show the name together with its two
            // buttons rather than plain text.
            thisTabItem.Header = thisGrd;
            // The page scrolls vertically because the four groups are stacked by fixed top margins
            // and the last one starts 846 pixels down.
            ScrollViewer thisScrollViewer = new ScrollViewer();
            thisScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            // thisGrd2 has a single star-sized cell, and all four group boxes are placed in that
            // one cell, aligned to the top. They are kept apart only by their top margins of 8,
            // 220, 470 and 846 pixels, so changing a group's height means shifting the margins of
            // the groups below it.
            Grid thisGrd2 = new Grid();
            thisScrollViewer.Content = thisGrd2;
            ColumnDefinition thisColdef2_0 = new ColumnDefinition();
            thisColdef2_0.Width = new System.Windows.GridLength(1, GridUnitType.Star);
            RowDefinition thisRowDef = new RowDefinition();
            thisRowDef.Height = new GridLength(1, GridUnitType.Star);
            thisGrd2.ColumnDefinitions.Add(thisColdef2_0);
            thisGrd2.RowDefinitions.Add(thisRowDef);
            // The layout grid itself is not focusable, so keyboard focus moves straight between
            // the input controls it contains.
            thisGrd2.Focusable = false;
            GroupBox thisGrp = new GroupBox();
            // Group headers copy the tab name as it is at this point, so they show the restored
            // name when sessionNode supplied one. Later changes to the label do not reach these
            // headers.
            thisGrp.Header = "Database Engine Connection for " + thisLbl.Content.ToString();
            thisGrp.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrp.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            thisGrp.VerticalAlignment = VerticalAlignment.Top;
            thisGrp.Margin = new Thickness(10,8,10,0);
            // thisGrp3 splits the group 70:30 between the input grid and the status grid, and the
            // input side keeps a minimum width of 400 pixels.
            Grid thisGrp3 = new Grid();
            thisGrp3.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrp3.VerticalAlignment = VerticalAlignment.Top;
            ColumnDefinition thisColdef3_0 = new ColumnDefinition();
            ColumnDefinition thisColdef3_1 = new ColumnDefinition();
            thisColdef3_0.Width = new System.Windows.GridLength(0.7, GridUnitType.Star);
            thisColdef3_1.Width = new System.Windows.GridLength(0.3, GridUnitType.Star);
            thisColdef3_0.MinWidth = 400;
            thisGrp3.ColumnDefinitions.Add(thisColdef3_0);
            thisGrp3.ColumnDefinitions.Add(thisColdef3_1);
            // Input grid: a 120-pixel label column and a value column that stretches between 280
            // and 350 pixels. It has five rows: four 33-pixel field rows and a 43-pixel row for
            // the buttons, 175 pixels in all.
            Grid thisGrid3_0 = new Grid();
            thisGrid3_0.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrid3_0.VerticalAlignment = VerticalAlignment.Top;
            ColumnDefinition thisColdef3_0_0 = new ColumnDefinition();
            ColumnDefinition thisColdef3_0_1 = new ColumnDefinition();
            thisColdef3_0_0.Width = new System.Windows.GridLength(120, GridUnitType.Pixel);
            thisColdef3_0_1.Width = new System.Windows.GridLength(0.5, GridUnitType.Star);
            thisColdef3_0_1.MaxWidth = 350;
            thisColdef3_0_1.MinWidth = 280;

            RowDefinition thisRowDef3_0 = new RowDefinition();
            thisRowDef3_0.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef3_1 = new RowDefinition();
            thisRowDef3_1.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef3_2 = new RowDefinition();
            thisRowDef3_2.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef3_3 = new RowDefinition();
            thisRowDef3_3.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef3_4 = new RowDefinition();
            thisRowDef3_4.Height = new GridLength(43, GridUnitType.Pixel);

            thisGrid3_0.ColumnDefinitions.Add(thisColdef3_0_0);
            thisGrid3_0.ColumnDefinitions.Add(thisColdef3_0_1);

            thisGrid3_0.RowDefinitions.Add(thisRowDef3_0);
            thisGrid3_0.RowDefinitions.Add(thisRowDef3_1);
            thisGrid3_0.RowDefinitions.Add(thisRowDef3_2);
            thisGrid3_0.RowDefinitions.Add(thisRowDef3_3);
            thisGrid3_0.RowDefinitions.Add(thisRowDef3_4);
            thisGrid3_0.ShowGridLines = false;
            Label thisLbl3_0 = new Label();
            thisLbl3_0.Content = "Server Name:";
            Grid.SetRow(thisLbl3_0, 0);
            Grid.SetColumn(thisLbl3_0, 0);
            thisGrid3_0.Children.Add(thisLbl3_0);

            // The server name box fills the value column up to 350 pixels, with a 10-pixel gap on
            // the right. It is stored on the session so later steps can read the typed server.
            thisSession.txtServerName = new TextBox();
            thisSession.txtServerName.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisSession.txtServerName.Height = 22;
            thisSession.txtServerName.Margin = new Thickness(0, 0, 10, 0);
            thisSession.txtServerName.MaxWidth = 350;
            Grid.SetRow(thisSession.txtServerName, 0);
            Grid.SetColumn(thisSession.txtServerName, 1);
            thisGrid3_0.Children.Add(thisSession.txtServerName);

            // Windows authentication is a check box in the value column of row 1, with no caption
            // label beside it. Its Checked and Unchecked handlers run whenever its state changes,
            // including during restore below.
            thisSession.ChkUseWindowsAuthentication = new CheckBox();
            thisSession.ChkUseWindowsAuthentication.Height = 22;
            thisSession.ChkUseWindowsAuthentication.Content = "Use Windows Authentication"; 
            thisSession.ChkUseWindowsAuthentication.Checked += ChkUseWindowsAuthentication_Checked;
            thisSession.ChkUseWindowsAuthentication.Unchecked += ChkUseWindowsAuthentication_Unchecked;
            Grid.SetRow(thisSession.ChkUseWindowsAuthentication, 1);
            Grid.SetColumn(thisSession.ChkUseWindowsAuthentication, 1);
            thisGrid3_0.Children.Add(thisSession.ChkUseWindowsAuthentication);

            Label thisLbl3_1 = new Label();
            thisLbl3_1.Content = "Username:";
            Grid.SetRow(thisLbl3_1, 2);
            Grid.SetColumn(thisLbl3_1, 0);
            thisGrid3_0.Children.Add(thisLbl3_1);


            // Username and password boxes are a fixed 140 pixels wide and left-aligned, unlike the
            // stretching server name box above them.
            thisSession.txtUsername = new TextBox();
            thisSession.txtUsername.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.txtUsername.Width = 140;
            thisSession.txtUsername.Height = 22;
            Grid.SetRow(thisSession.txtUsername, 2);
            Grid.SetColumn(thisSession.txtUsername, 1);
            thisGrid3_0.Children.Add(thisSession.txtUsername);

            Label thisLbl3_2 = new Label();
            thisLbl3_2.Content = "Password:";
            Grid.SetRow(thisLbl3_2, 3);
            Grid.SetColumn(thisLbl3_2, 0);
            thisGrid3_0.Children.Add(thisLbl3_2);


            // A PasswordBox holds its text in Password rather than Text, which is why restore
            // below assigns Password.
            thisSession.txtPassword = new PasswordBox();
            thisSession.txtPassword.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.txtPassword.Width = 140;
            thisSession.txtPassword.Height = 22;
            thisSession.txtPassword.PasswordChar = '*';
            Grid.SetRow(thisSession.txtPassword, 3);
            Grid.SetColumn(thisSession.txtPassword, 1);
            thisGrid3_0.Children.Add(thisSession.txtPassword);

            // Restore of the connection: the server name is stored as plain text. Username and
            // Password are stored enciphered and pass through DataTransfer.StringCipher.Decrypt
            // before being shown, so the file must hold them in the form that call accepts.
            if (dbConnectionNode != null)
            {
                thisSession.txtServerName.Text = dbConnectionNode.Attributes.GetNamedItem("ServerName", dbConnectionNode.OwnerDocument.BaseURI).Value;
                // Setting IsChecked raises Checked or Unchecked, so
                // ChkUseWindowsAuthentication_Checked or ChkUseWindowsAuthentication_Unchecked runs
                // here during restore. That happens before UseWindowsAuthentication is assigned on
                // the next line. Only the exact string "1"
                // counts as true; "0", "true" or any other value gives false.
                thisSession.ChkUseWindowsAuthentication.IsChecked = dbConnectionNode.Attributes.GetNamedItem("UsesWindowsAuthentication", dbConnectionNode.OwnerDocument.BaseURI).Value == "1";
                // The session flag is assigned after the check box, so it matches the stored
                // attribute when restore finishes, whatever the Checked or Unchecked handlers set
                // while IsChecked changed.
                thisSession.UseWindowsAuthentication = dbConnectionNode.Attributes.GetNamedItem("UsesWindowsAuthentication", dbConnectionNode.OwnerDocument.BaseURI).Value == "1";
                thisSession.txtUsername.Text = DataTransfer.StringCipher.Decrypt(dbConnectionNode.Attributes.GetNamedItem("Username", dbConnectionNode.OwnerDocument.BaseURI).Value, "SESSION_CIPHER_PASSPHRASE");
                thisSession.txtPassword.Password = DataTransfer.StringCipher.Decrypt(dbConnectionNode.Attributes.GetNamedItem("Password", dbConnectionNode.OwnerDocument.BaseURI).Value, "SESSION_CIPHER_PASSPHRASE");
            }


            // Button row in row 4 of the input grid: the test button takes 60 percent and Connect
            // 40 percent of the value column. Facing 10-pixel margins keep the two buttons apart.
            Grid thisGrd2_0 = new Grid();
            thisGrd2_0.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrd2_0.VerticalAlignment = VerticalAlignment.Center;
            ColumnDefinition thisColdef2_0_0 = new ColumnDefinition();
            ColumnDefinition thisColdef2_0_1 = new ColumnDefinition();

            thisColdef2_0_0.Width = new System.Windows.GridLength(0.6, GridUnitType.Star);
            thisColdef2_0_1.Width = new System.Windows.GridLength(0.4, GridUnitType.Star);

            thisGrd2_0.ColumnDefinitions.Add(thisColdef2_0_0);
            thisGrd2_0.ColumnDefinitions.Add(thisColdef2_0_1);
            Grid.SetRow(thisGrd2_0, 4);
            Grid.SetColumn(thisGrd2_0, 1);
            Button btn1 = new Button();
            btn1.HorizontalAlignment = HorizontalAlignment.Stretch;
            btn1.Height = 22;
            btn1.Content = "Test Database Connection";
            btn1.Margin = new Thickness(0, 0, 10, 0);
            btn1.Click += TestConnection_Click;
            Grid.SetRow(btn1, 0);
            Grid.SetColumn(btn1, 0);
            thisGrd2_0.Children.Add(btn1);

            Button btn2 = new Button();
            btn2.HorizontalAlignment = HorizontalAlignment.Stretch;
            btn2.Height = 22;
            btn2.Content = "Connect";
            btn2.Margin = new Thickness(10, 0, 0, 0);
            btn2.Click += Connect_Click;
            Grid.SetRow(btn2, 0);
            Grid.SetColumn(btn2, 1);
            thisGrd2_0.Children.Add(btn2);

            // The button grid goes into the local input grid; its own row and column attachments
            // place it in row 4, column 1.
            thisGrid3_0.Children.Add(thisGrd2_0);


            thisGrp3.Children.Add(thisGrid3_0);
            Grid.SetRow(thisGrid3_0, 0);
            Grid.SetColumn(thisGrid3_0, 0);

            // thisSession.thisGrid3_0 is a different grid from the local thisGrid3_0 above. The
            // local grid holds the inputs. The session field holds the status column on the right
            // and stays reachable through the session after this method returns.
            thisSession.thisGrid3_0 = new Grid();
            thisSession.thisGrid3_0.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisSession.thisGrid3_0.VerticalAlignment = VerticalAlignment.Top;
            // Status grid columns: two 110-pixel columns for caption and value, and a star column
            // for the marker button. Rows are 33, 33, 33 and 50 pixels, 149 in all, shorter than
            // the 175-pixel input grid beside it.
            ColumnDefinition thisColdef3_0_0_1 = new ColumnDefinition();
            ColumnDefinition thisColdef3_0_1_1 = new ColumnDefinition();
            ColumnDefinition thisColdef3_0_2_1 = new ColumnDefinition();
            thisColdef3_0_0_1.Width = new System.Windows.GridLength(110, GridUnitType.Pixel);
            thisColdef3_0_1_1.Width = new System.Windows.GridLength(110, GridUnitType.Pixel);
            thisColdef3_0_2_1.Width = new System.Windows.GridLength(0.5, GridUnitType.Star);
            thisSession.thisGrid3_0.ColumnDefinitions.Add(thisColdef3_0_0_1);
            thisSession.thisGrid3_0.ColumnDefinitions.Add(thisColdef3_0_1_1);
            thisSession.thisGrid3_0.ColumnDefinitions.Add(thisColdef3_0_2_1);

            RowDefinition thisRowDef3_0_1 = new RowDefinition();
            thisRowDef3_0_1.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef3_0_1_1 = new RowDefinition();
            thisRowDef3_0_1_1.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef3_0_2_1 = new RowDefinition();
            thisRowDef3_0_2_1.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef3_0_3_1 = new RowDefinition();
            thisRowDef3_0_3_1.Height = new GridLength(50, GridUnitType.Pixel);

            thisSession.thisGrid3_0.RowDefinitions.Add(thisRowDef3_0_1);
            thisSession.thisGrid3_0.RowDefinitions.Add(thisRowDef3_0_1_1);
            thisSession.thisGrid3_0.RowDefinitions.Add(thisRowDef3_0_2_1);
            thisSession.thisGrid3_0.RowDefinitions.Add(thisRowDef3_0_3_1);
            thisSession.thisGrid3_0.ShowGridLines = false;

            Label thisLbl3_0_1 = new Label();
            thisLbl3_0_1.Content = "Conection Status:";
            thisLbl3_0_1.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisLbl3_0_1, 0);
            Grid.SetColumn(thisLbl3_0_1, 0);
            thisSession.thisGrid3_0.Children.Add(thisLbl3_0_1);


            // The initial text stays until other code rewrites this label through its session
            // field.
            thisSession.lblConnectionStatusResult = new Label();
            thisSession.lblConnectionStatusResult.Content = "Not Connected";
            thisSession.lblConnectionStatusResult.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisSession.lblConnectionStatusResult, 0);
            Grid.SetColumn(thisSession.lblConnectionStatusResult, 1);
            thisSession.thisGrid3_0.Children.Add(thisSession.lblConnectionStatusResult);

            // ErrorCrossButton marks the status rows. Each group repeats this lookup, but every
            // lookup reads the same ErrorCrossButton key from the same dictionary, so they all
            // yield one style.
            Style style3_0_1 = ErrorCrossTab["ErrorCrossButton"] as Style;
            thisSession.thisCMB1 = new ErrorCrossButton();
            thisSession.thisCMB1.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.thisCMB1.VerticalAlignment = VerticalAlignment.Center;
            thisSession.thisCMB1.Style = style3_0_1;
            thisSession.thisCMB1.Width = 15;
            thisSession.thisCMB1.Height = 15;
            thisSession.thisCMB1.IsEnabled = true;
            // The same Name values recur in each status grid: checkMbCon on the first marker of a
            // group and checkMbRes on the second. Each marker is also held in its own session
            // field, which is how a single one can be addressed.
            thisSession.thisCMB1.Name = "checkMbCon";
            Grid.SetRow(thisSession.thisCMB1, 0);
            Grid.SetColumn(thisSession.thisCMB1, 2);
            thisSession.thisGrid3_0.Children.Add(thisSession.thisCMB1);

            Label thisLbl3_0_2 = new Label();
            thisLbl3_0_2.Content = "Conection Test:";
            thisLbl3_0_2.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisLbl3_0_2, 1);
            Grid.SetColumn(thisLbl3_0_2, 0);
            thisSession.thisGrid3_0.Children.Add(thisLbl3_0_2);


            // lblConnectionTestResult is created here but added to the grid only after thisCMB3,
            // further below. Label and marker sit in different columns of row 1, so the order
            // changes only the child order, not the layout.
            thisSession.lblConnectionTestResult = new Label();
            thisSession.lblConnectionTestResult.Content = "Not Performed";
            thisSession.lblConnectionTestResult.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisSession.lblConnectionTestResult, 1);
            Grid.SetColumn(thisSession.lblConnectionTestResult, 1);

            Style style3_0_2 = ErrorCrossTab["ErrorCrossButton"] as Style;
            thisSession.thisCMB3 = new ErrorCrossButton();
            thisSession.thisCMB3.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.thisCMB3.VerticalAlignment = VerticalAlignment.Center;
            thisSession.thisCMB3.Style = style3_0_2;
            thisSession.thisCMB3.Width = 15;
            thisSession.thisCMB3.Height = 15;
            thisSession.thisCMB3.IsEnabled = true;
            thisSession.thisCMB3.Name = "checkMbRes";
            Grid.SetRow(thisSession.thisCMB3, 1);
            Grid.SetColumn(thisSession.thisCMB3, 2);
            thisSession.thisGrid3_0.Children.Add(thisSession.thisCMB3);

            thisSession.thisGrid3_0.Children.Add(thisSession.lblConnectionTestResult);

            // Row 2 starts with an empty caption label and an image without a source, so nothing
            // shows there until other code gives them content.
            thisSession.lblDataBaseCurrentAction = new Label();
            thisSession.lblDataBaseCurrentAction.Content = "";
            thisSession.lblDataBaseCurrentAction.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisSession.lblDataBaseCurrentAction, 2);
            Grid.SetColumn(thisSession.lblDataBaseCurrentAction, 0);
            thisSession.thisGrid3_0.Children.Add(thisSession.lblDataBaseCurrentAction);


            thisSession.imgDataBaseCurrentAction = new Image();
            thisSession.imgDataBaseCurrentAction.Width = 23;
            thisSession.imgDataBaseCurrentAction.Height = 23;
            thisSession.imgDataBaseCurrentAction.HorizontalAlignment = HorizontalAlignment.Left;
            // The image is added before its row and column are set. Grid attachments can be set at
            // any time and still apply to the child.
            thisSession.thisGrid3_0.Children.Add(thisSession.imgDataBaseCurrentAction);
            Grid.SetRow(thisSession.imgDataBaseCurrentAction, 2);
            Grid.SetColumn(thisSession.imgDataBaseCurrentAction, 1);

            // The status grid goes in column 1, the 30 percent side of the group.
            thisGrp3.Children.Add(thisSession.thisGrid3_0);
            Grid.SetRow(thisSession.thisGrid3_0, 0);
            Grid.SetColumn(thisSession.thisGrid3_0, 1);

            thisGrp.Content = thisGrp3;
            Grid.SetRow(thisGrp, 0);
            Grid.SetColumn(thisGrp, 0);

            // The first group keeps its creation margin, so it sits 8 pixels from the top of the
            // page.
            thisGrd2.Children.Add(thisGrp);
            GroupBox thisGrp2 = new GroupBox();
            thisGrp2.Header = "File Connection for " + thisLbl.Content.ToString();
            thisGrp2.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrp2.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            thisGrp2.VerticalAlignment = VerticalAlignment.Top;
            thisGrp2.Margin = new Thickness(10, 8, 10, 0);


            // Same 70:30 split as the database group, with the same 400-pixel minimum on the input
            // side.
            Grid thisGrp2_1 = new Grid();
            thisGrp2_1.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrp2_1.VerticalAlignment = VerticalAlignment.Top;
            ColumnDefinition thisColdef2_1_0 = new ColumnDefinition();
            ColumnDefinition thisColdef2_1_1 = new ColumnDefinition();
            thisColdef2_1_0.Width = new System.Windows.GridLength(0.7 ,GridUnitType.Star);
            thisColdef2_1_1.Width = new System.Windows.GridLength(0.3, GridUnitType.Star);
            thisColdef2_1_0.MinWidth = 400;
            thisGrp2_1.ColumnDefinitions.Add(thisColdef2_1_0);
            thisGrp2_1.ColumnDefinitions.Add(thisColdef2_1_1);



            // File input grid: the same 120-pixel and 280–350-pixel columns as the database group.
            // Rows are 33, 70, 33, 33 and 43 pixels, 212 in all, and the 70-pixel row holds the
            // drop area.
            Grid thisGrp2_2 = new Grid();
            thisGrp2_2.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrp2_2.VerticalAlignment = VerticalAlignment.Top;
            ColumnDefinition thisColdef2_2_0 = new ColumnDefinition();
            ColumnDefinition thisColdef2_2_1 = new ColumnDefinition();
            thisColdef2_2_0.Width = new System.Windows.GridLength(120, GridUnitType.Pixel);
            thisColdef2_2_1.Width = new System.Windows.GridLength(0.5, GridUnitType.Star);
            thisColdef2_2_1.MaxWidth = 350;
            thisColdef2_2_1.MinWidth = 280;

            RowDefinition thisRowDef2_2_0 = new RowDefinition();
            thisRowDef2_2_0.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef2_2_1 = new RowDefinition();
            thisRowDef2_2_1.Height = new GridLength(70, GridUnitType.Pixel);
            RowDefinition thisRowDef2_2_2 = new RowDefinition();
            thisRowDef2_2_2.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef2_2_3 = new RowDefinition();
            thisRowDef2_2_3.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef2_2_4 = new RowDefinition();
            thisRowDef2_2_4.Height = new GridLength(43, GridUnitType.Pixel);

            thisGrp2_2.ColumnDefinitions.Add(thisColdef2_2_0);
            thisGrp2_2.ColumnDefinitions.Add(thisColdef2_2_1);

            thisGrp2_2.RowDefinitions.Add(thisRowDef2_2_0);
            thisGrp2_2.RowDefinitions.Add(thisRowDef2_2_1);
            thisGrp2_2.RowDefinitions.Add(thisRowDef2_2_2);
            thisGrp2_2.RowDefinitions.Add(thisRowDef2_2_3);
            thisGrp2_2.RowDefinitions.Add(thisRowDef2_2_4);

            
            thisGrp2_2.ShowGridLines = false;
            Label thisLbl2_2_0 = new Label();
            thisLbl2_2_0.Content = "Select File:";
            Grid.SetRow(thisLbl2_2_0, 0);
            Grid.SetColumn(thisLbl2_2_0, 0);
            thisGrp2_2.Children.Add(thisLbl2_2_0);



            // The path box is stored on the session, and restore fills it from the File attribute
            // further below.
            thisSession.txtFilePath = new TextBox();
            thisSession.txtFilePath.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisSession.txtFilePath.Height = 22;
            thisSession.txtFilePath.Margin = new Thickness(0, 0, 10, 0);
            thisSession.txtFilePath.MaxWidth = 350;
            Grid.SetRow(thisSession.txtFilePath, 0);
            Grid.SetColumn(thisSession.txtFilePath, 1);
            thisGrp2_2.Children.Add(thisSession.txtFilePath);


            // Drop area: a fixed 315 by 50 grid painted with a GIF that a pack URI loads from the
            // application resources, stretched to fill the grid. AllowDrop must be true or WPF
            // never raises Drop on it. DragDropGrid_Drop receives what is dropped.
            thisSession.DragDropGrid = new Grid();

            thisSession.DragDropGrid.Width = 315;
            thisSession.DragDropGrid.Height = 50;
            ImageBrush brush = new System.Windows.Media.ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Resources/dragdrop.gif")));
            brush.Stretch = System.Windows.Media.Stretch.Fill;
            thisSession.DragDropGrid.Background = brush;
            thisSession.DragDropGrid.AllowDrop = true;
            thisSession.DragDropGrid.Drop += DragDropGrid_Drop;
            Grid.SetRow(thisSession.DragDropGrid, 1);
            Grid.SetColumn(thisSession.DragDropGrid, 1);
            thisGrp2_2.Children.Add(thisSession.DragDropGrid);

            Label thisLbl2_2_1 = new Label();
            thisLbl2_2_1.Content = "Drag and Drop Above Or Select File From Location:";
            Grid.SetRow(thisLbl2_2_1, 2);
            Grid.SetColumn(thisLbl2_2_1, 1);
            thisGrp2_2.Children.Add(thisLbl2_2_1);


            // Third way to choose a file, next to typing the path and dropping onto the area
            // above; selectFile_Click handles the click.
            Button btnSelect = new Button();
            btnSelect.HorizontalAlignment = HorizontalAlignment.Left;
            btnSelect.Width = 170;
            btnSelect.Height = 22;
            btnSelect.Content = "Select File From Directory";
            btnSelect.Margin = new Thickness(0, 0, 10, 0);
            btnSelect.Click += selectFile_Click;
            Grid.SetRow(btnSelect, 3);
            Grid.SetColumn(btnSelect, 1);
            thisGrp2_2.Children.Add(btnSelect);



            // File test and connect buttons use the same 60/40 split and the 43-pixel bottom row
            // as the database group.
            Grid thisGrd2_2 = new Grid();
            thisGrd2_2.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrd2_2.VerticalAlignment = VerticalAlignment.Center;
            ColumnDefinition thisColdef2_0_2 = new ColumnDefinition();
            ColumnDefinition thisColdef2_0_3 = new ColumnDefinition();

            thisColdef2_0_2.Width = new System.Windows.GridLength(0.6, GridUnitType.Star);
            thisColdef2_0_3.Width = new System.Windows.GridLength(0.4, GridUnitType.Star);

            thisGrd2_2.ColumnDefinitions.Add(thisColdef2_0_2);
            thisGrd2_2.ColumnDefinitions.Add(thisColdef2_0_3);
            Grid.SetRow(thisGrd2_2, 4);
            Grid.SetColumn(thisGrd2_2, 1);
            Button btn2_2 = new Button();
            btn2_2.HorizontalAlignment = HorizontalAlignment.Stretch;
            btn2_2.Height = 22;
            btn2_2.Content = "Test File Connection";
            btn2_2.Margin = new Thickness(0, 0, 10, 0);
            btn2_2.Click += TestFileConnection_Click;
            Grid.SetRow(btn2_2, 0);
            Grid.SetColumn(btn2_2, 0);
            thisGrd2_2.Children.Add(btn2_2);

            Button btn2_3 = new Button();
            btn2_3.HorizontalAlignment = HorizontalAlignment.Stretch;
            btn2_3.Height = 22;
            btn2_3.Content = "Connect";
            btn2_3.Margin = new Thickness(10, 0, 0, 0);
            btn2_3.Click += FileConnect_Click;
            Grid.SetRow(btn2_3, 0);
            Grid.SetColumn(btn2_3, 1);
            thisGrd2_2.Children.Add(btn2_3);


            thisGrp2_2.Children.Add(thisGrd2_2);


            thisGrp2_1.Children.Add(thisGrp2_2);
            Grid.SetRow(thisGrp2_2, 0);
            Grid.SetColumn(thisGrp2_2, 0);

            // The File attribute only fills the text box here. The file itself goes to addFile at
            // the very end, after the tab and CurrentSession are in place.
            if (fileConnectionNode != null)
            {                
                thisSession.txtFilePath.Text = fileConnectionNode.Attributes.GetNamedItem("File", fileConnectionNode.OwnerDocument.BaseURI).Value;
            }

            // File status grid: the same 110-, 110-pixel and star columns as the database status
            // grid, with rows of 33, 33, 33 and 43 pixels.
            thisSession.thisGrid6_0 = new Grid();
            thisSession.thisGrid6_0.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisSession.thisGrid6_0.VerticalAlignment = VerticalAlignment.Top;
            ColumnDefinition thisColdef6_0_0_1 = new ColumnDefinition();
            ColumnDefinition thisColdef6_0_1_1 = new ColumnDefinition();
            ColumnDefinition thisColdef6_0_2_1 = new ColumnDefinition();
            thisColdef6_0_0_1.Width = new System.Windows.GridLength(110, GridUnitType.Pixel);
            thisColdef6_0_1_1.Width = new System.Windows.GridLength(110, GridUnitType.Pixel);
            thisColdef6_0_2_1.Width = new System.Windows.GridLength(0.5, GridUnitType.Star);
            thisSession.thisGrid6_0.ColumnDefinitions.Add(thisColdef6_0_0_1);
            thisSession.thisGrid6_0.ColumnDefinitions.Add(thisColdef6_0_1_1);
            thisSession.thisGrid6_0.ColumnDefinitions.Add(thisColdef6_0_2_1);

            RowDefinition thisRowDef6_0_1 = new RowDefinition();
            thisRowDef6_0_1.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef6_0_1_1 = new RowDefinition();
            thisRowDef6_0_1_1.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef6_0_2_1 = new RowDefinition();
            thisRowDef6_0_2_1.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef6_0_3_1 = new RowDefinition();
            thisRowDef6_0_3_1.Height = new GridLength(43, GridUnitType.Pixel);

            thisSession.thisGrid6_0.RowDefinitions.Add(thisRowDef6_0_1);
            thisSession.thisGrid6_0.RowDefinitions.Add(thisRowDef6_0_1_1);
            thisSession.thisGrid6_0.RowDefinitions.Add(thisRowDef6_0_2_1);
            thisSession.thisGrid6_0.RowDefinitions.Add(thisRowDef6_0_3_1);
            thisSession.thisGrid6_0.ShowGridLines = false;

            Label thisLbl6_0_1 = new Label();
            thisLbl6_0_1.Content = "Conection Status:";
            thisLbl6_0_1.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisLbl6_0_1, 0);
            Grid.SetColumn(thisLbl6_0_1, 0);
            thisSession.thisGrid6_0.Children.Add(thisLbl6_0_1);


            thisSession.lblFileConnectionResult = new Label();
            thisSession.lblFileConnectionResult.Content = "Not Connected";
            thisSession.lblFileConnectionResult.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisSession.lblFileConnectionResult, 0);
            Grid.SetColumn(thisSession.lblFileConnectionResult, 1);
            thisSession.thisGrid6_0.Children.Add(thisSession.lblFileConnectionResult);

            Style style6_0_1 = ErrorCrossTab["ErrorCrossButton"] as Style;
            thisSession.thisCMB06 = new ErrorCrossButton();
            thisSession.thisCMB06.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.thisCMB06.VerticalAlignment = VerticalAlignment.Center;
            thisSession.thisCMB06.Style = style6_0_1;
            thisSession.thisCMB06.Width = 15;
            thisSession.thisCMB06.Height = 15;
            thisSession.thisCMB06.IsEnabled = true;
            thisSession.thisCMB06.Name = "checkMbCon";
            Grid.SetRow(thisSession.thisCMB06, 0);
            Grid.SetColumn(thisSession.thisCMB06, 2);
            thisSession.thisGrid6_0.Children.Add(thisSession.thisCMB06);

            Label thisLbl6_0_2 = new Label();
            thisLbl6_0_2.Content = "Conection Test:";
            thisLbl6_0_2.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisLbl6_0_2, 1);
            Grid.SetColumn(thisLbl6_0_2, 0);
            thisSession.thisGrid6_0.Children.Add(thisLbl6_0_2);


            thisSession.lblFileConnectionTestResult = new Label();
            thisSession.lblFileConnectionTestResult.Content = "Not Performed";
            thisSession.lblFileConnectionTestResult.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisSession.lblFileConnectionTestResult, 1);
            Grid.SetColumn(thisSession.lblFileConnectionTestResult, 1);

            // This marker reuses style3_0_2, the ErrorCrossButton style fetched for the database
            // group, rather than doing a fresh lookup. It is the same style.
            thisSession.thisCMB08 = new ErrorCrossButton();
            thisSession.thisCMB08.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.thisCMB08.VerticalAlignment = VerticalAlignment.Center;
            thisSession.thisCMB08.Style = style3_0_2;
            thisSession.thisCMB08.Width = 15;
            thisSession.thisCMB08.Height = 15;
            thisSession.thisCMB08.IsEnabled = true;
            thisSession.thisCMB08.Name = "checkMbRes";
            Grid.SetRow(thisSession.thisCMB08, 1);
            Grid.SetColumn(thisSession.thisCMB08, 2);
            thisSession.thisGrid6_0.Children.Add(thisSession.thisCMB08);

            // As in the database status grid, the test-result label is added after its marker and
            // sits in the other column of the same row.
            thisSession.thisGrid6_0.Children.Add(thisSession.lblFileConnectionTestResult);

            // An empty caption label and a source-less image in row 2 again show nothing until
            // other code fills them.
            thisSession.lblFileCurrentAction = new Label();
            thisSession.lblFileCurrentAction.Content = "";
            thisSession.lblFileCurrentAction.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisSession.lblFileCurrentAction, 2);
            Grid.SetColumn(thisSession.lblFileCurrentAction, 0);
            thisSession.thisGrid6_0.Children.Add(thisSession.lblFileCurrentAction);


            thisSession.imgFileCurrentAction = new Image();
            thisSession.imgFileCurrentAction.Width = 23;
            thisSession.imgFileCurrentAction.Height = 23;
            thisSession.imgFileCurrentAction.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.thisGrid6_0.Children.Add(thisSession.imgFileCurrentAction);
            Grid.SetRow(thisSession.imgFileCurrentAction, 2);
            Grid.SetColumn(thisSession.imgFileCurrentAction, 1);

            thisGrp2_1.Children.Add(thisSession.thisGrid6_0);
            Grid.SetRow(thisSession.thisGrid6_0, 0);
            Grid.SetColumn(thisSession.thisGrid6_0, 1);

            thisGrp2.Content = thisGrp2_1;
            Grid.SetRow(thisGrp2, 0);
            Grid.SetColumn(thisGrp2, 0);


            thisGrd2.Children.Add(thisGrp2);
            // This replaces the margin set when the group was created. The top of 220 places the
            // group below the database group, which starts at 8 and has a 175-pixel input grid
            // plus its header. Growing that group's rows means raising this value.
            thisGrp2.Margin = new Thickness(10, 220, 10, 10);
            GroupBox thisGrp3_0 = new GroupBox();
            // Third group: table and parsing options on the left, transfer status and progress on
            // the right.
            thisGrp3_0.Header = "File to Database Table for " + thisLbl.Content.ToString();
            thisGrp3_0.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrp3_0.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            thisGrp3_0.VerticalAlignment = VerticalAlignment.Top;
            thisGrp3_0.Margin = new Thickness(10, 8, 10, 0);


            // Same 70:30 split and 400-pixel minimum as the other groups.
            Grid thisGrp3_0_1 = new Grid();
            thisGrp3_0_1.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrp3_0_1.VerticalAlignment = VerticalAlignment.Top;
            ColumnDefinition thisColdef3_0_1_0 = new ColumnDefinition();
            ColumnDefinition thisColdef3_0_1_1b = new ColumnDefinition();
            thisColdef3_0_1_0.Width = new System.Windows.GridLength(0.7, GridUnitType.Star);
            thisColdef3_0_1_1b.Width = new System.Windows.GridLength(0.3, GridUnitType.Star);
            thisColdef3_0_1_0.MinWidth = 400;
            thisGrp3_0_1.ColumnDefinitions.Add(thisColdef3_0_1_0);
            thisGrp3_0_1.ColumnDefinitions.Add(thisColdef3_0_1_1b);



            // Option grid rows are 33, 33, 63, 80, 33, 33 and 63 pixels, 338 in all. They hold, in
            // order: database, table, text-file settings, column naming, maximum length, threads
            // and the run buttons.
            Grid thisGrp3_0_2 = new Grid();
            thisGrp3_0_2.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrp3_0_2.VerticalAlignment = VerticalAlignment.Top;
            ColumnDefinition thisColdef3_0_2_0 = new ColumnDefinition();
            ColumnDefinition thisColdef3_0_2_1b = new ColumnDefinition();
            thisColdef3_0_2_0.Width = new System.Windows.GridLength(120, GridUnitType.Pixel);
            thisColdef3_0_2_1b.Width = new System.Windows.GridLength(0.5, GridUnitType.Star);
            thisColdef3_0_2_1b.MaxWidth = 350;
            thisColdef3_0_2_1b.MinWidth = 280;

            RowDefinition thisRowDef3_0_2_0 = new RowDefinition();
            thisRowDef3_0_2_0.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef3_0_2_1b = new RowDefinition();
            thisRowDef3_0_2_1b.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef3_0_2_2 = new RowDefinition();
            thisRowDef3_0_2_2.Height = new GridLength(63, GridUnitType.Pixel);
            RowDefinition thisRowDef3_0_2_3 = new RowDefinition();
            thisRowDef3_0_2_3.Height = new GridLength(80, GridUnitType.Pixel);
            RowDefinition thisRowDef3_0_2_4 = new RowDefinition();
            thisRowDef3_0_2_4.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef3_0_2_5 = new RowDefinition();
            thisRowDef3_0_2_5.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef3_0_2_6 = new RowDefinition();
            thisRowDef3_0_2_6.Height = new GridLength(63, GridUnitType.Pixel);

            thisGrp3_0_2.ColumnDefinitions.Add(thisColdef3_0_2_0);
            thisGrp3_0_2.ColumnDefinitions.Add(thisColdef3_0_2_1b);

            thisGrp3_0_2.RowDefinitions.Add(thisRowDef3_0_2_0);
            thisGrp3_0_2.RowDefinitions.Add(thisRowDef3_0_2_1b);
            thisGrp3_0_2.RowDefinitions.Add(thisRowDef3_0_2_2);
            thisGrp3_0_2.RowDefinitions.Add(thisRowDef3_0_2_3);
            thisGrp3_0_2.RowDefinitions.Add(thisRowDef3_0_2_4);
            thisGrp3_0_2.RowDefinitions.Add(thisRowDef3_0_2_5);
            thisGrp3_0_2.RowDefinitions.Add(thisRowDef3_0_2_6);

            thisGrp3_0_2.ShowGridLines = false;
            Label thisLbl3_0_2_0 = new Label();
            thisLbl3_0_2_0.Content = "Select Database:";
            Grid.SetRow(thisLbl3_0_2_0, 0);
            Grid.SetColumn(thisLbl3_0_2_0, 0);
            thisGrp3_0_2.Children.Add(thisLbl3_0_2_0);

            // The database picker is editable, so a name can be typed, or restored as text,
            // without being among its items. Items are expected to expose Text, which is shown,
            // and Value, which becomes SelectedValue. The three preview handlers see key presses,
            // focus loss and left clicks before the combo box handles them itself.
            thisSession.CmbDataBasesAvail = new ComboBox();
            thisSession.CmbDataBasesAvail.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisSession.CmbDataBasesAvail.Height = 22;
            thisSession.CmbDataBasesAvail.Margin = new Thickness(0, 0, 10, 0);
            thisSession.CmbDataBasesAvail.MaxWidth = 350;
            thisSession.CmbDataBasesAvail.IsEditable = true;
            thisSession.CmbDataBasesAvail.DisplayMemberPath = "Text";
            thisSession.CmbDataBasesAvail.SelectedValuePath = "Value";
            thisSession.CmbDataBasesAvail.PreviewKeyDown += CmbDataBasesAvail_PreviewKeyDown;
            thisSession.CmbDataBasesAvail.PreviewLostKeyboardFocus += CmbDataBasesAvail_PreviewLostKeyboardFocus;
            thisSession.CmbDataBasesAvail.PreviewMouseLeftButtonDown += CmbDataBasesAvail_PreviewMouseLeftButtonDown;
            Grid.SetRow(thisSession.CmbDataBasesAvail, 0);
            Grid.SetColumn(thisSession.CmbDataBasesAvail, 1);
            thisGrp3_0_2.Children.Add(thisSession.CmbDataBasesAvail);

            Label thisLbl3_0_2_1 = new Label();
            thisLbl3_0_2_1.Content = "Schema.Table:";
            Grid.SetRow(thisLbl3_0_2_1, 1);
            Grid.SetColumn(thisLbl3_0_2_1, 0);
            thisGrp3_0_2.Children.Add(thisLbl3_0_2_1);

            // Row 1 is split into two equal halves: the schema.table text box and the recreate
            // check box.
            Grid thisGrd3_0_2 = new Grid();
            thisGrd3_0_2.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrd3_0_2.VerticalAlignment = VerticalAlignment.Center;
            ColumnDefinition thisColdef3_0_2_2 = new ColumnDefinition();
            ColumnDefinition thisColdef3_0_2_3 = new ColumnDefinition();

            thisColdef3_0_2_2.Width = new System.Windows.GridLength(0.5, GridUnitType.Star);
            thisColdef3_0_2_3.Width = new System.Windows.GridLength(0.5, GridUnitType.Star);

            thisGrd3_0_2.ColumnDefinitions.Add(thisColdef3_0_2_2);
            thisGrd3_0_2.ColumnDefinitions.Add(thisColdef3_0_2_3);

            RowDefinition thisRowDef3_0_3_0 = new RowDefinition();
            thisRowDef3_0_3_0.Height = new GridLength(33, GridUnitType.Pixel);

            thisGrd3_0_2.RowDefinitions.Add(thisRowDef3_0_3_0);
            Grid.SetRow(thisGrd3_0_2, 1);
            Grid.SetColumn(thisGrd3_0_2, 1);
            thisSession.txtSchemaTableName = new TextBox();
            thisSession.txtSchemaTableName.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.txtSchemaTableName.VerticalAlignment = VerticalAlignment.Center;
            thisSession.txtSchemaTableName.Width = 140;
            thisSession.txtSchemaTableName.Height = 22;
            // Default table name for a new session. Restore replaces it with the schemaTable
            // attribute.
            thisSession.txtSchemaTableName.Text = "DataFromFile";

            Grid.SetRow(thisSession.txtSchemaTableName, 0);
            Grid.SetColumn(thisSession.txtSchemaTableName, 0);
            thisGrd3_0_2.Children.Add(thisSession.txtSchemaTableName);

            // Recreate starts checked. Its caption is a TextBlock so it can be formatted
            // independently of the check box.
            thisSession.RecreateTableIfExists = new CheckBox();
            thisSession.RecreateTableIfExists.VerticalAlignment = VerticalAlignment.Center;
            TextBlock thistb = new TextBlock();
            thistb.Inlines.Add("Recreate if already exists");
            thisSession.RecreateTableIfExists.Content = thistb; 
            thisSession.RecreateTableIfExists.IsChecked = true;

            Grid.SetRow(thisSession.RecreateTableIfExists, 0);
            Grid.SetColumn(thisSession.RecreateTableIfExists, 1);
            thisGrd3_0_2.Children.Add(thisSession.RecreateTableIfExists);

            thisGrp3_0_2.Children.Add(thisGrd3_0_2);
            Label thisLbl3_0_2_2 = new Label();
            thisLbl3_0_2_2.Content = "Additional settings\nfor (.txt,.csv) files:";
            thisLbl3_0_2_2.Margin = new Thickness(0, 10, 0, 0);
            Grid.SetRow(thisLbl3_0_2_2, 2);
            Grid.SetColumn(thisLbl3_0_2_2, 0);
            thisGrp3_0_2.Children.Add(thisLbl3_0_2_2);



            // Text-file settings in row 2 are split into two halves: the quotes option on the
            // left, and the delimiter caption and box on the right. Each half has its own 63-pixel
            // row.
            Grid thisGrd3_0_3 = new Grid();
            thisGrd3_0_3.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrd3_0_3.VerticalAlignment = VerticalAlignment.Center;
            ColumnDefinition thisColdef3_0_3_2 = new ColumnDefinition();
            ColumnDefinition thisColdef3_0_3_3 = new ColumnDefinition();

            thisColdef3_0_3_2.Width = new System.Windows.GridLength(0.5, GridUnitType.Star);
            thisColdef3_0_3_3.Width = new System.Windows.GridLength(0.5, GridUnitType.Star);

            thisGrd3_0_3.ColumnDefinitions.Add(thisColdef3_0_3_2);
            thisGrd3_0_3.ColumnDefinitions.Add(thisColdef3_0_3_3);

            RowDefinition thisRowDef3_0_3_0_0 = new RowDefinition();
            thisRowDef3_0_3_0_0.Height = new GridLength(63, GridUnitType.Pixel);

            thisGrd3_0_3.RowDefinitions.Add(thisRowDef3_0_3_0_0);
            Grid.SetRow(thisGrd3_0_3, 2);
            Grid.SetColumn(thisGrd3_0_3, 1);


            Grid thisGrd3_0_3_1 = new Grid();
            thisGrd3_0_3_1.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrd3_0_3_1.VerticalAlignment = VerticalAlignment.Center;
            ColumnDefinition thisColdef3_0_3_1_1 = new ColumnDefinition();

            thisColdef3_0_3_1_1.Width = new System.Windows.GridLength(1, GridUnitType.Star);

            thisGrd3_0_3_1.ColumnDefinitions.Add(thisColdef3_0_3_1_1);

            RowDefinition thisRowDef3_0_3_1_0 = new RowDefinition();
            thisRowDef3_0_3_1_0.Height = new GridLength(63, GridUnitType.Pixel);

            thisGrd3_0_3_1.RowDefinitions.Add(thisRowDef3_0_3_1_0);
            Grid.SetRow(thisGrd3_0_3_1, 0);
            Grid.SetColumn(thisGrd3_0_3_1, 0);


            // The quotes option starts checked. GetOptionForHasFieldsEnclosedInQuotes and its
            // executing-session twin read it.
            thisSession.thisHasFieldsEnclosedInQuotes = new CheckBox();
            thisSession.thisHasFieldsEnclosedInQuotes.VerticalAlignment = VerticalAlignment.Center;
            TextBlock thistb1_1 = new TextBlock();
            thistb1_1.Inlines.Add("Has Fields Enclosed\n in Quotes");
            thisSession.thisHasFieldsEnclosedInQuotes.Content = thistb1_1;
            thisSession.thisHasFieldsEnclosedInQuotes.IsChecked = true;
            
            Grid.SetRow(thisSession.thisHasFieldsEnclosedInQuotes, 0);
            Grid.SetColumn(thisSession.thisHasFieldsEnclosedInQuotes, 0);
            thisGrd3_0_3_1.Children.Add(thisSession.thisHasFieldsEnclosedInQuotes);

            // These set the same row and column as the two lines before the check box, so the
            // repeat leaves the placement unchanged.
            Grid.SetRow(thisGrd3_0_3_1, 0);
            Grid.SetColumn(thisGrd3_0_3_1, 0);

            thisGrd3_0_3.Children.Add(thisGrd3_0_3_1);


            // The delimiter half is split 60/40 between the two-line caption and the 40-pixel
            // input box.
            Grid thisGrd3_0_3_2 = new Grid();
            thisGrd3_0_3_2.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrd3_0_3_2.VerticalAlignment = VerticalAlignment.Center;
            ColumnDefinition thisColdef3_0_3_1_2 = new ColumnDefinition();
            ColumnDefinition thisColdef3_0_3_1_3 = new ColumnDefinition();

            thisColdef3_0_3_1_2.Width = new System.Windows.GridLength(0.6, GridUnitType.Star);
            thisColdef3_0_3_1_3.Width = new System.Windows.GridLength(0.4, GridUnitType.Star);

            thisGrd3_0_3_2.ColumnDefinitions.Add(thisColdef3_0_3_1_2);
            thisGrd3_0_3_2.ColumnDefinitions.Add(thisColdef3_0_3_1_3);

            RowDefinition thisRowDef3_0_3_2_0 = new RowDefinition();
            thisRowDef3_0_3_2_0.Height = new GridLength(63, GridUnitType.Pixel);

            thisGrd3_0_3_2.RowDefinitions.Add(thisRowDef3_0_3_2_0);




            Label thisLbl3_0_3_2_1 = new Label();
            thisLbl3_0_3_2_1.VerticalAlignment = VerticalAlignment.Center;
            thisLbl3_0_3_2_1.Content = "Delimiter\n (If Applicable):";
            Grid.SetRow(thisLbl3_0_3_2_1, 0);
            Grid.SetColumn(thisLbl3_0_3_2_1, 0);
            thisGrd3_0_3_2.Children.Add(thisLbl3_0_3_2_1);

            thisSession.txtDelimiter = new TextBox();
            thisSession.txtDelimiter.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.txtDelimiter.Width = 40;
            thisSession.txtDelimiter.Height = 22;
            // A comma by default. The getters trim the delimiter before use, so a typed " ; " is
            // read as ";".
            thisSession.txtDelimiter.Text = ",";
            thisSession.txtDelimiter.Margin = new Thickness(0, 0, 10, 0);
            Grid.SetRow(thisSession.txtDelimiter, 0);
            Grid.SetColumn(thisSession.txtDelimiter, 1);
            thisGrd3_0_3_2.Children.Add(thisSession.txtDelimiter);



            Grid.SetRow(thisGrd3_0_3_2, 0);
            Grid.SetColumn(thisGrd3_0_3_2, 1);

            thisGrd3_0_3.Children.Add(thisGrd3_0_3_2);

            thisGrp3_0_2.Children.Add(thisGrd3_0_3);




            Label thisLbl3_0_3 = new Label();
            thisLbl3_0_3.Content = "Column Names:";
            Grid.SetRow(thisLbl3_0_3, 3);
            Grid.SetColumn(thisLbl3_0_3, 0);
            thisGrp3_0_2.Children.Add(thisLbl3_0_3);

            // Two-by-two grid for column naming: the prefix check box and prefix text on the left,
            // and the header check box and preview button on the right.
            Grid thisGrd3_0_4 = new Grid();
            thisGrd3_0_4.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrd3_0_4.VerticalAlignment = VerticalAlignment.Center;
            ColumnDefinition thisColdef3_0_4_2 = new ColumnDefinition();
            ColumnDefinition thisColdef3_0_4_3 = new ColumnDefinition();

            thisColdef3_0_4_2.Width = new System.Windows.GridLength(0.5, GridUnitType.Star);
            thisColdef3_0_4_3.Width = new System.Windows.GridLength(0.5, GridUnitType.Star);

            thisGrd3_0_4.ColumnDefinitions.Add(thisColdef3_0_4_2);
            thisGrd3_0_4.ColumnDefinitions.Add(thisColdef3_0_4_3);

            RowDefinition thisRowDef3_0_4_0 = new RowDefinition();
            thisRowDef3_0_4_0.Height = new GridLength(33, GridUnitType.Pixel);

            RowDefinition thisRowDef3_0_4_1 = new RowDefinition();
            thisRowDef3_0_4_1.Height = new GridLength(33, GridUnitType.Pixel);

            thisGrd3_0_4.RowDefinitions.Add(thisRowDef3_0_4_0);
            thisGrd3_0_4.RowDefinitions.Add(thisRowDef3_0_4_1);

            Grid.SetRow(thisGrd3_0_4, 3);
            Grid.SetColumn(thisGrd3_0_4, 1);

            // Both naming check boxes share the Click handler MutuallyExclusiveHeaderOption_Click,
            // and each has a Name equal to its field. WPF raises Click only on user toggling, not
            // when IsChecked is assigned. The defaults here (prefix on, headers off) and the
            // values restored below are therefore applied without that handler, so a saved "1" for
            // both restores both checked.
            thisSession.ChkUsePrefixAsColumnNames = new CheckBox();

            thisSession.ChkUsePrefixAsColumnNames.Click += MutuallyExclusiveHeaderOption_Click;
            thisSession.ChkUsePrefixAsColumnNames.Name = "ChkUsePrefixAsColumnNames";
            thisSession.ChkUsePrefixAsColumnNames.IsChecked = true;
            TextBlock thistb3_0_4_1 = new TextBlock();
            thistb3_0_4_1.Inlines.Add("Use Prefix Below\n");
            thistb3_0_4_1.Inlines.Add("with Enum 0 - N");
            thisSession.ChkUsePrefixAsColumnNames.Content = thistb3_0_4_1;
            Grid.SetRow(thisSession.ChkUsePrefixAsColumnNames, 0);
            Grid.SetColumn(thisSession.ChkUsePrefixAsColumnNames, 0);
            thisGrd3_0_4.Children.Add(thisSession.ChkUsePrefixAsColumnNames);

            thisSession.txtColumnPrefix = new TextBox();
            thisSession.txtColumnPrefix.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.txtColumnPrefix.Width = 140;
            thisSession.txtColumnPrefix.Height = 22;
            // Default prefix for generated column names, read trimmed through
            // GetOptionForColumnPrefix.
            thisSession.txtColumnPrefix.Text = "Column";
            Grid.SetRow(thisSession.txtColumnPrefix, 1);
            Grid.SetColumn(thisSession.txtColumnPrefix, 0);
            thisGrd3_0_4.Children.Add(thisSession.txtColumnPrefix);


            TextBlock thistb3_0_4 = new TextBlock();
            thistb3_0_4.Inlines.Add("Use File Headers\n");
            thistb3_0_4.Inlines.Add("as Columns");
            thisSession.ChkUseFileHeaderAsColumnNames = new CheckBox();
            thisSession.ChkUseFileHeaderAsColumnNames.Content = thistb3_0_4;
            thisSession.ChkUseFileHeaderAsColumnNames.Click += MutuallyExclusiveHeaderOption_Click;
            thisSession.ChkUseFileHeaderAsColumnNames.Name = "ChkUseFileHeaderAsColumnNames";

            Grid.SetRow(thisSession.ChkUseFileHeaderAsColumnNames, 0);
            Grid.SetColumn(thisSession.ChkUseFileHeaderAsColumnNames, 1);
            thisGrd3_0_4.Children.Add(thisSession.ChkUseFileHeaderAsColumnNames);

            // btnPreviewColumn_Click handles this button. It sits under the header check box in
            // row 1 of the naming grid.
            Button button3_0_4_0 = new Button();
            button3_0_4_0.HorizontalAlignment = HorizontalAlignment.Stretch;
            button3_0_4_0.Height = 22;
            button3_0_4_0.Content = "Preview Header Columns";
            button3_0_4_0.Margin = new Thickness(0, 0, 10, 0);
            button3_0_4_0.Click += btnPreviewColumn_Click;
            Grid.SetRow(button3_0_4_0, 1);
            Grid.SetColumn(button3_0_4_0, 1);
            thisGrd3_0_4.Children.Add(button3_0_4_0);

            thisGrp3_0_2.Children.Add(thisGrd3_0_4);


            Label thisLbl3_0_2_3 = new Label();
            thisLbl3_0_2_3.Content = "Column Max Length:";
            Grid.SetRow(thisLbl3_0_2_3, 4);
            Grid.SetColumn(thisLbl3_0_2_3, 0);
            thisGrp3_0_2.Children.Add(thisLbl3_0_2_3);



            // Kept as text: GetOptionForTableColumnWidth returns it trimmed but unparsed, so any
            // conversion to a number happens where the value is used.
            thisSession.txtTableColumnWidth = new TextBox();
            thisSession.txtTableColumnWidth.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.txtTableColumnWidth.Width = 40;
            thisSession.txtTableColumnWidth.Height = 22;
            thisSession.txtTableColumnWidth.Text = "250";
            thisSession.txtTableColumnWidth.Margin = new Thickness(0, 0, 10, 0);
            Grid.SetRow(thisSession.txtTableColumnWidth, 4);
            Grid.SetColumn(thisSession.txtTableColumnWidth, 1);
            thisGrp3_0_2.Children.Add(thisSession.txtTableColumnWidth);


            Label thisLbl3_0_2_4 = new Label();
            thisLbl3_0_2_4.Content = "Max Run Threads:";
            Grid.SetRow(thisLbl3_0_2_4, 5);
            Grid.SetColumn(thisLbl3_0_2_4, 0);
            thisGrp3_0_2.Children.Add(thisLbl3_0_2_4);

            // Also text, but GetOptionForMaxSimultaneousConnections converts it with
            // Convert.ToInt16. "50" gives 50, while an empty box, non-digits or a value above
            // 32767 makes the read throw.
            thisSession.txtMaxSimConnections = new TextBox();
            thisSession.txtMaxSimConnections.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.txtMaxSimConnections.Width = 40;
            thisSession.txtMaxSimConnections.Height = 22;
            thisSession.txtMaxSimConnections.Text = "50";
            Grid.SetRow(thisSession.txtMaxSimConnections, 5);
            Grid.SetColumn(thisSession.txtMaxSimConnections, 1);
            thisGrp3_0_2.Children.Add(thisSession.txtMaxSimConnections);


            // All ten attributes must be present. Check boxes turn on only for the exact value
            // "1". The database name goes into the combo box's editable text, not its selected
            // item.
            if (dataTransferNode != null)
            {
                thisSession.CmbDataBasesAvail.Text = dataTransferNode.Attributes.GetNamedItem("DBName", dataTransferNode.OwnerDocument.BaseURI).Value;
                thisSession.txtSchemaTableName.Text = dataTransferNode.Attributes.GetNamedItem("schemaTable", dataTransferNode.OwnerDocument.BaseURI).Value;
                thisSession.RecreateTableIfExists.IsChecked = dataTransferNode.Attributes.GetNamedItem("recreateIfExists", dataTransferNode.OwnerDocument.BaseURI).Value == "1";
                thisSession.thisHasFieldsEnclosedInQuotes.IsChecked = dataTransferNode.Attributes.GetNamedItem("hasFieldsEnclosedInQuotes", dataTransferNode.OwnerDocument.BaseURI).Value == "1";
                thisSession.txtDelimiter.Text = dataTransferNode.Attributes.GetNamedItem("delimiter", dataTransferNode.OwnerDocument.BaseURI).Value;
                thisSession.ChkUsePrefixAsColumnNames.IsChecked = dataTransferNode.Attributes.GetNamedItem("UsePrefixAsColumnNames", dataTransferNode.OwnerDocument.BaseURI).Value == "1";
                thisSession.txtColumnPrefix.Text = dataTransferNode.Attributes.GetNamedItem("PrefixAsColumnNames", dataTransferNode.OwnerDocument.BaseURI).Value;
                thisSession.ChkUseFileHeaderAsColumnNames.IsChecked = dataTransferNode.Attributes.GetNamedItem("UseFileHeaderAsColumnNames", dataTransferNode.OwnerDocument.BaseURI).Value == "1";
                thisSession.txtTableColumnWidth.Text = dataTransferNode.Attributes.GetNamedItem("MaxColumnLength", dataTransferNode.OwnerDocument.BaseURI).Value;
                // The thread count is saved under the attribute name MaxSessions, even though its
                // caption reads Max Run Threads.
                thisSession.txtMaxSimConnections.Text = dataTransferNode.Attributes.GetNamedItem("MaxSessions", dataTransferNode.OwnerDocument.BaseURI).Value;
            }

          

            // Run row: the Preview File button takes 60 percent and the play button 40 percent of
            // the value column, in the 63-pixel row 6 that fits the 45-pixel play button.
            thisSession.thisGrid7_2 = new Grid();
            thisSession.thisGrid7_2.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisSession.thisGrid7_2.VerticalAlignment = VerticalAlignment.Center;
            ColumnDefinition thisColdef3_0_7_2_2 = new ColumnDefinition();
            ColumnDefinition thisColdef3_0_7_2_3 = new ColumnDefinition();

            thisColdef3_0_7_2_2.Width = new System.Windows.GridLength(0.6, GridUnitType.Star);
            thisColdef3_0_7_2_3.Width = new System.Windows.GridLength(0.4, GridUnitType.Star);

            thisSession.thisGrid7_2.ColumnDefinitions.Add(thisColdef3_0_7_2_2);
            thisSession.thisGrid7_2.ColumnDefinitions.Add(thisColdef3_0_7_2_3);

            Grid.SetRow(thisSession.thisGrid7_2, 6);
            Grid.SetColumn(thisSession.thisGrid7_2, 1);

            Button btn7_2_0 = new Button();
            btn7_2_0.HorizontalAlignment = HorizontalAlignment.Stretch;
            btn7_2_0.Height = 22;
            btn7_2_0.Content = "Preview File";
            btn7_2_0.Margin = new Thickness(0, 0, 10, 0);
            btn7_2_0.Click += PreFileBtn_Click;
            Grid.SetRow(btn7_2_0, 0);
            Grid.SetColumn(btn7_2_0, 0);
            thisSession.thisGrid7_2.Children.Add(btn7_2_0);




            // The play button is styled from the PlayButton entry in PlayTab. It is kept on the
            // session, and thisPlayBtn_Click handles its click.
            Style style7_2_2 = PlayTab["PlayButton"] as Style;
            thisSession.thisPlayBtn = new PlayButton();
            thisSession.thisPlayBtn.HorizontalAlignment = HorizontalAlignment.Center;
            thisSession.thisPlayBtn.VerticalAlignment = VerticalAlignment.Center;
            thisSession.thisPlayBtn.Style = style7_2_2;
            thisSession.thisPlayBtn.Width = 45;
            thisSession.thisPlayBtn.Height = 45;
            thisSession.thisPlayBtn.IsEnabled = true;
            thisSession.thisPlayBtn.Click += thisPlayBtn_Click;
            Grid.SetRow(thisSession.thisPlayBtn, 0);
            Grid.SetColumn(thisSession.thisPlayBtn, 1);
            thisSession.thisGrid7_2.Children.Add(thisSession.thisPlayBtn);

            thisGrp3_0_2.Children.Add(thisSession.thisGrid7_2);


            thisGrp3_0_1.Children.Add(thisGrp3_0_2);
            Grid.SetRow(thisGrp3_0_2, 0);
            Grid.SetColumn(thisGrp3_0_2, 0);


            // Transfer status grid: rows of 33, 33, 33, 43, 150, 33 and 13 pixels add up to 338,
            // the same height as the option grid beside it.
            thisSession.thisGrid8_0 = new Grid();
            thisSession.thisGrid8_0.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisSession.thisGrid8_0.VerticalAlignment = VerticalAlignment.Top;
            ColumnDefinition thisColdef8_0_0_1 = new ColumnDefinition();
            ColumnDefinition thisColdef8_0_1_1 = new ColumnDefinition();
            ColumnDefinition thisColdef8_0_2_1 = new ColumnDefinition();
            thisColdef8_0_0_1.Width = new System.Windows.GridLength(110, GridUnitType.Pixel);
            thisColdef8_0_1_1.Width = new System.Windows.GridLength(110, GridUnitType.Pixel);
            thisColdef8_0_2_1.Width = new System.Windows.GridLength(0.5, GridUnitType.Star);
            thisSession.thisGrid8_0.ColumnDefinitions.Add(thisColdef8_0_0_1);
            thisSession.thisGrid8_0.ColumnDefinitions.Add(thisColdef8_0_1_1);
            thisSession.thisGrid8_0.ColumnDefinitions.Add(thisColdef8_0_2_1);

            RowDefinition thisRowDef8_0_1 = new RowDefinition();
            thisRowDef8_0_1.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef8_0_1_1 = new RowDefinition();
            thisRowDef8_0_1_1.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef8_0_2_1 = new RowDefinition();
            thisRowDef8_0_2_1.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef8_0_3_1 = new RowDefinition();
            thisRowDef8_0_3_1.Height = new GridLength(43, GridUnitType.Pixel);
            RowDefinition thisRowDef8_0_4_1 = new RowDefinition();
            thisRowDef8_0_4_1.Height = new GridLength(150, GridUnitType.Pixel);
            RowDefinition thisRowDef8_0_5_1 = new RowDefinition();
            thisRowDef8_0_5_1.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef8_0_6_1 = new RowDefinition();
            thisRowDef8_0_6_1.Height = new GridLength(13, GridUnitType.Pixel);

            thisSession.thisGrid8_0.RowDefinitions.Add(thisRowDef8_0_1);
            thisSession.thisGrid8_0.RowDefinitions.Add(thisRowDef8_0_1_1);
            thisSession.thisGrid8_0.RowDefinitions.Add(thisRowDef8_0_2_1);
            thisSession.thisGrid8_0.RowDefinitions.Add(thisRowDef8_0_3_1);
            thisSession.thisGrid8_0.RowDefinitions.Add(thisRowDef8_0_4_1);
            thisSession.thisGrid8_0.RowDefinitions.Add(thisRowDef8_0_5_1);
            thisSession.thisGrid8_0.RowDefinitions.Add(thisRowDef8_0_6_1);
            thisSession.thisGrid8_0.ShowGridLines = false;

            Label thisLbl8_0_1 = new Label();
            thisLbl8_0_1.Content = "Database Status:";
            thisLbl8_0_1.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisLbl8_0_1, 0);
            Grid.SetColumn(thisLbl8_0_1, 0);
            thisSession.thisGrid8_0.Children.Add(thisLbl8_0_1);


            thisSession.lblDatabaseConnectionResult = new Label();
            thisSession.lblDatabaseConnectionResult.Content = "Not Connected";
            thisSession.lblDatabaseConnectionResult.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisSession.lblDatabaseConnectionResult, 0);
            Grid.SetColumn(thisSession.lblDatabaseConnectionResult, 1);
            thisSession.thisGrid8_0.Children.Add(thisSession.lblDatabaseConnectionResult);

            Style style8_0_1 = ErrorCrossTab["ErrorCrossButton"] as Style;
            thisSession.thisCMB10 = new ErrorCrossButton();
            thisSession.thisCMB10.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.thisCMB10.VerticalAlignment = VerticalAlignment.Center;
            thisSession.thisCMB10.Style = style8_0_1;
            thisSession.thisCMB10.Width = 15;
            thisSession.thisCMB10.Height = 15;
            thisSession.thisCMB10.IsEnabled = true;
            thisSession.thisCMB10.Name = "checkMbCon";
            Grid.SetRow(thisSession.thisCMB10, 0);
            Grid.SetColumn(thisSession.thisCMB10, 2);
            thisSession.thisGrid8_0.Children.Add(thisSession.thisCMB10);

            Label thisLbl8_0_2 = new Label();
            thisLbl8_0_2.Content = "File Data:";
            thisLbl8_0_2.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisLbl8_0_2, 1);
            Grid.SetColumn(thisLbl8_0_2, 0);
            thisSession.thisGrid8_0.Children.Add(thisLbl8_0_2);


            thisSession.lblDataTransferResult = new Label();
            thisSession.lblDataTransferResult.Content = "Not Transferred";
            thisSession.lblDataTransferResult.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisSession.lblDataTransferResult, 1);
            Grid.SetColumn(thisSession.lblDataTransferResult, 1);

            // Again the shared ErrorCrossButton style fetched for the database group.
            thisSession.thisCMB12 = new ErrorCrossButton();
            thisSession.thisCMB12.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.thisCMB12.VerticalAlignment = VerticalAlignment.Center;
            thisSession.thisCMB12.Style = style3_0_2;
            thisSession.thisCMB12.Width = 15;
            thisSession.thisCMB12.Height = 15;
            thisSession.thisCMB12.IsEnabled = true;
            thisSession.thisCMB12.Name = "checkMbRes";
            Grid.SetRow(thisSession.thisCMB12, 1);
            Grid.SetColumn(thisSession.thisCMB12, 2);
            thisSession.thisGrid8_0.Children.Add(thisSession.thisCMB12);

            thisSession.thisGrid8_0.Children.Add(thisSession.lblDataTransferResult);



            // An empty label in the caption column of row 2, paired with a source-less image,
            // shows nothing until other code sets them.
            thisSession.lblDataTransferCheck = new Label();
            thisSession.lblDataTransferCheck.Content = "";
            thisSession.lblDataTransferCheck.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisSession.lblDataTransferCheck, 2);
            Grid.SetColumn(thisSession.lblDataTransferCheck, 0);
            thisSession.thisGrid8_0.Children.Add(thisSession.lblDataTransferCheck);


            thisSession.imgDataTransferAction = new Image();
            thisSession.imgDataTransferAction.Width = 23;
            thisSession.imgDataTransferAction.Height = 23;
            thisSession.imgDataTransferAction.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.thisGrid8_0.Children.Add(thisSession.imgDataTransferAction);
            Grid.SetRow(thisSession.imgDataTransferAction, 2);
            Grid.SetColumn(thisSession.imgDataTransferAction, 1);

            // The progress bar spans both 110-pixel columns in row 5 and starts hidden. The empty
            // 150-pixel row 4 above it pushes it toward the bottom of the group.
            thisSession.thisProgBar = new ProgressBar();
            thisSession.thisProgBar.Width = 180;
            thisSession.thisProgBar.Height = 14;
            Grid.SetRow(thisSession.thisProgBar, 5);
            Grid.SetColumn(thisSession.thisProgBar, 0);
            Grid.SetColumnSpan(thisSession.thisProgBar, 2);
            thisSession.thisGrid8_0.Children.Add(thisSession.thisProgBar);
            thisSession.thisProgBar.Visibility = Visibility.Hidden; 


            // Starts hidden with the placeholder "transferring: 0 - 0". Its own row is only 13
            // pixels high, so the negative top margin of -10 lifts it into the space just under
            // the progress bar.
            thisSession.lblDataTransferStatus = new Label();
            thisSession.lblDataTransferStatus.Content = "transferring: 0 - 0";
            thisSession.lblDataTransferStatus.FontSize = 10.5;
            thisSession.lblDataTransferStatus.Margin = new Thickness(15,-10,0,0);
            thisSession.lblDataTransferStatus.VerticalAlignment = VerticalAlignment.Center;

            thisSession.lblDataTransferStatus.Visibility = Visibility.Hidden;
            Grid.SetRow(thisSession.lblDataTransferStatus, 6);
            Grid.SetColumn(thisSession.lblDataTransferStatus, 0);
            Grid.SetColumnSpan(thisSession.lblDataTransferStatus, 2);
            thisSession.thisGrid8_0.Children.Add(thisSession.lblDataTransferStatus);

            thisGrp3_0_1.Children.Add(thisSession.thisGrid8_0);
            Grid.SetRow(thisSession.thisGrid8_0, 0);
            Grid.SetColumn(thisSession.thisGrid8_0, 1);

            thisGrp3_0.Content = thisGrp3_0_1;
            Grid.SetRow(thisGrp3_0, 0);
            Grid.SetColumn(thisGrp3_0, 0);


            thisGrd2.Children.Add(thisGrp3_0);
            // This replaces the creation margin. The top of 470 puts this group below the file
            // group, which starts at 220 and has a 212-pixel input grid plus its header.
            thisGrp3_0.Margin = new Thickness(10,470,10,10);


            GroupBox thisGrp6 = new GroupBox();
            thisGrp6.Header = "Table Data Transfer Results & Queries for " + thisLbl.Content.ToString();
            thisGrp6.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrp6.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            thisGrp6.VerticalAlignment = VerticalAlignment.Top;
            // The top of 846 leaves room for the option group above: 470 plus its 338-pixel grid
            // and header.
            thisGrp6.Margin = new Thickness(10, 846, 10, 0);


            // Same 70:30 split as the other groups, with query texts on the left and query status
            // on the right.
            Grid thisGrp6_0 = new Grid();
            thisGrp6_0.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrp6_0.VerticalAlignment = VerticalAlignment.Top;
            ColumnDefinition thisColdef6_0_0 = new ColumnDefinition();
            ColumnDefinition thisColdef6_0_1 = new ColumnDefinition();
            thisColdef6_0_0.Width = new System.Windows.GridLength(0.7, GridUnitType.Star);
            thisColdef6_0_1.Width = new System.Windows.GridLength(0.3, GridUnitType.Star);
            thisColdef6_0_0.MinWidth = 400;
            thisGrp6_0.ColumnDefinitions.Add(thisColdef6_0_0);
            thisGrp6_0.ColumnDefinitions.Add(thisColdef6_0_1);



            // Both rows size to their content. Each holds a text box of fixed 290-pixel height
            // plus 20 pixels of margin, so each row comes to about 310 pixels.
            Grid thisGrp6_0_2 = new Grid();
            thisGrp6_0_2.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisGrp6_0_2.VerticalAlignment = VerticalAlignment.Top;
            ColumnDefinition thisColdef6_0_2_0 = new ColumnDefinition();
            ColumnDefinition thisColdef6_0_2_1b = new ColumnDefinition();
            thisColdef6_0_2_0.Width = new System.Windows.GridLength(120, GridUnitType.Pixel);
            thisColdef6_0_2_1b.Width = new System.Windows.GridLength(0.5, GridUnitType.Star);
            thisColdef6_0_2_1b.MaxWidth = 350;
            thisColdef6_0_2_1b.MinWidth = 280;

            RowDefinition thisRowDef6_0_2_0 = new RowDefinition();
            thisRowDef6_0_2_0.Height = new GridLength(0, GridUnitType.Auto);
            RowDefinition thisRowDef6_0_2_1b = new RowDefinition();
            thisRowDef6_0_2_1b.Height = new GridLength(0, GridUnitType.Auto);

            thisGrp6_0_2.ColumnDefinitions.Add(thisColdef6_0_2_0);
            thisGrp6_0_2.ColumnDefinitions.Add(thisColdef6_0_2_1b);

            thisGrp6_0_2.RowDefinitions.Add(thisRowDef6_0_2_0);
            thisGrp6_0_2.RowDefinitions.Add(thisRowDef6_0_2_1b);
       
            thisGrp6_0_2.ShowGridLines = false;
            Label thisLbl6_0_2_0 = new Label();
            thisLbl6_0_2_0.Content = "Resulting Table\nSelect Statements:";
            Grid.SetRow(thisLbl6_0_2_0, 0);
            Grid.SetColumn(thisLbl6_0_2_0, 0);
            thisGrp6_0_2.Children.Add(thisLbl6_0_2_0);

            // A multi-line, wrapping text box with a scroll bar that appears when the text
            // outgrows 290 pixels. AcceptsReturn and AcceptsTab put Enter and Tab into the text
            // instead of moving focus.
            thisSession.txtQueryResult = new TextBox();
            thisSession.txtQueryResult.HorizontalAlignment = HorizontalAlignment.Stretch;
   
            thisSession.txtQueryResult.VerticalAlignment = VerticalAlignment.Top;
            thisSession.txtQueryResult.Height = 290;
            thisSession.txtQueryResult.Margin = new Thickness(10, 10, 10, 10);
            thisSession.txtQueryResult.MaxWidth = 350;
            thisSession.txtQueryResult.TextWrapping = TextWrapping.Wrap;
            thisSession.txtQueryResult.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            thisSession.txtQueryResult.AcceptsReturn = true;
            thisSession.txtQueryResult.AcceptsTab = true;
            Grid.SetRow(thisSession.txtQueryResult, 0);
            Grid.SetColumn(thisSession.txtQueryResult, 1);
            thisGrp6_0_2.Children.Add(thisSession.txtQueryResult);

            Label thisLbl6_0_2_1 = new Label();
            thisLbl6_0_2_1.Content = "User Queries\n and Notes:";
            Grid.SetRow(thisLbl6_0_2_1, 1);
            Grid.SetColumn(thisLbl6_0_2_1, 0);
            thisGrp6_0_2.Children.Add(thisLbl6_0_2_1);

            // Notes box built the same way as the result box, one row below it.
            thisSession.txtQueryNotes = new TextBox();
            thisSession.txtQueryNotes.HorizontalAlignment = HorizontalAlignment.Stretch;

            thisSession.txtQueryNotes.VerticalAlignment = VerticalAlignment.Top;
            thisSession.txtQueryNotes.Height = 290;
            thisSession.txtQueryNotes.Margin = new Thickness(10, 10, 10, 10);
            thisSession.txtQueryNotes.MaxWidth = 350;
            thisSession.txtQueryNotes.TextWrapping = TextWrapping.Wrap;
            thisSession.txtQueryNotes.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            thisSession.txtQueryNotes.AcceptsReturn = true;
            thisSession.txtQueryNotes.AcceptsTab = true;
            Grid.SetRow(thisSession.txtQueryNotes, 1);
            Grid.SetColumn(thisSession.txtQueryNotes, 1);
            thisGrp6_0_2.Children.Add(thisSession.txtQueryNotes);

            // Restore of both texts. XML parsing turns literal line breaks in attribute values
            // into spaces, so multi-line text comes back intact only if the saved XML encodes its
            // line breaks as character references.
            if(dataResultsNode!=null)
            {
                thisSession.txtQueryResult.Text = dataResultsNode.Attributes.GetNamedItem("QueryResult", dataResultsNode.OwnerDocument.BaseURI).Value;
                thisSession.txtQueryNotes.Text = dataResultsNode.Attributes.GetNamedItem("QueryNotes", dataResultsNode.OwnerDocument.BaseURI).Value;
            }
  

            thisGrp6_0.Children.Add(thisGrp6_0_2);
            Grid.SetRow(thisGrp6_0_2, 0);
            Grid.SetColumn(thisGrp6_0_2, 0);



            // Query status grid with the same column widths as the other status grids. It fills
            // only row 0, and its other three rows stay empty.
            thisSession.thisGrid11_0 = new Grid();
            thisSession.thisGrid11_0.HorizontalAlignment = HorizontalAlignment.Stretch;
            thisSession.thisGrid11_0.VerticalAlignment = VerticalAlignment.Top;
            ColumnDefinition thisColdef11_0_0_1 = new ColumnDefinition();
            ColumnDefinition thisColdef11_0_1_1 = new ColumnDefinition();
            ColumnDefinition thisColdef11_0_2_1 = new ColumnDefinition();
            thisColdef11_0_0_1.Width = new System.Windows.GridLength(110, GridUnitType.Pixel);
            thisColdef11_0_1_1.Width = new System.Windows.GridLength(110, GridUnitType.Pixel);
            thisColdef11_0_2_1.Width = new System.Windows.GridLength(0.5, GridUnitType.Star);
            thisSession.thisGrid11_0.ColumnDefinitions.Add(thisColdef11_0_0_1);
            thisSession.thisGrid11_0.ColumnDefinitions.Add(thisColdef11_0_1_1);
            thisSession.thisGrid11_0.ColumnDefinitions.Add(thisColdef11_0_2_1);

            RowDefinition thisRowDef11_0_1 = new RowDefinition();
            thisRowDef11_0_1.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef11_0_1_1 = new RowDefinition();
            thisRowDef11_0_1_1.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef11_0_2_1 = new RowDefinition();
            thisRowDef11_0_2_1.Height = new GridLength(33, GridUnitType.Pixel);
            RowDefinition thisRowDef11_0_3_1 = new RowDefinition();
            thisRowDef11_0_3_1.Height = new GridLength(43, GridUnitType.Pixel);

            thisSession.thisGrid11_0.RowDefinitions.Add(thisRowDef11_0_1);
            thisSession.thisGrid11_0.RowDefinitions.Add(thisRowDef11_0_1_1);
            thisSession.thisGrid11_0.RowDefinitions.Add(thisRowDef11_0_2_1);
            thisSession.thisGrid11_0.RowDefinitions.Add(thisRowDef11_0_3_1);
            thisSession.thisGrid11_0.ShowGridLines = false;

            Label thisLbl11_0_1 = new Label();
            thisLbl11_0_1.Content = "Query Status:";
            thisLbl11_0_1.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisLbl11_0_1, 0);
            Grid.SetColumn(thisLbl11_0_1, 0);
            thisSession.thisGrid11_0.Children.Add(thisLbl11_0_1);


            thisSession.lblQueryStatusResult = new Label();
            // The initial text stays until other code rewrites this label through its session
            // field.
            thisSession.lblQueryStatusResult.Content = "Not Generated";
            thisSession.lblQueryStatusResult.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(thisSession.lblQueryStatusResult, 0);
            Grid.SetColumn(thisSession.lblQueryStatusResult, 1);
            thisSession.thisGrid11_0.Children.Add(thisSession.lblQueryStatusResult);

            Style style11_0_1 = ErrorCrossTab["ErrorCrossButton"] as Style;
            thisSession.thisCMB14 = new ErrorCrossButton();
            thisSession.thisCMB14.HorizontalAlignment = HorizontalAlignment.Left;
            thisSession.thisCMB14.VerticalAlignment = VerticalAlignment.Center;
            thisSession.thisCMB14.Style = style11_0_1;
            thisSession.thisCMB14.Width = 15;
            thisSession.thisCMB14.Height = 15;
            thisSession.thisCMB14.IsEnabled = true;
            thisSession.thisCMB14.Name = "checkMbCon";
            Grid.SetRow(thisSession.thisCMB14, 0);
            Grid.SetColumn(thisSession.thisCMB14, 2);
            thisSession.thisGrid11_0.Children.Add(thisSession.thisCMB14);


            thisGrp6_0.Children.Add(thisSession.thisGrid11_0);
            Grid.SetRow(thisSession.thisGrid11_0, 0);
            Grid.SetColumn(thisSession.thisGrid11_0, 1);

            thisGrp6.Content = thisGrp6_0;
            Grid.SetRow(thisGrp6, 0);
            Grid.SetColumn(thisGrp6, 0);


            thisGrd2.Children.Add(thisGrp6);









            thisTabItem.Content = thisScrollViewer;
            thisTabItem.HorizontalAlignment = HorizontalAlignment.Stretch;
            // CurrentSession and TransferSessionIdx are set before the tab is inserted, so both
            // already refer to this session when the tab is inserted and selected.
            CurrentSession = thisSession;
            thisTabItem.Tag = (thisCnt - 1).ToString();
            TransferSessionIdx = thisCnt - 1;
            // theseTabs records the name, index, tab and session together. The index matches the
            // tab's Tag and the Tag of both header buttons.
            theseTabs.Add(new TabItemSession(thisLbl.Content.ToString(), (thisCnt-1), thisTabItem,thisSession));

            // Marking the tab selected before Insert lets the tab control take it as the selected
            // item when it is added, so the new session is the visible one.
            thisTabItem.IsSelected = true;
            // Inserting at thisCnt - 1 keeps the collapsed tab last. For example, with tabs
            // [Session 1, hidden] the new tab goes to position 1.
            TabSession.Items.Insert(thisCnt - 1, thisTabItem);



            // The saved file is loaded last, once the tab exists and CurrentSession refers to this
            // session. A missing File attribute throws here, and an empty one skips the addFile
            // call.
            if (fileConnectionNode != null)
            {
                string thisFile= fileConnectionNode.Attributes.GetNamedItem("File", fileConnectionNode.OwnerDocument.BaseURI).Value;
                if(!String.IsNullOrEmpty(thisFile))
                {
                    addFile(thisFile);
                }
            }
        }
    }
}
