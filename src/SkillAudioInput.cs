using System;
using UnityEngine;

/// <summary>
/// 技能音频触发点配置
/// </summary>
[Serializable]
public struct SkillAudioInput
{
    /// <summary>
    /// 音频触发帧
    /// </summary>
    public int Frame;

    /// <summary>
    /// 音频GUID
    /// </summary>
    [SerializeField]
    private string _audioGuid;

    /// <summary>
    /// 音频路径，用于获取音频资源
    /// </summary>
    [SerializeField]
    private string _audioPath;

    /// <summary>
    /// 音频 AudioClip（通过路径从AudioManager获取）
    /// </summary>
    public AudioClip Audio {
        // Resolved through AudioManager on each read with no caching; an empty path returns null
        // with no lookup.
        get {
            if (string.IsNullOrEmpty(_audioPath)) return null;
            return AudioManager.GetAudioClip(_audioPath);
        }
    }

    /// <summary>
    /// 获取音频路径
    /// </summary>
    public string GetAudioPath() => _audioPath;

    /// <summary>
    /// 获取音频GUID
    /// </summary>
    public string GetAudioGuid() => _audioGuid;

}
