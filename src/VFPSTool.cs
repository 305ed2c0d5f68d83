/*
 * MonoBehaviour that measures frame rate over each window of _frame_interval frames. It keeps the
 * last _cache_length readings in a queue and draws the latest in red at the bottom-left of the
 * screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalmevia;

public class VFPSTool : MonoBehaviour
{

    public int _cache_length = 20; // 缓存长度
    public int _frame_interval = 10; // 间隔帧数

    int _pre_frame_index = 0; // 计时开始的时间
    float _lastTime = 0;
    Queue<int> _cacheFrameRateQueue = new Queue<int>();
    int currentRate = 0;
    private GUIStyle _style;
    private Rect _rect;

    void Update()
    {
        if (Time.frameCount - _pre_frame_index >= _frame_interval) // 间隔帧数统计
        {
            // Equals frames in the window divided by seconds elapsed: 10 frames over 0.2 s gives
            // 50. Time.time is scaled, so a Time.timeScale other than 1 skews the reading.
            currentRate = Mathf.RoundToInt(1000f / ((Time.time - _lastTime) * 1000f / (Time.frameCount - _pre_frame_index)));

            // A _cache_length of 0 leaves the queue unbounded.
            while (_cacheFrameRateQueue.Count >= _cache_length && _cache_length != 0)
            {
                _cacheFrameRateQueue.Dequeue();
            }

            _cacheFrameRateQueue.Enqueue(currentRate);

            _pre_frame_index = Time.frameCount;
            _lastTime = Time.time;
        }
    }

    private void OnGUI()
    {
        if (_style == null)
        {
            _style = new GUIStyle();
            _style.normal.background = new Texture2D(8, 8, TextureFormat.ARGB32, false);
            _style.normal.textColor = Color.red;
            _style.fontSize = 40;
            _rect = new Rect(0, Screen.height - 40, 160, 40);
        }

        GUI.Label(_rect, "FPS: " + currentRate, _style);
    }
}
