/*
 * Plays and mixes game audio from one component: two background music sources that take turns,
 * pooled sources for battle and camp sound effects, and timed skill sound sequences. Init builds
 * the instance, loads the mixer, reads saved volumes, creates the sources and starts the camp
 * music, and the music and effect calls need that setup first. Battle effects pass a team filter
 * and the _effectMuted flag before a pooled source is taken, and a coroutine hands each source
 * back once its clip length has passed. Clips are loaded from Resources through a static path
 * cache. Volume setters turn 0..1 values into mixer decibels and save them to PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Audio;
using FairyGUI;
using cfg.Game;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set only by Init and null until Init has run, so code reading Instance must run Init first.
    /// </summary>
    public static AudioManager _instance;

    [Header("Mixer")]
    [SerializeField] private AudioMixer _mixer;
    [Header("Sources")]
    [SerializeField] private AudioSource _musicSource;
    [SerializeField] private AudioSource _musicSourceB;
    [SerializeField] private AudioSource _effectSource;
    [SerializeField] private AudioSource _campEffectSource;

    // 当前活跃的背景音乐源
    private AudioSource _activeMusicSource;
    // 是否已播放初始背景音乐
    private bool _initialMusicPlayed = false;

    #region 音量相关
    /// <summary>
    /// Names of exposed AudioMixer parameters that SetMixerVolume writes decibels to, so they must
    /// match the parameter names in the loaded mixer asset; the camp parameter follows the effect
    /// volume.
    /// </summary>
    private readonly string _masterVolumeParam = "MasterVolume";
    private readonly string _musicVolumeParam = "BgmVolume";
    private readonly string _sfxVolumeParam = "EffectVolume";
    private readonly string _campSfxVolumeParam = "CampVolume";

    /// <summary>
    /// Fallbacks used by LoadVolumes when PlayerPrefs has no saved value.
    /// </summary>
    private readonly float _defaultMasterVolume = 1f;
    private readonly float _defaultMusicVolume = 1f;
    private readonly float _defaultSFXVolume = 1f;

    /// <summary>
    /// Current linear volumes in 0..1, as returned by the getters; the setters clamp before
    /// storing.
    /// </summary>
    private float _masterVolume = 1;
    private float _musicVolume = 1;
    private float _sfxVolume = 1;

    // 音效静音状态（战斗时静音，营地时取消静音）
    private bool _effectMuted = false;

    // 应用失焦静音用的保存
    private float _savedMasterVolume = 1f;
    // 应用是否暂停（前后台切换时，或置顶不再置顶时）
    private bool _isApplicationPaused = false;
    #endregion

    // 每帧时长（秒）
    private const float FrameDuration = 0.125f;

    /// <summary>
    /// Cached by CanPlayBattleTeamAudio and fetched again from UIManager whenever it is missing or
    /// destroyed.
    /// </summary>
    private MainMenuController _menuController;

    #region 特效Source池
    [Header("Effect Source Pool")]
    [SerializeField] private int _initialEffectSourceCount = 5;
    /// <summary>
    /// Soft cap: GetAvailableEffectSource still creates sources past it, and
    /// ReturnEffectSourceToPool destroys returned sources while the total is above it.
    /// </summary>
    [SerializeField] private int _maxEffectSourceCount = 20;

    /// <summary>
    /// Idle sources ready for reuse, while _allEffectSources holds every source this pool created,
    /// playing or idle; the list's count is what the cap is checked against.
    /// </summary>
    private Queue<AudioSource> _availableEffectSources = new Queue<AudioSource>();
    private List<AudioSource> _allEffectSources = new List<AudioSource>();
    
    // 营地特效Source池
    [SerializeField] private int _initialCampEffectSourceCount = 3;
    /// <summary>
    /// Same queue and list split as the battle pool, with its own cap for camp sources.
    /// </summary>
    [SerializeField] private int _maxCampEffectSourceCount = 10;
    private Queue<AudioSource> _availableCampEffectSources = new Queue<AudioSource>();
    private List<AudioSource> _allCampEffectSources = new List<AudioSource>();
    
    /// <summary>
    /// Return coroutine per playing source, shared by both pools; a source belongs to only one
    /// pool, so keys never clash.
    /// </summary>
    private Dictionary<AudioSource, Coroutine> _playingCoroutines = new Dictionary<AudioSource, Coroutine>();
    #endregion

    #region 技能音频支持
    /// <summary>
    /// Running sequence per caller key; a null key passed to PlaySkillAudio is stored under
    /// _defaultSkillAudioKey.
    /// </summary>
    private Dictionary<object, Coroutine> _skillAudioCoroutines = new Dictionary<object, Coroutine>();

    /// <summary>
    /// Private sentinel object, so keyless skill audio still gets a dictionary entry that outside
    /// code cannot name.
    /// </summary>
    private readonly object _defaultSkillAudioKey = new object();

    /// <summary>
    /// True while the sequence for that key is paused; PlaySkillAudioCoroutine polls it in 0.05 s
    /// steps.
    /// </summary>
    private Dictionary<object, bool> _skillAudioPausedStates = new Dictionary<object, bool>();
    private Dictionary<object, SkillAudioPlayState> _skillAudioPlayStates = new Dictionary<object, SkillAudioPlayState>();
    
    private class SkillAudioPlayState
    {
        public float ElapsedTime;
        public float TotalDuration;
        public List<SkillAudioInput> AudioInputs;
        public float Volume;
        public int CurrentIndex;
        public float CurrentWaitTime;
    }
    #endregion

    #region 音频资源缓存系统
    /// <summary>
    /// Static, so cached clips and the set of warned paths are shared by the static helpers and
    /// outlive any one AudioManager instance.
    /// </summary>
    private static Dictionary<string, AudioClip> _audioClipCache = new Dictionary<string, AudioClip>();
    private static HashSet<string> _warnedMissingAudio = new HashSet<string>();
    #endregion

    /// <summary>
    /// Init creates the instance through AddComponent on a new GameObject.
    /// </summary>
    private AudioManager()
    {
    }

    /// <summary>
    /// Creates the manager once; a second call only logs a warning and keeps the existing instance.
    /// </summary>
    public static void Init()
    {
        if (_instance == null)
        {
            // A component added here has no Inspector values, so its mixer and sources are null
            // and the pool sizes keep their field initializers of 5 and 3.
            _instance = new GameObject("AudioManager").AddComponent<AudioManager>();

            // 如果序列化引用未赋值（自动添加的场景），则尝试通过资源路径加载
            if (_instance._mixer == null)
            {
                // Fallback mixer asset under Resources, loaded only when no mixer was assigned.
                _instance._mixer = Resources.Load<AudioMixer>("ScriptableObject/AudioMixer/Idle");
            }

            if (_instance._mixer == null)
            {
                Debug.LogError("Failed to load AudioMixer from path: ScriptableObject/AudioMixer/Idle");
            }

            // LoadVolumes is not awaited: it reads PlayerPrefs at once but writes the mixer after
            // a short delay, so Init returns before the saved levels apply.
            _instance.LoadVolumes();
            // The mixer must be resolved before this, because each source is routed to its mixer
            // group only when created; without a mixer the sources keep their default output.
            _instance.InitSources();
            // Runs after InitSources so that _musicSource exists.
            _instance.PlayInitialMusic();
        }
        else
        {
            Debug.LogWarning("AudioManager is already initialized.");
        }
    }

    public static AudioManager Instance => _instance;

    private void InitSources()
    {
        // Sources are created only when no Inspector reference is set; a source assigned in the
        // Inspector keeps its own settings and routing.
        if (_musicSource == null)
        {
            _musicSource = gameObject.AddComponent<AudioSource>();
            _musicSource.playOnAwake = false;
            _musicSource.loop = true; // 默认循环
            // 尝试设置输出到对应的 AudioMixerGroup
            if (_mixer != null)
            {
                // The first matching group is used; with no match the source plays without a mixer
                // group, so the mixer's music parameter does not affect it.
                var musicGroups = _mixer.FindMatchingGroups("Master/Bgm");
                if (musicGroups != null && musicGroups.Length > 0)
                {
                    _musicSource.outputAudioMixerGroup = musicGroups[0];
                }
            }
        }
        
        // 初始化第二个背景音乐源
        if (_musicSourceB == null)
        {
            _musicSourceB = gameObject.AddComponent<AudioSource>();
            _musicSourceB.playOnAwake = false;
            _musicSourceB.loop = true;
            // Starts silent because PlayMusic switches tracks by volume alone, keeping the
            // inactive source of the pair at 0.
            _musicSourceB.volume = 0f;
            if (_mixer != null)
            {
                var musicGroups = _mixer.FindMatchingGroups("Master/Bgm");
                if (musicGroups != null && musicGroups.Length > 0)
                {
                    _musicSourceB.outputAudioMixerGroup = musicGroups[0];
                }
            }
        }
        
        // 默认使用第一个源
        _activeMusicSource = _musicSource;

        // 特效交由对象池统一管理，不再使用单个 _effectSource，避免音频混乱和过多源
        // 注意：_effectSource 字段保留但不使用，如果需要的话可以保留用于其他用途

        // 初始化特效Source池
        InitializeEffectSourcePool();
        // 初始化营地特效Source池
        InitializeCampEffectSourcePool();
    }

    /// <summary>
    /// 初始化特效Source池
    /// </summary>
    private void InitializeEffectSourcePool()
    {
        // 创建初始数量的Source
        for (int i = 0; i < _initialEffectSourceCount; i++)
        {
            CreateNewEffectSource();
        }
    }

    /// <summary>
    /// 初始化营地特效Source池
    /// </summary>
    private void InitializeCampEffectSourcePool()
    {
        // 创建初始数量的营地Source
        for (int i = 0; i < _initialCampEffectSourceCount; i++)
        {
            CreateNewCampEffectSource();
        }
    }

    /// <summary>
    /// 创建新的特效Source
    /// </summary>
    private AudioSource CreateNewEffectSource()
    {
        // Added to the manager's own GameObject, so every pooled source shares its position and is
        // destroyed with it.
        var source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.loop = false;
        
        // 设置输出到SFX组
        if (_mixer != null)
        {
            var sfxGroups = _mixer.FindMatchingGroups("Master/Effect");
            if (sfxGroups != null && sfxGroups.Length > 0)
            {
                source.outputAudioMixerGroup = sfxGroups[0];
            }
        }
        
        // Registered in both collections: the list for the cap count, the queue so the new source
        // is available at once.
        _allEffectSources.Add(source);
        _availableEffectSources.Enqueue(source);
        return source;
    }

    /// <summary>
    /// 创建新的营地特效Source
    /// </summary>
    private AudioSource CreateNewCampEffectSource()
    {
        var source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.loop = false;
        
        // 设置输出到营地音效组（如果没有则使用Effect组）
        if (_mixer != null)
        {
            // Camp sounds use the Master/Camp group when the mixer has one, else Master/Effect,
            // where they then follow the effect volume parameter.
            var campGroups = _mixer.FindMatchingGroups("Master/Camp");
            if (campGroups == null || campGroups.Length == 0)
            {
                campGroups = _mixer.FindMatchingGroups("Master/Effect");
            }
            if (campGroups != null && campGroups.Length > 0)
            {
                source.outputAudioMixerGroup = campGroups[0];
            }
        }
        
        _allCampEffectSources.Add(source);
        _availableCampEffectSources.Enqueue(source);
        return source;
    }

    /// <summary>
    /// 从池中获取可用的特效Source
    /// </summary>
    private AudioSource GetAvailableEffectSource()
    {
        // 如果有可用的Source，直接返回
        if (_availableEffectSources.Count > 0)
        {
            // Queue order means the source idle longest is handed out first.
            return _availableEffectSources.Dequeue();
        }
        
        // An empty queue grows the pool without checking _maxEffectSourceCount; the cap acts only
        // when sources are returned.
        return CreateNewEffectSource();
    }

    /// <summary>
    /// 从池中获取可用的营地特效Source
    /// </summary>
    private AudioSource GetAvailableCampEffectSource()
    {
        if (_availableCampEffectSources.Count > 0)
        {
            return _availableCampEffectSources.Dequeue();
        }
        
        return CreateNewCampEffectSource();
    }

    /// <summary>
    /// 将特效Source归还到池中
    /// </summary>
    private void ReturnEffectSourceToPool(AudioSource source)
    {
        if (source == null) return;
        
        // Stopping and clearing the clip first means the source is silent before it is queued
        // again or destroyed.
        source.Stop();
        source.clip = null;
        
        // 清理协程引用
        if (_playingCoroutines.TryGetValue(source, out var coroutine))
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            // Dropping the entry keeps _playingCoroutines from holding a source that is idle or
            // destroyed.
            _playingCoroutines.Remove(source);
        }
        
        // 检查池大小是否超过限制
        if (_allEffectSources.Count > _maxEffectSourceCount)
        {
            // 如果超过限制，销毁这个Source
            _allEffectSources.Remove(source);
            // Example: with a cap of 20 and a burst that grew the pool to 22, the next two returns
            // destroy their sources, leaving 20, and later returns go back to the queue.
            Destroy(source);
            return;
        }
        
        // 将Source加入可用队列
        if (!_availableEffectSources.Contains(source))
        {
            // Contains keeps a source from being queued twice, which would let two callers dequeue
            // the same source.
            _availableEffectSources.Enqueue(source);
        }
    }

    /// <summary>
    /// 将营地特效Source归还到池中
    /// </summary>
    private void ReturnCampEffectSourceToPool(AudioSource source)
    {
        if (source == null) return;
        
        source.Stop();
        source.clip = null;
        
        // 清理协程引用
        if (_playingCoroutines.TryGetValue(source, out var coroutine))
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            _playingCoroutines.Remove(source);
        }
        
        // 检查池大小是否超过限制
        if (_allCampEffectSources.Count > _maxCampEffectSourceCount)
        {
            // 如果超过限制，销毁这个Source
            _allCampEffectSources.Remove(source);
            // Same shrink rule as the battle pool, against _maxCampEffectSourceCount.
            Destroy(source);
            return;
        }
        
        // 将Source加入可用队列
        if (!_availableCampEffectSources.Contains(source))
        {
            _availableCampEffectSources.Enqueue(source);
        }
    }



    void OnApplicationFocus(bool hasFocus)
    {
        // With always-on-top enabled, focus changes neither mute nor restore the master volume.
        if (SettingWindow.GetTopmostEnabled()) return;

        if (!hasFocus)
        {
            // 窗口失去焦点 -> 尝试静音
            MuteAllAudio(true);
        }
        else
        {
            // 获得焦点 -> 如果没有开启置顶则尝试恢复
            MuteAllAudio(muted: false);
        }
    }

    private void MuteAllAudio(bool muted)
    {
        if (_mixer == null) return;

        // _masterVolume is copied first so that regaining focus restores the level that was in
        // effect when focus was lost.
        if (muted)
        {
            // 保存当前主音量
            _savedMasterVolume = _masterVolume;
            // -80 dB is the same floor SetMixerVolume gives for volume 0, so the mix goes silent
            // while _masterVolume keeps its value.
            _mixer.SetFloat(_masterVolumeParam, -80f);
        }
        else
        {
            // 恢复保存的音量
            SetMixerVolume(_masterVolumeParam, _savedMasterVolume);
        }
    }
    
    /// <summary>
    /// 播放初始的背景音乐（Bgm_Camp）
    /// </summary>
    private void PlayInitialMusic()
    {
        if (_musicSource == null) return;
        // One-shot per instance; later music changes go through PlayMusic.
        if (_initialMusicPlayed) return; // 已经播放过了，不重复播放
        
        _initialMusicPlayed = true;
        
        string bgmCampPath = "Audio/Bgm/Bgm_Camp";
        // A missing clip still clears _musicSource.clip and marks the initial music as played,
        // leaving the source silent.
        AudioClip clip = GetAudioClip(bgmCampPath);
            
        _musicSource.clip = clip;
        _musicSource.loop = true;
        _musicSource.volume = 1f; // 直接设置为最大音量
        
        if (clip != null)
        {
            _musicSource.time = 0f; // 确保从头开始
            _musicSource.Play();
        }
        
        // With _musicSource active, the next PlayMusic call loads _musicSourceB.
        _activeMusicSource = _musicSource;
    }
    
    /// <summary>
    /// 平滑切换背景音乐（无缝衔接）
    /// </summary>
    /// <param name="clip">要切换的音频片段</param>
    /// <param name="loop">是否循环</param>
    /// <param name="volume">目标音量</param>
    public void PlayMusic(AudioClip clip, bool loop = true, float volume = 1f)
    {
        // Needs both sources from InitSources; a null clip leaves the current music playing.
        if (clip == null || _musicSource == null || _musicSourceB == null) return;

        float targetVolume = Mathf.Clamp01(volume);
        AudioSource fromSource = _activeMusicSource;
        // The two sources alternate and the non-active one receives the new clip. Example: A plays
        // the camp theme; PlayMusic(battle) loads B, sets B to the target volume and A to 0, and
        // makes B active.
        AudioSource toSource = (fromSource == _musicSource) ? _musicSourceB : _musicSource;

        // 如果目标源就是当前播放的源，且正在播放相同的音乐，直接返回
        if (fromSource != null && fromSource.isPlaying && fromSource.clip == clip && fromSource.volume > 0f)
        {
            // Skipped only when the same clip is already audible and playing on the active source;
            // the same clip on a silent or stopped source still switches.
            return;
        }
        
        // 设置目标音频源
        toSource.clip = clip;
        toSource.loop = loop;
        
        // 直接开始播放并设置音量（无缝切换不需要淡入）
        if (!toSource.isPlaying)
        {
            // Play and the rewind to 0 happen only when toSource is not already playing, so a
            // source left running at volume 0 by an earlier switch is not restarted here.
            toSource.time = 0f;
            toSource.Play();
        }
        
        // 直接设置目标音量
        toSource.volume = targetVolume;
        
        // 立即关闭旧源
        if (fromSource != null)
        {
            // The old source is silenced by volume, not stopped, so it keeps running at 0 until a
            // later switch or StopMusic.
            fromSource.volume = 0f;
        }
        
        // 更新活跃源引用
        _activeMusicSource = toSource;
    }

    /// <summary>
    /// 平滑切换背景音乐（无缝衔接）
    /// </summary>
    /// <param name="audioPath">要切换的音频路径（相对于Audio目录）</param>
    /// <param name="loop">是否循环</param>
    /// <param name="volume">目标音量</param>
    public void PlayMusic(string audioPath, bool loop = true, float volume = 1f)
    {
        // An unknown path leaves the current music playing; GetAudioClip logs the first miss for
        // each path.
        AudioClip clip = GetAudioClip(audioPath);
        if (clip != null)
        {
            PlayMusic(clip, loop, volume);
        }
    }

    /// <summary>
    /// 停止背景音乐播放
    /// </summary>
    public void StopMusic()
    {
        if (_musicSource != null)
        {
            _musicSource.Stop();
            _musicSource.volume = 0f;
        }
        if (_musicSourceB != null)
        {
            _musicSourceB.Stop();
            _musicSourceB.volume = 0f;
        }
        // With _musicSource marked active, the next PlayMusic loads its clip into _musicSourceB.
        _activeMusicSource = _musicSource;
    }

    /// <summary>
    /// 设置特效静音状态（战斗结束时静音，营地时取消静音）
    /// </summary>
    public void SetEffectMuted(bool muted)
    {
        // Also gates camp effects the other way round: PlayCampEffect plays only while this flag
        // is true.
        _effectMuted = muted;
    }
    
    /// <summary>
    /// 获取当前特效静音状态
    /// </summary>
    public bool IsEffectMuted()
    {
        return _effectMuted;
    }

    /// <summary>
    /// 播放战斗特效（使用AudioSource池）
    /// </summary>
    public void PlayEffect(AudioClip clip, float volume = 1f)
    {
        // Muted battle effects return before touching the pool, so no source is taken.
        if (clip == null || _effectMuted) return;
        
        var source = GetAvailableEffectSource();
        if (source == null)
        {
            Debug.LogWarning("AudioManager: No available effect source to play sound");
            return;
        }
        
        source.clip = clip;
        source.volume = Mathf.Clamp01(volume);
        source.Play();
        
        // WaitForSeconds counts scaled time, so the return comes clip.length seconds later in game
        // time and stretches with any slowdown of Time.timeScale.
        var coroutine = StartCoroutine(ReturnSourceAfterPlay(source, clip.length));
        // Indexer assignment replaces any earlier entry for this source.
        _playingCoroutines[source] = coroutine;
    }

    /// <summary>
    /// 播放战斗特效（使用AudioSource池）
    /// </summary>
    public void PlayEffect(string location, float volume = 1f)
    {
        // An empty string reaches GetAudioClip, which returns null for it, so nothing plays.
        if (location == null) return;
        
        AudioClip clip = GetAudioClip(location);
        if (clip != null)
        {
            PlayEffect(clip, volume);
        }
    }

    /// <summary>
    /// 播放营地特效（不受全局静音控制，固定音量）
    /// </summary>
    public void PlayCampEffect(AudioClip clip, float volume = 1f)
    {
        if (clip == null) return;
        // Camp effects play only while _effectMuted is true, that is while battle effects are
        // muted; with the flag false this returns before taking a source.
        if (!_effectMuted) return;
        var source = GetAvailableCampEffectSource();
        if (source == null)
        {
            Debug.LogWarning("AudioManager: No available camp effect source to play sound");
            return;
        }
        
        source.clip = clip;
        source.volume = Mathf.Clamp01(volume);
        source.Play();
        
        // The camp return coroutine sends the source back to the camp pool, not the battle pool.
        var coroutine = StartCoroutine(ReturnCampSourceAfterPlay(source, clip.length));
        _playingCoroutines[source] = coroutine;
    }

    /// <summary>
    /// 播放营地特效（不受全局静音控制，固定音量）
    /// </summary>
    public void PlayCampEffect(string location, float volume = 1f)
    {
        if (location == null) return;
        AudioClip clip = GetAudioClip(location);
        if (clip != null)
        {
            PlayCampEffect(clip, volume);
        }
    }

    private bool CanPlayBattleTeamAudio(int battleTeamIndex)
    {
        // Unity's bool conversion treats a destroyed controller as missing, so it is looked up
        // again.
        if (!_menuController)
        {
            _menuController = UIManager.Instance.GetMainMenuController();
        }
        // Without a main menu controller every team is allowed to play.
        if (_menuController == null) return true;
        // Only the team shown in the main menu is heard; showing team 1 silences calls for teams 0
        // and 2.
        return _menuController.GetCurDisplayTeamIndex() == battleTeamIndex;
    }

    /// <summary>
    /// 播放战斗特效（受战斗队伍过滤控制，只有选中的战斗队伍才播放）
    /// </summary>
    public void PlayBattleEffect(AudioClip clip, int battleTeamIndex, float volume = 1f)
    {
        if (!CanPlayBattleTeamAudio(battleTeamIndex)) return;
        PlayEffect(clip, volume);
    }

    /// <summary>
    /// 播放战斗特效（受战斗队伍过滤控制，只有选中的战斗队伍才播放）
    /// </summary>
    public void PlayBattleEffect(string location, int battleTeamIndex, float volume = 1f)
    {
        if (!CanPlayBattleTeamAudio(battleTeamIndex)) return;
        PlayEffect(location, volume);
    }

    public void PlayerEffectById(int id, int battleTeamIndex, float volume = 1f)
    {
        if (!CanPlayBattleTeamAudio(battleTeamIndex)) return;
        // Id 0 means no sound and returns before the table lookup.
        if (id == 0)
        {
            return;
        }
        // Rows come from LubanManager; a missing row plays nothing.
        AudioDetail audioDetail = LubanManager.Instance.GetAudioDetail(id);
        if (audioDetail == null)
        {
            return;
        }

        // Path 如果只有一个音频，直接播放，如果有多个音频，随机选择一个播放
        if (audioDetail.Path.Count == 1)
        {
            // Paths in the row are relative to Audio/Effect/ under Resources.
            PlayEffect($"Audio/Effect/{audioDetail.Path[0]}", volume);
        }
        else
        {
            // Integer Random.Range excludes the upper bound, so each entry has an equal chance;
            // with 3 paths the index is 0, 1 or 2.
            int randomIndex = UnityEngine.Random.Range(0, audioDetail.Path.Count);
            PlayEffect($"Audio/Effect/{audioDetail.Path[randomIndex]}", volume);
        }
    }

    /// <summary>
    /// 协程：在播放完成后归还Source到池中
    /// </summary>
    private IEnumerator ReturnSourceAfterPlay(AudioSource source, float duration)
    {
        // Waits the full clip length, then hands the source back to the battle pool.
        yield return new WaitForSeconds(duration);
        ReturnEffectSourceToPool(source);
    }

    /// <summary>
    /// 协程：在播放完成后归还营地Source到池中
    /// </summary>
    private IEnumerator ReturnCampSourceAfterPlay(AudioSource source, float duration)
    {
        yield return new WaitForSeconds(duration);
        ReturnCampEffectSourceToPool(source);
    }
    #region 技能音频支持

    /// <summary>
    /// 播放技能音频（批量播放，按帧数触发）
    /// </summary>
    public void PlaySkillAudio(List<SkillAudioInput> audioInputs, int battleTeam, object key = null, float volume = 1f)
    {
        // The team filter is checked here and again before each clip, so switching the shown team
        // mid-sequence silences the remaining clips.
        if (!CanPlayBattleTeamAudio(battleTeam)) return;
        if (audioInputs == null || audioInputs.Count == 0) return;

        // 如果该key已有音频在播放，先停止它
        if (key != null && _skillAudioCoroutines.TryGetValue(key, out var existingCoroutine))
        {
            // Only a non-null key replaces an earlier sequence; a keyless call overwrites the
            // default entry while any earlier keyless sequence keeps running.
            if (existingCoroutine != null)
            {
                StopCoroutine(existingCoroutine);
            }
            _skillAudioCoroutines.Remove(key);
        }
    

        // 使用默认key如果没有提供
        object coroutineKey = key ?? _defaultSkillAudioKey;
        
        // 启动协程播放音频
        var coroutine = StartCoroutine(PlaySkillAudioCoroutine(audioInputs, volume, coroutineKey, battleTeam));
        // The coroutine gets the non-null coroutineKey, so its pause checks always look up a real
        // key.
        _skillAudioCoroutines[coroutineKey] = coroutine;
    }

    /// <summary>
    /// 停止技能音频播放
    /// </summary>
    public void StopSkillAudio(object key)
    {
        // A null key cannot reach the default sequence, so keyless skill audio runs to its end.
        if (key == null) return;

        if (_skillAudioCoroutines.TryGetValue(key, out var coroutine))
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            _skillAudioCoroutines.Remove(key);
        }
        
        // 清理游戏暂停状态
        _skillAudioPausedStates.Remove(key);
        // Clearing the flags means a later sequence under the same key starts unpaused.
        _skillAudioPlayStates.Remove(key);
    }

    /// <summary>
    /// 暂停技能音频播放（游戏暂停时调用）
    /// </summary>
    public void PauseSkillAudio(object key)
    {
        if (key == null) return;
        if (_skillAudioCoroutines.TryGetValue(key, out var coroutine))
        {
            // Pausing only sets a flag that the running coroutine polls; a key with no registered
            // sequence is ignored.
            _skillAudioPausedStates[key] = true;
        }
    }
    
    /// <summary>
    /// 恢复技能音频播放（游戏恢复时调用）
    /// </summary>
    public void ResumeSkillAudio(object key)
    {
        if (key == null) return;
        if (_skillAudioCoroutines.TryGetValue(key, out var coroutine) && _skillAudioPausedStates.TryGetValue(key, out var isPaused) && isPaused)
        {
            // The waiting loop notices the cleared flag at its next 0.05 s check.
            _skillAudioPausedStates[key] = false;
        }
    }

    /// <summary>
    /// 协程：播放技能音频序列
    /// </summary>
    private IEnumerator PlaySkillAudioCoroutine(List<SkillAudioInput> audioInputs, float volume, object key, int battleTeam)
    {
        // 过滤掉音频为null的项目并将帧数转换为时间
        int count = audioInputs.Count;
        if (count == 0) yield break;
        
        float[] timestamps = new float[count];
        AudioClip[] audioClips = new AudioClip[count];
        int validCount = 0;
        
        // 提取有效的音频数据
        for (int i = 0; i < count; i++)
        {
            var input = audioInputs[i];
            if (input.Audio == null) continue;
            
            // Frames become seconds at 0.125 s each, so frame 12 starts at 1.5 s. Entries with no
            // clip are dropped and later ones shift down, so only the first validCount slots are
            // filled.
            timestamps[validCount] = input.Frame * FrameDuration;
            audioClips[validCount] = input.Audio;
            validCount++;
        }
        
        if (validCount == 0) yield break;
        
        // 如果只有一个音频，直接播放
        if (validCount == 1)
        {
            // A single clip plays at once whatever its frame; one clip at frame 16 sounds
            // immediately rather than after 2 s.
            if (!_effectMuted && CanPlayBattleTeamAudio(battleTeam))
            {
                PlayEffect(audioClips[0], volume);
            }
            yield break;
        }
        
        // 按时间戳排序
        // 检查是否需要排序
        bool needSort = false;
        // Input that is already ascending, the usual case, skips the sort.
        for (int i = 1; i < validCount; i++)
        {
            if (timestamps[i] < timestamps[i - 1])
            {
                needSort = true;
                break;
            }
        }
        
        if (needSort)
        {
            // 插入排序（原地排序，数据量小，更简单高效）
            for (int i = 1; i < validCount; i++)
            {
                float tempTime = timestamps[i];
                AudioClip tempClip = audioClips[i];
                int j = i - 1;

                // Strict > keeps equal timestamps in input order, so clips on the same frame play
                // in the order given; times [1.0, 0.5, 0.5] become [0.5, 0.5, 1.0] with the two
                // 0.5 clips still in order.
                while (j >= 0 && timestamps[j] > tempTime)
                {
                    timestamps[j + 1] = timestamps[j];
                    audioClips[j + 1] = audioClips[j];
                    j--;
                }
                timestamps[j + 1] = tempTime;
                audioClips[j + 1] = tempClip;
            }
        }
        
        // 按顺序播放音频 - 基于真实时间
        float playedTime = 0f;
        int index = 0;
        
        while (index < validCount)
        {
            // Waits are measured from the last played timestamp, so clips sharing a timestamp get
            // waitTime 0 and play in the same frame. Example: times 0.5 and 1.25 wait 0.5 s, then
            // 0.75 s more.
            float waitTime = timestamps[index] - playedTime;
            
            if (waitTime > 0)
            {
                // 可中断的等待 - 支持暂停状态
                float elapsed = 0f;
                // Paused time is not counted: while paused the loop yields 0.05 s without adding
                // to elapsed, so the remaining wait resumes where it stopped.
                while (elapsed < waitTime)
                {
                    // 检查游戏暂停状态
                    if (key != null && _skillAudioPausedStates.TryGetValue(key, out var isPausedDuringWait) && isPausedDuringWait)
                    {
                        // 游戏暂停时完全等待，不累加时间
                        yield return new WaitForSeconds(0.05f);
                        continue;
                    }
                    
                    // 分段等待，每0.05秒检查一次暂停状态
                    float waitStep = Mathf.Min(0.05f, waitTime - elapsed);
                    // Steps are at most 0.05 s; a 0.12 s wait runs as 0.05, 0.05 and 0.02.
                    yield return new WaitForSeconds(waitStep);
                    elapsed += waitStep;
                }
                
                // Recorded only after a real wait, so the next waitTime is relative to this clip's
                // start.
                playedTime = timestamps[index];
            }
            
            // 检查游戏暂停状态 - 如果暂停，恢复后再播放
            if (key != null && _skillAudioPausedStates.TryGetValue(key, out var isGamePaused) && isGamePaused)
            {
                // 游戏暂停时不播放，等待恢复后再播放
                yield return new WaitForSeconds(0.05f);
                // After continue, waitTime for this same index is 0, so the loop keeps checking
                // the pause flag every 0.05 s and plays the clip once resumed.
                continue;
            }
            
            // 播放当前音频 - 直接使用原始对象池，不走额外队列
            if (!_effectMuted && CanPlayBattleTeamAudio(battleTeam))
            {
                // A clip that is muted or filtered out here is skipped, not delayed, and index
                // still advances.
                PlayEffect(audioClips[index], volume);
            }
            index++;
        }
        
        // 清理状态标记
        if (key != null)
        {
            // The _skillAudioCoroutines entry stays until StopSkillAudio or a new call with this
            // key replaces it.
            _skillAudioPausedStates.Remove(key);
            _skillAudioPlayStates.Remove(key);
        }
    }
    #endregion
    /// <summary>
    /// 设置主音量（运行时生效）
    /// </summary>
    public void SetMasterVolume(float volume)
    {
        // Clamped, so values outside 0..1 are stored and saved as the nearest bound.
        _masterVolume = Mathf.Clamp01(volume);
        SetMixerVolume(_masterVolumeParam, _masterVolume);

        // Saved under the key LoadVolumes reads, so the level returns on the next start.
        PlayerPrefs.SetFloat("MasterVolume", _masterVolume);
        if (Stage.inst != null)
        {
            // FairyGUI UI sounds get effect volume times master volume; 0.5 and 0.8 give 0.4.
            Stage.inst.soundVolume = _sfxVolume * _masterVolume;
        }

        if (CombatManager.Instance != null)
        {
            // Battle teams 0, 1 and 2 are visited on both sides so each listed fighter can reapply
            // its own volume.
            int[] battleTeamIndexs = new int[] { 0, 1, 2 };
            foreach (var index in battleTeamIndexs)
            {
                var lefts = CombatManager.Instance.GetTeamMembers(TeamSide.Left, true, index);
                foreach (var fighter in lefts)
                {
                    fighter.OnVolumeChange();
                }
                var rights = CombatManager.Instance.GetTeamMembers(TeamSide.Right, true, index);
                foreach (var buddy in rights)
                {
                    buddy.OnVolumeChange();
                }
            }
        }
    }

    /// <summary>
    /// 设置背景音乐音量（运行时生效）
    /// </summary>
    public void SetMusicVolume(float volume)
    {
        _musicVolume = Mathf.Clamp01(volume);
        SetMixerVolume(_musicVolumeParam, _musicVolume);

        PlayerPrefs.SetFloat("MusicVolume", _musicVolume);
    }

    /// <summary>
    /// 设置音效音量（运行时生效）
    /// </summary>
    public void SetSFXVolume(float volume)
    {
        _sfxVolume = Mathf.Clamp01(volume);
        SetMixerVolume(_sfxVolumeParam, _sfxVolume);
        // Camp effects share the effect volume, so the camp mixer parameter gets the same value.
        SetMixerVolume(_campSfxVolumeParam, _sfxVolume);

        PlayerPrefs.SetFloat("SFXVolume", _sfxVolume);
        if (Stage.inst != null)
        {
            // This uses the current _masterVolume. SetMasterVolume updates the UI sound level in
            // the same way.
            Stage.inst.soundVolume = _sfxVolume * _masterVolume;
        }

    }

    /// <summary>
    /// 获取当前主音量
    /// </summary>
    public float GetMasterVolume() => _masterVolume;

    /// <summary>
    /// 获取当前背景音乐音量
    /// </summary>
    public float GetMusicVolume() => _musicVolume;

    /// <summary>
    /// 获取当前音效音量
    /// </summary>
    public float GetSFXVolume() => _sfxVolume;

    #region 音频资源缓存管理

    /// <summary>
    /// 获取音频资源（带缓存）
    /// </summary>
    /// <param name="audioPath">音频路径</param>
    /// <returns>音频资源，如果不存在则返回null</returns>
    public static AudioClip GetAudioClip(string audioPath)
    {
        // Null or empty paths return null without touching the cache or the warning set.
        if (string.IsNullOrEmpty(audioPath)) return null;

        // 尝试从缓存获取
        if (_audioClipCache.TryGetValue(audioPath, out AudioClip cachedClip))
        {
            return cachedClip;
        }

        // 缓存未命中，加载新资源
        AudioClip clip = Resources.Load<AudioClip>(audioPath);
        // Only successful loads are cached; a missing path is not, so every later call tries
        // Resources.Load again.
        if (clip != null)
        {
            // 添加到缓存
            _audioClipCache[audioPath] = clip;
        }
        else
        {
            // HashSet.Add returns false for a path already in the set, so each missing path warns
            // once and later misses return null quietly.
            if (!_warnedMissingAudio.Add(audioPath))
            {
                return null;
            }
            Debug.LogWarning($"AudioManager: Failed to load AudioClip from path: {audioPath}");
        }

        return clip;
    }

    /// <summary>
    /// 预加载音频资源到缓存
    /// </summary>
    /// <param name="audioPath">音频路径</param>
    public static void PreloadAudio(string audioPath)
    {
        if (string.IsNullOrEmpty(audioPath)) return;
        // Cached paths are skipped, but misses are not recorded, so a missing path warns on every
        // preload, unlike GetAudioClip.
        if (_audioClipCache.ContainsKey(audioPath)) return; // 已缓存

        // 加载并缓存
        AudioClip clip = Resources.Load<AudioClip>(audioPath);
        if (clip != null)
        {
            _audioClipCache[audioPath] = clip;
        }
        else
        {
            Debug.LogWarning($"[AudioManager] Preload AudioClip not found: {audioPath}");
        }
    }

    /// <summary>
    /// 预加载技能音频序列到缓存
    /// </summary>
    public static void PreloadSkillAudios(List<SkillAudioInput> audioInputs)
    {
        if (audioInputs == null) return;

        foreach (var input in audioInputs)
        {
            // Each input supplies its own Resources path; inputs without one are skipped.
            string audioPath = input.GetAudioPath();
            if (!string.IsNullOrEmpty(audioPath))
            {
                PreloadAudio(audioPath);
            }
        }
    }

    /// <summary>
    /// 清理音频缓存
    /// </summary>
    public static void ClearAudioCache()
    {
        // Unloads every cached clip and empties the cache, so the next GetAudioClip for a path
        // loads it again; the set of warned paths is kept.
        foreach (var kvp in _audioClipCache)
        {
            if (kvp.Value != null)
            {
                // 卸载已缓存的音频资源
                Resources.UnloadAsset(kvp.Value);
            }
        }
        _audioClipCache.Clear();
    }

    /// <summary>
    /// 获取缓存统计信息
    /// </summary>
    public static int GetCacheCount() => _audioClipCache.Count;
    #endregion

    #region Mixer工具
    // 将 0..1 转为 -80..0 dB，并作用于 AudioMixer
    private void SetMixerVolume(string paramName, float volume)
    {
        if (_mixer == null) return;
        // 0 becomes 0.0001, which maps to -80 dB, the same floor MuteAllAudio uses.
        if (volume == 0) volume = 0.0001f; // 避免 log10(0)
        // 20·log10(v) turns linear gain into decibels: 1 gives 0 dB, 0.5 about -6 dB, 0.1 gives
        // -20 dB.
        var db = Mathf.Log10(volume) * 20f;
        _mixer.SetFloat(paramName, db);
    }
    #endregion

    #region 设置存读
    private async UniTask LoadVolumes()
    {
        // Missing keys fall back to the defaults of 1; stored values are used as saved, without
        // clamping.
        _masterVolume = PlayerPrefs.GetFloat("MasterVolume", _defaultMasterVolume);
        _musicVolume = PlayerPrefs.GetFloat("MusicVolume", _defaultMusicVolume);
        _sfxVolume = PlayerPrefs.GetFloat("SFXVolume", _defaultSFXVolume);

        // The mixer writes wait for a 1 ms delay; since Init does not await this method, source
        // setup and the initial music run before the saved levels reach the mixer.
        await UniTask.Delay(1);
        // 应用到 Mixer（运行时生效）
        SetMixerVolume(_masterVolumeParam, _masterVolume);
        SetMixerVolume(_musicVolumeParam, _musicVolume);
        SetMixerVolume(_sfxVolumeParam, _sfxVolume);
        SetMixerVolume(_campSfxVolumeParam, _sfxVolume);

        if (Stage.inst != null)
        {
            Stage.inst.soundVolume = _sfxVolume * _masterVolume;
        }
    }
    #endregion
}
