// Part of the small working replacement of the Amazon MWS client libraries (which can't be had): the request every
// MWS call makes. A POST of the form fields to ServiceURL + path, signed with Signature Version 2 (HmacSHA256 over
// the method, host, path and the sorted, encoded fields); an MWS <ErrorResponse> becomes an exception that carries it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace AmazonMws
{
    /// <summary>
    /// An exception that carries MWS's error answer: its HTTP status, error type, request id and XML.
    /// </summary>
    internal interface IMwsException
    {
        int StatusCode { get; set; }
        string ErrorType { get; set; }
        string RequestId { get; set; }
        string XML { get; set; }
    }

    internal class MwsConnection
    {
        private readonly string accessKeyId;
        private readonly string secretAccessKey;
        private readonly string userAgent;

        public MwsConnection(string accessKeyId, string secretAccessKey, string userAgent)
        {
            this.accessKeyId = accessKeyId;
            this.secretAccessKey = secretAccessKey;
            this.userAgent = userAgent;
        }

        /// <summary>
        /// Calls the action; the answer's body, or an exception made by newException(message, code) from MWS's error
        /// answer. With content (a feed), the fields go in the query string and the content, with its MD5, is the body.
        /// </summary>
        public byte[] Call(string serviceUrl, string path, string version, string action, IDictionary<string, string> fields,
            Func<string, string, Exception> newException, byte[] content = null, string contentMd5 = null)
        {
            var parameters = new SortedDictionary<string, string>(fields.Where(f => f.Value != null).ToDictionary(f => f.Key, f => f.Value), StringComparer.Ordinal)
            {
                { "Action", action },
                { "AWSAccessKeyId", accessKeyId },
                { "SignatureMethod", "HmacSHA256" },
                { "SignatureVersion", "2" },
                { "Timestamp", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) },
                { "Version", version }
            };
            var uri = new Uri(serviceUrl.TrimEnd('/') + path);
            string query = string.Join("&", parameters.Select(p => Encode(p.Key) + "=" + Encode(p.Value)));
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secretAccessKey)))
            {
                string toSign = "POST\n" + uri.Host.ToLowerInvariant() + (uri.IsDefaultPort ? "" : ":" + uri.Port) + "\n" + uri.AbsolutePath + "\n" + query;
                query += "&Signature=" + Encode(Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(toSign))));
            }

            var request = (HttpWebRequest)WebRequest.Create(content == null ? uri : new Uri(uri + "?" + query));
            request.Method = "POST";
            request.UserAgent = userAgent;
            request.ContentType = content == null ? "application/x-www-form-urlencoded; charset=utf-8" : "application/octet-stream";
            if (contentMd5 != null)
                request.Headers.Add("Content-MD5", contentMd5);
            byte[] body = content ?? Encoding.UTF8.GetBytes(query);
            using (Stream stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var answer = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(answer);
                if ((int)response.StatusCode < 300)
                    return answer.ToArray();

                string xml = Encoding.UTF8.GetString(answer.ToArray());
                string code = null, type = null, requestId = null, message = (int)response.StatusCode + " " + response.StatusDescription;
                try
                {
                    var document = XDocument.Parse(xml);
                    var error = document.Descendants().First(e => e.Name.LocalName == "Error");
                    code = error.Elements().Where(e => e.Name.LocalName == "Code").Select(e => e.Value).FirstOrDefault();
                    type = error.Elements().Where(e => e.Name.LocalName == "Type").Select(e => e.Value).FirstOrDefault();
                    message = error.Elements().Where(e => e.Name.LocalName == "Message").Select(e => e.Value).FirstOrDefault() ?? message;
                    requestId = document.Descendants().Where(e => e.Name.LocalName == "RequestId").Select(e => e.Value).FirstOrDefault();
                }
                catch (Exception)
                {
                }
                Exception exception = newException(message, code);
                var details = exception as IMwsException;
                if (details != null)
                {
                    details.StatusCode = (int)response.StatusCode;
                    details.ErrorType = type;
                    details.RequestId = requestId;
                    details.XML = xml;
                }
                throw exception;
            }
        }

        public static T Parse<T>(byte[] xml)
        {
            using (var stream = new MemoryStream(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        public static string Date(DateTime date)
        {
            return date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }

        // RFC 3986: only unreserved characters stay as they are
        private static string Encode(string value)
        {
            var encoded = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~')
                    encoded.Append(c);
                else
                    encoded.Append('%').Append(b.ToString("X2"));
            }
            return encoded.ToString();
        }
    }
}
