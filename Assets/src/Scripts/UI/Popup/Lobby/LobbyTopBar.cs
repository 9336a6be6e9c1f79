/*
 * Shows a back-to-table button with the number of open tables while any are open; clicking it
 * returns to the last table acted on.
 */
using Assets.Scripts.ManageObject;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Assets.Scripts.UI.Popup.Lobby
{
    public class LobbyTopBar : LobbyBase
    {
        public LobbyTopBarBalances Balances;
        public Button BackToTableButton;
        public Text OpendTableCountText;

        void Start()
        {
            BackToTableButton.gameObject.SetActive(false);

            // Without a multi-table manager, the button stays hidden and nothing is subscribed.
            if (ManageObjectFacade.MultiTableManager == null) return;

            // ObserveCountChanged is called without requesting the current count, so tables
            // already open at Start show nothing until the count next changes.
            ManageObjectFacade.MultiTableManager.OpenedTableList.ObserveCountChanged()
                .Subscribe(openTableCount =>
                {
                    if (openTableCount > 0)
                    {
                        BackToTableButton.gameObject.SetActive(true);
                        OpendTableCountText.text = openTableCount.ToString();
                    }
                    else
                    {
                        // The count text keeps its last value while the button is hidden.
                        BackToTableButton.gameObject.SetActive(false);
                    }
                }).AddTo(this.gameObject);

            BackToTableButton.onClick.AsObservable()
                .Subscribe(_ =>
                {
                    ManageObjectFacade.MultiTableManager.ShowLastActedTable();
                }).AddTo(this.gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
        }
    }
}
