/*
 * Base for table cards: Show and Hide toggle the GameObject, while Sprite, OpenCard and CloseCard
 * do nothing special unless a subclass overrides them.
 */
using UnityEngine;

namespace Assets.Scripts.TableUI.CardUI
{
    public abstract class CoreCard : MonoBehaviour
    {
        public virtual Sprite Sprite { get; set; }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void CloseCard(bool isAni) { }

        public virtual void OpenCard(bool isAni) { }
    }
}
