/*
 * Shows a sliding panel with tournament information during a game. Show resets the slider
 * animator's layer weights and passes the TourneyViewModel from data[0] to GameTableTourneyInfo.
 * The close button only fires the animator's "isRight" trigger. The actual Hide happens through
 * the public HideEvent.
 */
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.TableData;
namespace Assets.Scripts.UI.Popup
{
    public class UIPopupTournament : LobbySub
    {
        [Header("[Popup Group]")]
        public Button Close;
        public Animator PopupSlider;

        [Header("[In-Game Tourney Info Group")]
        public GameTableTourneyInfo GameTableTournyInfo;

        public override void Initialize()
        {
            base.Initialize();

            // Close does not hide directly. It starts the slide-out animation.
            this.Close.OnClickAsObservable()
                .Subscribe(_ => PopupSlider.SetTrigger("isRight"))
                .AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // An empty argument array hides the popup. Otherwise data[0] is cast to
            // TourneyViewModel.
            if (data.Length.Equals(0))
            {
                Hide();
                return;
            }

            // Puts the animator fully on layer 0 and gives layer 1 no weight, so each Show starts
            // from the same layer state.
            PopupSlider.SetLayerWeight(0, 1.0f);
            PopupSlider.SetLayerWeight(1, 0);

            this.GameTableTournyInfo.SetData((Scripts.GameDataModels.Tourney.TourneyViewModel)data[0]);
        }

        public void HideEvent()
        {
            // Public entry point that performs the hide the close button leaves out.
            Hide();
        }
    }
}
