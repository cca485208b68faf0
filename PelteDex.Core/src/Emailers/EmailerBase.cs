/*
 * Builds recipe emails as HTML and sends them over SMTP. GenericMailer's SendMessage sets Subject,
 * Message and Recipients, then passes a configured SmtpClient to SendMailMessage. SendMailMessage
 * wraps HtmlMessage and the current Recipe into a page through GetHtmlBody. Message converts
 * between plain-text lines and the paragraph markup held in HtmlMessage. GetInstance chooses the
 * concrete mailer from the provider in EmailParameters.
 */
namespace PelteDex.Core.Emailers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Mail;
    using System.Text;
    using Galrador;
    using PelteDex.Shared;

    public abstract class EmailerBase
    {
        public abstract void SendMessage(string subject, string message, IEnumerable<string> to);

        public string UserName { get; set; }

        public string Password { get; set; }

        public string EmailAddress { get; set; }


        public string Subject { get; set; }

        public string Message
        {
            get
            {
                // Undoes the setter's markup: it drops CRLFs and opening <p> tags, turns each
                // closing </p> into a CRLF, and then HTML-decodes the result.
                string msg = HtmlMessage.Replace("\r\n", string.Empty).Replace("<p>", string.Empty).Replace("</p>", "\r\n");
                return HtmlUtils.HtmlDecode(msg);
            }
            set
            {
                // Blank lines disappear because of RemoveEmptyEntries. For example, "a\r\n\r\nb"
                // becomes ["a","b"] and then "<p>a</p>\n<p>b</p>". Input with no lines gives an
                // empty HtmlMessage.
                var msg = value.Split(new[] {"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries);
                HtmlMessage = msg.Length == 0 ? string.Empty : "<p>" + msg.Aggregate((theLines, line) => theLines + string.Format("</p>\n<p>{0}", line)) + "</p>";
            }
        }

        public string HtmlMessage { get; set; }

        public IEnumerable<string> Recipients { get; set; }

        public IRecipe Recipe { get; set; }

        protected EmailerBase(string emailAddress, string username, string password)
        {
            UserName = username;
            Password = password;
            EmailAddress = emailAddress;

            // Starts with an empty list so the loop in SendMailMessage has something to enumerate
            // before any recipients are assigned.
            Recipients = new string[] { };
        }

        /// <summary>
        /// Recipe must be set before this runs, because GetHtmlBody reads its fields. The same HTML
        /// is used as the Body and is also attached as a UTF-8 text/html alternate view.
        /// </summary>
        protected void SendMailMessage(SmtpClient client)
        {
            var email = new MailMessage();
            email.From = new MailAddress(EmailAddress);
            foreach (string to in Recipients)
            {
                email.To.Add(to);
            }
            email.Subject = Subject;
            var htmlBody = GetHtmlBody();
            email.Body = htmlBody;

            var avHtml = AlternateView.CreateAlternateViewFromString(htmlBody, Encoding.UTF8, "text/html");
            email.AlternateViews.Add(avHtml);
            client.Send(email);
        }

        public string GetHtmlBody()
        {
            return GetHtmlBody(HtmlMessage,Recipe);
        }

        /// <summary>
        /// Page order is banner link, recipe name as h1, the message, description with an optional
        /// " - by" author credit, the ingredient list, the directions, and the footer.
        /// </summary>
        public static string GetHtmlBody(string htmlMessage, IRecipe recipe)
        {
            var sb = new StringBuilder(@"<html><body style=""font-family:verdana, helvetica, sans-serif""><a href=""http://mealplanner.example/""><img border=""0"" style=""border:0; margin:0 0 10px 0;""src=""http://mealplanner.example/images/readme_banner.png""/></a><br/>")
                .AppendFormat(@"<h1>{0}</h1>{1}", recipe.Name, htmlMessage);
            sb.AppendFormat(@"<p>{0}{1}</p>", recipe.Description, string.IsNullOrWhiteSpace(recipe.Author) ? string.Empty : @" - by <strong>" + recipe.Author + "</strong>");
            // The Aggregate is seeded with "<ul>" and adds one <li> line per ingredient using its
            // string form. The final selector closes the list, so an empty recipe yields
            // "<ul></ul>".
            sb.Append(@"<h2>Ingredients</h2>")
                .Append(recipe.Ingredients.Aggregate(new StringBuilder("<ul>"),
                                                     (builder, ing) => builder.AppendLine(string.Format("<li>{0}</li>", ing)),
                                                     builder => builder.Append("</ul>").ToString()));
            string directions = recipe.Directions.Replace("\r\n", string.Empty).Replace("<p>", string.Empty).Replace("</p>", "\r\n"); // get rid of stray <p> tags which are inside the directions
            sb.Append(@"<h2>Directions</h2>")
                .Append(directions);
            sb.Append(@"<p><small>Created by <a href=""http://mealplanner.example/"">PelteDex</a>");
            return sb.ToString();
        }

		/// <summary>
		/// A provider not matched by any case leaves the result null.
		/// </summary>
		public static EmailerBase GetInstance(EmailParameters emailParameters)
		 {
			 EmailerBase emailer=null;
			 switch(emailParameters.Provider)
			 {
				 case EmailProviders.Yahoo:
					 emailer =  new YahooMailer(emailParameters);
					 break;
				 case EmailProviders.Google:
					 emailer = new GMailer(emailParameters);
					 break;
				 case EmailProviders.Generic:
					 emailer = new GenericMailer(emailParameters);
					 break;
			 }
			 return emailer;
		 }
    }
}
