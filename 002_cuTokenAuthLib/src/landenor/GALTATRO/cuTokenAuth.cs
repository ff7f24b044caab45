using cuTokenAuthLib.authservice;
using System;
using System.Configuration;
using System.Web;
using System.Web.UI;


namespace landenor.GALTATRO
{
	/// <summary>
	/// Pages inheriting this call checkAuth to require a sign-on token cookie and a session user.
	/// </summary>
	public class cuTokenAuth:Page
	{
		public cuTokenAuth()
		{
			
		}

		public void checkAuth()
		{
			string loginURL="https://login.landenor.edu";
			string cookieDomain=".landenor.edu";
			string authURLCookie="AUTHURL";
			string authTokenCookie="CUTOKENTNG";
			string authReasonCookie="AUTHREASON";

			//Could be set in the .Config file.
			try
			{
				// A missing LoginURL setting throws on Equals and is swallowed, so the default
				// login URL stays; an empty value also keeps the default.
				string configLoginURL=ConfigurationSettings.AppSettings["LoginURL"];
				if(!configLoginURL.Equals(""))
				{
					loginURL=configLoginURL;
				}
			}
			catch
			{}

			bool existsAuthTokenCookie;
			string authTokenCookieValue;
			try
			{
				// Indexing a missing cookie yields null, so reading Value throws and marks the
				// cookie absent.
				authTokenCookieValue=Context.Request.Cookies[authTokenCookie].Value;
				existsAuthTokenCookie=true;
			}
			catch
			{
				authTokenCookieValue="";
				existsAuthTokenCookie=false;
			}

			bool existsAuthUserSession;
			try
			{
				// Throws when the session entry is null or the session is unavailable, which
				// counts as no session user.
				Context.Session["AUTHUSER"].ToString();
				existsAuthUserSession=true;
			}
			catch
			{
				existsAuthUserSession=false;
			}

			

			//Don't have any authorization cookies, so lets redirect to the login
			//server.  Before we redirect though we'll create a cookie that will 
			//have the URL for the page to return to.
			if (!existsAuthTokenCookie)
			{
				HttpCookie cuAuthURLCookie=new HttpCookie(authURLCookie);
				cuAuthURLCookie.Value=Context.Request.Url.ToString();
				cuAuthURLCookie.Domain=cookieDomain;

				HttpCookie errorReasonCookie=new HttpCookie(authReasonCookie);
				errorReasonCookie.Value="Please Login...";
				errorReasonCookie.Domain=cookieDomain;

				Context.Response.Cookies.Add(cuAuthURLCookie);
				Context.Response.Cookies.Add(errorReasonCookie);
				// Redirect ends the response by default; the return below covers the case where it
				// does not.
				Context.Response.Redirect(loginURL);
				
				return;
			}

			//Session user is not null?
			if(existsAuthUserSession)
			{
				//Everything should be fine.
				return;
			}
			
			//Code will get to here if cookies exist, but the session is null. 
			//Possibility the session expired before cookies.
			authRecord rec;
			// Reached only with a token cookie but no session user, so the token is checked again
			// on each new session.
			DCIT auth=new DCIT();
			rec=auth.verifyAuthToken(authTokenCookieValue);
			
			if (rec.ERROR)
			{
				//Error...  redirect to CUAuth server and provide an ERROR message
				HttpCookie cuAuthURLCookie=new HttpCookie(authURLCookie);
				cuAuthURLCookie.Value=Context.Request.Url.ToString();
				cuAuthURLCookie.Domain=cookieDomain;

				HttpCookie errorReasonCookie=new HttpCookie(authReasonCookie);
				errorReasonCookie.Value=rec.ERRORMSG;
				errorReasonCookie.Domain=cookieDomain;

				Context.Response.Cookies.Add(cuAuthURLCookie);
				Context.Response.Cookies.Add(errorReasonCookie);
				Context.Response.Redirect(loginURL);
			}	
			else
			{
				//Record OK, proceed.
				Context.Session["AUTHUSER"]=rec.USERID;
				// Stored as a double number of seconds, as received.
				Context.Session["AUTHAGE"]=rec.AUTHAGE_SECS;
			}
		}
	}
}
