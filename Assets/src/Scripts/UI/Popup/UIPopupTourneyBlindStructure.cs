/*
 * Lists a tournament's blind levels in a recycling list view. Initialize gives the list UpdateItem
 * as its row-fill callback. Show clears the list, stores the TourneyViewModel from data[0] and
 * sets the row count to the number of blind-structure items; the list then calls UpdateItem for
 * each row it fills. UpdateItem resets the row's style, then either highlights the current level
 * or alternates two backgrounds. Finally it writes the level, blinds, ante and duration texts.
 */
using System;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup.Tournament;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Norsatix.Services.Protocol;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
	public class UIPopupTourneyBlindStructure : PopupSub
	{
		public Button CloseButton;
		public ReuseComponent ListView;

		private TourneyViewModel _tourneyViewModel;

		public override void Initialize()
		{
			base.Initialize();

			this.CloseButton.onClick.AsObservable()
				.Subscribe(_ => this.Hide())
				.AddTo(gameObject);

			// Rows are not built here. The list calls this callback with a row index and the
			// GameObject to fill.
			this.ListView.UpdateItem = UpdateItem;
		}

		public override void Show(params object[] data)
		{
			base.Show(data);

			// With no data the previous rows and view model stay as they were.
			if (data == null || data.Length < 1) return;

			this.ListView.Clear();

			this._tourneyViewModel = (TourneyViewModel)data[0];

			// With no blind items, the list stays empty after the Clear above.
			if (this._tourneyViewModel.BlindStructureInformation == null ||
				this._tourneyViewModel.BlindStructureInformation.Value.Items.Count == 0)
			{
				return;
			}

			this.ListView.SetCount(this._tourneyViewModel.BlindStructureInformation.Value.Items.Count);
		}

		private void UpdateItem(int index, GameObject go)
		{
			if (this._tourneyViewModel == null) return;

			if (this._tourneyViewModel.BlindStructureInformation == null ||
				this._tourneyViewModel.BlindStructureInformation.Value.Items.Count == 0)
			{
				return;
			}

			// Ignores indexes past the end. For example, with 5 items a request for index 5 is
			// skipped.
			if (this._tourneyViewModel.BlindStructureInformation.Value.Items.Count <= index)
			{
				return;
			}

			var item = go.GetComponent<ItemBlindStructure>();

			// Every row is first reset to normal weight. A GameObject bolded for the current level
			// in an earlier fill would otherwise stay bold when it shows another level.
			item.Lv.GetComponent<TMPro.TextMeshProUGUI>().fontStyle = TMPro.FontStyles.Normal;
			item.Blinds.GetComponent<TMPro.TextMeshProUGUI>().fontStyle = TMPro.FontStyles.Normal;
			item.Ante.GetComponent<TMPro.TextMeshProUGUI>().fontStyle = TMPro.FontStyles.Normal;
			item.Minute.GetComponent<TMPro.TextMeshProUGUI>().fontStyle = TMPro.FontStyles.Normal;

			// Level is 1-based and index is 0-based: level 3 highlights the row at index 2. A
			// completed tournament has no highlighted row.
			if (index.Equals(this._tourneyViewModel.CurrentBlindStructure.Value.Level - 1) &&
				this._tourneyViewModel.TourneyEntryStatus.Value != TourneyEntryStatus.Completed)
			{
				item.Bg1.gameObject.SetActive(false);
				item.Bg2.gameObject.SetActive(false);
				item.BgHighlight.gameObject.SetActive(true);
				
				item.Lv.GetComponent<TMPro.TextMeshProUGUI>().fontStyle = TMPro.FontStyles.Bold;
				item.Blinds.GetComponent<TMPro.TextMeshProUGUI>().fontStyle = TMPro.FontStyles.Bold;
				item.Ante.GetComponent<TMPro.TextMeshProUGUI>().fontStyle = TMPro.FontStyles.Bold;
				item.Minute.GetComponent<TMPro.TextMeshProUGUI>().fontStyle = TMPro.FontStyles.Bold;
			}
			else
			{
				item.BgHighlight.gameObject.SetActive(false);

				// Even indexes (0, 2, 4) show Bg1 and odd indexes show Bg2, giving striped rows.
				if ((index % 2).Equals(0))
				{
					item.Bg1.gameObject.SetActive(true);
					item.Bg2.gameObject.SetActive(false);
				}
				else
				{
					item.Bg1.gameObject.SetActive(false);
					item.Bg2.gameObject.SetActive(true);
				}
			}

			var bsItem = this._tourneyViewModel.BlindStructureInformation.Value.Items[index];

			item.Lv.text = bsItem.Level.ToString();
			// Small and big blinds are shown as "small/big", each formatted with the contracted
			// currency format.
			item.Blinds.text = string.Format(
				"{0}/{1}",
				StringTableHelper.VirtualCurrencyFormatString(bsItem.SmallBlind, CurrencyFormat.Contraction),
				StringTableHelper.VirtualCurrencyFormatString(bsItem.BigBlind, CurrencyFormat.Contraction));
			item.Ante.text = StringTableHelper.VirtualCurrencyFormatString(bsItem.Ante, CurrencyFormat.Contraction);
			// N0 formats the total minutes with no decimals and culture group separators; for
			// example, 15 minutes gives "15".
			item.Minute.text = string.Format("{0:N0}", bsItem.Duration.TotalMinutes);
		}
	}
}
