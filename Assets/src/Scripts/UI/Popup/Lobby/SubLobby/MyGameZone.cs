/*
 * Shows up to three of the user's private tables, ordered by ShowIndex, with a button that
 * switches to the full private-table tab. Clicking a row opens the table's detail popup with the
 * action that fits the user's state. Initialize wires the row filler, a per-table update
 * subscription and per-row click handlers. ActiveLobby subscribes to the count of the user's table
 * collection and rebuilds the sorted snapshot that rows read by index. InactiveLobby removes that
 * subscription and empties the view. Show asks the manager for page 1 of private tables.
 */
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup.Lobby.SubLobby
{
    public class MyGameZone : PcLobbyBase
    {
        public ReuseComponent ReuseComponent;
        public UnityEngine.UI.Button ShowMoreButton;
        public GameObject NothingGameObject;

        private CompositeDisposable _disposable;
        /// <summary>
        /// This sorted snapshot is rebuilt only when the collection count changes, so changes to a
        /// table already in the list arrive through LastUpdatePrivateTable instead.
        /// </summary>
        private PrivateTableViewModel[] _userPrivateTables;
        
        public override void Initialize()
        {
            base.Initialize();
            ReuseComponent.UpdateItem = UpdatePrivateItem;
            this.ShowMoreButton.OnClickAsObservable().Subscribe(_ => 
                {
                    // Publishing the tab value on MessageBroker.Default lets any listener for that
                    // type switch tabs without holding a reference to this zone.
                    MessageBroker.Default.Publish(SubPageMain.SubMainTab.PrivateTable);
                }).AddTo(this.gameObject);

            // This subscription lasts as long as the GameObject, unlike the one made in
            // ActiveLobby. It refreshes the first bound row whose table Id matches the updated
            // table.
            ManageObjectFacade.PrivateTableManager.LastUpdatePrivateTable
                .Subscribe(privateTable =>
                {
                    for(int i = 0; i < ReuseComponent.AutoCreateCount; i++)
                    {
                        var context = ReuseComponent.GetContext<UIItemPrivatePc>(i);

                        if(context != null && context.PrivateTableViewModel != null)
                        {
                            if(context.PrivateTableViewModel.Id.Equals(privateTable.Id))
                            {
                                context.SetData(privateTable);
                                break;
                            }
                        }
                    }

                }).AddTo(this.gameObject);

            // Each click handler reads the row's PrivateTableViewModel when the click happens, so
            // a recycled row joins the table it currently shows.
            ReuseComponent.IsCreated.Where(v => v).Subscribe(_ =>
            {
                for (int i = 0; i < ReuseComponent.AutoCreateCount; i++)
                {
                    var itemPrivate = ReuseComponent.GetContext<UIItemPrivatePc>(i);
                    itemPrivate.OnPointerClickAsObservable().Subscribe(__ =>
                    {
                        OnJoin(itemPrivate.PrivateTableViewModel);
                    }).AddTo(this.gameObject);
                }
            }).AddTo(this.gameObject);
        }

        private void Dispose()
        {
            if (_disposable == null)
                return;
            _disposable.Dispose();
            _disposable = null;
        }

        private void OnDestroy()
        {
            Dispose();
        }

        public override void ActiveLobby()
        {
            base.ActiveLobby();

            Dispose();
            _disposable = new CompositeDisposable();
            // ObserveCountChanged(true) emits the current count at once, so the view fills as soon
            // as the lobby activates without waiting for a change.
            ManageObjectFacade.PrivateTableManager.UserPrivateTables.ObserveCountChanged(true)
                             .Subscribe(count =>
                             {
                                 _userPrivateTables = ManageObjectFacade.PrivateTableManager.UserPrivateTables
                                 .OrderBy(table=> table.ShowIndex)
                                 .ToArray();
                                 SetuserPrivateTableCount(_userPrivateTables.Length, true);
                             }).AddTo(_disposable);
        }

        public override void InactiveLobby()
        {
            base.InactiveLobby();
            Dispose();
            SetuserPrivateTableCount(0, false);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            ManageObjectFacade.PrivateTableManager.GetPrivateTablePage(1);
        }

        private void SetuserPrivateTableCount(int count, bool isNothingCheck = true)
        {
            // For example, with 5 tables only 3 rows are shown. The rest are reached through
            // ShowMoreButton.
            if (count > 3) count = 3;
            ReuseComponent.SetCount(count);
            // InactiveLobby passes false, so the empty placeholder stays hidden while the lobby is
            // inactive.
            NothingGameObject.SetActive(isNothingCheck && count == 0);
        }

        private void OnJoin(PrivateTableViewModel privateTable)
        {
            UIPopupPrivateTableDetail.ConfirmType confirmType = default(UIPopupPrivateTableDetail.ConfirmType);
            // Joined maps to Wait, MyRoom and Registered map to Enter, and every other state,
            // including Ban, Invited and None, maps to Join.
            switch (privateTable.TableState) {
                case PrivateTableState.Ban:
                case PrivateTableState.Invited:
                case PrivateTableState.None:
                default:
                    confirmType = UIPopupPrivateTableDetail.ConfirmType.Join;
                    break;
                case PrivateTableState.Joined:
                    confirmType = UIPopupPrivateTableDetail.ConfirmType.Wait;
                    break;
                case PrivateTableState.MyRoom:
                case PrivateTableState.Registered:
                    confirmType = UIPopupPrivateTableDetail.ConfirmType.Enter;
                    break;                            
            }

            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PrivateTableDetail, confirmType, privateTable);
        }

        private void UpdatePrivateItem(int index, GameObject go)
        {
            var itemPrivate = go.GetComponent<UIItemPrivatePc>();
            // The index is below the clamped count, at most 3, so it stays within the snapshot.
            var privateTable = _userPrivateTables[index];
            itemPrivate.SetData(privateTable);
        }
    }
}
