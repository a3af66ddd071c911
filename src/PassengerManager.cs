/*
 * Spawns pooled fighter models as walk-by passengers on a horizontal street, sends each one along
 * a route of building stops, and returns it to the pool at the end. A looping spawn coroutine
 * calls SpawnPassenger at random intervals. Each passenger gets a route coroutine that runs one
 * move coroutine per leg through StartPassengerMove and triggers shop, tavern and blacksmith sales
 * and tavern recruit attempts. Per-passenger state lives in the active list and four dictionaries
 * keyed by FighterEntity, which ReturnFighterToPool clears. The battle-tab event reaches
 * SetIsShow, which hides or shows every passenger and its dust effect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using cfg.Building;
using cfg.Camp;
using cfg.Fighter;
using cfg.Item;
using Cysharp.Threading.Tasks;
using EasyCharacterMovement;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

//乘客管理器 - 负责生成和管理路人乘客，模拟客栈中的动态人群
public class PassengerManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake by the first instance. Every static helper here, such as
    /// ActivePassengerCount, reads passenger state through it.
    /// </summary>
    public static PassengerManager Instance { get; private set; }

    /// <summary>
    /// The first instance to wake becomes the singleton. Any later copy destroys its whole
    /// GameObject, not just this component.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this; // 设置单例实例
        }
        else
        {
            Destroy(gameObject); // 如果已经存在实例，则销毁自己
        }
    }
    #region 属性和配置

    /// <summary>
    /// 当前活跃的乘客数量
    /// </summary>
    public static int ActivePassengerCount => Instance != null ? Instance._activePassengers.Count : 0;

    /// <summary>
    /// 乘客生成点位置
    /// </summary>
    private readonly List<Vector3> _spawnPoints = new()
    {
        new Vector3(14f, -0.16f, 0f), //左边生成
        new Vector3(-14f, -0.16f, 0f) //右边生成
    };

    /// <summary>
    /// 路线目标点位置配置
    /// </summary>
    private readonly float _shopPoint = 7f;
    /// <summary>
    /// X positions of the building stops on the same street as the spawn points at x = ±14.
    /// Passengers stop 0.3 to 0.8 units to either side of these, and then turn to face the exact
    /// point.
    /// </summary>
    private readonly float _tavernPoint = -3f;
    private readonly float _blackSmith = -7f;

    /// <summary>
    /// 客栈宾客速度倍率
    /// </summary>
    private float _tavernRecruitSpeedMultiplier = 3f;

    /// <summary>
    /// 生成间隔时间配置
    /// </summary>
    private float _baseSpawnIntervalX = 15f; // 基础生成间隔时间(秒)
    /// <summary>
    /// With 15 and 5, the spawn loop waits either exactly 10 or exactly 20 seconds. It picks one of
    /// the two bounds, not a value between them.
    /// </summary>
    private float _spawnIntervalVarianceY = 5f; // 生成间隔时间的随机浮动范围(秒)

    #endregion

    #region 私有状态数据

    /// <summary>
    /// 当前活跃的乘客列表
    /// </summary>
    private List<FighterEntity> _activePassengers = new();

    /// <summary>
    /// 乘客路线协程字典 - 用于管理每个乘客的移动路线协程
    /// </summary>
    private readonly Dictionary<FighterEntity, Coroutine> _passengerCoroutines = new();

    /// <summary>
    /// 乘客移动协程字典 - 用于管理每个乘客的位移动画
    /// </summary>
    private readonly Dictionary<FighterEntity, Coroutine> _passengerMoveCoroutines = new();

    /// <summary>
    /// 乘客Y轴基准位置字典 - 用于记录每个乘客移动时的Y轴值
    /// </summary>
    private readonly Dictionary<FighterEntity, float> _passengerBaseY = new();

    /// <summary>
    /// 乘客运行中状态与特效缓存 - 用于移动时显示尘土特效
    /// </summary>
    private readonly Dictionary<FighterEntity, PassengerRuntimeData> _passengerRuntimeData = new();

    /// <summary>
    /// 主协程引用，管理所有乘客生成的协程
    /// </summary>
    private Coroutine _mainCoroutine;

    /// <summary>
    /// 是否正在战斗中，用于控制乘客在战斗时的移动状态
    /// </summary>
    private bool _inBattle;

    #endregion

    #region 生命周期和初始化

    /// <summary>
    /// Registers SetIsShow for the battle-tab event. OnDisable removes the same handler, which
    /// keeps registrations balanced across enable and disable cycles.
    /// </summary>
    private void OnEnable()
    {
        EventManager.Instance.RegisterEvent<bool>(EventType.SetIsOnBattleTab, SetIsShow);
    }

    private void OnDisable()
    {
        EventManager.Instance.RemoveEvent<bool>(EventType.SetIsOnBattleTab, SetIsShow);
    }

    /// <summary>
    /// 开始乘客生成系统
    /// </summary>
    public void StartPassengerCoroutines()
    {
        // 如果已经存在主协程，先停止它
        if (_mainCoroutine != null)
        {
            // Stops any earlier loop so that a second call does not leave two loops running and
            // double the spawn rate. Passengers already walking are left alone.
            StopCoroutine(_mainCoroutine);
        }

        // 启动乘客生成主协程
        _mainCoroutine = StartCoroutine(SpawnPassengerRoutine());
    }

    /// <summary>
    /// 停止乘客生成系统并清除所有乘客
    /// </summary>
    public void StopPassengerCoroutines()
    {
        // 如果主协程存在，停止它
        if (_mainCoroutine != null)
        {
            StopCoroutine(_mainCoroutine);
            // Cleared so that a later start does not try to stop an already finished coroutine.
            _mainCoroutine = null;
        }

        // 清除所有现有的乘客
        RemoveAllPassengers();
    }

    #endregion

    #region 乘客生成逻辑

    /// <summary>
    /// 主乘客生成协程 - 按照随机间隔持续生成乘客
    /// </summary>
    private IEnumerator SpawnPassengerRoutine()
    {
        // 预计算间隔范围，避免重复计算
        var intervalOne = _baseSpawnIntervalX - _spawnIntervalVarianceY;
        // Example: 15 - 5 = 10 and 15 + 5 = 20. Mathf.Max below only matters if the variance ever
        // exceeds the base interval.
        var intervalTwo = _baseSpawnIntervalX + _spawnIntervalVarianceY;

        // Runs until StopCoroutine is called on _mainCoroutine or the GameObject is deactivated or
        // destroyed. WaitForSeconds uses scaled time, so spawning slows or pauses along with
        // Time.timeScale.
        while (true)
        {
            // 随机选择生成间隔的两个边界值，优化随机数使用
            var intervalStartOrEnd = Random.Range(0, 2) == 1 ? intervalTwo : intervalOne;

            // 等待随机间隔时间后生成下一个乘客
            yield return new WaitForSeconds(Mathf.Max(0f, intervalStartOrEnd));

            // The first passenger appears only after the first wait, not as soon as the loop
            // starts.
            SpawnPassenger();
        }
        // ReSharper disable once IteratorNeverReturns
    }

    /// <summary>
    /// 生成单个乘客并分配路线
    /// </summary>
    private void SpawnPassenger()
    {
        // Passing None makes the overload choose a random fighter class.
        SpawnPassenger(CharacterTypes.None);
    }

    /// <summary>
    /// 直接生成前往客栈报名的乘客
    /// </summary>
    public void SpawnPassengerDirectToTavern(CharacterTypes type, bool forceJoinTavern = false)
    {
        //如果客栈等级-1  则不能生成乘客
        if (PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Tavern) < 0)
        {
            // A negative level means the tavern is not built, so no passenger of any kind is
            // spawned.
            return;
        }

        // The integer Random.Range excludes its upper bound, so this is 0 or 1. Index 0 starts at
        // x = 14 and index 1 at x = -14.
        var spawnIndex = Random.Range(0, 2);
        var spawnPos = _spawnPoints[spawnIndex];

        if(type == CharacterTypes.None)
        {
            type = RandomFighterGenerator.GenerateFighterClass();
        }
        // Takes a fighter from the pool and stamps it with the class index. The tavern endpoint
        // later reads this back to decide what to recruit.
        var fight = SelectPassengerType(type);

        // 记录乘客原始 Y 值
        _passengerBaseY[fight.GetComponent<FighterEntity>()] = spawnPos.y;

        // 获取并初始化角色
        var fighterEntity = fight.GetComponent<FighterEntity>();
        // Puts the pooled fighter into passenger mode. ReturnFighterToPool reverses the scale,
        // layers, rendering, animator mode and passenger mode set here.
        fighterEntity.ResetCharacter();
        fighterEntity.SetPassengerMode(true);

        // 设置缩放
        fight.transform.localScale = new Vector3(0.8f, 0.8f, 1);

        // 设置初始位置并配置角色
        fight.transform.position = spawnPos;
        fighterEntity.SetRendererLayer("Passenger");
        fighterEntity.SetSortingLayer("Default", 50);
        fighterEntity.SetColliderEnabled(false);
        // Unscaled animator time keeps passengers animating even when Time.timeScale is changed.
        // This matches the realtime waits in the route coroutine.
        fighterEntity.SetAnimatorScaleTime(AnimatorUpdateMode.UnscaledTime);
        fighterEntity.ResetCharModelPos();
        fighterEntity.SetIsKinematic(false);

        // 挂载跑动尘土特效，默认隐藏，移动时显示
        var runningDustFx = FxManager.Instance.PlayEffectOnModel("Other/RunningDust", fighterEntity);
        // The dust effect starts hidden. PassengerMoveWithFxCoroutine shows it only while a leg is
        // in progress, and ReturnFighterToPool hands it back to FxManager.
        if (runningDustFx != null)
        {
            runningDustFx.SetActive(false);
        }

        // Recruit passengers walk at the 3x multiplier, which StartPassengerMove reads for every
        // leg.
        _passengerRuntimeData[fighterEntity] = new PassengerRuntimeData
        {
            IsTavernRecruit = true,
            IsMoving = false,
            SpeedMultiplier = _tavernRecruitSpeedMultiplier,
            RunningDustFx = runningDustFx
        };

        // An empty waypoint list with the Tavern endpoint makes the route coroutine skip every
        // stop and walk straight to the tavern.
        var passengerRoute = new PassengerRoute
        {
            Waypoints = new List<OptionalWaypoint>(),
            EndPoint = EndPoint.Tavern,
            SpawnIndex = spawnIndex
        };

        // With no waypoints, this faces the tavern at x = -3. From spawn x = 14 that means facing
        // left.
        fighterEntity.FacePos(GetInitialTargetX(passengerRoute));

        // 启动路线协程，前往客栈报名
        var routineCoroutine = StartCoroutine(PassengerRouteCoroutine(fighterEntity, passengerRoute, forceJoinTavern));
        // Dictionary.Add throws if the key already exists. ReturnFighterToPool removes the key, so
        // a pooled entity that is reused starts out absent.
        _passengerCoroutines.Add(fighterEntity, routineCoroutine);

        _activePassengers.Add(fighterEntity);
        // A passenger spawned during a battle stays invisible until SetIsShow(false) arrives.
        fighterEntity.SetRendering(!_inBattle);

    }

    /// <summary>
    /// Ordinary passenger: same setup as the recruit path, but at normal speed, with no dust
    /// effect, with its shadow hidden, and on a randomly generated route.
    /// </summary>
    public void SpawnPassenger(CharacterTypes type)
    {

        //如果客栈等级-1  则不能生成乘客
        if (PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Tavern) < 0)
        {
            return;
        }

        if(type == CharacterTypes.None)
        {
            type = RandomFighterGenerator.GenerateFighterClass();
        }

        // 从生成点中随机选择一个起始位置
        var spawnIndex = Random.Range(0, 2);
        var spawnPos = _spawnPoints[spawnIndex];

        var fight = SelectPassengerType(type);

        // 记录乘客原始 Y 值
        _passengerBaseY[fight.GetComponent<FighterEntity>()] = spawnPos.y;

        // 拿到 FighterEntity 脚本并重置
        var fighterEntity = fight.GetComponent<FighterEntity>();
        fighterEntity.ResetCharacter();
        fighterEntity.SetPassengerMode(true);

        // 设置缩放为 0.8
        fight.transform.localScale = new Vector3(0.8f, 0.8f, 1);

        // 设置初始位置并配置角色
        fight.transform.position = spawnPos;
        fighterEntity.SetRendererLayer("Passenger");
        fighterEntity.SetSortingLayer("Default", 50);
        fighterEntity.SetColliderEnabled(false);
        fighterEntity.SetAnimatorScaleTime(AnimatorUpdateMode.UnscaledTime);
        fighterEntity.ResetCharModelPos();
        fighterEntity.SetIsKinematic(false);
        // Only this path hides the shadow. The direct-to-tavern path leaves it as the pooled
        // fighter had it.
        fighterEntity.SetShadowVisible(false);

        // RunningDustFx is null here, so move legs show no dust for ordinary passengers, and
        // SetIsShow skips them.
        _passengerRuntimeData[fighterEntity] = new PassengerRuntimeData
        {
            IsTavernRecruit = false,
            IsMoving = false,
            SpeedMultiplier = 1f,
            RunningDustFx = null
        };

        // 生成乘客路线
        var passengerRoute = GeneratePassengerRoute(type, spawnIndex);

        // Faces the first stop when the route has one, otherwise the endpoint target from
        // GetInitialTargetX.
        fighterEntity.FacePos(GetInitialTargetX(passengerRoute));

        // 启动路线协程
        var routineCoroutine = StartCoroutine(PassengerRouteCoroutine(fighterEntity, passengerRoute));
        _passengerCoroutines.Add(fighterEntity, routineCoroutine);

        // 添加到活跃乘客列表
        _activePassengers.Add(fighterEntity);
        fighterEntity.SetRendering(!_inBattle);
    }

    /// <summary>
    /// 根据角色类型选择并生成对应的乘客游戏对象
    /// </summary>
    /// <param name="type">角色类型</param>
    /// <returns>生成的乘客游戏对象</returns>
    GameObject SelectPassengerType(CharacterTypes type)
    {
        // Both spawn paths rely on this to give the pooled fighter the class index that matches
        // the requested type.
        var fight = SpawnFighterManager.Instance.GetFighter(type);
        fight.GetComponent<FighterEntity>().SetCharIndex((int)type);
        return fight;
    }

    #endregion

    #region 路线管理

    /// <summary>
    /// 为乘客生成可选路线和终点
    /// </summary>
    /// <returns>包含路线和终点的乘客路线结构</returns>
    PassengerRoute GeneratePassengerRoute(CharacterTypes charType, int spawnIndex, bool forceTavernEndPoint = false)
    {
        // forceTavernEndPoint gives the same empty-route, tavern-ending shape that
        // SpawnPassengerDirectToTavern builds by hand.
        PassengerRoute route = new();
        
        // 生成可选途经点，每个设施30%概率访问
        if (!forceTavernEndPoint)
        {
            var waypoints = new List<OptionalWaypoint>();
            // Each enum value is rolled on its own, so a route can hold zero, one or several
            // stops, each at most once.
            foreach (OptionalWaypoint waypoint in typeof(OptionalWaypoint).GetEnumValues())
            {
                // The 30% roll runs before the unlock check. A value that WaypointAvailable does
                // not recognise always fails.
                if (Random.Range(0f, 1f) < 0.3f && WaypointAvailable(waypoint))
                {
                    waypoints.Add(waypoint);
                }
            }
            // 随机打乱顺序
            route.Waypoints = waypoints.OrderBy(_ => Random.value).ToList();
            // Example: if Shop and BlackSmith both pass, the random sort key orders them either
            // way. The endpoint is then chosen independently of the stops.
            route.EndPoint = GenerateEndPoint(charType);
        }
        else
        {
            route.Waypoints = new List<OptionalWaypoint>();
            route.EndPoint = EndPoint.Tavern;
        }
        
        // Stored so that Leave routes can later pick either their own spawn x or the opposite one.
        route.SpawnIndex = spawnIndex;

        return route;
    }


    /// <summary>
    /// 为乘客随机生成终点点
    /// </summary>
    /// <param name="charType">角色类型</param>
    /// <returns>随机生成的终点点</returns>
    EndPoint GenerateEndPoint(CharacterTypes charType)
    {
        // charType is not consulted. The float Random.Range includes both ends, so about 90% of
        // passengers leave and about 10% try to join the tavern.
        if (Random.Range(0f, 1f) <= 0.9f)
        {
            // 90%转头离开
            return EndPoint.Leave;
        }
        else
        {
            // 10%宾客邀请
            return EndPoint.Tavern;
        }
    }

    /// <summary>
    /// 目标设施是否已经解锁
    /// </summary>
    bool WaypointAvailable(OptionalWaypoint type)
    {
        // Same rule as the spawn gate: a level of 0 or higher counts as built.
        return type switch
        {
            OptionalWaypoint.Tavern => PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Tavern) >= 0,
            OptionalWaypoint.BlackSmith => PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BlackSmith) >= 0,
            OptionalWaypoint.Shop => PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop) >= 0,
            _ => false
        };
    }

    /// <summary>
    /// 获取路点对应的X坐标
    /// </summary>
    float GetWaypointX(OptionalWaypoint waypoint)
    {
        // Any unrecognised value maps to x = 0.
        return waypoint switch
        {
            OptionalWaypoint.Shop => _shopPoint,
            OptionalWaypoint.Tavern => _tavernPoint,
            OptionalWaypoint.BlackSmith => _blackSmith,
            _ => 0
        };
    }

    /// <summary>
    /// 获取乘客初始面向的目标X
    /// </summary>
    float GetInitialTargetX(PassengerRoute route)
    {
        // A route with stops faces its first stop. Otherwise the endpoint decides the direction.
        if (route.Waypoints != null && route.Waypoints.Count > 0)
        {
            return GetWaypointX(route.Waypoints[0]);
        }

        // Example: spawnIndex 0 (x = 14) with a Leave endpoint faces x = -14, the far side of the
        // street.
        return route.EndPoint switch
        {
            EndPoint.Tavern => _tavernPoint,
            EndPoint.Leave => _spawnPoints[route.SpawnIndex == 0 ? 1 : 0].x,
            _ => _spawnPoints[route.SpawnIndex == 0 ? 1 : 0].x
        };
    }

    #endregion

    #region 乘客移动控制

    /// <summary>
    /// 乘客路线执行协程 - 控制单个乘客按照分配的路线移动
    /// </summary>
    /// <param name="entity">移动的角色实体</param>
    /// <param name="route">包含路线和终点的乘客路线</param>
    /// <param name="forceJoinTavern">是否强制加入客栈</param>
    private IEnumerator PassengerRouteCoroutine(FighterEntity entity, PassengerRoute route, bool forceJoinTavern = false)
    {
        // Routes from SpawnPassengerDirectToTavern have no stops and go directly to the endpoint
        // switch.
        if (route.Waypoints != null && route.Waypoints.Count > 0)
        {
            foreach (var nextType in route.Waypoints)
            {
                // Example: a magnitude of 0.5 with a negative sign puts the shop stop at 6.5. This
                // spreads out passengers who stop at the same building.
                var offset = Random.Range(0.3f, 0.8f) * (Random.value < 0.5f ? -1f : 1f);
                switch (nextType)
                {
                    case OptionalWaypoint.Shop:
                    {
                        // Yielding the returned Coroutine suspends the route until this move leg
                        // finishes.
                        yield return StartPassengerMove(entity, entity.transform.position.x, _shopPoint + offset);
                        entity.FacePos(_shopPoint);
                        yield return new WaitForSecondsRealtime(1f);
                        // A null or empty board counts as nothing to buy. The popup then reports 0
                        // gold after an extra second of pause.
                        if (ShopManager.Instance.BoardItems == null || ShopManager.Instance.BoardItems.Count == 0)
                        {
                            // 展示停顿1秒后弹窗报告购买失败
                            yield return new WaitForSecondsRealtime(1f);
                            // The popup payload is a tuple of screen position, gold amount and the
                            // building type that sent it.
                            EventManager.Instance.InvokeEvent(EventType.PassengerPopUp, 
                                (new Vector3(1480, 50, 0), 0, OptionalWaypoint.Shop));
                            yield return new WaitForSecondsRealtime(2f);
                        }
                        else
                        {
                            // The purchase result is cast to int only for the popup. How gold is
                            // credited is up to ShopManager.
                            var gold = ShopManager.Instance.PurchaseRandomBoardItem();
                            EventManager.Instance.InvokeEvent(EventType.PassengerPopUp, 
                                (new Vector3(1480, 50, 0), (int)gold, OptionalWaypoint.Shop));
                            yield return new WaitForSecondsRealtime(2f);
                        }
                        
                        break;
                    }
                    case OptionalWaypoint.Tavern:
                    {
                        // Unlike the shop stop, there is no 1-second pause before checking stock
                        // here.
                        yield return StartPassengerMove(entity, entity.transform.position.x, _tavernPoint + offset);
                        entity.FacePos(_tavernPoint);
                        // 没有可卖的酒则等待 2 秒后弹窗报告失败
                        if (!TavernManager.Instance.HasAnyActiveWineToday())
                        {
                            yield return new WaitForSecondsRealtime(2f);
                            EventManager.Instance.InvokeEvent(EventType.PassengerPopUp, 
                                (new Vector3(750, 50, 0), 0, OptionalWaypoint.Tavern));
                        }
                        else
                        {
                            // A sale that returns 0 or less shows no popup, but the passenger
                            // still waits 2 seconds.
                            var gold = TavernManager.Instance.SellDrinkToPassenger();
                            if (gold > 0)
                            {
                                EventManager.Instance.InvokeEvent(EventType.PassengerPopUp, 
                                    (new Vector3(750, 50, 0), gold, OptionalWaypoint.Tavern));
                            }
                            yield return new WaitForSecondsRealtime(2f);
                        }
                        
                        break;
                    }
                    case OptionalWaypoint.BlackSmith:
                    {
                        // This stop runs for every passenger whose route includes it, with no
                        // stock check, because PurchaseRandomForgeEquipmentByPassenger decides on
                        // its own whether a sale happens.
                        yield return StartPassengerMove(entity, entity.transform.position.x, _blackSmith + offset);
                        entity.FacePos(_blackSmith);
                        var gold = PurchaseRandomForgeEquipmentByPassenger();
                        if (gold > 0)
                        {
                            EventManager.Instance.InvokeEvent(EventType.PassengerPopUp, 
                                (new Vector3(462, 50, 0), gold, OptionalWaypoint.BlackSmith));
                        }
                        // The 4-second wait applies whether or not anything was sold.
                        yield return new WaitForSecondsRealtime(4f);
                        break;
                    }
                }
            }
        }

        switch (route.EndPoint)
        {
            case EndPoint.Leave:
                // 没有路点时走向对侧离开，否则返回生成点离开
                if (route.Waypoints.Count == 0)
                {
                    // Example: a passenger spawned at index 1 (x = -14) with no stops crosses the
                    // street to x = 14.
                    yield return StartPassengerMove(entity, entity.transform.position.x,
                        _spawnPoints[route.SpawnIndex == 0 ? 1 : 0].x);
                }
                else
                {
                    // A passenger that visited stops walks back to its own spawn x.
                    yield return StartPassengerMove(entity, entity.transform.position.x, _spawnPoints[route.SpawnIndex].x);
                }
                break;

            case EndPoint.Tavern:
            {
                // Picks a point within one unit of the tavern x, giving a target between -4 and
                // -2.
                var targetX = Random.Range(-1f, 1f);
                yield return StartPassengerMove(entity, entity.transform.position.x, _tavernPoint + targetX);
                // On success nothing else happens here, so the passenger is returned to the pool
                // where it stands at the tavern.
                if (!TavernManager.Instance.AddClassToRecruitList((CharacterTypes)entity.GetCharacterType(), forceJoinTavern))
                {
                    // 报名失败(名额已满或类型已存在)：弹窗报告，等待3秒后走向对侧离开
                    EventManager.Instance.InvokeEvent(EventType.PassengerPopUp, 
                        (new Vector3(750, 50, 0), 0, OptionalWaypoint.Tavern));
                    yield return new WaitForSecondsRealtime(3f);
                    if (route.Waypoints.Count > 0)
                    {
                        yield return StartPassengerMove(entity, entity.transform.position.x,
                            _spawnPoints[route.SpawnIndex == 0 ? 1 : 0].x);
                    }
                    else
                    {
                        yield return StartPassengerMove(entity, entity.transform.position.x,
                            _spawnPoints[route.SpawnIndex == 0 ? 1 : 0].x);
                    }
                }
                break;
            }
        }

        // Every route that reaches its end cleans up through this call, including its own
        // coroutine handle and any running move leg.
        ReturnFighterToPool(entity);
    }

    /// <summary>
    /// 启动乘客位移协程，确保同一乘客任意时刻只有一个位移动作
    /// </summary>
    private Coroutine StartPassengerMove(FighterEntity entity, float startPosX, float targetPosX)
    {
        // Stopping the previous leg first keeps at most one move coroutine per entity, so two legs
        // never drive the same transform.
        if (_passengerMoveCoroutines.TryGetValue(entity, out var existingCoroutine))
        {
            if (existingCoroutine != null)
            {
                StopCoroutine(existingCoroutine);
            }
            _passengerMoveCoroutines.Remove(entity);
        }

        float speedMultiplier = 1f;
        if (_passengerRuntimeData.TryGetValue(entity, out var runtimeData))
        {
            // A missing entry, zero, or a negative multiplier all fall back to normal speed.
            // Recruit passengers get 3.
            speedMultiplier = runtimeData.SpeedMultiplier <= 0f ? 1f : runtimeData.SpeedMultiplier;
        }

        var moveCoroutine = StartCoroutine(PassengerMoveWithFxCoroutine(entity, startPosX, targetPosX, speedMultiplier));
        // Kept so that StopPassengerMove and the next StartPassengerMove can find and stop this
        // leg.
        _passengerMoveCoroutines[entity] = moveCoroutine;
        return moveCoroutine;
    }

    private IEnumerator PassengerMoveWithFxCoroutine(FighterEntity entity, float startPosX, float targetPosX, float speedMultiplier)
    {
        GameObject runningDustFx = null;

        // IsMoving is written back into the dictionary so that SetIsShow can tell whether a
        // passenger is walking when the battle state flips.
        if (_passengerRuntimeData.TryGetValue(entity, out var runtimeData))
        {
            runtimeData.IsMoving = true;
            _passengerRuntimeData[entity] = runtimeData;
            runningDustFx = runtimeData.RunningDustFx;
        }

        // 战斗状态与特效残留不能共存，起步时如果还在战斗则不允许显示
        if (runningDustFx != null && !_inBattle)
        {
            // While in battle, the dust stays hidden at the start of a leg. SetIsShow turns it on
            // later if the battle ends mid-leg.
            runningDustFx.SetActive(true);
        }

        // The actual motion is done by the entity's own PassMoveCoroutine, which receives the
        // speed multiplier.
        yield return entity.PassMoveCoroutine(startPosX, targetPosX, speedMultiplier);

        if (_passengerRuntimeData.TryGetValue(entity, out runtimeData))
        {
            runtimeData.IsMoving = false;
            _passengerRuntimeData[entity] = runtimeData;
        }

        // Dust is hidden at the end of every completed leg, including legs of zero length.
        if (runningDustFx != null)
        {
            runningDustFx.SetActive(false);
        }
    }

    /// <summary>
    /// Stops only the current leg. The route coroutine is stopped separately in
    /// ReturnFighterToPool.
    /// </summary>
    private void StopPassengerMove(FighterEntity entity)
    {
        if (_passengerMoveCoroutines.TryGetValue(entity, out var moveCoroutine))
        {
            if (moveCoroutine != null)
            {
                StopCoroutine(moveCoroutine);
            }
            _passengerMoveCoroutines.Remove(entity);
        }
    }

    /// <summary>
    /// Sells one forge item on a passenger's behalf and returns the gold credited, or 0 when no
    /// sale happens. The item pool narrows step by step, and any empty step returns 0.
    /// </summary>
    private int PurchaseRandomForgeEquipmentByPassenger()
    {
        int bmLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BlackSmith);
        if (bmLevel < 0)
        {
            return 0;
        }

        List<EquipmentCraftDetail> allEquipmentCraftDetails = new();
        // Collects craft entries for every CraftType value into one list. Types with null or empty
        // results are skipped.
        foreach (CraftType type in System.Enum.GetValues(typeof(CraftType)))
        {
            var craftDetails = LubanManager.Instance.GetAllEquipmentCraftDetail(type);
            if (craftDetails != null && craftDetails.Count > 0)
            {
                allEquipmentCraftDetails.AddRange(craftDetails);
            }
        }

        if (allEquipmentCraftDetails.Count == 0)
        {
            return 0;
        }

        // Keeps only entries whose UnlockLevel does not exceed the current blacksmith level.
        var unlockedByLevel = allEquipmentCraftDetails
            .Where(d => d.UnlockLevel <= bmLevel)
            .ToList();
        if (unlockedByLevel.Count == 0)
        {
            return 0;
        }

        // Entries with LockRare 5 or 6 are excluded from passenger sales.
        var filteredDetails = unlockedByLevel
            .Where(d => d.LockRare != 5 && d.LockRare != 6)
            .ToList();
        if (filteredDetails.Count == 0)
        {
            return 0;
        }

        // Keeps only the highest LevelRange left. Example: ranges {1, 2, 2} leave the two entries
        // with range 2, and one of them is picked at random.
        var maxLevelRange = filteredDetails.Max(d => d.LevelRange);
        var topRangeDetails = filteredDetails
            .Where(d => d.LevelRange == maxLevelRange)
            .ToList();
        if (topRangeDetails.Count == 0)
        {
            return 0;
        }

        var selectedCraftDetail = topRangeDetails[Random.Range(0, topRangeDetails.Count)];
        // The price comes from the equipment record that the craft entry's IdEq points to.
        var equipmentDetail = LubanManager.Instance.GetEquipmentDetail(selectedCraftDetail.IdEq);
        if (equipmentDetail == null)
        {
            return 0;
        }

        // The upgrade record for the current blacksmith level supplies both the rarity odds and
        // the sell bonus.
        var bmDetail = LubanManager.Instance.GetBuildingUpgradeDetail(bmLevel);
        // Rarity stays at 1 when the level has no rarity probability table.
        var equipRare = 1;
        if (bmDetail != null && bmDetail.BmRareProb != null && bmDetail.BmRareProb.Count > 0)
        {
            // Rerolls up to 10 times to avoid rarity 5. If all 10 rolls return 5, the rarity is
            // lowered to 4, so a passenger sale never has rarity 5.
            for (var i = 0; i < 10; ++i)
            {
                equipRare = EquipAttrProbCalculator.GetEquipRare(bmDetail);
                if (equipRare != 5)
                {
                    break;
                }
            }

            if (equipRare == 5)
            {
                equipRare = 4;
            }
        }

        // Rarities missing from the config, or a null config, sell at 1x.
        var rareSellMultiplier = 1f;
        if (GlobalConfig.EquipRareSellBonus != null &&
            GlobalConfig.EquipRareSellBonus.TryGetValue(equipRare, out var configMultiplier))
        {
            rareSellMultiplier = configMultiplier;
        }

        var blacksmithSellBonusMultiplier = 1f;
        if (bmDetail != null)
        {
            // The bonus is clamped to 0 to 1, so this multiplier ranges from 1 to 2.
            blacksmithSellBonusMultiplier += Mathf.Clamp01(bmDetail.BmSellBonus);
        }

        // Example: SellCost 100, rarity multiplier 1.5 and bonus 0.2 give 100 × 1.5 × 1.2 = 180
        // gold. Any result that rounds below 1 is raised to 1.
        var sellGoldValue = equipmentDetail.SellCost * rareSellMultiplier * blacksmithSellBonusMultiplier;
        var goldGain = Mathf.Max(1, Mathf.RoundToInt(sellGoldValue));
        // Gold is added here. The BlackSmith branch of the route coroutine only shows the returned
        // value in its popup.
        PlayerDataManager.Instance.AddGold(goldGain);
        // Tells the gold display to refresh after the balance changed.
        EventManager.Instance.InvokeEvent(EventType.RefreshGoldCurrency);
        return goldGain;
    }

    /// <summary>
    /// 将角色归还到对象池 - 清理乘客状态并重置角色属性
    /// </summary>
    /// <param name="entity">要归还的角色实体</param>
    private void ReturnFighterToPool(FighterEntity entity)
    {
        // 安全停止协程 - 检查是否存在并停止对应的路线协程
        if (_passengerCoroutines.TryGetValue(entity, out var coroutine))
        {
            // A stored null handle is tolerated. The key is still removed, so a later spawn can
            // Add this entity again.
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            _passengerCoroutines.Remove(entity);
        }

        // Stops a leg still in progress, so the pooled fighter is not moved after it is handed
        // back.
        StopPassengerMove(entity);

        if (_passengerRuntimeData.TryGetValue(entity, out var runtimeData))
        {
            if (runtimeData.RunningDustFx != null)
            {
                // The dust object goes back to FxManager, not destroyed, and its entry is removed
                // so a reused entity starts without it.
                FxManager.Instance.ReturnEffect(runtimeData.RunningDustFx);
            }
            _passengerRuntimeData.Remove(entity);
        }

        // 恢复原始缩放 + 重置角色状态 + 清理 Y 轴记录
        entity.transform.localScale = Vector3.one;
        // Restores the layer, sort order, visibility and animator mode that the spawn methods
        // changed, undoing any battle-time hiding as well.
        entity.SetRendererLayer("Player");
        entity.SetSortingLayer("Default", 0);
        entity.SetRendering(true);
        entity.SetAnimatorScaleTime(AnimatorUpdateMode.Normal);
        entity.SetPassengerMode(false);

        // The base-Y entry is cleared only for entities still in the active list.
        if (_activePassengers.Contains(entity))
        {
            _activePassengers.Remove(entity);
            _passengerBaseY.Remove(entity); // 清理 Y 轴字典
        }

        // Ownership passes back to SpawnFighterManager, which can hand the same object out as a
        // fighter or a new passenger.
        SpawnFighterManager.Instance.ReturnFighterToPool(entity.gameObject);
    }

    /// <summary>
    /// 移除所有当前在场景中的乘客 - 用于场景切换或系统停止时清理
    /// </summary>
    public void RemoveAllPassengers()
    {
        // 创建活跃乘客列表的副本以避免在遍历时修改集合
        var passengersToRemove = _activePassengers.ToList();

        // 将每个乘客归还到对象池
        foreach (var entity in passengersToRemove)
        {
            // Each entity is handed to ReturnFighterToPool, which stops its coroutines and clears
            // its remaining dictionary entries.
            _passengerBaseY.Remove(entity);
            ReturnFighterToPool(entity);
        }
    }

    #endregion

    #region 状态管理

    /// <summary>
    /// 根据战斗状态设置乘客是否显示
    /// </summary>
    /// <param name="inBattle">true时乘客隐藏，false时乘客显示</param>
    private void SetIsShow(bool inBattle)
    {
        // Stored so that passengers spawned later start hidden, and move legs started during
        // battle keep their dust off.
        _inBattle = inBattle;

        var passengersToUpdate = _activePassengers.ToList();
        foreach (var passenger in passengersToUpdate)
        {
            passenger.SetRendering(!inBattle);

            if (_passengerRuntimeData.TryGetValue(passenger, out var runtimeData) && runtimeData.RunningDustFx != null)
            {
                // Dust shows only when out of battle and mid-leg. A standing passenger keeps it
                // hidden when a battle ends.
                runtimeData.RunningDustFx.SetActive(!inBattle && runtimeData.IsMoving);
            }
        }
    }

    #endregion

    #region 宾客报名
    
    /// <summary>
    /// 逐个生成指定数量前往客栈报名的宾客
    /// </summary>
    public async UniTask SpawnPassengersForRecruit(int count)
    {
        // Zero or negative counts do nothing.
        if (count <= 0) return;

        // 计算剩余名额，避免无谓生成
        var remaining = Mathf.Max(0, TavernManager.Instance.GetMaxRecruitNum() - TavernManager.Instance.CurrentRecruitList.Count);
        if (remaining <= 0)
        {
            return;
        }

        // Example: a maximum of 5 with 3 already listed leaves 2, so a request for 4 spawns 2.
        // Capacity is checked only once, before the loop, and each recruit joins the list only
        // after reaching the tavern.
        var spawnCount = Mathf.Min(count, remaining);
        for (var i = 0; i < spawnCount; i++)
        {
            SpawnPassengerDirectToTavern(CharacterTypes.None, false);
            // Staggers spawns by 400 ms. The second argument is ignoreTimeScale = false, so this
            // delay follows Time.timeScale.
            await UniTask.Delay(400, false, PlayerLoopTiming.Update);
        }
    }

    /// <summary>
    ///  快速同时投递宾客
    /// </summary>
    public void SpawnBatchPassengersForRecruit(int count)
    {
        // Same capacity clamp as SpawnPassengersForRecruit, but every passenger is created in the
        // same frame with no stagger. Each one still picks a random side to start from.
        if (count <= 0) return;

        var remaining = Mathf.Max(0, TavernManager.Instance.GetMaxRecruitNum() - TavernManager.Instance.CurrentRecruitList.Count);
        if (remaining <= 0)
        {
            return;
        }

        var spawnCount = Mathf.Min(count, remaining);
        for (var i = 0; i < spawnCount; i++)
        {
            SpawnPassengerDirectToTavern(CharacterTypes.None, false);
        }
    }

    #endregion
}
