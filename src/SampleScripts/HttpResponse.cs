using UnityEngine;
using SC.Basic.Json;

namespace Assets.Target.App.Game.Systems.Net
{
	public class HttpResponse
	{	

		public enum StateType {
			Error = 0,
			OK,
		}

		internal HttpResponse() {			
		}		

		public StateType State {
			get; internal set;
		}

		public JSONObject Data {
			get; internal set;
		}
	}
}
