/*
 * Shows and hides the buttons of a game table's menu bar according to the kind of table, and turns
 * button clicks into menu events. The base class maps menu enum values to components: AddMenu and
 * RemoveMenu only switch a component's GameObject on or off, and MenuFlag routes to them. The PC
 * subclass registers its buttons in Awake, publishes a GameTableMenuEvent on the instance's
 * MessageBroker for each click, and hides everything before any UpdateTableMenu call picks what to
 * show. None of the PC UpdateTableMenu overloads hides a button, so switching tables goes through
 * LeaveTable or ClearMenu first.
 */
using System;
using System.Linq;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.Util;
using Assets.TableData;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using UnityEngine.UI;
using UniRx;

namespace Assets.Scripts.UI.Popup.GameTable
{
    /// <summary>
    /// GameTableMenuView
    /// </summary>
    public abstract class GameTableMenuViewBase : MonoBehaviour
    {
        /// <summary>
        /// Each group holds the subscriptions for one source, and null means no group is held; the
        /// matching Dispose method disposes the group and sets it back to null.
        /// </summary>
        protected CompositeDisposable _compositeDisposable;
        protected CompositeDisposable _tableViewModelDisposable;
        protected CompositeDisposable _tableActionViewModelDisposable;
        protected CompositeDisposable _privateTableViewModelDisposable;
        protected CompositeDisposable _localTablePlayerViewModelDisposable;
        protected CompositeDisposable _tourneyViewModelDisposable;

        /// <summary>
        /// Each view has its own broker, so listeners must subscribe to this instance to receive
        /// the GameTableMenuEvent published on clicks.
        /// </summary>
        public readonly MessageBroker MessageBroker = new MessageBroker();

        /// <summary>
        /// Menu별 컴포넌트 저장
        /// </summary>
        protected readonly System.Collections.Generic.Dictionary<Enum, Component> _componentsByMenu = new System.Collections.Generic.Dictionary<Enum, Component>();

        public abstract void Initialize();
        /// <summary>
        /// The overloads let a caller pass whichever view model it holds; the subclass decides from
        /// it which buttons become visible.
        /// </summary>
        public abstract void UpdateTableMenu(TableViewModel tableViewModel);
        public abstract void UpdateTableMenu(PrivateTableViewModel privateTableViewModel);
        public abstract void UpdateTableMenu(TourneyViewModel tourneyViewModel);
        public abstract void UpdateTableMenu(TablePlayerViewModel localPlayerViewModel, TableViewModel tableViewModel = null);

        protected GameTableMenuViewBase() { }

        /// <summary>
        /// Releases every subscription group so none outlives the destroyed view.
        /// </summary>
        private void OnDestroy()
        {
            DisposeAll();
        }

        /// <summary>
        /// Every step checks for null, so calling this repeatedly does nothing after the first
        /// time.
        /// </summary>
        protected void DisposeAll()
        {
            Dispose();
            DisposeTableViewModel();
            DisposeTableActionViewModel();
            DisposePrivateTableViewModel();
            DisposeLocalPlayerViewModel();
            DisposeTourneyViewModel();
        }

        protected void Dispose()
        {
            if (_compositeDisposable != null)
            {
                _compositeDisposable.Dispose();
                _compositeDisposable = null;
            }
        }

        protected void DisposeTableViewModel()
        {
            if (_tableViewModelDisposable != null)
            {
                _tableViewModelDisposable.Dispose();
                _tableViewModelDisposable = null;
            }
        }

        protected void DisposeTableActionViewModel()
        {
            if (_tableActionViewModelDisposable != null)
            {
                _tableActionViewModelDisposable.Dispose();
                _tableActionViewModelDisposable = null;
            }
        }

        protected void DisposePrivateTableViewModel()
        {
            if (_privateTableViewModelDisposable != null)
            {
                _privateTableViewModelDisposable.Dispose();
                _privateTableViewModelDisposable = null;
            }
        }

        protected void DisposeLocalPlayerViewModel()
        {
            if (_localTablePlayerViewModelDisposable != null)
            {
                _localTablePlayerViewModelDisposable.Dispose();
                _localTablePlayerViewModelDisposable = null;
            }
        }

        protected void DisposeTourneyViewModel()
        {
            if (_tourneyViewModelDisposable != null)
            {
                _tourneyViewModelDisposable.Dispose();
                _tourneyViewModelDisposable = null;
            }
        }

        /// <summary>
        /// Replaces any previous action group with a new empty one for overrides to fill after
        /// calling base; a null model leaves the existing group alone.
        /// </summary>
        public virtual void UpdateTableMenu(TableActionViewModel tableActionViewModel)
        {
            if (tableActionViewModel == null)
                return;

            DisposeTableActionViewModel();
            _tableActionViewModelDisposable = new CompositeDisposable();
        }


