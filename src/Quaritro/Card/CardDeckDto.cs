
/*
 * Deck info whose deck_number text is parsed by int.Parse into _deck_number.
 */
namespace Quaritro.Card
{
	public class CardDeckDto
	{
		public int _deck_number;

		public string deck_number
		{
			set
			{
				_deck_number = int.Parse(value);
			}
		}

		public string deck_category { get; set; }

		public string main_sub { get; set; }
	}
}
