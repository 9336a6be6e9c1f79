using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.Util;
using UnityEngine;
using Weltador.Common;

namespace Assets.Scripts.UI.Popup.Tournament
{
    /// <summary>
    /// The tag on a tourney row or info panel: the entry status, whether registration is open,
    /// whether the hero is registered, and whether the tourney is private.
    /// </summary>
    public class TourneyStatusTag : MonoBehaviour
    {
        public TextExtension StatusText;
        public GameObject CanRegisterObject;
        public GameObject RegisteredObject;
        public GameObject PrivateObject;

        public void SetTourneyStatus(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            var isRegistered = tourneyViewModel.IsRegistered.Value;
            RegisteredObject.SetActive(isRegistered);
            // Registration open is shown only to players who are not registered yet.
            CanRegisterObject.SetActive(!isRegistered && tourneyViewModel.CanRegister.Value);
            PrivateObject.SetActive(tourneyViewModel.TourneyJoinType.Value == TourneyJoinType.Private);
            StatusText.text = StringTableHelper.FromStringTable(string.Format("TourneyStatus{0}", tourneyViewModel.TourneyEntryStatus.Value));
        }
    }
}
