 /*
  * Lists grids and sends mail, chosen by the menu request parameter. getGrids lists the grids a
  * user can see. mailGrid collects a grid's phone addresses and user mail addresses from two
  * stored procedures, and generalMail takes a semicolon-separated list. Both mail cases pass their
  * recipients through sendMail, which filters them before Messaging.PhoneMail sends one message
  * from the user's address in the mail domain.
  */
 namespace MobileGrid
{
	using System;
	using System.Data;
	using System.Data.Odbc;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class GridMail:System.Web.UI.Page
	{
		OdbcDataAdapter dbAdapter;
		private void Page_Load(object sender, System.EventArgs e)
		{
			string menu = Request.Params["menu"];
			string username = Request.Params["username"];

			switch(menu)
			{
				case "getGrids":		// To Provide the list of grids the visitor can see
					dbAdapter = new OdbcDataAdapter("execute " + Global.dbDomain + ".sp_GetGrids ?",Global.dbConn);
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(username));

					DataSet myGrids = new DataSet();
					dbAdapter.Fill(myGrids, Global.dbDomain + ".sp_GetGrids" );

					DataTable myTable = myGrids.Tables[Global.dbDomain + ".sp_GetGrids"];

					string grids = "";

					// Each name is followed by "|", so two grids give "A|B|" and none give an
					// empty response.
					foreach(DataRow row in myTable.Rows)
						grids += row["GridName"].ToString() + "|";
						
					Response.Write(grids);
					break;

				case "mailGrid":		// To mail a grid owner
				{
					/*
					 * Get the cell numbers and the mail ids of the grid's users
					 */

					string gridname = Request.Params["gridname"];
					string subject = Request.Params["subject"];
					string body = Request.Params["body"];

					dbAdapter = new OdbcDataAdapter("execute " + Global.dbDomain + ".sp_GetCellIds ?", Global.dbConn);
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(gridname));
					DataSet myCellIds = new DataSet();
					dbAdapter.Fill(myCellIds, Global.dbDomain + ".sp_GetCellIds");
					DataTable cellIds = myCellIds.Tables[Global.dbDomain + ".sp_GetCellIds"];

					dbAdapter = new OdbcDataAdapter("execute " + Global.dbDomain +".sp_GetMailIds ?", Global.dbConn);
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(gridname));
					DataSet myUserIds = new DataSet();
					dbAdapter.Fill(myUserIds, Global.dbDomain + ".sp_GetMailIds");
					DataTable userIds = myUserIds.Tables[Global.dbDomain + ".sp_GetMailIds"];

					// The array is sized for both result sets, so every cell number and user name
					// gets a slot.
					int countRecepients = cellIds.Rows.Count + userIds.Rows.Count;

					string[] recepients = new string[countRecepients];
					int recCnt = 0;

					// Phone entries become CellNumber@ServiceProvider addresses; users get
					// UserName at the mail domain.
					foreach(DataRow row in cellIds.Rows)
						recepients[recCnt++] = row["CellNumber"].ToString() + "@" + row["ServiceProvider"].ToString();

					foreach(DataRow row in userIds.Rows)
						recepients[recCnt++] = row["UserName"].ToString() + "@" + Global.mailDomain;

					sendMail(username + "@" + Global.mailDomain, recepients, subject, body, false);

					Response.Write("Mail has been sent");
					break;
				}
				
				case "generalMail":		// To Mail your friends
				{
					string turecepients = Request.Params["to"];
					string subject = Request.Params["subject"];
					string body = Request.Params["body"];

					// Empty pieces, such as the one after a trailing ";", stay in the array;
					// sendMail drops them because they contain neither required substring.
					string[] recepients = turecepients.Split(";".ToCharArray());

					sendMail(username + "@" + Global.mailDomain, recepients, subject, body,false);
					Response.Write("Mail has been sent");
					break;
				}

				default:
					Response.Write("No input specified");
					break;
			}
		}

		/// <summary>
		/// Keeps only recipients containing one of two fixed substrings, packed at the front of
		/// submission; the unused slots stay null and PhoneMail.sendMail skips null entries.
		/// </summary>
		private void sendMail(string sender, string[] receps, string sub, string body, bool self)
		{
			Messaging.PhoneMail p = new Messaging.PhoneMail();
			string[] submission = new string[receps.Length];
			int count = 0;
			int subCount = 0;

			// IndexOf with a count equal to the string's length searches the whole address; e.g.
			// of three recipients where only the second matches, submission becomes that address
			// followed by two nulls.
			for(count = 0; count < receps.Length; count++)
				if(receps[count].IndexOf("renvidor", 0, receps[count].Length) != -1 || receps[count].IndexOf("zenladex", 0, receps[count].Length) != -1)
					submission[subCount++] = receps[count];

			p.sendMail(sender, submission, sub, body, self);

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