        /// <summary>
        /// Subscriptions are dropped and every registered button is hidden, but the registrations
        /// stay in the map for the next table.
        /// </summary>
        public virtual void LeaveTable()
        {
            DisposeAll();
            ClearMenu();
        }

        public virtual void SetActive(bool value)
        {
            this.gameObject.SetActive(value);
        }

        public virtual void ClearMenu()
        {
            // Loops over a copy of the keys, so an override of RemoveMenu that changed the
            // dictionary would not break the iteration.
            var keys = _componentsByMenu.Keys.ToArray();
            for (var i = 0; i < keys.Length; i++)
            {
                RemoveMenu(keys[i]);
            }
        }

        public virtual void MenuFlag(params object[] args)
        {
            // Arguments must alternate menu value and flag, e.g. (MenuType.Home, true,
            // MenuType.Option, false) shows Home and hides Option; an odd count logs an error and
            // changes nothing.
            if (args.Length % 2 != 0)
            {
                Debug.LogError("Menu Error: menuType과 bool Flag는 짝을 이루어야 함!");
                return;
            }

            // With an even count the last pair starts at Length - 2; an even slot that is not a
            // MenuType, or an odd slot that is not a bool, throws InvalidCastException.
            for (int i = 0; i < args.Length - 1; i += 2)
            {
                var type = (MenuType)args[i];
                var value = (bool)args[i + 1];
                MenuFlag(type, value);
            }
        }

        public virtual void MenuFlag(Enum menuType, bool isOn)
        {
            if (isOn)
                AddMenu(menuType);
            else
                RemoveMenu(menuType);
        }

        public virtual void AddMenu(params Enum[] menuTypes)
        {
            foreach (var menu in menuTypes)
            {
                AddMenu(menu);
            }
        }

        /// <summary>
        /// Keys are boxed enums, which match only on the same enum type and value, so a value of
        /// another enum type with the same number is not found and only logs an error.
        /// </summary>
        public virtual void AddMenu(Enum menuType)
        {
            Component menu;
            if (_componentsByMenu.TryGetValue(menuType, out menu))
            {
                menu.gameObject.SetActive(true);
            }
            else
            {
                Debug.LogError(string.Format("_componentsByMenu key check : ({0}){1}", menuType.GetType(), menuType));
            }
        }

        public virtual void RemoveMenu(Enum[] menuTypes)
        {
            foreach (var menu in menuTypes)
            {
                RemoveMenu(menu);
            }
        }

        /// <summary>
        /// Mirrors AddMenu: hides the registered component, or logs the enum type and value when
        /// the key is not registered.
        /// </summary>
        public virtual void RemoveMenu(Enum menuType)
        {
            Component menu;
            if (_componentsByMenu.TryGetValue(menuType, out menu))
            {
                menu.gameObject.SetActive(false);
            }
            else
            {
                Debug.LogError(string.Format("_componentsByMenu key check : ({0}){1}", menuType.GetType(), menuType));
            }
        }

    }

    /// <summary>
    /// Lays out the menu as three button groups (table, home game, tourney) plus a join-request
    /// counter, all assigned in the inspector.
    /// </summary>
    public class GameTableMenuViewPC : GameTableMenuViewBase
    {
        [Header("[ Table Menu]")]
        public Button GoHomeButton;
        public Button LeaveTableButton;
        public Button OptionButton;

        [Header("[ Home Game Menu]")]
        public Button HomeGameMembersButton;
        public Button HomeGameSettingsButton;
        public GameObject CounterObject;
        public TextExtension CounterText;

        [Header("[ Tourney Game Menu]")]
        public Button TourneyLobbyButton;
        public Button TourneyInfoButton;

        /// <summary>
        /// Subscription to the private table's join count; it is replaced on each
        /// PrivateTableRequestJoinNotiCount call.
        /// </summary>
        private IDisposable _disposable;

