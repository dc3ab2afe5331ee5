// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Net: a System Link network inside one process.
// Each NetworkSession is one console's view; sessions are found and joined in this process, packets go through queues.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
	/// <summary>
	/// Only SystemLink in this stub; XNA also has Local, PlayerMatch and Ranked.
	/// </summary>
	public enum NetworkSessionType { SystemLink }

	/// <summary>
	/// Only InOrder here, and SendData ignores the option; XNA also has None, Reliable,
	/// ReliableInOrder and Chat.
	/// </summary>
	public enum SendDataOptions { InOrder }

	/// <summary>
	/// Holds no values in this stub; XNA's can carry session values to match on when finding
	/// sessions.
	/// </summary>
	public class NetworkSessionProperties { }

	public class GamerJoinedEventArgs : EventArgs
	{
		public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
		public NetworkGamer Gamer { get; }
	}

	public class NetworkSessionEndedEventArgs : EventArgs { }

	public class PacketWriter : BinaryWriter
	{
		public PacketWriter() : base(new MemoryStream()) { }
	}

	public class PacketReader : BinaryReader
	{
		public PacketReader() : base(new MemoryStream()) { }
		public int Position => (int)BaseStream.Position;
		public int Length => (int)BaseStream.Length;
	}

	public class NetworkGamer
	{
		internal NetworkGamer(byte id, bool isHost) { Id = id; IsHost = isHost; }
		public byte Id { get; }
		public bool IsHost { get; }
		public bool IsLocal => this is LocalNetworkGamer;
	}

	public class LocalNetworkGamer : NetworkGamer
	{
		readonly NetworkSession session;
		internal readonly Queue<(byte[] data, byte sender)> inbox = new();

		internal LocalNetworkGamer(NetworkSession session, byte id, bool isHost) : base(id, isHost) { this.session = session; }

		public bool IsDataAvailable => inbox.Count > 0;

		// as XNA: to every gamer in the session, the sender included; empties the writer
		public void SendData(PacketWriter data, SendDataOptions options)
		{
			byte[] packet = ((MemoryStream)data.BaseStream).ToArray();
			data.BaseStream.SetLength(0);
			foreach (NetworkSession console in session.link.consoles)
				console.LocalGamers[0].inbox.Enqueue((packet, Id));
		}

		public void ReceiveData(PacketReader data, out NetworkGamer sender)
		{
			(byte[] packet, byte id) = inbox.Dequeue();
			data.BaseStream.SetLength(0);
			data.BaseStream.Write(packet);
			data.BaseStream.Position = 0;
			sender = session.FindGamerById(id);
		}
	}

	public class AvailableNetworkSession
	{
		internal NetworkSessionType type;
		internal int maxGamers;
		internal byte nextId;
		internal readonly List<NetworkSession> consoles = new();
	}

	public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
	{
		internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list) : base(list) { }
		public void Dispose() { }
	}

	public class NetworkSession : IDisposable
	{
		static readonly List<AvailableNetworkSession> open = new();

		internal AvailableNetworkSession link;
		readonly List<NetworkGamer> allGamers = new();
		readonly Queue<EventArgs> events = new();

		public event EventHandler<GamerJoinedEventArgs> GamerJoined;
		public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

		NetworkSession(AvailableNetworkSession link)
		{
			this.link = link;
			LocalNetworkGamer local = new LocalNetworkGamer(this, link.nextId++, link.consoles.Count == 0);
			foreach (NetworkSession console in link.consoles)
			{
				Add(new NetworkGamer(console.LocalGamers[0].Id, console.IsHost));
				console.Add(new NetworkGamer(local.Id, false));
			}
			Add(local);
			LocalGamers = new ReadOnlyCollection<LocalNetworkGamer>(new[] { local });
			link.consoles.Add(this);
		}

		void Add(NetworkGamer gamer)
		{
			allGamers.Add(gamer);
			events.Enqueue(new GamerJoinedEventArgs(gamer));
		}

		/// <summary>
		/// maxLocalGamers is ignored: each session here has exactly one local gamer, where XNA
		/// allows several.
		/// </summary>
		public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers)
		{
			AvailableNetworkSession link = new AvailableNetworkSession { type = sessionType, maxGamers = maxGamers };
			open.Add(link);
			return new NetworkSession(link);
		}

		public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
		{
			return new AvailableNetworkSessionCollection(open.FindAll(s => s.type == sessionType && s.consoles.Count < s.maxGamers));
		}

		public static NetworkSession Join(AvailableNetworkSession availableSession)
		{
			return new NetworkSession(availableSession);
		}

		public ReadOnlyCollection<LocalNetworkGamer> LocalGamers { get; }
		public ReadOnlyCollection<NetworkGamer> AllGamers => allGamers.AsReadOnly();
		public NetworkGamer Host => allGamers.Find(g => g.IsHost);
		public bool IsHost => LocalGamers[0].IsHost;

		public NetworkGamer FindGamerById(byte gamerId)
		{
			return allGamers.Find(g => g.Id == gamerId);
		}

		// as XNA, events are raised from Update
		public void Update()
		{
			while (link != null && events.Count > 0)
			{
				EventArgs e = events.Dequeue();
				if (e is GamerJoinedEventArgs joined)
					GamerJoined?.Invoke(this, joined);
				else
					SessionEnded?.Invoke(this, (NetworkSessionEndedEventArgs)e);
			}
		}

		// the host leaving ends the session for the others; a client leaving just drops its gamer
		public void Dispose()
		{
			if (link == null)
				return;
			link.consoles.Remove(this);
			foreach (NetworkSession console in link.consoles)
			{
				if (IsHost)
					console.events.Enqueue(new NetworkSessionEndedEventArgs());
				else
					console.allGamers.Remove(console.FindGamerById(LocalGamers[0].Id));
			}
			if (IsHost)
				open.Remove(link);
			link = null;
		}
	}
}
