/*
 * Shows a two-way chat between the local extension (the Extension key from BReg) and the extension
 * `ext`, using `chat_table` in SQL Server. On load the window adds `ext` to the shared
 * `MyChattingWith` list, binds `chatLV` to `myChat.ChatObjects` and starts a one-second timer.
 * Each tick reloads the conversation through `getchat` when `hasNewChatMessage` reports something.
 * `getchat` rebuilds the whole collection under `_chatLock` and marks incoming unread rows as read
 * through `read_item`. Sending inserts a row and reloads. Closing stops the timer and removes
 * `ext` from `MyChattingWith` again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Collections.Concurrent;
using System.Data.SqlClient;
using System.Timers;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for Chat.xaml
    /// </summary>
    public partial class Chat : Window
    {
        /// <summary>
        /// Extension of the other party, set by the constructor and used in every query, insert and
        /// lookup.
        /// </summary>
        string ext = "";
        string name = "";
        /// <summary>
        /// Read once at field initialisation and again in Window_Loaded, so the window uses the
        /// setting in force when it opened.
        /// </summary>
        string MYExt = ClassGlobals.BReg.GetKey("Extension");
        /// <summary>
        /// These start as empty images. Window_Loaded replaces them, and every row `getchat` adds
        /// then shares one of the two objects according to the sender.
        /// </summary>
        BitmapImage myphoto = new BitmapImage();
        BitmapImage theirphoto = new BitmapImage();
        ClassCustom.chatClass myChat = new ClassCustom.chatClass();
        /// <summary>
        /// Guards ChatObjects. It is registered with EnableCollectionSynchronization because timer
        /// ticks rebuild the collection off the UI thread while WPF reads it for the list view.
        /// </summary>
        readonly object _chatLock = new object();
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not the dispatcher thread,
        /// hence the lock and collection synchronisation.
        /// </summary>
        System.Timers.Timer checkChatTimer = new System.Timers.Timer();

        public Chat(string cext)
        {
            InitializeComponent();
            ext = cext;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Fire-and-forget task. The surrounding try only covers starting it, so an
                // exception inside the lambda is not caught here.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    GoogleApi.TrackScreen("Chat", "BOC", "Version: " + version.ToString());
                });
            }
            catch { }
            try
            {
                if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1")
                {
                    this.Topmost = true;
                }
                else
                {
                    this.Topmost = true;
                }
            }
            catch
            {
            }
            MYExt = ClassGlobals.BReg.GetKey("Extension");

            // This must run before the timer starts, so that the first off-thread `getchat`
            // already goes through the synchronised collection.
            System.Windows.Data.BindingOperations.EnableCollectionSynchronization(myChat.ChatObjects, _chatLock);
            checkChatTimer.Interval = 1000;
            checkChatTimer.Elapsed += checkChatTimer_Elapsed;
            checkChatTimer.Start();
            try
            {
                bkPanel.Background = ClassGlobals.Globals.themeBrush;
                // If CustomFontSize is not a number, Convert throws and the font family line is
                // skipped too. The theme brush above is already applied by then.
                this.FontSize = Convert.ToDouble(ClassGlobals.BReg.GetKey("CustomFontSize"));
                this.FontFamily = new FontFamily(ClassGlobals.BReg.GetKey("CustomFontFamily"));
            }
            catch
            {
            }
            try
            {
                // The check avoids duplicate entries, because Window_Closing's Remove takes out
                // only one occurrence.
                if (ClassGlobals.Globals.MyChattingWith.Contains(ext) == false)
                {
                    ClassGlobals.Globals.MyChattingWith.Add(ext);
                }
            }
            catch { }
            try
            {
                chatLV.DataContext = myChat;
                chatLV.ItemsSource = myChat.ChatObjects;
            }
            catch { }
            try
            {
                name = ClassGlobals.Globals.getCachedExt(ext).Name;
                Itempic.ImageSource = ClassGlobals.Globals.getCachedImageExtended(ext, name, false);
                Itemtext.VerticalAlignment = VerticalAlignment.Center;
                // For example, name "Ann" and ext "201" give "Ann (201)". With an empty ext, "Ann
                // ()" becomes "Ann " because the empty brackets are stripped.
                Itemtext.Text = (name + " (" + ext + ")").Replace("()", "");
                try
                {
                    myphoto = ClassGlobals.Globals.getCachedImageExtended(ClassGlobals.BReg.GetKey("Extension"), ClassGlobals.BReg.GetKey("Name"),false);
                    theirphoto = ClassGlobals.Globals.getCachedImageExtended(ext, name, false);
                }
                catch
                {
                }
                // Runs after both photos are loaded, so the first rows get the right pictures.
                getchat();
                chatMsgText.Focus();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Any exception is swallowed, so a failed reload does not stop later ticks.
        /// </summary>
        void checkChatTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.hasNewChatMessage())
                {
                    getchat();
                }
            }
            catch { }
        }

        /// <summary>
        /// Clears the collection and reloads up to the 200 latest messages in either direction,
        /// newest first, so index 0 is the newest message that SendButton_Click inspects. The
        /// database round trip happens inside the lock, so UI reads of the collection wait for it.
        /// </summary>
        private void getchat()
        {
            SqlConnection conn = new SqlConnection(ClassData.BData.DBConnString);
            BitmapImage tempImage = new BitmapImage();
            try
            {
                lock (_chatLock)
                {
                // The list is cleared before the connection opens. If the open or query fails, the
                // list stays empty until the next successful reload.
                myChat.ChatObjects.Clear();
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = "select top 200 toext, fromext, msgtime, msg, msgread, rowguid from chat_table "
                    + "where (toext=@ext and fromext=@myext) or (fromext=@ext and toext=@myext) "
                    + "order by msgtime desc";
                cmd.Parameters.AddWithValue("@ext", ext ?? "");
                cmd.Parameters.AddWithValue("@myext", MYExt ?? "");
                SqlDataReader rdr = null;
                rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    // Column 1 is fromext. Rows sent by the local extension get `myphoto` and all
                    // others get `theirphoto`.
                    if (rdr.GetString(1).ToString() == MYExt)
                    {
                        tempImage = myphoto;
                    }
                    else
                    {
                        tempImage = theirphoto;
                    }
                    // Each unread row addressed to the local extension is marked read and plays
                    // the sound once. Three unread messages mean three updates, each on its own
                    // connection, and three sounds.
                    if (rdr.GetString(0).ToString() == MYExt && rdr.GetBoolean(4) == false)
                    {
                        read_item(rdr.GetGuid(5).ToString());
                        ClassGlobals.Globals.playSound("Sounds\\chat.wav");
                    }
                    myChat.ChatObjects.Add(new ClassCustom.chatData() { Toext = rdr.GetString(0).ToString(), Fromext = rdr.GetString(1).ToString(), Msg = rdr.GetString(3).ToString(), Msgtime = rdr.GetDateTime(2).ToString(), Photo = tempImage });
                }
                }
            }
            catch (Exception e)
            {
                // Frame 0 is the method where the exception was thrown, which may not be `getchat`
                // itself.
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(e, true);
                ClassGlobals.BError.report_error("getChat(): An Error was trapped in IxteRex Operator Console.\r\n" + stackTrace.GetFrame(0).GetMethod().Name + "\r\n" + e.Message.ToString() + "Line: " + stackTrace.GetFrame(0).GetFileLineNumber().ToString() + "Column: " + stackTrace.GetFrame(0).GetFileColumnNumber().ToString());
            }
            finally
            {
                if (conn != null)
                {
                    // Disposing the connection closes it on both the success and error paths.
                    conn.Dispose();
                }
            }
        }
        /// <summary>
        /// Sets `msgread` to 1 for one row on a fresh connection. Errors are reported rather than
        /// rethrown, so the calling `getchat` loop carries on with the next row.
        /// </summary>
        private void read_item(string rowguid)
        {
            SqlConnection conn = new SqlConnection(ClassData.BData.DBConnString);
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = "update chat_table set msgread=1 where rowguid=@rowguid";
                cmd.Parameters.AddWithValue("@rowguid", rowguid ?? "");
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
            catch (Exception e)
            {
                // There is no finally block, so the connection is released here on failure as well
                // as in the try block.
                conn.Close();
                conn.Dispose();
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(e, true);
                string err = "read_item:" + "An Error was trapped in IxteRex Operator Console." + "\r\n";
                err = err + e.Source.ToString() + "\r\n";
                err = err + stackTrace.GetFrame(0).GetMethod().Name + "\r\n" + e.Message.ToString() + "\r\n";
                err = err + "Line: " + stackTrace.GetFrame(0).GetFileLineNumber().ToString();
                err = err + "Column: " + stackTrace.GetFrame(0).GetFileColumnNumber().ToString();
                ClassGlobals.BError.report_error(err);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Stopping and disposing the timer keeps ticks from reloading chat for a window
                // that is closing.
                checkChatTimer.Enabled = false;
                checkChatTimer.Dispose();
            }
            catch { }
            try
            {
                string tempExt = ext;
                // Removes one matching entry, undoing the Add made in Window_Loaded.
                ClassGlobals.Globals.MyChattingWith.Remove(tempExt);
            }
            catch { }
        }

        /// <summary>
        /// Blank text does nothing. In every path the text is inserted as an unread row from the
        /// local extension to `ext`, then the box is cleared and the chat reloaded. The exception
        /// is when the newest message contains "]" and the user answers Yes: then the text goes to
        /// a MessageToPhone window and this chat closes without inserting anything.
        /// </summary>
        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(chatMsgText.Text) == false)
                {
                    if (myChat.ChatObjects.Count > 0)
                    {
                        if (myChat.ChatObjects[0].Msg.Contains("]"))
                        {
                            if (System.Windows.MessageBox.Show(this, global::SydaTix.Properties.Resources.lblDetectPhoneMsg, "Send Phone Message", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                List<string> vmextens = new List<string>();
                                // An empty extension list and false are passed, with the local
                                // extension's cached name as the sender.
                                MessageToPhone tempMsg = new MessageToPhone(ext, name, MYExt, ClassGlobals.Globals.getCachedExt(MYExt).Name, chatMsgText.Text, false, vmextens);
                                tempMsg.Show();
                                Close();
                            }
                            else
                            {
                                // Single quotes are doubled so text containing apostrophes stays
                                // inside the SQL string literals.
                                ClassGlobals.Globals.RunSQLScript("insert into chat_table(toext, fromext, msg, msgread) values('" + (ext ?? "").Replace("'", "''") + "','" + (MYExt ?? "").Replace("'", "''") + "','" + chatMsgText.Text.Replace("'", "''") + "'" + ",0)", true);
                                chatMsgText.Text = "";
                                // Reloads at once, so the new message appears without waiting for
                                // the timer to see it.
                                getchat();
                            }
                        }
                        else
                        {
                            ClassGlobals.Globals.RunSQLScript("insert into chat_table(toext, fromext, msg, msgread) values('" + (ext ?? "").Replace("'", "''") + "','" + (MYExt ?? "").Replace("'", "''") + "','" + chatMsgText.Text.Replace("'", "''") + "'" + ",0)", true);
                            chatMsgText.Text = "";
                            getchat();
                        }
                    }
                    else
                    {
                        // With no messages loaded there is nothing to inspect, so the text is
                        // inserted directly.
                        ClassGlobals.Globals.RunSQLScript("insert into chat_table(toext, fromext, msg, msgread) values('" + (ext ?? "").Replace("'", "''") + "','" + (MYExt ?? "").Replace("'", "''") + "','" + chatMsgText.Text.Replace("'", "''") + "'" + ",0)", true);
                        chatMsgText.Text = "";
                        getchat();
                    }
                }
            }
            catch
            {
            }
        }

        private void chatMsgText_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    // Enter sends the message. Null sender and args are acceptable because
                    // SendButton_Click reads neither.
                    SendButton_Click(null, null);
                }
            }
            catch
            {
            }
        }
    }
}
