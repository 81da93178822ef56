/*
 * Serializable pairing of a stage type with its button sprite and title color.
 */
using System;
using Quaritro.Fes;
using UnityEngine;

namespace Quaritro.TowerEvent
{
	[Serializable]
	public class LevelButtonInfo
	{
		public TowerEventStageType stageType;

		public Sprite buttonBase;

		public Color textColor = Color.white;
	}
}
