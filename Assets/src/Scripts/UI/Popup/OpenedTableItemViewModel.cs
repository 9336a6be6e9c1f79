/*
 * Holds the reactive state an opened-table item binds to: the catch-up, turn and sit-out flags,
 * the game type, and one card view model per pocket card.
 */
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Weltador.Common;
using System.Collections.Generic;
using UniRx;

namespace Assets.Scripts.UI.Popup
{
	public class OpenedTableItemViewModel : SimpleManageObject
	{
		public ReactiveProperty<bool> IsCatchUp { get; set; }
		public ReactiveProperty<bool> IsTurnToAct { get; set; }
		public ReactiveProperty<bool?> IsSitOut { get; set; }
		public GameType GameType { get; set; }
		public List<CardViewModel> PocketCardViewModels { get; set; }
	}
}
