namespace PelteDex.Shared
{
    /// <summary>
    /// The account and server used to send e-mail.
    /// </summary>
    public class EmailParameters
    {
        public EmailProviders Provider { get; set; }

        public string Address { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public bool UseAuth { get; set; }

        public bool UseSSL { get; set; }
    }
}
