/*
 * Fills a reusable list with one row per blind level of a tournament and marks the row of the
 * current level. SetData clears the list and binds the view model, and UpdateData resizes the list
 * only when the level count changes. ReuseComponent calls UpdateItem for each row it needs filled.
 */
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.Util.Display;
using UnityEngine;
using Norsatix.Services.Protocol;

namespace Assets.Scripts.UI.Popup.Tournament
{
    public class StructureView : MonoBehaviour
    {
        /// <summary>
        /// Recycled list; UpdateItem is assigned as its row callback before each SetCount.
        /// </summary>
        public ReuseComponent ListView;

        private TourneyViewModel _tourneyViewModel;
        /// <summary>
        /// SetData resets this to 0, so the first UpdateData with a non-empty list always calls
        /// SetCount again.
        /// </summary>
        private int _count = 0;

        public void SetData(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
                return;

            // Clearing the list and zeroing the count first means switching to another model never
            // keeps rows from the previous one.
            this.ListView.Clear();
            this._count = 0;
            this._tourneyViewModel = tourneyViewModel;

            // With no structure or no levels, the list stays empty and no row callback is set.
            if (this._tourneyViewModel.BlindStructureInformation.Value == null ||
                this._tourneyViewModel.BlindStructureInformation.Value.Items.Count == 0)
            {
                return;
            }

            this.ListView.UpdateItem = this.UpdateItem;
            this.ListView.SetCount(this._tourneyViewModel.BlindStructureInformation.Value.Items.Count);
        }

        /// <summary>
        /// Requires SetData to have stored a non-null model first, since the model is read here
        /// without a null check.
        /// </summary>
        public void UpdateData()
        {
            if (this._tourneyViewModel.BlindStructureInformation.Value == null ||
                this._tourneyViewModel.BlindStructureInformation.Value.Items.Count == 0)
            {
                return;
            }

            // Rows are rebuilt only when the level count changes, not when a level's values or the
            // current level change.
            if (_count != this._tourneyViewModel.BlindStructureInformation.Value.Items.Count)
            {
                _count = this._tourneyViewModel.BlindStructureInformation.Value.Items.Count;
                this.ListView.UpdateItem = this.UpdateItem;
                this.ListView.SetCount(this._tourneyViewModel.BlindStructureInformation.Value.Items.Count);
            }
        }

        private void UpdateItem(int index, GameObject go)
        {
            if (this._tourneyViewModel == null)
                return;

            if (this._tourneyViewModel.BlindStructureInformation == null ||
                this._tourneyViewModel.BlindStructureInformation.Value.Items.Count == 0)
            {
                return;
            }

            // Indexes at or beyond the current item count are ignored.
            if (this._tourneyViewModel.BlindStructureInformation.Value.Items.Count <= index)
                return;

            var item = go.GetComponent<ItemBlindStructure>();
            // Rows are recycled, so bold styling from an earlier highlighted use is reset before
            // the highlight test.
            item.Lv.fontStyle = (int)FontStyle.Normal;
            item.Blinds.fontStyle = (int)FontStyle.Normal;
            item.Ante.fontStyle = (int)FontStyle.Normal;
            item.Minute.fontStyle = (int)FontStyle.Normal;

            // Level is 1-based, so level 3 highlights index 2; once the tournament is completed,
            // no row is highlighted.
            if (index.Equals(this._tourneyViewModel.CurrentBlindStructure.Value.Level - 1) &&
                this._tourneyViewModel.TourneyEntryStatus.Value != TourneyEntryStatus.Completed)
            {
                item.Bg1.gameObject.SetActive(false);
                item.Bg2.gameObject.SetActive(false);
                item.BgHighlight.gameObject.SetActive(true);
                item.Lv.fontStyle = (int)FontStyle.Bold;
                item.Blinds.fontStyle = (int)FontStyle.Bold;
                item.Ante.fontStyle = (int)FontStyle.Bold;
                item.Minute.fontStyle = (int)FontStyle.Bold;
            }
            else
            {
                item.BgHighlight.gameObject.SetActive(false);

                // Rows without the highlight alternate backgrounds: even indexes use Bg1 and odd
                // ones use Bg2.
                if ((index%2).Equals(0))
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

            var items = this._tourneyViewModel.BlindStructureInformation.Value.Items[index];
            item.Lv.text = items.Level.ToString();
            item.Blinds.text = string.Format("{0}/{1}",
                Util.StringTableHelper.VirtualCurrencyFormatString(items.SmallBlind, Util.CurrencyFormat.Contraction),
                Util.StringTableHelper.VirtualCurrencyFormatString(items.BigBlind, Util.CurrencyFormat.Contraction));
            item.Ante.text = Util.StringTableHelper.VirtualCurrencyFormatString(items.Ante,
                Util.CurrencyFormat.Contraction);
            // N0 shows the level's total minutes with no decimals, so a 15 minute level reads 15.
            item.Minute.text = string.Format("{0:N0}", items.Duration.TotalMinutes);
        }
    }
}
