 /*
  * Sends one plain-text email through a fixed SMTP host. It goes to the sender when self is set
  * and to every non-null, non-empty recipient, joined by semicolons.
  */
 namespace Messaging
{
	using System.Web.Mail;

	public class PhoneMail
	{
		public PhoneMail()
		{
		}

		public void sendMail(string sender, string[] recipients, string subject, string body, bool self)
		{
			MailMessage mail = new MailMessage();

			mail.From = sender;
			
			if(self)
				mail.To = sender + ";";

			for(int jj = 0; jj < recipients.Length; jj++)
				if(recipients[jj] != null && recipients[jj].Length > 0)
					mail.To += recipients[jj] + ";";

			mail.BodyFormat = MailFormat.Text;

			mail.Subject = subject;
			mail.Body = body;
			SmtpMail.SmtpServer = "mail.campus.example";
			SmtpMail.Send(mail);
		}
	}
}
