/*
 * Sends mail through Gmail's SMTP server on port 587 with SSL, signing in with the base class's
 * username and password.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using PelteDex.Shared;

using Galrador;

namespace PelteDex.Core.Emailers {
	public class GMailer : EmailerBase {
		private static readonly string ServerName = "smtp.gmail.com";
		private static readonly int PortNo = 587;

		public GMailer(string emailAddress, string username, string password)
		: base(emailAddress, username, password)
		{
		}

		public GMailer(EmailParameters emailParameters)
		: base(emailParameters.Address, emailParameters.Username, emailParameters.Password)
		{
		}

		public override void SendMessage(string subject, string message, IEnumerable<string> to)
		{
			// SendMailMessage takes only the client, so the subject, body and recipients are
			// stored on this instance first.
			this.Subject = subject;
			this.Message = message;
			this.Recipients = to;
			// The client is disposed after sending, even when sending throws.
			using (var client = new SmtpClient(ServerName, PortNo)) {
				client.EnableSsl = true;
				client.Credentials = new NetworkCredential(UserName, Password);
				SendMailMessage(client);
			}
		}
	}
}
