using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;

namespace Obrovio
{
/// <summary>
/// A small HTTP server on localhost. Routes match the raw URL exactly, query string included, and
/// handlers run on the thread that created the server.
/// </summary>
public class XHttpServer : IDisposable
{
    private readonly Listener listener;
    private readonly RouteRepository routeRepository;

    public XHttpServer()
    {
        listener = new Listener();
        routeRepository = new RouteRepository();
    }

    public void Get(string endpoint, Action<Request, Response> handler)
    {
        // Dictionary.Add throws if the same endpoint is registered twice for one method.
        routeRepository.Get.Add(endpoint, handler);
    }

    public void Post(string endpoint, Action<Request, Response> handler)
    {
        routeRepository.Post.Add(endpoint, handler);
    }

    public void Put(string endpoint, Action<Request, Response> handler)
    {
        routeRepository.Put.Add(endpoint, handler);
    }

    public void Start(int port)
    {
        listener.Start(port, routeRepository);
    }

    public void Dispose()
    {
        listener.Dispose();
    }

    private class RouteRepository
    {
        public RouteRepository()
        {
            Get = new Dictionary<string, Action<Request, Response>>();
            Post = new Dictionary<string, Action<Request, Response>>();
            Put = new Dictionary<string, Action<Request, Response>>();
        }

        public Dictionary<string, Action<Request, Response>> Get { get; private set; }
        public Dictionary<string, Action<Request, Response>> Post { get; private set; }
        public Dictionary<string, Action<Request, Response>> Put { get; private set; }

        public Dictionary<string, Action<Request, Response>> GetRoutes(string method)
        {
            switch (method)
            {
                case "GET":
                    return Get;
                case "POST":
                    return Post;
                case "PUT":
                    return Put;
                default:
                    // Methods other than these three have no routes and are ignored.
                    return null; // Invalid method
            }
        }
    }

    private sealed class Listener : IDisposable
    {
        private readonly AsyncOperation ao;
        private readonly HttpListener httpListener;
        private RouteRepository routeRepository;

        public Listener()
        {
            httpListener = new HttpListener();
            // The operation is captured here, so the server must be built on the UI thread for
            // handlers to be posted there.
            ao = AsyncOperationManager.CreateOperation(null);
        }

        public void Dispose()
        {
            httpListener.Close();
        }

        // Start listening to this port
        public void Start(int port, RouteRepository routeRepository)
        {
            this.routeRepository = routeRepository;
            httpListener.Prefixes.Add($"http://localhost:{port}/");
            httpListener.Start();
            // Only one request is accepted at a time; the next BeginGetContext is called after the
            // current one has been dispatched.
            httpListener.BeginGetContext(GetContextAsync, null);
        }

        // Request has been received
        private void GetContextAsync(IAsyncResult ar)
        {
            try
            {
                HttpListenerContext context = httpListener.EndGetContext(ar);
                var request = new Request(context.Request);
                Dictionary<string, Action<Request, Response>> routes = routeRepository.GetRoutes(request.Method);

                // An unmatched request gets a 404 reply with no body.
                if (routes != null && routes.ContainsKey(request.Endpoint))
                {
                    // Invoke action handler in main UI thread
                    ao.Post(
                        _ =>
                        {
                            routes[request.Endpoint](request, new Response(context.Response));
                        }, null);
                }
                else
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                }
                // Listening goes on only if everything above succeeded; an exception stops the
                // accept loop for good.
                httpListener.BeginGetContext(GetContextAsync, null);
            }
            catch (Exception)
            {
                // Prevent error: HttpListenerException (0x80004005):
                // The I / O operation has been aborted because of either a thread exit or an application request
            }
        }
    }

    public class Request
    {
        private readonly HttpListenerRequest httpRequest;
        private string body;

        internal Request(HttpListenerRequest httpRequest)
        {
            this.httpRequest = httpRequest;
        }

        /// <summary>
        /// Parameters is never assigned in this class and stays null.
        /// </summary>
        public string[] Parameters { get; private set; }
        public string Endpoint => httpRequest.RawUrl;
        public string Method => httpRequest.HttpMethod;

        /// <summary>
        /// The input stream can only be read once, so a second call returns the text read the first
        /// time or fails.
        /// </summary>
        public string GetBody()
        {
            if (Method == "GET")
            {
                return null;
            }
            if (!httpRequest.HasEntityBody)
            {
                return null;
            }
            using (Stream stream = httpRequest.InputStream)
            {
                using (var reader = new StreamReader(stream, httpRequest.ContentEncoding))
                {
                    body = reader.ReadToEnd();
                }
            }
            return body;
        }
    }

    public class Response
    {
        private readonly HttpListenerResponse httpListenerResponse;

        public Response(HttpListenerResponse httpListenerResponse)
        {
            this.httpListenerResponse = httpListenerResponse;
            StatusCode = (int)HttpStatusCode.OK;
        }

        public int StatusCode { get; set; }
        public string ContentType { get; set; }
        public string Content { get; set; }

        public void Send()
        {
            httpListenerResponse.StatusCode = StatusCode;
            // Content must be set before Send, because a null string makes GetBytes throw.
            byte[] buffer = Encoding.UTF8.GetBytes(Content);
            httpListenerResponse.ContentType = ContentType;
            // A length set earlier by the handler is kept; only an unset length gets the UTF-8
            // byte count.
            if (httpListenerResponse.ContentLength64 == 0)
            {
                httpListenerResponse.ContentLength64 = buffer.Length;
            }
            using (Stream output = httpListenerResponse.OutputStream)
            {
                output.Write(buffer, 0, buffer.Length);
            }
            httpListenerResponse.Close();
        }
    }
}
}
