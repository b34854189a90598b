using Assets.Target.App.Game.Systems.BootStarp;
using SC.App;
using UnityEngine;

namespace Assets.target.app.main
{
	// The object Unity starts: it launches the app's systems and updates them every frame.
	public class GameMain : MonoBehaviour
	{
		public SystemManager Systems { get; private set; }

		private void Start()
		{
			Systems = new SystemManager();
			Systems.Acquire<BootStarpSystem>().Launch();
		}

		private void Update()
		{
			Systems.Update(Time.deltaTime);
		}
	}
}
