// Stand-in for UniRx: the observables the game calls (FromCoroutine, EveryUpdate, Subscribe,
// CancellationToken, CompositeDisposable), run by Unity's frame loop as UniRx's MainThreadDispatcher is.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public interface IObserver<T>
    {
        void OnNext(T value);
        void OnCompleted();
    }

    public interface IObservable<T>
    {
        IDisposable Subscribe(IObserver<T> observer);
    }

    public class BooleanDisposable : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    public struct CancellationToken
    {
        private readonly BooleanDisposable mSource;

        public CancellationToken(BooleanDisposable source)
        {
            mSource = source;
        }

        public bool IsCancellationRequested { get { return mSource != null && mSource.IsDisposed; } }
    }

    public class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        private readonly List<IDisposable> mItems = new List<IDisposable>();

        public int Count { get { return mItems.Count; } }
        public bool IsReadOnly { get { return false; } }

        /// <summary>
        /// Adding after Dispose just stores the item here, while UniRx disposes an item added to an
        /// already disposed composite at once.
        /// </summary>
        public void Add(IDisposable item)
        {
            mItems.Add(item);
        }

        /// <summary>
        /// Removing only takes the item out of the list; UniRx's Remove also disposes the removed
        /// item.
        /// </summary>
        public bool Remove(IDisposable item)
        {
            return mItems.Remove(item);
        }

        /// <summary>
        /// Clearing forgets the items without disposing them, unlike UniRx, whose Clear disposes
        /// every item it removes.
        /// </summary>
        public void Clear()
        {
            mItems.Clear();
        }

        public bool Contains(IDisposable item)
        {
            return mItems.Contains(item);
        }

        public void CopyTo(IDisposable[] array, int index)
        {
            mItems.CopyTo(array, index);
        }

        public void Dispose()
        {
            foreach (var item in mItems)
            {
                item.Dispose();
            }
            mItems.Clear();
        }

        public IEnumerator<IDisposable> GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }

    // The hidden object on which UniRx runs its coroutines and per-frame streams.
    internal class MainThreadDispatcher : MonoBehaviour
    {
        private static MainThreadDispatcher sInstance;
        internal static readonly List<Action> UpdateStreams = new List<Action>();

        internal static MainThreadDispatcher Instance
        {
            get
            {
                if (sInstance == null)
                {
                    UpdateStreams.Clear();
                    sInstance = new GameObject("MainThreadDispatcher").AddComponent<MainThreadDispatcher>();
                }
                return sInstance;
            }
        }

        private void Update()
        {
            foreach (var stream in UpdateStreams.ToArray())
            {
                stream();
            }
        }
    }

    internal class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> mSubscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
        {
            mSubscribe = subscribe;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return mSubscribe(observer);
        }
    }

    internal class AnonymousObserver<T> : IObserver<T>
    {
        private readonly Action<T> mOnNext;

        public AnonymousObserver(Action<T> onNext)
        {
            mOnNext = onNext;
        }

        public void OnNext(T value)
        {
            mOnNext(value);
        }

        public void OnCompleted()
        {
        }
    }

    internal class ActionDisposable : IDisposable
    {
        private Action mDispose;

        public ActionDisposable(Action dispose)
        {
            mDispose = dispose;
        }

        public void Dispose()
        {
            mDispose?.Invoke();
            mDispose = null;
        }
    }

    public static class Observable
    {
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
        {
            return new AnonymousObservable<T>(observer =>
            {
                var cancel = new BooleanDisposable();
                // Disposing the subscription only raises the token, so the coroutine runs on until
                // it checks the token itself; UniRx also stops stepping a cancelled coroutine.
                MainThreadDispatcher.Instance.StartCoroutine(coroutine(observer, new CancellationToken(cancel)));
                return cancel;
            });
        }

        public static IObservable<long> EveryUpdate()
        {
            return new AnonymousObservable<long>(observer =>
            {
                long count = 0;
                Action stream = () => observer.OnNext(count++);
                MainThreadDispatcher.Instance.enabled = true;
                MainThreadDispatcher.UpdateStreams.Add(stream);
                return new ActionDisposable(() => MainThreadDispatcher.UpdateStreams.Remove(stream));
            });
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext));
        }
    }
}
