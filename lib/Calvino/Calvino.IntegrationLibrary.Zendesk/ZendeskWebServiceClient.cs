/*
 * Calls Zendesk's REST API with Basic authorization: it searches recently updated tickets page by
 * page, updates many tickets as one job, and reads a ticket's comments. Every call goes through
 * Send, which opens a fresh WebClient and sends a GET through DownloadString, or a body through
 * UploadString. A WebException becomes a null result with its message. Answers are deserialized by
 * Json.NET into the classes below, whose lowercase property names match the JSON fields.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Calvino.IntegrationLibrary.Zendesk
{
    /// <summary>
    /// Zendesk's REST API (JSON) at the appSetting ZendeskApiUrl, authorized by the account's key.
    /// </summary>
    public class ZendeskWebServiceClient
    {
        /// <summary>
        /// Read when each instance is created. The appSetting must be present, and its trailing
        /// slash is trimmed because the paths below start with "/".
        /// </summary>
        private readonly string apiUrl = ConfigurationManager.AppSettings["ZendeskApiUrl"].TrimEnd('/');
        private readonly string authorizationKey;

        /// <summary>
        /// Placed after "Basic " as given, so it must already be the encoded credential text.
        /// </summary>
        public ZendeskWebServiceClient(string authorizationKey)
        {
            this.authorizationKey = authorizationKey;
        }

        /// <summary>
        /// A page of the tickets updated in the last 30 minutes (the first page, or the page of the url given): its JSON
        /// as it came and read; null when the request failed (the error says why).
        /// </summary>
        public ZendeskTicketSearchResult GetZendeskTicketsRecentlyUpdated(string nextPageUrl, out string json, out string error)
        {
            // Passing back the previous result's next_page as nextPageUrl walks the pages; it is
            // used as the full URL, while null starts the search.
            json = Send("GET", nextPageUrl ?? apiUrl + "/search.json?query=type:ticket updated>30minutes", null, out error);
            return json == null ? null : JsonConvert.DeserializeObject<ZendeskTicketSearchResult>(json);
        }

        /// <summary>
        /// Sends the tickets' updates ({"tickets": [...]}) as one job; null when the request failed.
        /// </summary>
        public ZendeskJobStatus UpdateManyZendeskTickets(string json, out string error)
        {
            // The answer is a job status, not the updated tickets.
            string answer = Send("PUT", apiUrl + "/tickets/update_many.json", json, out error);
            return answer == null ? null : JsonConvert.DeserializeObject<ZendeskJobStatus>(answer);
        }

        /// <summary>
        /// The ticket's comments, newest first; null when the request failed.
        /// </summary>
        public ZendeskTicketCommentsResult GetZendeskTicketCommentsDesc(long zendeskTicketId, out string error)
        {
            string answer = Send("GET", apiUrl + "/tickets/" + zendeskTicketId + "/comments.json?sort_order=desc", null, out error);
            return answer == null ? null : JsonConvert.DeserializeObject<ZendeskTicketCommentsResult>(answer);
        }

        private string Send(string method, string url, string body, out string error)
        {
            error = null;
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    client.Headers[HttpRequestHeader.Authorization] = "Basic " + authorizationKey;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    // A null body always means GET, whatever the method; with a body, method
                    // selects the verb. Only WebException is converted to an error, so other
                    // exceptions reach the caller.
                    return body == null ? client.DownloadString(url) : client.UploadString(url, method, body);
                }
            }
            catch (WebException ex)
            {
                error = ex.Message;
                return null;
            }
        }
    }

    public class ZendeskTicketSearchResult
    {
        public List<Result> results { get; set; }
        public string next_page { get; set; }
        public int count { get; set; }
    }

    /// <summary>
    /// A ticket.
    /// </summary>
    public class Result
    {
        public string url { get; set; }
        public long id { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public string subject { get; set; }
        public string description { get; set; }
        public string priority { get; set; }
        public string status { get; set; }
        /// <summary>
        /// Nullable so a JSON null assignee or group deserializes without error.
        /// </summary>
        public long? assignee_id { get; set; }
        public long requester_id { get; set; }
        public long? group_id { get; set; }
        public List<string> tags { get; set; }
        /// <summary>
        /// Typed as object so any JSON shape is accepted; Json.NET then stores it as a JToken.
        /// </summary>
        public object custom_fields { get; set; }
        public Via via { get; set; }
    }

    public class Via
    {
        public Source source { get; set; }
    }

    public class Source
    {
        public From from { get; set; }
    }

    public class From
    {
        public string address { get; set; }
        public string name { get; set; }
    }

    public class ZendeskJobStatus
    {
        public JobStatus job_status { get; set; }
    }

    public class JobStatus
    {
        public string id { get; set; }
        public string status { get; set; }
    }

    public class ZendeskTicketCommentsResult
    {
        public List<Comment> comments { get; set; }
    }

    public class Comment
    {
        public long id { get; set; }
        public long author_id { get; set; }
        public string body { get; set; }
        public DateTime created_at { get; set; }
    }
}
