namespace SC.Basic.Config
{
	// Hands out increasing ids, counted per type.
	public static class TypedIDGenerator<T>
	{
		private static long sLastID;

		public static long NextID
		{
			get { return ++sLastID; }
		}
	}
}
