// Stand-in for the RSG promise library (namespace RSG): a small working promise, synchronous once settled.
using System;
using System.Collections.Generic;

namespace RSG
{
    public interface IPromise
    {
        IPromise Then(Action onResolved);
        IPromise Catch(Action<Exception> onRejected);
    }

    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);
        IPromise<C> Then<C>(Func<T, C> onResolved);
        IPromise<C> Then<C>(Func<T, IPromise<C>> onResolved);
        IPromise<T> Catch(Action<Exception> onRejected);
        IPromise<T> Catch(Func<Exception, T> onRejected);
    }

    public class Promise<T> : IPromise<T>
    {
        int _state; // 0 pending, 1 resolved, 2 rejected
        T _value;
        Exception _error;
        List<Action> _waiting = new List<Action>();

        public static IPromise<T> Resolved(T value)
        {
            var promise = new Promise<T>();
            promise.Resolve(value);
            return promise;
        }

        public static IPromise<T> Rejected(Exception ex)
        {
            var promise = new Promise<T>();
            promise.Reject(ex);
            return promise;
        }

        public void Resolve(T value) => Settle(1, value, null);
        public void Reject(Exception ex) => Settle(2, default, ex);

        /// <summary>
        /// A second resolve or reject throws InvalidOperationException here, where RSG throws its
        /// PromiseStateException. A rejection that nothing catches is dropped silently, where RSG
        /// raises its Promise.UnhandledException event.
        /// </summary>
        void Settle(int state, T value, Exception error)
        {
            if (_state != 0) throw new InvalidOperationException("The promise is already settled.");
            _state = state;
            _value = value;
            _error = error;
            var waiting = _waiting;
            _waiting = null;
            foreach (var action in waiting)
                action();
        }

        // Runs ok or fail into a new promise; a throw in either rejects that promise.
        Promise<C> Next<C>(Action<T, Promise<C>> ok, Action<Exception, Promise<C>> fail)
        {
            var next = new Promise<C>();
            void Run()
            {
                try
                {
                    if (_state == 1)
                        ok(_value, next);
                    else
                        fail(_error, next);
                }
                catch (Exception e)
                {
                    if (next._state == 0)
                        next.Reject(e);
                }
            }
            if (_state == 0)
                _waiting.Add(Run);
            else
                Run();
            return next;
        }

        static void Pipe<C>(IPromise<C> from, Promise<C> to)
        {
            from.Then(to.Resolve);
            from.Catch(to.Reject);
        }

        static void Pass<C>(Exception e, Promise<C> next) => next.Reject(e);

        public IPromise Then(Action<T> onResolved)
        {
            return new Promise(Next<bool>((value, next) =>
            {
                onResolved(value);
                next.Resolve(true);
            }, Pass));
        }

        public IPromise<C> Then<C>(Func<T, C> onResolved) => Next<C>((value, next) => next.Resolve(onResolved(value)), Pass);
        public IPromise<C> Then<C>(Func<T, IPromise<C>> onResolved) => Next<C>((value, next) => Pipe(onResolved(value), next), Pass);

        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            return Next<T>((value, next) => next.Resolve(value), (e, next) =>
            {
                onRejected(e);
                next.Resolve(default);
            });
        }

        public IPromise<T> Catch(Func<Exception, T> onRejected) => Next<T>((value, next) => next.Resolve(value), (e, next) => next.Resolve(onRejected(e)));
    }

    public class Promise : IPromise
    {
        readonly Promise<bool> _inner;

        public Promise() : this(new Promise<bool>()) { }
        internal Promise(Promise<bool> inner) { _inner = inner; }

        public void Resolve() => _inner.Resolve(true);
        public void Reject(Exception ex) => _inner.Reject(ex);

        public IPromise Then(Action onResolved) => _inner.Then(_ => onResolved());
        public IPromise Catch(Action<Exception> onRejected) => _inner.Catch(onRejected).Then(_ => { });
    }
}
