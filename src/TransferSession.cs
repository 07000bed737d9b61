using System.ComponentModel;
using System.Data.OleDb;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.VisualBasic.FileIO;

namespace FileToMySQL
{
    /// <summary>
    /// One tab's transfer session: the controls AddSession builds, the connections to the
    /// database and the file, and the state the handlers and the transfer threads share.
    /// </summary>
    public class TransferSession
    {
        public enum FileConnectionType { Text, Csv, Excel }

        // Database connection group
        public TextBox txtServerName;
        public CheckBox ChkUseWindowsAuthentication;
        public TextBox txtUsername;
        public PasswordBox txtPassword;
        public Grid thisGrid3_0;
        public Label lblConnectionStatusResult;
        public Label lblConnectionTestResult;
        public Label lblDataBaseCurrentAction;
        public Image imgDataBaseCurrentAction;
        public CheckMarkButton thisCMB0;
        public ErrorCrossButton thisCMB1;
        public CheckMarkButton thisCMB2;
        public ErrorCrossButton thisCMB3;
        public bool UseWindowsAuthentication;
        public string strServerName;
        public string strUsername;
        public string strPassword;
        public DataTransfer.DbTools thisDBTools;
        public BackgroundWorker ConnectionTestWorker;
        public BackgroundWorker ConnectionWorker;

        // File connection group
        public TextBox txtFilePath;
        public Grid DragDropGrid;
        public Grid thisFileGrid;
        public Grid thisFileDetailsGrid;
        public TextBox txtFileNameValue;
        public Label lblFileTypeValue;
        public Popup thisPopUp;
        public TextBlock thisTxtBlockFileName;
        public Grid thisGrid6_0;
        public Label lblFileConnectionResult;
        public Label lblFileConnectionTestResult;
        public Label lblFileCurrentAction;
        public Image imgFileCurrentAction;
        public ErrorCrossButton thisCMB06;
        public CheckMarkButton thisCMB07;
        public ErrorCrossButton thisCMB08;
        public CheckMarkButton thisCMB09;
        public bool IsFileOpen;
        public string strFileName;
        public FileConnectionType FileType;
        public TextFieldParser FileConnectionTxt;
        public TextFieldParser FileConnectionCsv;
        public OleDbConnection FileConnectionExcel;

        // File to database table group
        public ComboBox CmbDataBasesAvail;
        public TextBox txtSchemaTableName;
        public CheckBox RecreateTableIfExists;
        public CheckBox thisHasFieldsEnclosedInQuotes;
        public TextBox txtDelimiter;
        public CheckBox ChkUsePrefixAsColumnNames;
        public TextBox txtColumnPrefix;
        public CheckBox ChkUseFileHeaderAsColumnNames;
        public TextBox txtTableColumnWidth;
        public TextBox txtMaxSimConnections;
        public Grid thisGrid7_2;
        public PlayButton thisPlayBtn;
        public StopButton thisStopBtn;
        public Grid thisGrid8_0;
        public Label lblDatabaseConnectionResult;
        public Label lblDataTransferResult;
        public Label lblDataTransferCheck;
        public Label lblDataTransferStatus;
        public Image imgDataTransferAction;
        public ProgressBar thisProgBar;
        public ErrorCrossButton thisCMB10;
        public CheckMarkButton thisCMB11;
        public ErrorCrossButton thisCMB12;
        public CheckMarkButton thisCMB13;
        public string DBName;

        // Results group
        public TextBox txtQueryResult;
        public TextBox txtQueryNotes;
        public Grid thisGrid11_0;
        public Label lblQueryStatusResult;
        public ErrorCrossButton thisCMB14;
        public CheckMarkButton thisCMB15;

        // Transfer state, shared with the insert threads
        public BackgroundWorker DataTransferWorker;
        public BackgroundWorker ProgressBarUpdaterWorker;
        public volatile bool m_abort;
        public int m_NoOfThreadsNotYetCompleted;
        public int m_NoOfRecordsAdded;
        public int m_NoTotalRecordsToBeAdded;
        public string m_LastInsertError;
        public AutoResetEvent allThreadsDone = new AutoResetEvent(false);

        public string SaveFilePath;
    }
}
