using UnityEngine;
using UnityEngine.UI;
#if UNITY_EDITOR
using UnityEditor;
using UnityEditor.SceneManagement;
#endif

namespace Assets.Scripts.Util
{
    [RequireComponent(typeof(Image))]
    public class TextImage : MonoBehaviour
    {
        void Awake()
        {
            Image image;

            if( (image = this.gameObject.GetComponent<Image>()) == null || image.sprite == null ) return;

            Sprite sprite;
            if ( (sprite = Common.ResourceManager.LoadTextSprite(image.sprite.name)) != null )
            {
                image.sprite = sprite;
            }
        }
        
        public static Sprite GetTextImage(Sprite sprite)
        {
            Sprite textImage = Common.ResourceManager.LoadTextSprite(sprite.name);
            if( textImage != null )
            {
                return textImage;
            }
            return sprite;
        }
    }
}
