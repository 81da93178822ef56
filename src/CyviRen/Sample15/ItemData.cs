/*
 * Plain data holder that pairs a numeric id with a display name.
 */
namespace CyviRen.Sample15 {
  /// <summary>
  /// アイテムのデータ
  /// </summary>
  public class ItemData {
    public int id;
    public string name;

    public ItemData(int id, string name) {
      this.id = id;
      this.name = name;
    }
  }
}
