/*
 * Plays one configured audio row on its own AudioSource through a state machine that DoUpdate
 * steps. AttachClip rolls the row's chance, requests the clip from VAudioPool and waits in
 * Loading; the load callback moves the unit to Ready and may start play. Play, Pause, Resume and
 * Stop only change the state or flags. DoUpdate applies the fades, counts play time and, once the
 * loops are over or a stop has faded out, resets the unit to Sleeping. Reset and DoDestroy hand
 * the clip back to the pool.
 */
using System;
using UnityEngine;

namespace Dalmevia
{
    public class VAudio : VLogic
    {

        /// <summary>
        /// An AudioSource added to VEntry.instance's GameObject by the constructor. It stays
        /// disabled until Play enables it, and Reset disables it again.
        /// </summary>
        AudioSource _sources;
        /// <summary>
        /// 音频数据合集
        /// </summary>
        AudioRowData _config;
        /// <summary>
        /// 累计播放时间
        /// </summary>
        float _totalPlayTime;
        //缓存剪辑加载完成时是否要播放的状态
        bool _playWhenLoaded = true;
        /// <summary>
        /// Sleeping means there is nothing to play. DoUpdate acts only on Pausing, Playing,
        /// InsideSleeping and Stoping.
        /// </summary>
        EAudioState _state = EAudioState.Sleeping;

        public VAudio()
        {
            _sources = VEntry.instance.gameObject.AddComponent<AudioSource>();
            _sources.enabled = false;

        }


        //如果有需要缓存和从组件中提取
        public AudioSource sources
        {
            get
            {
                return _sources;
            }
        }

        public AudioRowData config
        {
            get
            {
                return _config;
            }

        }

        public EAudioState state
        {
            get
            {
                return _state;
            }
        }

        /// <summary>
        /// 基于全局音效和配置表,自己权重后设置的音量
        /// </summary>
        public float targetVolume
        {
            get
            {
                // Row volume times global volume times either the music or the effect volume,
                // chosen by soundType 0 or any other value. Example: row 0.8, global 0.5 and music
                // 1 give 0.4. Without a row the result is 1.
                if (_config != null)
                {
                    if (_config.soundType == 0)
                    {
                        return _config.volume * V.AudioModule().golbalVolume * V.AudioModule().music_volume;
                    }
                    else
                    {
                        return _config.volume * V.AudioModule().golbalVolume * V.AudioModule().effect_volume;
                    }
                }

                return 1f;
            }
        }

        /// <summary>
        /// 构建音频源
        /// </summary>
        /// <param name="config"></param>
        public void AttachClip(AudioRowData config)
        {


            // A different row, null included, switches the unit. Passing the row that is already
            // attached restarts it instead.
            if (config != _config)
            {
                //切换
                if (_config != null)
                {
                    // The old row's clip is returned and the state cleared before the new row is
                    // stored.
                    Reset();
                }

                // The row is stored even when the roll below fails, so a failed row stays attached
                // in Sleeping until another row or Reset replaces it.
                _config = config;

                //命中
                if (_config != null && UnityEngine.Random.Range(0, 10000) < _config.random)
                {
                    //负数处理为循环播放
                    if (_config.loopCount < 0)
                    {
                        // random is a chance out of 10000: a row with 2500 plays on about a
                        // quarter of attaches. A negative loopCount means repeat and becomes 9999
                        // loops; other values are clamped to 1–9999. The result is written into
                        // the row itself, so every unit sharing that row sees it.
                        _config.loopCount = 9999;
                    }

                    _config.loopCount = Mathf.Clamp(_config.loopCount, 1, 9999);
                    // The source loops whenever more than one pass is wanted. DoUpdate ends the
                    // sound by elapsed time, not by waiting for the source to stop.
                    _sources.loop = _config.loopCount > 1;

                    _playWhenLoaded = true;
                    // The pool answers through OnClipLoadComplete, possibly later, so the state
                    // stays Loading until then.
                    V.Pool<VAudioPool>().GetAsset(_config.path, OnClipLoadComplete);

                    _state = EAudioState.Loading;
                }
                else
                {
                    //配置写错了或者概率没中,都不会播放
                    _state = EAudioState.Sleeping;
                }
            }
            else
            {
                if (_config != null)
                {
                    // Same row again: the unit restarts from the beginning if its clip is playing
                    // or ready, or just keeps the play request if it is still loading.
                    Play(true);
                }
            }
        }


