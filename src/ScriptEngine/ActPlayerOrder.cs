using System.Collections.Generic;

namespace ScriptEngine
{
	/// <summary>
	/// An order to the player; NEXT goes on to the next piece.
	/// </summary>
	public class ActPlayerOrder : Act
	{
		private const string ORDER_KEY = "order";

		public PlayerOrderType Order {get; set;}

		protected override string ClassName { get { return "act_order"; } }

		protected override Act Read(Dictionary<string, object> d) {
			return new ActPlayerOrder() {
				Order = EnumParse<PlayerOrderType>(d, ORDER_KEY)
			};
		}

		protected override void Write(Dictionary<string, object> d) {
			d[ORDER_KEY] = Order.ToString();
		}
	}
}
