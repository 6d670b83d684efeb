/*
 * Unit tests that build small path graphs from Section and Node components on the x axis, put
 * minions on them and step the Host frame by frame to check where they end up. Further tests fire
 * game events at victory goals and tutorial steps and check how each one counts them. Every test
 * calls Host.Reset first. Scene objects are created inside Host.Batch, and the tests only drive
 * them after the batch has returned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PathTests
    {
        /// <summary>
        /// Nodes are placed at (x, 0, 0) in argument order, so MakeSection(0, 4) runs from x 0 to x
        /// 4. Previous and Next start as empty arrays, not null, and Link replaces them later.
        /// </summary>
        static Section MakeSection(params float[] p_xs)
        {
            Section section = new GameObject("section").AddComponent<Section>();
            section.Nodes = p_xs.Select(x =>
            {
                Node node = new GameObject("node").AddComponent<Node>();
                node.transform.position = new Vector3(x, 0, 0);
                return node;
            }).ToArray();
            section.Previous = new Section[0];
            section.Next = new Section[0];
            return section;
        }

        /// <summary>
        /// Every target is added to p_from's Next. Each target's Previous is overwritten with
        /// p_from alone, so linking two sections into the same target keeps only the last source.
        /// </summary>
        static void Link(Section p_from, params Section[] p_to)
        {
            p_from.Next = p_to;
            foreach (Section to in p_to)
            {
                to.Previous = new[] { p_from };
            }
        }

        /// <summary>
        /// Each minion gets its own new Path object whose StartSection is p_start, so two minions
        /// made from the same section do not share path state.
        /// </summary>
        static AnchorToPath MakeMinion(Section p_start, float p_speed)
        {
            GameObject go = new GameObject("minion");
            AnchorToPath anchor = go.AddComponent<AnchorToPath>();
            go.AddComponent<MoveAlongPath>().Speed = p_speed;
            anchor.Path = new GameObject("path").AddComponent<Path>();
            anchor.Path.StartSection = p_start;
            return anchor;
        }

        // Walks for p_seconds; fails if the minion ever steps against p_direction along x.
        static void Walk(AnchorToPath p_minion, float p_seconds, float p_direction)
        {
            // The loop advances by Host.FrameTime per step, so a walk covers ceil(p_seconds /
            // FrameTime) frames, which can run slightly past p_seconds.
            for (float t = 0; t < p_seconds; t += Host.FrameTime)
            {
                float x = p_minion.transform.position.x;
                Host.Step();
                // The -0.001 margin absorbs float noise. With p_direction 0 the product is always
                // 0, so the assertion cannot fail and the walk only advances time.
                Assert.True((p_minion.transform.position.x - x) * p_direction > -0.001f);
            }
        }

        [Fact]
        public void MinionWalksTwoSectionsToTheEndAndBackwardsWhenInverted()
        {
            Host.Reset();
            AnchorToPath minion = null, summoned = null;
            Host.Batch(() =>
            {
                // Section a spans x 0 to 4 and b spans x 8 to 12, so the full path runs from 0 to
                // 12 with a gap between the two sections.
                Section a = MakeSection(0, 4), b = MakeSection(8, 12);
                Link(a, b);
                minion = MakeMinion(a, 6);
                summoned = MakeMinion(a, 6);
            });
            minion.PathPosition = 0;
            minion.GenerateRandomPathChoices();
            summoned.Invert = true;
            // Only summoned is inverted, and it is placed from (10, 0, 1). The assertion below
            // expects x near 10 to one decimal.
            summoned.SetNearestToPositionMinion(Vector3.zero, new Vector3(10, 0, 1));
            Assert.Equal(0, minion.transform.position.x, 2);
            Assert.Equal(10, summoned.transform.position.x, 1);

            // At speed 6, one second takes the minion from 0 to about 6; the check rounds to whole
            // units.
            Walk(minion, 1, 1);
            Assert.Equal(6, minion.transform.position.x, 0);
            minion.GetComponent<MoveAlongPath>().enabled = false;
            // With MoveAlongPath disabled, half a second of frames must leave x at 6; direction 0
            // skips the per-frame check.
            Walk(minion, 0.5f, 0);
            Assert.Equal(6, minion.transform.position.x, 0);
            minion.GetComponent<MoveAlongPath>().enabled = true;
            // Two more seconds at speed 6 would reach x 18, but the path ends at 12, so the minion
            // is expected to stop at the end node. The summoned minion has stepped for the same
            // 3.5 s in reverse, enough to cover 10 units back to the origin.
            Walk(minion, 2, 1);
            Assert.True(Vector3.Distance(minion.transform.position, new Vector3(12, 0, 0)) < 0.01f);
            Assert.True(Vector3.Distance(summoned.transform.position, Vector3.zero) < 0.01f);
        }

        [Fact]
        public void AtAForkTheSpawnGroupsChancesPickTheNextSection()
        {
            Host.Reset();
            AnchorToPath minion = null;
            SpawnGroup group = null;
            Host.Batch(() =>
            {
                Section a = MakeSection(0, 4), up = MakeSection(8, 12), down = MakeSection(-8, -12);
                Link(a, up, down);
                group = new GameObject("group").AddComponent<SpawnGroup>();
                // The override applies to minions of this group. Chances {0, 1} give the first
                // Next section (up) no weight and the second (down) all of it.
                a.PathChoiceOverrides = new[] { new Section.PathChoiceOverride { Group = group, Chances = new float[] { 0, 1 } } };
                minion = MakeMinion(a, 10);
            });
            // OriginalGroup must be set before GenerateRandomPathChoices so that the group's
            // override takes part in the choice.
            minion.OriginalGroup = group;
            minion.GenerateRandomPathChoices();
            // The route goes right from 0 to 4, then left to -12, so direction is 0. At speed 10,
            // 3 s covers 30 units, more than the 20-unit route.
            Walk(minion, 3, 0);
            Assert.True(Vector3.Distance(minion.transform.position, new Vector3(-12, 0, 0)) < 0.01f);
        }

        /// <summary>
        /// Builds a Character inside a batch and passes it through Host.MakePrefab; the result
        /// serves as the event payload in the tests below.
        /// </summary>
        static Character Killed(Character.CharacterName p_name, bool p_enemy, int p_level = 0)
        {
            Character character = null;
            Host.Batch(() =>
            {
                character = new GameObject(p_name.ToString()).AddComponent<Character>();
                character.SelfCharacterName = p_name;
                character.m_isEnemy = p_enemy;
                character.CurrentLevel = p_level;
                Host.MakePrefab(character.gameObject);
            });
            return character;
        }

        /// <summary>
        /// AdvancedStep is cleared after each check, so every call sees only its own event's
        /// effect. GoalCompleted is not cleared and stays set.
        /// </summary>
        static void Fire(VictoryCondition p_goal, bool p_advances, bool p_completes, GameEventType p_type, params object[] p_params)
        {
            GameEventController.FireEvent(p_type, p_params);
            Assert.Equal(p_advances, p_goal.AdvancedStep);
            Assert.Equal(p_completes, p_goal.GoalCompleted);
            p_goal.AdvancedStep = false;
        }

        [Fact]
        public void EachGoalCountsItsEventsAndCompletes()
        {
            Host.Reset();
            DestroyedMinions minions = new GameObject("minions").AddComponent<DestroyedMinions>();
            minions.MinionsToDestroy = 2;
            ConqueredTowers towers = new GameObject("towers").AddComponent<ConqueredTowers>();
            towers.TowersToConquer = 1;
            LevelUpUntilLevel level = new GameObject("level").AddComponent<LevelUpUntilLevel>();
            level.CharactersToLevelUp = new List<Character.CharacterName> { Character.CharacterName.Mordecai, Character.CharacterName.Rigby };
            level.TargetLevel = 3;
            BossKill boss = new GameObject("boss").AddComponent<BossKill>();
            boss.BossName = Character.CharacterName.BossFall;

            // A non-enemy minion must not count. The two enemy kills that follow, of different
            // kinds, reach MinionsToDestroy 2.
            Fire(minions, false, false, GameEventType.MinionKilled, Killed(Character.CharacterName.EnemyMelee, false));
            Fire(minions, true, false, GameEventType.MinionKilled, Killed(Character.CharacterName.EnemyMelee, true));
            Fire(minions, true, true, GameEventType.MinionKilled, Killed(Character.CharacterName.EnemyRanged, true));
            Assert.Equal(2, minions.MinionsKilled);

            Fire(towers, false, false, GameEventType.TowerDestroyed, Killed(Character.CharacterName.TowerRanged, false));
            Fire(towers, true, true, GameEventType.TowerDestroyed, Killed(Character.CharacterName.TowerRanged, true));
            Assert.Equal(1, towers.TowersConquered);

            // Mordecai at level 2 does not advance. Once at level 3 he advances once, and a
            // repeated event for him is ignored. Rigby at 3 completes the goal, for two characters
            // leveled in all.
            Character mordecai = Killed(Character.CharacterName.Mordecai, false, 2);
            Fire(level, false, false, GameEventType.LevelUp, 2, mordecai);
            mordecai.CurrentLevel = 3;
            Fire(level, true, false, GameEventType.LevelUp, 3, mordecai);
            Fire(level, false, false, GameEventType.LevelUp, 3, mordecai);
            Fire(level, true, true, GameEventType.LevelUp, 3, Killed(Character.CharacterName.Rigby, false, 3));
            Assert.Equal(2, level.CharactersLeveled);

            // Killing a different boss must not advance; only BossFall, the named boss, completes
            // the goal.
            Fire(boss, false, false, GameEventType.BossKilled, Killed(Character.CharacterName.BossWinter, true));
            Fire(boss, true, true, GameEventType.BossKilled, Killed(Character.CharacterName.BossFall, true));
            Assert.True(boss.Killed);
        }

        [Fact]
        public void TutorialStepCompletesOnItsEventAndTheLastFinishesTheTutorial()
        {
            Host.Reset();
            // The flag is cleared up front because the final assertion checks that the last step
            // sets it.
            GameProfileController.Instance.Data.TutorialComplete = false;
            TutorialStep move = null, repair = null;
            Host.Batch(() =>
            {
                TutorialBlock block = new GameObject("block").AddComponent<TutorialBlock>();
                move = new GameObject("move").AddComponent<TutorialStep>();
                repair = new GameObject("repair").AddComponent<TutorialStep>();
                repair.CompleteOn = GameEventType.TowerRepaired;
                block._steps = new List<TutorialStep> { move, repair };
                new GameObject("tutorial").AddComponent<TutorialController>().TutorialBlocks = new[] { block };
            });
            // Two frames run after the batch before any event is fired.
            Host.Step();
            Host.Step();

            // The repair step's event must not complete move; only the Move event does.
            GameEventController.FireEvent(GameEventType.TowerRepaired);
            Assert.False(move.IsComplete);
            GameEventController.FireEvent(GameEventType.Move);
            Assert.True(move.IsComplete);
            // After two more frames the next step is active but not yet complete, and the tutorial
            // is not yet marked complete.
            Host.Step();
            Host.Step();
            Assert.True(repair.gameObject.activeSelf);
            Assert.False(repair.IsComplete);
            Assert.False(GameProfileController.Instance.Data.TutorialComplete);

            GameEventController.FireEvent(GameEventType.TowerRepaired);
            Assert.True(repair.IsComplete);
            Assert.True(GameProfileController.Instance.Data.TutorialComplete);
        }
    }
}
