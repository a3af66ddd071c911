/*
 * Relays animation events to a FighterEntity: each public method is an event name that animation
 * clips can call, and it passes the call to the matching entity method, though the three
 * transfigure events go to differently named targets, such as OnTransfigureBack to TransfigBack.
 */
using UnityEngine;

public class AnimatorListener : MonoBehaviour
{
    /// <summary>
    /// Set in the Inspector or through SetEntity; every forwarder dereferences it unchecked, so it
    /// must be set before the Animator fires any event.
    /// </summary>
    [SerializeField] private FighterEntity _fighterEntity;

    public void SetEntity(FighterEntity entity)
    {
        _fighterEntity = entity;
    }
    
    public void OnHitEnd()
    {
        _fighterEntity.OnHitEnd();
    }

    public void OnAttackBegin()
    {
        _fighterEntity.OnAttackBegin();
    }

    public void OnAttackHit()
    {
        _fighterEntity.OnAttackHit();
    }
    
    public void OnAttackEnd()
    {
        _fighterEntity.OnAttackEnd();
    }
    
    public void OnAbilityBegin()
    {
        _fighterEntity.OnAbilityBegin();
    }

    public void OnAbilityHit()
    {
        _fighterEntity.OnAbilityHit();
    }

    public void OnAbilityEnd()
    {
        _fighterEntity.OnAbilityEnd();
    }

    public void OnDeadEnd()
    {
        _fighterEntity.OnDeadEnd();
    }

    public void OnTransfigureStart()
    {
        _fighterEntity.OnTransfigStart();
    }

    public void OnTransfigureEnd()
    {
        _fighterEntity.OnTransfigEnd();
    }

    public void OnTransfigureBack()
    {
        _fighterEntity.TransfigBack();
    }

    public void OnSpawnEnd()
    {
        _fighterEntity.OnSpawnEnd();
    }
}