        /// <summary>
        /// 剪辑加载完成时回调
        /// </summary>
        /// <param name="path"></param>
        /// <param name="clip"></param>
        private void OnClipLoadComplete(string path, UnityEngine.Object clip, params object[] args)
        {

            // The loaded path must still match the attached row. A late answer for a row that was
            // replaced or reset in the meantime goes straight back to the pool.
            if (_config != null && _config.path == path)
            {
                _sources.clip = clip as AudioClip;

                if (_sources.clip == null)
                {
                    _state = EAudioState.Sleeping;
                }
                else
                {

                    //如果淡入淡出的时长超过大于,则自动置一半
                    if (_config.fadeInTime + _config.fadeOutTime > _sources.clip.length)
                    {
                        // Fades that together run longer than the clip are cut to half the clip
                        // each. Example: a 4 s clip with fade-in 3 and fade-out 2 gets 2 and 2.
                        // This also writes into the shared row.
                        _config.fadeInTime = _config.fadeOutTime = _sources.clip.length / 2f;
                    }


                    _state = EAudioState.Ready;
                    // Stop or Pause during loading clears this flag, so the clip then waits in
                    // Ready until Play is called.
                    if (_playWhenLoaded)
                    {
                        Play(true);
                    }
                }

            }
            else
            {
                //这种基本不会发生,都没构造组件资源
                V.Pool<VAudioPool>().RetrieveAsset(clip);
            }
        }

        /// <summary>
        /// 开始播放
        /// </summary>
        public void Play(bool rePlay = false)
        {
            //没有资源那就没必要播放
            if (_sources.clip == null && _state != EAudioState.Loading)
            {
                // Without a clip only a loading unit goes on, so Play during loading is remembered
                // rather than lost.
                return;
            }

            if (!_sources.enabled)
            {
                _sources.enabled = true;
            }

            // Sleeping and InsideSleeping have no case, so in those states Play does nothing
            // beyond enabling the source.
            switch (_state)
            {
                case EAudioState.Loading:
                    _playWhenLoaded = true;
                    break;
                case EAudioState.Ready:
                    if (!_sources.isPlaying)
                    {
                        _sources.Play();
                    }
                    // Ready starts from the beginning and resets the play-time counter that drives
                    // the fades and the end check.
                    _sources.time = 0;
                    _totalPlayTime = 0;
                    _state = EAudioState.Playing;
                    break;
                case EAudioState.Playing:
                    // Already playing: only a replay request rewinds, and otherwise the call does
                    // nothing.
                    if (rePlay)
                    {
                        _sources.time = 0;
                        _totalPlayTime = 0;
                    }
                    break;
                case EAudioState.Pausing:
                    // The source is paused only once the fade in DoUpdate reaches silence, so it
                    // may still be playing here.
                    if (!_sources.isPlaying)
                    {
                        _sources.UnPause();
                    }

                    if (rePlay)
                    {
                        _sources.time = 0;
                        _totalPlayTime = 0;
                    }
                    _state = EAudioState.Playing;
                    break;

                case EAudioState.Stoping:
                    //先判定是不是暂停了
                    if (!_sources.isPlaying)
                    {
                        //暂停后恢复
                        if (_sources.time != 0)
                        {
                            // A paused source, for example one that was in Pausing before Stop,
                            // keeps a non-zero position and is resumed. A stopped source is
                            // started again.
                            _sources.UnPause();
                        }
                        //本来就停了或者没播放过
                        else
                        {
                            _sources.Play();
                        }
                    }

                    if (rePlay)
                    {
                        _sources.time = 0;
                        _totalPlayTime = 0;
                    }
                    _state = EAudioState.Playing;
                    break;

            }
        }

        public void Stop()
        {
            switch (_state)
            {
                case EAudioState.Loading:
                    // Stop only marks the state; the fade to silence and the actual stop of the
                    // source happen in DoUpdate. During loading, Stop just cancels the pending
                    // autoplay.
                    _playWhenLoaded = false;
                    break;
                case EAudioState.Ready:
                    break;
                case EAudioState.Playing:
                case EAudioState.Pausing:
                    _state = EAudioState.Stoping;
                    break;
                case EAudioState.Stoping:
                    break;
                case EAudioState.Sleeping:
                    break;
            }
        }

        public void Pause()
        {
            switch (_state)
            {
                case EAudioState.Loading:
                    _playWhenLoaded = false;
                    break;
                case EAudioState.Ready:
                    break;
                case EAudioState.Pausing:
                    break;
                case EAudioState.Playing:
                    // In Pausing, DoUpdate fades the volume out before the source is paused.
                    _state = EAudioState.Pausing;
                    break;
                case EAudioState.Stoping:
                    break;
                case EAudioState.Sleeping:
                    break;
            }
        }

        public void Resume()
        {
            switch (_state)
            {
                case EAudioState.Loading:
                    break;
                case EAudioState.Ready:
                    break;
                case EAudioState.Playing:
                    break;
                case EAudioState.Pausing:

                    // The source may still be fading and playing, so it is unpaused only if it is
                    // already paused. The Playing branch of DoUpdate then sets the volume back to
                    // targetVolume.
                    if (!_sources.isPlaying)
                    {
                        _sources.UnPause();
                    }

                    _state = EAudioState.Playing;
                    break;
                case EAudioState.Stoping:
                    break;
                case EAudioState.Sleeping:
                    break;
            }
        }


