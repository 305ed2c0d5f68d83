/*
 * Keeps one persistent manager that restarts the game by replacing the VEntry. ReStart hides the
 * current entry and queues it together with the current frame number. LateUpdate destroys at most
 * one queued entry per frame, and only after a later frame has started. With the queue empty and
 * no live VEntry, it instantiates entryPrefab, so the new entry appears only after the old one is
 * gone.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia
{
    public class VLaunchManager : MonoBehaviour
    {
        private static VLaunchManager _instance;
        public static VLaunchManager instance
        {
            get
            {
                return _instance;
            }
        }

        static List<VEntry> _watingDestroyList = new List<VEntry>();
        static Dictionary<VEntry, int> _instance2FrameIndexDict = new Dictionary<VEntry, int>();

        public GameObject entryPrefab;

        public GameObject entryInstance;

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                DestroyImmediate(this);
            }
        }

        void LateUpdate()
        {
            // Requiring a strictly later frame gives the hidden entry at least one full frame
            // before VDestroy and Destroy run.
            if (_watingDestroyList.Count != 0 && Time.frameCount > _instance2FrameIndexDict[_watingDestroyList[0]])
            {
                _watingDestroyList[0].VDestroy();
                Destroy(_watingDestroyList[0].gameObject);
                _instance2FrameIndexDict.Remove(_watingDestroyList[0]);
                _watingDestroyList.RemoveAt(0);
            }
            else if (VEntry.instance == null)
            {
                entryInstance= Instantiate(entryPrefab);
            }
        }

        public void ReStart()
        {
            // The Contains check makes repeated calls in the same frame queue the entry only once.
            if (VEntry.instance != null && !_watingDestroyList.Contains(VEntry.instance))
            {
                VEntry.instance.gameObject.SetActive(false);
                _watingDestroyList.Add(VEntry.instance);
                _instance2FrameIndexDict.Add(VEntry.instance, Time.frameCount);
            }
        }
    }
}
