// Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices: the marketplace licence answers trial (unpaid)
// and nobody is signed in; the storage device selector completes at once with the one device of Storage.cs.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
	public class GamerServicesComponent : GameComponent
	{
		public GamerServicesComponent(Game game) : base(game) { }
	}

	public static class Guide
	{
		// Only a test's own call may set this; the licence answers trial otherwise.
		public static bool SimulateTrialMode = true;
		public static bool IsTrialMode => SimulateTrialMode;
		public static bool IsVisible => false;

		class Completed : IAsyncResult
		{
			public object AsyncState { get; set; }
			public WaitHandle AsyncWaitHandle => null;
			public bool CompletedSynchronously => true;
			public bool IsCompleted => true;
		}

		public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
		{
			Completed result = new Completed { AsyncState = state };
			callback?.Invoke(result);
			return result;
		}

		public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result) => new StorageDevice();

		// The marketplace can't be reached: no purchase is ever made.
		public static void ShowMarketplace(PlayerIndex player) { }
	}

	public class SignedInGamer
	{
		public bool IsSignedInToLive => false;
	}

	public class SignedInGamerCollection
	{
		public SignedInGamer this[PlayerIndex index] => null;
	}

	public class Gamer
	{
		public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
	}
}
