/*
 * Adds a display state to the card summary. It starts as NotAcquired, the enum default, and each
 * owned_flag assignment sets it to InPossession or Encountered.
 */
namespace Quaritro.Album.Card
{
	public class AlbumCardData : Quaritro.Card.CardSummaryDto
	{
		public enum DisplayType
		{
			NotAcquired,
			Encountered,
			InPossession
		}
		
		public DisplayType displayType { get; set; }
		
		bool _ownedFlag;
		public bool owned_flag
		{
			get
			{
				return _ownedFlag;
			}
			set
			{
				_ownedFlag = value;
				displayType = _ownedFlag ? DisplayType.InPossession : DisplayType.Encountered;
			}
		}
		
	}
}
