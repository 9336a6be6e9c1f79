/*
 * A NoticeManager subtype that adds nothing and uses all of its behavior unchanged.
 */
using UnityEngine;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Support;

namespace Assets.Scripts.UI
{
    public class NoticeWebViewManager : NoticeManager
    {
    }

    
}
