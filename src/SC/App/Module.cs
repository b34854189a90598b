using System;
using System.Collections.Generic;
using System.Linq;

namespace SC.App
{
	// A loaded part of the app that others find by its type.
	public class Module
	{
		private static readonly List<Module> sModules = new List<Module>();

		protected Module()
		{
			sModules.Add(this);
		}

		public static T FindModule<T>()
		{
			return sModules.OfType<T>().LastOrDefault();
		}

		protected void Unload()
		{
			sModules.Remove(this);
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class WindowAttribute : Attribute
	{
		public WindowAttribute(Type windowType, bool flag)
		{
		}
	}
}
