using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia
{
	public static partial class VTools
	{
		/// <summary>
		/// 通过资源短地址获取资源所属工程
		/// </summary>
		public static EProject GetProjectTypeByShortPath(string shortPath)
		{
			EProject project = EProject.Min;

			foreach (int value in System.Enum.GetValues(typeof(EProject)))
			{
				project = (EProject)value;
				// The trailing "/" keeps the prefix from matching a longer folder name that starts
				// with it.
				if (project > EProject.Min && project < EProject.Max && shortPath.Contains(GetAssetPathPrefix(project) + "/"))
					return project;
			}

			// This special placeholder path is allowed to resolve to no project without logging an
			// error.
			if (shortPath != "我是[特批]的TransfromPool允许的假资源地址~")
				Debug.LogError("资源地址无效,无法识别资源来源于哪个工程,path:" + shortPath);

			return EProject.Min;
		}

		/// <summary>
		/// 通过资源短地址获取AB名称
		/// </summary>
		public static string GetBundleNameByShortPath(string shortPath)
		{
			EProject project = EProject.Min;

			// Every known project prefix plus "/" is stripped, so "bundle_resources/ui/a" gives
			// "ui/a".
			foreach (int value in System.Enum.GetValues(typeof(EProject)))
			{
				project = (EProject)value;
				if (project > EProject.Min && project < EProject.Max)
					shortPath = shortPath.Replace(GetAssetPathPrefix(project) + "/", string.Empty);
			}

			return shortPath;
		}

		/// <summary>
		/// 返回资源前缀
		/// </summary>
		public static string GetAssetPathPrefix(EProject pType)
		{
			switch (pType)
			{
				case EProject.Resources:
					{
						return "bundle_resources";
					}
				// Unknown projects yield a marker string, which will not match any real path.
				default:
					{
						Debug.LogError("未知的工程类型，无法获取资源前缀……");
						return "未定义的工程类型!";
					}
			}
		}

		// 获取某个资源的依赖资源列表
		private static void GetDependBundles(AssetBundleManifest manifest, string bundleName, ref List<string> bundleList)
		{
			// Bundles missing from the manifest's name list are logged and skipped, since asking
			// for their dependencies would find nothing.
			if (System.Array.IndexOf(V.Pool<VMainfestPool>().manifest2allbundlenames[manifest], bundleName) >= 0)
			{
				string[] depends = manifest.GetDirectDependencies(bundleName);

				for (int i = 0, imax = depends.Length; i < imax; ++i)
					bundleList.Add(depends[i]);

				for (int j = 0; j < depends.Length; j++)
					GetDependBundles(manifest, depends[j], ref bundleList);

			}
			else
			{
				Debug.LogWarning(manifest.name + "中没有" + bundleName + "的资源依赖信息!");
			}

		}

		/// <summary> 通过资源短地址获取依赖的AB信息 </summary>
		/// <param name="shortPath">资源短地址</param>
		public static List<VBundleInfo> GetAssetDependInfoList(string shortPath)
		{
			VBundleInfo mainVBundleInfo;
			List<VBundleInfo> bundleInfoList = new List<VBundleInfo>();

			EProject project = GetProjectTypeByShortPath(shortPath);
			AssetBundleManifest manifest = null;
			string bundleName = GetBundleNameByShortPath(shortPath);
			Hash128 bundleHash = new Hash128();

			if (project > EProject.Min && project < EProject.Max)
			{
				// A path ending in the bare prefix names the whole-project bundle, whose hash
				// comes from a stored version code instead of the manifest.
				if ( shortPath.EndsWith(GetAssetPathPrefix(project)) )
				{
					//整个工程一起打的AB 获取Hash方法和其他AB有点不一样
					int pre_manifest_version_code= PlayerPrefs.GetInt( EPlayerPrefs.Pre_manifest_version_code.ToString() , 0 );

					// Falls back to the previous manifest version code, and to 0 if neither is
					// stored.
					int valid_full_manifest_version_code = PlayerPrefs.GetInt( EPlayerPrefs.Valid_full_manifest_version_code.ToString() , pre_manifest_version_code );//完整安装包的版本id

					bundleHash = new Hash128( (uint)valid_full_manifest_version_code , 0 , 0 , 0 );

					//bundle名称
					mainVBundleInfo = new VBundleInfo( bundleName , bundleHash );
					bundleInfoList.Add(mainVBundleInfo);
				}
				else
				{
					V.Pool<VMainfestPool>( ).project2manifest.TryGetValue( project , out manifest );

					if (manifest != null)
						bundleHash = manifest.GetAssetBundleHash(bundleName);
					else
						Debug.LogError("没有工程 " + project.ToString() + " 的AssetBundleManifest信息!");

					// A default hash means the manifest does not contain the bundle; it is still
					// returned so callers receive at least one entry.
					if (bundleHash != default(Hash128))
					{

						mainVBundleInfo = new VBundleInfo(bundleName, bundleHash);
						bundleInfoList.Add(mainVBundleInfo);
						GetDependBundles(manifest, mainVBundleInfo, ref bundleInfoList);
					}
					else
					{
						Debug.LogError("工程 " + project.ToString() + " 中找不到资源,shortpath " + shortPath);
						mainVBundleInfo = new VBundleInfo( bundleName , bundleHash );
						bundleInfoList.Add(mainVBundleInfo);
					}
				}
			}
			else
			{
				mainVBundleInfo = new VBundleInfo(bundleName, bundleHash);
				bundleInfoList.Add(mainVBundleInfo);
			}

			// Short paths are rebuilt from the project prefix and bundle name, so each entry and
			// its direct dependencies get a full short path.
			if (shortPath != "我是[特批]的TransfromPool允许的假资源地址~")
			{
				// imax is read before the loop, but entries were all added beforehand, so every
				// one is covered.
				for (int i = 0, imax = bundleInfoList.Count; i < imax; ++i)
				{
					bundleInfoList[i].shortPath = GetAssetPathPrefix(project) + "/" + bundleInfoList[i].bundleName;
					for (int j = 0, jmax = bundleInfoList[i].directDependBundles.Count; j < jmax; ++j)
					{
						bundleInfoList[i].directDependBundles[j].shortPath = GetAssetPathPrefix(project) + "/" + bundleInfoList[i].directDependBundles[j].bundleName;
					}
				}
			}
			else
				bundleInfoList[0].shortPath = shortPath;

			return bundleInfoList;
		}

		// 获取某个资源的依赖资源列表
		private static void GetDependBundles(AssetBundleManifest manifest, VBundleInfo bundleInfo, ref List<VBundleInfo> bundleInfoList)
		{
			if (System.Array.IndexOf(V.Pool<VMainfestPool>().manifest2allbundlenames[manifest], bundleInfo.bundleName) >= 0)
			{
				VBundleInfo depend;
				string[] depends = manifest.GetDirectDependencies(bundleInfo.bundleName);
				for (int j = 0, jmax = depends.Length; j < jmax; ++j)
				{
					bool isLoop = false;
					// Walks the parent chain; a dependency already among its ancestors would
					// recurse forever.
					VBundleInfo loop = bundleInfo;
					while (!isLoop && loop != null)
					{
						if (loop.bundleName == depends[j])
						{
							isLoop = true;
							Debug.LogError("出现循环依赖," + depends[j]);
						}
						else
							loop = loop.parentBundle;
					}

					// Only the dependency that closes the loop is skipped.
					if (!isLoop)
					{
						depend = new VBundleInfo(depends[j], manifest.GetAssetBundleHash(depends[j]), bundleInfo);
						bundleInfo.directDependBundles.Add(depend);
					}
				}

				// The same bundle can be added more than once when reached through different
				// parents.
				bundleInfoList.AddRange(bundleInfo.directDependBundles);
				for (int j = 0, jmax = bundleInfo.directDependBundles.Count; j < jmax; ++j)
				{
					if (bundleInfo != bundleInfo.directDependBundles[j])
						GetDependBundles(manifest, bundleInfo.directDependBundles[j], ref bundleInfoList);
				}
			}
			else
			{
				Debug.LogWarning(manifest.name + "中没有" + bundleInfo.bundleName + "的资源依赖信息!");
			}
		}
	}
}
