/*
 * Turns several coroutines into one coroutine that ends only when all of them have ended. It wraps
 * each one in a UniRx observable, combines them with Observable.WhenAll and yields the combined
 * yield instruction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;

public static class CoroutineUtil
{
    /// <summary>
    /// 引数のコルーチンがなくなるまで終了しないコルーチンを返す
    /// </summary>
    public static IEnumerator WhenAll(this IList<IEnumerator> coroutines)
    {
        IObservable<Unit>[] observables = coroutines.Select(d => Observable.FromCoroutine((_) => d)).ToArray();

        ObservableYieldInstruction<Unit> yieldInstruction = Observable.WhenAll(observables).ToYieldInstruction();
        yield return yieldInstruction;	// 全部終了するまで待つ

        // Disposing the instruction once waiting is over releases its subscription to the combined
        // observable.
        yieldInstruction.Dispose();
    }

    public static IEnumerator WhenAll(params IEnumerator[] coroutines)
    {
        IObservable<Unit>[] observables = coroutines.Select(d => Observable.FromCoroutine((_) => d)).ToArray();

        ObservableYieldInstruction<Unit> yieldInstruction = Observable.WhenAll(observables).ToYieldInstruction();
        yield return yieldInstruction;   // 全部終了するまで待つ

        yieldInstruction.Dispose();
    }
}
