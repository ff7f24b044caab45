// Stand-in for devBiz.Net.Mail, a commercial POP3 component that no registry serves.
// Only the members that 001_mailupload calls, handing the work on to MailKit.
namespace devBiz.Net.Mail
{
	using System;
	using System.Collections;
	using System.IO;
	using MailKit.Net.Pop3;
	using MailKit.Security;
	using MimeKit;

	public class POP3 : IEnumerable
	{
		private Pop3Client client = new Pop3Client();
		public string Host, Username, Password, LastError;

		public bool Connect()
		{
			try
			{
				client.Connect(Host, 110, SecureSocketOptions.None);
				client.Authenticate(Username, Password);
				return true;
			}
			catch(Exception e)
			{
				LastError = e.Message;
				return false;
			}
		}

		public int NumberOfMessages { get { return client.Count; } }

		public IEnumerator GetEnumerator()
		{
			for(int i = 0; i < client.Count; i++)
				yield return new MailMessage(client, i);
		}

		public void Disconnect()
		{
			if(client.IsConnected)
				client.Disconnect(true);
		}
	}

	public class MailMessage
	{
		private Pop3Client client;
		private int index;
		public Address From;
		public string Subject;
		public MessageText PlainMessage;
		public ArrayList Attachments = new ArrayList();

		internal MailMessage(Pop3Client client, int index)
		{
			this.client = client;
			this.index = index;
			HeaderList headers = client.GetMessageHeaders(index);
			From = new Address((MailboxAddress)InternetAddressList.Parse(headers[HeaderId.From])[0]);
			Subject = headers[HeaderId.Subject];
		}

		public int POP3MessageIndex { get { return index + 1; } }

		public void DownloadMessage()
		{
			MimeMessage message = client.GetMessage(index);
			PlainMessage = new MessageText(message.TextBody);
			foreach(MimeEntity part in message.Attachments)
				if(part is MimePart)
					Attachments.Add(new Attachment((MimePart)part));
		}
	}

	public class Address
	{
		public string Name, EMail;

		internal Address(MailboxAddress mailbox)
		{
			Name = mailbox.Name;
			EMail = mailbox.Address;
		}

		public override string ToString()
		{
			return String.IsNullOrEmpty(Name) ? EMail : Name + " <" + EMail + ">";
		}
	}

	public class MessageText
	{
		public string Body;

		internal MessageText(string body)
		{
			Body = body == null ? "" : body;
		}
	}

	public class Attachment
	{
		private MimePart part;

		internal Attachment(MimePart part)
		{
			this.part = part;
		}

		public string ContentType { get { return part.ContentType.MimeType; } }

		public string ProposedFilename { get { return part.FileName; } }

		public void SaveToFile(string path)
		{
			using(FileStream file = File.Create(path))
				part.Content.DecodeTo(file);
		}
	}
}
