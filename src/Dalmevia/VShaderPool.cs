/*
 * Pool for shader assets that indexes each loaded shader both by file name and by shader name.
 * OnAssetLoadBack fills both tables. GetShaderByName reads the name table and falls back to
 * Shader.Find, while isShaderLoaded checks the file name table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalmevia
{
    public class VShaderPool : VNoneInstancePool
    {
        /// <summary>
        /// 文件名 和 Shader 的映射列表
        /// </summary>
        Dictionary<string, Shader> _fileName2ShaderDict = new Dictionary<string, Shader>();
        Dictionary<string, Shader> _name2ShaderDict = new Dictionary<string, Shader>();

        public VShaderPool()
            : base("Shader")
        {

        }
        /// <summary>
        /// 主 Asset 是否参与依赖检测:Shader 不依赖于任何资源
        /// </summary>
        protected override bool mainAssetIsDependAsset
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// 主 Asset 是否需要保存挂起
        /// </summary>
        protected override bool saveMainAssetBundle
        {
            get
            {
                return true;
            }
        }

        protected override void OnAssetLoadBack(string interim, UnityEngine.Object asset)
        {
            base.OnAssetLoadBack(interim, asset);
            Shader shader = asset as Shader;
            if (shader != null)
            {
                // Keyed by the file part of the load path, so a/b/lit.shader gives lit.shader; the
                // first shader for each key is kept.
                string fileName = Path.GetFileName(interim);
                if (!_fileName2ShaderDict.ContainsKey(fileName))
                {
                    _fileName2ShaderDict.Add(fileName, shader);
                }
                if (!_name2ShaderDict.ContainsKey(shader.name))
                {
                    _name2ShaderDict.Add(shader.name, shader);
                }
            }

        }

        public Shader GetShaderByName(string shaderName)
        {
            if (_name2ShaderDict.ContainsKey(shaderName))
            {
                return _name2ShaderDict[shaderName];
            }

            // A shader found outside the loaded bundles is cached under the requested name too; a
            // null result is not cached, so it is searched for again next time.
            Shader shader = Shader.Find(shaderName);
            if (shader != null)
            {
                _name2ShaderDict.Add(shaderName, shader);
            }
            return shader;
        }

        public bool isShaderLoaded(string shortPath)
        {
            // Paths without .shader are reported as not loaded, with no lookup.
            if (shortPath.Contains(".shader"))
            {
                string fileName = Path.GetFileName(shortPath);
                return _fileName2ShaderDict.ContainsKey(fileName);
            }
            return false;
        }
    }
}
