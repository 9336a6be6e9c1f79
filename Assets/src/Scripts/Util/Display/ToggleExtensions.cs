/*
 * A Toggle that shows or hides its graphic instantly by activating its GameObject on each value
 * change, with the fade transition turned off.
 */
using UniRx;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
	public class ToggleExtensions : Toggle
	{
		protected override void Awake()
		{
			base.Awake();
			base.toggleTransition = ToggleTransition.None;
			this.OnValueChangedAsObservable().Subscribe(delegate(bool value)
			{
				if (base.graphic != null)
				{
					base.graphic.gameObject.SetActive(value);
				}
			}).AddTo(base.gameObject);
		}
	}
}
