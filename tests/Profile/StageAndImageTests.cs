// The stage info from the lobby's user info, and the custom image popups as far as the camera stand-in goes.
using System;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Profile
{
    [Collection("client")]
    public class StageAndImageTests
    {
        readonly ClientFixture _f;
        public StageAndImageTests(ClientFixture f) { _f = f; }

        [Fact]
        public void StageInfoMarksTheStageTheServerSent()
        {
            // The lobby is ready once the sub-lobby has five children; 0.2 more seconds let it
            // settle.
            Assert.True(_f.RunUntil(() => Object.FindObjectOfType<SubPageMain>().SubLobbyRectTransform.childCount == 5));
            _f.RunUntil(() => false, 0.2f);
            _f.Do("click UserInfo/UserLevelButton");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.StageInfo), 2));
            // The hero's level decides which of the eight rows is selected.
            var level = ManageObjectFacade.HeroModel.Level.Value;
            var rows = Object.FindObjectOfType<UIPopupStageInfo>().GetComponentsInChildren<UIItemStageInfo>();
            Assert.Equal(8, rows.Length);
            // Exactly one row is selected, at index level - 1: level 1 marks row 0, level 3 marks
            // row 2.
            Assert.Equal(new[] { level - 1 }, Enumerable.Range(0, 8).Where(i => rows[i].LevelSelected.gameObject.activeSelf));
            // Row index 2 is stage 3, and its chip requirement shows as 500000 in the contracted
            // currency format.
            Assert.EndsWith(" 3", rows[2].LevelText.text);
            Assert.Equal(StringTableHelper.CurrencyFormatString(500000, CurrencyFormat.Contraction), rows[2].ChipText.text);
            _f.Do("click _buttonClose");
            Assert.False(_f.IsOpen(PopupStyle.StageInfo));
        }

        [Fact]
        public void TheCameraCellsCancelKeepsTheChoiceAndACoverIsApplied()
        {
            // Opened as the table cover setting opens it: the cover sprites, the callback, the current cover.
            var covers = ResourceManager.LoadSpriteAtlas(AtlasName.PrivateTableCover);
            // chosen staying -1 and sprite staying null mean the callback was never called.
            int chosen = -1;
            Sprite sprite = null;
            // The arguments are the cover sprites, the callback and the current cover index 1; the
            // cast gives the lambda a concrete delegate type.
            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.CustomImageSelect, covers, (Action<int, Sprite>)((i, s) => { chosen = i; sprite = s; }), 1);
            var select = Object.FindObjectOfType<UIPopupCustomImageSelect>();
            // Simulates a tap on the cell with the given Index. The cell is put in the event's
            // hovered list, and every click handler on the popup's own object receives the event,
            // so the popup finds the tapped cell through hovered.
            Action<int> tap = index =>
            {
                var click = new PointerEventData(EventSystem.current);
                click.hovered.Add(select.GetComponentsInChildren<UIItemImage>().First(i => i.Index == index).gameObject);
                foreach (var handler in select.GetComponents<Component>().OfType<IPointerClickHandler>()) handler.OnPointerClick(click);
            };
            // Cells run from 0 to covers.Length, one more than there are covers, so the cell with
            // Index covers.Length appearing means the list is complete.
            Assert.True(_f.RunUntil(() => select.GetComponentsInChildren<UIItemImage>().Any(i => i.Index == covers.Length), 2));

            // The camera cell: cancel leaves the choice as it was.
            tap(0);
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.TakePicture), 2));
            _f.Do("click View/CancelButton");
            Assert.False(_f.IsOpen(PopupStyle.TakePicture));
            // Cancel never reached the callback.
            Assert.Equal(-1, chosen);

            // The last cell is the last cover (the camera cell comes first).
            tap(covers.Length);
            _f.Do("click View/ApplyButton");
            // The index comes back as the cell's Index, covers.Length, and not as a position in
            // the array, while the sprite is the array's last cover.
            Assert.Equal(covers.Length, chosen);
            Assert.Same(covers.Last(), sprite);
            // Apply also closes the select popup.
            Assert.False(_f.IsOpen(PopupStyle.CustomImageSelect));
        }
    }
}
