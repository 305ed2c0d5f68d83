/*
 * Static helpers for scene objects, localized text, material setup, folders on disk and hashing.
 * Most methods stand alone. The GetLanguageText overloads chain: the int-key form reads a row from
 * the text sheet in the sheet pool, then the row form reads the field named after the language by
 * reflection. GetBounds changes the parent's pose while it measures and puts it back before
 * returning.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace Dalmevia
{
	/// <summary>
	/// 工具类合集
	/// </summary>
	public static partial class VTools
	{
		/// <summary>
		/// 获取物体及其子物体的包围盒
		/// </summary>
		/// <param name="parent">目标Transform</param>
		public static Bounds GetBounds( Transform parent )
		{
			// A null parent yields a zero-size Bounds at the origin.
			if ( parent == null )
				return new Bounds();

			Vector3 position = parent.position;
			Quaternion rotation = parent.rotation;
			Vector3 scale = parent.localScale;

			// The parent is moved to the origin with no rotation and unit local scale so the
			// renderers' world bounds are measured in the parent's own axes; the pose is restored
			// below.
			parent.position = Vector3.zero;
			parent.rotation = Quaternion.Euler( Vector3.zero );
			parent.localScale = Vector3.one;

			Vector3 center = Vector3.zero;
			Renderer[] renderers = parent.GetComponentsInChildren<Renderer>();

			for ( int i = 0 ; i < renderers.Length ; i++ )
			{
				center += renderers[i].bounds.center;
			}
			// The average of the renderer centers is only a seed point. It lies inside the union
			// of the boxes, so unlike the origin it never enlarges the result; centers (0,0,0) and
			// (2,0,0) seed at (1,0,0).
			center /= renderers.Length;

			Bounds bounds = new Bounds( center , Vector3.zero );

			for ( int i = 0 ; i < renderers.Length ; i++ )
			{
				bounds.Encapsulate( renderers[i].bounds );
			}

			// Only the saved position is added back; rotation and scale are not applied, so a
			// child at local (1,0,0) under a parent at (5,0,0) gives a center of (6,0,0) whatever
			// the parent's rotation.
			bounds.center += position;

			parent.position = position;
			parent.rotation = rotation;
			parent.localScale = scale;

			return bounds;
		}

		/// <summary>
		/// 设置 GameObject 的 layer
		/// </summary>
		/// <param name="o">目标GameObject</param>
		/// <param name="layer">layer</param>
		/// <param name="recurrence">是否要递归设置</param>
		public static void SetLayer( GameObject o , int layer = VDefine.Layer_Default , bool recurrence = true )
		{
			if ( o != null )
			{
				o.layer = layer;

				if ( recurrence )
				{
					// Passing true includes inactive children, and the array also contains o's own
					// Transform.
					Transform[] trans = o.GetComponentsInChildren<Transform>( true );

					for ( int i = 0 ; i < trans.Length ; i++ )
					{
						trans[i].gameObject.layer = layer;
					}
				}
			}
		}

		/// <summary>
		/// 获取多语言文本
		/// </summary>
		/// <param name="key">文本id</param>
		/// <param name="args">格式化参数</param>
		public static string GetLanguageText( int key , params object[] args )
		{
			// Null args become an empty array, and Unknown tells the next overload to use the
			// configured current language.
			if ( args != null && args.Length != 0 )
				return GetLanguageText( key , SystemLanguage.Unknown , args );

			return GetLanguageText( key , SystemLanguage.Unknown , new object[0] );
		}

		/// <summary>
		/// 获取指定语言的多语言文本，语言为 Unknown 时使用当前配置的语言
		/// </summary>
		/// <param name="key">文本id</param>
		/// <param name="language">语言</param>
		/// <param name="args">格式化参数</param>
		public static string GetLanguageText( int key , SystemLanguage language = SystemLanguage.Unknown , params object[] args )
		{
			// The text sheet is fetched with an empty name; a key with no row gives an empty
			// string.
			TextRowData rowData = V.Pool<VSheetDataPool>().GetSheet<TextSheetData>( string.Empty ).GetRowData( key );

			if ( rowData != null )
			{
				if ( language == SystemLanguage.Unknown )
				{
					// string.Format runs only when args are given, so a text containing braces is
					// returned as it is when there are no args.
					if ( args != null && args.Length != 0 )
						return string.Format( GetLanguageText( rowData , VEntry.instance.config.currentLanguage ) , args );

					return GetLanguageText( rowData , VEntry.instance.config.currentLanguage );
				}

				if ( args != null && args.Length != 0 )
					return string.Format( GetLanguageText( rowData , language ) , args );

				return GetLanguageText( rowData , language );
			}

			return string.Empty;
		}

		/// <summary>
		/// 从文本行数据中取出指定语言的文本
		/// </summary>
		public static string GetLanguageText( this TextRowData textRowData , SystemLanguage language )
		{
			// Simplified Chinese is read from the Chinese field.
			if ( language == SystemLanguage.ChineseSimplified )
				language = SystemLanguage.Chinese;

			// The field name is the enum name in lower case, e.g. SystemLanguage.English reads the
			// field "english". A missing field is logged and gives an empty string.
			FieldInfo field = textRowData.GetType().GetField( language.ToString().ToLower() );

			if ( field != null )
				return field.GetValue( textRowData ) as string;

			Debug.LogError( textRowData.GetType().ToString() + " 不包含 " + language.ToString().ToLower() + " 属性!" );
			return string.Empty;
		}

		/// <summary>
		/// 打开邮件客户端
		/// </summary>
		/// <param name="addressee">收件人</param>
		/// <param name="title">标题</param>
		/// <param name="body">正文</param>
		public static void GotoEmail( string addressee , string title , string body )
		{
			// The parts are inserted unescaped; AbsoluteUri returns the escaped form, e.g. a space
			// becomes %20.
			Uri uri = new Uri( string.Format( "mailto:{0}?subject={1}&body={2}" , addressee , title , body ) );
			Application.OpenURL( uri.AbsoluteUri );
		}

		/// <summary>
		/// 转换为 List
		/// </summary>
		public static List<T> ToDynList<T>( this IEnumerable<T> theList )
		{
			// Always builds a new list, so adding to or removing from the result leaves the source
			// unchanged.
			return new List<T>( theList );
		}

		/// <summary>
		/// 设置材质的渲染模式
		/// </summary>
		public static void SetMaterialRenderingMode( this Material material , ERenderingMode renderingMode )
		{
			// Every case writes the same two blend factors, the depth-write flag, the three
			// keywords and the queue, so nothing is left over from the previous mode. An enum
			// value without a case leaves the material untouched.
			switch ( renderingMode )
			{
				case ERenderingMode.Opaque:
					material.SetInt( "_SrcBlend" , (int)UnityEngine.Rendering.BlendMode.One );
					material.SetInt( "_DstBlend" , (int)UnityEngine.Rendering.BlendMode.Zero );
					material.SetInt( "_ZWrite" , 1 );
					material.DisableKeyword( "_ALPHATEST_ON" );
					material.DisableKeyword( "_ALPHABLEND_ON" );
					material.DisableKeyword( "_ALPHAPREMULTIPLY_ON" );
					// A queue of -1 makes the material use its shader's own queue.
					material.renderQueue = -1;
					break;
				case ERenderingMode.Cutout:
					material.SetInt( "_SrcBlend" , (int)UnityEngine.Rendering.BlendMode.One );
					material.SetInt( "_DstBlend" , (int)UnityEngine.Rendering.BlendMode.Zero );
					material.SetInt( "_ZWrite" , 1 );
					material.EnableKeyword( "_ALPHATEST_ON" );
					material.DisableKeyword( "_ALPHABLEND_ON" );
					material.DisableKeyword( "_ALPHAPREMULTIPLY_ON" );
					// 2450 is Unity's AlphaTest queue and 3000 its Transparent queue.
					material.renderQueue = 2450;
					break;
				case ERenderingMode.Fade:
					material.SetInt( "_SrcBlend" , (int)UnityEngine.Rendering.BlendMode.SrcAlpha );
					material.SetInt( "_DstBlend" , (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha );
					material.SetInt( "_ZWrite" , 0 );
					material.DisableKeyword( "_ALPHATEST_ON" );
					material.EnableKeyword( "_ALPHABLEND_ON" );
					material.DisableKeyword( "_ALPHAPREMULTIPLY_ON" );
					material.renderQueue = 3000;
					break;
				case ERenderingMode.Transparent:
					material.SetInt( "_SrcBlend" , (int)UnityEngine.Rendering.BlendMode.One );
					// A source factor of One expects color already multiplied by alpha, which
					// matches the premultiply keyword enabled below.
					material.SetInt( "_DstBlend" , (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha );
					material.SetInt( "_ZWrite" , 0 );
					material.DisableKeyword( "_ALPHATEST_ON" );
					material.DisableKeyword( "_ALPHABLEND_ON" );
					material.EnableKeyword( "_ALPHAPREMULTIPLY_ON" );
					material.renderQueue = 3000;
					break;
			}
		}

		/// <summary>
		/// 逐级创建目录
		/// </summary>
		/// <param name="path">目录路径</param>
		public static void CreateDirectory( string path )
		{
			// Doubled backslashes are replaced first, then single ones, so "C:\a\b" becomes
			// "C:/a/b".
			path = path.Replace( "\\\\" , "/" );
			path = path.Replace( "\\" , "/" );

			string current = string.Empty;
			string[] folders;

			if ( path.Contains( ":" ) )
			{
				// For "C:/a/b", current is "C:" and the folders are "", "a" and "b"; the empty one
				// is skipped, then "C:/a" and "C:/a/b" are created in turn.
				current = path.Split( ':' )[0] + ":";
				folders = path.Split( ':' )[1].Split( '/' );
			}
			else if ( path.Contains( "./" ) )
			{
				// For "./a/b" the leading segment "." stays the root; only that first segment
				// is cut from the front of the path.
				current = path.Split( '/' )[0] + "/";
				folders = path.Substring( current.Length ).Split( '/' );
			}
			else if ( path.StartsWith( "/" ) )
			{
				// For "/a/b" the root "/" is kept, and the EndsWith branch below builds "/a" and
				// then "/a/b".
				current = "/";
				folders = path.Substring( 1 ).Split( '/' );
			}
			else
			{
				// A relative path has no root, so its first folder becomes current directly.
				folders = path.Split( '/' );
			}

			for ( int i = 0 , imax = folders.Length ; i < imax ; ++i )
			{
				// Empty segments from doubled or trailing slashes are skipped.
				if ( string.IsNullOrEmpty( folders[i] ) )
					continue;

				if ( string.IsNullOrEmpty( current ) )
					current = folders[i];
				else if ( current.EndsWith( "/" ) )
					current += folders[i];
				else
					current = current + "/" + folders[i];

				// Each level is created only if it is missing, so folders that already exist are
				// not an error.
				if ( !Directory.Exists( current ) )
					Directory.CreateDirectory( current );
			}
		}

		/// <summary>
		/// 删除目录
		/// </summary>
		public static void CleanDirectory( string sourcesDirectory )
		{
			// Deletes the folder and all of its contents; does nothing if the folder is missing.
			if ( Directory.Exists( sourcesDirectory ) )
				Directory.Delete( sourcesDirectory , true );
		}

		/// <summary>
		/// 拷贝目录
		/// </summary>
		public static void CopyDirectory( string sourceDirectory , string destDirectory )
		{
			// A missing source is created empty, so the copy below finds nothing rather than
			// throwing.
			if ( !Directory.Exists( sourceDirectory ) )
				Directory.CreateDirectory( sourceDirectory );

			if ( !Directory.Exists( destDirectory ) )
				Directory.CreateDirectory( destDirectory );

			CopyFile( sourceDirectory , destDirectory );

			string[] directories = Directory.GetDirectories( sourceDirectory );
			for ( int i = 0 ; i < directories.Length ; i++ )
			{
				// The child's name is found by cutting the source path and one separator, e.g.
				// source "A" and child "A\B" give "B", copied into "D\B".
				string destPath = destDirectory + "\\" + directories[i].Substring( sourceDirectory.Length + 1 );
				CopyDirectory( directories[i] , destPath );
			}
		}

		/// <summary>
		/// 拷贝目录下的文件
		/// </summary>
		public static void CopyFile( string sourceDirectory , string destDirectory )
		{
			string[] files = Directory.GetFiles( sourceDirectory );
			for ( int i = 0 ; i < files.Length ; i++ )
			{
				string destPath = destDirectory + "\\" + files[i].Substring( sourceDirectory.Length + 1 );

				// An existing destination file is overwritten.
				if ( File.Exists( destPath ) )
					File.Copy( files[i] , destPath , true );
				else
					File.Copy( files[i] , destPath );
			}
		}

		/// <summary>
		/// 计算字符串的MD5值
		/// </summary>
		public static string CalculateMD5Hash( string input )
		{
			System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
			byte[] inputBytes = Encoding.UTF8.GetBytes( input );
			// The input is hashed as UTF-8 bytes, and each of the 16 bytes becomes two upper-case
			// hex digits, so the result is 32 characters.
			byte[] hash = md5.ComputeHash( inputBytes );

			StringBuilder sb = new StringBuilder();
			for ( int i = 0 ; i < hash.Length ; i++ )
			{
				sb.Append( hash[i].ToString( "X2" ) );
			}
			return sb.ToString();
		}

		/// <summary>
		/// 按 key 排序行数据
		/// </summary>
		public static int SortVRowDataByKey( VRowData a , VRowData b )
		{
			// Comparison for List.Sort, giving ascending keys.
			return a.key.CompareTo( b.key );
		}

		/// <summary>
		/// 获取 Transform 在层级中的完整路径
		/// </summary>
		public static string GetHierarchyInfo( Transform tf )
		{
			if ( tf == null )
				return string.Empty;

			string info = tf.name;
			// Walks up to the root, putting each name in front, e.g. "Root/Panel/Button".
			while ( tf.transform.parent != null )
			{
				tf = tf.parent;
				info = tf.name + "/" + info;
			}
			return info;
		}
	}
}
