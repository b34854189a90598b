namespace SC.Sync
{
	public static class SyncConfig
	{
		// The version of the battle sync protocol this client speaks.
		public const int SYNC_CLIENT_VERSION = 3;
	}
}
