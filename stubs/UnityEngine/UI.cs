// Stand-in for Unity's UI (UnityEngine.UI): Image and Text with colour, cross-fades and what a player
// would see of them. Nothing is drawn. Not Unity's code; only the members the game and the example call.
using System.Linq;
using DG.Tweening;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		float _fadeAlpha = 1f;
		Tween _crossFade;

		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		/// <summary>Fades the rendered alpha, on unscaled time when asked.</summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			if (_crossFade != null)
				_crossFade.Kill();
			_crossFade = null;
			if (duration <= 0)
				_fadeAlpha = alpha;
			else
				_crossFade = DOTween.To(() => _fadeAlpha, a => _fadeAlpha = a, alpha, duration).SetUpdate(ignoreTimeScale);
		}

		/// <summary>Stand-in only: how opaque a player sees it, cross-fade, colour and parent CanvasGroups
		/// included; 0 when inactive.</summary>
		public float VisibleAlpha
		{
			get
			{
				float alpha = isActiveAndEnabled ? _fadeAlpha * color.a : 0;
				for (Transform t = transform; t != null; t = t.parent)
					alpha *= t.gameObject.GetComponents<CanvasGroup>().Aggregate(1f, (a, g) => a * g.alpha);
				return alpha;
			}
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		float _fillAmount = 1f;

		public float fillAmount
		{
			get { return _fillAmount; }
			set { _fillAmount = Mathf.Clamp01(value); }
		}
	}

	public class Text : Graphic
	{
		public string text = "";
	}
}
