using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// The licence order service at Settings.OrderServiceUrl (OrderService.asmx; SOAP 1.1 document/literal,
    /// namespace http://peltedex.example/, SOAPAction "http://peltedex.example/GetLicense"). It always refuses:
    /// GetLicense(username, password) answers GetLicenseResult holding an error element, which the licence
    /// dialogs report; no account exists and no key is ever made.
    /// </summary>
    public class OrderServiceHandler : IHostHandler
    {
        private static readonly XNamespace Ns = "http://peltedex.example/";
        private static readonly XNamespace SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        public bool Handle(HttpListenerContext context)
        {
            string action = (context.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
            if (context.Request.HttpMethod != "POST" || !action.StartsWith(Ns.NamespaceName))
                return false;

            XElement request = XDocument.Parse(StandInServer.ReadBody(context.Request)).Root
                .Element(SoapNs + "Body").Elements().First();
            string message = request.Name.LocalName == "GetLicense"
                ? string.Format("No orders are known for {0}: the user name or password is wrong", (string)request.Element(Ns + "username"))
                : "The order service does not offer " + request.Name.LocalName;

            var envelope = new XElement(SoapNs + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", SoapNs),
                new XElement(SoapNs + "Body",
                    new XElement(Ns + (request.Name.LocalName + "Response"),
                        new XElement(Ns + (request.Name.LocalName + "Result"),
                            new XElement("error", WebUtility.HtmlEncode(message))))));
            StandInServer.Write(context, 200, "text/xml", new XDeclaration("1.0", "utf-8", null) + "\n" + envelope);
            return true;
        }
    }
}
