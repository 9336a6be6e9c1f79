/*
 * Holds the preview tables of one column on the cash-game detail page and lets callers fetch one
 * by index or reskin all of them for a stage level and game type.
 */
using Assets.Scripts.ManageObject;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using UnityEngine;

namespace Assets.Scripts.UI.Item
{
    public class UIItemCashGameDetailTableColumn : MonoBehaviour
    {
        [SerializeField]
        public UIItemCashGameDetailTable[] _previewTable;

        public UIItemCashGameDetailTable GetPreviewTable(int index)
        {
            // A null array or an index at or past the end returns null instead of throwing.
            if (_previewTable == null || _previewTable.Length <= index)
            {
                return null;
            }

            return _previewTable[index];
        }

        public void SetTableSprite(int level, GameType type)
        {
            foreach (var tableController in _previewTable)
            {
                tableController.TableImage.sprite = ManageObjectFacade.SpritePool.GetCashGameDetailStageTableSprite(level, type);
                // SetNativeSize makes each image's rect match the pixel size of its new sprite.
                tableController.TableImage.SetNativeSize();

                tableController.TableHighlightImage.sprite = ManageObjectFacade.SpritePool.GetPreviewTableHighlightSprite(level);
                tableController.TableHighlightImage.SetNativeSize();
            }
        }
    }
}
