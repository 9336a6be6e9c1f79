/*
 * Tracks popups as (style, owner, popup) entries. Every read goes through Entries, which first
 * drops entries whose Unity object has been destroyed. Lookups return the first match in insertion
 * order. Hide and ReleaseAll work on array snapshots rather than the live list. UnInitialize
 * releases everything.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Keeps every popup FlowManager made, one per style and owner (a table's root, or none).
    /// </summary>
    public class PopupManager : ManageObjectBehaviour
    {
        /// <summary>
        /// A null Parent marks a popup with no owner.
        /// </summary>
        private class PopupEntry
        {
            public PopupStyle Style;
            public GameObject Parent;
            public PopupBase Popup;
        }

        private readonly List<PopupEntry> _popups = new List<PopupEntry>();

        /// <summary>
        /// Drops entries whose popup was destroyed with its owner.
        /// </summary>
        private List<PopupEntry> Entries
        {
            get
            {
                // Unity's overloaded == reports a destroyed object as null, so this pruning runs
                // on every access.
                _popups.RemoveAll(entry => entry.Popup == null);
                return _popups;
            }
        }

        public void Add(PopupStyle style, GameObject parent, PopupBase popup)
        {
            // Nothing checks for duplicates. Adding the same style and owner twice makes two
            // entries, and Get returns the earlier one.
            Entries.Add(new PopupEntry { Style = style, Parent = parent, Popup = popup });
        }

        /// <summary>
        /// Any popup of the style, whatever its owner.
        /// </summary>
        public PopupBase Get(PopupStyle style)
        {
            return Entries.Where(entry => entry.Style == style).Select(entry => entry.Popup).FirstOrDefault();
        }

        public PopupBase Get(PopupStyle style, GameObject parent)
        {
            // Passing a null parent matches only entries stored without an owner.
            return Entries.Where(entry => entry.Style == style && entry.Parent == parent).Select(entry => entry.Popup).FirstOrDefault();
        }

        public void Hide(PopupStyle style)
        {
            // Only active popups are hidden. The ToArray snapshot keeps the loop off the live list
            // while each Hide runs.
            foreach (var popup in Entries.Where(entry => entry.Style == style && entry.Popup.IsActive).Select(entry => entry.Popup).ToArray())
            {
                popup.Hide();
            }
        }

        public IEnumerable<PopupBase> GetPopupListAll()
        {
            // Returns a copy, so callers cannot change the registry through it.
            return Entries.Select(entry => entry.Popup).ToArray();
        }

        public IEnumerable<PopupBase> GetPopupListByParent(GameObject parent)
        {
            return Entries.Where(entry => entry.Parent == parent).Select(entry => entry.Popup).ToArray();
        }

        public void ReleaseAll()
        {
            foreach (var entry in Entries.ToArray())
            {
                entry.Popup.ReleasePopup();
            }
            // Clears the field directly, because every entry has just been released and no pruning
            // is needed.
            _popups.Clear();
        }

        public override void UnInitialize()
        {
            ReleaseAll();
            base.UnInitialize();
        }
    }
}
