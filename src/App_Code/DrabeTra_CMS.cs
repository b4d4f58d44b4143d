/*
 * Exposes the site root address, read from app settings each time the property is accessed.
 */
using System;
using System.Configuration;

namespace DrabeTra
{
    public class DrabeTra_CMS
    {
        /// <summary>
        /// 网站根地址（web.config 的 Hope_SitUrl）
        /// </summary>
        public string Hope_SitUrl
        {
            get { return ConfigurationManager.AppSettings["Hope_SitUrl"]; }
        }
    }
}
