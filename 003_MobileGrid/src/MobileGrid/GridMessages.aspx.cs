 /*
  * Answers client requests with one delimited string, chosen by the menu request parameter. For a
  * grid name it returns the grid's permitted user ids and column names. For a user, column and
  * grid it finds that cell's row and column ids and returns the message bodies stored there. An
  * unknown menu value writes nothing.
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

	public class GridMessages : System.Web.UI.Page
	{
		OdbcDataAdapter dbAdapter;

		private void Page_Load(object sender, System.EventArgs e)
		{
			string menu = Request.Params["menu"];
			string username = Request.Params["username"];

			switch(menu)
			{
				case "getGridColUsr":		// To provide the users and the columns of a grid
				{
					string gridNameForColRow = Request.Params["gridname"];

					// Permissions and definitions store the grid's UniqueID rather than its name,
					// so each query resolves the name through MessageGridInfo in a subquery.
					dbAdapter = new OdbcDataAdapter("select userid from " + Global.dbDomain + ".MessageGridPermissions where gridID " + 
													"IN ( select UniqueID from " + Global.dbDomain + ".MessageGridInfo where GridName = ?)", Global.dbConn);
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(gridNameForColRow));
					DataSet welcomeScreen = new DataSet();
					dbAdapter.Fill(welcomeScreen, Global.dbDomain + ".MessageGridPermissions");

					dbAdapter = new OdbcDataAdapter("select RowColName from " + Global.dbDomain + ".MessageGridDefs where RowOrColumn = 'col' and " + 
													"GridName IN ( select UniqueID from " + Global.dbDomain + ".MessageGridInfo where GridName = ?)", Global.dbConn);
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(gridNameForColRow));
					DataSet getColumns = new DataSet();
					dbAdapter.Fill(getColumns, Global.dbDomain + ".MessageGridDefs");

					DataTable gridUsr = welcomeScreen.Tables[Global.dbDomain + ".MessageGridPermissions"];
					DataTable colSentId = getColumns.Tables[Global.dbDomain + ".MessageGridDefs"];

					bool modifier = false;

					string colSent = "";

					// modifier records whether the first value has been written, so commas go only
					// between values; e.g. users ann and bob with columns Math and Art give
					// "ann,bob;Math,Art".
					foreach(DataRow row in gridUsr.Rows)
						if(!modifier)
						{
							colSent = row["userid"].ToString();
							modifier = true;
						}
						else
							colSent = colSent + "," + row["userid"].ToString();

					// The semicolon is always written, so a grid with no users yields ";Math,Art"
					// and the client can still split users from columns.
					colSent = colSent + ";";

					modifier = false;

					foreach(DataRow row in colSentId.Rows)
						if(!modifier)
						{
							colSent = colSent + row["RowColName"].ToString();
							modifier = true;
						}
						else
							colSent = colSent + "," + row["RowColName"].ToString();
					
					Response.Write(colSent);
					break;
				}

				case "getMessages":		// To provide the messages of a grid cell
				{
					string gridName = Request.Params["gridname"];
					string colName = Request.Params["colname"];

					// One query finds both halves of the cell: the row definition whose name
					// equals the username and the column definition named colname, each limited to
					// grids called gridname.
					dbAdapter = new OdbcDataAdapter("select UniqueID, RowOrColumn, GridName from " + Global.dbDomain + ".MessageGridDefs where " +
													"( RowColName = ? or RowColName = ?) and " + 
													"(GridName IN ( select UniqueID from " + Global.dbDomain + ".MessageGridInfo where GridName = ?) )", Global.dbConn);
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(username));
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(colName));
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(gridName));
					DataSet welcomeScreen = new DataSet();
					dbAdapter.Fill(welcomeScreen, Global.dbDomain + ".MessageGridDefs");

					DataTable rowColSentId = welcomeScreen.Tables[Global.dbDomain + ".MessageGridDefs"];

					string whereClause1 = "RowOrColumn = 'row'";
					string whereClause2 = "RowOrColumn = 'col'";

					DataRow[] rowRows = rowColSentId.Select(whereClause1);
					DataRow[] colRows = rowColSentId.Select(whereClause2);
					// Without both a row and a column there is no cell, so the response stays
					// empty.
					if(rowRows.Length == 0 || colRows.Length == 0)
						break;

					string rowSent = rowRows[0]["UniqueId"].ToString();
					string colSent = colRows[0]["UniqueId"].ToString();

					// The grid id comes from the first matched definition, which the subquery ties
					// to a grid with the requested name.
					string gridSent = rowColSentId.Rows[0]["GridName"].ToString();


					// MessageGridData keys a cell by the grid, row and column UniqueIDs found
					// above.
					dbAdapter = new OdbcDataAdapter("select BodyText from " + Global.dbDomain + ".MessageGridData where GridName = ? " + 
													"and RowName = ? and ColName = ?", Global.dbConn);
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(gridSent));
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(rowSent));
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(colSent));
					DataSet sndMsg = new DataSet();
					dbAdapter.Fill(sndMsg, Global.dbDomain + ".MessageGridData");

					DataTable firstLevelMsg = sndMsg.Tables[Global.dbDomain + ".MessageGridData"];

					string snd ="";
					bool modifier = false;

					// Bodies are joined by "|" with no trailing separator; messages "hi" and "bye"
					// give "hi|bye", and no messages give an empty response.
					foreach(DataRow row in firstLevelMsg.Rows)
						if(!modifier)
						{
							snd = row["BodyText"].ToString();
							modifier = true;
						}
						else
							snd = snd + "|" + row["BodyText"].ToString();

					Response.Write(snd);
					break;
				}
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
