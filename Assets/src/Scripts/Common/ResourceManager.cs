/*
 * Loads sprites, audio and brand images for the UI, trying asset bundles found through
 * ABFactorySupport first and, for several asset types, falling back to Unity Resources. Brand
 * sprites are read from disk as textures and cached in a static pool keyed by full path. The pool
 * is cleared when the manager is uninitialized. Bundle lookups depend on ABFactorySupport's
 * registered names and on the currently selected country code.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using Assets.Scripts.Util;
using System.IO;
using Assets.Scripts.GameDataModels;

namespace Assets.Scripts.Common
{
	public class ResourceManager : ManageObjectBehaviour
	{
		/// <summary>
		/// Also stores null for missing or unreadable brand files, so a failed path is not read
		/// again until Clear runs.
		/// </summary>
		private static readonly Dictionary<string, Sprite> _spritePools = new Dictionary<string, Sprite>();

		public override void UnInitialize()
		{
			Clear();
			base.UnInitialize();
		}

		private static void Clear()
		{
			_spritePools.Clear();
		}

		public static string GetAssetBundlePath(string path)
		{
			var assetbundleName = ABFactorySupport.BundleNames.Find((bundle => bundle.Contains(path.ToLower())));
			var country = ABFactorySupport.SelectCountryCode.ToString();

			// A bundle whose name starts with the common prefix, compared case-insensitively, is
			// placed under the Common folder instead of the country folder; for example,
			// "commonui" gives ".../Common/path" rather than ".../EN/path".
			if (assetbundleName.Substring(0, ABFactorySupport.CommonPrefix.Length).ToLower().Equals(ABFactorySupport.CommonPrefix.ToLower()))
			{
				country = ABFactorySupport.CommonPrefix;
			}

			var filePath = string.Format("{0}/{1}/{2}", ABFactorySupport.PathFtpSaveFileRoot, country, path);
			return filePath;
		}

		public static AudioClip LoadAudio(string path, string name)
		{
			AudioClip audioClip = null;

			// The bundle is found from the path string and the clip from name inside it; if either
			// is missing, the code falls back to Resources at path/name.
			var assetBundle = ABFactorySupport.GetAssetBundle(ABFactorySupport.SelectCountryCode.ToString().ToLower(), path);
			if (assetBundle != null)
			{
				audioClip = assetBundle.LoadAsset<AudioClip>(name);
				if (audioClip != null)
				{
					return audioClip;
				}
			}

			if (audioClip != null)
				return audioClip;

			// 로딩 실패시 로컬 리소스에서 찾아본다.
			audioClip = Resources.Load<AudioClip>(Path.Combine(path, name));

			return audioClip;
		}

		/// <summary>
		///  ATLAS의 갯수를 파악한다 
		/// </summary>
		/// <param name="atlas"></param>
		/// <returns></returns>
		public static int AtlasCount(AtlasName atlas)
		{
			int count = 0;
			Sprite[] sprites = null;

			var assetBundle = ABFactorySupport.GetAssetBundle(ABFactorySupport.SelectCountryCode.ToString().ToLower(), atlas.ToString());
			if (assetBundle != null)
			{
				// Counts every sprite in the atlas bundle; returns 0 when the bundle cannot be
				// found, with no Resources fallback.
				sprites = assetBundle.LoadAllAssets<Sprite>();
				if (sprites != null)
				{
					count = sprites.Length;
				}
			}

			return count;
		}

		/// <summary>
		/// 아틀라스 로딩하기 [all]
		/// </summary>
		/// <param name="atlas"></param>
		public static Sprite[] LoadSpriteAtlas(AtlasName atlas)
		{
			var countryDirectory = string.Format("{0}{1}", ABFactorySupport.SelectCountryCode.ToString().ToLower(), atlas);
			var assetBundle = ABFactorySupport.GetAssetBundle(ABFactorySupport.SelectCountryCode.ToString().ToLower(), atlas.ToString());
			// Without a bundle, all sprites in a Resources folder named after the atlas are
			// returned instead.
			return assetBundle != null ?
							assetBundle.LoadAllAssets<Sprite>() :
							Resources.LoadAll<Sprite>(atlas.ToString()); // 번들이 없으면 로컬 리소스에서 찾아본다.
		}

		public static void GetLoadSprites(AtlasName atlas, ref SpriteAtlas spriteAtlas)
		{
			var countryDirectory = string.Format("{0}{1}", ABFactorySupport.SelectCountryCode.ToString().ToLower(), atlas);
			var assetBundle = ABFactorySupport.GetAssetBundle(ABFactorySupport.SelectCountryCode.ToString().ToLower(), atlas.ToString());
			// If the bundle is missing, the atlas is left unchanged.
			if (assetBundle != null)
			{
				var sprites = assetBundle.LoadAllAssets<Sprite>();
				spriteAtlas.AddSprites(sprites);
			}
		}

		public static Sprite LoadSprite(AtlasName atlas, string name)
		{
			var countryDirectory = string.Format("{0}{1}", ABFactorySupport.SelectCountryCode.ToString().ToLower(), atlas);
			var assetBundle = ABFactorySupport.GetAssetBundle(ABFactorySupport.SelectCountryCode.ToString().ToLower(), atlas.ToString());
			if (assetBundle != null)
			{
				var sprites = assetBundle.LoadAllAssets<Sprite>();
				if (sprites != null)
				{
					// Every call loads all sprites and does a linear, case-sensitive search by
					// name; returns null if none matches, with no Resources fallback.
					for (int i = 0, count = sprites.Length; i < count; ++i)
					{
						if (sprites[i].name.Equals(name))
						{
							return sprites[i];
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// 브랜드 이미지를 불러옵니다. // 일단 Sprite로만 리턴하도록 함.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static Sprite LoadBrandSprite(string fileName)
		{
			// Uses the current brand name from ServiceProvider.
			return LoadBrandSprite(NonMonoInstance<ServiceProvider>.Instance.BrandName, fileName);
		}

		/// <summary>
		/// 해당 브랜드 이미지를 불러옵니다. // 일단 Sprite로만 리턴하도록 함.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static Sprite LoadBrandSprite(string brandName, string fileName)
		{
			Sprite result = null;

			//파일경로를 전부 조합
			var path = ClientPathExtentions.GetSavePathBrandImage(brandName, fileName);

			// A cached entry may be null and is returned as is.
			if (_spritePools.ContainsKey(path))
			{
				return _spritePools[path];
			}

			if (File.Exists(path))
			{
				var bytes = File.ReadAllBytes(path);
				// 2x2 is only the initial size; LoadImage resizes the texture to match the decoded
				// image.
				var texture2D = new Texture2D(2, 2, TextureFormat.RGBA32, false);
				texture2D.LoadImage(bytes);
				texture2D.name = Path.GetFileName(path);
				result = texture2D.ToSprite();
			}
			else
			{
				Debug.Log("FileNotFound : " + path);
			}

			if (result == null)
			{
				Debug.Log("[test] sprite null");
			}

			if (!_spritePools.ContainsKey(path))
			{
				_spritePools.Add(path, result);
			}


			return result;
		}


		public static Sprite LoadTextSprite(string name)
		{
			Sprite sprite = null;

			// Text images come from the "languagetexture" bundle, otherwise from the Resources
			// folder of the same name.
			var assetBundle = ABFactorySupport.GetAssetBundle(ABFactorySupport.SelectCountryCode.ToString().ToLower(), "languagetexture");
			if (assetBundle != null)
			{
				sprite = assetBundle.LoadAsset<Sprite>(name);
				if (sprite != null)
				{
					return sprite;
				}
			}

			// 로딩 실패시 로컬 리소스에서 찾아본다.
			sprite = Resources.Load<Sprite>(Path.Combine("languagetexture", name));

			return sprite;
		}

		/// <summary>
		/// 스프라이트 개별 로딩하기
		/// </summary>
		/// <param name="path"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static Sprite LoadSprite(string path, string name)
		{
			Sprite sprite = null;
			var countryDirectory = string.Format("{0}{1}", ABFactorySupport.SelectCountryCode.ToString().ToLower(), path);
			var assetBundle = ABFactorySupport.GetAssetBundle(ABFactorySupport.SelectCountryCode.ToString().ToLower(), path);
			if (assetBundle != null)
			{
				sprite = assetBundle.LoadAsset<Sprite>(name);
				if (sprite != null)
				{
					return sprite;
				}
			}

			// 로딩 실패시 로컬 리소스에서 찾아본다.
			sprite = Resources.Load<Sprite>(Path.Combine(path, name));

			return sprite;
		}

		/// <summary>
		/// ItemTable에 있는 IconId인가?
		/// </summary>
		/// <param name="iconId"></param>
		/// <returns></returns>
		public static Sprite LoadShopItem(int iconId)
		{
			// Looks up the icon by id in the client config; an unknown id returns null, otherwise
			// the icon's ImageName is loaded as a sprite for the current brand.
			var itemIcon = ManageObjectFacade.ClientConfigModel.ItemIcons.FirstOrDefault(icon => icon.Id.Equals(iconId));
			if (itemIcon == null)
			{
				return null;
			}
			return  LoadBrandSprite(itemIcon.ImageName);
		}
	}
}
