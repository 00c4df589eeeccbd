/*
 * Sends each request over one RestClient and, on a pool thread, turns the HTTP outcome into an
 * MGSStatusCode. It then queues the callback on MGSDispatcher so game code sees results on the
 * player loop. The session token from log-in is the only shared state: Execute attaches it to each
 * request and clears it when the server answers 401 to that same token. Login must succeed before
 * calls that need a session; the feature objects all route through Send.
 */
using System;
using System.Collections.Generic;
using System.Net;
using MobileGameServices.DtoModels;
using MobileGameServices.Serializer;
using RestSharp;
using UnityEngine;

namespace Elvevik.MGS.MGSClient
{
    /// <summary>
    /// Client of the game's MGS server. Each call is one HTTP request; its body is written by
    /// GeneratedSerializer, its answer read into the DTOs and its callback run on the player loop.
    /// The server's address comes from the environment variable MGS_BASE_URL, else the text asset
    /// MGSSettings, else DefaultBaseUrl.
    /// </summary>
    public class MGS
    {
        public const string DefaultBaseUrl = "http://127.0.0.1:7480/";
        private const string SessionHeader = "X-MGS-Session";
        private const string VersionHeader = "X-MGS-Client-Version";

        private static MGS ms_instance;

        private RestClient m_client;
        private string m_session;

        /// <summary>
        /// The feature objects keep this instance and send every request through it.
        /// </summary>
        private MGS()
        {
            Challenges = new MGSChallenges(this);
            Leaderboards = new MGSLeaderboards(this);
            Friends = new MGSFriends(this);
        }

        public static MGS Instance
        {
            get
            {
                if (ms_instance == null)
                {
                    ms_instance = new MGS();
                }
                return ms_instance;
            }
        }

        public UserDTO User { get; private set; }
        /// <summary>
        /// A log-in answer without the session header still sets User, yet leaves this false.
        /// </summary>
        public bool IsLoggedIn { get { return m_session != null; } }
        public string ClientVersion { get; set; }

        public MGSChallenges Challenges { get; private set; }
        public MGSLeaderboards Leaderboards { get; private set; }
        public MGSFriends Friends { get; private set; }

