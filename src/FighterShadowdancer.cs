/*
 * Fighter that lifts its sprite and shadow to the Lane4 sorting layer while its ability runs, then
 * returns both to the layer named from _sortingLayer.
 */
using UnityEngine;

public class FighterShadowdancer : FighterEntity
{
    public override void OnAbilityBegin()
    {
        base.OnAbilityBegin();
        //瞬移期间，灌木变成最高层级----最上层
        SetLayerHighest();
    }

    public override void OnAbilityEnd()
    {
        base.OnAbilityEnd();
        //大招结束灌木回到原本层级
        SetBackLayer();
    }

    private void SetLayerHighest()
    {
        _rend.sortingLayerName = "Lane4";
        _shadowRend.sortingLayerName = "Lane" + 4.ToString();
    }

    private void SetBackLayer()
    {
        // For example, _sortingLayer 2 gives Lane2.
        _rend.sortingLayerName = "Lane" + _sortingLayer.ToString();
        _shadowRend.sortingLayerName = "Lane" + _sortingLayer.ToString();
    }
}
