/*
 * Pools chip images and chip GameObjects, and turns a bet amount into a list of chip denomination
 * indexes. The Get methods reuse and reactivate a pooled object, or create a new one when the pool
 * is empty. The Return methods clear tweens, reparent the object under the pool, reset its
 * position and scale, deactivate it and queue it. SetChip turns an index into a sprite from the
 * sprite pool.
 */
using System.Collections.Generic;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util.Display;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Util
{
	public class ChipPool : ManageObjectBehaviour
	{
		/// <summary>
		/// Denominations are multiples of the small blind, largest first, and GetPrices relies on
		/// that order for its greedy split.
		/// </summary>
		private readonly int[] _chipPriceList = new int[5] { 1000, 100, 25, 5, 1 };

		private readonly Queue<Image> _imagePool = new Queue<Image>();

		private readonly Queue<GameObject> _chipObjectPool = new Queue<GameObject>();

		public override void Initialize()
		{
			base.Initialize();
		}

		public override void UnInitialize()
		{
			base.UnInitialize();
		}

		public GameObject GetChipObject()
		{
			if (_chipObjectPool.Count > 0)
			{
				GameObject gameObject = _chipObjectPool.Dequeue();
				gameObject.SetActive(true);
				return gameObject;
			}
			return new GameObject("ChipObject");
		}

		public Image GetChip()
		{
			if (_imagePool.Count > 0)
			{
				Image image = _imagePool.Dequeue();
				image.gameObject.SetActive(true);
				return image;
			}
			return new GameObject("chip").AddComponent<Image>();
		}

		/// <summary>
		/// Greedy split capped at 1000 big blinds. With smallBlind 10 and amount 1260, the chip
		/// values are 10000, 1000, 250, 50 and 10, giving indexes [1, 2, 4]. An amount of 50000 is
		/// capped to 20000 and gives [0, 0, 5], where index 5 marks the cap. When no chip fits, as
		/// for an amount of 5, the result is [6], and any remainder below the small blind is
		/// dropped.
		/// </summary>
		public List<int> GetPrices(long amount, long smallBlind)
		{
			long bigBlind = smallBlind * 2;
			long maxAmount = bigBlind * 1000;
			bool isCapped = false;
			List<int> chipIndexes = new List<int>();
			if (amount > maxAmount)
			{
				isCapped = true;
				amount = maxAmount;
			}
			for (int i = 0; i < _chipPriceList.Length; i++)
			{
				if (amount == 0L)
				{
					break;
				}
				long chipValue = _chipPriceList[i] * smallBlind;
				if (chipValue > amount)
				{
					continue;
				}
				long chipCount = amount / chipValue;
				for (int j = 0; j < chipCount; j++)
				{
					chipIndexes.Add(i);
				}
				amount -= chipValue * chipCount;
			}
			if (isCapped)
			{
				chipIndexes.Add(_chipPriceList.Length);
			}
			else if (chipIndexes.Count == 0)
			{
				chipIndexes.Add(_chipPriceList.Length + 1);
			}
			return chipIndexes;
		}

		public Image SetChip(Image chip, int chipPriceIndex, bool isVirtualChip = false)
		{
			return SetChipIamge(chip, chipPriceIndex, isVirtualChip);
		}

		public void ReturnChipObject(GameObject chipObject)
		{
			TweenUtil.Clear(chipObject);
			chipObject.transform.SetParent(base.transform);
			chipObject.transform.localPosition = Vector3.zero;
			chipObject.transform.localScale = Vector3.one;
			chipObject.gameObject.SetActive(false);
			_chipObjectPool.Enqueue(chipObject);
		}

		public void ReturnChip(List<Image> chips)
		{
			chips.ForEach(delegate(Image chip)
			{
				ReturnChip(chip);
			});
		}

		public void ReturnChip(Image chip)
		{
			TweenUtil.Clear(chip.gameObject);
			chip.transform.SetParent(base.transform);
			chip.transform.localPosition = Vector3.zero;
			chip.transform.localScale = Vector3.one;
			chip.gameObject.SetActive(false);
			_imagePool.Enqueue(chip);
		}

		private Image SetChipIamge(Image chip, int chipPriceIndex, bool isVirtualChip = false)
		{
			chip.sprite = ManageObjectFacade.SpritePool.GetChipSprite(chipPriceIndex, isVirtualChip);
			chip.name = (chip.sprite ? chip.sprite.name : chipPriceIndex.ToString());
			chip.SetNativeSize();
			return chip;
		}
	}
}
