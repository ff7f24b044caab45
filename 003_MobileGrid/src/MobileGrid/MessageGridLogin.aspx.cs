 namespace MobileGrid
{
	using System;
	using System.Data.Odbc;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	/// Checks credentials through the FTP login, trying account type "students" first and then
	/// "employee". The client compares the response against the exact text "Success".
	/// </summary>
	public class Login : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			string username = Request.Params["username"];
			string password = Request.Params["password"];

			string accType = "students";

			// Log them in

			MessageGrid.ftpLogin ftp = new MessageGrid.ftpLogin(username, password, accType);

			bool logg = ftp.login();

			if(!logg)
			{
				// Any failure of the first attempt leads to the second one, including a connection
				// error or a rejected password.
				accType = "employee";
				ftp = new MessageGrid.ftpLogin(username, password, accType);		
				logg = ftp.login();
			}

			if(!logg)
				Response.Write("Invalid Credentials: Please try again.");
			else 
			{
				Response.Write("Success");
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
