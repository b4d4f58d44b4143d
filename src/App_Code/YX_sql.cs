/*
 * Holds one SqlConnection built from the YX_Conn connection string and runs SQL text on it. Open
 * must be called before any query, and a returned reader needs the connection kept open until it
 * has been read.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;

namespace DrabeTra
{
    /// <summary>
    /// 数据库连接与读取（连接字符串取自 web.config 的 YX_Conn）
    /// </summary>
    public class YX_sql
    {
        /// <summary>
        /// A missing YX_Conn entry throws when the object is created.
        /// </summary>
        public SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["YX_Conn"].ConnectionString);

        public void Open()
        {
            con.Open();
        }

        public void Close()
        {
            con.Close();
        }

        /// <summary>
        /// 按编号读取一行
        /// </summary>
        public SqlDataReader Re_dr(int id, string table)
        {
            // Id 5 and table News give: select * from News where YX_ID=5.
            return Re_dr("select * from " + table + " where YX_ID=" + id);
        }

        public SqlDataReader Re_dr(string sql)
        {
            return new SqlCommand(sql, con).ExecuteReader();
        }

        /// <summary>
        /// 执行不返回行的语句
        /// </summary>
        public void YX_ExecSql(string sql)
        {
            new SqlCommand(sql, con).ExecuteNonQuery();
        }
    }
}
