// Stand-in for Best HTTP's BestHTTP.SocketIO client: hands on to the SocketIOClient package
// (socket.io protocol, Engine.IO 4). SocketManager(uri) connects to the uri's host directly (no
// proxy), with the uri's path as the socket.io path (e.g. http://localhost:3000/socket.io/).
// Handlers run on the engine stand-in's frame loop (Host.Post), as Best HTTP runs them on Unity's
// main thread; args[i] is the text of the i-th payload value: a string value as it is, anything
// else as its JSON text.
//
// Emit payload: the game emits its records as JSON text (data.ToString()). A string argument that
// is a JSON object or array is sent as that JSON value, so the server receives an object/array
// (not a string to parse again) and relays it; other arguments are sent as they are. Emits go out
// in order once the connection is up.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using SocketIOClient;
using SocketIOClient.Common;
using SocketIOClient.Protocol.WebSocket;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;
using Client = SocketIOClient.SocketIO;

namespace BestHTTP.SocketIO
{
	public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);

	/// <summary>An event as received (the game reads only the args).</summary>
	public class Packet { }

	public class SocketManager
	{
		public Socket Socket { get; private set; }

		public SocketManager(Uri uri)
		{
			var options = new SocketIOOptions { EIO = EngineIO.V4 };
			string path = uri.AbsolutePath.TrimEnd('/');
			if (path.Length > 0) options.Path = path;
			// Straight to the server, as Best HTTP's socket.io goes: the http_proxy setting that points
			// the HTTP requests at a stand-in does not apply here.
			var client = new Client(new Uri(uri.GetLeftPart(UriPartial.Authority)), options, services =>
			{
				services.AddSingleton(_ => new HttpClient(new HttpClientHandler { UseProxy = false }));
				services.AddSingleton(new WebSocketOptions { Proxy = new WebProxy() });
			});
			Socket = new Socket(client);
		}
	}

	public class Socket
	{
		class Handler
		{
			public SocketIOCallback callback;
			public bool once;
		}

		readonly Client m_client;
		readonly Dictionary<string, List<Handler>> m_handlers = new Dictionary<string, List<Handler>>();
		// Connection, then every emit and the disconnect, one after another.
		Task m_outgoing;

		internal Socket(Client p_client)
		{
			m_client = p_client;
			m_client.OnAny((name, context) =>
			{
				var packet = new Packet();
				object[] args = Values(context.RawText);
				Host.Post(() => Dispatch(name, packet, args));
				return Task.CompletedTask;
			});
			m_outgoing = Task.Run(() => Run(Task.CompletedTask, () => m_client.ConnectAsync(), "connect"));
		}

		public void On(string eventName, SocketIOCallback callback) { Listen(eventName, callback, false); }

		public void Once(string eventName, SocketIOCallback callback) { Listen(eventName, callback, true); }

		/// <summary>Removes every handler.</summary>
		public void Off() { m_handlers.Clear(); }

		public Socket Emit(string eventName, params object[] args)
		{
			var data = new List<object>();
			foreach (var arg in args ?? new object[0]) data.Add(ToPayload(arg));
			m_outgoing = Run(m_outgoing, () => data.Count == 0 ? m_client.EmitAsync(eventName) : m_client.EmitAsync(eventName, data), "emit " + eventName);
			return this;
		}

		/// <summary>The game disconnects as it quits (OnApplicationQuit): what it emitted goes out first.</summary>
		public void Disconnect()
		{
			m_outgoing = Run(m_outgoing, () => m_client.DisconnectAsync(), "disconnect");
			m_outgoing.Wait(TimeSpan.FromSeconds(2));
		}

		void Listen(string p_event, SocketIOCallback p_callback, bool p_once)
		{
			List<Handler> list;
			if (!m_handlers.TryGetValue(p_event, out list)) m_handlers[p_event] = list = new List<Handler>();
			list.Add(new Handler { callback = p_callback, once = p_once });
		}

		void Dispatch(string p_event, Packet p_packet, object[] p_args)
		{
			List<Handler> list;
			if (!m_handlers.TryGetValue(p_event, out list)) return;
			foreach (var handler in list.ToArray())
			{
				if (handler.once) list.Remove(handler);
				handler.callback(this, p_packet, p_args);
			}
		}

		static async Task Run(Task p_previous, Func<Task> p_step, string p_what)
		{
			await p_previous;
			try { await p_step(); }
			catch (Exception e) { Host.Post(() => Debug.Log("socket.io " + p_what + " failed: " + e.Message)); }
		}

		static object ToPayload(object p_arg)
		{
			var text = p_arg as string;
			if (text == null) return p_arg;
			string trimmed = text.TrimStart();
			if (!trimmed.StartsWith("{") && !trimmed.StartsWith("[")) return text;
			try
			{
				using (var doc = JsonDocument.Parse(text)) return doc.RootElement.Clone();
			}
			catch (JsonException) { return text; }
		}

		// The values after the event name in ["name", value, ...].
		static object[] Values(string p_raw)
		{
			var values = new List<object>();
			try
			{
				using (var doc = JsonDocument.Parse(p_raw))
				{
					if (doc.RootElement.ValueKind != JsonValueKind.Array) return new object[0];
					int i = 0;
					foreach (var item in doc.RootElement.EnumerateArray())
					{
						if (i++ == 0) continue;
						values.Add(item.ValueKind == JsonValueKind.String ? item.GetString() : item.GetRawText());
					}
				}
			}
			catch (JsonException) { }
			return values.ToArray();
		}
	}
}
