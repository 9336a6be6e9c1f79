/*
 * Keeps the client-side state of one private table: a lobby table record, the members grouped by
 * state, a banned list, an expiry countdown and pause flags, all as UniRx reactive values the UI
 * can bind to. Member updates from the server go through UpdatePrivateMember and the other Member
 * methods, which edit the PrivateTableMembers collection or its items. Each such change raises
 * _updatePrivateMembersNotify, and the constructor's throttled subscription turns a burst of those
 * signals into one rebuild of the Registered, Joining and Invited arrays. Every subscription is
 * added to one CompositeDisposable, so Dispose must be called to stop the per-second and per-frame
 * work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using Norsatix.Services.Protocol.Account;
using Norsatix.Services.Protocol.Config;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.GameDataModels.PrivateTable
{
    public class PrivateTableViewModel
    {
        public ReactiveProperty<DateTime> ExpireTime = new ReactiveProperty<DateTime>();
        /// <summary>
        /// Whole minutes left until ExpireTime, refreshed once per second by the interval started
        /// in the constructor and pinned to 0 once expiry is reached.
        /// </summary>
        public ReactiveProperty<int> ReaminExpireMinute = new ReactiveProperty<int>();
        public ReactiveProperty<int> RemainingPrivateHands = new ReactiveProperty<int>();
        public readonly ReactiveCollection<PrivateMemberViewModel> BannedMembers = new ReactiveCollection<PrivateMemberViewModel>();
        public readonly ReactiveCollection<PrivateMemberViewModel> PrivateTableMembers = new ReactiveCollection<PrivateMemberViewModel>();
        /// <summary>
        /// The three arrays below are replaced wholesale by DistributionAndSortMember rather than
        /// edited in place, so subscribers always see a complete, sorted snapshot.
        /// </summary>
        public readonly ReactiveProperty<PrivateMemberViewModel[]> RegisteredMembers = new ReactiveProperty<PrivateMemberViewModel[]>();
        public readonly ReactiveProperty<PrivateMemberViewModel[]> JoiningMembers = new ReactiveProperty<PrivateMemberViewModel[]>();
        public readonly ReactiveProperty<PrivateMemberViewModel[]> InvitedMembers = new ReactiveProperty<PrivateMemberViewModel[]>();
        // member list 의 정보가 변경되면 보낸다.
        readonly ReactiveProperty<bool> _updatePrivateMembersNotify = new ReactiveProperty<bool>();
        /// <summary>
        /// Set to true after every rebuild of the member arrays; nothing here sets it back to
        /// false.
        /// </summary>
        public ReactiveProperty<bool> IsPreparationMemberList = new ReactiveProperty<bool>();
        
        public readonly ReactiveProperty<int> JoinedCount = new ReactiveProperty<int>();
        public readonly ReactiveProperty<PrivateMemberViewModel> LocalMember = new ReactiveProperty<PrivateMemberViewModel>();
        /// <summary>
        /// Re-notified with the same instance whenever a member's fields change, so listeners can
        /// refresh one row without waiting for the throttled rebuild.
        /// </summary>
        public readonly ReactiveProperty<PrivateMemberViewModel> LastUpdatedMember = new ReactiveProperty<PrivateMemberViewModel>();

        private CompositeDisposable _disposable;
        /// <summary>
        /// Handle of the one-second ticker; null means no ticker is running, which lets a later
        /// ExpireTime change start a new one.
        /// </summary>
        private IDisposable _remainExpireDisposable;
        private TableMemberState _state;
        			
        public BoolReactiveProperty IsPaused = new BoolReactiveProperty();
        public BoolReactiveProperty IsPausedWait = new BoolReactiveProperty();

        /// <summary>
        /// TableForLobby must be assigned before State, because the State setter reads IsOwner,
        /// which goes through TableForLobby.TableForPrivate.Owner.
        /// </summary>
        public PrivateTableViewModel(TableForLobby tableForLobby, TableMemberState state)
        {
            TableForLobby = tableForLobby;
            State = state;

            JoinedCount.Value = tableForLobby.JoinedCount;

            IsTableActive = tableForLobby.IsTableActive;
            // Only the creation time is converted from server to local time; LastGameTime is
            // copied as received.
            CreatedTime = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tableForLobby.Created);
            LastGameTime = tableForLobby.LastGameTime;
            HandCount = tableForLobby.Stat.HandCount;

            _disposable = new CompositeDisposable();

            // ObserveEveryValueChanged polls the property each frame and emits on the first value
            // and on each change, so the countdown starts right away and restarts if a new expiry
            // arrives after it stopped.
            ExpireTime
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(expireTime =>
                {
                    UpdateReaminExpireMinute();

                    if (null == _remainExpireDisposable)
                    {
                        // The null check keeps a single ticker even when ExpireTime changes
                        // several times; the ticker is also added to _disposable so Dispose stops
                        // it.
                        _remainExpireDisposable = Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(time =>
                        {
                            UpdateReaminExpireMinute();
                        }).AddTo(_disposable);
                    }
                }).AddTo(_disposable);

            // Adds and removes signal a rebuild, but changes to a member's own fields raise no
            // collection event, so the update methods below signal explicitly.
            PrivateTableMembers
                .ObserveAdd()
                .Subscribe(member =>
                {
                    _updatePrivateMembersNotify.SetValueAndForceNotify(true);
                }).AddTo(_disposable);

            PrivateTableMembers
                .ObserveRemove()
                .Subscribe(member =>
                {
                    _updatePrivateMembersNotify.SetValueAndForceNotify(true);
                }).AddTo(_disposable);

            // SetValueAndForceNotify fires even when the value is already true; ThrottleFrame(5)
            // waits until five frames pass with no new signal, so ten adds in one frame lead to
            // one rebuild. Resetting to false afterwards is filtered out by the Where.
            _updatePrivateMembersNotify
                .Where(b => b == true)
                .ThrottleFrame(5)
                .Subscribe(_ =>
                {
                    DistributionAndSortMember();

                    _updatePrivateMembersNotify.Value = false;
                    IsPreparationMemberList.Value = true;
                }).AddTo(_disposable);

            // Polls the hero's account view model every Update frame and copies its avatar onto
            // the hero's own member entry if that entry exists.
            ManageObjectFacade.HeroModel.AccountViewModel
                .ObserveEveryValueChanged(v => v.Value, FrameCountType.Update, false)
                .Subscribe(model =>
                {
                    UpdatePrivateMemberAvatar(ManageObjectFacade.HeroModel.UserId, model.AvatarId); 
                }).AddTo(_disposable);
        }

        #region TableForLobby
        /// <summary>
        /// Most properties below read and write straight through to this shared TableForLobby
        /// object; their setters change it directly, with no notification.
        /// </summary>
        public TableForLobby TableForLobby { get; private set; }

        /// <summary>
        /// Maps the member state to a display state; for the table owner TableState is always
        /// MyRoom, whatever state is given. A value outside the four cases keeps the previous
        /// TableState unless the caller is owner.
        /// </summary>
        public TableMemberState State
        {
            get { return _state; }
            set
            {
                switch (value)
                {
                    case TableMemberState.None:
                        TableState = PrivateTableState.None;
                        break;
                    case TableMemberState.Registered:
                        TableState = PrivateTableState.Registered;
                        break;
                    case TableMemberState.Invited:
                        TableState = PrivateTableState.Invited;
                        break;
                    case TableMemberState.Joined:
                        TableState = PrivateTableState.Joined;
                        break;
                }

                if (IsOwner)
                {
                    TableState = PrivateTableState.MyRoom;
                }

                _state = value;
            }
        }
        
        public PrivateTableState TableState { get; set; }

        public Guid Id
        {
            get
            {
                return TableForLobby.Id;
            }
        }

        public string Name
        {
            get
            {
                return TableForLobby.Name.Id;
            }
        }

        public string Topic
        {
            get
            {
                return TableForLobby.Topic;
            }
            set
            {
                TableForLobby.Topic = value;
            }
        }

        public Guid OwnerId
        {
            get
            {
                return TableForLobby.TableForPrivate.Owner.UserId;
            }
        }

        public string OwnerName
        {
            get
            {
                return TableForLobby.TableForPrivate.Owner.NickName;
            }
            set
            {
                TableForLobby.TableForPrivate.Owner.NickName = value;
            }
        }

        public int AvatarId
        {
            get
            {
                return TableForLobby.TableForPrivate.Owner.AvatarId;
            }
            set
            {
                TableForLobby.TableForPrivate.Owner.AvatarId = value;
            }
        }

        public int CoverImageId
        {
            get
            {
                return TableForLobby.TableForPrivate.CoverImageId;
            }
            set
            {
                TableForLobby.TableForPrivate.CoverImageId = value;
            }
        }

        public string CustomCoverImageUrl
        {
            get
            {
                return TableForLobby.TableForPrivate.CustomCoverImageUrl;
            }
            set
            {
                TableForLobby.TableForPrivate.CustomCoverImageUrl = value;
            }
        }

        public int MemberCount
        {
            get
            {
                return TableForLobby.MemberCount;
            }
            set
            {
                TableForLobby.MemberCount = value;
            }
        }

        public bool IsAutoRegister
        {
            get
            {
                return TableForLobby.TableForPrivate.IsAutoRegister;
            }
            set
            {
                TableForLobby.TableForPrivate.IsAutoRegister = value;
            }
        }
        
        public Stake Stake
        {
            get
            {
                return TableForLobby.Stake;
            }
            set
            {
                TableForLobby.Stake = value;
            }
        }

        public GameType GameType
        {
            get { return TableForLobby.TableType.GameType; }
        }

        public uint MaxPlayer
        {
            get
            {
                return TableForLobby.TableType.MaxPlayers;
            }
        }

        public int TimeBetting
        {
            get
            {
                return TableForLobby.TableForPrivate.TimeBetting;
            }
        }

        /// <summary>
        /// Compares the owner with the logged-in user, so the result follows whoever is signed in
        /// at the time of the call.
        /// </summary>
        public bool IsOwner
        {
            get
            {
                return OwnerId == ManageObjectFacade.HeroModel.UserId;
            }
        }

        #endregion

        public bool IsTableActive { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime LastGameTime { get; set; }
        public long HandCount { get; set; }
        public int ShowIndex { get; set; }
        public bool IsCreaterFirstJoin { get; set; }

        /// <summary>
        /// 들어와있는 맴버들를 정렬하여 list 를 만들어준다.
        /// 이 기능 자체는 clear 것을 사용하여 list 를 다시 만드는 것이기 때문에 _updatePrivateMembersNotify 을 통해 반복적으로 이뤄지지 않게 한다.
        /// </summary>
        void DistributionAndSortMember()
        {
            // registered 인원 카운팅 및 정렬
            RegisteredMembers.Value = PrivateTableMembers
                .Where(member => member.MemberState.Equals(TableMemberState.Registered))
                .OrderByDescending(model => model.IsOwner)
                .ThenByDescending(model => model.IsPlaying)
                .ThenBy(member => member.NickName)
                .ToArray();

            // joined 인원 카운팅 및 정렬
            JoiningMembers.Value = PrivateTableMembers
                .Where(member => member.MemberState.Equals(TableMemberState.Joined))
                .OrderBy(member => member.NickName)
                .ToArray();

            // invited 인원 카운팅 및 정렬
            InvitedMembers.Value = PrivateTableMembers
                .Where(member => member.MemberState.Equals(TableMemberState.Invited))
                .OrderBy(member => member.NickName)
                .ToArray();

            // 플레이여부와 상관없이 인원을 세어준다.
            MemberCount = RegisteredMembers.Value.Length;
        }

        /// <summary>
        /// 남은 시간을 분단위로 업데이트 해준다.
        /// </summary>
        void UpdateReaminExpireMinute()
        {
            // The cast truncates toward zero: 90 seconds left gives 1, 30 seconds gives 0, which
            // stops the ticker.
            TimeSpan remainTimeSpan = ManageObjectFacade.TimeZoneService.GetTimeSpanByBetweenTime(ExpireTime.Value);
            ReaminExpireMinute.Value = (int)remainTimeSpan.TotalMinutes;
			
            if (ReaminExpireMinute.Value <= 0)
            {
                ReaminExpireDispose();
            }
        }

        /// <summary>
        /// expire 된 남은 시간 감지를 멈춘다.
        /// </summary>
        void ReaminExpireDispose()
        {
            // A second call after expiry, or a call before any ticker exists, does nothing.
            if (null == _remainExpireDisposable)
            {
                return;
            }

            _remainExpireDisposable.Dispose();
            _remainExpireDisposable = null;

            // Forces 0 so a negative remainder, such as -3 minutes for a past expiry, is never
            // left on display.
            ReaminExpireMinute.Value = 0;
        }


        /// <summary>
        /// Members are cleared before the subscriptions are released; _disposable is nulled, so
        /// this is meant to run once.
        /// </summary>
        public void Dispose()
        {
            ClearMembers();

            _disposable.Dispose();
            _disposable = null;
        }

        #region Member

        /// <summary>
        /// TableMemberState.None acts as "any state"; with a real state only a member with that id
        /// and that state matches, and the first match is returned.
        /// </summary>
        public PrivateMemberViewModel GetPrivateMember(Guid userId, TableMemberState memberState = TableMemberState.None)
        {
            return PrivateTableMembers.FirstOrDefault(model => model.Id == userId && (memberState == TableMemberState.None || model.MemberState == memberState));
        }

        /// <summary>
        /// LocalMember and LastUpdatedMember are force-notified even if they already hold this
        /// instance; the rebuild comes from the collection's add event.
        /// </summary>
        private void AddPrivateMember(PrivateMemberViewModel privateMember)
        {
            PrivateTableMembers.Add(privateMember);

            if (privateMember.Id == ManageObjectFacade.HeroModel.UserId)
            {
                LocalMember.SetValueAndForceNotify(privateMember);
            }

            LastUpdatedMember.SetValueAndForceNotify(privateMember);
        }

        /// <summary>
        /// Looks up the id in any state, so a removal drops the member whichever list it sits in.
        /// </summary>
        private void RemovePrivateMember(Guid userId)
        {
            var member = this.GetPrivateMember(userId);
            if (member == null)
            {
                return;
            }

            PrivateTableMembers.Remove(member);
        }

        /// <summary>
        /// Only a real change of avatar triggers a rebuild and a LastUpdatedMember notification,
        /// which keeps the per-frame hero-avatar poll from flooding subscribers.
        /// </summary>
        public void UpdatePrivateMemberAvatar(Guid userId, int avatarId)
        {
            var member = GetPrivateMember(userId);
            if (member != null)
            {
                if (!member.AvatarId.Equals(avatarId))
                {
                    member.AvatarId = avatarId;
                    _updatePrivateMembersNotify.SetValueAndForceNotify(true);

                    LastUpdatedMember.SetValueAndForceNotify(member);
                }
            }
        }

        /// <summary>
        /// A server state of None means the user left the table, so the entry is removed rather
        /// than updated.
        /// </summary>
        public void UpdatePrivateMember(TableMember tableMember)
        {
            if (tableMember.Status.State == TableMemberState.None)
            {
                RemovePrivateMember(tableMember.Account.UserId);
                return;
            }

            var member = GetPrivateMember(tableMember.Account.UserId);
            
			if (member == null)
            {
                // A new entry relies on the collection's add event for the rebuild; IsOwner is
                // worked out from the current OwnerId.
                AddPrivateMember(new PrivateMemberViewModel
                {
                    Id = tableMember.Account.UserId,
                    NickName = tableMember.Account.NickName,
                    AvatarId = tableMember.Account.AvatarId,
					AvatarType = tableMember.Account.AvatarType,
                    AvatarUrl = tableMember.Account.ImageUrl,
					JoinMessage = tableMember.Status.JoinMessage,
                    MemberState = tableMember.Status.State,
                    TotalGivenChips = tableMember.Status.TotalGivenMemberChips,
                    MemberChips = tableMember.Status.MemberChips,
                    IsOwner = tableMember.Account.UserId == OwnerId
                });
            }
            else
            {
                member.NickName = tableMember.Account.NickName;
                member.AvatarId = tableMember.Account.AvatarId;
				member.AvatarType = tableMember.Account.AvatarType;
                member.AvatarUrl = tableMember.Account.ImageUrl;
				member.JoinMessage = tableMember.Status.JoinMessage;
                member.MemberState = tableMember.Status.State;
                member.TotalGivenChips = tableMember.Status.TotalGivenMemberChips;
                member.MemberChips = tableMember.Status.MemberChips;
                member.IsOwner = tableMember.Account.UserId == OwnerId;
				
                // Field edits on an existing entry raise no collection event, so the rebuild is
                // requested here; a state change such as Invited to Registered moves the member
                // between arrays.
                _updatePrivateMembersNotify.SetValueAndForceNotify(true);

                LastUpdatedMember.SetValueAndForceNotify(member);
            }
        }

        /// <summary>
        /// Stack is not a sort key, so only LastUpdatedMember is notified and no rebuild is
        /// requested; unknown ids are ignored.
        /// </summary>
        public void MemberStackChange(Guid userId, long stack)
        {
            var member = GetPrivateMember(userId);
            if (member == null)
            {
                return;
            }

            member.Stack = stack;
            LastUpdatedMember.SetValueAndForceNotify(member);
        }

        /// <summary>
        /// Both chip values are overwritten together from the caller, with no rebuild since neither
        /// affects grouping or order.
        /// </summary>
        public void MemberChipChange(Guid userId, long memberChip, long totalGivenChips)
        {
            var member = GetPrivateMember(userId);
            if (member == null)
            {
                return;
            }

            member.MemberChips = memberChip;
            member.TotalGivenChips = totalGivenChips;

            LastUpdatedMember.SetValueAndForceNotify(member);
        }

        public void AddBannedUsers(List<Account> users)
        {
            foreach (var banned in users)
            {
                AddBannedUser(banned);
            }
        }

        /// <summary>
        /// Skips users already listed by UserId, so applying the same ban list twice leaves one
        /// entry per user.
        /// </summary>
        public void AddBannedUser(Account user)
        {
            var memberResult = BannedMembers.Any(model => model.Id.Equals(user.UserId));
            if (memberResult == false)
            {
                BannedMembers.Add(CreatePrivateMember(user));
            }
        }

        /// <summary>
        /// Removes the first entry with this id; since AddBannedUser rejects duplicates there is at
        /// most one.
        /// </summary>
        public void RemoveBannedUsers(Guid userId)
        {
            var member = BannedMembers.FirstOrDefault(model => model.Id.Equals(userId));
            if (member != null)
            {
                BannedMembers.Remove(member);
            }
        }

        /// <summary>
        /// Banned entries are built from Account data only and carry no table state or chips.
        /// </summary>
        private PrivateMemberViewModel CreatePrivateMember(Account user)
        {
            return new PrivateMemberViewModel(user.UserId, user.NickName, user.AvatarId, user.AvatarType, user.ImageUrl);
        }
        #endregion

        #region Play State

        /// <summary>
        /// Clear does not go through the remove path of RemovePrivateMember.
        /// </summary>
        public void ClearMembers()
        {
            PrivateTableMembers.Clear();
        }

        // 등록된 멤버의 플레이 중 여부를 갱신한다.
        public void UpdatePlayState(Guid userId, bool isPlaying)
        {
            // Only members in the Registered state are affected; invited or joined users with this
            // id are ignored.
            var member = GetPrivateMember(userId, TableMemberState.Registered);
            if (member == null)
            {
                return;
            }

            member.IsPlaying = isPlaying;
            // IsPlaying is a sort key for registered members (after owner), so the arrays must be
            // rebuilt for the new order to show.
            _updatePrivateMembersNotify.SetValueAndForceNotify(true);
        }

        /// <summary>
        /// Clears the playing flag on every member in any state, then requests a single rebuild.
        /// </summary>
        public void ResetPlayState()
        {
            foreach (var member in PrivateTableMembers)
            {
                member.IsPlaying = false;
            }

            _updatePrivateMembersNotify.SetValueAndForceNotify(true);
        }

        #endregion

        /// <summary>
        /// Resets both pause flags together.
        /// </summary>
        public void InitPauseFlag()
        {
            IsPaused.Value = false;
            IsPausedWait.Value = false;
        }
    }
}
