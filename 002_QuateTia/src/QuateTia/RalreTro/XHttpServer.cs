/*
 * Runs a small HTTP server on HttpListener, bound to localhost, that dispatches GET, POST and PUT
 * requests to handlers registered per exact raw URL. Routes are registered before Start, which
 * hands the route tables to the Listener. The Listener accepts requests through BeginGetContext
 * and re-arms after each one. Matching handlers are posted to the synchronization context captured
 * when the server was built, so a server created on a UI thread runs its handlers there. A handler
 * fills a Response and calls Send to finish the reply.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.ComponentModel;

namespace QuateTia.RalreTro
{
	public class XHttpServer : IDisposable
	{
		private readonly XHttpServer.Listener listener;
		private readonly XHttpServer.RouteRepository routes;

		public XHttpServer()
		{
			listener = new XHttpServer.Listener();
			routes = new XHttpServer.RouteRepository();
		}

		public void Get(string endpoint, Action<XHttpServer.Request, XHttpServer.Response> handler)
		{
			// Dictionary.Add throws if the same endpoint is registered twice for a method. The key
			// is compared with the raw URL, including any query string.
			routes.GetRoutes.Add(endpoint, handler);
		}

		public void Post(string endpoint, Action<XHttpServer.Request, XHttpServer.Response> handler)
		{
			routes.PostRoutes.Add(endpoint, handler);
		}

		public void Put(string endpoint, Action<XHttpServer.Request, XHttpServer.Response> handler)
		{
			routes.PutRoutes.Add(endpoint, handler);
		}

		public void Start(int port)
		{
			listener.Start(port, routes);
		}

		public void Dispose()
		{
			listener.Dispose();
		}

		private class RouteRepository
		{
			private Dictionary<string, Action<Request, Response>> getRoutes;
			private Dictionary<string, Action<Request, Response>> postRoutes;
			private Dictionary<string, Action<Request, Response>> putRoutes;

			public Dictionary<string, Action<Request, Response>> GetRoutes
			{
				get { return getRoutes; }
				private set { getRoutes = value; }
			}

			public Dictionary<string, Action<Request, Response>> PostRoutes
			{
				get { return postRoutes; }
				private set { postRoutes = value; }
			}

			public Dictionary<string, Action<Request, Response>> PutRoutes
			{
				get { return putRoutes; }
				private set { putRoutes = value; }
			}

			public RouteRepository()
			{
				GetRoutes = new Dictionary<string, Action<Request, Response>>();
				PostRoutes = new Dictionary<string, Action<Request, Response>>();
				PutRoutes = new Dictionary<string, Action<Request, Response>>();
			}
			/// <summary>
			/// Method names are matched case-sensitively. Any other method yields null, which the
			/// listener answers with 404.
			/// </summary>
			public Dictionary<string, Action<Request, Response>> GetRoutesForMethod(string method)
			{
				switch (method)
				{
				case "GET":
					return GetRoutes;
				case "POST":
					return PostRoutes;
				case "PUT":
					return PutRoutes;
				}
				return null;
			}
		}

		private sealed class Listener : IDisposable
		{
			private readonly AsyncOperation asyncOperation;
			private readonly HttpListener httpListener;
			private XHttpServer.RouteRepository routes;

			public Listener()
			{
				httpListener = new HttpListener();
				// Captures the current synchronization context at construction, and that context
				// decides which thread route handlers later run on.
				asyncOperation = AsyncOperationManager.CreateOperation(null);
			}
			public void Dispose()
			{
				httpListener.Close();
			}
			public void Start(int port, XHttpServer.RouteRepository routeRepository)
			{
				routes = routeRepository;
				// Binds only the localhost host name on the given port.
				httpListener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
				httpListener.Start();
				httpListener.BeginGetContext(new AsyncCallback(OnContextReceived), null);
			}
			private void OnContextReceived(IAsyncResult ar)
			{
				try
				{
					HttpListenerContext context = httpListener.EndGetContext(ar);
					XHttpServer.Request request = new XHttpServer.Request(context.Request);
					Dictionary<string, Action<XHttpServer.Request, XHttpServer.Response>> dictionary = routes.GetRoutesForMethod(request.Method);
					// Unmatched methods or endpoints get a 404 reply with no body.
					if (dictionary != null && dictionary.ContainsKey(request.Endpoint))
					{
						// The handler runs later through the captured context while this thread
						// returns to accepting requests. From this point the handler owns the
						// response.
						asyncOperation.Post(delegate(object state)
						{
							dictionary[request.Endpoint](request, new XHttpServer.Response(context.Response));
						}, null);
					}
					else
					{
						context.Response.StatusCode = 404;
						context.Response.Close();
					}
					// The listener is re-armed only after this request has been dispatched or
					// rejected, so requests are accepted one after another.
					httpListener.BeginGetContext(new AsyncCallback(OnContextReceived), null);
				}
				catch (Exception)
				{
				}
			}
		}

		public class Request
		{
			private readonly HttpListenerRequest httpRequest;
			private string body;
			private string[] parameters;

			internal Request(HttpListenerRequest httpRequest)
			{
				this.httpRequest = httpRequest;
			}

			public string[] Parameters
			{
				get { return parameters; }
				private set { parameters = value; }
			}

			public string Endpoint
			{
				// RawUrl includes the query string, so '/a?x=1' does not match a route registered
				// as '/a'.
				get { return httpRequest.RawUrl; }
			}

			public string Method
			{
				get { return httpRequest.HttpMethod; }
			}

			public string GetBody()
			{
				// GET requests and requests without an entity body give null. Otherwise the input
				// stream is read to its end using the request's declared encoding, then closed.
				if (Method == "GET" || !httpRequest.HasEntityBody)
				{
					return null;
				}
				Stream inputStream = httpRequest.InputStream;
				try
				{
					StreamReader streamReader = new StreamReader(inputStream, httpRequest.ContentEncoding);
					try
					{
						body = streamReader.ReadToEnd();
					}
					finally
					{
						if (streamReader != null)
						{
							streamReader.Dispose();
						}
					}
				}
				finally
				{
					if (inputStream != null)
					{
						inputStream.Dispose();
					}
				}
				return body;
			}
		}

		public class Response
		{
			private readonly HttpListenerResponse httpResponse;
			private int statusCode;
			private string contentType;
			private string content;

			public Response(HttpListenerResponse httpListenerResponse)
			{
				httpResponse = httpListenerResponse;
				StatusCode = 200;
			}

			public int StatusCode
			{
				get { return statusCode; }
				set { statusCode = value; }
			}

			public string ContentType
			{
				get { return contentType; }
				set { contentType = value; }
			}

			public string Content
			{
				get { return content; }
				set { content = value; }
			}

			public void Send()
			{
				httpResponse.StatusCode = StatusCode;
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(Content);
				httpResponse.ContentType = ContentType;
				// The length is filled from the UTF-8 byte count only if it has not already been
				// set. For example, 'é' counts as two bytes.
				if (httpResponse.ContentLength64 == 0L)
				{
					httpResponse.ContentLength64 = (long)bytes.Length;
				}
				Stream outputStream = httpResponse.OutputStream;
				try
				{
					outputStream.Write(bytes, 0, bytes.Length);
				}
				finally
				{
					if (outputStream != null)
					{
						outputStream.Dispose();
					}
				}
				httpResponse.Close();
			}
		}
	}
}
