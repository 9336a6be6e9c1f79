/*
 * On Initialize, requests the device push id, subscribes to Google Cloud Messaging launch and
 * receive events, and then starts that service. The push id, or an empty string if retrieval
 * failed, is stored in DeviceId and written to deviceId.txt.
 */
using System.Collections.Generic;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using SA.Common.Pattern;
using UnityEngine;

namespace Assets.Scripts.Common
{
	public class PushNotificationManager : SimpleManageObject
	{
		public string DeviceId { get; private set; }

		public override void Initialize()
		{
			base.Initialize();
			UM_NotificationController.OnPushIdLoadResult += OnPushIdLoaded;
			Singleton<UM_NotificationController>.Instance.RetrieveDevicePushId();

			GoogleCloudMessageService.ActionGCMPushLaunched += HandleActionGCMPushLaunched;
			GoogleCloudMessageService.ActionGCMPushReceived += HandleActionGCMPushReceived;
			
			Singleton<GoogleCloudMessageService>.Instance.Init();
		}

		private void OnPushIdLoaded(UM_PushRegistrationResult result)
		{
			DeviceId = result.IsSucceeded ? result.deviceId : string.Empty;
			// Unsubscribes after the first result, so the id is handled once per Initialize.
			UM_NotificationController.OnPushIdLoadResult -= OnPushIdLoaded;
			SaveFiles.SaveTextField("deviceId.txt", DeviceId, false);
		}

		private void HandleActionGCMPushReceived(string message, Dictionary<string, object> data)
		{
		}

		private void HandleActionGCMPushLaunched(string message, Dictionary<string, object> data)
		{
		}
	}
}
