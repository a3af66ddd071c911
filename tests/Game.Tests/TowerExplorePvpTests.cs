// Jobs 50-52 (the tower, explore, PvP with a team share code) run through the Player (the tower through
// FullGameRunner, behind the trial flag), then the TeamShareCode rules the PvP job rests on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using cfg.Fighter;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>
    /// The tests share one pattern. Each builds a command list from NewGameWithThreeTeams plus its
    /// own steps and runs it in a fresh GameProcess. It then checks the text dumps that Screen
    /// pulls out of the output by path. Screen's optional third argument picks which dump of the
    /// same path to read, counting from zero in the order the "screen" commands ran.
    /// </summary>
    public class TowerExplorePvpTests
    {
        /// <summary>
        /// Each prefix ends in a slash so a control name can be appended directly. When the
        /// container itself is dumped, the slash is trimmed off with TrimEnd('/').
        /// </summary>
        private const string MapCore = "Panel_MainFront/Panel_Map/Comp_Container/Comp_Map/";
        private const string Tower = "Panel_MainFront/TowerView/";
        private const string Deploy = "Panel_MainFront/ExploreView/Tab_Deploy/";
        private const string Pvp = "Panel_MainFront/PvpView/";

        /// <summary>A new game, the tutorial skipped, every stage cleared and every class added (debug menu), then
        /// three teams made in the team tab: team 1 of three fighters, teams 2 and 3 of one.</summary>
        private static readonly string[] NewGameWithThreeTeams = Commands(
            StartGame, "wait 4", SkipGuide,
            ToggleDebugMenu, DebugItem(9), DebugItem(12), ToggleDebugMenu,
            OpenStage(0), "click " + StageViewPath + "Btn_EditTeam",
            PutInTeam(0, 0), PutInTeam(1, 1), PutInTeam(2, 2),
            SelectTeam(1), PutInTeam(3, 0),
            SelectTeam(2), PutInTeam(4, 0),
            CloseBonfire, "wait 0.5");

        // Half a second for the right-hand menu, then Save and exit.
        private static readonly string[] SaveAndExit = { "key Escape", "wait 0.5", ClickSaveAndExit };

        /// <summary>
        /// The demo build is started with plain Run rather than RunFullGame, so the tower must stay
        /// unreachable even though every stage is cleared.
        /// </summary>
        [Fact]
        public void Job50_InTheDemoTheMapShowsTheTowerLocked()
        {
            // The map is dumped before Btn_Tower is clicked and the whole front panel after it, so
            // one run shows both the locked map state and what the click did.
            string output = new GameProcess().Run(Commands(NewGameWithThreeTeams, new[]
            {
                OpenMap, "wait 1", "screen " + MapCore.TrimEnd('/'),
                "click " + MapCore + "Btn_Tower", "wait 1", "screen Panel_MainFront",
            }));
            // The map component reports its own state in braces, and the lock is read from there
            // rather than from a button.
            Assert.Contains("Comp_Map GComponent {Location=0, TowerUnlock=Locked}", Screen(output, MapCore.TrimEnd('/')));
            // Btn_Tower is missing from the map dump, so the later click on it has nothing to hit.
            Assert.DoesNotContain("Btn_Tower", Screen(output, MapCore.TrimEnd('/')));
            // No TowerView under Panel_MainFront proves the click did not open the tower screen.
            Assert.DoesNotContain("TowerView", Screen(output, "Panel_MainFront"));
        }

        /// <summary>
        /// The run ends with SaveAndExit so that game.Save(0) can read the stored TowerProgress
        /// once the process has finished.
        /// </summary>
        [Fact]
        public void Job50_TowerFloorTeamAndAbility_AutoClimbsWithTheFloorBuffsAndKeepsTheProgress()
        {
            var game = new GameProcess();
            string output = game.RunFullGame("", Commands(NewGameWithThreeTeams, new[]
            {
                // The ability of area 1: its three hell stages cleared (debug menu), its reward claimed on the map.
                ToggleDebugMenu, "set Panel_Debug/Input_Index 4", DebugItem(8), "set Panel_Debug/Input_Index 5", DebugItem(8),
                "set Panel_Debug/Input_Index 6", DebugItem(8), ToggleDebugMenu,
                OpenMap, "wait 1", "click " + MapCore + "Image_HellHover1", "wait 1", "click Panel_MainFront/Window_BuffReward",
                "click " + MapCore + "Btn_Tower", "wait 1",
                "click " + Tower + "List_Tower/3/List_LevelBtn/4",
                "click " + Tower + "List_OwnTeam/0/Btn_ChooseSKill",
                "click " + Tower + "Comp_ChooseAbility/PassiveSkill/1",
                "click " + Tower + "List_OwnTeam/0/Btn_Selected",
                "screen " + Tower + "Text_FloorDesc", "screen " + Tower + "List_OwnTeam/0", "screen " + Tower + "Text_Start",
                "click " + Tower + "Btn_AutoBattle", "wait 2.5",
                "screen " + FirstBattlePath + "Text_Stage", "screen " + FirstBattlePath + "Holder_BuffIcon",
                "wait 20", "screen " + FirstBattlePath + "Text_Stage",
                // Floor 10 is a boss floor: the climb stops before it.
                "wait 300", "click " + MapCore + "Btn_Tower", "wait 1", "screen " + Tower + "List_Tower",
            }, SaveAndExit));
            // These three dumps are taken after the floor, the skill and the team are chosen but
            // before Btn_AutoBattle, so they show the tower screen's preparation state.
            Assert.Contains("\"Wither: healing received is lowered.\"", Screen(output, Tower + "Text_FloorDesc"));
            // The passive skill picked at index 1 appears on the team row as the BattleBuff_1
            // loader.
            Assert.Contains("Loader_PlayerSkill GLoader url=ui://MainPackage/BattleBuff_1", Screen(output, Tower + "List_OwnTeam/0"));
            Assert.Contains("\"Fight\"", Screen(output, Tower + "Text_Start"));
            // The first battle dump is taken 2.5 s after auto battle starts, and it must already
            // show floor 1.
            Assert.Contains("\"Tower - 1\"", Screen(output, FirstBattlePath + "Text_Stage"));
            // Exactly three TowerBuff_1 icons must be present, not merely some.
            Assert.Equal(3, Regex.Matches(Screen(output, FirstBattlePath + "Holder_BuffIcon"), "TowerBuff_1").Count);
            // Dump 1 of Text_Stage comes 20 s later, so the automatic climb has moved on to floor
            // 2 without any further click.
            Assert.Contains("\"Tower - 2\"", Screen(output, FirstBattlePath + "Text_Stage", 1));
            // After the long wait the tower list is reopened from the map, so the floor states
            // come from a fresh view of the saved progress.
            string floors = Screen(output, Tower + "List_Tower");
            // Floor 10 is both selected and Current, 9 is Cleared and 11 is Locked. Together these
            // pin the stop to exactly one floor.
            Assert.Contains("Tower_LevelBtn GButton \"10\" selected {Status=Current}", floors);
            Assert.Contains("Tower_LevelBtn GButton \"9\" {Status=Cleared}", floors);
            Assert.Contains("Tower_LevelBtn GButton \"11\" {Status=Locked}", floors);
            // Slot 0's saved TowerProgress must match the Current floor shown on screen, here 10.
            Assert.Equal(10, (int)game.Save(0)["playerData"]["TowerProgress"]);
        }

        /// <summary>
        /// Only plain Run is used, so exploring is checked in the same build as the demo test
        /// above.
        /// </summary>
        [Fact]
        public void Job51_ExploreDeploysATeam_IdleRewardsGrowWithTime_ClaimAndRecall()
        {
            var game = new GameProcess();
            string output = game.Run(Commands(NewGameWithThreeTeams, new[]
            {
                "click Panel_Main/Panel_Camp/Btn_Explore", "wait 1",
                "click " + Deploy + "List_OwnTeam/0", "click " + Deploy + "List_Stage/2",
                "click " + Deploy + "Btn_Deploy", "wait 0.5",
                "screen " + Deploy + "List_OwnTeam/0", "screen " + Deploy + "List_Stage/2", "screen " + Deploy + "Text_MaxTeam",
                "click Panel_MainFront/ExploreView/closeButton", "wait 150",
                "click Panel_Main/Panel_Camp/Btn_Explore", "wait 0.5", "screen " + Deploy + "List_OwnTeam/0",
                "click Panel_MainFront/ExploreView/closeButton",
                "screen Panel_Main/Panel_Camp", "screen Panel_MainFront/Text_Gold",
                "click Panel_Main/Panel_Camp/Btn_ClaimExplore",
                "screen Panel_Main/Panel_Camp", "screen Panel_MainFront/Text_Gold",
                "click Panel_Main/Panel_Camp/Btn_Explore", "wait 0.5",
                "click " + Deploy + "List_OwnTeam/0/Btn_CancelExplore", "wait 0.5",
                "screen " + Deploy + "List_OwnTeam/0", "screen " + Deploy + "Text_MaxTeam",
                "click Panel_MainFront/ExploreView/closeButton",
            }, SaveAndExit));
            // Dump 0 of the team row is taken 0.5 s after Btn_Deploy, before any idle time has
            // passed.
            string deployed = Screen(output, Deploy + "List_OwnTeam/0");
            Assert.Contains("{Status=Explore", deployed);
            Assert.Contains("Text_CurrentDeploy GTextField \"0-3\"", deployed);
            // The chosen stage row names the team that went there, so the deployment shows from
            // both sides.
            Assert.Contains("\"Team 1 is exploring\"", Screen(output, Deploy + "List_Stage/2"));
            // The counter shows one of two lodge slots in use. It must fall back once the team is
            // recalled.
            Assert.Contains("\"1/2\"", Screen(output, Deploy + "Text_MaxTeam"));

            // Two and a half minutes give two rounds of rewards; the camp offers to claim them.
            string later = Screen(output, Deploy + "List_OwnTeam/0", 1);
            // Dump 1 comes after the 150 s wait with the view closed, so time kept running while
            // nothing was on screen.
            Assert.Contains("Text_Time GTextField \"00:02\"", later);
            // The row's gold is parsed from the digits after "x". If that text is absent,
            // int.Parse throws and the test fails.
            int gold = int.Parse(Regex.Match(later, "Text_Gold GTextField \"x(\\d+)\"").Groups[1].Value);
            Assert.True(gold > 0);
            // The camp flag is read before and after Btn_ClaimExplore. It must switch from 1 to 0.
            Assert.Contains("HasExploreReward=1", Screen(output, "Panel_Main/Panel_Camp"));
            Assert.Contains("HasExploreReward=0", Screen(output, "Panel_Main/Panel_Camp", 1));
            // Gold(n) parses the nth dump of the top gold counter. Dump 0 is before the claim and
            // dump 1 after it.
            int Gold(int n) => int.Parse(Regex.Match(Screen(output, "Panel_MainFront/Text_Gold", n), "\"(\\d+)\"").Groups[1].Value);
            // The claim must add exactly the row's amount. For example, with x40 on the row and
            // 100 in the counter, the counter must then read 140.
            Assert.Equal(Gold(0) + gold, Gold(1));

            // Recalled: idle again and the lodge's slot is free; nothing deployed is saved.
            string recalled = Screen(output, Deploy + "List_OwnTeam/0", 2);
            Assert.Contains("{Status=Idle", recalled);
            Assert.Contains("Text_CurrentDeploy GTextField \"\"", recalled);
            // Dump 1 of Text_MaxTeam is taken after the recall, and the slot count must drop back
            // to zero.
            Assert.Contains("\"0/2\"", Screen(output, Deploy + "Text_MaxTeam", 1));
            // The save happens after the recall, so an empty ExploreDeployStages array shows that
            // the recalled team left nothing stored.
            Assert.Empty(game.Save(0)["ExploreDeployStages"].AsArray());
        }

        /// <summary>
        /// Two separate game processes run here. The code is taken from the first one's output and
        /// typed into the second one's commands, so it has to carry everything across a process
        /// boundary as plain text.
        /// </summary>
        [Fact]
        public void Job52_OnePlayersShareCodeIsPastedAndFoughtByAnother_ABadCodeIsRefused()
        {
            // The first player picks three teams and makes the code.
            string first = new GameProcess().Run(Commands(NewGameWithThreeTeams, new[]
            {
                "key F3", "wait 1", "click " + Pvp + "List_OwnTeam/0/Btn_Selected",
                "click " + Pvp + "List_OwnTeam/1/Btn_Selected", "click " + Pvp + "List_OwnTeam/2/Btn_Selected",
                "screen " + Pvp + "Text_Start", "click " + Pvp + "Btn_Defend", "wait 0.5",
                "screen " + Pvp + "Input_Own", "screen " + Pvp + "List_Defend",
            }));
            // "(3/3)" appears once all three teams are ticked, before Btn_Defend makes the code.
            Assert.Contains("\"(3/3)\"", Screen(first, Pvp + "Text_Start"));
            Assert.Contains("List_Defend GList items=3", Screen(first, Pvp + "List_Defend"));
            // The capture accepts only Base64 characters. If the input shows anything else, the
            // match fails and the value is empty, which NotEmpty then catches.
            string code = Regex.Match(Screen(first, Pvp + "Input_Own"), "GTextInput \"([A-Za-z0-9+/=]+)\"").Groups[1].Value;
            Assert.NotEmpty(code);

            // The second player takes all three teams, pastes a mistyped code (refused), then the code, and
            // fights those teams.
            string second = new GameProcess().Run(Commands(NewGameWithThreeTeams, new[]
            {
                "key F3", "wait 1", "click " + Pvp + "Btn_SelectAll",
                "set " + Pvp + "Input_Challenge not-a-code", "click " + Pvp + "Btn_Enter", "wait 0.5",
                "screen Panel_MainFront/Window_Error", "screen " + Pvp + "List_Challenge",
                "click Panel_MainFront/Window_Error/closeButton",
                "set " + Pvp + "Input_Challenge " + code, "click " + Pvp + "Btn_Enter", "wait 0.5",
                "screen " + Pvp + "List_Challenge", "screen " + Pvp + "Text_Start",
                "click " + Pvp + "Btn_StartBattle", "wait 4",
                "screen " + FirstBattlePath + "Text_Stage", "screen " + FirstBattlePath + "Comp_CharInfo4",
                "wait 150", "screen " + FirstBattlePath + "Text_CountDown", "screen Panel_MainFront",
            }));
            // The mistyped code opens Window_Error, which has to be closed before the real code
            // can be entered.
            Assert.Contains("\"The team code could not be read.\"", Screen(second, "Panel_MainFront/Window_Error"));
            // Dump 0 shows that the refused code added no teams to the challenge list.
            Assert.Contains("List_Challenge GList items=0", Screen(second, Pvp + "List_Challenge"));
            // Dump 1 is taken after the real code is entered, so the three teams come from the
            // first player's code.
            string pasted = Screen(second, Pvp + "List_Challenge", 1);
            Assert.Contains("List_Challenge GList items=3", pasted);
            Assert.Contains("Icon_Warrior", pasted);
            Assert.Contains("\"Fight\"", Screen(second, Pvp + "Text_Start"));
            // The battle starts from Btn_StartBattle 4 s after the code is pasted, and its stage
            // title reads "PVP".
            Assert.Contains("\"PVP\"", Screen(second, FirstBattlePath + "Text_Stage"));
            Assert.Contains("Icon GLoader url=ui://MainPackage/Icon_Warrior", Screen(second, FirstBattlePath + "Comp_CharInfo4"));
            // After 150 s the countdown text shows the battle is over and returning to camp.
            Assert.Contains("\"Returning to camp in", Screen(second, FirstBattlePath + "Text_CountDown"));
            // The front panel must be back on the camp tab with no battle running.
            Assert.Contains("{RightOption=Closed, Tab=Camp, InBattle=0", Screen(second, "Panel_MainFront"));
        }

        /// <summary>The share code the PvP job pastes, made and read by the game's TeamShareCode in this process.</summary>
        [Collection("InProcessGame")]
        public class Rules
        {
            /// <summary>
            /// Every talent gets a different grade, so a mix-up between stats would show after
            /// decoding. A new Guid per fighter keeps the ids unique.
            /// </summary>
            private static FighterObject Fighter(CharacterTypes type, int level, TalentLevel luck) => new FighterObject
            {
                id = Guid.NewGuid().ToString(), Type = type, Level = level, PassiveSkillConfigs = 3,
                TalentStat = new FighterTalent
                {
                    Strength = TalentLevel.S, Knowledge = TalentLevel.A, Stamina = TalentLevel.B,
                    Agility = TalentLevel.C, Spirit = TalentLevel.E, Luck = luck,
                },
            };

            // Three teams: a Warrior with a sword and a Cleric (skill 2), an empty team, a Thief (no skill).
            private static (List<FighterTeam> teams, List<FighterObject> fighters) Teams()
            {
                // Each fighter has a different type, level and Luck, so a fighter landing in the
                // wrong place fails the comparison.
                var warrior = Fighter(CharacterTypes.Warrior, 250, TalentLevel.S);
                // The extra attribute is added by hand so the round trip also carries ExtraAttr,
                // not only the base stats.
                var sword = new EquipmentObject(10101, 120, 4);
                sword.BaseStat.ExtraAttr = new List<EquipAttr> { new EquipAttr(StatisticType.Critical, 12.5f, 3) };
                // The round-trip test reads slot 0 back as Weapon.
                warrior.SetLocalEquip(0, sword);
                var cleric = Fighter(CharacterTypes.Cleric, 40, TalentLevel.D);
                var thief = Fighter(CharacterTypes.Thief, 7, TalentLevel.F);
                // The middle team is empty, which checks that a team with no members keeps its
                // place and a count of zero. The third team leaves PlayerSkillId at its default.
                var teams = new List<FighterTeam>
                {
                    new FighterTeam { PlayerSkillId = 2, TeamMembersId = new List<string> { warrior.id, cleric.id } },
                    new FighterTeam { TeamMembersId = new List<string>() },
                    new FighterTeam { TeamMembersId = new List<string> { thief.id } },
                };
                // The fighters are listed in the same order as their team memberships (warrior,
                // cleric, thief), which the flattened comparison below relies on.
                return (teams, new List<FighterObject> { warrior, cleric, thief });
            }

            [Fact]
            public void ACodeMadeFromThreeTeamsDecodesToTheSameTeams()
            {
                var (teams, fighters) = Teams();
                // Decode returns the teams, the fighters, the equipment and an error, and the
                // error must be null on success.
                var (decoded, decodedFighters, equipments, error) = TeamShareCode.Decode(TeamShareCode.Encode(teams, fighters));

                Assert.Null(error);
                Assert.Equal(teams.Select(t => t.PlayerSkillId), decoded.Select(t => t.PlayerSkillId));
                Assert.Equal(teams.Select(t => t.TeamMembersId.Count), decoded.Select(t => t.TeamMembersId.Count));
                // The decoded ids are flattened team by team and looked up with Single. The test
                // fails if an id is missing or matches two fighters.
                var members = decoded.SelectMany(t => t.TeamMembersId).Select(id => decodedFighters.Single(f => f.id == id)).ToList();
                Assert.Equal(fighters.Select(f => (f.Type, f.Level, f.PassiveSkillConfigs)), members.Select(f => (f.Type, f.Level, f.PassiveSkillConfigs)));
                Assert.Equal(fighters.Select(f => f.TalentStat.Luck), members.Select(f => f.TalentStat.Luck));
                Assert.Equal(fighters.Select(f => f.TalentStat.Spirit), members.Select(f => f.TalentStat.Spirit));
                // Every decoded team comes back Idle, whatever state it was in when encoded.
                Assert.All(decoded, t => Assert.Equal(TeamState.Idle, t.State));

                var sword = fighters[0].Weapon;
                // Only the sword was equipped, so exactly one piece of equipment is decoded.
                var copy = Assert.Single(equipments);
                // Assert.Same requires the fighter's Weapon to be the very object held in the
                // equipment list, not an equal copy.
                Assert.Same(copy, members[0].Weapon);
                Assert.Equal((sword.Id, sword.Level, sword.Rare, sword.PassiveIndex), (copy.Id, copy.Level, copy.Rare, copy.PassiveIndex));
                // Attribute values travel with two decimals.
                Assert.Equal(sword.BaseStat.Attributes.Select(a => (a.Type, MathF.Round(a.Value, 2))),
                    copy.BaseStat.Attributes.Select(a => (a.Type, MathF.Round(a.Value, 2))));
                // The extra attribute is compared without rounding, so 12.5f has to come back
                // exact.
                Assert.Equal((StatisticType.Critical, 12.5f, 3), (copy.BaseStat.ExtraAttr[0].Type, copy.BaseStat.ExtraAttr[0].Value, copy.BaseStat.ExtraAttr[0].Rare));
                // The cleric had no equipment and must still have no weapon.
                Assert.Null(members[1].Weapon);
            }

            [Fact]
            public void ADamagedOrForeignCodeIsRefused_FewerThanThreeTeamsMakeNoCode()
            {
                var (teams, fighters) = Teams();
                string code = TeamShareCode.Encode(teams, fighters);
                // The raw bytes are changed and re-encoded, so each damaged case is still valid
                // Base64 and reaches the decoder's own checks.
                byte[] bytes = Convert.FromBase64String(code);

                Assert.NotNull(TeamShareCode.Decode("").error);
                Assert.NotNull(TeamShareCode.Decode("not-a-code").error);                                  // not Base64
                // bytes[..^3] keeps everything but the last three bytes.
                Assert.NotNull(TeamShareCode.Decode(Convert.ToBase64String(bytes[..^3])).error);           // cut short
                // This changes only the local byte array. The code string is untouched, so it
                // still decodes below.
                bytes[0] = 200;
                Assert.NotNull(TeamShareCode.Decode(Convert.ToBase64String(bytes)).error);                 // a newer version
                // The unchanged code must still decode, which proves the failures above came from
                // the damage.
                Assert.Null(TeamShareCode.Decode(code).error);

                // With only two teams, Encode returns an empty string rather than throwing or
                // producing a partial code.
                Assert.Equal("", TeamShareCode.Encode(teams.Take(2).ToList(), fighters));
            }
        }
    }
}
