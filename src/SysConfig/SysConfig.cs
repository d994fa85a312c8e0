/*
 * Exposes the VirtualDirectory app setting and builds the current web request's root address
 * (scheme, host, any port, trailing slash) from the ASP.NET HTTP context.
 */
using System;
using System.Configuration;

namespace SysConfig
{
	public class SysConfig
	{
		public SysConfig()
		{
		}

		private static string _Virtual = System.Configuration.ConfigurationSettings.AppSettings["VirtualDirectory"];
		
		public static string Virtual
		{
			get
			{
				return _Virtual;
			}
		}

		public static string GetURL()
		{
			string Url = "";
			try
			{
				Url = System.Web.HttpContext.Current.Request.Url.ToString();
				if(Url.Contains("://")) Url = Url.Substring(Url.IndexOf("://") + "://".Length);
				Url = Url.Substring(0, Url.IndexOf("/"));
				Url = System.Web.HttpContext.Current.Request.Url.Scheme + "://" + Url + "/";
			}
			catch(Exception ex)
			{ throw ex; }
			return Url;
		}
	}
}
