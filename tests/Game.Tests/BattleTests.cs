// Battle jobs played through the Player (map → stage → team → battle), then the combat rules they rest on,
// called on live fighters in this process (Rules).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cfg.Fighter;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>
    /// Each end-to-end test builds one command list and runs it through a new GameProcess. It then
    /// matches the printed output and reads save 0. Most lists end with StageClosedSaveAndExit, so
    /// that save holds the state the run reached.
    /// </summary>
    public class BattleTests
    {
        /// <summary>A new game, the tutorial skipped, every class added (debug menu), and team 1 of three.</summary>
        private static readonly string[] NewGameWithTeam = Commands(
            StartGame, "wait 4", SkipGuide,
            ToggleDebugMenu, DebugItem(12), ToggleDebugMenu,
            OpenStage(0),
            "click " + StageViewPath + "Btn_EditTeam",
            PutInTeam(0, 0), PutInTeam(1, 1), PutInTeam(2, 2),
            CloseBonfire, "wait 0.5");

        /// <summary>Stage 1 with team 1.</summary>
        private static readonly string[] FightStage1 = Commands(OpenStage(0), StartBattle(0), "wait 4", SkipGuide);

        /// <summary>Back from stage 1's view, saves through the option menu (Escape) and quits.</summary>
        private static readonly string[] StageClosedSaveAndExit = Commands(
            "wait 4", SkipGuide, OpenStage(0), "click " + StageViewPath + "Btn_Close", "wait 0.5",
            "key Escape", "wait 0.5", ClickSaveAndExit);

        /// <summary>
        /// The whole console output is searched for three fixed error texts. An error printed in
        /// any other wording is not caught here.
        /// </summary>
        private static void NoErrors(string output)
        {
            Assert.DoesNotContain("Exception: NullReference", output);
            Assert.DoesNotContain("has no receiver", output);
            Assert.DoesNotContain("prefab not found", output);
        }

        [Fact]
        public void Job43_OpeningTheMapAndPickingAStageShowsTheStage()
        {
            // The screen command prints the named panel's elements, one per line, and the asserts
            // match those lines: the stage title and a team list holding one item.
            var output = new GameProcess().Run(Commands(StartGame, "wait 1", OpenStage(0), "screen Panel_MainFront/StageView"));
            Assert.Contains("Text_Title GTextField \"Void Battlefield 1\"", output);
            Assert.Contains("List_OwnTeam GList items=1", output);
        }

        [Fact]
        public void Job44_FarmingAStageWinsGoldExpAndDropsAndGoesOn()
        {
            var game = new GameProcess();
            // Forty seconds lets stage 1 run until Text_Progress is dumped. StageClosedSaveAndExit
            // then writes the save that the asserts below read.
            var output = game.Run(Commands(NewGameWithTeam, FightStage1, "wait 40", "screen " + FirstBattlePath + "Text_Progress", StageClosedSaveAndExit));
            NoErrors(output);
            Assert.Contains("Text_Progress GTextField \"100%\"", output);
            var player = game.Save(0)["playerData"];
            Assert.True((double)player["GoldCurrency"] > 0);
            Assert.True((double)player["ExperienceCurrency"] > 0);
            // Stages are keyed from 1 in the save, so OpenStage(0) is stored as key "1". The value
            // 1.0 is the completion recorded after one full run.
            Assert.Equal(1.0, (double)player["MapCompleteState"]["1"]);
            Assert.True(game.Save(0)["MaterialObjects"].AsObject().Any());
            // Still farming stage 1 when saved.
            Assert.Contains(player["ActiveBattles"].AsArray(), b => (int)b["StageIndex"] == 1);
        }

        [Fact]
        public void Job44_LosingAStageShowsTheFarmFailBanner()
        {
            // One fighter against the last chapter (all chapters opened through the debug menu).
            var output = new GameProcess().Run(Commands(StartGame, "wait 4", SkipGuide,
                ToggleDebugMenu, DebugItem(12), DebugItem(9), ToggleDebugMenu, "wait 1",
                OpenStage(46), "click " + StageViewPath + "Btn_EditTeam", PutInTeam(34, 0), CloseBonfire, "wait 0.5",
                OpenStage(46), StartBattle(0),
                "wait 60", "screen Panel_MainFront/Text_FailChapter"));
            // Sixty seconds gives the lone fighter time to fall. Only the start of the banner is
            // matched, so the rest of its text may vary.
            Assert.Contains("Text_FailChapter GTextField \"Defeated at", output);
        }

        [Fact]
        public void Job45And49_BossFightWithItsDialogUnlocksTheNextMap()
        {
            var game = new GameProcess();
            // After 30 s of farming, OpenStage(0) goes back to stage 1's view. There Btn_BossStage
            // switches to the boss fight before StartBattle(0).
            var output = game.Run(Commands(NewGameWithTeam, FightStage1,
                "wait 30", OpenStage(0),
                "click " + StageViewPath + "Btn_BossStage", "wait 0.5", StartBattle(0), "wait 4",
                // The guardian speaks before the last wave; clicks advance and close the dialog.
                "screen Panel_Main/Panel_BattleBaseContainer/Panel_BattleBase1", "screen Panel_MainFront/Text_DialogHint",
                "click Panel_Main/Panel_BattleBaseContainer/Panel_BattleBase1/Comp_BattleDialog", "wait 0.2",
                "click Panel_Main/Panel_BattleBaseContainer/Panel_BattleBase1/Comp_BattleDialog", "wait 0.2",
                "click Panel_Main/Panel_BattleBaseContainer/Panel_BattleBase1/Comp_BattleDialog", "wait 0.2",
                "click Panel_Main/Panel_BattleBaseContainer/Panel_BattleBase1/Comp_BattleDialog", "wait 30",
                "click " + FirstBattlePath + "Btn_OpenChest", "wait 2", "click " + FirstBattlePath + "Comp_Reward/Btn_EndReward", "wait 3",
                OpenMap, "wait 1", "screen Panel_MainFront/Panel_Map/Comp_Container/Comp_Map/Btn_Location1",
                StageClosedSaveAndExit));
            NoErrors(output);
            Assert.Contains("Text_Main GTextField \"You dare enter my battlefield?\"", output);
            Assert.Contains("\"A battle is waiting for you.\"", Screen(output, "Panel_MainFront/Text_DialogHint"));
            Assert.Contains("Btn_Location1 GButton icon=ui://MainPackage/UI_MapIcon_1 {Unlocked=1", output);
            var player = game.Save(0)["playerData"];
            // The boss result is saved under the map beaten ("1") and the unlock under the map it
            // opens ("2").
            Assert.True((bool)player["MapBossCompleteState"]["1"]);
            Assert.True((bool)player["MapUnlockState"]["2"]);
        }

        [Fact]
        public void Job45And46_HellFightAndTheAreaAbility()
        {
            // Titles and bosses through the debug menu (three teams); area 1's hells: chapter 4 fought, 5 and 6 marked.
            var game = new GameProcess();
            // The three Btn_Selected clicks put all three teams of ThreeTeams into this fight
            // before Text_HellBattle is dumped and the battle starts.
            var output = game.Run(Commands(ThreeTeams, OpenStage(3), new[]
            {
                "click " + StageViewPath + "Btn_BossStage", "wait 0.5",
                "click " + StageViewPath + "List_OwnTeam/0/Btn_Selected", "click " + StageViewPath + "List_OwnTeam/1/Btn_Selected",
                "click " + StageViewPath + "List_OwnTeam/2/Btn_Selected", "screen " + StageViewPath + "Text_HellBattle",
                "click " + StageViewPath + "Btn_StartBattle", "wait 40",
                "click " + FirstBattlePath + "Btn_OpenChest", "wait 2", "click " + FirstBattlePath + "Comp_Reward/Btn_EndReward", "wait 3",
                ToggleDebugMenu, "set Panel_Debug/Input_Index 5", DebugItem(8), "set Panel_Debug/Input_Index 6", DebugItem(8), ToggleDebugMenu,
                OpenMap, "wait 1", "click Panel_MainFront/Panel_Map/Comp_Container/Comp_Map/Image_HellHover1", "wait 0.5",
                "screen Panel_MainFront/Window_BuffReward", "click Panel_MainFront/Window_BuffReward",
                "click Panel_MainFront/Panel_Map/Btn_Close",
            }, StageClosedSaveAndExit));
            NoErrors(output);
            Assert.Contains("Text_HellBattle GTextField \"Enter hell\"", output);
            Assert.Contains("Text_Name GTextField \"War Cry\"", output);
            var player = game.Save(0)["playerData"];
            // OpenStage(3) is saved as chapter "4", the same shift by one that makes OpenStage(0)
            // stage "1".
            Assert.True((bool)player["MapHellCompleteState"]["4"]);
            // The ability taken from Window_BuffReward, shown as "War Cry", is saved as skill id
            // 1.
            Assert.Contains(player["PlayerSkillIds"].AsArray(), id => (int)id == 1);
        }

        [Fact]
        public void Job47_TheTeamAbilityByHandAndOnAuto()
        {
            var game = new GameProcess();
            // Input_Index 4, 5 and 6 with DebugItem(8) mark area 1's hells before the hell hover
            // on the map is clicked. The ability it gives is then picked on team 1 through
            // Btn_ChooseSKill.
            var output = game.Run(Commands(
                StartGame, "wait 4", SkipGuide,
                ToggleDebugMenu, DebugItem(12), DebugItem(9),
                "set Panel_Debug/Input_Index 4", DebugItem(8), "set Panel_Debug/Input_Index 5", DebugItem(8),
                "set Panel_Debug/Input_Index 6", DebugItem(8), ToggleDebugMenu, "wait 1",
                OpenMap, "wait 1", "click Panel_MainFront/Panel_Map/Comp_Container/Comp_Map/Image_HellHover1", "wait 0.5",
                "click Panel_MainFront/Window_BuffReward", Location(0), "wait 1",
                "click " + StageViewPath + "Btn_EditTeam", PutInTeam(0, 0), CloseBonfire, "wait 0.5",
                OpenStage(0),
                "click " + StageViewPath + "List_OwnTeam/0/Btn_ChooseSKill", "wait 0.5",
                "click " + StageViewPath + "Comp_ChooseAbility/PassiveSkill/1", "wait 0.5",
                StartBattle(0), "wait 6",
                "screen " + FirstBattlePath + "Comp_PlayerSkill/Image_CD",
                "click " + FirstBattlePath + "Comp_PlayerSkill/Btn_Ability", "wait 1",
                "screen " + FirstBattlePath + "Comp_PlayerSkill/Image_CD",
                "click " + FirstBattlePath + "Comp_PlayerSkill/Btn_Auto", "wait 40",
                "screen " + FirstBattlePath + "Comp_PlayerSkill",
                StageClosedSaveAndExit));
            NoErrors(output);
            // Carriage returns are removed so "fill=0" must end its line. This way a value such as
            // 0.95 cannot satisfy the check made before the cast.
            Assert.Contains("Image_CD GImage fill=0\n", output.Replace("\r", ""));
            // This is a prefix match, so any fill printed as 0.9 followed by more digits also
            // passes, one second after the cast.
            Assert.Contains("Image_CD GImage fill=0.9", output);              // cast by hand: the cooldown runs
            Assert.Contains("Comp_PlayerSkill GComponent {Auto=Auto}", output);
            // Teams are keyed from 0 in the save, unlike stages and maps.
            var team = game.Save(0)["TeamDict"]["0"];
            Assert.Equal(1, (int)team["PlayerSkillId"]);
            Assert.True((bool)team["AutoTrigger"]);
        }

        [Fact]
        public void Job48_JumpToAFighterRetreatAndCancelFromTheMap()
        {
            var game = new GameProcess();
            var output = game.Run(Commands(NewGameWithTeam, FightStage1, new[]
            {
                "click " + FirstBattlePath + "Comp_CharInfo0/Btn_Char", "wait 1", "screen Panel_MainFront/BoneFireView",
                CloseBonfire, "wait 1",
                "click " + FirstBattlePath + "Btn_EndBattle", "wait 0.5", "click Panel_MainFront/Window_Option/Button_Confirm", "wait 2",
                OpenMap, "wait 1", "screen Panel_MainFront/Panel_Map/List_InBattle", "click Panel_MainFront/Panel_Map/Btn_Close",
            }, FightStage1, new[]
            {
                "click Panel_MainFront/n67", "wait 1", OpenMap, "wait 1",
                "screen Panel_MainFront/Panel_Map/List_InBattle",
                "click Panel_MainFront/Panel_Map/List_InBattle/0/Btn_CancelBattle", "wait 2",
                "screen Panel_MainFront/Panel_Map/List_InBattle", "click Panel_MainFront/Panel_Map/Btn_Close",
            }, StageClosedSaveAndExit));
            NoErrors(output);
            Assert.Contains("BoneFireView GComponent {Page=Character", output);
            // The output is cut at each dump of List_InBattle, and Skip(1) drops the text before
            // the first dump. lists[0], [1] and [2] are therefore the three dumps, in the order
            // the commands ran.
            var lists = output.Replace("\r", "").Split("> screen Panel_MainFront/Panel_Map/List_InBattle\n").Skip(1).ToArray();
            // Only the text up to the next '>' is searched, which is where the next echoed command
            // begins. An item printed by later commands therefore cannot count for this dump.
            Assert.DoesNotContain("Map_InBattleItem", lists[0].Split('>')[0]);   // after the retreat
            Assert.Contains("Map_InBattleItem GComponent {ShowTeam=0}", lists[1]); // fighting again
            Assert.DoesNotContain("Map_InBattleItem", lists[2].Split('>')[0]);   // after the cancel
            // Both fights ended, the first by the retreat and the second by the cancel, so none is
            // saved as active.
            Assert.Empty(game.Save(0)["playerData"]["ActiveBattles"].AsArray());
        }

        [Fact]
        public void Job42_TheLootWindowSellsAndSalvagesDropsByRarity()
        {
            var game = new GameProcess();
            // The three ticks are set while the battle runs, so drops from the next 40 s are sold
            // or salvaged by rarity. The assert below expects no equipment kept.
            var output = game.Run(Commands(NewGameWithTeam, FightStage1, new[]
            {
                "click " + FirstBattlePath + "Btn_Bag", "wait 0.5",
                "click Battle_Bag/Btn_TickSellWhite", "click Battle_Bag/Btn_TickSellBlue", "click Battle_Bag/Btn_TickSalPurple",
                "screen Battle_Bag", "wait 40", "click Battle_Bag/closeButton",
            }, StageClosedSaveAndExit));
            NoErrors(output);
            Assert.Contains("Text_Title GTextField \"Loot\"", output);
            Assert.Contains("Btn_TickSellBlue GButton selected", output);
            Assert.Contains("Btn_TickSalPurple GButton selected", output);
            Assert.Empty(game.Save(0)["EquipmentObjects"].AsArray());
            // The ticks' setting is looked for by its CombatAutoLootV2 key in PlayerPrefs.json,
            // under the game's data path.
            var prefs = File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.json"));
            Assert.Contains("CombatAutoLootV2", prefs);
        }

        /// <summary>Every stage and title through the debug menu, then three teams of two.</summary>
        private static readonly string[] ThreeTeams = Commands(
            StartGame, "wait 4", SkipGuide,
            ToggleDebugMenu, DebugItem(12), DebugItem(9), ToggleDebugMenu, "wait 1",
            OpenStage(3), "click " + StageViewPath + "Btn_EditTeam", "wait 0.5",
            PutInTeam(0, 0), PutInTeam(1, 1),
            SelectTeam(1), PutInTeam(5, 0), PutInTeam(6, 1),
            SelectTeam(2), PutInTeam(10, 0), PutInTeam(11, 1),
            CloseBonfire, "wait 0.5");

        [Fact]
        public void ThreeTeamsFightAtOnce()
        {
            var commands = new List<string>(ThreeTeams);
            for (int team = 0; team < 3; team++)
            {
                // Team t fights OpenStage(t × 3) through Btn_ShowTeam t: team 0 gets OpenStage(0),
                // team 1 gets OpenStage(3) and team 2 gets OpenStage(6). The save then keys these
                // as stages 1, 4 and 7.
                commands.AddRange(Commands(OpenStage(team * 3), "click " + StageViewPath + "Btn_ShowTeam" + team, StartBattle(team), "wait 2"));
            }
            commands.AddRange(new[] { "wait 30", "screen Panel_MainFront/Panel_Map/List_InBattle" });
            var game = new GameProcess();
            var output = game.Run(Commands(commands, StageClosedSaveAndExit));
            NoErrors(output);
            Assert.Contains("Map_InBattleItem GComponent {ShowTeam=2}", output);
            var battles = game.Save(0)["playerData"]["ActiveBattles"].AsArray().ToList();
            // Both lists are sorted before comparing, so the test holds whatever order
            // ActiveBattles is saved in.
            Assert.Equal(new[] { 0, 1, 2 }, battles.Select(b => (int)b["ShowTeamIndex"]).OrderBy(i => i));
            Assert.Equal(new[] { 1, 4, 7 }, battles.Select(b => (int)b["StageIndex"]).OrderBy(i => i));
        }

        /// <summary>The rules of combat on fighters spawned from their prefabs in a booted game (this process).</summary>
        [Collection("InProcessGame")]
        public class Rules : IClassFixture<Rules.BootedGame>
        {
            /// <summary>
            /// Boots the game once inside the test process through Player.Program. It sets up a new
            /// data folder, runs the StartGame commands with their output discarded, and then lets
            /// one second of game time pass. The InProcessGame collection keeps these tests from
            /// running in parallel with each other, since they share that one game and its
            /// managers.
            /// </summary>
            public sealed class BootedGame
            {
                /// <summary>
                /// Static, so every later fixture instance in the same process returns at once and
                /// reuses the game already booted.
                /// </summary>
                private static bool s_Booted;

                public BootedGame()
                {
                    // Booted once a process, for each class that uses it.
                    if (s_Booted) return;
                    s_Booted = true;
                    // A new empty folder named by a Guid is made each process. The environment
                    // variable is set before Boot is called.
                    var dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(dataPath);
                    Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
                    Player.Program.Boot();
                    Player.Program.Execute(StartGame, TextWriter.Null);
                    Player.Program.Wait(1f);
                }
            }

            /// <summary>
            /// Each fighter gets a new Guid id and is named after its type. Its TestStat is built
            /// from type and level with a new default FighterStat passed in.
            /// </summary>
            private static FighterObject NewFighter(CharacterTypes type, int level) => new FighterObject
            {
                id = Guid.NewGuid().ToString(), Type = type, Name = type.ToString(), Level = level,
                TestStat = new FighterStat(type, level, new FighterStat()),
            };

            /// <summary>A Warrior against a Warrior of the same level on show team 0, not yet fighting.</summary>
            private static (FighterEntity left, FighterEntity right) Spawn(int level = 50)
            {
                // Each call spawns one Warrior per side on show team 0. It then reads index 0 of
                // each side from GetTeamState(0).
                GlobalStageManager.Instance.ForceEndSelectShowTeam(0);
                SpawnFighterManager.Instance.SpawnAllFighters(new List<FighterObject> { NewFighter(CharacterTypes.Warrior, level) },
                    new List<FighterObject> { NewFighter(CharacterTypes.Warrior, level) }, 0);
                var state = CombatManager.Instance.GetTeamState(0);
                return (state.LeftFighters[0], state.RightFighters[0]);
            }

            [Fact]
            public void DamageFollowsTheEquation()
            {
                var (attacker, target) = Spawn();
                var skill = LubanManager.Instance.GetSkillDetail(1011);   // Warrior attack: 100% physical
                attacker.FullCrit = true;
                attacker.FullCritOnce = true;
                var raw = CombatEquation.CalculateSkillDamage(attacker, skill, skill.SkillParam[0], 0);

                var stat = attacker.CurStat;
                Assert.True(raw.IsCritical);
                Assert.False(attacker.FullCrit);   // a one-shot full crit is used up
                // Worked example: PhysicalAttack 100, physical damage bonus 0.2 and CriticalBonus
                // 0.5 give 100 × 1.2 × 1.5 = 180. The tolerance is relative, 1e-4 of the expected
                // value.
                float expected = stat.PhysicalAttack * (1 + stat.GetDamage(DamageType.Physics)) * (1 + stat.CriticalBonus);
                Assert.Equal(expected, raw.TotalDamage, expected * 1e-4f);

                // Defence: def / (def + level × (Alpha + Beta)) is taken off, then resistance less penetration.
                float rawTotal = raw.TotalDamage;
                var hit = CombatEquation.CalculateDamageBreakdownAfterDefence(target, attacker, raw, skill, 0);
                float def = target.CurStat.PhysicalDefense;
                // The level here comes from stat, which is the attacker's CurStat, not the
                // target's.
                float baseDefence = stat.level * (GlobalConfig.CombatEquationAlpha + GlobalConfig.CombatEquationBeta);
                // Resistance less penetration is taken from 1 and clamped to [0, 1.5]. For
                // example, resistance 0.1 against penetration 0.3 gives 1.2, a fifth more damage.
                float resist = Math.Clamp(1 - (target.CurStat.GetResistance(DamageType.Physics) - stat.GetPenetration(DamageType.Physics)), 0f, 1.5f);
                // Worked example: def 100 against a baseDefence of 100 halves the hit, 180 × (1 −
                // 100/200) = 90, before resistance. A DamageReductionBonus of 1 or more brings the
                // factor to 0.
                float afterDefence = rawTotal * (1 - def / (def + baseDefence)) * resist * Math.Max(0, 1 - target.CurStat.DamageReductionBonus);
                Assert.Equal(afterDefence, hit.TotalDamage, afterDefence * 1e-4f);
                // Strictly lower holds only while the level-50 target has some defence, resistance
                // or damage reduction.
                Assert.True(hit.TotalDamage < rawTotal);

                // The hit takes it off the target's health (whole points).
                float health = target.Health;
                target.PerformHit(new HitParam { DamageBreakdown = hit, Attacker = attacker, IsCritical = true, IgnoreKnockBack = true });
                // For example, a hit of 90.7 takes 90 off the health.
                Assert.Equal(health - (int)Math.Floor(hit.TotalDamage), target.Health);
            }

            [Fact]
            public void EvasionBlockAndDeathStopAHit()
            {
                var (attacker, target) = Spawn();
                var param = new HitParam { Attacker = attacker };
                target.ForceFullEvasion = true;
                Assert.False(target.CheckCanHit(param, attacker));       // dodged
                // ForceFullEvasion is set again alongside MustHit, so the next check shows MustHit
                // winning over a forced dodge.
                target.ForceFullEvasion = true;
                target.MustHit = true;                                   // no evasion roll from here on
                Assert.True(target.CheckCanHit(param, attacker));
                target.ForceFullEvasion = false;

                BuffManager.Instance.AddBuff(target, target, LubanManager.Instance.GetBuffDetail(207)); // Block: one hit
                Assert.False(target.CheckCanHit(param, attacker));
                Assert.True(target.CheckCanHit(param, attacker));         // the block is spent

                target.SetHp(0);
                Assert.False(target.CheckCanHit(param, attacker));       // the dead are not hit
            }

            [Fact]
            public void BuffsStackToTheirCapAndExpire()
            {
                var (owner, target) = Spawn();
                var charge = LubanManager.Instance.GetBuffDetail(102);    // Lumin Charge: stacks to 5, 8 s
                // Seven adds against the cap of 5 show that the extra stacks are dropped rather
                // than counted.
                for (int i = 0; i < 7; i++)
                {
                    BuffManager.Instance.AddBuff(target, owner, charge);
                }
                Assert.Equal(5, BuffManager.Instance.GetBuffStack(target, 102));

                BuffManager.Instance.AddBuff(target, owner, LubanManager.Instance.GetBuffDetail(6));   // stun, 1.5 s
                Assert.True(target.IsInControl);
                // Two seconds of game time passes the 1.5 s stun but stays well within the
                // charge's 8 s.
                Player.Program.Wait(2f);
                Assert.False(BuffManager.Instance.HasBuff(target, 6));
                Assert.False(target.IsInControl);
                Assert.True(BuffManager.Instance.HasBuff(target, 102));
                // This is 9 s in all since the charges were added, past their 8 s.
                Player.Program.Wait(7f);
                Assert.False(BuffManager.Instance.HasBuff(target, 102));
            }

            [Fact]
            public void ABossGainsAFifthOnEachOfItsAttacksAndDefences()
            {
                var (_, boss) = Spawn();
                var stat = boss.CurStat;
                // The values are copied to floats first, so the comparison holds whether or not
                // SetUpBossMode changes the object CurStat returns.
                float phyAttack = stat.PhysicalAttack, apAttack = stat.ApAttack, phyDefence = stat.PhysicalDefense, apDefence = stat.ApDefense;
                boss.SetUpBossMode();
                // A fifth more is a factor of 1.2, and the tolerance 1e-2 is absolute. For
                // example, an attack of 100 must become between 119.99 and 120.01.
                Assert.Equal(phyAttack * 1.2f, boss.CurStat.PhysicalAttack, 1e-2f);
                Assert.Equal(apAttack * 1.2f, boss.CurStat.ApAttack, 1e-2f);
                Assert.Equal(phyDefence * 1.2f, boss.CurStat.PhysicalDefense, 1e-2f);
                Assert.Equal(apDefence * 1.2f, boss.CurStat.ApDefense, 1e-2f);
            }

            [Fact]
            public void OverlappingBuffsEndOnTheirOwnTimers()
            {
                var (owner, target) = Spawn();
                // Two invincibilities from two owners: the shorter one ending leaves the longer one in force.
                BuffManager.Instance.AddBuff(target, owner, LubanManager.Instance.GetBuffDetail(87));    // 3 s
                BuffManager.Instance.AddBuff(target, target, LubanManager.Instance.GetBuffDetail(209));  // 1.5 s
                var charge = LubanManager.Instance.GetBuffDetail(102);    // Lumin Charge: stacks without renewing its 8 s
                BuffManager.Instance.AddBuff(target, owner, charge);
                // A knockback buff (0.5 s) gives its bonus back once when it ends.
                float knockBack = target.GetKnockBackBonus();
                BuffManager.Instance.AddBuff(target, owner, LubanManager.Instance.GetBuffDetail(35));
                // At 2 s the 1.5 s invincibility and the 0.5 s knockback buff have ended, while
                // the 3 s invincibility has not.
                Player.Program.Wait(2f);
                Assert.True(target.IsInvincible);
                Assert.Equal(knockBack, target.GetKnockBackBonus(), 1e-4f);
                BuffManager.Instance.AddBuff(target, owner, charge);
                Assert.Equal(2, BuffManager.Instance.GetBuffStack(target, 102));
                Player.Program.Wait(2f);
                // At 4 s the 3 s invincibility has ended too.
                Assert.False(target.IsInvincible);
                // At 8.5 s the first charge is 8.5 s old and the second 6.5 s old. The buff is
                // gone only if the second add did not restart its 8 s.
                Player.Program.Wait(4.5f);
                Assert.False(BuffManager.Instance.HasBuff(target, 102));
            }

            [Fact]
            public void ABattleIsWonWhenTheOtherSideFalls()
            {
                var (left, right) = Spawn();
                var state = CombatManager.Instance.GetTeamState(0);
                // The fighters do not fight until StartGame(0) starts team 0's battle.
                CombatManager.Instance.StartGame(0);
                Assert.True(state.InGame);
                right.SetHp(0);
                // One second of game time lets the battle notice the dead fighter and end.
                Player.Program.Wait(1f);
                Assert.False(state.InGame);
                Assert.Equal(TeamSide.Left, state.PendingWinner);
                Assert.Equal(State.Dead, right.Stage);
            }

            [Fact]
            public void ABattleThatRunsOutOfTimeIsLost()
            {
                var (left, right) = Spawn();
                left.IsDummy = right.IsDummy = true;   // nobody acts
                var state = CombatManager.Instance.GetTeamState(0);
                CombatManager.Instance.StartGame(0);
                // At 199 s the 200 s limit is 1 s away. The battle is still running after 0.5 s
                // and has timed out after 2 s in all.
                state.BattleElapsed = 199f;            // 200 s to a battle
                Player.Program.Wait(0.5f);
                Assert.True(state.InGame);
                Player.Program.Wait(1.5f);
                Assert.True(state.TimeoutFailTriggered);
                Assert.False(state.InGame);
                Assert.Equal(TeamSide.Right, state.PendingWinner);
                // The left side loses on time while its fighter is still alive.
                Assert.False(left.IsDead());
            }
        }
    }
}
