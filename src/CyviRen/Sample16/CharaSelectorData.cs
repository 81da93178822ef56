/*
 * Per-cell data. The controller filters and sorts by possess_id, chara_id picks the image and
 * decides whether the entry is selectable, and name is displayed.
 */
namespace CyviRen.Sample16 {
  /// <summary>
  /// セルのデータ
  /// </summary>
  public class CharaSelectorData {
    public int possess_id;
    public int chara_id;
    public string name;

    public CharaSelectorData(int possess_id, int chara_id, string name) {
      this.possess_id = possess_id;
      this.chara_id = chara_id;
      this.name = name;
    }
  }
}
