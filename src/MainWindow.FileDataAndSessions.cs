/*
 * Turns a session's delimited text, CSV or Excel file into an array of column names plus rows of
 * strings, and handles closing, saving and opening sessions from tab buttons and the File menu.
 * DataTransferWorker_GetFileData reads through the executing session's own reader objects. For
 * text and CSV it stores a fresh parser on the session after each pass. Saving writes the current
 * session's form values as attributes of an XML file; opening reads such a file, selects its four
 * child elements and passes them to AddSession. CurrentSession is shared state: tab selection, the
 * save button and the open handler set it, and both save paths read their values from it.
 */
using System;
using System.IO;
using System.Linq;
using System.Data;
using System.Windows;
using System.Data.Odbc;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Security.Cryptography;
using Microsoft.VisualBasic.FileIO;
using System.Data.OleDb;
using System.Xml;
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using System.Windows.Threading;
using DataTransfer;


namespace FileToMySQL
{
    /// <summary>
    /// Reading the file for a run or a preview; closing, saving and opening sessions; the File menu.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region DATA_TRANSFER_WORKER_METHODS


        /// <summary>
        /// Returns the column names and the data rows for the executing session's file. The header
        /// option and the prefix option are each checked independently, and the file type picks the
        /// reader. Columns stay null when neither option is set or when the file yields no rows,
        /// and FileData is then empty. A file that cannot be read to its end throws.
        /// </summary>
        public Tuple<String[], List<String[]>> DataTransferWorker_GetFileData()
        {
            // Sized from the first row read, and that row alone fixes how many values every later
            // row keeps.
            String[] columns = null;
            // Only rows after the first are added here, so a file with a single line returns an
            // empty list.
            List<String[]> FileData = new List<String[]>();


            // Header mode: the first row becomes the column names, cleaned and made unique, and
            // every following row becomes data.
            if (this.GetOptionForUseFileHeaderAsColumnNamesFromExecutingSession)
            {
                if (ExecutingSession.FileType == TransferSession.FileConnectionType.Excel)
                {
                    try
                    {
                        string firstWorksheetName = "";

                        // The first entry of the OLE DB table schema is used as the sheet to read.
                        // An empty schema is turned into an exception, which goes to the caller
                        // like any other read error.
                        DataTable excelSchema = ExecutingSession.FileConnectionExcel.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                        if (excelSchema == null || excelSchema.Rows.Count < 1)
                        {
                            throw new Exception("Error: Could not determine the name of the first sheet worksheet");
                        }
                        // TABLE_NAME is the sheet name as the provider reports it, and it is put
                        // between brackets unchanged in the query below.
                        firstWorksheetName = excelSchema.Rows[0]["TABLE_NAME"].ToString();

                        DataSet excel_ds = null;
                        var excelQuery = "Select * FROM [" + firstWorksheetName + "]";
                        // This adapter constructor opens its own connection from the connection
                        // string, so the session's connection object serves only the schema
                        // lookup.
                        var excelAdapter = new OleDbDataAdapter(excelQuery, ExecutingSession.FileConnectionExcel.ConnectionString);

                        excel_ds = new DataSet();
                        // Fill loads the whole sheet into memory at once; the code then treats the
                        // first DataRow as the header row.
                        excelAdapter.Fill(excel_ds);
                        // The DataSet keeps the loaded rows after the adapter is disposed.
                        excelAdapter.Dispose();


                        // Column Validator
                        List<ColumnName> columnNames = new List<ColumnName>();
                        // a counts rows: 0 is the header row, anything greater is a data row.
                        int a = 0;
                        foreach (DataRow item in excel_ds.Tables[0].Rows)
                        {
                            String[] thisRow = null;

                            if (a == 0)
                            {
                                // Every DataRow of one table has the same ItemArray length, so
                                // this width also fits each later row.
                                columns = new string[item.ItemArray.Length];
                            }
                            else
                            {
                                thisRow = new string[columns.Length];
                            }
                            for (int j = 0; j < columns.Length; j++)
                            {
                                if (a == 0)
                                {
                                    // Finds every earlier header with the same cleaned name.
                                    // Cleaning trims, then removes line breaks and all spaces, so
                                    // "First Name" and "FirstName" count as the same name.
                                    List<ColumnName> FoundCols = columnNames.FindAll(delegate (ColumnName columnName)
                                    {
                                        return columnName.NameCol == item.ItemArray[j].ToString().Trim().Replace(Environment.NewLine, "").Replace(" ", "");
                                    });

                                    if (FoundCols.Count > 0)
                                    {
                                        // A repeated name gets the highest suffix so far plus one.
                                        // With headers Name, Name, Name, the first finds nothing
                                        // and gives Name, the second finds index 0 and gives
                                        // Name1, and the third finds 0 and 1, takes 1 plus 1 and
                                        // gives Name2.
                                        int maxCol = FoundCols.Max(x => x.IdxCol);
                                        maxCol++;
                                        columnNames.Add(new ColumnName(item.ItemArray[j].ToString().Trim().Replace(Environment.NewLine, "").Replace(" ", ""), maxCol));
                                        columns[j] = item.ItemArray[j].ToString().Trim().Replace(Environment.NewLine, "").Replace(" ", "") + maxCol.ToString();
                                    }
                                    else
                                    {
                                        // A first occurrence keeps its cleaned name without a
                                        // suffix and is recorded with index 0, which later repeats
                                        // count up from.
                                        columnNames.Add(new ColumnName(item.ItemArray[j].ToString().Trim().Replace(Environment.NewLine, "").Replace(" ", ""), 0));
                                        columns[j] = item.ItemArray[j].ToString().Trim().Replace(Environment.NewLine, "").Replace(" ", "");
                                    }
                                    
                                }
                                else
                                {
                                    // Data cells go through FormatSQLString before being stored; a
                                    // DBNull cell reaches it as an empty string, since
                                    // DBNull.ToString gives String.Empty.
                                    thisRow[j] = this.FormatSQLString(item.ItemArray[j].ToString()); // Start populating the File Data
                                }
                            }
                            // The header row itself is never added to FileData.
                            if (a > 0)
                            {
                                FileData.Add(thisRow);
                            }
                            a++;
                        }
                    }
                    catch (Exception)
                    {
                        // Excel errors are rethrown with no clean-up, unlike the text and CSV
                        // branches, which rebuild their parser before rethrowing.
                        throw;
                    }
                }
                // Only one file type can match, so for each option only one of these reader
                // branches runs.
                if (ExecutingSession.FileType == TransferSession.FileConnectionType.Text)
                {
                    try
                    {
                        // The using block disposes the session's own parser when it ends, so a new
                        // parser has to be stored on the session before leaving.
                        using (TextFieldParser tfp = ExecutingSession.FileConnectionTxt)
                        {
                            // Delimiter and quote handling are set from the session on every call,
                            // so option changes made after the parser was created take effect.
                            tfp.TextFieldType = FieldType.Delimited;
                            tfp.SetDelimiters(this.GetOptionForDelimiterFromExecutingSession);

                            List<ColumnName> columnNames = new List<ColumnName>();
                            tfp.HasFieldsEnclosedInQuotes = this.GetOptionForHasFieldsEnclosedInQuotesFromExecutingSession;
                            int a = 0;
                            // EndOfData turns true at the end of the file; an empty file leaves
                            // columns null and FileData empty.
                            while (!tfp.EndOfData)
                            {
                                // ReadFields throws MalformedLineException when a line cannot be
                                // parsed with these settings, which ends the read and goes to the
                                // catch.
                                string[] inFileRow = tfp.ReadFields();
                                String[] thisRow = null;
                                if (a == 0)
                                {
                                    // The header line's field count sets the width for the whole
                                    // file.
                                    columns = new string[inFileRow.Length];
                                }
                                else
                                {
                                    // Data rows are created at the header's width, so a shorter
                                    // line leaves its last entries null.
                                    thisRow = new string[columns.Length];
                                }
                                // i is the output position and only moves forward while a slot is
                                // free.
                                int i = 0;
                                foreach (string field in inFileRow)
                                {
                                    if (a == 0)
                                    {
                                        // Same duplicate naming as in the Excel branch: each
                                        // repeat of a cleaned name gets the highest suffix used so
                                        // far plus one.
                                        List<ColumnName> FoundCols = columnNames.FindAll(delegate (ColumnName columnName)
                                        {
                                            return columnName.NameCol == field.Trim().Replace(Environment.NewLine, "").Replace(" ", "");
                                        });

                                        if (FoundCols.Count > 0)
                                        {
                                            int maxCol = FoundCols.Max(x => x.IdxCol);
                                            maxCol++;
                                            columnNames.Add(new ColumnName(field.Trim().Replace(Environment.NewLine, "").Replace(" ", ""), maxCol));
                                            columns[i] = field.Trim().Replace(Environment.NewLine, "").Replace(" ", "") + maxCol.ToString();
                                            i++;
                                        }
                                        else
                                        {
                                            columnNames.Add(new ColumnName(field.Trim().Replace(Environment.NewLine, "").Replace(" ", ""), 0));
                                            columns[i] = field.Trim().Replace(Environment.NewLine, "").Replace(" ", "");
                                            i++;
                                        }
                                    }
                                    else
                                    {
                                        // Fields past the header's width are dropped: with three
                                        // header names, a five-field line keeps only its first
                                        // three values.
                                        if (i < columns.Length)
                                        {
                                            thisRow[i] = this.FormatSQLString(field); // Start populating the File Data
                                            i++;
                                        }


                                    }

                                }
                                if (a > 0)
                                {
                                    FileData.Add(thisRow);
                                }
                                a++;
                            }
                            // The disposed parser is replaced by a new one opened on strFileName,
                            // so the next call reads the file again from its first line.
                            ExecutingSession.FileConnectionTxt = new TextFieldParser(this.ExecutingSession.strFileName);
                        }
                    }
                    catch (Exception)
                    {

                        // After a read failure the parser is recreated so the session can still
                        // retry. If even opening the file fails, the connection is set to null.
                        // The read error then goes to the caller.
                        try
                        {
                            ExecutingSession.FileConnectionTxt = new TextFieldParser(this.ExecutingSession.strFileName);
                        }
                        catch (Exception)
                        {
                            ExecutingSession.FileConnectionTxt = null;
                        }
                        throw;
                    }
                }
                // CSV follows the text branch step by step but reads from and resets the session's
                // CSV parser instead.
                if (ExecutingSession.FileType == TransferSession.FileConnectionType.Csv)
                {
                    try
                    {
                        // As with text, this using disposes the session's CSV parser, and a new
                        // one is stored before it ends.
                        using (TextFieldParser tfp = ExecutingSession.FileConnectionCsv)
                        {
                            tfp.TextFieldType = FieldType.Delimited;
                            tfp.SetDelimiters(this.GetOptionForDelimiterFromExecutingSession);

                            tfp.HasFieldsEnclosedInQuotes = this.GetOptionForHasFieldsEnclosedInQuotesFromExecutingSession;
                            List<ColumnName> columnNames = new List<ColumnName>();
                            int a = 0;
                            while (!tfp.EndOfData)
                            {
                                string[] inFileRow = tfp.ReadFields();
                                String[] thisRow = null;
                                if (a == 0)
                                {
                                    columns = new string[inFileRow.Length];
                                }
                                else
                                {
                                    thisRow = new string[columns.Length];
                                }
                                int i = 0;
                                foreach (string field in inFileRow)
                                {
                                    if (a == 0)
                                    {
                                        // Same duplicate naming: a repeated cleaned name gets the
                                        // highest earlier suffix plus one.
                                        List<ColumnName> FoundCols = columnNames.FindAll(delegate (ColumnName columnName)
                                        {
                                            return columnName.NameCol == field.Trim().Replace(Environment.NewLine, "").Replace(" ", "");
                                        });

                                        if (FoundCols.Count > 0)
                                        {
                                            int maxCol = FoundCols.Max(x => x.IdxCol);
                                            maxCol++;
                                            columnNames.Add(new ColumnName(field.Trim().Replace(Environment.NewLine, "").Replace(" ", ""), maxCol));
                                            columns[i] = field.Trim().Replace(Environment.NewLine, "").Replace(" ", "") + maxCol.ToString();
                                            i++;
                                        }
                                        else
                                        {
                                            columnNames.Add(new ColumnName(field.Trim().Replace(Environment.NewLine, "").Replace(" ", ""), 0));
                                            columns[i] = field.Trim().Replace(Environment.NewLine, "").Replace(" ", "");
                                            i++;
                                        }
                                    }
                                    else
                                    {
                                        // As in the text branch, fields beyond the header's width
                                        // are dropped.
                                        if (i < columns.Length)
                                        {
                                            thisRow[i] = this.FormatSQLString(field); // Start populating the File Data
                                            i++;
                                        }


                                    }

                                }
                                if (a > 0)
                                {
                                    FileData.Add(thisRow);
                                }
                                a++;
                            }
                            // Same reset as for text, applied to the CSV parser, so the file can
                            // be read again from the start.
                            ExecutingSession.FileConnectionCsv = new Microsoft.VisualBasic.FileIO.TextFieldParser(this.ExecutingSession.strFileName);
                        }
                    }
                    catch (Exception)
                    {

                        // Same recovery as the text branch: reopen the file if possible, otherwise
                        // clear the CSV parser, then rethrow the read error.
                        try
                        {
                            ExecutingSession.FileConnectionCsv = new TextFieldParser(this.ExecutingSession.strFileName);
                        }
                        catch (Exception)
                        {
                            ExecutingSession.FileConnectionCsv = null;
                        }
                        throw;
                    }

                }
            }

            // Prefix mode: names come from the prefix and a 1-based position. The file's first row
            // is read only to count columns and is not added to FileData.
            if (this.GetOptionForUsePrefixAsColumnNamesFromExecutingSession)
            {
                // Read once here and used for every generated name.
                string strPrefix = this.GetOptionForColumnPrefixFromExecutingSession;

                // Excel in prefix mode reads the same first sheet, but the header row's values are
                // ignored.
                if (ExecutingSession.FileType == TransferSession.FileConnectionType.Excel)
                {
                    try
                    {
                        string firstWorksheetName = "";

                        // Same first-sheet lookup as in header mode, with an empty schema turned
                        // into an exception.
                        DataTable excelSchema = ExecutingSession.FileConnectionExcel.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                        if (excelSchema == null || excelSchema.Rows.Count < 1)
                        {
                            throw new Exception("Error: Could not determine the name of the first sheet worksheet");
                        }
                        firstWorksheetName = excelSchema.Rows[0]["TABLE_NAME"].ToString();

                        DataSet excel_ds = null;
                        string excelQuery = "Select * FROM [" + firstWorksheetName + "]";
                        OleDbDataAdapter excelAdapter = new OleDbDataAdapter(excelQuery, ExecutingSession.FileConnectionExcel.ConnectionString);

                        excel_ds = new DataSet();
                        excelAdapter.Fill(excel_ds);
                        excelAdapter.Dispose();


                        int a = 0;
                        foreach (DataRow item in excel_ds.Tables[0].Rows)
                        {
                            String[] thisRow = null;

                            if (a == 0)
                            {
                                columns = new string[item.ItemArray.Length];
                            }
                            else
                            {
                                thisRow = new string[columns.Length];
                            }
                            for (int j = 0; j < columns.Length; j++)
                            {
                                if (a == 0)
                                {
                                    // j starts at 0, so 1 is added: prefix col with three columns
                                    // gives col1, col2, col3.
                                    columns[j] = strPrefix + (j + 1).ToString();
                                }
                                else
                                {
                                    // Later rows are formatted exactly as in header mode.
                                    thisRow[j] = this.FormatSQLString(item.ItemArray[j].ToString()); // Start populating the File Data
                                }
                            }
                            if (a > 0)
                            {
                                FileData.Add(thisRow);
                            }
                            a++;
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                // Text in prefix mode uses the same parser handling, reset and recovery as in
                // header mode.
                if (ExecutingSession.FileType == TransferSession.FileConnectionType.Text)
                {
                    try
                    {
                        using (TextFieldParser tfp = ExecutingSession.FileConnectionTxt)
                        {
                            tfp.TextFieldType = FieldType.Delimited;
                            tfp.SetDelimiters(this.GetOptionForDelimiterFromExecutingSession);

                            tfp.HasFieldsEnclosedInQuotes = this.GetOptionForHasFieldsEnclosedInQuotesFromExecutingSession;
                            int a = 0;
                            while (!tfp.EndOfData)
                            {
                                string[] inFileRow = tfp.ReadFields();
                                String[] thisRow = null;
                                if (a == 0)
                                {
                                    columns = new string[inFileRow.Length];
                                }
                                else
                                {
                                    thisRow = new string[columns.Length];
                                }
                                // i indexes the output array and j is the 1-based number written
                                // into the name; both move together on the first row.
                                int i = 0, j = 1;
                                foreach (string field in inFileRow)
                                {
                                    if (a == 0)
                                    {
                                        // The field's own text is not used: prefix F with four
                                        // fields gives F1, F2, F3, F4.
                                        columns[i] = strPrefix + j.ToString();
                                        i++;
                                        j++;
                                    }
                                    else
                                    {
                                        // Lines longer than the first row are cut to its width
                                        // here too.
                                        if (i < columns.Length)
                                        {
                                            thisRow[i] = this.FormatSQLString(field); // Start populating the File Data
                                            i++;
                                        }
                                    }

                                }
                                if (a > 0)
                                {
                                    FileData.Add(thisRow);
                                }
                                a++;
                            }
                            // Fresh parser for the next read, as in header mode.
                            ExecutingSession.FileConnectionTxt = new TextFieldParser(this.ExecutingSession.strFileName);
                        }
                    }
                    catch (Exception)
                    {

                        // Reopen the file so the session can retry, or clear the parser if that
                        // fails, then rethrow.
                        try
                        {
                            ExecutingSession.FileConnectionTxt = new TextFieldParser(this.ExecutingSession.strFileName);
                        }
                        catch (Exception)
                        {
                            ExecutingSession.FileConnectionTxt = null;
                        }
                        throw;
                    }
                }
                // CSV in prefix mode mirrors the text branch on the session's CSV parser.
                if (ExecutingSession.FileType == TransferSession.FileConnectionType.Csv)
                {
                    try
                    {
                        using (TextFieldParser tfp = ExecutingSession.FileConnectionCsv)
                        {
                            tfp.TextFieldType = FieldType.Delimited;
                            tfp.SetDelimiters(this.GetOptionForDelimiterFromExecutingSession);

                            tfp.HasFieldsEnclosedInQuotes = this.GetOptionForHasFieldsEnclosedInQuotesFromExecutingSession;
                            int a = 0;
                            while (!tfp.EndOfData)
                            {
                                string[] inFileRow = tfp.ReadFields();
                                String[] thisRow = null;
                                if (a == 0)
                                {
                                    columns = new string[inFileRow.Length];
                                }
                                else
                                {
                                    thisRow = new string[columns.Length];
                                }
                                int i = 0, j = 1;
                                foreach (string field in inFileRow)
                                {
                                    if (a == 0)
                                    {
                                        // Same 1-based naming from the prefix; the field text is
                                        // ignored.
                                        columns[i] = strPrefix + j.ToString();
                                        i++;
                                        j++;
                                    }
                                    else
                                    {
                                        if (i < columns.Length)
                                        {
                                            thisRow[i] = this.FormatSQLString(field); // Start populating the File Data
                                            i++;
                                        }


                                    }

                                }
                                if (a > 0)
                                {
                                    FileData.Add(thisRow);
                                }
                                a++;
                            }
                            // Fresh CSV parser so the next call starts again at the first line.
                            ExecutingSession.FileConnectionCsv = new TextFieldParser(this.ExecutingSession.strFileName);
                        }
                    }
                    catch (Exception)
                    {

                        try
                        {
                            // Reopen for a retry, or set the CSV parser to null if the file cannot
                            // be opened, then rethrow.
                            ExecutingSession.FileConnectionCsv = new TextFieldParser(this.ExecutingSession.strFileName);
                        }
                        catch (Exception)
                        {
                            ExecutingSession.FileConnectionCsv = null;
                        }
                        throw;
                    }
                }
            }

            // When both options are set, the prefix block runs last, and its column names replace
            // the header names in the result.
            return new Tuple<string[], List<string[]>>(columns, FileData);
        }

        #endregion


        private void CloseSessionButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the tab's Index as text; Convert.ToInt16 throws if it is not
            // a number within Int16 range.
            String thisTag = ((CrossButton)sender).Tag.ToString();

            // Remove the tabs from the tab control
            for (int i = TabSession.Items.Count - 2; i > -1; i--)
            {
                // Counting down from Count - 2 removes every item except the last one, and going
                // backwards keeps the remaining positions valid while items are removed.
                TabSession.Items.RemoveAt(i);
            }

            // Find gives null when no entry has this Index; Remove(null) then removes nothing, and
            // the tabs are put back unchanged.
            TabItemSession thisTabClicked = theseTabs.Find(delegate (TabItemSession t) { return t.Index == Convert.ToInt16(thisTag); });

            this.theseTabs.Remove(thisTabClicked);

            // Renumbering from 0 keeps Index equal to the tab's position: closing index 1 of tabs
            // 0, 1 and 2 leaves the old 0 and 2 as 0 and 1.
            int index = 0;
            foreach (TabItemSession curTab in this.theseTabs)
            {

                curTab.Index = index;
                // Runs after the new Index is set; both button handlers in this class read a tab
                // index from the button's Tag.
                curTab.ReconfigureButtons();
                // Inserting at Index puts the tabs back in list order, ahead of the item that was
                // kept at the end.
                TabSession.Items.Insert(curTab.Index, curTab.Tab);
                index++;
            }
        }

        /// <summary>
        /// Always asks for a path and writes the current session there, even when the session
        /// already has one; Cancel in the dialog changes nothing.
        /// </summary>
        private void executeSaveAs()
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();

            saveFileDialog.FileName = "MyFileToSQLSession";
            saveFileDialog.DefaultExt = ".fts";
            saveFileDialog.Filter = "FTS (*.fts)|*.fts";


            // Show save file dialog box
            Nullable<bool> result = saveFileDialog.ShowDialog();

            if (result == true)
            {
                var fileName = saveFileDialog.FileName;
                // SaveFilePath is updated before the file is opened, so it holds the chosen path
                // even if opening fails.
                CurrentSession.SaveFilePath = fileName;
                StreamWriter thisFile = OpenSessionFile(fileName);
                if (thisFile == null)
                {
                    return;
                }

                // The file is already created or emptied by OpenSessionFile; the XML is built in
                // memory and written to it in one call at the end.
                XmlDocument doc = new XmlDocument();
                XmlNode session_node = doc.CreateElement("FileToMySQL");
                doc.AppendChild(session_node);

                XmlAttribute session_att = doc.CreateAttribute("sessionName");
                // Only the file name, without its folder, is stored as the session name.
                session_att.Value = Path.GetFileName(saveFileDialog.FileName);
                session_node.Attributes.Append(session_att);

                XmlNode DBConnSession_node = doc.CreateElement("dataBaseConnection");

                XmlAttribute serverName_att = doc.CreateAttribute("ServerName");
                serverName_att.Value = CurrentSession.txtServerName.Text;
                DBConnSession_node.Attributes.Append(serverName_att);

                XmlAttribute winAuth_att = doc.CreateAttribute("UsesWindowsAuthentication");
                // Booleans are stored as 1 or 0.
                winAuth_att.Value = CurrentSession.UseWindowsAuthentication ? "1" : "0";
                DBConnSession_node.Attributes.Append(winAuth_att);

                XmlAttribute username_att = doc.CreateAttribute("Username");
                // Username and password are stored only as StringCipher.Encrypt output, made with
                // the same passphrase literal for both.
                username_att.Value = StringCipher.Encrypt(CurrentSession.txtUsername.Text, "SESSION_CIPHER_PASSPHRASE");
                DBConnSession_node.Attributes.Append(username_att);

                XmlAttribute password_att = doc.CreateAttribute("Password");
                password_att.Value = StringCipher.Encrypt(CurrentSession.txtPassword.Password, "SESSION_CIPHER_PASSPHRASE");
                DBConnSession_node.Attributes.Append(password_att);

                session_node.AppendChild(DBConnSession_node);

                XmlNode fileConnection_node = doc.CreateElement("fileConnection");

                XmlAttribute filePath_att = doc.CreateAttribute("File");
                // The path is stored as typed in the text box, without being checked or made
                // absolute.
                filePath_att.Value = CurrentSession.txtFilePath.Text;
                fileConnection_node.Attributes.Append(filePath_att);

                session_node.AppendChild(fileConnection_node);



                XmlNode dataTransfer_node = doc.CreateElement("dataTransfer");

                XmlAttribute dbName_att = doc.CreateAttribute("DBName");
                // The database is stored as the combo box's Text.
                dbName_att.Value = CurrentSession.CmbDataBasesAvail.Text;
                dataTransfer_node.Attributes.Append(dbName_att);

                XmlAttribute schemaTable_att = doc.CreateAttribute("schemaTable");
                schemaTable_att.Value = CurrentSession.txtSchemaTableName.Text;
                dataTransfer_node.Attributes.Append(schemaTable_att);

                XmlAttribute rectable_att = doc.CreateAttribute("recreateIfExists");
                // IsChecked is a bool?, so comparing it to true writes 0 for both unchecked and
                // indeterminate boxes.
                rectable_att.Value = CurrentSession.RecreateTableIfExists.IsChecked == true ? "1" : "0";
                dataTransfer_node.Attributes.Append(rectable_att);

                XmlAttribute hasFieldsEnclosedInQuotes_att = doc.CreateAttribute("hasFieldsEnclosedInQuotes");
                hasFieldsEnclosedInQuotes_att.Value = CurrentSession.thisHasFieldsEnclosedInQuotes.IsChecked == true ? "1" : "0";
                dataTransfer_node.Attributes.Append(hasFieldsEnclosedInQuotes_att);

                XmlAttribute delimiter_att = doc.CreateAttribute("delimiter");
                // The delimiter is stored as the raw text box text.
                delimiter_att.Value = CurrentSession.txtDelimiter.Text;
                dataTransfer_node.Attributes.Append(delimiter_att);

                XmlAttribute UsePrefixAsColumnNames_att = doc.CreateAttribute("UsePrefixAsColumnNames");
                UsePrefixAsColumnNames_att.Value = CurrentSession.ChkUsePrefixAsColumnNames.IsChecked == true ? "1" : "0";
                dataTransfer_node.Attributes.Append(UsePrefixAsColumnNames_att);


                XmlAttribute PrefixAsColumnNames_att = doc.CreateAttribute("PrefixAsColumnNames");
                PrefixAsColumnNames_att.Value = CurrentSession.txtColumnPrefix.Text;
                dataTransfer_node.Attributes.Append(PrefixAsColumnNames_att);

                XmlAttribute UseFileHeaderAsColumnNames_att = doc.CreateAttribute("UseFileHeaderAsColumnNames");
                UseFileHeaderAsColumnNames_att.Value = CurrentSession.ChkUseFileHeaderAsColumnNames.IsChecked == true ? "1" : "0";
                dataTransfer_node.Attributes.Append(UseFileHeaderAsColumnNames_att);



                XmlAttribute maxColumnLength_att = doc.CreateAttribute("MaxColumnLength");
                // Column width and connection limit are stored as raw text; no number check
                // happens here.
                maxColumnLength_att.Value = CurrentSession.txtTableColumnWidth.Text;
                dataTransfer_node.Attributes.Append(maxColumnLength_att);

                XmlAttribute maxSessions_att = doc.CreateAttribute("MaxSessions");
                maxSessions_att.Value = CurrentSession.txtMaxSimConnections.Text;
                dataTransfer_node.Attributes.Append(maxSessions_att);

                session_node.AppendChild(dataTransfer_node);


                XmlNode dataResults_node = doc.CreateElement("dataResults");

                XmlAttribute queryRes_att = doc.CreateAttribute("QueryResult");
                // Result and note text are stored as attribute values, which XmlDocument escapes
                // when it produces InnerXml.
                queryRes_att.Value = CurrentSession.txtQueryResult.Text;
                dataResults_node.Attributes.Append(queryRes_att);

                XmlAttribute queryNotes_att = doc.CreateAttribute("QueryNotes");
                queryNotes_att.Value = CurrentSession.txtQueryNotes.Text;
                dataResults_node.Attributes.Append(queryNotes_att);

                session_node.AppendChild(dataResults_node);

                // The declaration is added by hand because the document's InnerXml holds only the
                // root element. It names no encoding, and this StreamWriter writes UTF-8.
                thisFile.Write("<?xml version=\"1.0\"?>" + doc.InnerXml);

                // Close flushes the text to disk and releases the file.
                thisFile.Close();
            }

            
        }


        /// <summary>
        /// Opens a session file for writing. A path that cannot be written, such as a folder
        /// without write rights or a file open elsewhere, is reported and gives null.
        /// </summary>
        private StreamWriter OpenSessionFile(string fileName)
        {
            try
            {
                // StreamWriter on a path creates the file or replaces an existing file's content;
                // the caller owns the writer and has to Close it.
                return new StreamWriter(fileName);
            }
            catch (Exception ex)
            {
                // The exception text is shown as given, and null tells the caller to stop without
                // writing.
                MessageBox.Show(this, ex.Message, "Save Session", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// Writes the same XML layout as executeSaveAs to the stored SaveFilePath with no dialog,
        /// naming the session after that path's file name. A null or empty path makes the
        /// StreamWriter constructor throw, which OpenSessionFile reports and turns into null.
        /// </summary>
        private void executeSave()
        {
            var fileName = CurrentSession.SaveFilePath;

            StreamWriter thisFile = OpenSessionFile(fileName);
            if (thisFile == null)
            {
                return;
            }

            // Element names have to match those in executeSaveAs, because the open handler selects
            // nodes by these names.
            XmlDocument doc = new XmlDocument();
            XmlNode session_node = doc.CreateElement("FileToMySQL");
            doc.AppendChild(session_node);

            XmlAttribute session_att = doc.CreateAttribute("sessionName");
            session_att.Value = Path.GetFileName(fileName);
            session_node.Attributes.Append(session_att);

            XmlNode DBConnSession_node = doc.CreateElement("dataBaseConnection");

            XmlAttribute serverName_att = doc.CreateAttribute("ServerName");
            serverName_att.Value = CurrentSession.txtServerName.Text;
            DBConnSession_node.Attributes.Append(serverName_att);

            XmlAttribute winAuth_att = doc.CreateAttribute("UsesWindowsAuthentication");
            winAuth_att.Value = CurrentSession.UseWindowsAuthentication ? "1" : "0";
            DBConnSession_node.Attributes.Append(winAuth_att);

            XmlAttribute username_att = doc.CreateAttribute("Username");
            // Same passphrase literal as in executeSaveAs, so both save paths produce the same
            // kind of value.
            username_att.Value = StringCipher.Encrypt(CurrentSession.txtUsername.Text, "SESSION_CIPHER_PASSPHRASE");
            DBConnSession_node.Attributes.Append(username_att);

            XmlAttribute password_att = doc.CreateAttribute("Password");
            password_att.Value = StringCipher.Encrypt(CurrentSession.txtPassword.Password, "SESSION_CIPHER_PASSPHRASE");
            DBConnSession_node.Attributes.Append(password_att);

            session_node.AppendChild(DBConnSession_node);

            XmlNode fileConnection_node = doc.CreateElement("fileConnection");

            XmlAttribute filePath_att = doc.CreateAttribute("File");
            filePath_att.Value = CurrentSession.txtFilePath.Text;
            fileConnection_node.Attributes.Append(filePath_att);

            session_node.AppendChild(fileConnection_node);



            XmlNode dataTransfer_node = doc.CreateElement("dataTransfer");

            XmlAttribute dbName_att = doc.CreateAttribute("DBName");
            dbName_att.Value = this.CurrentSession.CmbDataBasesAvail.Text;
            dataTransfer_node.Attributes.Append(dbName_att);

            XmlAttribute schemaTable_att = doc.CreateAttribute("schemaTable");
            schemaTable_att.Value = this.CurrentSession.txtSchemaTableName.Text;
            dataTransfer_node.Attributes.Append(schemaTable_att);

            XmlAttribute rectable_att = doc.CreateAttribute("recreateIfExists");
            rectable_att.Value = this.CurrentSession.RecreateTableIfExists.IsChecked == true ? "1" : "0";
            dataTransfer_node.Attributes.Append(rectable_att);

            XmlAttribute hasFieldsEnclosedInQuotes_att = doc.CreateAttribute("hasFieldsEnclosedInQuotes");
            hasFieldsEnclosedInQuotes_att.Value = this.CurrentSession.thisHasFieldsEnclosedInQuotes.IsChecked == true ? "1" : "0";
            dataTransfer_node.Attributes.Append(hasFieldsEnclosedInQuotes_att);

            XmlAttribute delimiter_att = doc.CreateAttribute("delimiter");
            delimiter_att.Value = this.CurrentSession.txtDelimiter.Text;
            dataTransfer_node.Attributes.Append(delimiter_att);

            XmlAttribute UsePrefixAsColumnNames_att = doc.CreateAttribute("UsePrefixAsColumnNames");
            UsePrefixAsColumnNames_att.Value = this.CurrentSession.ChkUsePrefixAsColumnNames.IsChecked == true ? "1" : "0";
            dataTransfer_node.Attributes.Append(UsePrefixAsColumnNames_att);

            XmlAttribute PrefixAsColumnNames_att = doc.CreateAttribute("PrefixAsColumnNames");
            PrefixAsColumnNames_att.Value = this.CurrentSession.txtColumnPrefix.Text;
            dataTransfer_node.Attributes.Append(PrefixAsColumnNames_att);

            XmlAttribute UseFileHeaderAsColumnNames_att = doc.CreateAttribute("UseFileHeaderAsColumnNames");
            UseFileHeaderAsColumnNames_att.Value = this.CurrentSession.ChkUseFileHeaderAsColumnNames.IsChecked == true ? "1" : "0";
            dataTransfer_node.Attributes.Append(UseFileHeaderAsColumnNames_att);

            XmlAttribute maxColumnLength_att = doc.CreateAttribute("MaxColumnLength");
            maxColumnLength_att.Value = this.CurrentSession.txtTableColumnWidth.Text;
            dataTransfer_node.Attributes.Append(maxColumnLength_att);

            XmlAttribute maxSessions_att = doc.CreateAttribute("MaxSessions");
            maxSessions_att.Value = this.CurrentSession.txtMaxSimConnections.Text;
            dataTransfer_node.Attributes.Append(maxSessions_att);

            session_node.AppendChild(dataTransfer_node);


            XmlNode dataResults_node = doc.CreateElement("dataResults");

            XmlAttribute queryRes_att = doc.CreateAttribute("QueryResult");
            queryRes_att.Value = CurrentSession.txtQueryResult.Text;
            dataResults_node.Attributes.Append(queryRes_att);

            XmlAttribute queryNotes_att = doc.CreateAttribute("QueryNotes");
            queryNotes_att.Value = this.CurrentSession.txtQueryNotes.Text;
            dataResults_node.Attributes.Append(queryNotes_att);

            session_node.AppendChild(dataResults_node);


            // Same hand-written declaration in front of the root element as in executeSaveAs.
            thisFile.Write("<?xml version=\"1.0\"?>" + doc.InnerXml);

            thisFile.Close();

        }


        private void SaveSessionButton_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds the tab index. Selecting that tab first makes the save act on the tab
            // whose button was clicked, not on whichever tab was selected before.
            String selectedTabIndex = ((SaveButton)sender).Tag.ToString();

            int newSelectedTabIndex = Convert.ToInt16(selectedTabIndex);

            TabSession.SelectedIndex = newSelectedTabIndex;

            // Matches Index against the new selection; if no entry matches, CurrentSession keeps
            // its previous value.
            TabItemSession SelectedTabItemSession = theseTabs.Find(delegate (TabItemSession t) { return t.Index == TabSession.SelectedIndex; });

            if (SelectedTabItemSession != null)
            {
                this.CurrentSession = SelectedTabItemSession.TransferSession;
            }

            // A session saved before, or opened from a file, has a path. Yes overwrites it, No
            // asks for a new path, and Cancel does nothing.
            if (!String.IsNullOrEmpty(CurrentSession.SaveFilePath))
            {
                var response = MessageBox.Show(this, "Do you want to overwrite the current save location?", "Session Overwrite",
                                      MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);

                if (response == MessageBoxResult.Yes)
                {
                    executeSave();
                }
                else if (response == MessageBoxResult.No)
                {
                    executeSaveAs();
                }
                else
                {
                    return;
                }
            }
            else
            {
                executeSaveAs();
            }
        }


        // New Session
        private void new_session_event_click(object sender, RoutedEventArgs e)
        {
            // Passes no stored nodes to AddSession, unlike the open handler, which passes nodes
            // read from a file.
            AddSession(null, null, null, null, null);
        }

        // Open Session
        private void handle_open_session_click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".fts";
            openFileDialog.Filter = "FTS (*.fts)|*.fts";

            Nullable<bool> result = openFileDialog.ShowDialog();

            // Only a confirmed dialog continues; Cancel leaves the sessions unchanged.
            if (result == true)
            {
                var fileName = openFileDialog.FileName;
                // A fresh TransferSession is made current before AddSession runs; the catch puts
                // the selected tab's session back if anything fails.
                this.CurrentSession = new TransferSession();
                try
                {
                    // The whole file is read as text first, so read errors and XML errors both end
                    // in the same catch.
                    string xmlString = File.ReadAllText(fileName);

                    XmlDocument doc = new XmlDocument();
                    // With no resolver, external DTDs or entities named in the file are not
                    // fetched while loading.
                    doc.XmlResolver = null;
                    doc.LoadXml(xmlString);

                    // Each query gives null when its element is missing, and that null is passed
                    // on unchanged; // matches the element at any depth under the root.
                    XmlNode session_node = doc.SelectSingleNode("FileToMySQL");
                    XmlNode dbConnection_node = doc.SelectSingleNode("FileToMySQL//dataBaseConnection");
                    XmlNode fileConnection_node = doc.SelectSingleNode("FileToMySQL//fileConnection");
                    XmlNode dataTransfer_node = doc.SelectSingleNode("FileToMySQL//dataTransfer");
                    XmlNode dataResults_node = doc.SelectSingleNode("FileToMySQL//dataResults");
                    AddSession(session_node, dbConnection_node, fileConnection_node, dataTransfer_node, dataResults_node);
                    // The path is recorded only after AddSession returns without throwing, so a
                    // later Save answered with Yes overwrites the opened file.
                    this.CurrentSession.SaveFilePath = fileName;
                }
                catch (Exception ex)
                {
                    // A damaged or foreign file is reported instead of ending the program, and the
                    // selected tab's session is current again in place of the empty one set above.
                    TabItemSession selected = SelectedTabItemSession();
                    if (selected != null)
                    {
                        this.CurrentSession = selected.TransferSession;
                    }
                    MessageBox.Show(this, ex.Message, "Open Session", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// The entry of the selected tab, or null while no session tab is selected.
        /// </summary>
        private TabItemSession SelectedTabItemSession()
        {
            // Matches entries by reference against the selected item, so a selected item with no
            // matching entry gives null.
            return theseTabs.Find(delegate (TabItemSession t) { return t.Tab == TabSession.SelectedItem; });
        }

        // The selected tab's session becomes CurrentSession. SelectionChanged also bubbles up from
        // the combo box inside a tab, and those events are left alone.
        private void TabSession_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabItemSession selected = SelectedTabItemSession();
            if (e.OriginalSource == TabSession && selected != null)
            {
                CurrentSession = selected.TransferSession;
            }
        }

        // Close Session: as the selected tab's cross button
        private void menu_close_session_Click(object sender, RoutedEventArgs e)
        {
            TabItemSession selected = SelectedTabItemSession();
            if (selected != null)
            {
                // The tab header is expected to be a Grid holding a CrossButton; otherwise the
                // cast or First throws.
                CloseSessionButton_Click(((Grid)selected.Tab.Header).Children.OfType<CrossButton>().First(), e);
            }
        }

        // Save: as the selected tab's save button
        private void menu_save_Click(object sender, RoutedEventArgs e)
        {
            TabItemSession selected = SelectedTabItemSession();
            if (selected != null)
            {
                // Same header lookup for the SaveButton, so menu Save also goes through the
                // overwrite question.
                SaveSessionButton_Click(((Grid)selected.Tab.Header).Children.OfType<SaveButton>().First(), e);
            }
        }

        // Save As
        private void menu_saveas_Click(object sender, RoutedEventArgs e)
        {
            // Save As writes CurrentSession, which SelectionChanged keeps pointing at the selected
            // tab's session; with no session tab selected nothing happens.
            if (SelectedTabItemSession() != null)
            {
                executeSaveAs();
            }
        }
    }
}
