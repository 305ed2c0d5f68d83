/*
 * A MonoBehaviour exposing three serialized public lists: loaded paths, loaded objects and paths
 * still loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia
{

    public class VPoolInfo : MonoBehaviour
    {
        //已经加载的资源路径
        public List<string> loadedPaths = new List<string>();
        public List<UnityEngine.Object> loadedAssets = new List<UnityEngine.Object>();

        //正在加载的资源路径
        public List<string> loadingPaths = new List<string>();
    }

}
