/*
 * Db_ds runs a query on a YX_sql connection and returns its rows in a DataSet under the given
 * table name, closing the connection even when the query throws. System_Http writes an
 * alert-and-back script and ends the response when the request has no Referer or its host differs,
 * ignoring case, from the request's host.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace DrabeTra
{
    public class DrabeTra_DB
    {
        /// <summary>
        /// 返回数据集，结果放在名为 table 的表中
        /// </summary>
        public DataSet Db_ds(string sql, string table)
        {
            DataSet ds = new DataSet();
            YX_sql db = new YX_sql();
            db.Open();
            try
            {
                new SqlDataAdapter(sql, db.con).Fill(ds, table);
            }
            finally
            {
                db.Close();
            }
            return ds;
        }

        /// <summary>
        /// 拒绝不是从本站提交的请求
        /// </summary>
        public void System_Http()
        {
            HttpContext cx = HttpContext.Current;
            Uri from = cx.Request.UrlReferrer;
            if (from == null || string.Compare(from.Host, cx.Request.Url.Host, true) != 0)
            {
                cx.Response.Write("<script>alert('禁止从站外提交数据');history.back();</script>");
                cx.Response.End();
            }
        }
    }
}
