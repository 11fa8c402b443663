using System.IO;
using System.Net;
using System.Text;

namespace Calvino.EnterpriseLibrary
{
    /// <summary>
    /// What the web API clients do alike with their requests.
    /// </summary>
    public static class WebRequestUtil
    {
        /// <summary>
        /// Writes the body, UTF-8, of the content type into the request; without a body, a request other than a GET is
        /// sent with an empty one.
        /// </summary>
        public static void WriteBody(HttpWebRequest request, string contentType, string body)
        {
            if (body == null)
            {
                if (request.Method != "GET")
                    request.ContentLength = 0;
                return;
            }
            byte[] content = Encoding.UTF8.GetBytes(body);
            request.ContentType = contentType;
            using (Stream stream = request.GetRequestStream())
                stream.Write(content, 0, content.Length);
        }

        /// <summary>
        /// The request's answer, an HTTP error's answer too.
        /// </summary>
        public static HttpWebResponse GetResponse(HttpWebRequest request)
        {
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                return (HttpWebResponse)ex.Response;
            }
        }

        /// <summary>
        /// The failed request's HTTP status and answer, or the error's message when no answer came.
        /// </summary>
        public static string ErrorText(WebException ex)
        {
            var response = ex.Response as HttpWebResponse;
            return response == null ? ex.Message : response.StatusDescription + ": " + new StreamReader(response.GetResponseStream()).ReadToEnd();
        }
    }
}
