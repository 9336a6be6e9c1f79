/*
 * Shows a private table's members as a recycled list of rows with three profile slots each, and
 * opens a profile popup when an avatar is tapped. SetPrivateProfileList stores the members and
 * sets the row count. The list then calls UpdatePrivateProfile for each visible row to fill its
 * slots from _members. Start hooks the avatar clicks once the list reports its rows are created,
 * and each handler reads its slot's UserId at click time.
 */
using System;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using UniRx;
using UnityEngine;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.Account;
using Assets.Scripts.GameDataModels.PrivateTable;

namespace Assets.Scripts.UI.Popup.GameTable
{
	public class GameTablePrivateInfo : MonoBehaviour
	{
		public TextExtension TitleText;
		public UnityEngine.UI.Button TitleButton;
		public UnityEngine.UI.Button OptionButton;
		public UnityEngine.UI.Button InfoButton;
		public TouchThisTrigger TopicTouchThis;
		public TouchThisTrigger StakeTouchThis;
		public TextExtension TopicText;
		public TextExtension StakeText;
		public GameObject CountGameObject;
		public TextExtension CountText;
		public ReuseComponent PrivateProfileList;

		/// <summary>
		/// Members in display order; slot k of row r shows element 3*r+k.
		/// </summary>
		PrivateMemberViewModel[] _members;
		const int ColumnCount = 3;

		void Start()
		{
			PrivateProfileList.UpdateItem = UpdatePrivateProfile;
            
			PrivateProfileList
				.IsCreated
				.ObserveEveryValueChanged(v => v.Value)
				.Where(x => x)
				.Take(1)
				.Subscribe(notUsed =>
				{
					// This runs once, after IsCreated first turns true, so each slot keeps one
					// handler for its lifetime; rebinding a row only changes the UserId that
					// handler reads.
					for (var j = 0; j < PrivateProfileList.AutoCreateCount; j++)
					{
						var column = PrivateProfileList.GetContext<UIItemPrivateProfileColumn>(j);
						for (var i = 0; i < column.PlayerProfiles.Length; i++)
						{
							var playerProfile = column.PlayerProfiles[i];
							playerProfile
								.AvatarButton
								.OnClickAsObservable()
								.Subscribe(_ =>
								{
									if (playerProfile.UserId.Equals(ManageObjectFacade.HeroModel.UserId))
									{
										ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Profile);
										return;
									}

									BuddyInformation buddyInfo =
										ManageObjectFacade.BuddyManager.GetBuddyInformation(playerProfile.UserId);
									// Non-buddies fall back to the stored member list; if the id
									// is not there either, the tap does nothing.
									if (buddyInfo == null)
									{
										var member =
											_members.FirstOrDefault(
												player => player.Id.Equals(playerProfile.UserId));
										if (member == null)
										{
											return;
										}
										buddyInfo = member.GetBuddyInformation();
									}
									ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OtherProfile, buddyInfo);
								})
								.AddTo(gameObject);
						}
					}
				})
				.AddTo(gameObject);
		}

		void UpdatePrivateProfile(int index, GameObject go)
		{
			// Example with 7 members: row 2 starts at 6, so slot 0 shows member 6 and slots 1 and
			// 2 are hidden because 7 and 8 are past the end.
			var startIndex = ColumnCount * index;
			var column = go.GetComponent<UIItemPrivateProfileColumn>();
			for (var i = 0; i < ColumnCount; i++)
			{
				var p = column.PlayerProfiles[i];
				var personNum = startIndex + i;
				if (personNum >= _members.Length)
				{
					p.gameObject.SetActive(false);
					continue;
				}
				p.gameObject.SetActive(true);
				var member = _members[personNum];
				p.UserId = member.Id;
				p.NickNameText.text = member.NickName;
				p.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(member.AvatarId);
				p.IsOwnerGameObject.SetActive(member.IsOwner);
				p.IsPlayingGameObject.SetActive(member.IsPlaying);
			}
		}

		public void SetPrivateProfileList(PrivateMemberViewModel[] members)
		{
			// The row count rounds up: 7 members give ceil(7/3) = 3 rows, and null gives 0.
			var rowCount = members == null ? 0 : Mathf.CeilToInt((float)members.Length / ColumnCount);
			PrivateProfileList.SetCount(rowCount);
			_members = members;
		}
	}
}
