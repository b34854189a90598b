/*
 * Owns the two network clients, creating an SFS client and an HTTP client at construction. The
 * HTTP client registers itself as the static HttpClient singleton.
 */
using UnityEngine;
using SC.App;
using Assets.Target.App.Game.Systems.Net;
using SC.Sync;
using Assets.Target.App.Game.Systems.Device;

namespace Assets.Target.App.Game.Systems.Net
{	
	public class NetSystem : BaseSystem
	{		
		private HttpClient mHttpClient;		
		private SFSClient mSFSClient;

		public NetSystem (SystemManager systemMgr) : base(systemMgr)
		{			
			mSFSClient = new SFSClient ();

			mHttpClient= new HttpClient (this);
		}

		public HttpClient HTTP {
			get { return mHttpClient; }		
		}

		public SFSClient SFS {
			get { return mSFSClient; }
		}
	}
}