        public override void DoUpdate()
        {
            base.DoUpdate();

            switch (_state)
            {
                case EAudioState.Ready:
                    break;

                case EAudioState.Pausing:
                    if (_sources.clip != null)
                    {
                        if (_sources.volume > 0.001f)
                        {
                            // Lerp with 0.5 halves the volume each frame. From 1 it drops under
                            // 0.001 after ten frames, and only then is the source paused.
                            _sources.volume = Mathf.Lerp(_sources.volume, 0.0f, 0.5f);
                        }
                        else
                        {
                            if (_sources.isPlaying)
                            {
                                _sources.Pause();
                            }
                        }
                    }
                    break;
                case EAudioState.Playing:


                    // Unscaled time is used, so fades and the end of the sound ignore
                    // Time.timeScale.
                    _totalPlayTime += Time.unscaledDeltaTime;

                    //自动处理渐入
                    if (_totalPlayTime <= _config.fadeInTime)
                    {
                        // Fade-in scales linearly with elapsed time: a 2 s fade-in at 0.5 s gives
                        // a quarter of targetVolume.
                        _sources.volume = (_totalPlayTime / _config.fadeInTime) * targetVolume;
                    }
                    //自动处理渐出
                    else if (_totalPlayTime + _config.fadeOutTime > _config.loopCount * _sources.clip.length && _totalPlayTime < _config.loopCount * _sources.clip.length)
                    {
                        // The sound lasts loopCount times the clip length. Example: a 3 s clip
                        // with loopCount 2 lasts 6 s, and with fade-out 1 the volume falls as (6 -
                        // t) / 1 of target from 5 s to 6 s.
                        _sources.volume = ((_config.loopCount * _sources.clip.length - _totalPlayTime) / _config.fadeOutTime) * targetVolume;
                    }
                    //自动处理停止
                    else if (_totalPlayTime >= _config.loopCount * _sources.clip.length)
                    {
                        // At the end the pitch drops to 0.1 while InsideSleeping fades the volume
                        // out. Reset puts the pitch back to 1.
                        _sources.pitch = 0.1f;
                        _state = EAudioState.InsideSleeping;
                    }
                    //播放中音量变化
                    else if (_sources.volume != targetVolume)
                    {
                        // Outside the fades, changes to the global, music or effect volume are
                        // applied here.
                        _sources.volume = targetVolume;
                    }


                    break;
                case EAudioState.InsideSleeping:

                    if (_sources.clip != null && _sources.isPlaying)
                    {
                        if (_sources.volume > 0.001f)
                        {
                            _sources.volume = Mathf.Lerp(_sources.volume, 0.0f, 0.5f);
                        }
                        else
                        {
                            if (_sources.isPlaying)
                            {
                                _sources.Stop();
                            }
                        }
                    }
                    else
                    {
                        // Once the source has stopped or has no clip, the unit resets to Sleeping,
                        // which VAudioModule takes as finished.
                        _sources.pitch = 1f;
                        Reset();
                    }
                    break;

                case EAudioState.Stoping:
                    if (_sources.clip != null)
                    {
                        if (_sources.volume > 0.001f)
                        {
                            _sources.volume = Mathf.Lerp(_sources.volume, 0.0f, 0.5f);
                        }
                        else
                        {
                            if (_sources.isPlaying)
                            {
                                _sources.Stop();
                            }
                            else
                            {
                                // The stopped source moves to InsideSleeping, and the next frame
                                // resets the unit.
                                _state = EAudioState.InsideSleeping;
                            }
                        }
                    }
                    break;
            }

        }


        /// <summary>
        /// 重置音频
        /// </summary>
        public virtual void Reset()
        {
            // Stop runs first so that a pending autoplay during loading is cancelled. The state it
            // sets is overwritten at the end.
            Stop();
            if (_sources.clip != null)
            {
                // The clip goes back to VAudioPool rather than being destroyed here.
                V.Pool<VAudioPool>().RetrieveAsset(_sources.clip);
            }
            _sources.clip = null;
            _sources.pitch = 1f;
            _sources.enabled = false;
            _config = null;
            _totalPlayTime = 0f;
            _state = EAudioState.Sleeping;
        }

        public override void DoDestroy()
        {
            // The isDestroyed guard keeps a second call from returning the clip or destroying the
            // source again.
            if (!isDestroyed)
            {
                if (_sources.clip != null)
                {
                    V.Pool<VAudioPool>().RetrieveAsset(_sources.clip);
                    _sources.clip = null;
                }
                GameObject.Destroy(_sources);
                base.DoDestroy();
            }
        }

    }
}
