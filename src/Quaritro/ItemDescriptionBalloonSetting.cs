/*
 * Serializable settings for an item description balloon: its type, a description toggle, three
 * colors defaulting to white, a base width and an external text key.
 */
using System;
using UnityEngine;

namespace Quaritro
{
	[Serializable]
	public class ItemDescriptionBalloonSetting
	{
		public DescriptionType type;

		public bool isUseDescription;

		public Color baseColor = Color.white;

		public Color outlineColor = Color.white;

		public Color itemDescriptionOutlineColor = Color.white;

		public float baseWidth;

		public string externalTextKey;
	}
}
