/*
 * Exercises recipe sharing and e-mail against local endpoints. A recipe is uploaded to the web
 * service on the server started by the ServicesStandIn fixture, and the address it returns is
 * stored through the DAL. The recipe is then found by search and downloaded again. An e-mail is
 * sent to an in-process SMTP listener, and the lines the client sent are checked.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using PelteDex.Core;
using PelteDex.Core.Emailers;
using PelteDex.DAL;
using PelteDex.PelteDexDownload;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    /// <summary>
    /// The share, download and e-mail jobs through the classes under WinShareRecipe,
    /// WinDownloadRecipes and WinEmailPreview.
    /// </summary>
    [Collection("Services")]
    public class RecipeSharingTests
    {
        /// <summary>
        /// Shared by every test of the Services collection: xUnit creates it once and passes the
        /// same instance to each test class's constructor.
        /// </summary>
        private readonly ServicesStandIn standIn;

        public RecipeSharingTests(ServicesStandIn standIn)
        {
            this.standIn = standIn;
        }

        // Share a recipe, find it and download it, as the two windows call the service;
        // the shared recipe keeps the address the service gives (as WinShareRecipe.Upload)
        [Fact]
        public void ASharedRecipeIsFoundAndDownloaded()
        {
            // The service proxy is pointed at the fixture server's base address, so no outside
            // host is contacted.
            var service = new RecipeService { Url = standIn.Server.BaseAddress + "/RecipeService.asmx" };
            var recipe = new ObservableRecipe(new RecipeBase { Name = "Shared pie", Directions = "Bake." });
            recipe.Sections[0].Ingredients.Add(new IngredientBase(recipe.ID, "apples", string.Empty, string.Empty, 3, 0, recipe.Sections[0].SectionID));
            var dal = new SqLiteDal(Path.Combine(ServicesStandIn.NewFolder(), "recipes.db3"));
            dal.CreateDatabase(false);
            dal.AddRecipes(new IRecipe[] { recipe }, null);

            // The recipe goes up as an XML document carrying the sharer name given to ToXElement,
            // with an empty array of images.
            XmlNode put = service.PutRecipe(recipe.ToXElement("Ann").ToXmlDocument(), new byte[0][]);
            // The reply holds one result per uploaded recipe; Single fails the test on any other
            // count.
            var result = XDocument.Parse(put.OuterXml).ToMultipleAddRecipeResults().Single();
            // The returned address is saved through EditRecipe and the page is fetched from the
            // copy read back, so the check proves the Url survives the database round trip.
            recipe.Url = result.Url;
            dal.EditRecipe(recipe);
            string page = new WebClient().DownloadString(dal.GetRecipe(recipe.ID).Url);
            XDocument found = XDocument.Load(new XmlNodeReader(service.FindRecipes("shared", 0, 30)));
            // The match is picked by name from the peltedex/recipes/recipe elements rather than
            // taken as the only hit, and its id element feeds GetRecipe.
            string id = found.Element("peltedex").Element("recipes").Elements("recipe").Single(r => r.Element("name").Value == "Shared pie").Element("id").Value;
            XDocument got = XDocument.Load(new XmlNodeReader(service.GetRecipe(id)));
            ObservableRecipe downloaded = ObservableRecipe.FromXElement(got.Element("recipe"));

            Assert.Equal(AddRecipeResult.ResultStatus.Success, result.Status);
            Assert.True(service.GetRecipeCount() >= 1);
            Assert.Equal("Shared pie", downloaded.Name);
            Assert.Equal("apples", downloaded.Ingredients.Single().Name);
            Assert.Contains("<h1>Shared pie</h1>", page);
        }

        // The e-mail, its message left empty, reaches the SMTP host of the settings, which
        // wants a login (as WinEmailPreview.SendEmail)
        [Fact]
        public void TheEmailReachesTheSmtpHost()
        {
            // Port 0 lets the OS choose a free loopback port; the real one is read back from
            // LocalEndpoint and written into the e-mail settings.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener starts on another task before sending, so it is already waiting to
            // accept when SendMessage connects.
            Task<string> received = Task.Run(() => ReceiveOneMessage(listener));
            var recipe = new RecipeBase { Name = "Soup", Directions = "Boil." };
            var settings = PelteDex.Properties.Settings.Default;
            settings.EmailProvider = "Generic";
            settings.EmailAddress = "cook@example.org";
            settings.EmailUser = "cook";
            settings.EmailPassword = "secret";
            settings.EmailHost = "127.0.0.1";
            settings.EmailPort = port;
            // The settings are all written before GetConfig is called, so its EmailParameters are
            // built after them.
            EmailerBase emailer = EmailerBase.GetInstance(WPFConfiguration.GetConfig().EmailParameters);
            emailer.Recipe = recipe;
            emailer.Message = string.Empty;
            emailer.Subject = "Soup";

            emailer.SendMessage("Soup", string.Empty, new[] { "friend@example.org" });
            // Result waits until the listener's session ends, on QUIT or a closed connection, so
            // the log is complete before the asserts.
            string data = received.Result;
            listener.Stop();

            // The log holds only the client's lines, so AUTH PLAIN here means the client logged
            // in; the listener refuses MAIL with 530 until it sees AUTH.
            Assert.Contains("AUTH PLAIN", data);
            Assert.Contains("RCPT TO:<friend@example.org>", data);
            Assert.Contains("Subject: Soup", data);
        }

        /// <summary>
        /// A minimal SMTP listener that wants a login before the mail: answers one session and gives
        /// back all it was sent.
        /// </summary>
        private static string ReceiveOneMessage(TcpListener listener)
        {
            var log = new StringBuilder();
            using (TcpClient client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 localhost SMTP");
                bool inData = false, loggedIn = false;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    log.AppendLine(line);
                    // Inside DATA every line is message text, logged but not read as a command; a
                    // line holding only a dot ends it, and 250 accepts the message.
                    if (inData)
                    {
                        if (line == ".")
                        {
                            inData = false;
                            writer.WriteLine("250 OK");
                        }
                        continue;
                    }
                    // The first word, upper-cased, is the command, so "ehlo" and "AUTH PLAIN ..."
                    // also match.
                    string verb = line.Split(' ')[0].ToUpperInvariant();
                    if (verb == "EHLO")
                    {
                        // A multi-line reply: "250-" marks a line with more to come, and the last
                        // line advertises AUTH PLAIN so the client logs in.
                        writer.WriteLine("250-localhost");
                        writer.WriteLine("250 AUTH PLAIN");
                    }
                    else if (verb == "AUTH")
                    {
                        // Any AUTH command is accepted; its credentials are not checked.
                        loggedIn = true;
                        writer.WriteLine("235 OK");
                    }
                    else if (verb == "MAIL" && !loggedIn)
                    {
                        // Once logged in, MAIL falls through to the 250 at the end of the chain.
                        writer.WriteLine("530 Authentication required");
                    }
                    else if (verb == "DATA")
                    {
                        inData = true;
                        writer.WriteLine("354 Go ahead");
                    }
                    else if (verb == "QUIT")
                    {
                        writer.WriteLine("221 Bye");
                        // QUIT ends the session; the loop also ends when the client closes the
                        // connection and ReadLine gives null.
                        break;
                    }
                    else
                    {
                        writer.WriteLine("250 OK");
                    }
                }
            }
            return log.ToString();
        }
    }
}
