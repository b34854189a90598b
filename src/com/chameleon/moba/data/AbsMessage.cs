using Sfs2X.Entities.Data;

namespace com.chameleon.moba.data
{
	// A message to the battle server: its name is its type's name, its data the fields set on it.
	public abstract class AbsMessage
	{
		protected SFSObject mData = new SFSObject();

		public string getName()
		{
			return GetType().Name;
		}

		public object encode()
		{
			return mData;
		}

		public void Recycle()
		{
			mData = new SFSObject();
		}
	}
}
