/*
 * Pairs a release condition type with the threshold it is compared against.
 */
namespace Quaritro.Card.Tree {
	public class NodeReleaseConditionDto {
		public ReleaseConditionType release_condition_type { get; set; }
		public int release_condition_value { get; set; }
	}
}
