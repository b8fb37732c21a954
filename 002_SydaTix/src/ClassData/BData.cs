/*
 * Static helpers that each open a fresh SqlConnection from the shared DBConnString, run one query
 * or script, and reduce the outcome to a bool. SQLTest and IsAsterisk probe fixed tables to decide
 * whether the database answers and which telephony backend is configured. RunSQLScript executes
 * caller-supplied SQL, and IsCustomLocalMine checks a phonebook location against the current
 * extension. Failures are caught inside each method rather than thrown, and all but SQLTest can
 * build a message from the exception's first stack frame and pass it to
 * ClassGlobals.BError.report_error.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;

namespace SydaTix.ClassData
{
    class BData
    {

        /// <summary>
        /// Must be assigned before any method here runs; with the initial empty string Open throws,
        /// which SQLTest turns into false and the other methods handle like any other failure.
        /// </summary>
        public static string DBConnString = "";
        public static bool SQLBroken = false;
        public static bool SQLHAActive = true;

        
        // Test database connections
        public static bool SQLTest()
        {

            // Stays false unless the connection opens and the query yields at least one row, so an
            // empty devices_table reads the same as an unreachable database.
            bool readresult = false; 
            SqlConnection testConn = new SqlConnection(DBConnString);
            // Any exception, including a failed Open, is swallowed, so the caller learns the
            // outcome only through the return value.
            try
            {
                testConn.Open();
                SqlCommand tester = new SqlCommand();
                tester.Connection = testConn;
                tester.CommandText = "select top 1 number from devices_table";

                SqlDataReader dataReader = null;
                dataReader = tester.ExecuteReader();
                if (dataReader.HasRows == true)
                {
                    readresult = true;
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                testConn.Close();
                testConn.Dispose();
            }

        
            return readresult; // true - ok, false db seems to be down 
        
        }

        // run sql scripts
        public static bool RunSQLScript(string script, bool logerror)
        {
            // A new connection is opened for each call, so scripts passed in separate calls share
            // no transaction.
            SqlConnection RunSQLScriptConn = new SqlConnection(DBConnString);
            try
            {
                SqlDataAdapter scriptadapter = new SqlDataAdapter();
                RunSQLScriptConn.Open();
                SqlCommand runner = new SqlCommand();
                runner.Connection = RunSQLScriptConn;
                // The whole script text runs as one command through ExecuteNonQuery; its row count
                // is discarded, and success means only that no exception was thrown.
                runner.CommandText = script;
                runner.ExecuteNonQuery();
                RunSQLScriptConn.Close();
                RunSQLScriptConn.Dispose();
                runner.Dispose();
                scriptadapter.Dispose();
                return true;
   
            }
            catch (Exception ex)
            {
                // Frame 0 of a trace built from the exception is the method where it was thrown;
                // line and column come out as 0 when no debug symbols are available.
                StackTrace st = new StackTrace(ex, true);
                string er;
                er = "BData..RunSQLScript: An Error was trapped in Sample Telecom Operator Console.\r\n";
                er = er + st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString();
                er = er + "Line: " + st.GetFrame(0).GetFileLineNumber().ToString();
                er = er + "Column: " + st.GetFrame(0).GetFileColumnNumber().ToString();

                // A failure returns false; logerror only decides whether it is also reported.
                if (logerror == true)
                {
                    ClassGlobals.BError.report_error(er);
                }
                return false;
            }
            finally
            {
                if (RunSQLScriptConn != null) RunSQLScriptConn.Dispose();
            }


        }

        public static bool IsAsterisk()
        {

            // Defaults to the Asterisk answer and flips to false only when tapilocations_table
            // yields a readable row, so an empty table or any error also gives true.
            bool readresult = true; //assume asterisk
            SqlConnection testConn = new SqlConnection(DBConnString);
            try
            {
                testConn.Open();
                SqlCommand tester = new SqlCommand();
                tester.Connection = testConn;
                tester.CommandText = "select top 1 * from tapilocations_table";

                SqlDataReader dataReader = null;
                dataReader = tester.ExecuteReader();
                if (dataReader.HasRows == true)
                {
                    if (dataReader.Read() == true)
                    {
                        // it is microsoft!
                        readresult = false;

                    }
                }

            }
            catch (Exception ex)
            {
                testConn.Close();
                testConn.Dispose();

                StackTrace st = new StackTrace(ex, true);
                string er;
                er = "IsAsterisk: An Error was trapped in Sample Telecom Operator Console.\r\n" + ex.Source.ToString()
                    + "\r\n";
                er = er + st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                er = er + "Line: " + st.GetFrame(0).GetFileLineNumber().ToString();
                er = er + "Column: " + st.GetFrame(0).GetFileColumnNumber().ToString();
                ClassGlobals.BError.report_error(er);
                readresult = true;
                
            }
            finally
            {
                testConn.Close();
                testConn.Dispose();
            }


            return readresult; // true - asterisk, false - microsoft
        }

        // check if custom location is mine
        public static bool IsCustomLocalMine(string loc)
        {
            // A null or empty location skips the database and falls through to the final false.
            if (string.IsNullOrEmpty(loc) == false)
            {

                SqlConnection testConn = new SqlConnection(DBConnString);
                bool readresult = false;
                try
                {
                    
                    testConn.Open();
                    SqlCommand tester = new SqlCommand();
                    tester.Connection = testConn;
                    tester.CommandText = "select location from customphonebook_table where location=@location and locationtype='LOCAL' and localuser =@localuser";
                    tester.Parameters.AddWithValue("@location", loc);
                    // Prefixing the empty string turns a null registry value into "", so the
                    // parameter value is never null; a row must match the location, type LOCAL and
                    // this extension together.
                    tester.Parameters.AddWithValue("@localuser", "" + ClassGlobals.BReg.GetKey("Extension"));

                    SqlDataReader dataReader = null;
                    dataReader = tester.ExecuteReader();
                    if (dataReader.HasRows == true)
                    {
                        readresult = true;

                    }
                    testConn.Close();
                    testConn.Dispose();
                    // Returns from inside try; the finally block still disposes the connection
                    // afterwards.
                    return readresult; // true - location belongs to this user
                    

                }
                catch (Exception ex)
                {

                    StackTrace st = new StackTrace(ex, true);
                    string er;
                    er = "IsCustomLocalMine: An Error was trapped in Sample Telecom Operator Console.\r\n" + ex.Source.ToString()
                        + "\r\n";
                    er = er + st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                    er = er + "Line: " + st.GetFrame(0).GetFileLineNumber().ToString();
                    er = er + "Column: " + st.GetFrame(0).GetFileColumnNumber().ToString();

                    ClassGlobals.BError.report_error(er);

                    return false;
                }
                finally
                {

                    if (testConn != null) testConn.Dispose();
                }
                
            }

            return false;
        }


    }


}
