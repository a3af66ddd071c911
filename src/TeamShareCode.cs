/*
 * Turns three fighter teams into a compact Base64 share code and back again. Encode first gathers
 * each distinct equipment piece worn by team members into a pool keyed by uuid and writes that
 * pool. It then writes each team's skill id and members, and each member points at pool entries by
 * index. Decode reads the same layout in the same order, rebuilds the pool, and gives every
 * fighter fresh ids and its own copies of the equipment it references. Integers go through a
 * ZigZag varint and attribute values through two-decimal fixed point, and the leading version byte
 * decides which optional fields a code carries; a MonoBehaviour runs round trips on generated
 * teams from editor context menus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using cfg.Fighter;

/// <summary>
/// 队伍分享码编码/解码 (二进制 + Base64 编码)
/// </summary>
public static class TeamShareCode
{
    // 版本号
    private const byte VERSION = 4;

    private const string CHARS = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz!#$%&()*+,-./:;<=>?@[]^_`{|}~";
    // StatisticType -> 索引
    private static readonly Dictionary<StatisticType, byte> StatTypeToIndex;
    // 逆向查找数组，索引 -> StatisticType
    private static readonly StatisticType[] IndexToStatType;

    /// <summary>
    /// Builds the two-way map between StatisticType values and one-byte indices from the order
    /// Enum.GetValues returns. A stat is stored as its position rather than its underlying value,
    /// so a code decodes to whatever type sits at that position in the reader's enum.
    /// </summary>
    static TeamShareCode()
    {
        var enumValues = Enum.GetValues(typeof(StatisticType));
        var arr = enumValues.Cast<StatisticType>().ToArray();
        int count = arr.Length;

        StatTypeToIndex = new Dictionary<StatisticType, byte>(count);
        IndexToStatType = new StatisticType[count];

        for (int i = 0; i < count; i++)
        {
            StatTypeToIndex[arr[i]] = (byte)i;
            IndexToStatType[i] = arr[i];
        }
    }

    /// <summary>
    /// 编码队伍数据为分享码
    /// </summary>
    public static string Encode(List<FighterTeam> teams, List<FighterObject> allFighters)
    {
        // Fewer than three teams yields an empty string rather than an exception, because the team
        // section below always writes exactly three teams by position.
        if (teams == null || teams.Count < 3 || allFighters == null)
            return string.Empty;

        try
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(ms))
            {
                // 1. 写入版本号
                writer.Write(VERSION);

                // 2. 收集并写入装备池
                List<EquipmentObject> equipPool = new List<EquipmentObject>();
                // Maps an equipment uuid to its index in equipPool; fighters refer to equipment
                // through these indices, so a piece worn by several fighters is stored once.
                Dictionary<int, int> equipRefMap = new Dictionary<int, int>();
                CollectEquipmentPool(teams, allFighters, equipPool, equipRefMap);

                // Each pool entry is id, level, rare, passive index, legend passive index, base
                // attribute count and attributes, then extra attribute count and attributes;
                // Decode reads these fields in exactly this order.
                WriteVarint(writer, equipPool.Count);
                foreach (var equip in equipPool)
                {
                    WriteVarint(writer, equip.Id);
                    WriteVarint(writer, equip.Level);
                    WriteVarint(writer, equip.Rare);
                    WriteVarint(writer, equip.PassiveIndex);
                    WriteVarint(writer, equip.LegendPassiveIndex);
                    // A missing BaseStat or attribute list is written as a count of zero, so the
                    // reader always finds a count where it expects one.
                    var baseAttrs = equip.BaseStat?.Attributes ?? new List<EquipAttr>();
                    WriteVarint(writer, baseAttrs.Count);
                    for (int ai = 0; ai < baseAttrs.Count; ai++)
                    {
                        WriteAttr(writer, baseAttrs[ai]);
                    }
                    int extraCount = equip.BaseStat?.ExtraAttr?.Count ?? 0;
                    WriteVarint(writer, extraCount);
                    for (int ei = 0; ei < extraCount; ei++)
                    {
                        var extraAttr = equip.BaseStat.ExtraAttr[ei];
                        WriteAttr(writer, extraAttr);
                    }
                }

                // 3. 写入3个队伍
                writer.Write((byte)3);

                for (int t = 0; t < 3; t++)
                {
                    var team = teams[t];
                    WriteVarint(writer, team.PlayerSkillId);
                    int memberCount = team.TeamMembersId.Count;
                    WriteVarint(writer, memberCount);

                    for (int m = 0; m < memberCount; m++)
                    {
                        var fighterId = team.TeamMembersId[m];
                        // Linear search by id over every fighter, done once per member slot.
                        var fighter = allFighters.FirstOrDefault(f => f.id == fighterId);

                        if (fighter != null)
                        {
                            EncodeFighter(writer, fighter, equipRefMap);
                        }
                        else
                        {
                            // A member id with no matching fighter becomes the single varint 0,
                            // where EncodeFighter writes 1. Decode can then skip the slot and stay
                            // in step, and the slot is left out of the decoded team.
                            WriteVarint(writer, 0);
                        }
                    }
                }

                writer.Flush();
                return Convert.ToBase64String(ms.ToArray());
            }
        }
        catch (Exception e)
        {
            // Any exception while writing is logged and reported as an empty string, the same
            // result the invalid-input check returns.
            Debug.LogError($"TeamShareCode.Encode 失败: {e}");
            return string.Empty;
        }
    }

    /// <summary>
    /// 解码分享码为队伍数据
    /// </summary>
    public static (List<FighterTeam> teams, List<FighterObject> fighters, List<EquipmentObject> equipments, string error) Decode(string code)
    {
        if (string.IsNullOrEmpty(code))
            return (null, null, null, "分享码为空");

        try
        {
            byte[] data;
            try
            {
                // Decoding the Base64 in its own try gives a malformed string a specific message
                // instead of the generic failure at the end.
                data = Convert.FromBase64String(code);
            }
            catch (Exception e)
            {
                Debug.LogError($"[TeamShareCode] 无法解析分享码: {e.Message}");
                return (null, null, null, "分享码格式错误");
            }
            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader reader = new BinaryReader(ms))
            {
                // 1. 读取版本号
                byte version = reader.ReadByte();
                // Only newer versions are refused; any version up to the current one is accepted,
                // and the version checks below skip fields that older codes did not write.
                if (version > VERSION)
                    return (null, null, null, $"分享码版本 {version} 不被支持，请更新游戏");

                // 2. 读取装备池
                int equipCount = ReadCount(reader);
                // The capacity comes from ReadCount, so it is already bounded by the bytes left in
                // the payload.
                var equipPool = new List<EquipmentObject>(equipCount);
                for (int i = 0; i < equipCount; i++)
                {
                    int equipId = ReadVarint(reader);
                    int level = ReadVarint(reader);
                    int rare = ReadVarint(reader);
                    int passiveIndex = ReadVarint(reader);
                    int legendPassiveIndex = ReadVarint(reader);
                    var equip = new EquipmentObject(equipId, level, rare);
                    equip.PassiveIndex = passiveIndex;
                    equip.LegendPassiveIndex = legendPassiveIndex;
                    equip.BaseStat = new EquipmentStat();
                    // Base attributes exist only from version 3; for older codes the Attributes
                    // list is left as the new EquipmentStat has it.
                    if (version >= 3)
                    {
                        int baseAttrCount = ReadCount(reader);
                        equip.BaseStat.Attributes = new List<EquipAttr>(baseAttrCount);
                        for (int ai = 0; ai < baseAttrCount; ai++)
                        {
                            equip.BaseStat.Attributes.Add(ReadAttr(reader));
                        }
                    }
                    int extraAttrCount = ReadCount(reader);
                    equip.BaseStat.ExtraAttr = new List<EquipAttr>(extraAttrCount);
                    for (int ei = 0; ei < extraAttrCount; ei++)
                    {
                        equip.BaseStat.ExtraAttr.Add(ReadAttr(reader));
                    }
                    equipPool.Add(equip);
                }

                // 3. 读取队伍
                int teamCount = reader.ReadByte();
                var teams = new List<FighterTeam>();
                var fighters = new List<FighterObject>();
                var createdEquipments = new List<EquipmentObject>();

                // A team byte above three is capped at three teams, and a smaller byte yields
                // fewer teams.
                for (int t = 0; t < teamCount && t < 3; t++)
                {
                    int skillId = ReadVarint(reader);
                    int memberCount = ReadVarint(reader);
                    var memberIds = new List<string>();
                    var teamEquipments = new List<EquipmentObject>();

                    for (int m = 0; m < memberCount; m++)
                    {
                        // Checking the position before each member lets a truncated code report
                        // which team and member ran short, instead of falling through to the
                        // generic end-of-stream failure.
                        if (ms.Position >= ms.Length)
                        {
                            return (null, null, null, $"队伍 {t + 1} 角色 {m + 1} 数据不完整");
                        }

                        int hasFighter = ReadVarint(reader);
                        if (hasFighter != 0)
                        {
                            // teamEquipments collects the equipment copies made for this team's
                            // fighters; they are only added to the result once the whole team
                            // decodes.
                            var fighter = DecodeFighter(reader, equipPool, teamEquipments, version);
                            if (fighter == null)
                            {
                                return (null, null, null, $"队伍 {t + 1} 角色 {m + 1} 解码失败");
                            }
                            fighters.Add(fighter);
                            memberIds.Add(fighter.id);
                        }
                    }

                    // Decoded teams get a new random id, an Idle state and auto trigger off; only
                    // the skill id and member order come from the code.
                    var team = new FighterTeam
                    {
                        id = System.Guid.NewGuid().ToString(),
                        PlayerSkillId = skillId,
                        AutoTrigger = false,
                        State = TeamState.Idle,
                        TeamMembersId = memberIds
                    };
                    teams.Add(team);
                    // Equipment copies are returned team by team, in the order their fighters were
                    // decoded.
                    createdEquipments.AddRange(teamEquipments);
                }

                return (teams, fighters, createdEquipments, null);
            }
        }
        catch (Exception e)
        {
            // Catches end-of-stream reads, ReadCount's InvalidDataException and ReadVarint's
            // OverflowException, and returns the exception message as the error.
            return (null, null, null, $"解码失败: {e.Message}");
        }
    }

    #region Encoding helpers

    /// <summary>
    /// Visits every team and each member's weapon, armor and accessory in that fixed order, so pool
    /// indices follow first appearance: the first member's weapon is index 0 and its armor index 1.
    /// </summary>
    private static void CollectEquipmentPool(List<FighterTeam> teams, List<FighterObject> allFighters,
        List<EquipmentObject> pool, Dictionary<int, int> refMap)
    {
        var usedUuids = new HashSet<int>();

        foreach (var team in teams)
        {
            foreach (var fighterId in team.TeamMembersId)
            {
                var fighter = allFighters.FirstOrDefault(f => f.id == fighterId);
                if (fighter == null) continue;

                AddEquipToPool(fighter.Weapon, pool, refMap, usedUuids);
                AddEquipToPool(fighter.Armor, pool, refMap, usedUuids);
                AddEquipToPool(fighter.Accessory, pool, refMap, usedUuids);
            }
        }
    }

    private static void AddEquipToPool(EquipmentObject equip, List<EquipmentObject> pool,
        Dictionary<int, int> refMap, HashSet<int> usedUuids)
    {
        // Duplicates are detected by uuid alone, so two objects sharing a uuid are stored once and
        // only the first one's fields are written.
        if (equip == null || usedUuids.Contains(equip.uuid)) return;

        int idx = pool.Count;
        pool.Add(equip);
        refMap[equip.uuid] = idx;
        usedUuids.Add(equip.uuid);
    }

    /// <summary>
    /// Writes one member as presence flag 1, character type, level, packed talents, passive skill
    /// configs, an equipment flag byte, then one pool index per present slot.
    /// </summary>
    private static void EncodeFighter(BinaryWriter writer, FighterObject fighter, Dictionary<int, int> equipRefMap)
    {
        WriteVarint(writer, 1);
        WriteVarint(writer, (int)fighter.Type);
        WriteVarint(writer, fighter.Level);

        int packed = 0;
        // Six talents at 3 bits each need 18 bits, more than a ushort holds, so from version 4 they
        // are written as a varint.
        packed |= ((int)fighter.TalentStat.Strength & 0x7);
        // Each talent is masked to 3 bits, so only values 0 to 7 survive intact; for example
        // Strength 2 and Knowledge 3 pack to 2 | (3 << 3) = 26.
        packed |= ((int)fighter.TalentStat.Knowledge & 0x7) << 3;
        packed |= ((int)fighter.TalentStat.Stamina & 0x7) << 6;
        packed |= ((int)fighter.TalentStat.Agility & 0x7) << 9;
        packed |= ((int)fighter.TalentStat.Spirit & 0x7) << 12;
        packed |= ((int)fighter.TalentStat.Luck & 0x7) << 15;
        WriteVarint(writer, packed);

        WriteVarint(writer, fighter.PassiveSkillConfigs);

        // 装备引用: 低3位标记对应装备是否存在
        int packed2 = 0;
        // -1 marks a slot with no pool entry; only indices of 0 or more are written after the flag
        // byte.
        int weaponRef = -1, armorRef = -1, accessoryRef = -1;

        if (fighter.Weapon != null && equipRefMap.TryGetValue(fighter.Weapon.uuid, out int wIdx))
        {
            packed2 |= 0x01;
            weaponRef = wIdx;
        }
        if (fighter.Armor != null && equipRefMap.TryGetValue(fighter.Armor.uuid, out int aIdx))
        {
            packed2 |= 0x02;
            armorRef = aIdx;
        }
        if (fighter.Accessory != null && equipRefMap.TryGetValue(fighter.Accessory.uuid, out int acIdx))
        {
            packed2 |= 0x04;
            accessoryRef = acIdx;
        }

        // The flag byte comes first, then indices in weapon, armor, accessory order; weapon and
        // accessory alone give 0x05 followed by two varints, which DecodeFighter reads back in the
        // same order.
        writer.Write((byte)packed2);
        if (weaponRef >= 0) WriteVarint(writer, weaponRef);
        if (armorRef >= 0) WriteVarint(writer, armorRef);
        if (accessoryRef >= 0) WriteVarint(writer, accessoryRef);
    }

    /// <summary>
    /// Reads the fields EncodeFighter wrote after the presence flag, which the caller has already
    /// consumed, and builds a new fighter with a fresh GUID id.
    /// </summary>
    private static FighterObject DecodeFighter(BinaryReader reader, List<EquipmentObject> equipPool, List<EquipmentObject> createdEquipments, byte version)
    {
        int typeId = ReadVarint(reader);
        int level = ReadVarint(reader);

        FighterTalent talent = new FighterTalent();
        // Before version 4 the talents came as a fixed two-byte ushort; from version 4 they come
        // as a varint.
        int packed = version >= 4 ? ReadVarint(reader) : reader.ReadUInt16();
        talent.Strength = (TalentLevel)(packed & 0x7);
        talent.Knowledge = (TalentLevel)((packed >> 3) & 0x7);
        talent.Stamina = (TalentLevel)((packed >> 6) & 0x7);
        talent.Agility = (TalentLevel)((packed >> 9) & 0x7);
        talent.Spirit = (TalentLevel)((packed >> 12) & 0x7);
        // Codes before version 4 kept only one bit of Luck in their 16-bit field, so theirs is 0 or 1.
        talent.Luck = (TalentLevel)((packed >> 15) & 0x7);
        // Sacrifice counts are not part of the code, so decoded fighters start with all of them at
        // zero.
        talent.StrengthSacrificeCount = 0;
        talent.KnowledgeSacrificeCount = 0;
        talent.StaminaSacrificeCount = 0;
        talent.AgilitySacrificeCount = 0;
        talent.SpiritSacrificeCount = 0;
        talent.LuckSacrificeCount = 0;

        int passiveSkillConfigs = ReadVarint(reader);

        byte packed2 = reader.ReadByte();
        bool hasWeapon = (packed2 & 0x01) != 0;
        bool hasArmor = (packed2 & 0x02) != 0;
        bool hasAccessory = (packed2 & 0x04) != 0;

        int weaponRef = -1, armorRef = -1, accessoryRef = -1;
        // Each set flag bit has exactly one index following it, so these reads must keep the
        // writer's slot order to stay aligned with the stream.
        if (hasWeapon) weaponRef = ReadVarint(reader);
        if (hasArmor) armorRef = ReadVarint(reader);
        if (hasAccessory) accessoryRef = ReadVarint(reader);

        // Name, experience, team and team position are not encoded and are reset here; Health and
        // Mana are set to NaN.
        var fighter = new FighterObject
        {
            id = System.Guid.NewGuid().ToString(),
            Type = (CharacterTypes)typeId,
            Level = level,
            Name = "",
            Experience = 0,
            Team = -1,
            TeamPosition = -1,
            Health = float.NaN,
            Mana = float.NaN,
            isDead = false,
            PassiveSkillConfigs = passiveSkillConfigs,
            TalentStat = talent
        };

        RestoreEquipment(fighter, weaponRef, armorRef, accessoryRef, equipPool, createdEquipments);
        return fighter;
    }

    /// <summary>
    /// An out-of-range pool index leaves that slot empty instead of failing the decode. Each valid
    /// slot gets its own copy, so two fighters that shared one pool entry end up with separate
    /// equipment objects.
    /// </summary>
    private static void RestoreEquipment(FighterObject fighter, int weaponIdx, int armorIdx, int accessoryIdx,
        List<EquipmentObject> equipPool, List<EquipmentObject> createdEquipments)
    {
        if (weaponIdx >= 0 && weaponIdx < equipPool.Count)
        {
            var equip = CreateEquipmentCopy(equipPool[weaponIdx], fighter.id);
            fighter.SetLocalEquip(EquipPart.Weapon, equip);
            createdEquipments.Add(equip);
        }
        if (armorIdx >= 0 && armorIdx < equipPool.Count)
        {
            var equip = CreateEquipmentCopy(equipPool[armorIdx], fighter.id);
            fighter.SetLocalEquip(EquipPart.Armor, equip);
            createdEquipments.Add(equip);
        }
        if (accessoryIdx >= 0 && accessoryIdx < equipPool.Count)
        {
            var equip = CreateEquipmentCopy(equipPool[accessoryIdx], fighter.id);
            fighter.SetLocalEquip(EquipPart.Accessory, equip);
            createdEquipments.Add(equip);
        }
    }

    private static EquipmentObject CreateEquipmentCopy(EquipmentObject src, string fighterId)
    {
        var dst = new EquipmentObject(src.Id, src.Level, src.Rare);
        // A uuid taken from a new GUID's hash gives the copy an identity separate from the pool
        // entry and from other copies of it.
        dst.uuid = Guid.NewGuid().GetHashCode();
        dst.PassiveIndex = src.PassiveIndex;
        dst.LegendPassiveIndex = src.LegendPassiveIndex;
        dst.CurrentEquipFighterId = fighterId;
        // Attributes are copied element by element into new EquipAttr objects, so the copy shares
        // none of them with the pool entry; empty lists are skipped.
        if (src.BaseStat?.Attributes != null && src.BaseStat.Attributes.Count > 0)
        {
            dst.BaseStat.Attributes = new List<EquipAttr>();
            foreach (var attr in src.BaseStat.Attributes)
            {
                dst.BaseStat.Attributes.Add(new EquipAttr(attr.Type, attr.Value, attr.Rare));
            }
        }

        if (src.BaseStat?.ExtraAttr != null && src.BaseStat.ExtraAttr.Count > 0)
        {
            dst.BaseStat.ExtraAttr = new List<EquipAttr>();
            foreach (var attr in src.BaseStat.ExtraAttr)
            {
                dst.BaseStat.ExtraAttr.Add(new EquipAttr(attr.Type, attr.Value, attr.Rare));
            }
        }

        return dst;
    }

    private static void WriteAttr(BinaryWriter writer, EquipAttr attr)
    {
        // A type missing from the index map is written as index 0, which decodes to the first enum
        // value.
        byte typeIndex = StatTypeToIndex.TryGetValue(attr.Type, out var idx) ? idx : (byte)0;
        WriteVarint(writer, typeIndex);
        WriteFixedPoint(writer, attr.Value);
        WriteVarint(writer, attr.Rare);
    }

    private static EquipAttr ReadAttr(BinaryReader reader)
    {
        // The varint is cast to a byte, and any index past the enum's size decodes as
        // StatisticType.Critical.
        byte typeIndex = (byte)ReadVarint(reader);
        float value = ReadFixedPoint(reader);
        int rare = ReadVarint(reader);
        return new EquipAttr(typeIndex < IndexToStatType.Length ? IndexToStatType[typeIndex] : StatisticType.Critical, value, rare);
    }

    #endregion

    #region Varint 编码 (ZigZag + LEB128)

    private static void WriteVarint(BinaryWriter writer, int value)
    {
        // ZigZag moves the sign into the low bit, so small magnitudes stay small: 3 becomes 6, -1
        // becomes 1 and -2 becomes 3.
        uint v = (uint)((value << 1) ^ (value >> 31));
        // Emits 7 bits per byte, low bits first, with the high bit set while more follow; 600
        // becomes 0xD8 then 0x04, and 0 to 127 after ZigZag fit in one byte.
        while (v >= 0x80)
        {
            writer.Write((byte)((v & 0x7F) | 0x80));
            v >>= 7;
        }
        writer.Write((byte)v);
    }

    private static int ReadVarint(BinaryReader reader)
    {
        int result = 0;
        int shift = 0;
        // At most five bytes are read, at shifts 0 to 28; a continuation bit still set on the
        // fifth byte throws OverflowException.
        while (shift < 32)
        {
            byte b = reader.ReadByte();
            result |= (b & 0x7F) << shift;
            if ((b & 0x80) == 0)
                return (result >> 1) ^ -(result & 1);
            shift += 7;
        }

        throw new OverflowException("Varint 超出范围");
    }

    // 读取元素数量: 每个元素至少占 1 字节，数量不能超过剩余数据长度
    private static int ReadCount(BinaryReader reader)
    {
        int count = ReadVarint(reader);
        long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
        // A negative count can come from ZigZag decoding of arbitrary bytes, so both ends of the
        // range are checked.
        if (count < 0 || count > remaining)
            throw new InvalidDataException("数量超出数据长度");
        return count;
    }

    private static void WriteFixedPoint(BinaryWriter writer, float value)
    {
        // Keeps two decimal places: 1.5 becomes 150 and reads back as 1.5, while 0.123 becomes 12
        // and reads back as 0.12.
        int scaled = (int)Math.Round(value * 100);
        WriteVarint(writer, scaled);
    }

    private static float ReadFixedPoint(BinaryReader reader)
    {
        return ReadVarint(reader) / 100.0f;
    }

    #endregion
}

/// <summary>
/// 队伍分享码测试组件 - 挂载到场景GameObject上运行
/// </summary>
public class TeamShareCodeTester : MonoBehaviour
{
    /// <summary>
    /// Each team's Levels array is indexed with the positions of its Types array, so it must be at
    /// least as long.
    /// </summary>
    [Header("测试数据 - 队伍1")]
    [SerializeField] private int[] team1Types = { 1001, 1002, 1003, 1004 };
    [SerializeField] private int[] team1Levels = { 5, 10, 15, 20 };

    [Header("测试数据 - 队伍2")]
    [SerializeField] private int[] team2Types = { 2001, 2002, 2003, 2004 };
    [SerializeField] private int[] team2Levels = { 8, 12, 18, 25 };

    [Header("测试数据 - 队伍3")]
    [SerializeField] private int[] team3Types = { 3001, 3002, 3003, 3004 };
    [SerializeField] private int[] team3Levels = { 3, 7, 11, 16 };

    [Header("队伍技能")]
    [SerializeField] private int skillId1 = 1;
    [SerializeField] private int skillId2 = 2;
    [SerializeField] private int skillId3 = 3;

    [ContextMenu("Run Test")]
    public void RunTest()
    {
        // Round trip over three four-member teams; the check at the end compares only team count,
        // per-team skill id and total fighter count, not member fields or equipment.
        Debug.Log("=== 队伍分享码系统 V2 测试 ===\n");

        var teams = CreateTestTeams();
        var allFighters = CreateTestFighters();

        var code = TeamShareCode.Encode(teams, allFighters);

        Debug.Log("原始数据:");
        for (int i = 0; i < teams.Count; i++)
        {
            Debug.Log($"  队伍{i + 1}: SkillId={teams[i].PlayerSkillId}");
            // Members are found by scanning all fighters for ids in the team, so they print in
            // fighter-list order rather than team order.
            for (int j = 0; j < allFighters.Count; j++)
            {
                if (teams[i].TeamMembersId.Contains(allFighters[j].id))
                {
                    var f = allFighters[j];
                    Debug.Log($"    [{f.Type}] Lv.{f.Level} W={f.WeaponUuid} A={f.ArmorUuid} Ac={f.AccessoryUuid}");
                }
            }
        }

        Debug.Log($"\n生成的分享码:\n{code}\n");
        Debug.Log($"分享码长度: {code.Length} 字符\n");

        var (decodedTeams, decodedFighters, _, error) = TeamShareCode.Decode(code);

        if (error != null)
        {
            Debug.LogError($"解码失败: {error}");
            return;
        }

        Debug.Log("解码数据:");
        for (int i = 0; i < decodedTeams.Count; i++)
        {
            Debug.Log($"  队伍{i + 1}: SkillId={decodedTeams[i].PlayerSkillId}");
            for (int j = 0; j < decodedFighters.Count; j++)
            {
                // Decoded fighters carry fresh GUID ids, so they can only be matched against the
                // decoded teams, never against the originals.
                if (decodedTeams[i].TeamMembersId.Contains(decodedFighters[j].id))
                {
                    var f = decodedFighters[j];
                    Debug.Log($"    [{f.Type}] Lv.{f.Level} W={f.WeaponUuid} A={f.ArmorUuid} Ac={f.AccessoryUuid}");
                    if (f.Weapon != null)
                    {
                        Debug.Log($"      武器词条数: {f.Weapon.BaseStat?.Attributes?.Count ?? 0} 基础 + {f.Weapon.BaseStat?.ExtraAttr?.Count ?? 0} 额外");
                    }
                }
            }
        }

        Debug.Log("\n=== 数据验证 ===");
        bool success = true;
        string reason = "";

        if (decodedTeams.Count != teams.Count)
        {
            success = false;
            reason = $"队伍数量不一致: {decodedTeams.Count} vs {teams.Count}";
        }

        // The loop stops at the first skill id mismatch; a later fighter-count mismatch replaces
        // the reason text.
        for (int i = 0; i < teams.Count && success; i++)
        {
            if (decodedTeams[i].PlayerSkillId != teams[i].PlayerSkillId)
            {
                success = false;
                reason = $"队伍{i + 1}技能ID不一致";
            }
        }

        // The counts match only when every member id resolved to a fighter, since unresolved slots
        // are dropped on decode.
        if (decodedFighters.Count != allFighters.Count)
        {
            success = false;
            reason = $"角色数量不一致: {decodedFighters.Count} vs {allFighters.Count}";
        }

        Debug.Log(success ? "✓ 编码/解码数据验证通过!" : $"✗ 验证失败: {reason}");
    }

    /// <summary>
    /// Member ids follow the f{team}_{index} pattern that CreateTestFighters uses, which is how
    /// Encode finds each fighter.
    /// </summary>
    private List<FighterTeam> CreateTestTeams()
    {
        var teams = new List<FighterTeam>();

        var team1 = new FighterTeam
        {
            id = "team1",
            PlayerSkillId = skillId1,
            TeamMembersId = new List<string>()
        };
        for (int i = 0; i < team1Types.Length; i++)
            team1.TeamMembersId.Add($"f1_{i}");
        teams.Add(team1);

        var team2 = new FighterTeam
        {
            id = "team2",
            PlayerSkillId = skillId2,
            TeamMembersId = new List<string>()
        };
        for (int i = 0; i < team2Types.Length; i++)
            team2.TeamMembersId.Add($"f2_{i}");
        teams.Add(team2);

        var team3 = new FighterTeam
        {
            id = "team3",
            PlayerSkillId = skillId3,
            TeamMembersId = new List<string>()
        };
        for (int i = 0; i < team3Types.Length; i++)
            team3.TeamMembersId.Add($"f3_{i}");
        teams.Add(team3);

        return teams;
    }

    private List<FighterObject> CreateTestFighters()
    {
        var fighters = new List<FighterObject>();

        for (int i = 0; i < team1Types.Length; i++)
            fighters.Add(CreateFighter($"f1_{i}", team1Types[i], team1Levels[i]));

        for (int i = 0; i < team2Types.Length; i++)
            fighters.Add(CreateFighter($"f2_{i}", team2Types[i], team2Levels[i]));

        for (int i = 0; i < team3Types.Length; i++)
            fighters.Add(CreateFighter($"f3_{i}", team3Types[i], team3Levels[i]));

        return fighters;
    }

    private FighterObject CreateFighter(string id, int typeId, int level)
    {
        // PassiveSkillConfigs is the type id modulo 100, so type 1001 gets 1.
        var fighter = new FighterObject
        {
            id = id,
            Type = (CharacterTypes)typeId,
            Level = level,
            PassiveSkillConfigs = typeId % 100
        };

        // Each talent is level plus an offset modulo 7, so it stays 0 to 6 and fits the 3-bit
        // packing; level 5 gives Strength 5, Knowledge 6, Stamina 0, Agility 1, Spirit 2 and Luck
        // 3.
        fighter.TalentStat = new FighterTalent
        {
            Strength = (TalentLevel)(level % 7),
            Knowledge = (TalentLevel)((level + 1) % 7),
            Stamina = (TalentLevel)((level + 2) % 7),
            Agility = (TalentLevel)((level + 3) % 7),
            Spirit = (TalentLevel)((level + 4) % 7),
            Luck = (TalentLevel)((level + 5) % 7)
        };

        // Equipment ids are typeId * 10 plus the slot number; type 1001 gets 10011, 10012 and
        // 10013 with rare 3, 2 and 4.
        fighter.SetLocalEquip(EquipPart.Weapon, new EquipmentObject(typeId * 10 + 1, level, 3));
        fighter.SetLocalEquip(EquipPart.Armor, new EquipmentObject(typeId * 10 + 2, level, 2));
        fighter.SetLocalEquip(EquipPart.Accessory, new EquipmentObject(typeId * 10 + 3, level, 4));

        return fighter;
    }

    [ContextMenu("Test Encode Only")]
    public void TestEncodeOnly()
    {
        var teams = CreateTestTeams();
        var allFighters = CreateTestFighters();

        var code = TeamShareCode.Encode(teams, allFighters);
        Debug.Log($"分享码长度: {code.Length} 字符");
        Debug.Log($"分享码: {code}");
        // Putting the code on the system clipboard lets Test Decode From Clipboard read it back.
        UnityEngine.GUIUtility.systemCopyBuffer = code;
        Debug.Log("已复制到剪贴板!");
    }

    [ContextMenu("Test Decode From Clipboard")]
    public void TestDecodeFromClipboard()
    {
        // Decodes whatever the clipboard holds, so a code copied from elsewhere can be checked
        // here as well.
        var code = UnityEngine.GUIUtility.systemCopyBuffer;
        if (string.IsNullOrEmpty(code))
        {
            Debug.LogWarning("剪贴板为空");
            return;
        }

        Debug.Log($"开始解码，长度: {code.Length} 字符");
        var (teams, fighters, equipments, error) = TeamShareCode.Decode(code);

        if (error != null)
        {
            Debug.LogError($"解码失败: {error}");
        }
        else
        {
            Debug.Log($"解码成功!");
            Debug.Log($"  队伍数: {teams?.Count ?? 0}");
            Debug.Log($"  角色数: {fighters?.Count ?? 0}");
            Debug.Log($"  装备数: {equipments?.Count ?? 0}");
        }
    }
}