        /// <summary>
        /// Registration must run before ClearMenu and any UpdateTableMenu call, and every button
        /// field must be assigned or the onClick access throws; the counter is not registered, so
        /// ClearMenu does not hide it.
        /// </summary>
        private void Awake()
        {
            _componentsByMenu.Add(MenuType.Home, GoHomeButton);
            _componentsByMenu.Add(MenuType.LeaveTable, LeaveTableButton);
            _componentsByMenu.Add(MenuType.Option, OptionButton);

            _componentsByMenu.Add(MenuType.HomeGameMembers, HomeGameMembersButton);
            _componentsByMenu.Add(MenuType.HomeGameSettings, HomeGameSettingsButton);

            _componentsByMenu.Add(MenuType.TourneyLobby, TourneyLobbyButton);
            _componentsByMenu.Add(MenuType.TourneyInfo, TourneyInfoButton);

            // Click subscriptions are tied to the GameObject's lifetime, not to a
            // CompositeDisposable, so DisposeAll and LeaveTable leave the buttons publishing.
            GoHomeButton.onClick.AsObservable().Subscribe(_ => MessageBroker.Publish(new GameTableMenuEvent(MenuType.Home))).AddTo(this.gameObject);
            LeaveTableButton.onClick.AsObservable().Subscribe(_ => MessageBroker.Publish(new GameTableMenuEvent(MenuType.LeaveTable))).AddTo(this.gameObject);
            OptionButton.onClick.AsObservable().Subscribe(_ => MessageBroker.Publish(new GameTableMenuEvent(MenuType.Option))).AddTo(this.gameObject);

            HomeGameMembersButton.onClick.AsObservable().Subscribe(_ => MessageBroker.Publish(new GameTableMenuEvent(MenuType.HomeGameMembers))).AddTo(this.gameObject);
            HomeGameSettingsButton.onClick.AsObservable().Subscribe(_ => MessageBroker.Publish(new GameTableMenuEvent(MenuType.HomeGameSettings))).AddTo(this.gameObject);

            TourneyLobbyButton.onClick.AsObservable().Subscribe(_ => MessageBroker.Publish(new GameTableMenuEvent(MenuType.TourneyLobby))).AddTo(this.gameObject);
            TourneyInfoButton.onClick.AsObservable().Subscribe(_ => MessageBroker.Publish(new GameTableMenuEvent(MenuType.TourneyInfo))).AddTo(this.gameObject);

            // Hides all seven registered buttons, so none shows until an UpdateTableMenu call adds
            // some.
            ClearMenu();
        }

        public override void Initialize() { }

        /// <summary>
        /// Only adds buttons: a tourney table gets five, while a dump table and a regular table
        /// both get the same three; buttons left from an earlier call stay visible.
        /// </summary>
        public override void UpdateTableMenu(TableViewModel tableViewModel)
        {
            if (tableViewModel == null)
                return;

            // 토너먼트 테이블 일 경우
            if (tableViewModel.IsTourney)
            {
                AddMenu(new Enum[] {
                        MenuType.LeaveTable,
                        MenuType.Home,
                        MenuType.Option,
                        MenuType.TourneyInfo,
                        MenuType.TourneyLobby
                    });
            }
            // 소셜 테이블 일 경우
            else if (tableViewModel.IsDumpTable)
            {
                AddMenu(new Enum[] {
                        MenuType.LeaveTable,
                        MenuType.Home,
                        MenuType.Option
                    });
            }
            // 일반 테이블 일 경우
            else
            {
                AddMenu(new Enum[] {
                        MenuType.LeaveTable,
                        MenuType.Home,
                        MenuType.Option
                    });
            }
        }

        public override void UpdateTableMenu(PrivateTableViewModel privateTableViewModel)
        {
            if (privateTableViewModel == null)
                return;

            // The owner also gets the settings button, making five, while other players get four.
            if (privateTableViewModel.IsOwner)
            {
                AddMenu(new Enum[] {
                        MenuType.LeaveTable,
                        MenuType.Home,
                        MenuType.Option,
                        MenuType.HomeGameMembers,
                        MenuType.HomeGameSettings
                    });
            }
            else
            {
                AddMenu(new Enum[] {
                        MenuType.LeaveTable,
                        MenuType.Home,
                        MenuType.Option,
                        MenuType.HomeGameMembers
                    });
            }

            // Runs after the buttons are chosen to attach or drop the join-request counter
            // subscription.
            PrivateTableRequestJoinNotiCount(privateTableViewModel);
        }

        /// <summary>
        /// These two overloads only check for null and change no buttons.
        /// </summary>
        public override void UpdateTableMenu(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
                return;
        }

        public override void UpdateTableMenu(TablePlayerViewModel localPlayerViewModel, TableViewModel tableViewModel = null)
        {
            if (localPlayerViewModel == null)
                return;
        }


        private void PrivateTableRequestJoinNotiCount(PrivateTableViewModel privateTableViewModel)
        {
            if (privateTableViewModel == null)
                return;

            // The previous subscription is always dropped first, so a non-owner keeps no
            // subscription and the counter stays in whatever state it was last left.
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }

            // Only an owner with an assigned CounterObject subscribes; CounterText must then be
            // assigned as well.
            if (privateTableViewModel.IsOwner && _disposable == null && CounterObject != null)
            {
                // ObserveEveryValueChanged polls v.Value each frame and emits the current value on
                // subscribe and then on every change: a count of 3 shows the counter with "3",
                // while 0 hides it and sets the text to "0". AddTo also ends it when the
                // GameObject is destroyed.
                _disposable = privateTableViewModel.JoinedCount.ObserveEveryValueChanged(v => v.Value).Subscribe(count =>
                {
                    CounterObject.SetActive(count > 0);
                    CounterText.text = count.ToString();
                }).AddTo(this.gameObject);
            }
        }

    }
}
