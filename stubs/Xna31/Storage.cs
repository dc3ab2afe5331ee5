// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Storage: one storage device, always connected, whose containers
// are real folders under the user's documents folder (SavedGames/<name>), so saved files persist between runs.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
	public class StorageDevice
	{
		public bool IsConnected => true;

		public StorageContainer OpenContainer(string titleName) => new StorageContainer(titleName);
	}

	public class StorageContainer : IDisposable
	{
		public string Path { get; }

		public StorageContainer(string titleName)
		{
			Path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify), "SavedGames", titleName);
			Directory.CreateDirectory(Path);
		}

		public void Dispose() { }
	}
}
