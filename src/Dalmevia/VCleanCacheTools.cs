/*
 * Wires two optional buttons: one clears Unity's asset bundle cache and refreshes a label showing
 * its size in whole megabytes, the other deletes the default ES3 save file and all PlayerPrefs.
 * The label is filled once at Start and again only after a cache clear.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace Dalmevia
{
    public class VCleanCacheTools : MonoBehaviour
    {
        public Text _label;
        public Button _cache_btn;
        public Button _data_btn;

        void Start()
        {
            // Each button is wired only when assigned, so either can be left empty.
            if (_cache_btn != null)
            {
                _cache_btn.onClick.AddListener(() =>
                {
                    Caching.ClearCache();

                    UpdateInfo();
                });
            }
            if (_data_btn != null)
            {
                _data_btn.onClick.AddListener(() =>
                {
                    ES3.DeleteFile();
                    PlayerPrefs.DeleteAll();
                    // Save writes the PlayerPrefs deletion out at once instead of at application
                    // quit.
                    PlayerPrefs.Save();
                });
            }

            UpdateInfo();
        }

        private void UpdateInfo()
        {
            // RoundToInt means about 1.6 MB in the cache shows as 2 Mb.
            if (_label != null)
            {
                // spaceOccupied is in bytes, so it is divided by 1024 twice to give the
                // megabytes used.
                _label.text = "当前缓存:" + Mathf.RoundToInt(Caching.defaultCache.spaceOccupied / 1024f / 1024f) + "Mb";
            }
        }

        private static UnityAction ev;
    }
}