        public static string BaseUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("MGS_BASE_URL");
                if (string.IsNullOrEmpty(url))
                {
                    TextAsset settings = Resources.Load("MGSSettings", typeof(TextAsset)) as TextAsset;
                    url = settings != null ? settings.text : null;
                }
                // Whitespace around the configured address is trimmed, so a settings asset ending
                // in a newline still works; a whitespace-only value falls back to the default.
                return string.IsNullOrEmpty(url) || url.Trim().Length == 0 ? DefaultBaseUrl : url.Trim();
            }
        }

        /// <summary>
        /// Opens a session as the given user (known to the server by Facebook id, else GCID), with
        /// the Facebook ids of the user's friends. The address is read again at each log-in.
        /// </summary>
        public void Login(LimitedUserDTO user, List<string> friendFacebookIds, Action<bool, MGSStatusCode> callback)
        {
            // The session and user are cleared before the request goes out, so IsLoggedIn stays
            // false until a successful answer arrives.
            m_client = new RestClient(BaseUrl);
            m_session = null;
            User = null;
            RestRequest request = new RestRequest("users/login", Method.POST);
            if (friendFacebookIds != null)
            {
                // A null list sends no friends parameter, while an empty list sends an empty one;
                // ids are comma-joined, so three ids become one value with two commas.
                request.AddQueryParameter("friends", string.Join(",", friendFacebookIds.ToArray()));
            }
            Execute(request, user, (response, code) =>
            {
                if (code == MGSStatusCode.ok)
                {
                    User = MGSJson.Read<UserDTO>(response.Content);
                    // Header names are compared without case, and if the header appears more than
                    // once the last value wins.
                    foreach (Parameter header in response.Headers)
                    {
                        if (string.Equals(header.Name, SessionHeader, StringComparison.OrdinalIgnoreCase))
                        {
                            m_session = (string)header.Value;
                        }
                    }
                }
                callback(code == MGSStatusCode.ok, code);
            });
        }

        public void Logout()
        {
            // The request is built and its session header attached before the next line clears
            // m_session, so the server still receives the old token; its answer is ignored.
            if (m_session != null)
            {
                Execute(new RestRequest("users/logout", Method.POST), null, (response, code) => { });
            }
            m_session = null;
            User = null;
        }

        internal void Send<T>(RestRequest request, object body, MGSRequestCallback<T> callback)
        {
            Execute(request, body, (response, code) =>
            {
                T value = default(T);
                if (code == MGSStatusCode.ok)
                {
                    try
                    {
                        // An answer that cannot be read is reported as serverError with a default
                        // value, so callers never see ok without a parsed value.
                        value = MGSJson.Read<T>(response.Content);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("MGS: unreadable answer to " + request.Resource + ": " + e.Message);
                        code = MGSStatusCode.serverError;
                    }
                }
                callback(value, code == MGSStatusCode.ok, code);
            });
        }

        internal void Send<T>(RestRequest request, object body, Action<IMGSResult<T>> callback)
        {
            // Adapts to the result-object form: Success exactly when the code is ok, otherwise
            // Error with Value left at its default.
            Send<T>(request, body, (T value, bool success, MGSStatusCode code) =>
                callback(new MGSResult<T>(success ? MGSResultStatus.Success : MGSResultStatus.Error, value)));
        }

        /// <summary>
        /// A refusal for want of a session ends the session it was sent with, so the game logs in
        /// again.
        /// </summary>
        private void Execute(RestRequest request, object body, Action<IRestResponse, MGSStatusCode> done)
        {
            // Must run before any answer is posted, so the queue has a component draining it.
            MGSDispatcher.Ensure();
            if (m_client == null)
            {
                m_client = new RestClient(BaseUrl);
            }
            // The session is captured now so that a late 401 only clears the session it was sent
            // with; after a fresh log-in, m_session differs and survives.
            string session = m_session;
            request.AddHeader(VersionHeader, ClientVersion ?? string.Empty);
            if (session != null)
            {
                request.AddHeader(SessionHeader, session);
            }
            if (body != null)
            {
                request.JsonSerializer = new GeneratedSerializer();
                request.AddJsonBody(body);
            }
            m_client.ExecuteAsync(request).ContinueWith(task =>
            {
                // A faulted task becomes a null response, which Code maps to networkError.
                IRestResponse response = task.IsFaulted ? null : task.Result;
                MGSStatusCode code = Code(response);
                // Both the session change and the callback run on the player loop, so they never
                // race game code reading User or IsLoggedIn.
                MGSDispatcher.Post(() =>
                {
                    if (code == MGSStatusCode.notLoggedIn && session != null && session == m_session)
                    {
                        m_session = null;
                        User = null;
                    }
                    done(response, code);
                });
            });
        }

        private static MGSStatusCode Code(IRestResponse response)
        {
            if (response == null || response.ResponseStatus != ResponseStatus.Completed)
            {
                return MGSStatusCode.networkError;
            }
            int status = (int)response.StatusCode;
            // Any 2xx counts as ok, so 204 with an empty body is ok as well and leaves reading
            // that body to Send.
            if (status >= 200 && status < 300)
            {
                return MGSStatusCode.ok;
            }
            switch (response.StatusCode)
            {
            case HttpStatusCode.Unauthorized:
                return MGSStatusCode.notLoggedIn;
            case HttpStatusCode.NotFound:
                return MGSStatusCode.notFound;
            case HttpStatusCode.UpgradeRequired:
                return MGSStatusCode.revisionMismatch;
            }
            // Remaining statuses split by range: 503 becomes serverError, while 400 or 403 become
            // refused.
            return status >= 500 ? MGSStatusCode.serverError : MGSStatusCode.refused;
        }
    }
}
