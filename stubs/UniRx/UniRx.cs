// Stand-in for the UniRx package: its reactive properties, subjects and the operators the scripts
// call, as a facade over System.Reactive. Timers run on the engine's scaled time, frame counters
// and value polls on its frames (EngineLoop below).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using UnityEngine;
using UniRx.Triggers;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>
    /// Subjects, reactive properties and the Rx operators wrap System.Reactive, while time and
    /// frames come from EngineLoop. Host's timer pass ticks EngineScheduler and then the per-frame
    /// list, its late-update pass runs the late list, and Host.reset drops all pending work.
    /// Trigger components turn engine messages into subjects and are added to a GameObject the
    /// first time they are asked for.
    /// </summary>
    public struct Unit { public static readonly Unit Default = default; }

    public interface ISubject<T> : IObserver<T>, IObservable<T> { }

    public sealed class Subject<T> : ISubject<T>, IDisposable
    {
        readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();
        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }

    public sealed class CompositeDisposable : IDisposable
    {
        readonly List<IDisposable> items = new List<IDisposable>();
        bool disposed;
        public void Add(IDisposable item) { if (disposed) item.Dispose(); else items.Add(item); }
        // Disposes every item and empties the container, which stays usable.
        public void Clear() { var all = items.ToArray(); items.Clear(); foreach (var d in all) d.Dispose(); }
        public void Dispose() { disposed = true; Clear(); }
    }

    // Sends its value on subscribe, then each change.
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        [SerializeField] T value;
        /// <summary>
        /// Observers live in a plain list and the class has no Dispose, so subscribers never get
        /// OnCompleted, unlike UniRx's ReactiveProperty, which is IDisposable.
        /// </summary>
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) { value = initialValue; }
        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                SetValueAndForceNotify(value);
            }
        }
        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            foreach (var o in observers.ToArray()) o.OnNext(value);
        }
        public IDisposable Subscribe(IObserver<T> observer)
        {
            observers.Add(observer);
            observer.OnNext(value);
            return Disposable.Create(() => observers.Remove(observer));
        }
    }

    [Serializable] public class IntReactiveProperty : ReactiveProperty<int> { public IntReactiveProperty() { } public IntReactiveProperty(int v) : base(v) { } }
    [Serializable] public class BoolReactiveProperty : ReactiveProperty<bool> { public BoolReactiveProperty() { } public BoolReactiveProperty(bool v) : base(v) { } }
    [Serializable] public class FloatReactiveProperty : ReactiveProperty<float> { public FloatReactiveProperty() { } public FloatReactiveProperty(float v) : base(v) { } }
    [Serializable] public class Vector3ReactiveProperty : ReactiveProperty<Vector3> { public Vector3ReactiveProperty() { } public Vector3ReactiveProperty(Vector3 v) : base(v) { } }

    public static class Observable
    {
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, EngineLoop.scheduler);
        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, EngineLoop.scheduler);

        public static IObservable<long> TimerFrame(int dueTimeFrameCount) => Rx.Create<long>(o =>
        {
            int due = Time.frameCount + dueTimeFrameCount;
            var d = new SerialDisposable();
            d.Disposable = EngineLoop.Add(EngineLoop.update, () =>
            {
                if (Time.frameCount < due) return;
                d.Dispose();
                o.OnNext(0); o.OnCompleted();
            });
            return d;
        });

        /// <summary>
        /// Each value sent is Time.frameCount, whereas UniRx's EveryLateUpdate counts its own ticks
        /// from zero.
        /// </summary>
        public static IObservable<long> EveryLateUpdate() => Rx.Create<long>(o => EngineLoop.Add(EngineLoop.late, () => o.OnNext(Time.frameCount)));

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector) => Rx.Select(source, selector);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> Sample<T>(this IObservable<T> source, TimeSpan interval) => Rx.Sample(source, interval, EngineLoop.scheduler);
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);
        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe) =>
            Rx.Defer(() => { onSubscribe(); return source; });

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target) => source.TakeUntilDisable(target.gameObject);
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, GameObject target) =>
            Rx.TakeUntil(source, target.GetOrAdd<ObservableEnableTrigger>().OnDisableAsObservable());

        // Polled each frame; the first value is sent at once. Ends when an engine object source is destroyed.
        public static IObservable<P> ObserveEveryValueChanged<S, P>(this S source, Func<S, P> propertySelector) where S : class => Rx.Create<P>(o =>
        {
            var current = propertySelector(source);
            o.OnNext(current);
            var d = new SerialDisposable();
            d.Disposable = EngineLoop.Add(EngineLoop.update, () =>
            {
                if (source is UnityEngine.Object u && !u) { d.Dispose(); o.OnCompleted(); return; }
                var v = propertySelector(source);
                if (EqualityComparer<P>.Default.Equals(v, current)) return;
                current = v;
                o.OnNext(v);
            });
            return d;
        });
    }

    public static class ObserverExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext);
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable { container.Add(disposable); return disposable; }
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable => disposable.AddTo(component.gameObject);
        // Disposed when the object is destroyed.
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject) gameObject.disposeOnDestroy.Add(disposable); else disposable.Dispose();
            return disposable;
        }
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this UnityEngine.UI.Button button) => Rx.Create<Unit>(o =>
        {
            UnityEngine.Events.UnityAction call = () => o.OnNext(Unit.Default);
            button.onClick.AddListener(call);
            return Disposable.Create(() => button.onClick.RemoveListener(call));
        });

        // Sends the current value at once, then each change.
        public static IObservable<float> OnValueChangedAsObservable(this UnityEngine.UI.Slider slider) => Rx.Create<float>(o =>
        {
            UnityEngine.Events.UnityAction<float> call = o.OnNext;
            o.OnNext(slider.value);
            slider.onValueChanged.AddListener(call);
            return Disposable.Create(() => slider.onValueChanged.RemoveListener(call));
        });
    }

    // The engine's side of the facade: a scheduler on scaled time, per-frame and late-update callbacks.
    static class EngineLoop
    {
        internal static readonly EngineScheduler scheduler = new EngineScheduler();
        internal static readonly List<Action> update = new List<Action>(), late = new List<Action>();

        static EngineLoop()
        {
            Host.timers += () => { scheduler.Tick(); Run(update); };
            Host.lateUpdate += () => Run(late);
            Host.reset += () => { scheduler.Clear(); update.Clear(); late.Clear(); };
        }

        internal static IDisposable Add(List<Action> list, Action action) { list.Add(action); return Disposable.Create(() => list.Remove(action)); }

        internal static void Run(IEnumerable<Action> actions)
        {
            foreach (var a in actions.ToArray())
                try { a(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }
    }

    sealed class EngineScheduler : System.Reactive.Concurrency.IScheduler
    {
        sealed class Item { public float due; public long order; public Action run; }
        readonly List<Item> queue = new List<Item>();
        long count;
        static readonly DateTimeOffset start = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        public DateTimeOffset Now => start + TimeSpan.FromSeconds(Time.time);
        public IDisposable Schedule<S>(S state, Func<System.Reactive.Concurrency.IScheduler, S, IDisposable> action) => Schedule(state, TimeSpan.Zero, action);
        public IDisposable Schedule<S>(S state, DateTimeOffset dueTime, Func<System.Reactive.Concurrency.IScheduler, S, IDisposable> action) => Schedule(state, dueTime - Now, action);
        public IDisposable Schedule<S>(S state, TimeSpan dueTime, Func<System.Reactive.Concurrency.IScheduler, S, IDisposable> action)
        {
            var inner = new SingleAssignmentDisposable();
            var item = new Item { due = Time.time + (float)Math.Max(0, dueTime.TotalSeconds), order = count++ };
            item.run = () => { if (!inner.IsDisposed) inner.Disposable = action(this, state); };
            queue.Add(item);
            return Disposable.Create(() => { queue.Remove(item); inner.Dispose(); });
        }

        internal void Tick()
        {
            for (int guard = 0; guard < 100000; guard++)
            {
                var next = queue.Where(i => i.due <= Time.time + 1e-5f).OrderBy(i => i.due).ThenBy(i => i.order).FirstOrDefault();
                if (next == null) return;
                queue.Remove(next);
                EngineLoop.Run(new[] { next.run });
            }
        }

        internal void Clear() => queue.Clear();
    }
}

namespace UniRx.Triggers
{
    public class ObservableEnableTrigger : MonoBehaviour
    {
        readonly UniRx.Subject<Unit> onEnable = new UniRx.Subject<Unit>(), onDisable = new UniRx.Subject<Unit>();
        void OnEnable() => onEnable.OnNext(Unit.Default);
        void OnDisable() => onDisable.OnNext(Unit.Default);
        public IObservable<Unit> OnEnableAsObservable() => onEnable;
        public IObservable<Unit> OnDisableAsObservable() => onDisable;
    }

    public class ObservableTriggerTrigger : MonoBehaviour
    {
        readonly UniRx.Subject<Collider> enter = new UniRx.Subject<Collider>(), exit = new UniRx.Subject<Collider>();
        void OnTriggerEnter(Collider other) => enter.OnNext(other);
        void OnTriggerExit(Collider other) => exit.OnNext(other);
        public IObservable<Collider> OnTriggerEnterAsObservable() => enter;
        public IObservable<Collider> OnTriggerExitAsObservable() => exit;
    }

    public class ObservablePointerTrigger : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler, UnityEngine.EventSystems.IDragHandler
    {
        /// <summary>
        /// One component serves down, up and drag here, where UniRx adds a separate trigger for
        /// each event. Because this one implements IDragHandler, the object also takes drag events
        /// as soon as any of the three streams is asked for.
        /// </summary>
        readonly UniRx.Subject<UnityEngine.EventSystems.PointerEventData> down = new(), up = new(), drag = new();
        public void OnPointerDown(UnityEngine.EventSystems.PointerEventData e) => down.OnNext(e);
        public void OnPointerUp(UnityEngine.EventSystems.PointerEventData e) => up.OnNext(e);
        public void OnDrag(UnityEngine.EventSystems.PointerEventData e) => drag.OnNext(e);
        public IObservable<UnityEngine.EventSystems.PointerEventData> OnPointerDownAsObservable() => down;
        public IObservable<UnityEngine.EventSystems.PointerEventData> OnPointerUpAsObservable() => up;
        public IObservable<UnityEngine.EventSystems.PointerEventData> OnDragAsObservable() => drag;
    }

    public static class ObservableTriggerExtensions
    {
        internal static T GetOrAdd<T>(this GameObject go) where T : Component
        {
            var t = go.GetComponent<T>();
            return t ? t : go.AddComponent<T>();
        }

        public static IObservable<Unit> OnEnableAsObservable(this GameObject go) => go.GetOrAdd<ObservableEnableTrigger>().OnEnableAsObservable();
        public static IObservable<Collider> OnTriggerEnterAsObservable(this GameObject go) => go.GetOrAdd<ObservableTriggerTrigger>().OnTriggerEnterAsObservable();
        public static IObservable<Collider> OnTriggerExitAsObservable(this GameObject go) => go.GetOrAdd<ObservableTriggerTrigger>().OnTriggerExitAsObservable();
        public static IObservable<UnityEngine.EventSystems.PointerEventData> OnPointerDownAsObservable(this Component c) => c.gameObject.GetOrAdd<ObservablePointerTrigger>().OnPointerDownAsObservable();
        public static IObservable<UnityEngine.EventSystems.PointerEventData> OnPointerUpAsObservable(this Component c) => c.gameObject.GetOrAdd<ObservablePointerTrigger>().OnPointerUpAsObservable();
        public static IObservable<UnityEngine.EventSystems.PointerEventData> OnDragAsObservable(this Component c) => c.gameObject.GetOrAdd<ObservablePointerTrigger>().OnDragAsObservable();
    }
}
