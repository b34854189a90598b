/*
 * Builds windows in steps. Create makes the view, lets OnInitialize set Root, and runs
 * OnInitializeComponent and then OnLoaded only when a Root was set. Show and Hide toggle Root's
 * active state and call OnShow or OnHide. Close runs OnUnloaded, disposes every registered
 * subscription and destroys Root.
 */
using System;
using System.Collections.Generic;
using SC.App;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SC.View
{
	// A window: its Root is the clone of its view bundle.
	public class UIView
	{
		private readonly CompositeDisposable mDisposables = new CompositeDisposable();

		protected UIView()
		{
		}

		protected string AssetPath { get; set; }
		protected GameObject Root { get; set; }
		protected ICollection<IDisposable> Disposables { get { return mDisposables; } }
		protected BaseSystem OwnerSystem { get; private set; }

		public static T Create<T>(object parent = null) where T : UIView, new()
		{
			// The public overload leaves OwnerSystem null; only code in this assembly can pass an
			// owner.
			return Create<T>(parent, null);
		}

		internal static T Create<T>(object parent, BaseSystem owner) where T : UIView, new()
		{
			var view = new T();
			view.OwnerSystem = owner;
			view.OnInitialize();
			// If OnInitialize set no Root, component setup and OnLoaded are skipped and the view
			// is still returned. Show and Hide need a Root, because they read its active state.
			if (view.Root != null)
			{
				view.OnInitializeComponent();
				view.OnLoaded();
			}
			return view;
		}

		protected virtual void OnInitialize()
		{
		}

		protected virtual void OnInitializeComponent()
		{
		}

		protected virtual void OnLoaded()
		{
		}

		protected virtual void OnUnloaded()
		{
		}

		protected virtual void OnShow()
		{
		}

		protected virtual void OnHide()
		{
		}

		// Show and Hide change a visible window only when it is hidden, and the other way round.
		public void Show()
		{
			if (!Root.activeSelf)
			{
				Root.SetActive(true);
				OnShow();
			}
		}

		public void Hide()
		{
			if (Root.activeSelf)
			{
				Root.SetActive(false);
				OnHide();
			}
		}

		public void Close()
		{
			OnUnloaded();
			// A disposed CompositeDisposable also disposes at once anything added to Disposables
			// afterwards.
			mDisposables.Dispose();
			GameObject.Destroy(Root);
			Root = null;
		}

		protected Button ListenButtonClick(GameObject go, Action onClick)
		{
			var button = go.GetComponent<Button>();
			button.onClick.AddListener(() => onClick());
			return button;
		}
	}
}
