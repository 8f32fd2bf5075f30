/*
 * Collects enumerators in a list and, on Run, drains them in order inside one coroutine hosted by
 * MainThreadRunner, so the next step begins only when the previous one's MoveNext returns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlreNor.Tools.Unity;

namespace AlreNor.Services.DevTools
{
    // Steps (coroutines or plain actions) run one after the other as a single coroutine.
    public class Sequence
    {
        private readonly List<IEnumerator> _steps = new List<IEnumerator>();

        public static Sequence Create()
        {
            return new Sequence();
        }

        public Sequence AddAction(IEnumerator step)
        {
            _steps.Add(step);
            return this;
        }

        public Sequence AddAction(Action step)
        {
            _steps.Add(Once(step));
            return this;
        }

        public void Run()
        {
            MainThreadRunner.Instance.StartCoroutine(RunSteps());
        }

        /// <summary>
        /// Wraps an action as an enumerator that runs it on the first MoveNext and ends there, so
        /// it takes no frame of its own.
        /// </summary>
        private static IEnumerator Once(Action action)
        {
            action();
            yield break;
        }

        private IEnumerator RunSteps()
        {
            foreach (var step in _steps)
            {
                while (step.MoveNext())
                    yield return step.Current;
            }
        }
    }
}
