/*
 * Static page helpers: one halts the page unless a value is all digits, and the other splits
 * pipe-joined text.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace DrabeTra
{
    public class DrabeTra_fc
    {
        /// <summary>
        /// 参数不是整数时提示并结束页面
        /// </summary>
        public static void Check_num(string s)
        {
            // Null, empty, signed and decimal values fail, so "-5" and "1.0" are rejected.
            if (s == null || !Regex.IsMatch(s, "^[0-9]+$"))
            {
                HttpContext.Current.Response.Write("<script>alert('参数错误');history.back();</script>");
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// 把用 | 连接的图片地址拆开
        /// </summary>
        public static string[] ret_Power(string s)
        {
            // "a|b|" gives three items, the last one empty.
            return s.Split('|');
        }
    }
}
