/*
 * Creates a system on its first Acquire and returns that one afterwards. Systems are updated in
 * the order they were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SC.App
{
	public class SystemManager
	{
		private readonly List<BaseSystem> mSystems = new List<BaseSystem>();

		public T Acquire<T>() where T : BaseSystem
		{
			var system = mSystems.OfType<T>().FirstOrDefault();
			if (system == null)
			{
				system = (T)Activator.CreateInstance(typeof(T), this);
				mSystems.Add(system);
			}
			return system;
		}

		public void Update(float delta)
		{
			// A copy is walked so systems can be acquired or dismissed during updates; a system
			// dismissed earlier in the pass is skipped.
			foreach (var system in mSystems.ToList())
			{
				if (mSystems.Contains(system))
				{
					system.Update(delta);
				}
			}
		}

		public void Dismiss(BaseSystem system)
		{
			if (mSystems.Remove(system))
			{
				system.Unloaded();
			}
		}
	}
}
