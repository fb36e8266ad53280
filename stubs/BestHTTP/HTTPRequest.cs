// Stand-in for Best HTTP's BestHTTP requests: a request is sent with System.Net.Http.HttpClient
// (which honours the standard http_proxy setting) on a background task; its State, its response and
// the callback are handed to the game on the engine stand-in's frame loop (Host.Post), as Best HTTP
// does on Unity's main thread. Any reply is Finished; a failure is Error (TimedOut after Timeout)
// with a null response, and the callback still runs.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPMethods { Get, Post, Put }

	public enum HTTPRequestStates { Initial, Processing, Finished, Error, TimedOut }

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public class HTTPResponse
	{
		public string DataAsText { get; internal set; }
	}

	public class HTTPRequest
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
		static int s_pending;

		/// <summary>Requests sent whose outcome has not yet been handed to the frame loop (the start's
		/// `wait` lets them finish first).</summary>
		public static int Pending { get { return s_pending; } }

		readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
		readonly Uri m_uri;
		readonly HTTPMethods m_method;
		readonly OnRequestFinishedDelegate m_callback;

		public byte[] RawData { get; set; }
		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
		public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;

		public HTTPRequest(Uri uri, HTTPMethods methodType) { m_uri = uri; m_method = methodType; }

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get) { m_callback = callback; }

		public void SetHeader(string name, string value) { m_headers[name] = value; }

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Processing;
			Interlocked.Increment(ref s_pending);
			Task.Run(Exchange);
			return this;
		}

		async Task Exchange()
		{
			HTTPResponse response = null;
			var state = HTTPRequestStates.Error;
			using (var cancel = new CancellationTokenSource(Timeout))
			{
				try
				{
					var message = new HttpRequestMessage(Method(), m_uri);
					if (RawData != null) message.Content = new ByteArrayContent(RawData);
					foreach (var header in m_headers)
						if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
							message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					using (var reply = await s_client.SendAsync(message, cancel.Token))
					{
						response = new HTTPResponse { DataAsText = await reply.Content.ReadAsStringAsync(cancel.Token) };
						state = HTTPRequestStates.Finished;
					}
				}
				catch (Exception)
				{
					response = null;
					state = cancel.IsCancellationRequested ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
				}
			}
			Host.Post(() =>
			{
				State = state;
				if (m_callback != null) m_callback(this, response);
			});
			Interlocked.Decrement(ref s_pending);
		}

		HttpMethod Method()
		{
			switch (m_method)
			{
				case HTTPMethods.Post: return HttpMethod.Post;
				case HTTPMethods.Put: return HttpMethod.Put;
				default: return HttpMethod.Get;
			}
		}
	}
}
