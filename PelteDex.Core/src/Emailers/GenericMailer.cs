/*
 * Sends mail through any SMTP host and port. These come either from explicit constructor arguments
 * or from EmailParameters, which also set authentication and SSL.
 */
namespace PelteDex.Core.Emailers
{
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Mail;
    using PelteDex.Shared;

    public class GenericMailer : EmailerBase
    {
        private string ServerName { get; set; }
        private int PortNo { get; set; }
        public bool UseAuthentication { get; set; }
        public bool UseSSL { get; set; }

        /// <summary>
        /// This constructor leaves UseAuthentication and UseSSL false until they are set on the
        /// object.
        /// </summary>
        public GenericMailer(string emailAddress, string username, string password, string host, int port)
            : base(emailAddress, username, password)
        {
            ServerName = host;
            PortNo = port;
        }

        public GenericMailer(EmailParameters emailParameters)
            : base(emailParameters.Address, emailParameters.Username, emailParameters.Password)
        {
            ServerName = emailParameters.Host;
            PortNo = emailParameters.Port;
            UseAuthentication = emailParameters.UseAuth;
            UseSSL = emailParameters.UseSSL;
        }

        /// <summary>
        /// The message passes through the base Message setter, which stores it as paragraph HTML. A
        /// new SmtpClient is built for each call and disposed after sending, and credentials are
        /// attached only when UseAuthentication is true.
        /// </summary>
        public override void SendMessage(string subject, string message, IEnumerable<string> to)
        {
            Subject = subject;
            Message = message;
            Recipients = to;
            using (var client = new SmtpClient(ServerName, PortNo))
            {
                if (UseAuthentication)
                {
                    client.Credentials = new NetworkCredential(UserName, Password);
                }
                client.EnableSsl = UseSSL;
				SendMailMessage(client);
            }
        }
    }
}
