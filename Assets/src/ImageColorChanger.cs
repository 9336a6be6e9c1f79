using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tints an image by how full a gauge is: FullColor at maxValue, HalfColor at half, EmptyColor at
/// zero and below, blended in between.
/// </summary>
public class ImageColorChanger : MonoBehaviour
{
	[SerializeField]
	private Image image;

	public Color FullColor = new Color(0f, 1f, 0f);
	public Color HalfColor = new Color(1f, 1f, 0f);
	public Color EmptyColor = new Color(1f, 0f, 0f);

	private float _value;
	private float _maxValue = 1f;

	public float value
	{
		get { return _value; }
		set { _value = value; UpdateColor(); }
	}

	public float maxValue
	{
		get { return _maxValue; }
		set { _maxValue = value; UpdateColor(); }
	}

	private void UpdateColor()
	{
		if (image == null)
		{
			return;
		}

		var rate = _maxValue > 0 ? Mathf.Clamp01(_value / _maxValue) : 0f;
		image.color = rate >= 0.5f ? Blend(HalfColor, FullColor, (rate - 0.5f) * 2f) : Blend(EmptyColor, HalfColor, rate * 2f);
	}

	private static Color Blend(Color from, Color to, float t)
	{
		return new Color(Mathf.Lerp(from.r, to.r, t), Mathf.Lerp(from.g, to.g, t), Mathf.Lerp(from.b, to.b, t), Mathf.Lerp(from.a, to.a, t));
	}
}
