/*
 * Enumerates event kinds: main, events, fes, limited and revival.
 */
namespace Quaritro
{
    /// <summary>
    /// イベントの種類
    /// </summary>
    public enum EventType
    {
        main,

        events,

        fes,

        limited,

        revival
    }
}
