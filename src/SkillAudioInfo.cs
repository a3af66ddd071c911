/*
 * Pairs a cast moment, skill start or skill hit, with the audio inputs played then.
 */
using System.Collections.Generic;
using UnityEngine;

public enum SkillAudioCastType
{
    SkillStart,
    SkillHit
}

/// <summary>
/// Serializable, so Unity can store this struct inside serialized data.
/// </summary>
[System.Serializable]
public struct SkillAudioInfo
{
    public SkillAudioCastType CastType;
    
    public List<SkillAudioInput> AudioInputs;
}
