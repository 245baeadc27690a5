/*
 * Adds a WS-Security UsernameToken with a password digest to every outgoing request of a WCF
 * client endpoint. ApplyClientBehavior registers this same instance as a message inspector, so
 * BeforeSendRequest runs before each send and reads Username and Password at that moment. It makes
 * a fresh 16-byte random nonce and a UTC timestamp, and hashes them with the password. The nested
 * SecurityHeader then writes the token into the message. Replies are not inspected, and the other
 * behavior methods do nothing.
 */
using System;
using System.Security.Cryptography;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Xml;

namespace LandaTia.DirectPTZ.Adapters.Cameras.Onvif
{
    /// <summary>
    /// Adds a WS-Security UsernameToken with a password digest to every request of the endpoint it
    /// is added to, as ONVIF devices require. Each request gets a fresh nonce and creation time.
    /// </summary>
    public class OnvifSecurityBehavior : IEndpointBehavior, IClientMessageInspector
    {
        /// <summary>
        /// These URIs name the XML namespaces of the Security and Created elements, and the values
        /// of the Password Type and Nonce EncodingType attributes.
        /// </summary>
        private const string WSSE_NAMESPACE = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string WSU_NAMESPACE = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string PASSWORD_DIGEST_TYPE = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";
        private const string BASE64_ENCODING_TYPE = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";

        public string Username { get; set; }

        public string Password { get; set; }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime clientRuntime)
        {
            // Registering this instance rather than a copy means that later changes to Username or
            // Password apply to the following requests.
            clientRuntime.MessageInspectors.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        /// <summary>
        /// Password = Base64(SHA1(nonce + UTF8(created) + UTF8(password))).
        /// </summary>
        public object BeforeSendRequest(ref Message request, System.ServiceModel.IClientChannel channel)
        {
            // A new random nonce for every request makes each digest different, even for the same
            // password and the same millisecond.
            var nonce = new byte[16];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(nonce);
            }
            // The invariant culture keeps the separators the same in every locale. This exact
            // string is both hashed and sent as Created, so the two always match.
            var created = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);

            var createdBytes = Encoding.UTF8.GetBytes(created);
            // A null password is hashed as an empty one.
            var passwordBytes = Encoding.UTF8.GetBytes(Password ?? String.Empty);
            // The buffer is laid out as nonce, then created, then password. The timestamp is
            // always 24 bytes, so a 3-byte password gives 16 + 24 + 3 = 43 bytes.
            var digestInput = new byte[nonce.Length + createdBytes.Length + passwordBytes.Length];
            Buffer.BlockCopy(nonce, 0, digestInput, 0, nonce.Length);
            Buffer.BlockCopy(createdBytes, 0, digestInput, nonce.Length, createdBytes.Length);
            Buffer.BlockCopy(passwordBytes, 0, digestInput, nonce.Length + createdBytes.Length, passwordBytes.Length);

            string digest;
            using (var sha1 = SHA1.Create())
            {
                // SHA-1 gives 20 bytes, which encode to 28 Base64 characters.
                digest = Convert.ToBase64String(sha1.ComputeHash(digestInput));
            }

            // The raw nonce bytes go into the hash, while the header carries them Base64-encoded.
            // Returning null passes no correlation state, because AfterReceiveReply does nothing.
            request.Headers.Add(new SecurityHeader(Username, digest, Convert.ToBase64String(nonce), created));
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        /// <summary>
        /// The wsse:Security header holding one UsernameToken.
        /// </summary>
        private class SecurityHeader : MessageHeader
        {
            private string username;
            private string digest;
            private string nonce;
            private string created;

            public SecurityHeader(string username, string digest, string nonce, string created)
            {
                this.username = username;
                this.digest = digest;
                this.nonce = nonce;
                this.created = created;
            }

            public override string Name
            {
                get { return "Security"; }
            }

            public override string Namespace
            {
                get { return WSSE_NAMESPACE; }
            }

            /// <summary>
            /// Declaring the wsu prefix here lets the Created child use it. WriteHeaderAttributes
            /// adds the base class's standard header attributes.
            /// </summary>
            protected override void OnWriteStartHeader(XmlDictionaryWriter writer, MessageVersion messageVersion)
            {
                writer.WriteStartElement("wsse", Name, Namespace);
                writer.WriteXmlnsAttribute("wsu", WSU_NAMESPACE);
                WriteHeaderAttributes(writer, messageVersion);
            }

            protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
            {
                // The children are written as Username, Password, Nonce, Created. The last
                // WriteEndElement closes UsernameToken, and the Security element itself is closed
                // by the base class.
                writer.WriteStartElement("wsse", "UsernameToken", WSSE_NAMESPACE);
                writer.WriteElementString("wsse", "Username", WSSE_NAMESPACE, username);
                writer.WriteStartElement("wsse", "Password", WSSE_NAMESPACE);
                // The Type attribute marks the password as a digest rather than plain text.
                writer.WriteAttributeString("Type", PASSWORD_DIGEST_TYPE);
                writer.WriteString(digest);
                writer.WriteEndElement();
                writer.WriteStartElement("wsse", "Nonce", WSSE_NAMESPACE);
                writer.WriteAttributeString("EncodingType", BASE64_ENCODING_TYPE);
                writer.WriteString(nonce);
                writer.WriteEndElement();
                writer.WriteElementString("wsu", "Created", WSU_NAMESPACE, created);
                writer.WriteEndElement();
            }
        }
    }
}
