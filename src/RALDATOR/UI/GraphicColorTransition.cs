/*
 * Tints every Graphic under this object, minus an exclusion list in Custom mode. Each graphic's
 * color captured in Awake is multiplied by a target color, either tweened with DOTween or set at
 * once. OutlineEx components get the target color directly, without multiplying. Because the
 * original colors are kept, repeated tints with different colors do not compound.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RALDATOR.UI
{
	public class GraphicColorTransition : MonoBehaviour
	{
		[SerializeField]
		private TargetType _targetType;
		[SerializeField]
		private float _duraion = 0.5f;
		[SerializeField]
		private Color _toColor = Color.gray;
		[SerializeField]
		private List<Graphic> _notTargetGraphics;

		[SerializeField]
		private bool _useMaterial;

		[SerializeField]
		private Material _material;

		private List<Graphic> _targetGraphics = new List<Graphic>();

		private Dictionary<Graphic,Color> _originalColors;

		private List<OutlineEx> _outlines = new List<OutlineEx>();
		
		private void Awake()
		{
			// Passing true includes inactive children, so hidden graphics are tinted too.
			gameObject.GetComponentsInChildren<Graphic>(true, _targetGraphics);
			
			switch (_targetType)
			{
				case TargetType.All:
					break;
				case TargetType.Custom:
					if (_notTargetGraphics.Count > 0)
					{
						_notTargetGraphics.ForEach(g => { _targetGraphics.Remove(g); });
					}

					break;
			}

			GetComponentsInChildren(true, _outlines);

			if ( _originalColors == null )
				_originalColors = _targetGraphics.ToDictionary(g => g, g => g.color);
		}

		public void SetColor()
		{
			_targetGraphics.ForEach(g =>
			{
				// The multiplication is per channel: a red (1,0,0,1) graphic tinted with the
				// default gray (0.5,0.5,0.5,1) becomes (0.5,0,0,1).
				g.DOColor(_originalColors[g] * _toColor, _duraion).Play();
			});

			if (_outlines.Count > 0)
			{
				_outlines.ForEach(o => o.color = _toColor);
			}
		}

		public void SetColorImmediate()
		{
			_targetGraphics.ToList().ForEach(g =>
			{
				g.color = _originalColors[g] * _toColor;
			});
			
			if (_outlines.Count > 0)
			{
				_outlines.ForEach(o => o.color = _toColor);
			}
		}
		
		public void SetColor(Color toColor)
		{
			_targetGraphics.ForEach(g =>
			{
				g.DOColor(_originalColors[g] * toColor, _duraion).Play();
			});

			if (_outlines.Count > 0)
			{
				_outlines.ForEach(o => o.color = toColor);
			}
		}

		public void SetColorImmediate(Color toColor)
		{
			_targetGraphics.ToList().ForEach(g =>
			{
				g.color = _originalColors[g] * toColor;
			});
			
			if (_outlines.Count > 0)
			{
				_outlines.ForEach(o => o.color = toColor);
			}
		}

		public void SetMaterialImmediate()
		{
			// Does nothing unless _useMaterial is set; otherwise the same material is assigned to
			// every target graphic.
			if (!_useMaterial)
			{
				return;
			}
			
			_targetGraphics.ToList().ForEach(g =>
			{
				g.material = _material;
			});
			
			if (_outlines.Count > 0)
			{
				_outlines.ForEach(o => o.color = _toColor);
			}
		}
		private enum TargetType
		{
			All,
			Custom,
		}
	}
}
