// CameraStub: a stand-in for the IP cameras (HTTP CGI and ONVIF) that DirectPTZ drives,
// for this machine that has none. This file is the server: it answers one port and writes
// one line per request it receives.

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace CameraStub
{
    /// <summary>
    /// One camera on http://127.0.0.1:{port}/: the CGI paths of the HTTP cameras behind Basic
    /// authentication and the ONVIF device, media and PTZ services behind a WS-Security
    /// UsernameToken. Writes one line to <c>output</c> for each request, before answering it.
    /// </summary>
    public class CameraServer : IDisposable
    {
        private static readonly XNamespace Env = "http://www.w3.org/2003/05/soap-envelope";
        private static readonly XNamespace Ter = "http://www.onvif.org/ver10/error";
        private static readonly XNamespace Tds = "http://www.onvif.org/ver10/device/wsdl";
        private static readonly XNamespace Trt = "http://www.onvif.org/ver10/media/wsdl";
        private static readonly XNamespace Tptz = "http://www.onvif.org/ver20/ptz/wsdl";
        private static readonly XNamespace Tt = "http://www.onvif.org/ver10/schema";
        private static readonly XNamespace Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private static readonly XNamespace Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

        private const string ProfileToken = "Profile_1";
        private const string ConfigToken = "PTZConfig_1";
        private const string NodeToken = "PTZNode_1";

        private static readonly string[] CgiPaths =
        {
            "/cgi-bin/com/ptz.cgi",
            "/cgi-bin/setpre.cgi",
            "/command/ptzf.cgi",
            "/command/presetposition.cgi",
            "/cgi-bin/aw_ptz",
        };

        private static readonly string[] OnvifPaths =
        {
            "/onvif/device_service",
            "/onvif/media",
            "/onvif/ptz",
        };

        private readonly int port;
        private readonly string username;
        private readonly string password;
        private readonly TextWriter output;
        private readonly HttpListener listener = new HttpListener();
        private readonly object stateLock = new object();
        private Thread acceptThread;
        private bool ptzBound;
        private bool stopped;

        /// <summary>
        /// Creates a camera on the given port that accepts the given user and password.
        /// Lines go to <paramref name="output"/>, which is locked around each write.
        /// </summary>
        public CameraServer(int port, string username, string password, TextWriter output)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }

            this.port = port;
            this.username = username ?? String.Empty;
            this.password = password ?? String.Empty;
            this.output = output;
            listener.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", port));
        }

        /// <summary>
        /// Starts listening; requests are answered on pool threads.
        /// </summary>
        public void Start()
        {
            listener.Start();
            acceptThread = new Thread(AcceptLoop);
            acceptThread.IsBackground = true;
            acceptThread.Name = String.Format("CameraServer {0}", port);
            acceptThread.Start();
        }

        /// <summary>
        /// Stops listening. Safe to call more than once.
        /// </summary>
        public void Stop()
        {
            lock (stateLock)
            {
                if (stopped)
                {
                    return;
                }

                stopped = true;
            }

            try
            {
                listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }

            if (acceptThread != null && acceptThread != Thread.CurrentThread)
            {
                acceptThread.Join(2000);
            }
        }

        /// <summary>
        /// Same as <see cref="Stop"/>.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Takes requests until the listener is closed.
        /// </summary>
        private void AcceptLoop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    if (IsStopped())
                    {
                        return;
                    }

                    continue;
                }

                ThreadPool.QueueUserWorkItem(Handle, context);
            }
        }

        /// <summary>
        /// Whether Stop has been called.
        /// </summary>
        private bool IsStopped()
        {
            lock (stateLock)
            {
                return stopped;
            }
        }

        /// <summary>
        /// Answers one request; a failure while answering only closes that response.
        /// </summary>
        private void Handle(object state)
        {
            var context = (HttpListenerContext)state;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (OnvifPaths.Contains(path))
                {
                    HandleOnvif(context);
                }
                else if (CgiPaths.Contains(path))
                {
                    HandleCgi(context);
                }
                else
                {
                    WriteLine(String.Format("{0} 404 {1}", port, context.Request.RawUrl));
                    SendText(context.Response, 404, "404 Not Found\r\n");
                }
            }
            catch (Exception)
            {
                try
                {
                    context.Response.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// A CGI request: Basic authentication, then 200 with a short text body.
        /// </summary>
        private void HandleCgi(HttpListenerContext context)
        {
            if (!BasicAuthorized(context.Request.Headers["Authorization"]))
            {
                WriteLine(String.Format("{0} 401 {1}", port, context.Request.RawUrl));
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"camera\"");
                SendText(context.Response, 401, "401 Unauthorized\r\n");
                return;
            }

            // Every CGI path gets 200 with "OK" here, whatever its query asks, and nothing moves
            // or is stored. A real camera carries out the pan, tilt, zoom or preset command it is
            // sent.
            WriteLine(String.Format("{0} {1}", port, context.Request.RawUrl));
            SendText(context.Response, 200, "OK\r\n");
        }

        /// <summary>
        /// Whether an Authorization header carries Basic credentials for our user and password.
        /// </summary>
        private bool BasicAuthorized(string header)
        {
            if (header == null)
            {
                return false;
            }

            header = header.Trim();
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            string decoded;
            try
            {
                decoded = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return false;
            }

            int colon = decoded.IndexOf(':');
            if (colon < 0)
            {
                return false;
            }

            return decoded.Substring(0, colon) == username && decoded.Substring(colon + 1) == password;
        }

        /// <summary>
        /// An ONVIF request: a SOAP 1.2 envelope whose UsernameToken must be valid, dispatched on
        /// the local name of the first element in the Body.
        /// </summary>
        private void HandleOnvif(HttpListenerContext context)
        {
            var request = context.Request;
            XDocument document = ReadSoap(request);
            XElement body = document == null ? null : document.Root.Element(Env + "Body");
            XElement operation = body == null ? null : body.Elements().FirstOrDefault();
            if (operation == null)
            {
                WriteLine(String.Format("{0} 400 {1}", port, request.RawUrl));
                SendSoap(context.Response, 400, Fault("Sender", "Not a SOAP 1.2 request", "ter:InvalidArgs"));
                return;
            }

            if (!TokenValid(document.Root.Element(Env + "Header")))
            {
                WriteLine(String.Format("{0} 401 {1}", port, request.RawUrl));
                SendSoap(context.Response, 401, Fault("Sender", "Sender not authorized", "ter:NotAuthorized"));
                return;
            }

            string name = operation.Name.LocalName;
            string line = String.Format("{0} ONVIF {1} user={2}", port, name, username);
            switch (name)
            {
                case "GetSystemDateAndTime":
                    WriteLine(line);
                    SendSoap(context.Response, 200, GetSystemDateAndTime());
                    break;
                case "GetCapabilities":
                    WriteLine(line + String.Format(" categories={0}", Categories(operation)));
                    SendSoap(context.Response, 200, GetCapabilities(operation, request));
                    break;
                case "GetProfiles":
                    WriteLine(line);
                    SendSoap(context.Response, 200, GetProfiles());
                    break;
                case "AddPTZConfiguration":
                    WriteLine(line + String.Format(" profile={0} config={1}", Text(operation.Element(Trt + "ProfileToken")), Text(operation.Element(Trt + "ConfigurationToken"))));
                    AddPTZConfiguration(context.Response, operation);
                    break;
                case "GetConfigurations":
                    WriteLine(line);
                    SendSoap(context.Response, 200, GetConfigurations());
                    break;
                case "GetConfigurationOptions":
                    WriteLine(line);
                    GetConfigurationOptions(context.Response, operation);
                    break;
                case "ContinuousMove":
                    ContinuousMove(context.Response, operation, line);
                    break;
                case "Stop":
                    // Stop gets a StopResponse here for any ProfileToken, and nothing is halted
                    // because nothing moves. A real ONVIF device answers an unknown profile with a
                    // ter:NoProfile fault and stops the motion it had started.
                    WriteLine(line + String.Format(" profile={0} pantilt={1} zoom={2}", Text(operation.Element(Tptz + "ProfileToken")), Text(operation.Element(Tptz + "PanTilt")), Text(operation.Element(Tptz + "Zoom"))));
                    SendSoap(context.Response, 200, new XElement(Tptz + "StopResponse"));
                    break;
                default:
                    WriteLine(line + " unsupported");
                    SendSoap(context.Response, 500, Fault("Receiver", String.Format("Operation {0} is not supported", name), "ter:ActionNotSupported"));
                    break;
            }
        }

        /// <summary>
        /// Reads the request body as XML (a BOM is fine); null when it is not a SOAP 1.2 envelope.
        /// </summary>
        private static XDocument ReadSoap(HttpListenerRequest request)
        {
            try
            {
                var buffer = new MemoryStream();
                request.InputStream.CopyTo(buffer);
                buffer.Position = 0;
                XDocument document = XDocument.Load(buffer);
                return document.Root != null && document.Root.Name == Env + "Envelope" ? document : null;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// Whether the Header holds a UsernameToken for our user whose Password is
        /// Base64(SHA1(nonce + created + password)).
        /// </summary>
        private bool TokenValid(XElement header)
        {
            XElement token = header == null ? null : header.Elements(Wsse + "Security").Elements(Wsse + "UsernameToken").FirstOrDefault();
            if (token == null)
            {
                return false;
            }

            XElement user = token.Element(Wsse + "Username");
            XElement digest = token.Element(Wsse + "Password");
            XElement nonce = token.Element(Wsse + "Nonce");
            XElement created = token.Element(Wsu + "Created");
            if (user == null || digest == null || nonce == null || created == null || user.Value != username)
            {
                return false;
            }

            byte[] nonceBytes;
            try
            {
                nonceBytes = Convert.FromBase64String(nonce.Value.Trim());
            }
            catch (FormatException)
            {
                return false;
            }

            byte[] createdBytes = Encoding.UTF8.GetBytes(created.Value);
            byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
            byte[] all = new byte[nonceBytes.Length + createdBytes.Length + passwordBytes.Length];
            Buffer.BlockCopy(nonceBytes, 0, all, 0, nonceBytes.Length);
            Buffer.BlockCopy(createdBytes, 0, all, nonceBytes.Length, createdBytes.Length);
            Buffer.BlockCopy(passwordBytes, 0, all, nonceBytes.Length + createdBytes.Length, passwordBytes.Length);
            using (var sha1 = SHA1.Create())
            {
                return Convert.ToBase64String(sha1.ComputeHash(all)) == digest.Value.Trim();
            }
        }

        /// <summary>
        /// tds:GetSystemDateAndTime: the current UTC time, set manually, no daylight saving.
        /// </summary>
        private static XElement GetSystemDateAndTime()
        {
            // This stub always reports DateTimeType Manual and DaylightSavings false, taken from
            // the machine's UTC clock. A real device reports the time settings it is configured
            // with.
            DateTime now = DateTime.UtcNow;
            return new XElement(Tds + "GetSystemDateAndTimeResponse",
                new XElement(Tds + "SystemDateAndTime",
                    new XElement(Tt + "DateTimeType", "Manual"),
                    new XElement(Tt + "DaylightSavings", "false"),
                    new XElement(Tt + "UTCDateTime",
                        new XElement(Tt + "Time",
                            new XElement(Tt + "Hour", now.Hour),
                            new XElement(Tt + "Minute", now.Minute),
                            new XElement(Tt + "Second", now.Second)),
                        new XElement(Tt + "Date",
                            new XElement(Tt + "Year", now.Year),
                            new XElement(Tt + "Month", now.Month),
                            new XElement(Tt + "Day", now.Day)))));
        }

        /// <summary>
        /// The Category values of a GetCapabilities request joined by commas, "-" when there are none.
        /// </summary>
        private static string Categories(XElement operation)
        {
            var values = operation.Elements(Tds + "Category").Select(e => e.Value).ToArray();
            return values.Length == 0 ? "-" : String.Join(",", values);
        }

        /// <summary>
        /// tds:GetCapabilities: Media and PTZ addresses on the Host the client used, for the
        /// categories asked (none asked means All).
        /// </summary>
        private XElement GetCapabilities(XElement operation, HttpListenerRequest request)
        {
            var categories = operation.Elements(Tds + "Category").Select(e => e.Value.Trim()).ToList();
            bool all = categories.Count == 0 || categories.Contains("All");
            string host = request.Headers["Host"];
            if (String.IsNullOrEmpty(host))
            {
                host = String.Format("127.0.0.1:{0}", port);
            }

            // Only Media and PTZ entries are ever added here. A request that names only Device,
            // Events, Imaging or another category therefore gets an empty Capabilities element. A
            // real device also lists its device service and the other services it offers.
            var capabilities = new XElement(Tds + "Capabilities");
            if (all || categories.Contains("Media"))
            {
                capabilities.Add(new XElement(Tt + "Media",
                    new XElement(Tt + "XAddr", String.Format("http://{0}/onvif/media", host)),
                    new XElement(Tt + "StreamingCapabilities",
                        new XElement(Tt + "RTPMulticast", "false"),
                        new XElement(Tt + "RTP_TCP", "true"),
                        new XElement(Tt + "RTP_RTSP_TCP", "true"))));
            }

            if (all || categories.Contains("PTZ"))
            {
                capabilities.Add(new XElement(Tt + "PTZ",
                    new XElement(Tt + "XAddr", String.Format("http://{0}/onvif/ptz", host))));
            }

            return new XElement(Tds + "GetCapabilitiesResponse", capabilities);
        }

        /// <summary>
        /// trt:GetProfiles: the one profile, with its PTZ configuration once it has been added.
        /// </summary>
        private XElement GetProfiles()
        {
            var profile = new XElement(Trt + "Profiles",
                new XAttribute("token", ProfileToken),
                new XAttribute("fixed", "true"),
                new XElement(Tt + "Name", "MainProfile"));
            lock (stateLock)
            {
                if (ptzBound)
                {
                    profile.Add(new XElement(Tt + "PTZConfiguration",
                        new XAttribute("token", ConfigToken),
                        new XElement(Tt + "Name", "PTZConfig"),
                        new XElement(Tt + "UseCount", 1),
                        new XElement(Tt + "NodeToken", NodeToken)));
                }
            }

            return new XElement(Trt + "GetProfilesResponse", profile);
        }

        /// <summary>
        /// trt:AddPTZConfiguration: binds PTZConfig_1 to Profile_1; other tokens get a fault.
        /// </summary>
        private void AddPTZConfiguration(HttpListenerResponse response, XElement operation)
        {
            string profile = Text(operation.Element(Trt + "ProfileToken"));
            string config = Text(operation.Element(Trt + "ConfigurationToken"));
            if (profile != ProfileToken)
            {
                SendSoap(response, 500, Fault("Sender", String.Format("No profile {0}", profile), "ter:InvalidArgVal", "ter:NoProfile"));
                return;
            }

            if (config != ConfigToken)
            {
                SendSoap(response, 500, Fault("Sender", String.Format("No PTZ configuration {0}", config), "ter:InvalidArgVal", "ter:NoConfig"));
                return;
            }

            lock (stateLock)
            {
                ptzBound = true;
            }

            SendSoap(response, 200, new XElement(Trt + "AddPTZConfigurationResponse"));
        }

        /// <summary>
        /// tptz:GetConfigurations: the one PTZ configuration.
        /// </summary>
        private XElement GetConfigurations()
        {
            int useCount;
            lock (stateLock)
            {
                useCount = ptzBound ? 1 : 0;
            }

            return new XElement(Tptz + "GetConfigurationsResponse",
                new XElement(Tptz + "PTZConfiguration",
                    new XAttribute("token", ConfigToken),
                    new XElement(Tt + "Name", "PTZConfig"),
                    new XElement(Tt + "UseCount", useCount),
                    new XElement(Tt + "NodeToken", NodeToken)));
        }

        /// <summary>
        /// tptz:GetConfigurationOptions: generic velocity spaces from -1 to 1 and a 1 to 60 s timeout.
        /// </summary>
        private void GetConfigurationOptions(HttpListenerResponse response, XElement operation)
        {
            string config = Text(operation.Element(Tptz + "ConfigurationToken"));
            if (config != ConfigToken)
            {
                SendSoap(response, 500, Fault("Sender", String.Format("No PTZ configuration {0}", config), "ter:InvalidArgVal", "ter:NoConfig"));
                return;
            }

            SendSoap(response, 200, new XElement(Tptz + "GetConfigurationOptionsResponse",
                new XElement(Tptz + "PTZConfigurationOptions",
                    new XElement(Tt + "Spaces",
                        new XElement(Tt + "ContinuousPanTiltVelocitySpace",
                            new XElement(Tt + "URI", "http://www.onvif.org/ver10/tptz/PanTiltSpaces/VelocityGenericSpace"),
                            Range("XRange"),
                            Range("YRange")),
                        new XElement(Tt + "ContinuousZoomVelocitySpace",
                            new XElement(Tt + "URI", "http://www.onvif.org/ver10/tptz/ZoomSpaces/VelocityGenericSpace"),
                            Range("XRange"))),
                    new XElement(Tt + "PTZTimeout",
                        new XElement(Tt + "Min", "PT1S"),
                        new XElement(Tt + "Max", "PT60S")))));
        }

        /// <summary>
        /// A tt range from -1 to 1.
        /// </summary>
        private static XElement Range(string name)
        {
            return new XElement(Tt + name,
                new XElement(Tt + "Min", -1),
                new XElement(Tt + "Max", 1));
        }

        /// <summary>
        /// tptz:ContinuousMove: writes the velocity as received; Profile_1 only.
        /// </summary>
        private void ContinuousMove(HttpListenerResponse response, XElement operation, string line)
        {
            string profile = Text(operation.Element(Tptz + "ProfileToken"));
            XElement velocity = operation.Element(Tptz + "Velocity");
            XElement panTilt = velocity == null ? null : velocity.Element(Tt + "PanTilt");
            XElement zoom = velocity == null ? null : velocity.Element(Tt + "Zoom");
            WriteLine(line + String.Format(" profile={0} pan={1} tilt={2} zoom={3}", profile, Attribute(panTilt, "x"), Attribute(panTilt, "y"), Attribute(zoom, "x")));
            // The velocity is logged as received but is not checked against the -1 to 1 space. Any
            // Timeout element is ignored, and nothing moves. A real PTZ camera starts moving at
            // the given speed and keeps moving until Stop or until the timeout runs out.
            if (profile != ProfileToken)
            {
                SendSoap(response, 500, Fault("Sender", String.Format("No profile {0}", profile), "ter:InvalidArgVal", "ter:NoProfile"));
                return;
            }

            SendSoap(response, 200, new XElement(Tptz + "ContinuousMoveResponse"));
        }

        /// <summary>
        /// The text of an element, "-" when it is missing.
        /// </summary>
        private static string Text(XElement element)
        {
            return element == null ? "-" : element.Value;
        }

        /// <summary>
        /// The text of an attribute, "-" when it or its element is missing.
        /// </summary>
        private static string Attribute(XElement element, string name)
        {
            XAttribute attribute = element == null ? null : element.Attribute(name);
            return attribute == null ? "-" : attribute.Value;
        }

        /// <summary>
        /// A SOAP 1.2 fault: env:{code}, then each subcode nested in the one before.
        /// </summary>
        private static XElement Fault(string code, string reason, params string[] subcodes)
        {
            XElement inner = null;
            for (int i = subcodes.Length - 1; i >= 0; i--)
            {
                inner = new XElement(Env + "Subcode", new XElement(Env + "Value", subcodes[i]), inner);
            }

            return new XElement(Env + "Fault",
                new XElement(Env + "Code", new XElement(Env + "Value", String.Format("env:{0}", code)), inner),
                new XElement(Env + "Reason",
                    new XElement(Env + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), reason)));
        }

        /// <summary>
        /// Sends a SOAP 1.2 envelope holding <paramref name="content"/> in its Body.
        /// </summary>
        private static void SendSoap(HttpListenerResponse response, int status, XElement content)
        {
            var envelope = new XDocument(
                new XElement(Env + "Envelope",
                    new XAttribute(XNamespace.Xmlns + "env", Env.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "ter", Ter.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "tds", Tds.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "trt", Trt.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "tptz", Tptz.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "tt", Tt.NamespaceName),
                    new XElement(Env + "Body", content)));
            var buffer = new MemoryStream();
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false) };
            using (XmlWriter writer = XmlWriter.Create(buffer, settings))
            {
                envelope.Save(writer);
            }

            Send(response, status, "application/soap+xml; charset=utf-8", buffer.ToArray());
        }

        /// <summary>
        /// Sends a plain text body.
        /// </summary>
        private static void SendText(HttpListenerResponse response, int status, string text)
        {
            Send(response, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Sends a status, a content type and a body, and closes the response.
        /// </summary>
        private static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        /// <summary>
        /// Writes one line to the output and flushes it, under a lock on the writer.
        /// </summary>
        private void WriteLine(string line)
        {
            lock (output)
            {
                output.WriteLine(line);
                output.Flush();
            }
        }
    }
}
