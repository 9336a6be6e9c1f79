/*
 * Shows a countdown bar for the betting period: StartBettingTime shows the slider and refills the
 * gauge to the slider's maximum, and Update subtracts frame time while the slider is active. Every
 * gauge change is copied into the slider and the color changer. Ending or resetting hides the
 * slider and sets the gauge to -1, and Awake resets, so the serialized default of 10 is replaced
 * at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class BettingTimeBar : MonoBehaviour
{
	[SerializeField]
	private Slider progressBar;

	[SerializeField]
	private ImageColorChanger colorChanger;

	[SerializeField]
	private FloatReactiveProperty timeGauge=new FloatReactiveProperty(10.0f);

	private void Awake()
	{
		timeGauge.ObserveEveryValueChanged(v => v.Value)
			.Subscribe(time =>
			{
				if (progressBar != null)
				{
					progressBar.value = time;
				}

				if (colorChanger != null)
				{
					colorChanger.value = time;
				}
			})
			.AddTo(gameObject);

		Reset();
	}

	public float maxValue
	{
		get
		{
			return progressBar != null ? progressBar.maxValue : 0;
		}
		set
		{
			if (progressBar != null)
			{
				progressBar.maxValue = value;
			}

			if (colorChanger != null)
			{
				colorChanger.maxValue = value;
			}
		}
	}

	public void StartBettingTime()
	{
		Show(true);

		timeGauge.SetValueAndForceNotify(maxValue);
	}

	private void Update()
	{
		var deltaTime = Time.deltaTime;

		if (progressBar != null && progressBar.gameObject.activeSelf)
		{
			// Counting stops once the gauge is below zero, so a gauge of 0.01 with a 0.016 frame
			// ends at -0.006 and stays there until the next start.
			if (timeGauge.Value >= 0)
			{
				timeGauge.Value -= deltaTime;
			}
		}
	}

	public void EndBettingTime()
	{
		Show(false);
	}

	private void Show(bool value)
	{
		if (!value)
		{
			timeGauge.Value = -1;
		}

		if (progressBar != null)
		{
			progressBar.gameObject.SetActive(value);
		}
	}

	public void Reset()
	{
		Show(false);
	}
}
