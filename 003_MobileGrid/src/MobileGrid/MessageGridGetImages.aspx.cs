 /*
  * Serves image and link data for message grids as delimited text, chosen by the menu request
  * parameter. getGridRowCol lists the user's grids from a stored procedure, each with its column
  * names. getMyImgDet returns the entries of the one cell whose row is named after the user.
  * getAllImgDet returns the entries of every cell in one column. An unknown menu value writes
  * nothing.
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

	public class ImageProc : System.Web.UI.Page
	{
		OdbcDataAdapter dbAdapter;

		private void Page_Load(object sender, System.EventArgs e)
		{
			string menu = Request.Params["menu"];
			string username = Request.Params["username"];

			switch(menu)
			{
				case "getGridRowCol":		// To Provide the list of grids the visitor can see, with their columns
					// The stored procedure's result must carry UniqueID and GridName for each
					// grid, the only columns read below.
					dbAdapter = new OdbcDataAdapter("execute " + Global.dbDomain + ".sp_GetGridRowCol ?", Global.dbConn);
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(username));
					DataSet images = new DataSet();
					dbAdapter.Fill(images, Global.dbDomain + ".sp_GetGridRowCol");

					// Column definitions of every grid are loaded once and then filtered in memory
					// per grid, rather than queried once per grid.
					dbAdapter = new OdbcDataAdapter("select GridName, RowColName from " + Global.dbDomain + ".MessageGridDefs where (RowOrColumn = 'col') order by GridName", Global.dbConn);
					DataSet distinctImages = new DataSet();
					dbAdapter.Fill(distinctImages, Global.dbDomain + ".MessageGridDefs");


					DataTable gridRowCol = images.Tables[Global.dbDomain + ".sp_GetGridRowCol"];
					DataTable getDist = distinctImages.Tables[Global.dbDomain + ".MessageGridDefs"];

					string imgSend = "";
					string whereClause = "";

					// To check if it is the first grid

					bool jump = true;

					foreach(DataRow gridIDRow in gridRowCol.Rows)
					{
						// Definitions hold the grid's UniqueID in their GridName column, so the
						// filter matches on the id while the output shows the name.
						whereClause = "GridName = '" + gridIDRow["UniqueID"].ToString() + "'";

						if(jump)
						{
							// Grids are separated by ";" and a "-" follows each name; e.g. grid
							// Week with columns Mon and Tue, then grid Term with none, gives
							// "Week-Mon,Tue;Term-".
							imgSend = imgSend + gridIDRow["GridName"].ToString() + "-";
							jump = false;
						}
						else
							imgSend =  imgSend + ";" + gridIDRow["GridName"].ToString() + "-";


						DataRow[] currCol = getDist.Select(whereClause);					

						// To check if it is the first image

						bool jumpImg = true;

						// jumpImg restarts for each grid, so commas appear only between that
						// grid's column names.
						foreach(DataRow currentCol in currCol)
							if(jumpImg)
							{
								imgSend += currentCol["RowColName"].ToString();
								jumpImg = false;
							}
							else
								imgSend = imgSend + "," + currentCol["RowColName"].ToString();
					}

					Response.Write(imgSend);
					break;

				case "getMyImgDet":		// Getting images from people what they wanna view
				{
					string gridName = Request.Params["gridname"];
					string colName = Request.Params["colname"];

					// The username is matched as a row name and colname as a column name within
					// grids called gridname, giving one cell's row and column ids.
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
					// If either half of the cell is missing, the response stays empty.
					if(rowRows.Length == 0 || colRows.Length == 0)
						break;

					string rowSent = rowRows[0]["UniqueId"].ToString();
					string colSent = colRows[0]["UniqueId"].ToString();

					string gridSent = rowColSentId.Rows[0]["GridName"].ToString();


					// The grid, row and column ids from the first matching definitions select the
					// stored entries of that single cell.
					dbAdapter = new OdbcDataAdapter("select BodyText, PictureLink, LinkText, AltText from " + Global.dbDomain + ".MessageGridData where GridName = ? " + 
													"and RowName = ? and ColName = ?", Global.dbConn);
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(gridSent));
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(rowSent));
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(colSent));
					DataSet sndMsg = new DataSet();
					dbAdapter.Fill(sndMsg, Global.dbDomain + ".MessageGridData");

					DataTable firstLevelMsg = sndMsg.Tables[Global.dbDomain + ".MessageGridData"];

					string snd ="";
					bool modifier = true;

					// Each entry becomes LinkText,PictureLink,BodyText,AltText and entries are
					// joined by ";"; e.g. two entries give "a,p1,b,t;c,p2,d,u".
					foreach(DataRow row in firstLevelMsg.Rows)
						if(modifier)
						{
							snd = snd + row["LinkText"].ToString() + "," + row["PictureLink"].ToString() + "," + row["BodyText"].ToString() + "," + row["AltText"].ToString();
							modifier = false;
						}
						else
							snd = snd + ";" + row["LinkText"].ToString() + "," + row["PictureLink"].ToString() + "," + row["BodyText"].ToString() + "," + row["AltText"].ToString();

					Response.Write(snd);
					break;
				}

				case "getAllImgDet":		// Gets the image details
				{

					string gridName = Request.Params["gridname"];
					string colName = Request.Params["colname"];

					// The same definition query runs here, though only the column match is used;
					// the username still fills the first parameter.
					dbAdapter = new OdbcDataAdapter("select UniqueID, RowOrColumn, GridName from " + Global.dbDomain + ".MessageGridDefs where " +
													"( RowColName = ? or RowColName = ?) and " + 
													"(GridName IN ( select UniqueID from " + Global.dbDomain + ".MessageGridInfo where GridName = ?) )", Global.dbConn);
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(username));
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(colName));
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(gridName));
					DataSet welcomeScreen = new DataSet();
					dbAdapter.Fill(welcomeScreen, Global.dbDomain + ".MessageGridDefs");

					DataTable rowColSentId = welcomeScreen.Tables[Global.dbDomain + ".MessageGridDefs"];

					string whereClause1 = "RowOrColumn = 'col'";

					DataRow[] colRows = rowColSentId.Select(whereClause1);
					// No row is needed because the whole column is read, so only a missing column
					// ends the request with an empty response.
					if(colRows.Length == 0)
						break;

					string colSent = colRows[0]["UniqueId"].ToString();

					// The grid id comes from the first result row, which may be either the row or
					// the column definition.
					string gridSent = rowColSentId.Rows[0]["GridName"].ToString();

					// Leaving RowName out returns the entries of every row in that column.
					dbAdapter = new OdbcDataAdapter("select BodyText, PictureLink, AltText from " + Global.dbDomain + ".MessageGridData where GridName = ? " + 
													"and ColName = ?", Global.dbConn);
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(gridSent));
					dbAdapter.SelectCommand.Parameters.Add(Global.textParam(colSent));
					DataSet sndMsg = new DataSet();
					dbAdapter.Fill(sndMsg, Global.dbDomain + ".MessageGridData");

					DataTable firstLevelMsg = sndMsg.Tables[Global.dbDomain + ".MessageGridData"];

					string snd ="";
					bool modifier = true;

					// Field order here is AltText,PictureLink,BodyText, unlike getMyImgDet, so
					// clients must parse the two formats differently.
					foreach(DataRow row in firstLevelMsg.Rows)
						if(modifier)
						{
							snd = snd + row["AltText"].ToString() + "," + row["PictureLink"].ToString() + "," + row["BodyText"].ToString();
							modifier = false;
						}
						else
							snd = snd + ";" + row["AltText"].ToString() + "," + row["PictureLink"].ToString() + "," + row["BodyText"].ToString();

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
