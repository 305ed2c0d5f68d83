/*
 * Owns the audio units: one reused music unit for rows whose soundType is not 1, and pooled units
 * grouped by row for rows with soundType 1. Play picks or creates a unit and attaches the row.
 * Pause, Resume, Stop and Clean act on the music unit or the effect units by config key, or, when
 * except is true, on every other effect. DoUpdate moves effect units that have gone back to
 * Sleeping into the idle list and drops a finished music unit. The three volume settings are
 * loaded from and saved to PlayerPrefs, and each VAudio reads them through targetVolume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia
{
    public class VAudioModule : VModule
    {
        //最后那个生效
        AudioListener _globalListener;
        /// <summary>
        /// 播放中的音频
        /// </summary>
        VAudio _currentMusic;

        /// <summary>
        /// 所有空闲中的音频单元
        /// </summary>
        List<VAudio> _idleAudioUnitList = new List<VAudio>();

        /// <summary>
        /// 当前激活的音效字典
        /// </summary>
        Dictionary<AudioRowData, List<VAudio>> _playingSoundEffectDict = new Dictionary<AudioRowData, List<VAudio>>();

        /// <summary>
        /// Holds the keys of _playingSoundEffectDict in insertion order. DoUpdate and Clean walk
        /// this list so they can remove entries while scanning, and the list and the dictionary
        /// must always change together.
        /// </summary>
        List<AudioRowData> _playingSoundEffectConfigList = new List<AudioRowData>();

        /// <summary>
        /// Loop counters and the current unit for DoUpdate, kept as fields and set again at the
        /// start of each scan.
        /// </summary>
        int _i = 0;
        int _leni = 0;

        int _j = 0;
        int _lenj = 0;

        VAudio _audio;

        /// <summary>
        /// The volumes default to 1, and the constructor replaces them with the saved PlayerPrefs
        /// values.
        /// </summary>
        float _globalVolume = 1.0f;
        float _music_volume = 1f;
        float _effect_volume = 1f;
        public VAudioModule()
        {
            // Reuses an AudioListener already on VEntry.instance's GameObject, or adds one.
            _globalListener = VEntry.instance.gameObject.GetComponent<AudioListener>();

            if (_globalListener == null)
            {
                _globalListener = VEntry.instance.gameObject.AddComponent<AudioListener>();
            }

            _globalVolume = PlayerPrefs.GetFloat(EPlayerPrefs.Global_volume.ToString(), 1.0f);
            _music_volume = PlayerPrefs.GetFloat(EPlayerPrefs.Music_volume.ToString(), 1.0f);
            _effect_volume = PlayerPrefs.GetFloat(EPlayerPrefs.Effect_volume.ToString(), 1.0f);
        }

        /// <summary>
        /// 全局音量
        /// </summary>
        public float golbalVolume
        {
            get
            {
                return _globalVolume;
            }
            set
            {
                // The new value is compared before clamping. A changed out-of-range value is
                // clamped to 0–1 and written to PlayerPrefs; for example, 1.4 while 0.7 is stored
                // saves 1.
                if (_globalVolume != value)
                {
                    _globalVolume = Mathf.Clamp01(value);
                    PlayerPrefs.SetFloat(EPlayerPrefs.Global_volume.ToString(), _globalVolume);
                }
            }
        }

        public float music_volume
        {
            get
            {
                return _music_volume;
            }
            set
            {
                // Same clamp-and-save rule as golbalVolume.
                if (_music_volume != value)
                {
                    _music_volume = Mathf.Clamp01(value);
                    PlayerPrefs.SetFloat(EPlayerPrefs.Music_volume.ToString(), _music_volume);
                }
            }
        }

        public float effect_volume
        {
            get
            {
                return _effect_volume;
            }
            set
            {
                // Same clamp-and-save rule as golbalVolume.
                if (_effect_volume != value)
                {
                    _effect_volume = Mathf.Clamp01(value);
                    PlayerPrefs.SetFloat(EPlayerPrefs.Effect_volume.ToString(), _effect_volume);
                }
            }
        }

        public VAudio currentMusic
        {
            get
            {
                return _currentMusic;
            }
        }

        /// <summary>
        /// 执行播放
        /// </summary>
        /// <param name="configID"></param>
        public VAudio Play(int configID)
        {
            AudioSheetData sheet = V.Pool<VSheetDataPool>().GetSheet<AudioSheetData>();

            // An unknown ID returns null and registers nothing.
            var config = sheet.GetRowData(configID);
            if (config == null)
            {
                return null;
            }

            List<VAudio> audioList = null;

            // Every row that is found, music included, gets a list in the dictionary and a place
            // in the ordered list before the branch on soundType.
            if (_playingSoundEffectDict.TryGetValue(config, out audioList))
            {
                if (audioList == null)
                {
                    audioList = new List<VAudio>();
                    _playingSoundEffectDict[config] = audioList;
                }
            }
            else
            {
                audioList = new List<VAudio>();
                _playingSoundEffectDict.Add(config, audioList);
                _playingSoundEffectConfigList.Add(config);
            }

            //构造背景音效 可以多个播放
            if (config.soundType == 1)
            {
                // The cap on simultaneous copies comes from typeParams[0], and a missing or
                // unparsable value ends as 1. Example: "3" allows three at once, while "x" parses
                // to 0 and is raised to 1.
                int maxCount = 1;

                //记录可以同时播放的最大数量
                if (config.typeParams.Count != 0)
                {
                    Int32.TryParse(config.typeParams[0], out maxCount);
                }

                maxCount = Mathf.Max(1, maxCount);

                if (audioList.Count < maxCount)
                {
                    VAudio audio = null;

                    // An idle unit is reused, oldest first, before a new unit and its AudioSource
                    // are created.
                    if (_idleAudioUnitList.Count != 0)
                    {
                        audio = _idleAudioUnitList[0];
                        _idleAudioUnitList.RemoveAt(0);
                    }
                    else
                    {
                        audio = new VAudio();
                    }

                    _playingSoundEffectDict[config].Add(audio);
                    // The unit is registered with AddToDirveList before AttachClip. If the chance
                    // roll fails, the unit is left Sleeping, and the next DoUpdate moves it back
                    // to the idle list.
                    AddToDirveList(audio);

                    audio.AttachClip(config);

                    return audio;
                }
                else
                {
                    // At the cap, the first paused unit is resumed or the first ready unit is
                    // replayed. When every unit is playing, loading or stopping, no sound starts
                    // and null is returned.
                    for (int i = 0, len = audioList.Count; i < len; i++)
                    {
                        if (audioList[i].state == EAudioState.Pausing)
                        {
                            audioList[i].Resume();
                            return audioList[i];
                        }
                        else if (audioList[i].state == EAudioState.Ready)
                        {
                            audioList[i].Play(true);
                            return audioList[i];
                        }
                    }
                }

            }
            else
            {

                //常规只可以有一个背景音播放,否则就剪断
                if (_currentMusic == null)
                {
                    // Music has a single unit. Attaching a new row resets the old one, so a new
                    // track cuts off the current one.
                    _currentMusic = new VAudio();
                    AddToDirveList(_currentMusic);
                }

                _currentMusic.AttachClip(config);

                return _currentMusic;
            }

            return null;
        }



        public void Pause(int configID, bool except = false)
        {
            // Without except, a matching music row is handled alone; otherwise the ID is looked up
            // among the effect units. With except, every effect row with a different key is
            // paused, and the music unit is left as it is.
            if (!except && _currentMusic != null && _currentMusic.config != null && _currentMusic.config.key == configID)
            {
                _currentMusic.Pause();
            }
            else if (except)
            {
                var enumrator = _playingSoundEffectDict.GetEnumerator();
                while (enumrator.MoveNext())
                {
                    if (enumrator.Current.Key.key != configID)
                    {
                        var vaudioEnumrator = enumrator.Current.Value.GetEnumerator();
                        while (vaudioEnumrator.MoveNext())
                        {
                            vaudioEnumrator.Current.Pause();
                        }
                    }
                }
            }
            else
            {
                // A row that is not playing as an effect is ignored.
                var config = V.Pool<VSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(configID);
                if (config != null)
                {
                    List<VAudio> audios;
                    //播放中的音效
                    if (_playingSoundEffectDict.TryGetValue(config, out audios))
                    {
                        var enumrator = audios.GetEnumerator();
                        while (enumrator.MoveNext())
                        {
                            enumrator.Current.Pause();
                        }
                    }
                }
            }
        }

        public void Resume(int configID, bool except = false)
        {
            // Same selection rules as Pause.
            if (!except && _currentMusic != null && _currentMusic.config != null && _currentMusic.config.key == configID)
            {
                _currentMusic.Resume();
            }
            else if (except)
            {
                var enumrator = _playingSoundEffectDict.GetEnumerator();
                while (enumrator.MoveNext())
                {
                    if (enumrator.Current.Key.key != configID)
                    {
                        var vaudioEnumrator = enumrator.Current.Value.GetEnumerator();
                        while (vaudioEnumrator.MoveNext())
                        {
                            vaudioEnumrator.Current.Resume();
                        }
                    }
                }
            }
            else
            {
                var config = V.Pool<VSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(configID);
                if (config != null)
                {
                    List<VAudio> audios;
                    //播放中的音效
                    if (_playingSoundEffectDict.TryGetValue(config, out audios))
                    {
                        var enumrator = audios.GetEnumerator();
                        while (enumrator.MoveNext())
                        {
                            enumrator.Current.Resume();
                        }
                    }
                }
            }
        }


        public void Stop(int configID, bool except = false)
        {
            // Same selection rules as Pause.
            if (!except && _currentMusic != null && _currentMusic.config != null && _currentMusic.config.key == configID)
            {
                _currentMusic.Stop();
            }
            else if (except)
            {
                var enumrator = _playingSoundEffectDict.GetEnumerator();
                while (enumrator.MoveNext())
                {
                    if (enumrator.Current.Key.key != configID)
                    {
                        var vaudioEnumrator = enumrator.Current.Value.GetEnumerator();
                        while (vaudioEnumrator.MoveNext())
                        {
                            vaudioEnumrator.Current.Stop();
                        }
                    }
                }
            }
            else
            {
                var config = V.Pool<VSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(configID);
                if (config != null)
                {
                    List<VAudio> audios;
                    //播放中的音效
                    if (_playingSoundEffectDict.TryGetValue(config, out audios))
                    {
                        var enumrator = audios.GetEnumerator();
                        while (enumrator.MoveNext())
                        {
                            enumrator.Current.Stop();
                        }
                    }
                }
            }


        }


        public override void DoUpdate()
        {
            base.DoUpdate();


            // Scans each row's unit list. A unit back in Sleeping is removed, reset, put on the
            // idle list and unregistered, and the indices step back after each removal so no entry
            // is skipped.
            _i = 0;
            _leni = _playingSoundEffectConfigList.Count;
            while (_i < _leni)
            {
                _j = 0;
                _lenj = _playingSoundEffectDict[_playingSoundEffectConfigList[_i]].Count;
                while (_j < _lenj)
                {
                    _audio = _playingSoundEffectDict[_playingSoundEffectConfigList[_i]][_j];

                    //在播放中的音效里,有睡眠状态中的,那么就要重置了
                    if (_audio.state == EAudioState.Sleeping)
                    {
                        _playingSoundEffectDict[_playingSoundEffectConfigList[_i]].RemoveAt(_j);
                        _j--;
                        _lenj--;

                        _audio.Reset();
                        _idleAudioUnitList.Add(_audio);
                        RemoveFromDirveList(new VLogic[] { _audio }, false, false);

                        //如果该配置里没有音效单元了则删除
                        if (_playingSoundEffectDict[_playingSoundEffectConfigList[_i]].Count == 0)
                        {
                            // A row whose last unit has left is removed from both the dictionary
                            // and the ordered list. Example: a row with one finished unit sends j
                            // to -1 and lenj to 0, and i steps back, so the inner loop ends and
                            // the next row, now in slot i, is scanned next.
                            _playingSoundEffectDict.Remove(_playingSoundEffectConfigList[_i]);
                            _playingSoundEffectConfigList.RemoveAt(_i);
                            _i--;
                            _leni--;
                        }
                    }

                    _j++;
                }

                _i++;
            }

            //背景音播放完后,重置
            if (_currentMusic != null && _currentMusic.state == EAudioState.Sleeping)
            {
                // A finished music unit is unregistered and dropped rather than pooled, so the
                // next music Play creates a new one.
                RemoveFromDirveList(new VLogic[] { _currentMusic }, false, false);
                _currentMusic = null;
            }
        }

        public override void DoDestroy()
        {

            // Clean with except true resets and idles the effect rows whose key is not 0. The
            // units of a row with key 0 stay in the dictionary and are destroyed by the loop
            // below.
            Clean(0, true);

            // The idle units are destroyed first, then the remaining effect units and the music
            // unit, skipping any that are already destroyed.
            for (int i = 0, len = _idleAudioUnitList.Count; i < len; i++)
            {
                if (!_idleAudioUnitList[i].isDestroyed)
                {
                    _idleAudioUnitList[i].DoDestroy();
                }
            }
            _idleAudioUnitList.Clear();

            var enumrator = _playingSoundEffectDict.GetEnumerator();
            while (enumrator.MoveNext())
            {
                for (int i = 0, len = enumrator.Current.Value.Count; i < len; i++)
                {
                    if (!enumrator.Current.Value[i].isDestroyed)
                    {
                        enumrator.Current.Value[i].DoDestroy();
                    }
                }
            }
            _playingSoundEffectDict.Clear();
            _playingSoundEffectConfigList.Clear();

            if (_currentMusic != null)
            {
                if (!_currentMusic.isDestroyed)
                {
                    _currentMusic.DoDestroy();
                }
                _currentMusic = null;
            }

            base.DoDestroy();

        }

        /// <summary>
        /// 清理该配置下的音频
        /// </summary>
        /// <param name="configID">如果except是true,则代表除了该configID,如果是false则代表只清理该configID</param>
        /// <param name="except">是否排除</param>
        public virtual void Clean(int configID, bool except = false)
        {

            // Stopping first also lets the music unit react to the ID, since the cleaning below
            // covers only effect rows.
            Stop(configID, except);

            if (except)
            {
                AudioRowData config;
                for (int i = 0, len = _playingSoundEffectConfigList.Count; i < len; i++)
                {
                    config = _playingSoundEffectConfigList[i];
                    if (config.key != configID)
                    {
                        // CleanOneAudio removes the row from the ordered list, so i and len step
                        // back to stay on the next row.
                        CleanOneAudio(config);
                        i--;
                        len--;
                    }
                }
            }
            else
            {
                var config = V.Pool<VSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(configID);
                // For an unknown ID the row is null, and CleanOneAudio ignores it.
                CleanOneAudio(config);

            }


        }

        private void CleanOneAudio(AudioRowData config)
        {

            List<VAudio> audios = null;
            if (config != null && _playingSoundEffectDict.TryGetValue(config, out audios))
            {
                if (audios != null)
                {
                    for (int i = 0, len = audios.Count; i < len; i++)
                    {
                        // Each unit is reset at once, with no fade, and moved to the idle list.
                        // All of the row's units are then unregistered in one call.
                        audios[i].Reset();
                        _idleAudioUnitList.Add(audios[i]);
                    }
                    RemoveFromDirveList(audios.ToArray(),false,false);

                }
                // Both the dictionary entry and the ordered-list entry are removed, keeping the
                // two in step.
                _playingSoundEffectDict.Remove(config);
                _playingSoundEffectConfigList.Remove(config);
            }
        }

    }
}
