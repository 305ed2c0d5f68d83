/*
 * Plays a launch video, sizing the player from the clip and screen. When the clip ends or is
 * missing it sets isVedioComplete for callers that poll it and destroys its own GameObject.
 */
using UnityEngine;
using UnityEngine.Video;

public class VLaunchVideo : MonoBehaviour
{
	[SerializeField]
	private Camera _camera;
	
	[SerializeField]
	private VideoPlayer _videoPlayer;

#region public method

	public bool isVedioComplete
	{
		get{ return _isVedioComplete; }
	}

#endregion

#region private method

	void Start () {
		
		if(_videoPlayer != null && _videoPlayer.clip != null)
		{
			float screenAspect = Screen.width / (float)_videoPlayer.clip.width;
			float videoAspect = Screen.height / (float)_videoPlayer.clip.height;

			// Example: a 1920x1080 clip gives scale (1.92, 1, 1.08) and orthographic size 5.4. On
			// a 2400x1080 screen the two ratios are 1.25 and 1, so the scale is multiplied by
			// 1.25.
			_videoPlayer.transform.localScale = new Vector3(_videoPlayer.clip.width / 1000.0f, 1, _videoPlayer.clip.height / 1000.0f);

			_camera.orthographicSize = _videoPlayer.clip.height / 1000.0f / 2 * 10;

			if(screenAspect > videoAspect)
			{
				_videoPlayer.transform.localScale *= (screenAspect / videoAspect);
			}

			_videoPlayer.loopPointReached += VideoPlayerOnLoopPointReached;

			_camera.enabled = true;
		}
		else 
		{
			Debug.LogError("缺少 VideoClip……");
			_isVedioComplete = true;
			Destroy(gameObject);
		}
	}

    void VideoPlayerOnLoopPointReached(VideoPlayer source)
    {
		_isVedioComplete = true;
		Destroy(gameObject);

		Debug.Log("启动视频播放完成……");
    }
	#endregion

#region data attribute

	private bool _isVedioComplete = false;

#endregion
}
