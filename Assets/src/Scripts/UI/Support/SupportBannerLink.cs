using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;

namespace Assets.Scripts.UI.Support
{
	public static class SupportBannerLink
	{
		/// <summary>
		/// Splits text like "type=Shop&amp;brandType=x" into pairs using the first two parts of
		/// each '=' split; a pair with no '=' or a repeated key throws, which is logged and yields
		/// null.
		/// </summary>
		public static Dictionary<string, string> GetValuePase(string param)
		{
			var keyValues = param.Split('&');

			Dictionary<string, string> dicResults = null;
			try
			{
				dicResults = keyValues
					.Select(value => value.Split('='))
					.ToDictionary(property => property[0], property => property[1]);
			}
			catch (Exception)
			{
				Debug.Log("SupportBannerLink GetValuePase error " + param);
			}
			return dicResults;
		}

		public static void BannerAction(OpenType openType, string openParam)
		{
			var dicParam = GetValuePase(openParam);
			// A null dictionary means parsing failed, so nothing opens.
			if (dicParam == null) return;

			if (openType == OpenType.Page)
			{
				// A missing "type" key or a name not in the enum throws here; unlike the gamelink
				// overload, this method does not catch it.
				var typeValue = dicParam["type"];
				var openView = (OpenPageType)Enum.Parse(typeof(OpenPageType), typeValue);
				OpenPage(openView);
			}
			else if (openType == OpenType.Popup)
			{
				var typeValue = dicParam["type"];
				var popupStyle = (OpenPopupType)Enum.Parse(typeof(OpenPopupType), typeValue);
				OpenPopup(popupStyle, dicParam);
			}
		}

		/// <summary>
		/// 292 GameLink 정보 읽어 들이기
		/// </summary>
		/// <param name="linkUrl"></param>
		public static void BannerAction(string linkUrl)
		{
			//gamelink://Lobby.Friend
			var split = linkUrl.Replace(@"gamelink://", string.Empty).Split('.');
			if (split.Length <= 1) return;

			var linkType = split[0];
			try
			{
				switch (linkType)
				{
					case "Lobby":
						GotoLobbyView(split[1]);
						break;
					case "Popup":
						// Any PopupStyle name parses, but only TourneyInfo acts, and only with a
						// third part holding the brand name.
						var popupName = (PopupStyle)Enum.Parse(typeof(PopupStyle), split[1]);
						if(popupName == PopupStyle.TourneyInfo)
						{
							if (split.Length <= 2) return;
							AddPopupTourneyInfo(split[2]);
						}
						break;
				}

			}
			catch (Exception e)
			{
				Debug.Log(e);
			}
		}

		private static void OpenPopup(OpenPopupType popupType, Dictionary<string, string> openParam)
		{
			switch (popupType)
			{
				case OpenPopupType.Tourney:
					string brandType;
					if(openParam.TryGetValue("brandType", out brandType))
					{
						AddPopupTourneyInfo(brandType);
					}
					break;
			}
		}

		private static void OpenPage(OpenPageType pageType)
		{
			switch (pageType)
			{
				// Friend opens Buddy and HomeGame opens PrivateList; values not listed do nothing.
				case OpenPageType.Shop:
					ManageObjectFacade.LobbyViewModel.CurrentLobby.Value = LobbyName.Shop;
					break;
				case OpenPageType.Tourney:
					ManageObjectFacade.LobbyViewModel.CurrentLobby.Value = LobbyName.Tourney;
					break;
				case OpenPageType.Home:
					ManageObjectFacade.LobbyViewModel.CurrentLobby.Value = LobbyName.Home;
					break;
				case OpenPageType.Friend:
					ManageObjectFacade.LobbyViewModel.CurrentLobby.Value = LobbyName.Buddy;
					break;
				case OpenPageType.HomeGame:
					ManageObjectFacade.LobbyViewModel.CurrentLobby.Value = LobbyName.PrivateList;
					break;
			}
		}

		/// <summary>
		/// 292 로비뷰 이동
		/// </summary>
		/// <param name="lobbyViewName"></param>
		private static void GotoLobbyView(string lobbyViewName)
		{
			// The name must match a LobbyName member exactly, case included.
			var targetView = (LobbyName)Enum.Parse(typeof(LobbyName), lobbyViewName);
			ManageObjectFacade.LobbyViewModel.CurrentLobby.Value = targetView;
		}

		private static void AddPopupTourneyInfo(string brandName)
		{
			if (string.IsNullOrEmpty(brandName) || ManageObjectFacade.TourneyService.SortedTourneys.Value == null)
			{
				return; 
			}

			// Brands are compared case-insensitively and the first match in the sorted list wins;
			// no match opens nothing.
			var targetTourney = ManageObjectFacade.TourneyService.SortedTourneys.Value
					.FirstOrDefault(tourney => tourney.TourneyBrandName.ToLowerInvariant().Equals(brandName.ToLowerInvariant()));

			if (targetTourney != null)
			{
				ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.TourneyInfo, targetTourney);
			}
		}
	}
}
