// Replacement for the SmartFoxServer 2X client API (Sfs2X), written from what the Ahorcado scripts call: a real
// TCP connection made in the background, requests sent as JSON lines, and the server's answers queued as
// events that ProcessEvents runs on the caller's thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
	public class SmartFox
	{
		readonly bool debug;
		readonly Dictionary<string, List<EventListenerDelegate>> oyentes = new Dictionary<string, List<EventListenerDelegate>>();
		readonly ConcurrentQueue<BaseEvent> cola = new ConcurrentQueue<BaseEvent>();
		TcpClient tcp;
		StreamWriter escritor;
		volatile bool conectado, conectando, cerradoPorCliente;

		public SmartFox(bool debug) { this.debug = debug; }

		public bool IsConnected { get { return conectado; } }
		public bool IsConnecting { get { return conectando; } }
		public Room LastJoinedRoom { get; private set; }

		public void AddEventListener(string eventType, EventListenerDelegate listener)
		{
			if (!oyentes.ContainsKey(eventType)) oyentes[eventType] = new List<EventListenerDelegate>();
			oyentes[eventType].Add(listener);
		}

		public void RemoveAllEventListeners() { oyentes.Clear(); }

		void Log(LogLevel nivel, string mensaje)
		{
			if (debug || nivel != LogLevel.DEBUG) Console.WriteLine("[SFS " + nivel + "] " + mensaje);
		}

		void Encolar(string tipo, params object[] pares)
		{
			Dictionary<string, object> p = new Dictionary<string, object>();
			for (int i = 0; i < pares.Length; i += 2) p[(string)pares[i]] = pares[i + 1];
			cola.Enqueue(new SFSEvent(tipo, p));
		}

		public void Connect(string host, int port)
		{
			conectando = true;
			Task.Run(async () =>
			{
				TcpClient c = new TcpClient { NoDelay = true };
				try { await c.ConnectAsync(host, port); }
				catch (Exception e)
				{
					conectando = false;
					Encolar(SFSEvent.CONNECTION, "success", false, "message", e.Message);
					return;
				}
				tcp = c;
				escritor = new StreamWriter(c.GetStream());
				conectado = true;
				conectando = false;
				Encolar(SFSEvent.CONNECTION, "success", true, "message", "");
				Leer(new StreamReader(c.GetStream()));
			});
		}

		void Leer(StreamReader lector)
		{
			try
			{
				for (SFSObject m = WireLine.Read(lector); m != null; m = WireLine.Read(lector))
				{
					switch (m.GetUtfString("t"))
					{
						case "login": Encolar(SFSEvent.LOGIN, "user", new SFSUser(m.GetUtfString("user")), "zone", m.GetUtfString("zone"), "data", m.GetSFSObject("data")); break;
						case "join": Encolar(SFSEvent.ROOM_JOIN, "room", new Room(m.GetUtfString("room"))); break;
						case "exit": Encolar(SFSEvent.USER_EXIT_ROOM, "room", new Room(m.GetUtfString("room")), "user", new SFSUser(m.GetUtfString("user"))); break;
						case "ext": Encolar(SFSEvent.EXTENSION_RESPONSE, "cmd", m.GetUtfString("cmd"), "params", m.GetSFSObject("params")); break;
					}
				}
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
			conectado = false;
			if (!cerradoPorCliente) Encolar(SFSEvent.CONNECTION_LOST, "reason", "server");
		}

		public void Send(BaseRequest request)
		{
			if (!conectado)
			{
				Log(LogLevel.INFO, "not connected: " + request.GetType().Name + " dropped");
				return;
			}
			Log(LogLevel.DEBUG, "send " + request.Message.ToJson());
			try { WireLine.Write(escritor, request.Message); }
			catch (IOException) { }
			catch (ObjectDisposedException) { }
		}

		public void ProcessEvents()
		{
			while (cola.TryDequeue(out BaseEvent e))
			{
				if (e.Type == SFSEvent.ROOM_JOIN) LastJoinedRoom = (Room)e.Params["room"];
				if (oyentes.TryGetValue(e.Type, out List<EventListenerDelegate> l))
					foreach (EventListenerDelegate f in l.ToArray()) f(e);
			}
		}

		/// <summary>
		/// Sets cerradoPorCliente, so Leer queues no CONNECTION_LOST. The real client reports a
		/// manual disconnection through that event.
		/// </summary>
		public void Disconnect()
		{
			cerradoPorCliente = true;
			conectado = false;
			tcp?.Close();
		}

		/// <summary>
		/// Here this only calls Disconnect, so no CONNECTION_LOST follows. The real KillConnection
		/// simulates an abrupt drop and fires that event.
		/// </summary>
		public void KillConnection() { Disconnect(); }
	}
}

namespace Sfs2X.Core
{
	public delegate void EventListenerDelegate(BaseEvent evt);

	public class BaseEvent
	{
		public BaseEvent(string type, IDictionary<string, object> args) { Type = type; Params = args; }

		public string Type { get; }
		public IDictionary<string, object> Params { get; }
	}

	public class SFSEvent : BaseEvent
	{
		public const string CONNECTION = "connection";
		public const string CONNECTION_LOST = "connectionLost";
		public const string CONNECTION_RETRY = "connectionRetry";
		public const string SOCKET_ERROR = "socketError";
		public const string LOGIN = "login";
		public const string LOGOUT = "logout";
		public const string ROOM_JOIN = "roomJoin";
		public const string USER_EXIT_ROOM = "userExitRoom";
		public const string EXTENSION_RESPONSE = "extensionResponse";

		public SFSEvent(string type, IDictionary<string, object> args) : base(type, args) { }
	}
}

namespace Sfs2X.Logging
{
	/// <summary>
	/// Only two levels exist in this stub; the real Sfs2X LogLevel also has WARN and ERROR.
	/// </summary>
	public enum LogLevel { DEBUG, INFO }
}

namespace Sfs2X.Entities
{
	public class Room
	{
		public Room(string name) { Name = name; }

		public string Name { get; }
	}

	public class SFSUser
	{
		public SFSUser(string name) { Name = name; }

		public string Name { get; }
	}
}

namespace Sfs2X.Requests
{
	// Each request is the message that goes on the wire: "t" names its kind.
	public abstract class BaseRequest
	{
		protected BaseRequest(string tipo) { Message.PutUtfString("t", tipo); }

		public SFSObject Message { get; } = new SFSObject();
	}

	public class LoginRequest : BaseRequest
	{
		public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters) : base("login")
		{
			Message.PutUtfString("user", userName);
			Message.PutUtfString("password", password);
			Message.PutUtfString("zone", zoneName);
			Message.PutSFSObject("params", parameters);
		}
	}

	public class JoinRoomRequest : BaseRequest
	{
		public JoinRoomRequest(string id) : base("join") { Message.PutUtfString("room", id); }
	}

	public class ExtensionRequest : BaseRequest
	{
		public ExtensionRequest(string extCmd, ISFSObject parameters, Room room) : base("ext")
		{
			Message.PutUtfString("cmd", extCmd);
			Message.PutSFSObject("params", parameters);
			Message.PutUtfString("room", room?.Name);
		}
	}
}
