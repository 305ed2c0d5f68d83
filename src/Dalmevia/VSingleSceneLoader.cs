/*
 * Scene loader using the base three-batch flow, with no extra assets loaded.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VSingleSceneLoader : VSceneLoader
    {
        public VSingleSceneLoader()
        {

        }
    }
}
