/*
 * Builds every fight prefab in code from small stat tables and caches each one under a string key,
 * so asking again returns the same object. Public factories such as Heroes, Minion, Tower and Boss
 * pick their stats, attacks and clips and hand them to Actor, which assembles the common character
 * parts. Attack, Stats and Clip create the data objects those factories combine, and ranged
 * attacks pull in the shared projectile prefab. Because factories call one another inside Get,
 * building one prefab can first build another, as a boss builds its summon minion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Kind = Character.CharacterType;
using Name = Character.CharacterName;

/// <summary>
/// The prefabs of the fight, made once and kept: heroes, minions, towers, bosses and the projectile. A character
/// holds its animation controller, a sprite whose clips' events deal the hits (ExSpriteAnimationEventListener), a
/// collider child on its layer (the collider's parent is the character), hit and projectile pivots, a life bar and
/// its feedbacks.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// Layers 8 to 11; the enemy layer is also used by the scenes' lane trigger mask.
    /// </summary>
    public const int PlayerLayer = 8, TowerLayer = 9, EnemyLayer = 10, BaseLayer = 11;

    /// <summary>Minions by letter (M melee, R ranged, H hot dog, G golem, P paper): health, speed, range, damage, cooldown, ranged, xp, score.</summary>
    private static readonly float[][] s_minions =
    {
        new[] { 30f, 1.2f, 1.2f, 4f, 1f, 0f, 5f, 50f },
        new[] { 20f, 1.2f, 3.5f, 3f, 1.5f, 1f, 5f, 60f },
        new[] { 40f, 1.8f, 1.2f, 8f, 1f, 0f, 8f, 80f },
        new[] { 40f, 1f, 1.5f, 6f, 1.5f, 0f, 10f, 100f },
        new[] { 25f, 1.5f, 3f, 5f, 1.2f, 1f, 8f, 80f }
    };
    /// <summary>
    /// Same order as the letter string "MRHGP"; Of turns a name back into its letter by its index
    /// here.
    /// </summary>
    private static readonly Name[] s_minionNames = { Name.EnemyMelee, Name.EnemyRanged, Name.EnemyHotDog, Name.GolemMinion, Name.PaperMinion };
    /// <summary>
    /// Same order as "RAIL".
    /// </summary>
    private static readonly Name[] s_towerNames = { Name.TowerRanged, Name.TowerArea, Name.TowerSlow, Name.TowerLaser };
    /// <summary>
    /// Each actor gets a feedback entry for each of these names; Hero looks up level_up among them.
    /// </summary>
    private static readonly string[] s_feedbacks = { "self_damage", "enable_slow", "disable_slow", "disable_invincible", "summon", "spawn",
        "target_default", "target_selection", "tower_selected", "base_selected", "teleport_end", "level_up" };
    /// <summary>
    /// One cache for the whole process, and all keys share it: enum names, hero names, popup names
    /// and scene names.
    /// </summary>
    private static readonly Dictionary<string, GameObject> s_made = new Dictionary<string, GameObject>();

    /// <summary>The prefab p_key, made by p_make in a batch (it never awakes) the first time it is asked for.</summary>
    public static GameObject Get(string p_key, Func<GameObject> p_make)
    {
        GameObject prefab;
        // On a miss the prefab is built through the host batch, and the value the callback left in
        // prefab is what gets cached and returned; on a hit p_make is not called.
        if (!s_made.TryGetValue(p_key, out prefab))
        {
            Host.Batch(() => prefab = Host.MakePrefab(p_make()));
            s_made[p_key] = prefab;
        }
        return prefab;
    }

    /// <summary>Mordecai (melee; area smash, long shot) and Rigby (ranged; invincibility, blast shot).</summary>
    public static GameObject[] Heroes()
    {
        // Mordecai: 120 health, speed 3, melee 10 damage every 0.8 s, a 3-wide area special and a
        // ranged 60-damage one. Rigby: 90 health, ranged 7 damage, a 5 s invincibility buff and a
        // ranged 40-damage blast of area 3.
        return new[]
        {
            Get("Mordecai", () => Hero(Name.Mordecai, 120f, 3f, 1.6f, Attack("mordecai_attack", 10f, 1.6f, 0.8f, false),
                Attack("mordecai_special_01", 30f, 3f, 8f, false, 3f), "EVENT_MELEE_ATTACK", Attack("mordecai_special_02", 60f, 6f, 12f, true), "EVENT_SHOOT")),
            Get("Rigby", () => Hero(Name.Rigby, 90f, 3.5f, 3.5f, Attack("rigby_attack", 7f, 3.5f, 0.8f, true),
                Attack("rigby_special_01", 0f, 0f, 10f, false, 0f, AttackData.Effect.INVINCIBLE, 5f), "EVENT_BUFF", Attack("rigby_special_02", 40f, 6f, 12f, true, 3f), "EVENT_SHOOT"))
        };
    }

    /// <summary>The minion of the letter p_kind (see s_minions); it walks its path (MoveAlongPath, AnchorToPath).</summary>
    public static GameObject Minion(char p_kind)
    {
        // A letter outside MRHGP gives index -1, and the array read below throws.
        int index = "MRHGP".IndexOf(p_kind);
        Name who = s_minionNames[index];
        return Get(who.ToString(), () =>
        {
            float[] n = s_minions[index];
            // The columns feed Stats as health, speed and range, then reward xp and score; the
            // minion's own xp is 0, and the attack's range equals the minion's range.
            Character minion = Actor<Character>(who.ToString(), who, Kind.Minion, true, EnemyLayer, 1f, Stats(n[0], n[1], n[2], 0, (int)n[6], (int)n[7]), null,
                Attack(who + "_attack", n[3], n[2], n[4], n[5] > 0f));
            minion.gameObject.AddComponent<MoveAlongPath>();
            minion.gameObject.AddComponent<AnchorToPath>();
            minion.gameObject.AddComponent<Minion>();
            // The hot dog is the only minion with a priority entry, which makes enemy bases its
            // first target.
            if (who == Name.EnemyHotDog)
            {
                minion.AttackPriorityList.Add(Kind.Base);
            }
            return minion.gameObject;
        });
    }

    /// <summary>The tower of the letter p_kind (R ranged, A area, I ice, L laser), with its enemy and its hero look.</summary>
    public static GameObject Tower(char p_kind)
    {
        // The letter must be upper case; the scenes upper-case the table letters before calling
        // this.
        int index = "RAIL".IndexOf(p_kind);
        Name who = s_towerNames[index];
        return Get(who.ToString(), () =>
        {
            // All four attacks are created but only the one at index is kept; the ice attack slows
            // for 3 s at intensity 0.5.
            AttackData attack = new[]
            {
                Attack("tower_shot", 8f, 4.5f, 1.2f, true), Attack("tower_blast", 6f, 4.5f, 2f, true, 2f),
                Attack("tower_ice", 3f, 4.5f, 1.5f, true, 0f, AttackData.Effect.SLOW, 3f, 0.5f), Attack("tower_laser", 15f, 5f, 2.5f, true)
            }[index];
            // Every tower has 80 health, the range of its attack, and rewards 10 xp and 150 score.
            Tower tower = Actor<Tower>(who.ToString(), who, Kind.Tower, true, TowerLayer, 1.5f, Stats(80f, 0f, attack.Range, 0, 10, 150, 10), null, attack);
            tower._animationsElement = Animations();
            // Both looks reuse the clip list of the character's sprite, so enemy and hero looks
            // play the same named clips.
            tower.TowerEnemy = Look(tower, "enemy");
            tower.TowerHero = Look(tower, "hero");
            // Towers prefer minions, then heroes, then bosses.
            tower.AttackPriorityList.AddRange(new[] { Kind.Minion, Kind.Hero, Kind.Boss });
            return tower.gameObject;
        });
    }

    /// <summary>
    /// The season's boss: a first phase that shoots and calls its minions (EVENT_SPAWN through its BossSpawner), and
    /// below half health a second that smashes around it and summons (EVENT_ATTACK_SUMMON).
    /// </summary>
    public static GameObject Boss(bool p_winter)
    {
        Name who = p_winter ? Name.BossWinter : Name.BossFall;
        return Get(who.ToString(), () =>
        {
            // The summon sends two minions of the season, 1 s apart; Minion builds or fetches that
            // prefab before the boss itself exists.
            AttackData summon = Attack("boss_summon", 0f, 6f, 4f, false, 0f, AttackData.Effect.SUMMON);
            summon.SummonPrefab = Minion(p_winter ? 'P' : 'G');
            summon.SummonQuantity = 2;
            summon.SummonDelay = 1f;
            // The boss has no basic attack, so its generic attack clip carries no event and its
            // four own clips fire the phase events. It has 300 health, a 6 range, and rewards 50
            // xp and 1000 score.
            Boss boss = Actor<Boss>(who.ToString(), who, Kind.Boss, true, EnemyLayer, 3f, Stats(300f, 0f, 6f, 0, 50, 1000), null, null,
                Clip("boss_shoot", "EVENT_SHOOT"), Clip("boss_spawn", "EVENT_SPAWN"), Clip("boss_smash", "EVENT_MELEE_ATTACK"), Clip("boss_summon", "EVENT_ATTACK_SUMMON"));
            boss.BossPhases = new[] { Phase(0f, Attack("boss_shoot", 12f, 6f, 4f, true), Attack("boss_spawn", 0f, 6f, 4f, false)),
                Phase(50f, Attack("boss_smash", 20f, 6f, 4f, false, 6f), summon) };
            return boss.gameObject;
        });
    }

    /// <summary>The prefab of the minion, tower or boss p_who.</summary>
    public static GameObject Of(Name p_who)
    {
        // Minion names are checked first, then the two bosses, and anything else is treated as a
        // tower; a name in none of these lists throws.
        int index = Array.IndexOf(s_minionNames, p_who);
        return index >= 0 ? Minion("MRHGP"[index]) : p_who == Name.BossFall || p_who == Name.BossWinter ? Boss(p_who == Name.BossWinter)
            : Tower("RAIL"[Array.IndexOf(s_towerNames, p_who)]);
    }

    /// <summary>
    /// One shared projectile: a trigger sphere of radius 0.3 that reaches its target in 0.4 s.
    /// </summary>
    public static GameObject Projectile()
    {
        return Get("Projectile", () =>
        {
            GameObject go = new GameObject("Projectile");
            go.AddComponent<exSprite>();
            SphereCollider sphere = go.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = 0.3f;
            go.AddComponent<Projectile>().TimeToHit = 0.4f;
            return go;
        });
    }

    public static AttackData Attack(string p_name, float p_damage, float p_range, float p_cooldown, bool p_ranged, float p_area = 0f,
        AttackData.Effect p_effect = AttackData.Effect.NONE, float p_time = 0f, float p_intensity = 0f)
    {
        // Each call creates a new AttackData, so no two characters share attack data except
        // through a cached prefab.
        AttackData attack = ScriptableObject.CreateInstance<AttackData>();
        attack.name = p_name;
        attack.Damage = p_damage;
        attack.Range = p_range;
        attack.Cooldown = p_cooldown;
        attack.AttackType = p_ranged ? AttackData.Type.RANGED : AttackData.Type.MELEE;
        attack.Area = p_area;
        attack.AttackEffect = p_effect;
        attack.EffectDurationTime = p_time;
        attack.AttackEffectIntensity = p_intensity;
        // Ranged attacks get the cached projectile, which is built on the first ranged attack
        // made.
        attack.ProjectilePrefab = p_ranged ? Projectile() : null;
        return attack;
    }

    public static BaseStats Stats(float p_health, float p_speed, float p_range, int p_xp, int p_rewardXp = 0, int p_score = 0, int p_cooldown = 0)
    {
        // Attack speed is fixed at 1 for everyone; reward xp, score and cooldown default to 0.
        return new BaseStats { m_health = p_health, m_speed = p_speed, m_range = p_range, m_attackSpeed = 1f, m_xp = p_xp, m_rewardXp = p_rewardXp, m_rewardScore = p_score, m_cooldown = p_cooldown };
    }

    /// <summary>A sprite clip; p_event (an ExSpriteAnimationEventListener event) fires at its middle. Idle and walk loop.</summary>
    public static exSpriteAnimClip Clip(string p_name, string p_event = null, float p_length = 1f)
    {
        exSpriteAnimClip clip = ScriptableObject.CreateInstance<exSpriteAnimClip>();
        clip.name = p_name;
        clip.length = p_length;
        // Names ending in idle (idle, deactivate_idle, egg_idle) and walk loop; every other clip
        // plays once.
        clip.wrapMode = p_name.EndsWith("idle") || p_name == "walk" ? WrapMode.Loop : WrapMode.Once;
        if (p_event != null)
        {
            // The event fires at half the clip's length: the 0.6 s attack clip fires at 0.3 s.
            clip.eventInfos.Add(new exSpriteAnimClip.EventInfo { time = p_length / 2f, methodName = "SendAnimationEvent", stringParam = p_event });
        }
        return clip;
    }

    /// <summary>A named node at a local position.</summary>
    public static GameObject Node(string p_name, Transform p_parent, float p_x = 0f, float p_y = 0f, float p_z = 0f)
    {
        GameObject go = Ui.Node(p_name, p_parent);
        // The position is local to p_parent, or world-space when p_parent is null.
        go.transform.localPosition = new Vector3(p_x, p_y, p_z);
        return go;
    }

    /// <summary>
    /// A character of p_kind: clips idle, walk, attack (its event shoots or hits), death and p_clips; its collider, a
    /// box of p_size, on a child in p_layer.
    /// </summary>
    public static T Actor<T>(string p_name, Name p_who, Kind p_kind, bool p_enemy, int p_layer, float p_size, BaseStats p_stats, BaseStats[] p_levelUps,
        AttackData p_attack, params exSpriteAnimClip[] p_clips) where T : Character
    {
        // Only minions and heroes can move. Characters built without an attack (bosses) get an
        // attack clip without an event. The level-up stats default to an empty array.
        GameObject go = new GameObject(p_name);
        go.layer = p_layer;
        go.AddComponent<CharacterAnimationController>()._animations = Animations();
        T actor = go.AddComponent<T>();
        actor.SelfCharacterName = p_who;
        actor.SelfCharacterType = p_kind;
        actor.m_isEnemy = p_enemy;
        actor.m_canMove = p_kind == Kind.Minion || p_kind == Kind.Hero;
        actor.AttackBasic = p_attack;
        actor.AttackPriorityList = new List<Kind>();
        CharacterStats stats = ScriptableObject.CreateInstance<CharacterStats>();
        stats.m_InitialStats = p_stats;
        stats.m_LevelUpStats = p_levelUps ?? new BaseStats[0];
        // The stats go into the character's m_stats field by name through Ui.Set.
        Ui.Set(actor, "m_stats", stats);
        Ui.Feedback(go, s_feedbacks);
        // Given clips come first, then the six standard ones; a ranged attack's clip fires
        // EVENT_SHOOT, and a melee one EVENT_MELEE_ATTACK.
        List<exSpriteAnimClip> clips = new List<exSpriteAnimClip>(p_clips) { Clip("idle"), Clip("walk"), Clip("death"), Clip("activate"), Clip("deactivate_idle"),
            Clip("attack", p_attack == null ? null : p_attack.AttackType == AttackData.Type.RANGED ? "EVENT_SHOOT" : "EVENT_MELEE_ATTACK", 0.6f) };
        Sprite(go.transform, clips).gameObject.AddComponent<ExSpriteAnimationEventListener>()._character = actor;
        BoxCollider body = Node("body", go.transform).AddComponent<BoxCollider>();
        body.gameObject.layer = p_layer;
        body.center = new Vector3(0f, 1f, 0f);
        // The collider box is p_size wide and deep and 2 tall; centred at y 1, it spans the ground
        // to y 2.
        body.size = new Vector3(p_size, 2f, p_size);
        // Hits land at y 1 and projectiles leave from y 1.5.
        actor.HitPivot = Node("hit", go.transform, 0f, 1f, 0f).transform;
        actor.ProjectilePivot = Node("muzzle", go.transform, 0f, 1.5f, 0f).transform;
        return actor;
    }

    /// <summary>
    /// Builds a hero with five levels of stats, a level-up effect, two specials, the return ability
    /// and the stat sheet used by the UI.
    /// </summary>
    private static GameObject Hero(Name p_who, float p_health, float p_speed, float p_range, AttackData p_attack, AttackData p_special1, string p_event1,
        AttackData p_special2, string p_event2)
    {
        GameStrings.HeroStrings strings = GameStrings.For[p_who];
        BaseStats[] levelUps = new BaseStats[5];
        FakeHeroStats fake = ScriptableObject.CreateInstance<FakeHeroStats>();
        fake.LevelUpStats = new FakeHeroStats.LevelUpStat[5];
        for (int i = 0; i < 5; i++)
        {
            // Each level adds 20 health and raises the xp value by 10: Mordecai gets 140, 160 and
            // so on up to 220 health, with xp 10 to 50.
            levelUps[i] = Stats(p_health + 20f * (i + 1), p_speed, p_range, 10 * (i + 1));
            // The five entries cast 0 to 4 to StatName; the first four add 1 and the last adds 20.
            fake.LevelUpStats[i] = new FakeHeroStats.LevelUpStat { Stat = (StatName)i, Value = i == 4 ? 20 : 1 };
        }
        Hero hero = Actor<Hero>(p_who.ToString(), p_who, Kind.Hero, false, PlayerLayer, 1f, Stats(p_health, p_speed, p_range, 0), levelUps, p_attack,
            Clip(strings.AnimationSpecial1, p_event1), Clip(strings.AnimationSpecial2, p_event2), Clip("hero_return", "EVENT_RETURN"));
        // The level_up item exists because Actor added every s_feedbacks name; it is set to spawn
        // the shared LevelUpEffect.
        FeedbackDispatcher.FeedbackItem levelUp = Array.Find(hero.GetComponent<FeedbackDispatcher>().Feedbacks, p_item => p_item.Name == "level_up");
        levelUp.Spawn = true;
        levelUp.Target = Get("LevelUpEffect", () =>
        {
            GameObject effect = Node("LevelUpEffect", null);
            effect.AddComponent<exSprite>();
            effect.AddComponent<GameEffect>().MoveToEffects = true;
            ParticleSystem sparks = Node("sparks", effect.transform).AddComponent<ParticleSystem>();
            // The particle duration is a field set by name through Ui.Set.
            Ui.Set(sparks, "m_duration", 1f);
            sparks.startLifetime = 0.5f;
            return effect;
        });
        hero.SpecialAttack1 = p_special1;
        hero.SpecialAttack2 = p_special2;
        // Returning to base is an attack with no damage, range or cooldown.
        hero.ReturnToBaseAbility = Attack("hero_return", 0f, 0f, 0f, false);
        hero.gameObject.AddComponent<NavMeshAgent>();
        fake.Health = p_health;
        fake.Strength = (int)p_attack.Damage;
        fake.Defense = 5;
        fake.Speed = p_speed;
        fake.Range = p_range;
        hero.FakeStats = fake;
        Node("Range", hero.transform).AddComponent<RangeController>();
        Node("LifeBar", hero.transform, 0f, 2.2f, 0f).AddComponent<LifeBar>();
        return hero.gameObject;
    }

    private static CharacterAnimation[] Animations()
    {
        // Each animation state maps to the clip named after its lower-cased enum name.
        return Array.ConvertAll((CharacterAnimation.CharacterAnimationState[])Enum.GetValues(typeof(CharacterAnimation.CharacterAnimationState)),
            p_state => new CharacterAnimation { State = p_state, AnimationClipName = p_state.ToString().ToLower() });
    }

    private static exSpriteAnimation Sprite(Transform p_parent, List<exSpriteAnimClip> p_clips)
    {
        GameObject go = Node("sprite", p_parent);
        go.AddComponent<exSprite>();
        exSpriteAnimation animation = go.AddComponent<exSpriteAnimation>();
        // The list is copied, but the clips in it are shared with the caller's list.
        animation.animations = new List<exSpriteAnimClip>(p_clips);
        return animation;
    }

    /// <summary>One look of a tower: its root, the body sprite playing the element clips, the cannon and its muzzle.</summary>
    private static Tower.TowerConfig Look(Tower p_tower, string p_side)
    {
        GameObject root = Node(p_side, p_tower.transform);
        exSpriteAnimation body = Sprite(root.transform, p_tower.GetComponentInChildren<exSpriteAnimation>().animations);
        Transform cannon = Node("cannon", body.transform, 0f, 1.5f, 0f).transform;
        // The cannon sits 1.5 up on the body and the muzzle 0.5 along its local x.
        return new Tower.TowerConfig { TowerRoot = root, TowerBody = body.transform, CannonPivot = cannon, ProjectilePivot = Node("muzzle", cannon, 0.5f, 0f, 0f).transform };
    }

    private static BossPhase Phase(float p_healthPercent, params AttackData[] p_attacks)
    {
        // Every phase waits 4 s between actions; HealthPercent is 0 for the first boss phase and
        // 50 for the second.
        BossPhase phase = ScriptableObject.CreateInstance<BossPhase>();
        phase.AttackList = p_attacks;
        phase.HealthPercent = p_healthPercent;
        phase.TimeBetweenActions = 4f;
        return phase;
    }
}
