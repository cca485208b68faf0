/*
 * Sends mail through a fixed SMTP host and port: the subject, body and recipients are stored on
 * the inherited properties, then a credentialed SmtpClient is handed to the base class's
 * SendMailMessage.
 */
using System.Collections.Generic;
using PelteDex.Shared;
using System.Net.Mail;
using System.Net;

namespace PelteDex.Core.Emailers
{
    public class YahooMailer : EmailerBase
    {
        static readonly string ServerName = "smtp.mail.yahoo.com";
        static readonly int PortNo = 25;

        public YahooMailer(string emailAddress, string username, string password)
            : base(emailAddress, username, password) { }

        public YahooMailer(EmailParameters emailParameters) : base(emailParameters.Address, emailParameters.Username, emailParameters.Password) { }

        public override void SendMessage(string subject, string message, IEnumerable<string> to)
        {
            //Assign the message properties values
            Subject = subject;
            Message = message;
            Recipients = to;

            // The using block disposes the client as soon as SendMailMessage returns or throws.
            // Any send work the base class does must therefore finish within that call.
            using (System.Net.Mail.SmtpClient client =
                new System.Net.Mail.SmtpClient(ServerName, PortNo))
            {
                client.Credentials = new NetworkCredential(UserName, Password);

                SendMailMessage(client);
            }
        }
    }
}
