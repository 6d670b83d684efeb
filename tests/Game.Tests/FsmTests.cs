/*
 * Tests of the character state machines, stepped frame by frame through Host rather than through a
 * loaded level. World resets Host and installs an inactive GameController as the singleton the
 * characters look up, so each test calls it before building anything. Make builds a character
 * inside one Host.Batch, with sprite clips named after states, default stats and an optional
 * setup. Wait advances frames. The tests then move characters, call OnHit, send button messages or
 * give hero input, and check health, current state and fired game events.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using State = CharacterAnimation.CharacterAnimationState;

namespace Game.Tests
{
    public class FsmTests
    {
        /// <summary>
        /// Rewritten by every World call; the tests read its roots, and the tower test also sets
        /// its EnemyBase.
        /// </summary>
        static GameController m_game;

        // A GameController never awoken (its Init builds a whole level): the characters only look it up.
        static void World()
        {
            Host.Reset();
            GameObject go = new GameObject("GameController");
            // Deactivating before AddComponent matters: on an active object Unity runs the
            // component's Awake as it is added.
            go.SetActive(false);
            m_game = go.AddComponent<GameController>();
            m_game.CharactersRoot = new GameObject("Characters");
            m_game.TowersRoot = new GameObject("Towers");
            // With Awake skipped, the private static m_Instance is written by reflection; if the
            // field were renamed, GetField would return null and this line would throw.
            typeof(GameController).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, m_game);
            new GameObject("InputController").AddComponent<InputController>();
        }

        /// <summary>
        /// Builds an in-memory AttackData with only damage and cooldown set; the tests use it both
        /// as a character's attack and as the attack passed to OnHit.
        /// </summary>
        static AttackData Attack(float p_damage, float p_cooldown)
        {
            AttackData attack = ScriptableObject.CreateInstance<AttackData>();
            attack.Damage = p_damage;
            attack.Cooldown = p_cooldown;
            return attack;
        }

        // A character with a sprite whose clips are named after their states; p_events go on the ATTACK clip.
        static T Make<T>(GameObject p_parent, Vector3 p_position, bool p_enemy, Dictionary<string, float> p_clips,
            System.Action<T> p_setup = null, params string[] p_events) where T : Character
        {
            // Assigned inside the batch and returned after it, so Batch must have run the action
            // by the time it returns.
            T character = null;
            Host.Batch(() =>
            {
                GameObject go = new GameObject(typeof(T).Name);
                // A null parent leaves the character at the scene root, which MakeTower uses for
                // its prefab.
                go.transform.parent = p_parent != null ? p_parent.transform : null;
                go.transform.position = p_position;
                GameObject sprite = new GameObject("sprite");
                sprite.transform.parent = go.transform;
                sprite.AddComponent<exSprite>();
                exSpriteAnimation animation = sprite.AddComponent<exSpriteAnimation>();
                List<CharacterAnimation> states = new List<CharacterAnimation>();
                foreach (KeyValuePair<string, float> clip in p_clips)
                {
                    exSpriteAnimClip exClip = ScriptableObject.CreateInstance<exSpriteAnimClip>();
                    exClip.name = clip.Key;
                    exClip.length = clip.Value;
                    // Only the clip named ATTACK carries the given events.
                    if (clip.Key == "ATTACK")
                    {
                        foreach (string e in p_events)
                        {
                            // Each event string adds one event at half the clip's length, calling
                            // SendAnimationEvent with that string; an ATTACK clip of 0.4 seconds
                            // fires at 0.2.
                            exClip.eventInfos.Add(new exSpriteAnimClip.EventInfo { time = clip.Value / 2, methodName = "SendAnimationEvent", stringParam = e });
                        }
                    }
                    animation.animations.Add(exClip);
                    State state;
                    // A clip whose name does not parse as a CharacterAnimationState is still added
                    // to the sprite animation but gets no state mapping; TryParse is
                    // case-sensitive here, so "idle" would not map.
                    if (System.Enum.TryParse(clip.Key, out state))
                    {
                        states.Add(new CharacterAnimation { State = state, AnimationClipName = clip.Key });
                    }
                }
                // The table holds only the parsed states; an empty p_clips gives an empty table,
                // as for the plain targets and the towers.
                go.AddComponent<CharacterAnimationController>()._animations = states.ToArray();
                character = go.AddComponent<T>();
                // The listener on the sprite is pointed at the character so the clip events reach
                // it.
                sprite.AddComponent<ExSpriteAnimationEventListener>()._character = character;
                CharacterStats stats = ScriptableObject.CreateInstance<CharacterStats>();
                // Every character made here starts with 10 health and range 1.5, which the tests'
                // expected healths count down from.
                stats.m_InitialStats = new BaseStats { m_health = 10, m_speed = 3, m_attackSpeed = 1, m_range = 1.5f };
                stats.m_LevelUpStats = new BaseStats[0];
                Ui.Set(character, "m_stats", stats);
                character.m_isEnemy = p_enemy;
                character.SelfCharacterType = Character.CharacterType.Minion;
                character.AttackPriorityList = new List<Character.CharacterType>();
                // p_setup runs after the defaults, so it can override them, as MakeTower does with
                // SelfCharacterType.
                if (p_setup != null)
                {
                    p_setup(character);
                }
            });
            return character;
        }

        /// <summary>
        /// Steps Host until the summed FrameTime reaches p_seconds, so a wait rounds up to whole
        /// frames and Wait(0) steps none.
        /// </summary>
        static void Wait(float p_seconds)
        {
            for (float t = 0; t < p_seconds; t += Host.FrameTime)
            {
                Host.Step();
            }
        }

        [Fact]
        public void MinionReachingATargetAttacksAndTheTargetLosesHealth()
        {
            World();
            Character target = Make<Character>(m_game.CharactersRoot, Vector3.zero, false, new Dictionary<string, float>());
            Character minion = Make<Character>(m_game.CharactersRoot, new Vector3(3, 0, 0), true,
                new Dictionary<string, float> { { "IDLE", 1 }, { "ATTACK", 0.4f } }, null, "EVENT_MELEE_ATTACK");
            minion.AttackBasic = Attack(3, 1);

            // At x = 3 the minion is twice its 1.5 range from the target, so after a second it is
            // still idle and the target keeps 10 health.
            Wait(1);
            Assert.Equal(10, target.CurrentStats.Health);
            Assert.Same(minion.StateIdle, minion.GetCurrentState());

            // At distance 1 the target is in range: the ATTACK clip's event at 0.2 seconds deals 3
            // damage, 10 to 7, and after the 1 second cooldown a second hit leaves 4.
            minion.transform.position = new Vector3(1, 0, 0);
            Wait(0.5f);
            Assert.Same(minion.StateAttack, minion.GetCurrentState());
            Assert.Equal(7, target.CurrentStats.Health);
            Wait(1);
            Assert.Equal(4, target.CurrentStats.Health);
        }

        [Fact]
        public void DeadMinionFiresMinionKilledOnceAndIsRemovedWhenDeathEnds()
        {
            World();
            // Listening starts before the minion exists; each entry in Received is the argument
            // list of one event, and [0] is the killed character.
            EventReceiver kills = EventReceiver.Listen(GameEventType.MinionKilled);
            Character hero = Make<Character>(m_game.CharactersRoot, Vector3.zero, false, new Dictionary<string, float>());
            Character minion = Make<Character>(m_game.CharactersRoot, new Vector3(5, 0, 0), true, new Dictionary<string, float> { { "DEATH", 0.5f } });
            Host.Step();

            // Two hits of 20 against 10 health; the second lands on a dead minion and must not
            // fire MinionKilled again.
            minion.OnHit(Attack(20, 0), hero);
            minion.OnHit(Attack(20, 0), hero);
            Wait(0.3f);
            Assert.Same(minion, Assert.Single(kills.Received)[0]);
            // Unity's overloaded equality makes a destroyed object compare equal to null: at 0.3
            // seconds the 0.5 second DEATH clip is still playing, and after another 0.5 the minion
            // has been removed.
            Assert.True(minion != null);
            Wait(0.5f);
            Assert.True(minion == null);
            Assert.Single(kills.Received);
        }

        // A tower under p_parent, or a prefab when p_parent is null.
        static Tower MakeTower(GameObject p_parent, bool p_enemy)
        {
            // Each tower has no clips and two child config roots; the setup turns its type into
            // Tower, overriding Make's Minion.
            return Make<Tower>(p_parent, Vector3.zero, p_enemy, new Dictionary<string, float>(), p_tower =>
            {
                p_tower.TowerEnemy = Config(p_tower, "enemy");
                p_tower.TowerHero = Config(p_tower, "hero");
                p_tower._animationsElement = new CharacterAnimation[0];
                p_tower.SelfCharacterType = Character.CharacterType.Tower;
                p_tower.SelfCharacterName = Character.CharacterName.TowerRanged;
                // A 0.5 second restore time, which the tower test's 0.6 second wait outlasts
                // before it expects idle.
                p_tower.m_RestoreTime = 0.5f;
                if (p_parent == null)
                {
                    // MakePrefab comes last in the setup, after every field is set.
                    Host.MakePrefab(p_tower.gameObject);
                }
            });
        }

        /// <summary>
        /// Creates a child root named p_name under the tower and points body, cannon pivot and
        /// projectile pivot all at that one transform.
        /// </summary>
        static Tower.TowerConfig Config(Tower p_tower, string p_name)
        {
            Tower.TowerConfig config = new Tower.TowerConfig();
            config.TowerRoot = new GameObject(p_name);
            config.TowerRoot.transform.parent = p_tower.transform;
            config.TowerBody = config.CannonPivot = config.ProjectilePivot = config.TowerRoot.transform;
            return config;
        }

        [Fact]
        public void TheButtonOverATowerBuildsItWhenDestroyedAndRepairsItWhenDamaged()
        {
            World();
            EventReceiver destroyed = EventReceiver.Listen(GameEventType.TowerDestroyed);
            Tower tower = MakeTower(m_game.TowersRoot, true);
            // The enemy base is a plain character at x = 10 and serves as the attacker that
            // destroys the tower.
            m_game.EnemyBase = Make<Character>(m_game.CharactersRoot, new Vector3(10, 0, 0), true, new Dictionary<string, float>());
            TowerController towers = new GameObject("TowerController").AddComponent<TowerController>();
            // The prefab is made as a non-enemy tower, which the rebuilt tower is checked against
            // later.
            towers.RangedTower = MakeTower(null, false);
            towers.IsRangedTowerAvailable = true;
            Host.Batch(() =>
            {
                // A main camera at z = -10, an orthographic UI camera, and a button prefab with
                // one child icon.
                GameObject main = new GameObject("camera");
                main.tag = "MainCamera";
                main.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
                TowerBuildUIController ui = new GameObject("ui").AddComponent<TowerBuildUIController>();
                ui.GameUICamera = new GameObject("ui camera").AddComponent<Camera>();
                ui.GameUICamera.orthographic = true;
                ui.Controller = towers;
                ui.TowersParent = m_game.TowersRoot;
                ui.Button = new GameObject("button").AddComponent<BuildButtonUIController>();
                new GameObject("icon").transform.parent = ui.Button.transform;
                Host.MakePrefab(ui.Button.gameObject);
            });
            Wait(0.1f);
            // The spawned button's name is the tower object's name, Tower from typeof(T).Name,
            // followed by _button.
            BuildButtonUIController button = GameObject.Find("Tower_button").GetComponent<BuildButtonUIController>();
            GameObject icon = button.transform.GetChild(0).gameObject;
            // The icon stays hidden while the tower is intact at full health.
            Assert.False(icon.activeSelf);
            button.SendMessage("OnClick");
            Assert.Same(tower, button.Target);

            // 20 damage against 10 health destroys the tower; TowerDestroyed fires once with it
            // and the icon appears.
            tower.OnHit(Attack(20, 0), m_game.EnemyBase);
            Wait(0.2f);
            Assert.True(tower.IsDestroyed());
            Assert.Same(tower, Assert.Single(destroyed.Received)[0]);
            Assert.True(icon.activeSelf);
            // Clicking the destroyed tower's button builds a new tower from the prefab; the old
            // one is gone one step later.
            button.SendMessage("OnClick");
            Tower built = button.Target;
            Host.Step();
            Assert.True(tower == null);
            Assert.False(built.IsEnemy);
            Assert.Same(built.StateActivate, built.GetCurrentState());
            // After 0.6 seconds the 0.5 second restore has passed: the tower is idle at its full
            // 10 health and the icon hides.
            Wait(0.6f);
            Assert.Same(built.StateIdle, built.GetCurrentState());
            Assert.False(built.IsDestroyed());
            Assert.Equal(10, built.CurrentStats.Health);
            Assert.False(icon.activeSelf);

            // Dropping health to 1 shows the icon after one step, and a click then repairs to 10.
            built.CurrentStats.Health = 1;
            Host.Step();
            Assert.True(icon.activeSelf);
            button.SendMessage("OnClick");
            Assert.Equal(10, built.CurrentStats.Health);
            // A second drop to 1 followed by a click in the same frame, with no step between,
            // leaves health at 1.
            built.CurrentStats.Health = 1;
            button.SendMessage("OnClick");
            Assert.Equal(1, built.CurrentStats.Health);
        }

        /// <summary>
        /// Builds a Mordecai hero with a NavMeshAgent, a basic attack of 1 damage with a 1 second
        /// cooldown and a special of 5 damage with a 10 second cooldown, then steps one frame
        /// before returning.
        /// </summary>
        static Hero MakeHero(Dictionary<string, float> p_clips)
        {
            Hero hero = Make<Hero>(m_game.CharactersRoot, Vector3.zero, false, p_clips, p_hero =>
            {
                p_hero.gameObject.AddComponent<NavMeshAgent>();
                p_hero.SelfCharacterType = Character.CharacterType.Hero;
                p_hero.SelfCharacterName = Character.CharacterName.Mordecai;
                p_hero.AttackBasic = Attack(1, 1);
                p_hero.SpecialAttack1 = Attack(5, 10);
            });
            Host.Step();
            return hero;
        }

        [Fact]
        public void SpecialAttackBlocksInputUntilItsAnimationEnds()
        {
            World();
            // The clip name for Mordecai's first special comes from GameStrings, so the sprite has
            // a 1 second clip that HandleAttack1 can play.
            string special = GameStrings.For[Character.CharacterName.Mordecai].AnimationSpecial1;
            Hero hero = MakeHero(new Dictionary<string, float> { { "IDLE", 1 }, { special, 1 } });

            hero.HandleAttack1();
            Assert.True(hero.BlockingInput);
            // Half a second into the special, a move order is ignored: the hero stays in the
            // attack state and input stays blocked.
            Wait(0.5f);
            hero.HandleMove(new Vector3(3, 0, 0));
            Assert.Same(hero.StateAttack, hero.GetCurrentState());
            Assert.True(hero.BlockingInput);

            // At 1.2 seconds the 1 second clip has ended: input is free, the hero is idle,
            // CurrentAttackData is back to the basic attack, and a move now sets the move state
            // moving.
            Wait(0.7f);
            Assert.False(hero.BlockingInput);
            Assert.Same(hero.StateIdle, hero.GetCurrentState());
            Assert.Same(hero.AttackBasic, hero.CurrentAttackData);
            hero.HandleMove(new Vector3(3, 0, 0));
            Assert.True(hero.StateMove.IsMoving);
        }
    }
}
