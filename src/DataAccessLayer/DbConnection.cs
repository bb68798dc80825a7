/*
 * Wraps ADO.NET access to the SQL Server database named by the eshopConnectionString setting. Each
 * query method first probes connectivity with testCon, then opens its own connection, runs the
 * statement and closes it, except ExecuteReader, which hands the open connection back. Results
 * come back through ref arguments, while the return value is an error message that is empty on
 * success. Rows read by GetDataSet have their text columns passed through DeSql.deleachSql,
 * undoing the encoding DeSql.leachSql applies.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using System.Web;
namespace DataAccessLayer
{
    public class DbConnection
    {
        private string connectionString = "";

        public DbConnection()
        {
            // Read once per instance; a missing entry makes ToString run on null and throw here,
            // in the constructor.
            connectionString = ConfigurationManager.ConnectionStrings["eshopConnectionString"].ToString();
        }
        public string conStr
        {
            get
            {
                return connectionString;
            }
        }
        /// <summary>
        /// Opens and closes a throwaway connection only to test reachability, returning the
        /// exception message or an empty string; each query method therefore opens two connections
        /// per call.
        /// </summary>
        public string testCon()
        {
            string res = "";
            SqlConnection cn = new SqlConnection(conStr);
            try
            {
                cn.Open();
                cn.Close();
            }
            catch (Exception ex)
            {
                res = ex.Message;
            }

            return res;
        }

        public static SqlParameter CreateParameter(string name, object value)
        {
            // A null value becomes an empty string, not DBNull, so columns receive '' rather than
            // NULL.
            return new SqlParameter(name, value ?? string.Empty);
        }

        public string GetDataSet(string sSQL, ref DataSet ds, string sName)
        {
            // An empty array means no parameters are added to the command.
            return GetDataSet(sSQL, ref ds, sName, new SqlParameter[0]);
        }

        public string GetDataSet(string sSQL, ref DataSet ds, string sName, params SqlParameter[] parameters)
        {
            string ret = testCon();
            if (ret != "")
                return ret;

            SqlConnection cn = new SqlConnection(conStr);

            string res = "";
            // An empty statement returns "" without touching ds, so callers cannot tell it apart
            // from a successful fill.
            if (sSQL.Equals(""))
            {
                return "";
            }
            cn.Open();
            try
            {
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = new SqlCommand(sSQL, cn);
                // A SqlParameter can belong to only one parameter collection, so the same
                // parameter objects must not be passed to a second call.
                if (parameters != null)
                    adapter.SelectCommand.Parameters.AddRange(parameters);
                // Fill adds table sName to ds, or appends rows if a table by that name already
                // exists; a null ds throws and the message lands in res.
                adapter.Fill(ds, sName);
            }
            catch (Exception ex)
            {
                res = ex.Message;
            }
            finally
            {
                string tempstring = "";
                try
                {
                    // Decoding runs only after a clean fill that returned rows; because res is
                    // checked first, a failed fill never indexes a missing table.
                    if (res == "" && ds.Tables[sName].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[sName].Rows.Count; i++)
                        {
                            for (int j = 0; j < ds.Tables[sName].Columns.Count; j++)
                            {
                                // Only columns whose CLR type is String are decoded; numbers,
                                // dates and binary columns pass through untouched.
                                if (ds.Tables[sName].Columns[j].DataType.Name == "String")
                                {
                                    tempstring = ds.Tables[sName].Rows[i][j].ToString();
                                    // This relies on HttpContext.Current, so outside a web request
                                    // it throws and the catch below reports the message.
                                    HttpContext.Current.Server.HtmlDecode(tempstring);
                                    // Reverses DeSql.leachSql in place, e.g. "it&singlequote&s"
                                    // becomes "it's", before the value is written back to the row.
                                    DeSql.deleachSql(ref tempstring);
                                    ds.Tables[sName].Rows[i][j] = tempstring;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error here replaces res even though the table was already filled.
                    res = ex.Message;
                }
                finally
                {
                    // The nested finally closes the connection whether decoding succeeds or not.
                    cn.Close();
                }
            }
            return res;
        }

        public string ExecuteScalar(string sSQL, ref int iRet)
        {
            string ret = testCon();
            if (ret != "")
                return ret;

            SqlConnection cn = new SqlConnection(conStr);
            SqlCommand cmd = new SqlCommand(sSQL, cn);
            string res = "";
            if (sSQL.Equals(""))
            {
                return "";
            }
            cn.Open();
            try
            {
                // The cast needs the first column of the first row to be an int; an empty result
                // or another type throws, the message is returned and iRet keeps its old value.
                iRet = (int)cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                res = ex.Message;
            }
            finally
            {
                cn.Close();
            }
            return res;
        }
        
        public string ExecuteNonQuery(string sSQL, ref int iRet)
        {
            return ExecuteNonQuery(sSQL, ref iRet, new SqlParameter[0]);
        }

        public string ExecuteNonQuery(string sSQL, ref int iRet, params SqlParameter[] parameters)
        {
            string ret = testCon();
            if (ret != "")
                return ret;

            SqlConnection cn = new SqlConnection(conStr);
            SqlCommand cmd = new SqlCommand(sSQL, cn);
            if (parameters != null)
                cmd.Parameters.AddRange(parameters);
            string res = "";
            if (sSQL.Equals(""))
            {
                return "";
            }
            cn.Open();
            try
            {
                // iRet receives the number of rows affected.
                iRet = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                res = ex.Message;
            }
            finally
            {
                cn.Close();
            }
            return res;
        }

        public string ExecuteNonQuery(string sSQL, ref int iRet, Byte[] photo)///执行带图片的sql语句
        {
            string ret = testCon();
            if (ret != "")
                return ret;
            SqlConnection cn = new SqlConnection(conStr);
            SqlCommand cmd = new SqlCommand(sSQL, cn);
            // The statement must reference @photo; the bytes are sent as an image-typed parameter.
            cmd.Parameters.Add("@photo", SqlDbType.Image).Value = photo;
            string res = "";
            if (sSQL.Equals(""))
            {
                return "";
            }
            cn.Open();
            try
            {
                iRet = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                res = ex.Message;
            }
            finally
            {
                cn.Close();
            }
            return res;
        }

        public string ExecuteReader(string sSQL, ref SqlDataReader sdr, ref SqlConnection cn)
        {
            string ret = testCon();
            if (ret != "")
                return ret;

            // cn is replaced with a new connection that stays open on success; the caller owns it
            // and must close both the reader and the connection when done.
            cn = new SqlConnection(conStr);

            SqlCommand cmd = new SqlCommand(sSQL, cn);
            string res = "";
            if (sSQL.Equals(""))
            {
                return "";
            }
            try
            {
                cn.Open();
                // If ExecuteReader fails after Open, the connection is still open and is still
                // handed back through cn.
                sdr = cmd.ExecuteReader();
            }
            catch (Exception ex)
            {
                res = ex.Message;
            }
            return res;
        }
    }
}
