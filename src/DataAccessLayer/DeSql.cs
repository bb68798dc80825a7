/*
 * Reversible text encoding: leachSql rewrites quotes, semicolons, comment dashes, ampersands and
 * several SQL keywords into ampersand-delimited tokens, and deleachSql turns those tokens back.
 * DbConnection.GetDataSet applies the reverse to every string column it reads.
 */
using System;
using System.Data.SqlClient;

namespace DataAccessLayer
{
    public class DeSql
    {
        public DeSql()
        { }
        /// <summary>
        /// 替换char型数据中危险SQL字符的方法
        /// </summary>
        /// <param name="sql">char数据类型字符串</param>
        public static string leachSql(ref string sql)
        {
            // A null input is left null and the literal "ERROR" is returned; otherwise the return
            // value equals the rewritten ref argument.
            if (sql == null)
            {
                return "ERROR";
            }
            else
            {
                // Ampersands are encoded first so the ampersands inside later tokens are not
                // encoded again; replacements are case-sensitive, so "DROP" stays as is. Example:
                // "it's" becomes "it&singlequote&s".
                sql = sql.Replace("&", ",&one&&,");
                sql = sql.Replace("'", "&singlequote&");
                sql = sql.Replace(";", "&semicolon&");
                sql = sql.Replace("--", "&two-&");
                sql = sql.Replace("drop", "&pord&");
                sql = sql.Replace("delete", "&eteled&");
                sql = sql.Replace("insert", "&tresni&");
                sql = sql.Replace("select", "&tcelet&");
                sql = sql.Replace("xp_cmdshell", "&llehsdmc_px&");
                sql = sql.Replace("exec", "&cexe&");
                return sql;
            }
        }
        public static string deleachSql(ref string sql)
        {
            if (sql == null)
            {
                return "ERROR";
            }
            else
            {
                // The ampersand token is decoded first, then each keyword token, mirroring the
                // encoding list one for one.
                sql = sql.Replace(",&one&&,", "&");
                sql = sql.Replace("&singlequote&", "'");
                sql = sql.Replace("&semicolon&", ";");
                sql = sql.Replace("&two-&", "--");
                sql = sql.Replace("&pord&", "drop");
                sql = sql.Replace("&eteled&", "delete");
                sql = sql.Replace("&tresni&", "insert");
                sql = sql.Replace("&tcelet&", "select");
                sql = sql.Replace("&llehsdmc_px&", "xp_cmdshell");
                sql = sql.Replace("&cexe&", "exec");
                return sql;
            }
        }
    }
}
