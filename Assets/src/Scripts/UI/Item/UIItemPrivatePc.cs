/*
 * Fills one private-table entry from a PrivateTableViewModel and opens the table detail popup when
 * the entry is clicked. SetData writes the name, owner, member count, lock mark, play mark,
 * game-type mark and membership badge. It takes the cover either from the sprite pool or by
 * download through WWWTextureLoader. A static map shared by every instance records which URL each
 * entry is still waiting for, so a late download only lands on an entry whose latest request
 * matches. For owners it also keeps a UniRx subscription to the join-request count, which SetData
 * replaces on each call.
 */
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Util;
using SA.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemPrivatePc : MonoBehaviour
    {
        /// <summary>
        /// 가입 요청자 표시 오브젝트 (개설자일 때만 표시)
        /// </summary>
        public GameObject CounterObject;

        /// <summary>
        /// 가입 요청자 표시 텍스트
        /// </summary>
        public TextExtension CounterText;

        /// <summary>
        /// Ban 되었을 때 스프라이트
        /// </summary>
        public Sprite BanSprite;

        /// <summary>
        /// 유저 가입신청 상태 스프라이트 (신청, 가입)
        /// </summary>
        public Sprite JoinedSprite;

        /// <summary>
        /// 개설자, 멤버 스프라이트
        /// </summary>
        public Sprite OwnerAndMemberSprite;

        /// <summary>
        /// 초대받았을 때 스프라이트
        /// </summary>
        public Sprite InviteSprite;

        /// <summary>
        /// 커버 이미지
        /// </summary>
        public Image CoverImage;

        public GameObject CoverImageLoading;

        /// <summary>
        /// 가입 상태 이미지 (개설자, 멤버, 멤버신청, 초대됨)
        /// </summary>
        public Image StateImage;

        /// <summary>
        /// 가입 상태 텍스트
        /// </summary>
        public TextExtension StateText;

        /// <summary>
        /// 개설자일 때 표시 오브젝트
        /// </summary>
        public GameObject OwnerGameObject;

        /// <summary>
        /// 프테이블 이름 텍스트
        /// </summary>
        public TextExtension TableNameText;

        /// <summary>
        /// 개설자 이름 표시 텍스트
        /// </summary>
        public TextExtension OwnerNameText;

        /// <summary>
        /// 인원수 표시 텍스트
        /// </summary>
        public TextExtension PlayersText;

        /// <summary>
        /// 테이블 오픈 상태 표시 (자동 오픈, 수동 오픈)
        /// </summary>
        public GameObject LockState;

        /// <summary>
        /// 테이블 운영상태 표시 (활성, 비활성)
        /// </summary>
        public GameObject PlayState;
        public GameObject PauseState;

        /// <summary>
        /// 홀덤 마크 (게임 타입)
        /// </summary>
        public GameObject HoldemMark;

        /// <summary>
        /// 오마하 마크 (게임 타입)
        /// </summary>
        public GameObject OmahaMark;

        /// <summary>
        /// Tints GameTypeImage when the table's GameType is Holdem; OmahaColor plays the same role
        /// for Omaha.
        /// </summary>
        public Color HoldemColor;
        public Color OmahaColor;

        /// <summary>
        /// 게임 카테고리 이미지
        /// </summary>
        public Image GameTypeImage;

        public TextExtension GameTypeText;

        /// <summary>
        /// Shows PlayStateSprite when the table is active and PauseStateSprite otherwise.
        /// </summary>
        public Image TableStateImage;

        public Sprite PauseStateSprite;

        public Sprite PlayStateSprite;

        // 프라이빗 테이블의 오너가 된 이 아이템에 대해서, 
        // 가입요청자의 수를 즉각 갱신하기 위해서 구독을 하고,
        // 구독하고 있는 정보를 저장
        public IDisposable Disposable { get; set; }

        /// <summary>
        /// Set by SetData and read by the click handler; until SetData runs it is null and clicks
        /// do nothing.
        /// </summary>
        public PrivateTableViewModel PrivateTableViewModel { get; set; }

        /// <summary>
        /// 커버 이미지를 불러올 리스트
        /// </summary>
        private static readonly Dictionary<UIItemPrivatePc, string> WaitCoverLoad = new Dictionary<UIItemPrivatePc, string>();

        /// <summary>
        /// The cover-wait map is static and outlives this object, so the entry is dropped here to
        /// keep a finished download from looking up a destroyed item.
        /// </summary>
        private void OnDestroy()
        {
            WaitCoverLoad.Remove(this);
        }

        private void Awake()
        {
            // AddTo ties the subscription to this GameObject, so it ends when the object is
            // destroyed.
            this.OnPointerClickAsObservable()
                .Subscribe(_ =>
                {
                    if (PrivateTableViewModel == null) { return; }

                    OnJoin(PrivateTableViewModel);
                }).AddTo(gameObject);
        }

        /// <summary>
        /// 방 들어가기 / 방 가입 요청하기
        /// </summary>
        /// <param name="privateTable"></param>
        private void OnJoin(PrivateTableViewModel privateTable)
        {
            UIPopupPrivateTableDetail.ConfirmType confirmType;

            // Members and the owner enter directly and pending applicants get the wait view.
            // Everyone else, including banned and invited users, gets the join view.
            switch (privateTable.TableState)
            {
                case PrivateTableState.MyRoom:
                case PrivateTableState.Registered:
                    confirmType = UIPopupPrivateTableDetail.ConfirmType.Enter;
                    break;

                case PrivateTableState.None:
                case PrivateTableState.Ban:
                case PrivateTableState.Invited:
                    confirmType = UIPopupPrivateTableDetail.ConfirmType.Join;
                    break;

                case PrivateTableState.Joined:
                    confirmType = UIPopupPrivateTableDetail.ConfirmType.Wait;
                    break;

                // Any state not listed above also falls back to the join view.
                default:
                    confirmType = UIPopupPrivateTableDetail.ConfirmType.Join;
                    break;
            }

            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PrivateTableDetail, confirmType, privateTable);
        }

        /// <summary>
        /// 화면 갱신
        /// </summary>
        /// <param name="privateTable"></param>
        public void SetData(PrivateTableViewModel privateTable)
        {
            this.PrivateTableViewModel = privateTable;
            // Example: id 0 with no custom URL uses pool cover 1, and id 0 with a URL downloads
            // that URL. Id 5 uses pool cover 5 even when a URL is set.
            if (privateTable.CoverImageId == 0)
            {
                if (string.IsNullOrEmpty(privateTable.CustomCoverImageUrl))
                {
                    GetCoverImage(this, 1);
                }
                else
                {
                    LoadCoverImage(this, privateTable.CustomCoverImageUrl);
                }
            }
            else
            {
                GetCoverImage(this, privateTable.CoverImageId);
            }

            TableNameText.text = privateTable.Name;
            OwnerNameText.text = privateTable.OwnerName;
            // The lock mark is shown when members are not registered automatically.
            LockState.SetActive(!privateTable.IsAutoRegister);

            if (privateTable.IsTableActive)
            {
                TableStateImage.sprite = PlayStateSprite;
            }
            else
            {
                TableStateImage.sprite = PauseStateSprite;
            }

            // Only Holdem and Omaha are handled; for any other type the color and label keep the
            // values from the previous SetData call.
            if (privateTable.GameType.Equals(Weltador.Common.GameType.Holdem))
            {
                GameTypeImage.color = HoldemColor;
                GameTypeText.text = StringTableHelper.FromStringTable("CategoryHoldem");
            }
            if (privateTable.GameType.Equals(Weltador.Common.GameType.Omaha))
            {
                GameTypeImage.color = OmahaColor;
                GameTypeText.text = StringTableHelper.FromStringTable("CategoryOmaha");
            }

            PlayersText.text = privateTable.MemberCount.ToString();

            // The item can be given another table, so the old count subscription is ended first;
            // otherwise the old table's count would keep writing into this item's counter.
            if (Disposable != null)
            {
                Disposable.Dispose();
                Disposable = null;
            }

            if (privateTable.IsOwner)
            {
                // ObserveEveryValueChanged checks JoinedCount.Value every frame and emits only on
                // change. The badge hides at 0 and shows "3" at 3. Items without a CounterObject
                // never subscribe.
                if (Disposable == null && CounterObject != null)
                {
                    // 개설자 인 경우 가입요청자 카운터 표시
                    Disposable = privateTable.JoinedCount
                        .ObserveEveryValueChanged((v) => v.Value)
                        .Subscribe((count) =>
                        {
                            CounterObject.SetActive(count > 0);
                            CounterText.text = count.ToString();
                        })
                        .AddTo(gameObject);
                }
            }
            else
            {
                if (CounterObject != null)
                {
                    CounterObject.SetActive(false);
                }
            }

            // Each listed state shows the badge with its own sprite and localized text; Registered
            // and MyRoom share OwnerAndMemberSprite.
            switch (privateTable.TableState)
            {
                case PrivateTableState.Invited: // 초대 받음
                    StateImage.gameObject.SetActive(true);
                    StateImage.sprite = InviteSprite;
                    StateText.text = StringTableHelper.FromStringTable("PrivateStatusInvited");
                    break;

                case PrivateTableState.MyRoom: // 내가 개설한 방
                    StateImage.gameObject.SetActive(true);
                    StateImage.sprite = OwnerAndMemberSprite;
                    StateText.text = StringTableHelper.FromStringTable("PrivateStatusOwner");
                    break;

                case PrivateTableState.Registered: // 멤버 저장 완료
                    StateImage.gameObject.SetActive(true);
                    StateImage.sprite = OwnerAndMemberSprite;
                    StateText.text = StringTableHelper.FromStringTable("PrivateStatusMember");
                    break;

                case PrivateTableState.Joined: // 가입신청중 (owner/gm의 승인 대기중)
                    StateImage.gameObject.SetActive(true);
                    StateImage.sprite = JoinedSprite;
                    StateText.text = StringTableHelper.FromStringTable("PrivateStatusJoined");
                    break;

                case PrivateTableState.Ban: // 멤버에서 강퇴
                    StateImage.gameObject.SetActive(true);
                    StateImage.sprite = BanSprite;
                    StateText.text = StringTableHelper.FromStringTable("PrivateStatusBan");
                    break;


                // None and any unlisted state hide the badge.
                default:
                    StateImage.gameObject.SetActive(false);
                    break;
            }

            OwnerGameObject.SetActive(privateTable.IsOwner);
        }

        /// <summary>
        /// Uses a pool sprite and drops any pending download for this item, so a download started
        /// by an earlier SetData cannot replace this cover when it finishes.
        /// </summary>
        private void GetCoverImage(UIItemPrivatePc item, int coverImageId)
        {
            item.CoverImage.sprite = ManageObjectFacade.SpritePool.GetCoverImageSprite(coverImageId);

            if (WaitCoverLoad.ContainsKey(item))
            {
                WaitCoverLoad.Remove(item);
            }
        }

        /// <summary>
        /// Records url as this item's latest request, replacing an older one, before choosing
        /// between the texture cache and a new download.
        /// </summary>
        private void LoadCoverImage(UIItemPrivatePc item, string url)
        {
            if (!WaitCoverLoad.ContainsKey(item))
            {
                WaitCoverLoad.Add(item, url);
            }
            else
            {
                WaitCoverLoad[item] = url;
            }

            // A cached texture is applied at once. The map entry stays until another SetData,
            // OnDestroy or the inactive check removes it.
            if (WWWTextureLoader.LocalCache.ContainsKey(url))
            {
                item.CoverImage.sprite = WWWTextureLoader.LocalCache[url].ToSprite();
            }
            else
            {
                WWWTextureLoader www = WWWTextureLoader.Create();
                // The callback finds its item by URL rather than by capture. It quits if no entry
                // still wants this URL; otherwise it takes the first entry whose value matches.
                www.OnLoad += (Texture2D texture) =>
                {
                    if (WaitCoverLoad.ContainsValue(url) == false) { return; }
                    var itemPc = WaitCoverLoad.FirstOrDefault(pair => pair.Value == url).Key;

                    // An entry whose object has been deactivated is forgotten instead of updated.
                    if (!itemPc.gameObject.activeSelf)
                    {
                        WaitCoverLoad.Remove(itemPc);
                        return;
                    }

                    // A null texture leaves the current sprite and the map entry unchanged.
                    if (texture == null) { return; }
                    itemPc.CoverImage.sprite = texture.ToSprite();
                };

                www.LoadTexture(url);
            }
        }
    }
}
