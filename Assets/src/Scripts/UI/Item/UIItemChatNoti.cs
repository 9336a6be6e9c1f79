/*
 * Holds the text label of a chat notification; its content is set by callers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Common;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.GameTable;
using UniRx;
using Weltador.Common;

namespace Assets.Scripts.UI.Item
{
    public class UIItemChatNoti : MonoBehaviour
    {
        public TextExtension NotiMessage;
    }
}
