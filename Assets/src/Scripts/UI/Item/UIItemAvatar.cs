/*
 * Sets the assigned image's sprite to the sprite pool's avatar for a given id, doing nothing when
 * no image is assigned.
 */
using Assets.Scripts.ManageObject;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    [RequireComponent(typeof(Image))]
    public class UIItemAvatar : MonoBehaviour
    {
        public Image AvatarImage;

        public void SetAvatarId(int avatarId)
        {
            if (AvatarImage != null)
            {
                AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(avatarId);
            }
        }
    }
}
