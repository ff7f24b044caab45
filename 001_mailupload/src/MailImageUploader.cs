using System;

namespace mailupload
{
	public class MailImageUploader
	{
		[STAThread]
		static void Main(string[] args)
		{
			//connect to pop3 to check mails
			devBiz.Net.Mail.POP3 pop=new devBiz.Net.Mail.POP3();
		
			//variables to be used
			string filepath="c:\\mailupload\\";
			string filetype;
			string targetfile;
			string tarfilename;
			string tarfilepath;
			string emailAddress;
			string GridName;
			string colName;
			string altText;
			string SenderUserName="";
			string gridDefUID;
			string rowType="row";
			string colType="col";
			string BodyText;
			string picUID;
			string colUID;
			int i;
			int k;
			int flag;//this flag is used to check whether message is sent from valid source i.e., mobile number
			pop.Host="mail.university.example";
			pop.Username="mailuser";
			pop.Password="<password>";
			 System.Data.Odbc.OdbcConnection oConn = new System.Data.Odbc.OdbcConnection("DSN=cpsc663;UID=dbuser;Pwd=<password>");
			 System.Data.Odbc.OdbcDataAdapter oDCmd, oDCmd2, oDCmd3;
			 System.Data.Odbc.OdbcCommand oCmd;
			 System.Data.DataSet ds=new System.Data.DataSet();
			if(pop.Connect())
			{
				Console.WriteLine(pop.NumberOfMessages);
				foreach(devBiz.Net.Mail.MailMessage msg in pop)
				{
					//splitting mobileNo@domain to get mobile number
					emailAddress=msg.From.EMail;
					string[] tokens=emailAddress.Split('@');
					emailAddress=tokens[0];
					//checks whether message is sent from mobile or not by checking the first 10 characters of email address
					char[] phone;
					phone=emailAddress.ToCharArray();
					flag=0;
					// The loop leaves i at 10 only when the first ten characters are all digits.
					// "5551234567x" gives 10, "555abc" stops at 3, and a nine-digit local part
					// ends at 9, so only ten or more leading digits count as a mobile sender.
					for(i=0;i<10&&i<phone.Length;i++)
					{
						if(phone[i]>='0'&&phone[i]<='9')
						{
							continue;
						}
						else
						{
							break;
						}
					}
					if(i<10)
						flag=0;
					else
						flag=1;

					//Splitting the subject
					//the subject will contain grid name, column name and the alt text of the message
					string tempSub=msg.Subject.ToString();
					string[] temp;
					// The subject is "grid,column,alt text". Text after a third comma is dropped,
					// so "ART,SKETCH,my dog, asleep" stores "my dog".
					temp=tempSub.Split(',');
					// Fewer than three parts skips the message before it is downloaded.
					if(temp.Length<3)
						continue;
					GridName=temp[0].ToUpper();
					colName=temp[1].ToUpper();
					altText=temp[2];
				
					msg.DownloadMessage();
				
					BodyText=msg.PlainMessage.Body;
					int ind;
					// The body is cut at the first run of ten dashes and the rest is discarded. A
					// body without one is kept whole.
					ind=BodyText.IndexOf("----------");
					string lst = BodyText;
					if(ind != -1)
						lst = BodyText.Substring(0,ind);
					
					BodyText=lst.Trim();
				
					Console.WriteLine("  "+msg.From);
					//get the grid id by using grid name
					oDCmd=new System.Data.Odbc.OdbcDataAdapter("select UniqueID from MessageGridInfo where GridName = ?",oConn);
					oDCmd.SelectCommand.Parameters.AddWithValue("@GridName", GridName);
					oConn.Open();
					// Reset clears the previous query's tables so that the named table holds only
					// this query's rows.
					ds.Reset();
					oDCmd.Fill(ds, "MessageGridInfo");
					System.Data.DataTable myTable = ds.Tables["MessageGridInfo"];
					if(myTable.Rows.Count==0)
					{
						oConn.Close();
						continue;
					}
					// Only the first grid with this name is used.
					System.Data.DataRow myRow = myTable.Rows[0];
					gridDefUID = myRow["UniqueID"].ToString();
					oConn.Close();
					//get the user name by using the mobile number
					if(flag==1)
					{
						oDCmd2=new System.Data.Odbc.OdbcDataAdapter("select UserName from MessageGridUsers where CellNumber = ?",oConn);
						oDCmd2.SelectCommand.Parameters.AddWithValue("@CellNumber", emailAddress);
						oConn.Open();
						ds.Reset();
						oDCmd2.Fill(ds, "MessageGridUsers");
						System.Data.DataTable myTable2 = ds.Tables["MessageGridUsers"];
						if(myTable2.Rows.Count==0)
						{
							oConn.Close();
							continue;
						}
						System.Data.DataRow myRow2 = myTable2.Rows[0];
						SenderUserName = myRow2["UserName"].ToString();
						oConn.Close();
					}
					else
						continue;
					//to check whether the sender have the permissions or not
					oDCmd=new System.Data.Odbc.OdbcDataAdapter("select gridID from MessageGridPermissions where userid = ?",oConn);
					oDCmd.SelectCommand.Parameters.AddWithValue("@userid", SenderUserName);
					oConn.Open();
					ds.Reset();
					oDCmd.Fill(ds, "MessageGridPermissions");
					System.Data.DataTable myTable1 = ds.Tables["MessageGridPermissions"];
					k=0;
					// The sender passes if any of their permission rows matches the grid's id.
					foreach(System.Data.DataRow myRow1 in myTable1.Rows)
					{
						if(gridDefUID.Equals(myRow1["gridID"].ToString()))
							k=1;
					}

					oConn.Close();
					if(k==1)
						foreach(devBiz.Net.Mail.Attachment attachment in msg.Attachments){
						//save the attachment to a file
							Console.WriteLine("  "+msg.POP3MessageIndex+attachment.ContentType);
							filetype=attachment.ContentType;
							//checks whether the attachment is having correct format
							if(filetype.IndexOf("jpeg",0,filetype.Length)!=-1 || filetype.IndexOf("jpg",0,filetype.Length)!=-1 || filetype.IndexOf("gif",0,filetype.Length)!=-1 || filetype.IndexOf("wbmp",0,filetype.Length)!=-1)
							{
					
								//saving images to designated folders
								tarfilename  = msg.POP3MessageIndex +"."+ System.IO.Path.GetFileName(attachment.ProposedFilename);
								targetfile=filepath+ "\\DeskImage\\"+ tarfilename;
								attachment.SaveToFile(targetfile);
					
								tarfilepath = filepath +"\\WapImage\\" + tarfilename;
								//Creating duplicate pictures for pocket pc
								System.Drawing.Image img = System.Drawing.Image.FromFile(targetfile);
								System.Drawing.Image.GetThumbnailImageAbort callb = new System.Drawing.Image.GetThumbnailImageAbort(ThumbnailCallback);
								// This always produces 105x105, whatever the source's aspect
								// ratio.
								System.Drawing.Image thumb = img.GetThumbnailImage(105,105,callb,new System.IntPtr());
								thumb.Save(tarfilepath,System.Drawing.Imaging.ImageFormat.Jpeg);
								// Disposing img releases the open handle on targetfile.
								thumb.Dispose();
								img.Dispose();

						
								//using grid definitions..grid id, sender as row and column name
								//get row id
								oDCmd2=new System.Data.Odbc.OdbcDataAdapter("select UniqueID from MessageGridDefs where GridName = ? and RowOrColumn = ? and RowColName = ?",oConn);
								// The GridName column is matched against the grid's UniqueID, not
								// its name.
								oDCmd2.SelectCommand.Parameters.AddWithValue("@GridName", gridDefUID);
								oDCmd2.SelectCommand.Parameters.AddWithValue("@RowOrColumn", rowType);
								oDCmd2.SelectCommand.Parameters.AddWithValue("@RowColName", SenderUserName);
								oConn.Open();
								ds.Reset();
								oDCmd2.Fill(ds, "MessageGridDefs");
								System.Data.DataTable myTable5 = ds.Tables["MessageGridDefs"];
								// A row definition named after the sender must already exist,
								// because Rows[0] needs at least one match.
								System.Data.DataRow myRow5 = myTable5.Rows[0];
								picUID = myRow5["UniqueID"].ToString();
								oConn.Close();
						
								//get column id
								oDCmd3=new System.Data.Odbc.OdbcDataAdapter("select UniqueID from MessageGridDefs where GridName = ? and RowOrColumn = ? and RowColName = ?",oConn);
								oDCmd3.SelectCommand.Parameters.AddWithValue("@GridName", gridDefUID);
								oDCmd3.SelectCommand.Parameters.AddWithValue("@RowOrColumn", colType);
								oDCmd3.SelectCommand.Parameters.AddWithValue("@RowColName", colName);
								oConn.Open();
								ds.Reset();
								oDCmd3.Fill(ds, "MessageGridDefs");
								System.Data.DataTable myTable7 = ds.Tables["MessageGridDefs"];
								// A column definition with the upper-cased column name must
								// already exist for this grid.
								System.Data.DataRow myRow7 = myTable7.Rows[0];
								colUID = myRow7["UniqueID"].ToString();
								oConn.Close();
						
								//uploading to db
								oCmd = new System.Data.Odbc.OdbcCommand("INSERT into MessageGridData (AltText,PictureLink,PosterUID,GridName,RowName,ColName,BodyText,PostDate) VALUES(?,?,?,?,?,?,?,?)" ,oConn);
								oCmd.Parameters.AddWithValue("@AltText", altText);
								oCmd.Parameters.AddWithValue("@PictureLink", tarfilepath);
								oCmd.Parameters.AddWithValue("@PosterUID", SenderUserName);
								oCmd.Parameters.AddWithValue("@GridName", gridDefUID);
								oCmd.Parameters.AddWithValue("@RowName", picUID);
								oCmd.Parameters.AddWithValue("@ColName", colUID);
								oCmd.Parameters.AddWithValue("@BodyText", BodyText);
								// The date is stored as text in the local time and culture format.
								oCmd.Parameters.AddWithValue("@PostDate", DateTime.Now.ToString());
						
								oConn.Open();
						
								oCmd.ExecuteNonQuery();
								oConn.Close();
					
							}
						}

					else
					{
						//if the sender don't have the permissions, he will recieve an email stating that he don't have permissions
						System.Web.Mail.MailMessage m=new System.Web.Mail.MailMessage();
						m.From="mailuser@university.example";
						// The reply goes to the registered user name at the university domain, not
						// to the phone address.
						m.To=SenderUserName + "@university.example";
						m.Subject="Permission Error";
						m.Body="You are not registered to grid - " + GridName;
						System.Web.Mail.SmtpMail.SmtpServer="mail.university.example";
						System.Web.Mail.SmtpMail.Send(m);
					}
				}
				Console.WriteLine(" Successfuly connected.");
			}
			else
				Console.WriteLine("Error: " + pop.LastError);
			pop.Disconnect();
		}//main
		public static bool ThumbnailCallback()
		{
			return (true);
		}
	}//class
}
