/*
 * Contract for bonus data that exposes only a read-only Name string.
 */
namespace Quaritro.Model
{
    public interface IBonusData
    {
        string Name { get; }
    }
}
