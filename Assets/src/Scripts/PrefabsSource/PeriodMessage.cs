/*
 * Creates a timed message dialog from a string table key and format arguments and destroys it
 * after HideTime seconds. A new message destroys an earlier PeriodMessage found under the same
 * container.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.Util;

namespace Assets.Scripts.PrefabsSource
{
    public class PeriodMessage : DialogAbstruct
    {
        public const string ResourcePath = "System/Alert/PeriodMessage";

        public TextExtension MessageText;
        public float HideTime = 5f;

        /// <summary>
        /// Also reached through DialogAbstruct's other SetDialog overloads, since they call this
        /// virtual method.
        /// </summary>
        public override void SetDialog(DialogType dialogType)
        {
            base.SetDialog(dialogType);

            var parentTransform = transform.parent;

            // SetParent appends the new dialog as the last child, so FindChild returns an older
            // PeriodMessage if one exists and this one otherwise; only in the first case is
            // anything destroyed.
            var beforeObject = parentTransform.FindChild("PeriodMessage");
            if (!beforeObject.Equals(transform))
                beforeObject.GetComponent<PeriodMessage>().DestroyDialog();

            // The timer is tied to this GameObject, so destroying the dialog early also cancels
            // it.
            Observable.Timer(TimeSpan.FromSeconds(HideTime)).Subscribe(_ => DestroyDialog()).AddTo(gameObject);
        }

        private void SetText(string message, object[] arg)
        {
            MessageText.text = StringTableHelper.FromStringTable(message, arg);
            SetDialog(DialogType.Modal);
        }

        public static IDialog SetMessage(string message)
        {
            return SetMessage(message, null);
        }

        public static IDialog SetMessage(string message, params object[] messageValues)
        {
            var instant = LoadPrefabAndComponent<PeriodMessage>(ResourcePath);
            // The name has to be PeriodMessage for the FindChild lookup in SetDialog to match.
            instant.name = "PeriodMessage";

            instant.SetText(message, messageValues);

            return instant;
        }
    }
}
