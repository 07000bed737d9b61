/*
 * Runs one file-to-MySQL transfer for the executing session on a background worker. The worker
 * drops or checks the target table, reads the file, and builds a CREATE TABLE, an INSERT template
 * with '{n}' slots and a SELECT from the file's columns. It then creates the table, deals the rows
 * into one list per thread and starts that many threads, each inserting its list over its own
 * connection. The threads share the session's counters and last error, and the last one to finish
 * sets allThreadsDone, which the worker waits on. A second worker copies the inserted count to the
 * progress bar, and the outcome swaps check-mark or error-cross buttons and puts the play button
 * back.
 */
using DataTransfer;
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.MemoryMappedFiles;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace FileToMySQL
{
    /// <summary>
    /// The transfer: create the table, insert the rows on several threads, show the result.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Runs on DataTransferWorker's thread, so every control is reached through
        /// Dispatcher.Invoke, which waits for the UI thread. Any exception ends in the catch, which
        /// shows it in an 'SQL Error' box; this includes an existing table, a failed CREATE or
        /// failed rows. The finally hides the progress controls, builds a new play button and
        /// clears IsExecuting.
        /// </summary>
        void DataTransferWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            try
            {
                IsExecuting = true;
                // With the recreate option the table is dropped without checking. Otherwise
                // INFORMATION_SCHEMA is asked for a table of that name in the chosen database, and
                // a hit stops the run before the file is read.
                if (GetOptionForRecreateTableIfExistsFromExecutingSession)
                {
                    ExecutingSession.thisDBTools.RunQuery(" Use " + ExecutingSession.DBName + ";" +
                      "\r\n          Drop Table if EXISTS " +
                      QuoteIdentifier(GetOptionForSchemaTableNameFromExecutingSession) +
                      "\r\n          ", 4000);
                }
                else
                {
                    // Schema and table name appear here as string literals, so they go through
                    // MySqlHelper.EscapeString rather than QuoteIdentifier.
                    ExecutingSession.thisDBTools.RunQuery(
                      " Use " + ExecutingSession.DBName + ";" +
                      "\r\n          SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE `TABLE_SCHEMA` = '" +
                      MySqlHelper.EscapeString(ExecutingSession.DBName ?? "") +
                      "' AND  `TABLE_NAME` = '" +
                      MySqlHelper.EscapeString(GetOptionForSchemaTableNameFromExecutingSession ?? "") +
                      "'\r\n          ", 4000);

                    // Reads the first result table that RunQuery left in m_objResultSet; any row
                    // means the table already exists.
                    if (ExecutingSession.thisDBTools.m_objResultSet.Tables[0].Rows.Count > 0)
                    {
                        throw new Exception("The table " +
                          GetOptionForSchemaTableNameFromExecutingSession +
                          " already exists and cannot be created without dropping it. Please drop table or choose option to recreate if it already exists");
                    }
                }

                // Item1 supplies the column names and Item2 the rows, each row an array of cell
                // values matched to the columns by position.
                Tuple<string[], List<string[]>> rawData = DataTransferWorker_GetFileData();
                string[] columns = rawData.Item1;
                List<string[]> rows = rawData.Item2;



                // The key column's suffix is drawn from 1 to 9999 on each run, giving a name such
                // as `recordId_session_4821`. The column is auto-incremented, and the INSERT never
                // lists it.
                Random rand = new Random();
                int rand_num = rand.Next(1, 10000);
                string createTableStr = @"
        `recordId_session_" + rand_num + "` int primary key not null auto_increment,";
                string
                insertStr = " Use " + ExecutingSession.DBName + ";" + @"
        insert into " + EscapeFormat(QuoteIdentifier(GetOptionForSchemaTableNameFromExecutingSession)) + "(";

                string selectStr = "Use " + ExecutingSession.DBName + ";";
                selectStr += "\nselect ";

                string
                valuesStr = "";
                // ii numbers the '{n}' slots in column order, so slot n of the INSERT takes
                // element n of each row.
                int ii = 0;
                foreach (string col in columns)
                {
                    // Each column is quoted once and used in all three statements; in CREATE every
                    // file column is a varchar of the configured width. The whole INSERT later
                    // serves as a string.Format template, so the quoted name goes through
                    // EscapeFormat there. A column a{b} becomes `a{{b}}`, and Format turns it back
                    // into `a{b}`. Each slot is wrapped in single quotes, so every value is sent
                    // as a string.
                    string quotedCol = QuoteIdentifier(col);
                    createTableStr += @"
          " + quotedCol + " varchar(" +
                    GetOptionForTableColumnWidthFromExecutingSession
                      + "),"; insertStr += @"
          " + EscapeFormat(quotedCol) + ","; valuesStr += @"
          '{" + ii + "}',"; ++ii; selectStr += "\n" + quotedCol + ",";
                }

                // Every piece ends with a comma, so the last one is trimmed before the list is
                // closed. For columns Name and Age the template ends as (`Name`, `Age`) VALUES
                // ('{0}', '{1}'), with line breaks between the items.
                insertStr = insertStr.TrimEnd(',');
                valuesStr = valuesStr.TrimEnd(',');
                insertStr += ") VALUES (" + valuesStr + ")";

                // The SELECT lists only the file columns, not the generated key, and is shown to
                // the user only after a successful run.
                selectStr = selectStr.TrimEnd(',');
                selectStr += "\nfrom " + QuoteIdentifier(GetOptionForSchemaTableNameFromExecutingSession) +
                    " ";


                // With no columns, the trim removes the key column's comma, and the table holds
                // just the key.
                createTableStr = createTableStr.TrimEnd(',');
                createTableStr = createTableStr + @"
        )";
                // The table must exist before any thread starts inserting. This statement is never
                // passed to string.Format, so the table name needs no brace escaping here.
                ExecutingSession.thisDBTools.RunQuery(" Use " + ExecutingSession.DBName + ";" + @"
        Create Table " + QuoteIdentifier(GetOptionForSchemaTableNameFromExecutingSession) + "(" + @"
        " + createTableStr, 4000);


                List<string[]>[] threadData = null;
                int threadCount = GetOptionForMaxSimultaneousConnectionsFromExecutingSession;
                // With no thread nothing would release the wait below.
                if (threadCount < 1) throw new Exception("Max Run Threads must be at least 1.");
                // The counters are reset before any thread starts. m_NoOfThreadsNotYetCompleted
                // must equal the number of threads started, because each thread decrements it once
                // and the one reaching 0 sets allThreadsDone.
                int resultNo = 0;
                ExecutingSession.m_NoOfThreadsNotYetCompleted = threadCount;
                ExecutingSession.m_NoOfRecordsAdded = 0;
                ExecutingSession.m_LastInsertError = null;
                ExecutingSession.m_NoTotalRecordsToBeAdded = rows.Count;
                // The rows are split as evenly as possible. With 10 rows on 3 threads, resultNo is
                // 3 and numberMod is 1, so DealRecords hands out 4, 3 and 3 rows. With fewer rows
                // than threads resultNo is 0, and the later threads get empty lists.
                resultNo = rows.Count / threadCount;
                int numberMod = rows.Count % threadCount;
                threadData = DealRecords(rows.ToArray(), resultNo, numberMod,
                  threadCount);

                // The bar becomes determinate with the row total as Maximum.
                // ProgressBarUpdaterWorker keeps looping only while IsIndeterminate is false, so
                // this must happen before that worker starts.
                ExecutingSession.thisProgBar.Dispatcher.Invoke(DispatcherPriority.Normal,
                  new Action(() =>
                  {
                      ExecutingSession.thisProgBar.Maximum = rows.Count;
                      ExecutingSession.thisProgBar.IsIndeterminate = false;
                  }));

                ExecutingSession.lblDataTransferStatus.Dispatcher.Invoke(DispatcherPriority.Normal,
                  new Action(() =>
                  {
                      ExecutingSession.lblDataTransferStatus.Content = "Transferring: 0 - " + ExecutingSession.m_NoTotalRecordsToBeAdded;
                  }));



                // Started before the insert threads, so progress shows from the first row. It
                // stops on abort, or when the finally below makes the bar indeterminate again.
                ExecutingSession.ProgressBarUpdaterWorker = new BackgroundWorker();
                ExecutingSession.ProgressBarUpdaterWorker.DoWork += ProgressBarUpdaterWorker_DoWork;
                ExecutingSession.ProgressBarUpdaterWorker.RunWorkerAsync();

                // The threads are neither kept nor joined; the worker learns that they have
                // finished only through allThreadsDone.
                for (int i = 0; i < threadCount; i++)
                {
                    Thread t = new Thread(new ParameterizedThreadStart(Thread_Process));
                    if (i <= threadData.Length - 1)
                    {
                        // The order of list, connection string and insert template must match the
                        // casts at the top of Thread_Process. Each thread gets only the connection
                        // string, not the shared DbTools, and opens its own connection.
                        object[] data = new object[] {
                  threadData[i],
                  ExecutingSession.thisDBTools.ConnectionStr,
                  insertStr};
                        t.Start(data);
                    }
                    else
                    {
                        t.Start();
                    }
                }
                ExecutingSession.allThreadsDone.WaitOne(); // Will block until the last thread sets it.

                // The abort flag and the insert threads' last error decide how the result is shown.
                // When aborted or when a row failed, the generated SELECT is discarded and both
                // steps are marked as not done.
                if (!ExecutingSession.m_abort && ExecutingSession.m_LastInsertError == null)
                {
                    ExecutingSession.lblDataTransferResult.Dispatcher.Invoke(DispatcherPriority.Normal,
                      new Action(() =>
                      {
                          ExecutingSession.lblDataTransferResult.Content =
                          "Data Transferred";
                      }));

                    ExecutingSession.lblQueryStatusResult.Dispatcher.Invoke(DispatcherPriority.Normal,
                      new Action(() =>
                      {
                          ExecutingSession.lblQueryStatusResult.Content =
                          "Generated";
                      }));

                    ExecutingSession.txtQueryResult.Dispatcher.Invoke(DispatcherPriority.Normal,
                      new Action(() =>
                      {
                          ExecutingSession.txtQueryResult.Text =
                          selectStr;
                      }));

                    // A null thisCMB15 means no check mark is shown in row 0 of thisGrid11_0. The
                    // block then removes the error cross there, adds a check mark in the same cell
                    // and clears thisCMB14, so only one of the pair stays in the grid and a later
                    // failure can put the cross back. The same swap follows for thisCMB13 and
                    // thisCMB12 in row 1 of thisGrid8_0.
                    if (ExecutingSession.thisCMB15 == null)
                    {
                        ExecutingSession.thisGrid11_0.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                ExecutingSession.thisGrid11_0.Children.Remove(ExecutingSession.thisCMB14);
                                // The Style is looked up in the CheckMarkTab resource dictionary;
                                // `as` yields null if that key holds something other than a Style.
                                Style checkMarkStyle = CheckMarkTab[
                                 "CheckMarkButton"] as Style;
                                ExecutingSession.thisCMB15 = new CheckMarkButton();
                                ExecutingSession.thisCMB15.HorizontalAlignment = HorizontalAlignment.Left;
                                ExecutingSession.thisCMB15.VerticalAlignment = VerticalAlignment.Center;
                                ExecutingSession.thisCMB15.Style = checkMarkStyle;
                                ExecutingSession.thisCMB15.Width = 15;
                                ExecutingSession.thisCMB15.Height = 15;
                                ExecutingSession.thisCMB15.IsEnabled = true;
                                ExecutingSession.thisCMB15.Name = "checkMbCon";
                                Grid.SetRow(ExecutingSession.thisCMB15, 0);
                                Grid.SetColumn(ExecutingSession.thisCMB15, 2);
                                ExecutingSession.thisGrid11_0.Children.Add(ExecutingSession.thisCMB15);
                                ExecutingSession.thisCMB14 = null;
                            }));
                    }
                    if (ExecutingSession.thisCMB13 == null)
                    {
                        ExecutingSession.thisGrid8_0.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                ExecutingSession.thisGrid8_0.Children.Remove(ExecutingSession.thisCMB12);
                                Style checkMarkStyle = CheckMarkTab[
                                 "CheckMarkButton"] as Style;
                                ExecutingSession.thisCMB13 = new CheckMarkButton();
                                ExecutingSession.thisCMB13.HorizontalAlignment = HorizontalAlignment.Left;
                                ExecutingSession.thisCMB13.VerticalAlignment = VerticalAlignment.Center;
                                ExecutingSession.thisCMB13.Style = checkMarkStyle;
                                ExecutingSession.thisCMB13.Width = 15;
                                ExecutingSession.thisCMB13.Height = 15;
                                ExecutingSession.thisCMB13.IsEnabled = true;
                                ExecutingSession.thisCMB13.Name = "checkMbCon";
                                Grid.SetRow(ExecutingSession.thisCMB13, 1);
                                Grid.SetColumn(ExecutingSession.thisCMB13, 2);
                                ExecutingSession.thisGrid8_0.Children.Add(ExecutingSession.thisCMB13);
                                ExecutingSession.thisCMB12 = null;
                            }));

                    }
                }
                else
                {                    
                    // Only the displayed query is cleared; rows inserted before an abort or a
                    // failure stay in the table.
                    ExecutingSession.txtQueryResult.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                ExecutingSession.txtQueryResult.Text = ""; 
                            }));

                    ExecutingSession.lblQueryStatusResult.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                ExecutingSession.lblQueryStatusResult.Content =
                                "Not Generated";
                            }));

                    // Mirrors the success case: a missing cross replaces the check mark in the
                    // same cell, and thisCMB15 is cleared.
                    if (ExecutingSession.thisCMB14 == null)
                    {
                        ExecutingSession.thisGrid11_0.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                ExecutingSession.thisGrid11_0.Children.Remove(ExecutingSession.thisCMB15);
                                Style errorCrossStyle = ErrorCrossTab[
                                 "ErrorCrossButton"] as Style;
                                ExecutingSession.thisCMB14 = new ErrorCrossButton();
                                ExecutingSession.thisCMB14.HorizontalAlignment = HorizontalAlignment.Left;
                                ExecutingSession.thisCMB14.VerticalAlignment = VerticalAlignment.Center;
                                ExecutingSession.thisCMB14.Style = errorCrossStyle;
                                ExecutingSession.thisCMB14.Width = 15;
                                ExecutingSession.thisCMB14.Height = 15;
                                ExecutingSession.thisCMB14.IsEnabled = true;
                                ExecutingSession.thisCMB14.Name = "checkMbRes";
                                Grid.SetRow(ExecutingSession.thisCMB14, 0);
                                Grid.SetColumn(ExecutingSession.thisCMB14, 2);
                                ExecutingSession.thisGrid11_0.Children.Add(ExecutingSession.thisCMB14);
                                ExecutingSession.thisCMB15 = null;
                            }));
                    }

                    ExecutingSession.lblDataTransferResult.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                ExecutingSession.lblDataTransferResult.Content =
                                "Not Transferred";
                            }));

                    if (ExecutingSession.thisCMB12 == null)
                    {
                        ExecutingSession.thisGrid8_0.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                ExecutingSession.thisGrid8_0.Children.Remove(ExecutingSession.thisCMB13);
                                Style errorCrossStyle = ErrorCrossTab[
                                 "ErrorCrossButton"] as Style;
                                ExecutingSession.thisCMB12 = new ErrorCrossButton();
                                ExecutingSession.thisCMB12.HorizontalAlignment = HorizontalAlignment.Left;
                                ExecutingSession.thisCMB12.VerticalAlignment = VerticalAlignment.Center;
                                ExecutingSession.thisCMB12.Style = errorCrossStyle;
                                ExecutingSession.thisCMB12.Width = 15;
                                ExecutingSession.thisCMB12.Height = 15;
                                ExecutingSession.thisCMB12.IsEnabled = true;
                                ExecutingSession.thisCMB12.Name = "checkMbRes";
                                Grid.SetRow(ExecutingSession.thisCMB12, 1);
                                Grid.SetColumn(ExecutingSession.thisCMB12, 2);
                                ExecutingSession.thisGrid8_0.Children.Add(ExecutingSession.thisCMB12);
                                ExecutingSession.thisCMB13 = null;
                            }));

                    }


                }
                // Cleared here and in the catch so that the next run's threads do not stop at
                // their first row. An abort alone raises no error, because the labels already read
                // Not Transferred.
                ExecutingSession.m_abort = false;
                if (ExecutingSession.m_LastInsertError != null)
                {
                    // Thrown so that the catch shows it. With 10 rows of which 7 were counted, the
                    // text starts '3 of 10 rows were not transferred.', followed by the last
                    // recorded insert error. When several rows fail, only the message written last
                    // by any thread is kept.
                    throw new Exception((ExecutingSession.m_NoTotalRecordsToBeAdded - ExecutingSession.m_NoOfRecordsAdded) +
                      " of " + ExecutingSession.m_NoTotalRecordsToBeAdded + " rows were not transferred. " + ExecutingSession.m_LastInsertError);
                }
            }
            catch (Exception ex)
            {
                // The box is shown on the UI thread, with the window as its owner.
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                  new Action(() =>
                  {
                      MessageBox.Show(this, ex.Message,
                     "SQL Error", MessageBoxButton.OK,
                    MessageBoxImage.Error);

                  }));

                ExecutingSession.m_abort = false;

            }
            finally
            {
                // Turning the bar indeterminate is also what ends ProgressBarUpdaterWorker's loop.
                ExecutingSession.thisProgBar.Dispatcher.Invoke(DispatcherPriority.Normal,
                  new Action(() =>
                  {
                      ExecutingSession.thisProgBar.IsIndeterminate = true;
                      ExecutingSession.thisProgBar.Visibility = Visibility.Hidden;
                  }));

                ExecutingSession.lblDataTransferStatus.Dispatcher.Invoke(DispatcherPriority.Normal,
                  new Action(() =>
                  {
                      ExecutingSession.lblDataTransferStatus.Visibility = Visibility.Hidden;
                  }));


                // The play button was removed from the grid when the run started. A new one is
                // built here in the same cell and size, with thisPlayBtn_Click attached, and it
                // replaces the stop button.
                ExecutingSession.thisGrid7_2.Dispatcher.Invoke(DispatcherPriority.Normal,
                  new Action(() =>
                  {
                      ExecutingSession.thisGrid7_2.Children.Remove(ExecutingSession.thisStopBtn);
                      Style playButtonStyle = PlayTab[
                          "PlayButton"] as Style;
                      ExecutingSession.thisPlayBtn = new PlayButton();
                      ExecutingSession.thisPlayBtn.HorizontalAlignment = HorizontalAlignment.Center;
                      ExecutingSession.thisPlayBtn.VerticalAlignment = VerticalAlignment.Center;
                      ExecutingSession.thisPlayBtn.Style = playButtonStyle;
                      ExecutingSession.thisPlayBtn.Width = 45;
                      ExecutingSession.thisPlayBtn.Height = 45;
                      ExecutingSession.thisPlayBtn.IsEnabled = true;
                      ExecutingSession.thisPlayBtn.Click += thisPlayBtn_Click;
                      Grid.SetRow(ExecutingSession.thisPlayBtn, 0);
                      Grid.SetColumn(ExecutingSession.thisPlayBtn, 1);
                      ExecutingSession.thisGrid7_2.Children.Add(ExecutingSession.thisPlayBtn);
                  }));

                // Cleared last, after the play button is back; a click on it before this point is
                // refused by thisPlayBtn_Click.
                IsExecuting = false;
            }
        }

        /// <summary>
        /// Starts a run for the current session unless one is going on. The play button gives way
        /// to a stop button, which sets m_abort, and DataTransferWorker_DoWork runs on the
        /// session's worker.
        /// </summary>
        private void thisPlayBtn_Click(object sender, RoutedEventArgs e)
        {
            if (IsExecuting)
            {
                MessageBox.Show(this, "A transfer is running. Please wait until it has finished and try again.", "Data Transfer", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            IsExecuting = true;
            // The session is fixed for the whole run: the workers and threads read
            // ExecutingSession, not CurrentSession, so switching sessions mid-run does not
            // redirect them. The database name is taken from the combo box text at click time.
            ExecutingSession = CurrentSession;
            ExecutingSession.DBName = ExecutingSession.CmbDataBasesAvail.Text;

            ExecutingSession.thisGrid7_2.Children.Remove(ExecutingSession.thisPlayBtn);
            ExecutingSession.thisStopBtn = new StopButton();
            ExecutingSession.thisStopBtn.HorizontalAlignment = HorizontalAlignment.Center;
            ExecutingSession.thisStopBtn.VerticalAlignment = VerticalAlignment.Center;
            ExecutingSession.thisStopBtn.Style = StopTab["StopButton"] as Style;
            ExecutingSession.thisStopBtn.Width = 45;
            ExecutingSession.thisStopBtn.Height = 45;
            // The handler only sets the flag. Insert threads check it before each row, and the
            // progress loop before each update.
            ExecutingSession.thisStopBtn.Click += (stopSender, stopArgs) => ExecutingSession.m_abort = true;
            Grid.SetRow(ExecutingSession.thisStopBtn, 0);
            Grid.SetColumn(ExecutingSession.thisStopBtn, 1);
            ExecutingSession.thisGrid7_2.Children.Add(ExecutingSession.thisStopBtn);

            ExecutingSession.thisProgBar.Visibility = Visibility.Visible;
            ExecutingSession.lblDataTransferStatus.Visibility = Visibility.Visible;
            // A new worker is created on every run, with DataTransferWorker_DoWork as its only
            // handler.
            ExecutingSession.DataTransferWorker = new BackgroundWorker();
            ExecutingSession.DataTransferWorker.DoWork += DataTransferWorker_DoWork;
            ExecutingSession.DataTransferWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Polls the shared counters and copies them to the label and the bar through the
        /// dispatcher. On seeing m_abort it shows 'Aborting..' and leaves. Otherwise
        /// isIndeterminate is read back from the bar in every pass, so the loop ends once the
        /// transfer's finally makes the bar indeterminate.
        /// </summary>
        void ProgressBarUpdaterWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool isIndeterminate = true;
            do
            {
                if (ExecutingSession.m_abort)
                {
                    ExecutingSession.lblDataTransferStatus.Dispatcher.Invoke(DispatcherPriority.Normal,
                          new Action(() =>
                          {
                              ExecutingSession.lblDataTransferStatus.Content = "Aborting..";
                          }));
                    ExecutingSession.thisProgBar.Dispatcher.Invoke(
                       DispatcherPriority.Normal,
                       new Action(() =>
                       {
                           ExecutingSession.thisProgBar.IsIndeterminate = true;
                       }));
                    break;
                }
                ExecutingSession.lblDataTransferStatus.Dispatcher.Invoke(DispatcherPriority.Normal,
                          new Action(() =>
                          {
                              ExecutingSession.lblDataTransferStatus.Content = "Transferring: " + ExecutingSession.m_NoOfRecordsAdded + " - " + ExecutingSession.m_NoTotalRecordsToBeAdded;
                          }));

                ExecutingSession.thisProgBar.Dispatcher.Invoke(
                   DispatcherPriority.Normal,
                   new Action(() =>
                   {
                       isIndeterminate = ExecutingSession.thisProgBar.IsIndeterminate;
                       ExecutingSession.thisProgBar.Value = ExecutingSession.m_NoOfRecordsAdded;
                   }));
            } while (!isIndeterminate);
        }

        /// <summary>
        /// Splits the rows into threadCount consecutive lists, the k-th holding nPerThread rows
        /// plus one if k &lt; nMod.
        /// </summary>
        public List<string[]>[] DealRecords(string[][] preProcessedResultSet, int nPerThread, int nMod, int threadCount)
        {
            // ModdedList[k] is 1 for the first nMod lists and 0 for the rest, giving those lists
            // the extra row.
            List<string[]>[] data = null;
            List<int> ModdedList = new List<int>();
            for (int i = 0; i < threadCount; ++i)
            {
                ModdedList.Add(i < nMod ? 1 : 0);
            }
            int resultLength = 0;
            int resultNo = 0;
            try
            {
                resultLength = preProcessedResultSet.Length;
                data = new List<string[]>[threadCount];
                // resultNo walks the input once, so the lists are consecutive slices. With 10
                // rows, nPerThread 3 and nMod 1, list 0 gets rows 0-3, list 1 rows 4-6 and list 2
                // rows 7-9. The sizes add up to the row count only when nPerThread and nMod come
                // from the same division by threadCount.
                for (int k = 0; k < threadCount; k++)
                {
                    List<string[]> td = new List<string[]>();

                    for (int i = 0; i < nPerThread + ModdedList[k]; ++i)
                    {
                        td.Add(preProcessedResultSet[resultNo++]);
                    }
                    data[k] = td;
                }
            }
            catch (Exception)
            {
            }
            return data;
        }

        /// <summary>
        /// Thread body for one slice of rows. A thread with a null or empty list opens no
        /// connection and only counts itself as done.
        /// </summary>
        private void Thread_Process(object obj)
        {
            object[] data = (object[])obj;
            List<string[]> recordsForThread = (List<string[]>)data[0];
            string connectionStr = (string)data[1];
            string sInsertStr = (string)data[2];
            DbTools dbObjForThread = null;
            try
            {
                if (recordsForThread != null)
                {
                    if (recordsForThread.Count > 0)
                    {

                        // Each thread connects with the shared connection string. A failed Connect
                        // is turned into an exception carrying ConnectionLastError, and the outer
                        // catch stores it.
                        dbObjForThread = new DbTools();
                        dbObjForThread.ConnectionStr = connectionStr;
                        dbObjForThread.Connect();
                        if (!dbObjForThread.IsConnected) throw new Exception(dbObjForThread.ConnectionLastError);
                        foreach (string[] values in recordsForThread)
                        {
                            try
                            {
                                // The abort flag is checked before each row, so a thread stops
                                // between rows and the rows it already inserted remain.
                                if (ExecutingSession.m_abort) break;
                                InsertRow(dbObjForThread, sInsertStr, values);
                                // InsertRow throws when the row is not inserted, so only
                                // inserted rows are counted.
                                Interlocked.Increment(ref ExecutingSession.m_NoOfRecordsAdded);
                            }
                            catch (Exception ex)
                            {
                                // The row is skipped and the run is reported as not transferred.
                                ExecutingSession.m_LastInsertError = ex.Message;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A thread whose connection fails inserts none of its rows, and the run is
                // reported as not transferred.
                ExecutingSession.m_LastInsertError = ex.Message;
            }
            finally
            {
                // Each thread that enters the try reaches this finally and decrements the counter
                // once, so the last one to finish brings it to 0 and releases the worker blocked
                // on allThreadsDone. The thread's own connection is closed after that.
                if (Interlocked.Decrement(ref ExecutingSession.m_NoOfThreadsNotYetCompleted) == 0)
                {
                    ExecutingSession.allThreadsDone.Set();
                }
                if (dbObjForThread != null)
                {
                    if (dbObjForThread.IsConnected) dbObjForThread.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Builds one INSERT from the shared template and the row's values, then runs it on the
        /// caller's connection.
        /// </summary>
        public void InsertRow(DbTools objDb, string sInsertStr, string[] values)
        {
            string sQuery = "";
            try
            {
                string[] escapedValues = new string[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    escapedValues[i] = values[i] == null ? null : MySqlHelper.EscapeString(values[i]);
                }
                // Each value replaces a '{n}' slot inside single quotes, so it is escaped first. A
                // null element formats as an empty string and is stored as ''. A row with fewer
                // values than columns makes Format throw, and that error, like a failed insert, goes
                // to the caller. Extra values beyond the column count are ignored.
                sQuery = string.Format(sInsertStr, escapedValues);
                objDb.ExecuteSQL(sQuery, 4000, null);
            }
            catch
            {
                // Rethrown unchanged, so Thread_Process records the message and moves on to the
                // next row.
                throw;
            }
        }

        /// <summary>
        /// Wraps a name in backticks and doubles any backtick inside it: a`b becomes `a``b`.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "`" + (name ?? "").Replace("`", "``") + "`";
        }

        /// <summary>
        /// Trims the white space around a cell's text. Quotes are left alone: InsertRow
        /// escapes every value itself.
        /// </summary>
        public string FormatSQLString(string value)
        {
            // A null value throws here.
            return value.Trim();
        }

        /// <summary>
        /// Doubles every brace so the text stays literal inside a string.Format template: {x}
        /// becomes {{x}}.
        /// </summary>
        private static string EscapeFormat(string text)
        {
            return text.Replace("{", "{{").Replace("}", "}}");
        }
    }
}
