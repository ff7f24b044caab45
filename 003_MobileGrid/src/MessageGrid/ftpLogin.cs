 namespace MessageGrid
{
	using System;
	using System.IO;
	using System.Net.Sockets;
	using System.Net;
	using System.Text;


/// <summary>
/// Checks a user's password by logging in to an FTP server. Success means the server accepted USER
/// (and PASS if it was asked for). The connection is closed straight after, because no session is
/// kept.
/// </summary>
public class ftpLogin
{
	private const int BLOCK_SIZE = 512;
	Byte[] buffer = new Byte[BLOCK_SIZE];
	Encoding ASCII = Encoding.ASCII;


	/*
	 * Information from the ftp server after every receive operation
	*/
	private string remoteHost, remotePath, remoteUser,remotePass, mes;
	private int remotePort, bytes;
	private Socket clientSocket;
	private int retValue;
	private bool debug, logined;
	private string reply;


	public ftpLogin(String uName, String uPass, String ctext){
		remoteHost = "ftp.campus.example";
		remotePath = ".";
		// The login name combines the user name, its first letter and the account type, e.g. "ab"
		// and "students" give ".ab.a.students.landenoru". Substring(0,1) throws on an empty user
		// name.
		remoteUser = "." + uName + "." + uName.Substring(0,1) + "." + ctext + ".landenoru";
		remotePass = uPass;
		remotePort = 21;
		debug = false;
		logined = false;
		
	}

	public bool login() {
		clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		IPEndPoint ep = new IPEndPoint(Dns.Resolve(remoteHost).AddressList[0],remotePort);
		try {
			clientSocket.Connect(ep);
		} catch (Exception) {
			/*
			 * If couldn't connect to server 
			 */
			cleanup();
			return false;
		}

		/*
		 * Retrieve Reply
		 */
		readReply();

		/*
		 * Error, close it all
		 */
		if (retValue != 220) {
			close();
			return false;
		}
		/*
		 * If it worked, then we should send our username
		 */
		if (debug) Console.WriteLine("USER " + remoteUser);
		sendCommand("USER " + remoteUser);

		/*
		 * Unknown username, close it down.
		 */
		if (retValue != 331 && retValue != 230 ) {
			cleanup();
			return false;
		}
		// Code 230 after USER means the user is already logged in, so PASS is skipped.
		if (retValue!=230) {
			/*
			 * If username is proper, then we'll send the password
			 */
			if (debug) Console.WriteLine("PASS xxx");
			sendCommand("PASS " + remotePass);
			/*
			 * Bad password, close it all.
			 */
			if (retValue != 230 && retValue != 202) {
				cleanup();
				return false;
			}
		}
		logined = true;
		close();
		return true;
	}

	/*
	 * Reads the reply from the server.
	 */
	private void readReply() {
		mes="";
		reply=readLine();
		// The reply code is the first three characters of the line. Int32.Parse throws if they are
		// not digits.
		retValue=Int32.Parse(reply.Substring(0,3));
	}

	/*
	 * Closing connection cleanly
	 */
	public void close() {
		if (clientSocket!=null) sendCommand("QUIT");
		cleanup();
		Console.WriteLine("Closing...");
	}

	/*
	 * Forcibly closing the connection
	 */
	private void cleanup() {
		if (clientSocket!=null) {
			clientSocket.Close();
			clientSocket=null;
		}
		logined=false;
	}

	/*
	 * Read reply line from server
	 */

	private string readLine() {
		while(true) {
			bytes = clientSocket.Receive(buffer,buffer.Length,0);
			mes+=ASCII.GetString(buffer,0,bytes);
			// A receive that does not fill the 512-byte buffer is taken as the end of the data
			// available for now.
			if (bytes<buffer.Length) {
				break;
			}
		}
		char[] seperator={'\n'};
		string[] mess = mes.Split(seperator);
		// With more than two pieces, the piece before the empty one after the final '\n' is the
		// last complete line.
		if (mess.Length>2) {
			mes=mess[mess.Length-2];
		}else {
			mes=mess[0];
		}
		// The last line of an FTP reply has a space as its fourth character ("230 ok"). A '-'
		// there ("230-...") means more lines follow, so read again. mes keeps the chosen line and
		// the next receive appends to it.
		if (!mes.Substring(3,1).Equals(" ")) { return readLine(); }

		if (debug) {
			for (int k=0;k<mess.Length-1;k++) {
				Console.WriteLine(mess[k]);
			}
		}
		return mes;
	}

	/*
	 * Writes a command to the ftp server
	 */
	private void sendCommand(String command) {
		// FTP commands end with CRLF. Each command waits for its reply, so retValue always belongs
		// to the latest command.
		Byte[] cmdBytes = Encoding.ASCII.GetBytes((command+"\r\n").ToCharArray()); 
		clientSocket.Send(cmdBytes, cmdBytes.Length, 0);
		readReply();
	}

}
}
