/*
 * Drives a FairyGUI battle overlay that fills eight character slots with icons and animated HP/MP
 * bars. It also keeps per-attacker damage totals shown as two bar lists, runs an on-screen battle
 * timer, and floats pooled buff icons above fighters. Start caches the child widgets from the
 * panel root, and the EventManager handlers then update them. The ResetCombatUI event hides the
 * slots, clears the damage lists and restarts the timer. Buff icons move between a stack pool and
 * the panel, and UiPoolAudit checks that a component is still alive before it is reused or
 * returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using cfg.Fighter;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using FairyGUI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Quaternion = UnityEngine.Quaternion;
using Random = UnityEngine.Random;
using Transform = UnityEngine.Transform;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class TestBattleUI : MonoBehaviour
{
    /// <summary>
    /// Eight slots filled in InitComponent: indices 0–3 show the first team and 4–7 the second.
    /// </summary>
    private List<GComponent> _charComps = new();

    private GComponent _menu;
    private GList _battleRewardList;
    private GList _leftTeamIconList;
    private GList _rightTeamIconList;
    private GList _damageUIList;
    private GList _enemyDamageUIList;
    private GProgressBar _stageProgress;
    private GTextField _stageText;
    private GTextField _progressText;
    private GComponent _bossIconComp;
    private Controller _resultController;
    private Controller _statusController;
    private GTextField _timeText;

    /// <summary>
    /// Running damage total per attacker since the last ResetCombatUI; a key is added on that
    /// attacker's first hit.
    /// </summary>
    private Dictionary<FighterEntity, float> _damageRecord = new Dictionary<FighterEntity, float>();
    /// <summary>
    /// Hidden, parentless icons ready for reuse; GetBuffIcon pops from it and ReturnBuffIcon pushes
    /// back.
    /// </summary>
    private Stack<GComponent> _buffIconPool = new Stack<GComponent>();
    private int _buffIconInitialPool = 10;


    /// <summary>
    /// Seconds since the latest battle start, advanced only while the timer coroutine runs.
    /// </summary>
    private float _elapsedTime;
    private Coroutine _timerCoroutine;
    private bool _hasReward = false;

    /// <summary>
    /// Two handlers share ResetCombatUI, so one event both clears slots and damage lists and
    /// restarts the timer. OnDestroy removes each handler with the same generic argument type it
    /// was registered with here.
    /// </summary>
    void Awake()
    {
        EventManager.Instance.RegisterEvent(EventType.ResetCombatUI, ResetCharCom);
        EventManager.Instance.RegisterEvent<(List<FighterEntity> team1, List<FighterEntity> team2)>(EventType.SetCombatUI,
            SetCombatUI);
        EventManager.Instance.RegisterEvent<HitParam>(EventType.RecordDamage, RecordDamage);
        EventManager.Instance.RegisterEvent(EventType.ResetCombatUI, OnBattleStart);
        EventManager.Instance.RegisterEvent<bool>(EventType.OnBattleEnd, OnBattleEnd);
        EventManager.Instance.RegisterEvent<(FighterEntity, string)>(EventType.ShowBuffIcon, ShowBuffIcon);
        EventManager.Instance.RegisterEvent<(FighterEntity, string)>(EventType.ShowTowerBuffIcon, ShowTowerBuffIcon);
    }

    void OnDestroy()
    {
        EventManager.Instance.RemoveEvent(EventType.ResetCombatUI, ResetCharCom);
        EventManager.Instance.RemoveEvent<(List<FighterEntity> team1, List<FighterEntity> team2)>(EventType.SetCombatUI,
            SetCombatUI);
        EventManager.Instance.RemoveEvent<HitParam>(EventType.RecordDamage, RecordDamage);
        EventManager.Instance.RemoveEvent(EventType.ResetCombatUI, OnBattleStart);
        EventManager.Instance.RemoveEvent<bool>(EventType.OnBattleEnd, OnBattleEnd);
        EventManager.Instance.RemoveEvent<(FighterEntity, string)>(EventType.ShowBuffIcon, ShowBuffIcon);
        EventManager.Instance.RemoveEvent<(FighterEntity, string)>(EventType.ShowTowerBuffIcon, ShowTowerBuffIcon);
    }

    void Start()
    {
        var uiPanel = gameObject.GetComponent<UIPanel>();
        SetMenu(uiPanel.ui);
    }


    /// <summary>
    /// Must run before combat events are handled, since the handlers use the widgets that
    /// InitComponent caches from this root.
    /// </summary>
    public void SetMenu(GComponent com)
    {
        _menu = com;
        InitComponent();
    }

    private void InitComponent()
    {
        // Expects children named Comp_CharInfo0 to Comp_CharInfo7; their order here fixes the 0–3
        // / 4–7 team split used by SetCombatUI.
        for (int i = 0; i < 8; i++)
        {
            var comp = _menu.GetChild($"Comp_CharInfo{i}").asCom;
            _charComps.Add(comp);
        }

        _damageUIList = _menu.GetChild("List_Damage").asList;
        _enemyDamageUIList = _menu.GetChild("List_EnemyDamage").asList;
        _timeText = _menu.GetChild("Text_Time").asTextField;

        // Starts with every slot hidden and both damage lists empty until SetCombatUI shows the
        // slots in use.
        ResetCharCom();
    }

    private void SetCombatUI((List<FighterEntity> team1, List<FighterEntity> team2) dat)
    {
        var (team1, team2) = dat;
        // 设置己方UI
        for (int i = 0; i < team1.Count; i++)
        {
            var fighter1 = team1[i];
            var fighterComp1 = _charComps[i];
            var fighterData1 = LubanManager.Instance.GetCharacterDetail(fighter1.GetCharacterType());
            fighterComp1.GetChild("Icon").asLoader.url = UIPackage.GetItemURL("MainPackage", "Icon_" + fighterData1.Path);

            // A per-iteration copy: the for-loop variable i is shared by all iterations, so
            // closures capturing i directly would all see its final value.
            var index = i;
            fighter1.ClearBarEvent();
            fighter1.OnChangeHpEvent += value => { SetCharBarHpValue(index, value); };
            fighter1.OnChangeMpEvent += value => { SetCharBarMpValue(index, value); };

            // Initial bars use the Health / MaxHealth and Mana / MaxMana fractions, e.g. 300 of
            // 400 health gives 0.75, shown as 75; event values pass through the same scaling.
            SetBarValue(fighterComp1.GetChild("Bar_Hp").asProgress,
                fighter1.Health / fighter1.CurStat.MaxHealth);
            SetBarValue(fighterComp1.GetChild("Bar_Mp").asProgress,
                fighter1.Mana / fighter1.CurStat.MaxMana);

            fighterComp1.visible = true;
        }

        // 设置敌方UI
        for (int i = 0; i < team2.Count; i++)
        {
            var fighter2 = team2[i];
            // Second-team fighters are offset by four, so that team's fighter 0 lands in slot 4.
            var fighterComp2 = _charComps[i + 4];
            var fighterData2 = LubanManager.Instance.GetCharacterDetail(fighter2.GetCharacterType());
            fighterComp2.GetChild("Icon").asLoader.url = UIPackage.GetItemURL("MainPackage", "Icon_" + fighterData2.Path);

            var index = i + 4;
            fighter2.ClearBarEvent();
            fighter2.OnChangeHpEvent += value => { SetCharBarHpValue(index, value); };
            fighter2.OnChangeMpEvent += value => { SetCharBarMpValue(index, value); };

            SetBarValue(fighterComp2.GetChild("Bar_Hp").asProgress,
                fighter2.Health / fighter2.CurStat.MaxHealth);
            SetBarValue(fighterComp2.GetChild("Bar_Mp").asProgress,
                fighter2.Mana / fighter2.CurStat.MaxMana);

            fighterComp2.visible = true;
        }
    }

    private void SetCharBarHpValue(int index, float hpValue)
    {
        SetBarValue(_charComps[index].GetChild("Bar_Hp").asProgress, hpValue);
    }

    private void SetCharBarMpValue(int index, float mpValue)
    {
        SetBarValue(_charComps[index].GetChild("Bar_Mp").asProgress, mpValue);
    }

    void SetBarValue(GProgressBar bar, float targetValue)
    {
        // Bars run on a 0–100 scale, so a fraction of 0.42 becomes 42. A change smaller than 0.1
        // is ignored, so no tween starts when nothing would visibly move.
        var showTargetValue = targetValue * 100;
        if (Mathf.Abs((float)bar.value - showTargetValue) < 0.1f)
        {
            return;
        }

        // Animates over 0.2 seconds with an ease-out curve; SetTarget ties the tween to the bar,
        // so it can be found or killed through that object.
        DOTween.To(() => bar.value,
                x => bar.value = x,
                showTargetValue,
                0.2f)
            .SetEase(Ease.OutQuad)
            .SetTarget(bar);
    }

    private void ResetCharCom()
    {
        foreach (GComponent charComp in _charComps)
        {
            charComp.visible = false;
        }

        _damageRecord.Clear();
        _damageUIList.RemoveChildrenToPool();
        _enemyDamageUIList.RemoveChildrenToPool();
    }

    private void RecordDamage(HitParam param)
    {
        // A hit without an attacker adds nothing but still triggers a full redraw.
        if (param.Attacker != null)
        {
            if (!_damageRecord.ContainsKey(param.Attacker))
            {
                _damageRecord[param.Attacker] = 0;
            }

            _damageRecord[param.Attacker] += param.DamageBreakdown.TotalDamage;
        }

        RefreshDamageUI();
    }

    private void RefreshDamageUI()
    {
        // Both lists are cleared and rebuilt from the whole record on every hit, so the cost grows
        // with the number of attackers.
        _damageUIList.RemoveChildrenToPool();
        _enemyDamageUIList.RemoveChildrenToPool();

        foreach (var (fighter, dmg) in _damageRecord)
        {
            if (fighter == null)
            {
                continue;
            }

            // Every fighter whose team is not TeamSide.Left goes into the enemy list.
            if (fighter.Team == TeamSide.Left)
            {
                if (fighter)
                {
                    var item = _damageUIList.AddItemFromPool().asCom;
                    item.GetChild("Text").asTextField.text = fighter.name + ": " + dmg.ToString("F2");
                    // Bar width is one unit per five damage, e.g. 250 total damage gives width 50,
                    // and the text shows 250.00.
                    item.GetChild("Bar").asGraph.width = dmg / 5;
                }
            }
            else
            {
                var item = _enemyDamageUIList.AddItemFromPool().asCom;
                item.GetChild("Text").asTextField.text = fighter.name + ": " + dmg.ToString("F2");
                item.GetChild("Bar").asGraph.width = dmg / 5;
            }
        }
    }

    #region Timer

    private void OnBattleStart()
    {
        _elapsedTime = 0;
        UpdateTimeText();

        // Stops any earlier timer, so repeated resets never leave two coroutines adding to the
        // same elapsed time.
        if (_timerCoroutine != null)
        {
            StopCoroutine(_timerCoroutine);
        }

        _timerCoroutine = StartCoroutine(TimerCoroutine());
    }

    private void OnBattleEnd(bool isWin)
    {
        if (_timerCoroutine != null)
        {
            StopCoroutine(_timerCoroutine);
            _timerCoroutine = null;
        }

        // Refreshes once more, so the label shows the elapsed time at which the timer stopped.
        UpdateTimeText();
    }

    private IEnumerator TimerCoroutine()
    {
        while (true)
        {
            _elapsedTime += Time.deltaTime;
            UpdateTimeText();
            yield return new WaitForEndOfFrame();
        }
    }

    private void UpdateTimeText()
    {
        if (_timeText == null) return;

        // Splits whole seconds from the fractional milliseconds, e.g. 3.25 s becomes 3 and 250 and
        // is shown as 03:250.
        int seconds = Mathf.FloorToInt(_elapsedTime);
        int milliseconds = Mathf.FloorToInt((_elapsedTime - seconds) * 1000);
        _timeText.text = $"{seconds:D2}:{milliseconds:D2}";
    }

    #endregion

    #region Buff

    private void ShowBuffIcon((FighterEntity target, string icon) tuple)
    {
        var (target, icon) = tuple;
        var iconComp = GetBuffIcon();
        iconComp.GetChild("Loader").asLoader.url = UIPackage.GetItemURL("MainPackage", icon);
        _menu.AddChild(iconComp);
        iconComp.GetTransition("Show")?.Play();

        // 更新图标位置，使其跟随角色
        UpdateBuffIconPosition(iconComp, target, 2f);
    }

    private void ShowTowerBuffIcon((FighterEntity target, string icon) tuple)
    {
        var (target, icon) = tuple;
        var iconComp = GetBuffIcon();
        iconComp.GetChild("Loader").asLoader.url = UIPackage.GetItemURL("MainPackage", icon);
        _menu.AddChild(iconComp);
        iconComp.GetTransition("Show")?.Play();

        // 更新图标位置，使其跟随角色
        UpdateBuffIconPosition(iconComp, target, 2f).Forget();
    }
    
    /// <summary>
    /// Keeps the icon above the target for duration seconds of game time, updating once per frame.
    /// The finally block returns the icon to the pool on every exit, including a dead icon, a
    /// missing target or camera, or an exception.
    /// </summary>
    private async UniTask UpdateBuffIconPosition(GComponent iconComp, FighterEntity target, float duration)
    {
        try
        {
            var startTime = Time.time;
            while (Time.time - startTime < duration)
            {
                // 图标组件需要检查整条引用链
                if (!UiPoolAudit.IsAlive(iconComp))
                {
                    UiPoolAudit.ReportDiscard(iconComp, "testBattleBuffIcon");
                    return;
                }

                if (target == null) break;
                var worldPos = target.GetModelTran().position;
                if (Camera.main == null) break;

                var screenPos = Camera.main.WorldToScreenPoint(worldPos);
                // Unity screen coordinates start at the bottom-left while FairyGUI global
                // coordinates start at the top-left, so y is flipped before converting into GRoot
                // local space.
                screenPos.y = Screen.height - screenPos.y;
                var localPoint = GRoot.inst.GlobalToLocal(screenPos);
                // Places the icon 55 units above the projected point.
                iconComp.SetXY(localPoint.x, localPoint.y - 55);

                await UniTask.Yield();
            }
        }
        catch (Exception ex)
        {
            // 守卫：异步状态机恢复时，挂载点可能已 dispose。
            Debug.LogWarning($"[TestBattleUI] UpdateBuffIconPosition aborted: " +
                             $"{ex.GetType().Name}: {ex.Message}");
        }
        finally
        {
            ReturnBuffIcon(iconComp);
        }
    }

    /// <summary>
    /// Pops until a live component is found, discarding and reporting dead ones; an empty pool
    /// falls back to a new Comp_BuffIcon from MainPackage.
    /// </summary>
    private GComponent GetBuffIcon()
    {
        // 复用池里的实例前先做存活检查。
        while (_buffIconPool.Count > 0)
        {
            var popped = _buffIconPool.Pop();
            if (UiPoolAudit.IsAlive(popped))
            {
                popped.visible = true;
                return popped;
            }

            // 已死则继续弹，直到池空
            UiPoolAudit.ReportDiscard(popped, "testBattleBuffIcon");
        }

        return UIPackage.CreateObject("MainPackage", "Comp_BuffIcon").asCom;
    }

    private void ReturnBuffIcon(GComponent comp)
    {
        // 归还前检查：若已死，直接丢弃，防止毒化复用池。
        if (!UiPoolAudit.IsAlive(comp))
        {
            UiPoolAudit.ReportDiscard(comp, "testBattleBuffIcon");
            return;
        }

        // 清理 Transition 与 Tween，防止残留旧状态。
        comp.GetTransition("Drop")?.Stop();
        // Kills tweens whose target is this component without completing them, so a leftover
        // animation cannot move the pooled icon.
        DOTween.Kill(comp, false);
        comp.data = null;
        comp.visible = false;
        // 复位缩放
        comp.SetScale(1f, 1f);

        // Detaching before pushing keeps pooled icons out of the panel until a Show method adds
        // them again.
        comp.RemoveFromParent();
        _buffIconPool.Push(comp);
    }

    #endregion
}
