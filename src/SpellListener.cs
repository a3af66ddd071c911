/*
 * Forwards spell end and hit calls to the SpellEntity assigned in the Inspector, skipping them
 * when the field is null.
 */
using UnityEngine;

public class SpellListener : MonoBehaviour
{
    [SerializeField] private SpellEntity _spellEntity;

    public void OnSpellEnd()
    {
        _spellEntity?.OnSpellEnd();
    }
    public void OnSpellHit()
    {
        _spellEntity?.OnSpellHit();
    }
}
