/*
 * Builds local file paths for the client's data root and for brand folders and files under it. The
 * root depends on the runtime platform, and a default extension is added when a file name lacks a
 * recognised one.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.Util;
using UnityEngine;

namespace Assets.Scripts.Common
{
	public class ClientPathExtentions
	{
		/// <summary>
		/// 브랜드 데이터 바로 상위 폴더 가져오기
		/// </summary>
		/// <returns></returns>
		public static string GetSavePathRoot ()
		{
			// Mobile players use persistentDataPath, desktop players use streamingAssets/data, and
			// every other platform, including the editor, uses dataPath/data/ProjectVersion.
			switch (Application.platform)
			{
					//로컬 이미지
				case RuntimePlatform.IPhonePlayer:
				case RuntimePlatform.Android:
					return Application.persistentDataPath;
					//테스트 버전
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.WindowsPlayer:
						return Path.Combine(Application.streamingAssetsPath, "data");
					//리얼 버전
				default:
						return Path.Combine(Path.Combine(Application.dataPath, "data"), NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.ToString());
			}
		}

		/// <summary>
		/// 브랜드 폴더 단위까지만 가져오는데 쓰임.
		/// </summary>
		/// <param name="brandName"></param>
		/// <returns></returns>
		public static string GetSavePathBrandRoot (string brandName)
		{
			return Path.Combine(GetSavePathRoot(), brandName);
		}

		public static string GetSavePathBrand (string brandName, string fileName)
		{
			return Path.Combine(GetSavePathBrandRoot(brandName), fileName);
		}

		public static string GetSavePathBrandImage (string brandName, string fileName)
		{
			// The extension is the text after the last dot, and a name without a dot yields the
			// whole name; so "logo" becomes "logo.png", while "logo.jpg" is kept as is.
			var type = fileName.Split('.').Last().ToLower();
			if (!type.Equals("png") &&
				!type.Equals("jpg") &&
				!type.Equals("gif") &&
				!type.Equals("bmp"))
			{
				fileName += ".png";
			}
			return GetSavePathBrand(brandName, fileName);
		}

		public static string GetSavePathBrandTxt (string brandName, string fileName)
		{
			// Same rule for txt: "notice" becomes "notice.txt".
			var type = fileName.Split('.').Last().ToLower();
			if (!type.Equals("txt"))
			{
				fileName += ".txt";
			}
			return GetSavePathBrand(brandName, fileName);
		}

		/// <summary>
		/// 이미지 파일이 지원되는 타입인지 알려줍니다.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static bool IsSupportBrandImageFileType (string fileName)
		{
			var type = fileName.Split('.').Last().ToLower();
			// Accepts fewer types than GetSavePathBrandImage: gif and bmp count as unsupported
			// here.
			return type.Equals("png") || type.Equals("jpg");
		}
	}
}
