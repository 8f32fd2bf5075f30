// Stand-in for the RSG promise library (namespace RSG): a small working promise, synchronous once settled.
using System;
using System.Collections.Generic;

namespace RSG
{
    public interface IPromise
    {
        IPromise Then(Action onResolved);
        IPromise Then(Func<IPromise> onResolved);
        IPromise<C> Then<C>(Func<IPromise<C>> onResolved);
        IPromise Catch(Action<Exception> onRejected);
    }

    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);
        IPromise<C> Then<C>(Func<T, C> onResolved);
        IPromise<C> Then<C>(Func<T, IPromise<C>> onResolved);
        IPromise Then(Func<T, IPromise> onResolved);
        IPromise<T> Catch(Action<Exception> onRejected);
        IPromise<T> Catch(Func<Exception, T> onRejected);
    }

    public class Promise<T> : IPromise<T>
    {
        int _state; // 0 pending, 1 resolved, 2 rejected
        T _value;
        Exception _error;
        List<Action> _waiting = new List<Action>();

        public static IPromise<T> Resolved(T value) { var p = new Promise<T>(); p.Resolve(value); return p; }
        public static IPromise<T> Rejected(Exception ex) { var p = new Promise<T>(); p.Reject(ex); return p; }

        public void Resolve(T value) => Settle(1, value, null);
        public void Reject(Exception ex) => Settle(2, default, ex ?? new Exception("rejected"));

        void Settle(int state, T value, Exception error)
        {
            if (_state != 0) throw new InvalidOperationException("The promise is already settled.");
            _state = state; _value = value; _error = error;
            var waiting = _waiting; _waiting = null;
            foreach (var a in waiting) a();
        }

        // Runs ok or fail into a new promise; a throw in either rejects that promise.
        Promise<C> Next<C>(Action<T, Promise<C>> ok, Action<Exception, Promise<C>> fail)
        {
            var p = new Promise<C>();
            void Run() { try { if (_state == 1) ok(_value, p); else fail(_error, p); } catch (Exception e) { if (p._state == 0) p.Reject(e); } }
            if (_state == 0) _waiting.Add(Run); else Run();
            return p;
        }

        static void Pipe<C>(IPromise<C> from, Promise<C> to) { from.Then(to.Resolve); from.Catch(to.Reject); }
        static void Pipe(IPromise from, Promise<bool> to) { from.Then(() => to.Resolve(true)); from.Catch(to.Reject); }
        static void Pass<C>(Exception e, Promise<C> p) => p.Reject(e);

        public IPromise Then(Action<T> onResolved) => new Promise(Next<bool>((v, p) => { onResolved(v); p.Resolve(true); }, Pass));
        public IPromise<C> Then<C>(Func<T, C> onResolved) => Next<C>((v, p) => p.Resolve(onResolved(v)), Pass);
        public IPromise<C> Then<C>(Func<T, IPromise<C>> onResolved) => Next<C>((v, p) => Pipe(onResolved(v), p), Pass);
        public IPromise Then(Func<T, IPromise> onResolved) => new Promise(Next<bool>((v, p) => Pipe(onResolved(v), p), Pass));
        public IPromise<T> Catch(Action<Exception> onRejected) => Next<T>((v, p) => p.Resolve(v), (e, p) => { onRejected(e); p.Resolve(default); });
        public IPromise<T> Catch(Func<Exception, T> onRejected) => Next<T>((v, p) => p.Resolve(v), (e, p) => p.Resolve(onRejected(e)));
    }

    public class Promise : IPromise
    {
        readonly Promise<bool> _inner;

        public Promise() : this(new Promise<bool>()) { }
        internal Promise(Promise<bool> inner) { _inner = inner; }

        public static IPromise Resolved() { var p = new Promise(); p.Resolve(); return p; }
        public static IPromise Rejected(Exception ex) { var p = new Promise(); p.Reject(ex); return p; }

        public void Resolve() => _inner.Resolve(true);
        public void Reject(Exception ex) => _inner.Reject(ex);

        public IPromise Then(Action onResolved) => _inner.Then(_ => onResolved());
        public IPromise Then(Func<IPromise> onResolved) => _inner.Then(_ => onResolved());
        public IPromise<C> Then<C>(Func<IPromise<C>> onResolved) => _inner.Then(_ => onResolved());
        public IPromise Catch(Action<Exception> onRejected) => _inner.Catch(onRejected).Then(_ => { });
    }
}
