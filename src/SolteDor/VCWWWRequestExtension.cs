/*
 * Wraps a WWW request in a coroutine that yields progress floats while loading, then yields a
 * sentinel object or the error string. GetResult maps the latest yielded value to a Result.
 * WithTimoutAndTries reruns fresh requests until one succeeds or the tries run out.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SolteDor
{
    public static class VCWWWRequestExtension
    {
        public enum Result
        {
            Success,
            Error,
            Timeout,
            Loading,
            Unknown,
        }

        /// <summary>
        /// Type objects serve as sentinels compared by reference, so no yielded float or string can
        /// match them.
        /// </summary>
        public static readonly object SUCCESS_ID = typeof(VCWWWRequestExtension);
        private static readonly object TIMEOUT_MESSAGE = typeof(TimeoutType);
        private class TimeoutType {};

        public static Result GetResult(IEnumerator enumerator)
        {
            var current = enumerator.Current;
            if (current == SUCCESS_ID)
            {
                return Result.Success;
            }
            if (current == TIMEOUT_MESSAGE)
            {
                return Result.Timeout;
            }
            if (current is float)
            {
                return Result.Loading;
            }
            if (current is string)
            {
                return Result.Error;
            }
            return Result.Unknown;
        }

        public static IEnumerator WithTimeout(this WWW www, float timeOut)
        {
            var time = Time.time;
            var progress = 0.0f;
            while (!www.isDone)
            {
                if (www.progress > progress)
                {
                    progress = www.progress;
                    time = Time.time;
                }

                // The clock restarts whenever progress rises, so timeOut bounds a stall, not the
                // whole download. For example, with timeOut 5 and progress stuck at 0.4 from time
                // 10, the timeout is yielded at time 15.
                if (Time.time - time < timeOut)
                {
                    yield return www.progress;
                }
                else
                {
                    yield return TIMEOUT_MESSAGE;
                    yield break;
                }
            }

            if (www.error != null)
            {
                yield return www.error;
                yield break;
            }

            yield return SUCCESS_ID;
        }

        public static IEnumerator WithTimoutAndTries(Func<WWW> wwwGen, float timeOut, int tryNum)
        {
            for (var i = 0; i < tryNum; ++i)
            {
                // wwwGen is called once per try, so each try gets a new request.
                var req = WithTimeout(wwwGen(), timeOut);
                while (req.MoveNext())
                {
                    yield return req.Current;
                }
                // After the inner loop, Current holds the last value it yielded. If every try
                // fails, the caller sees the last try's error or timeout.
                if (req.Current == SUCCESS_ID)
                {
                    break;
                }
            }
        }
    }
}
