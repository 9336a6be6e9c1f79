/*
 * Draws one opened-table entry: its selected, unselected or add-new look, the hole cards for the
 * current game type, and the turn and sit-out markers. SetHoleCard chooses the Hold'em or Omaha
 * image set and fills _holeCards, which UpdateHoleCard then indexes, so it must run before any
 * card arrives. On one project version the button's target graphic is left alone, and a fold
 * button is shown while the last updated hole card is face up.
 */
using Assets.Scripts.Common;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Weltador.Common;
using Weltador.Holdem.Elements.Cards;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.GameTable
{
    public class OpenedTableItemView : MonoBehaviour
    {
        public GameObject OnMyTurnObject;
        public GameObject ShowHoleCardObject;
        public Button AddAndOpenTableButton;
        public Image NotSelectedTableImage;
        public Image SelectedTableImage;
        public Image AddNewTableImage;
        public GameObject SitoutGameObject;
        
        public GameObject HoldemCards;
        public GameObject OmahaCards;
        public Image[] HoleHoldemCard;
        public Image[] HoleOmahaCard;
        public Button FoldButton;

        public TextExtension TableName;

        private TableItemState _tableItemState;
        /// <summary>
        /// This reflects only the most recent UpdateHoleCard call, not whether all cards are open.
        /// </summary>
        private readonly ReactiveProperty<bool> IsHoleCardOpened = new ReactiveProperty<bool>();

        /// <summary>
        /// The image set for the current game type; it is empty until SetHoleCard first runs.
        /// </summary>
        private readonly List<Image> _holeCards = new List<Image>();
        /// <summary>
        /// This is null until the first SetHoleCard, so that call always builds the set.
        /// </summary>
        private GameType? _gameType;


        public TableItemState TableItemState
        {
            get { return _tableItemState; }
            set
            {
                // The field starts at the enum's default, so assigning that value first changes
                // nothing on screen.
                if (_tableItemState.Equals(value))
                {
                    return;
                }

                switch (value)
                {
                    case TableItemState.Selected:
                        // Outside the checked project version, the button's transition graphic
                        // follows whichever background image is visible.
                        if (!ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
                        {
                            AddAndOpenTableButton.targetGraphic = SelectedTableImage;
                        }
                        AddNewTableImage.gameObject.SetActive(false);
                        NotSelectedTableImage.gameObject.SetActive(false);
                        SelectedTableImage.gameObject.SetActive(true);
                        if (TableName != null)
                        {
                            TableName.gameObject.SetActive(true);
                        }
                        break;
                    case TableItemState.NotSelected:
                        if (!ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
                        {
                            AddAndOpenTableButton.targetGraphic = NotSelectedTableImage;
                        }
                        AddNewTableImage.gameObject.SetActive(false);
                        NotSelectedTableImage.gameObject.SetActive(true);
                        SelectedTableImage.gameObject.SetActive(false);
                        if (TableName != null)
                        {
                            TableName.gameObject.SetActive(true);
                        }
                        break;
                    // Any state other than Selected and NotSelected shows the add-new image and
                    // hides the table name.
                    default:
                        if (!ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
                        {
                            AddAndOpenTableButton.targetGraphic = AddNewTableImage;
                        }
                        AddNewTableImage.gameObject.SetActive(true);
                        NotSelectedTableImage.gameObject.SetActive(false);
                        SelectedTableImage.gameObject.SetActive(false);
                        if (TableName != null)
                        {
                            TableName.gameObject.SetActive(false);
                        }
                        break;
                }

                _tableItemState = value;
            }
        }

        /// <summary>
        /// The sit-out marker stays hidden until UpdateSitout(true) is called.
        /// </summary>
        void Awake()
        {
            SitoutGameObject.SetActive(false);
        }
        
        public void SetHoleCard(GameType type)
        {
            if (_gameType.Equals(type))
            {
                return;
            }

            Image[] holes;
            // Only Holdem picks the Hold'em set; every other game type uses the Omaha images.
            if (type.Equals(GameType.Holdem))
            {
                holes = HoleHoldemCard;
                HoldemCards.SetActive(true);
                OmahaCards.SetActive(false);
            }
            else
            {
                holes = HoleOmahaCard;
                OmahaCards.SetActive(true);
                HoldemCards.SetActive(false);
            }

            // All images start hidden and appear only as cards are revealed.
            _holeCards.Clear();
            foreach (var hole in holes)
            {
                hole.gameObject.SetActive(false);
                _holeCards.Add(hole);
            }

            _gameType = type;

            // A new subscription is added each time the game type changes, and each one lives as
            // long as the game object.
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                IsHoleCardOpened.
                    ObserveEveryValueChanged(v => v.Value)
                    .Subscribe(isOpen =>
                    {
                        if (FoldButton != null)
                        {
                            FoldButton.gameObject.SetActive(isOpen);
                        }
                    })
                    .AddTo(gameObject);
            }
        }

        public void UpdateHoleCard(int index, Card card)
        {
            // The index must be below the size of the current set. The mediator passes pocket-card
            // indexes, so the view model's card count must not exceed this size.
            var image = _holeCards[index];
            
            // Both null and Card.Back hide the slot; Clear, for example, passes null for every
            // index.
            if (card == null || card.Equals(Card.Back))
            {
                image.gameObject.SetActive(false);
                if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
                {
                    IsHoleCardOpened.Value = false;
                }

                return;
            }

            // The sprite is looked up in the shared sprite pool by the card's ordinal.
            image.sprite = ManageObjectFacade.SpritePool.GetCardSprite(card.Ordinal);
            image.gameObject.SetActive(true);
            
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                IsHoleCardOpened.Value = true;
            }
        }

        public void TurnToAct(bool isTurnAct)
        {
            OnMyTurnObject.SetActive(isTurnAct);
        }

        public void UpdateSitout(bool isSitout)
        {
            SitoutGameObject.SetActive(isSitout);
        }

        public void Clear()
        {
            // This goes through UpdateHoleCard so that the fold-button flag is also reset on the
            // checked project version.
            for (var i = 0; i < _holeCards.Count; i++)
            {
                UpdateHoleCard(i, null);
            }
            TurnToAct(false);
            UpdateSitout(false);
        }
    }
}
