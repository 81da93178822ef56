/*
 * Tints Unity buttons by multiplying their colors, always starting from the first ColorBlock
 * recorded for each button, so repeated tints don't compound.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro
{
	public static class ColorUtil
	{
		public static Dictionary<Button,ColorBlock> dicButtonOriginalColorBlocks = new Dictionary<Button, ColorBlock>();

		public static ColorBlock GetOriginalColorBlock( Button target )
		{
			// Drops destroyed buttons, which compare equal to null through Unity's overloaded ==.
			dicButtonOriginalColorBlocks = dicButtonOriginalColorBlocks
				.Where(en => (en.Key != null))
				.ToDictionary(en => en.Key, en => en.Value);

			if( !dicButtonOriginalColorBlocks.ContainsKey( target ) )
			{
				dicButtonOriginalColorBlocks[target] = target.colors;
			}
			return dicButtonOriginalColorBlocks[target];
		}

		public static ColorBlock Multiply( ColorBlock target, Color color )
		{
			// ColorBlock is a struct, so only this copy changes. For example, white times
			// (0.5,0.5,0.5,1) gives mid gray.
			target.disabledColor *= color;
			target.highlightedColor *= color;
			target.normalColor *= color;
			target.pressedColor *= color;

			return target;
		}

		public static void Multiply( Button target, Color color)
		{
			if( target == null )
			{
				return;
			}
			//既にオリジナルの色が取得されている場合は、それを元に色を掛け合わせる
			//無ければ、いま渡されたものを原色として取得した上で、色を掛け合わせる
			ColorBlock originalBlock = GetOriginalColorBlock( target );
			target.colors = Multiply( originalBlock , color);
		}
	}
}
