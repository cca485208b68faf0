/*
 * Stand-in for the outside web hosts PelteDex talks to over HTTP and SOAP (the USDA nutrient database
 * pages, the Snooth and Wine.com wine APIs, the Tesco grocery SOAP service, the external-IP page),
 * which cannot be reached here. One HttpListener bound to 127.0.0.1 on a given port answers each
 * host's requests from the stand-in's own small data (Data/), in the formats the program parses.
 * Each host is one IHostHandler in its own file; every handler in this assembly is found and asked
 * in turn, so a new host is added by adding a handler file. Tests start it in-process with
 * Start(port) / Stop(); Program.Main starts it from the command line. The program reaches it by
 * pointing its service address settings at BaseAddress (README, "Stand-ins").
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// One outside host. Handle answers the request and returns true, or returns false when the request
    /// is not for this host.
    /// </summary>
    public interface IHostHandler
    {
        bool Handle(HttpListenerContext context);
    }

    public class StandInServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<IHostHandler> handlers;
        private Thread thread;

        public int Port { get; private set; }

        /// <summary>
        /// The address the program's service settings point at, such as http://127.0.0.1:8085.
        /// </summary>
        public string BaseAddress
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        private StandInServer(int port)
        {
            Port = port;
            handlers = typeof(StandInServer).Assembly.GetTypes()
                .Where(t => typeof(IHostHandler).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
                .OrderBy(t => t.Name)
                .Select(t => (IHostHandler)Activator.CreateInstance(t))
                .ToList();
        }

        /// <summary>
        /// Starts the server on 127.0.0.1:port; a port of 0 takes a free one.
        /// </summary>
        public static StandInServer Start(int port)
        {
            var server = new StandInServer(port == 0 ? FreePort() : port);
            server.listener.Prefixes.Add(server.BaseAddress + "/");
            server.listener.Start();
            server.thread = new Thread(server.Listen) { IsBackground = true, Name = "StandInServer" };
            server.thread.Start();
            return server;
        }

        public void Stop()
        {
            listener.Stop();
            listener.Close();
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // Stop closes the listener under GetContext
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Dispatch(context));
            }
        }

        private void Dispatch(HttpListenerContext context)
        {
            try
            {
                if (!handlers.Any(h => h.Handle(context)))
                    Write(context, 404, "text/plain", "No stand-in answers " + context.Request.Url);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0}: {1}", context.Request.Url, ex);
                try
                {
                    Write(context, 500, "text/plain", ex.Message);
                }
                catch (Exception)
                {
                    // the response was already under way
                }
            }
        }

        public static void Write(HttpListenerContext context, int status, string contentType, string body)
        {
            Write(context, status, contentType, Encoding.UTF8.GetBytes(body));
        }

        public static void Write(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType.StartsWith("text/") ? contentType + "; charset=utf-8" : contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.OutputStream.Close();
        }

        public static string ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Reads one of the stand-in's data files (Data/, embedded).
        /// </summary>
        public static string ReadData(string name)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// The search words of a term, lower case; a text matches when it holds every word.
        /// </summary>
        public static bool Matches(string text, string term)
        {
            string lower = (text ?? string.Empty).ToLowerInvariant();
            return (term ?? string.Empty).ToLowerInvariant()
                .Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .All(lower.Contains);
        }

        public static int IntParam(HttpListenerRequest request, string name, int defaultValue)
        {
            int value;
            return int.TryParse(request.QueryString[name], out value) ? value : defaultValue;
        }
    }
}
