/*
 * Swaps an Image's sprite for the brand sprite that the client config sets for a skin type. Both
 * paths take the first Skin whose type matches and load its image by name. A missing config, a
 * missing entry or a failed load keeps the current sprite in Awake and makes GetBrandImageSkin
 * return null.
 */
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Util
{
	public class BrandImageChanger : MonoBehaviour
	{
		public SkinType BrandSkinType;

		private void Awake()
		{
			Image component = GetComponent<Image>();
			if (component == null || ManageObjectFacade.ClientConfigModel.Skins == null)
			{
				return;
			}
			Skin skin = ManageObjectFacade.ClientConfigModel.Skins.FirstOrDefault((Skin type) => type.SkinType.Equals(BrandSkinType));
			if (skin == null)
			{
				Debug.Log("Error config skins. The skin key is not included.");
				return;
			}
			Sprite sprite = ResourceManager.LoadBrandSprite(skin.ImageName);
			if (sprite != null)
			{
				component.sprite = sprite;
			}
		}

		public static Sprite GetBrandImageSkin(SkinType skinType)
		{
			if (ManageObjectFacade.ClientConfigModel.Skins == null)
			{
				return null;
			}
			Skin skin = ManageObjectFacade.ClientConfigModel.Skins.FirstOrDefault((Skin type) => type.SkinType.Equals(skinType));
			if (skin == null)
			{
				Debug.Log("Error config skins. The skin key is not included.");
				return null;
			}
			Sprite result = ResourceManager.LoadBrandSprite(skin.ImageName);
			return result;
		}
	}
}
