// Stand-in for the osu! framework: web requests, a real HTTP GET (STUB_WEB_ROOT, when set, replaces the URL's scheme and host).
using System;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace osu.Framework.IO.Network
{
    /// <summary>
    /// A GET of <see cref="Url"/>. <see cref="Finished"/> or <see cref="Failed"/> fires on the thread that performed it
    /// (after <see cref="Abort"/>, neither does). A failed request also throws from <see cref="PerformAsync"/>.
    /// </summary>
    public class WebRequest
    {
        /// <summary>Names the machine that answers instead of the URL's own, e.g. http://127.0.0.1:5123 (a path there is kept as a prefix).</summary>
        public const string WEB_ROOT_VARIABLE = "STUB_WEB_ROOT";

        private static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        // This machine is reached directly, even when a proxy is configured.
        private static readonly HttpClient loopbackClient = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        public string Url { get; set; }

        /// <summary>Milliseconds before the request fails with a <see cref="TimeoutException"/>.</summary>
        public int Timeout { get; set; } = 10000;

        public event Action Finished;
        public event Action<Exception> Failed;

        public bool Completed { get; private set; }
        public bool Aborted { get; private set; }

        private readonly CancellationTokenSource abortSource = new CancellationTokenSource();
        private byte[] responseData;

        public WebRequest(string url = null)
        {
            Url = url;
        }

        /// <summary>The URL actually fetched: <see cref="Url"/>, redirected to <see cref="WEB_ROOT_VARIABLE"/> when that is set.</summary>
        public string EffectiveUrl
        {
            get
            {
                string root = Environment.GetEnvironmentVariable(WEB_ROOT_VARIABLE);
                if (string.IsNullOrWhiteSpace(root)) return Url;

                return root.TrimEnd('/') + new Uri(Url).PathAndQuery;
            }
        }

        protected virtual string Accept => "*/*";

        public async Task PerformAsync(CancellationToken cancellationToken = default)
        {
            if (Completed) throw new InvalidOperationException("This request was performed before.");
            if (Aborted) return;

            using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, abortSource.Token);
            linked.CancelAfter(Timeout);

            try
            {
                var uri = new Uri(EffectiveUrl);
                using var request = new HttpRequestMessage(HttpMethod.Get, uri);
                request.Headers.UserAgent.ParseAdd("osu-framework-standin/1.0");
                request.Headers.Accept.ParseAdd(Accept);

                using var response = await (uri.IsLoopback ? loopbackClient : client).SendAsync(request, linked.Token).ConfigureAwait(false);
                responseData = await response.Content.ReadAsByteArrayAsync(linked.Token).ConfigureAwait(false);

                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException($"{EffectiveUrl} answered {(int)response.StatusCode} {response.ReasonPhrase}.", null, response.StatusCode);

                ProcessResponse();
            }
            catch (Exception e)
            {
                if (Aborted) return;

                Completed = true;

                var failure = e is OperationCanceledException && !cancellationToken.IsCancellationRequested
                    ? new TimeoutException($"{EffectiveUrl} did not answer within {Timeout} ms.", e)
                    : e;

                Failed?.Invoke(failure);
                ExceptionDispatchInfo.Capture(failure).Throw();
            }

            Completed = true;
            Finished?.Invoke();
        }

        /// <summary>Runs after a successful response, before <see cref="Finished"/>; an exception here fails the request.</summary>
        protected virtual void ProcessResponse()
        {
        }

        public string GetResponseString() => responseData == null ? null : Encoding.UTF8.GetString(responseData);

        /// <summary>Stops the request; no event fires afterwards.</summary>
        public void Abort()
        {
            if (Completed) return;

            Aborted = true;
            abortSource.Cancel();
        }
    }

    /// <summary>A request whose JSON response body is read into <see cref="ResponseObject"/> (Newtonsoft.Json).</summary>
    public class JsonWebRequest<T> : WebRequest
    {
        public T ResponseObject { get; private set; }

        public JsonWebRequest(string url = null)
            : base(url)
        {
        }

        protected override string Accept => "application/json";

        protected override void ProcessResponse() => ResponseObject = JsonConvert.DeserializeObject<T>(GetResponseString());
    }
}
