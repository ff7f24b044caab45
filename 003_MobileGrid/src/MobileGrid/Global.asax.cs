 /*
  * Sets up per-session state: each new session stores its own unopened ODBC connection, and the
  * static dbConn property reads it back from the current request's session. Also holds the mail
  * domain and the schema prefix that the pages join into addresses and table names.
  */
 namespace MobileGrid
{
	using System;
	using System.Data.Odbc;

	public class Global : System.Web.HttpApplication
	{
		private System.ComponentModel.IContainer components = null;

		public Global()
		{
			InitializeComponent();
		}	
		

		/// <summary>
		/// Works only while an HTTP request with session state is running; the data adapters open
		/// and close the connection themselves when filling.
		/// </summary>
		public static OdbcConnection dbConn
		{
			get { return (OdbcConnection)System.Web.HttpContext.Current.Session["dbConn"]; }
		}
		private string dbDSN = "DSN=cpsc;UID=zenladex;Pwd=DB_PASSWORD_PLACEHOLDER";
		public static string mailDomain = "campus.example";
		public static string dbDomain = "deptdb.zenladex";

		internal static OdbcParameter textParam(string value)
		{
			// A null value is bound as an empty string, so a missing request parameter is sent as
			// an empty value.
			return new OdbcParameter("@p", value == null ? "" : value);
		}

		protected void Application_Start(Object sender, EventArgs e)
		{

		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{
			Session["dbConn"] = new OdbcConnection(dbDSN);
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_Error(Object sender, EventArgs e)
		{

		}

		protected void Session_End(Object sender, EventArgs e)
		{

		}

		protected void Application_End(Object sender, EventArgs e)
		{

		}
			
		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
