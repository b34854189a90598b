/*
 * Base for systems owned by a SystemManager, which drives Update and, on dismissal, Unloaded;
 * subclasses extend OnUpdate and OnUnloaded.
 */
using SC.View;

namespace SC.App
{
	public class BaseSystem : Module
	{
		protected BaseSystem(SystemManager systemMgr)
		{
			Manager = systemMgr;
		}

		public SystemManager Manager { get; private set; }

		protected T CreateView<T>() where T : UIView, new()
		{
			return UIView.Create<T>(null, this);
		}

		protected void Dismiss()
		{
			Manager.Dismiss(this);
		}

		internal void Unloaded()
		{
			// Leaves Module lookup before OnUnloaded runs.
			Unload();
			OnUnloaded();
		}

		internal void Update(float delta)
		{
			OnUpdate(delta);
		}

		protected virtual void OnUnloaded()
		{
		}

		protected virtual void OnUpdate(float delta)
		{
		}
	}
}
