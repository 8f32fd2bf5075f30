using System;
using AlreNor.Tools.Unity;
using RSG;

namespace AlreNor.Tools.Extensions
{
    public static class PromiseExtensions
    {
        // Runs the action from the main loop on the frame after the promise resolves.
        // The returned promise settles after the action, or with the first error.
        public static IPromise ThenInMainThread<T>(this IPromise<T> promise, Action<T> action)
        {
            var result = new Promise();
            promise.Then(value => MainThreadRunner.Post(() =>
            {
                try
                {
                    action(value);
                }
                catch (Exception e)
                {
                    result.Reject(e);
                    return;
                }
                result.Resolve();
            })).Catch(e => result.Reject(e));
            return result;
        }
    }
}
