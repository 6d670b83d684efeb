/*
 * Drives a boss character whose attacks come from configurable phases, choosing the active phase
 * each frame once StartBoss has been called. GetNextPhase rates the phases against the boss's
 * health ratio and its distance to the current target, and returns null when the choice is
 * unchanged. On a switch, Update stores the outgoing phase's remaining cooldown and attack index
 * and restores the incoming phase's, so each phase resumes its own rotation. GetNextAttack cycles
 * through the active phase's attack list, and the boss prefers targets that are already fighting
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Boss : Character
{
    /// <summary>
    /// Scanned in order by GetNextPhase, which skips null entries; Init still gives null entries
    /// saved state under the dummy key.
    /// </summary>
    public BossPhase[] BossPhases;

    private BossPhase m_currentPhase;
    /// <summary>
    /// Dictionary keys cannot be null, so this instance is used as the key wherever the phase is
    /// null, including state saved while no phase was current.
    /// </summary>
    private BossPhase m_dummyPhase;
    private int m_currentAttackIndex;

    /// <summary>
    /// Cooldown left on each phase when it was switched away from; 0 means nothing is saved, and
    /// Update then uses that phase's TimeBetweenActions.
    /// </summary>
    private Dictionary<BossPhase, float> m_savedCooldown;
    private Dictionary<BossPhase, int> m_savedAttackIndex;

    private bool m_startBoss;

    public BossPhase CurrentPhase
    {
        get { return m_currentPhase; }
    }

    public override void Init()
    {
        base.Init();
        m_currentPhase = null;
        AttackBasic = null;
        m_currentAttackIndex = 0;
        AttackBasicCooldown = 0;
        // A new BossPhase created at runtime on each Init, so state saved before an earlier Init
        // is discarded along with the old dictionaries.
        m_dummyPhase = ScriptableObject.CreateInstance("BossPhase") as BossPhase;
        m_savedCooldown = new Dictionary<BossPhase, float>();
        m_savedAttackIndex = new Dictionary<BossPhase, int>();
        foreach (BossPhase phase in BossPhases)
        {
            m_savedCooldown[phase ?? m_dummyPhase] = 0;
            m_savedAttackIndex [phase ?? m_dummyPhase] = 0;
        }
        // m_currentPhase is null here, so whatever GetNextPhase picks is returned unchanged; it
        // stays null if no phase qualifies, for example when every phase is ranged and there is no
        // target yet.
        m_currentPhase = GetNextPhase();
    }

    protected override void StartFsm()
    {
        _stateIdle = new BossStateIdle();
        _stateAttack = new CharacterStateAttack();
        _stateMove = new CharacterStateMove();
        _stateDeath = new BossStateDeath();
        Fsm<Character>.StateBase[] statesMap = new Fsm<Character>.StateBase[]
        {
            StateIdle,
            StateMove,
            StateAttack,
            StateDeath
        };
        // Boss-specific idle and death states replace the generic ones, while move and attack
        // reuse the shared character states; the machine starts idle.
        _fsm = new Fsm<Character>(this, statesMap, StateIdle);
    }

    public void GetNextAttack()
    {
        // With no phase or an empty attack list, the boss has no basic attack and no cooldown.
        if (m_currentPhase == null || m_currentPhase.AttackList == null || m_currentPhase.AttackList.Length <= 0)
        {
            AttackBasic = null;
            AttackBasicCooldown = 0;
            return;
        }
        // Pre-increments, then wraps: with 3 attacks and index 2, the index becomes 3 and 3 % 3
        // gives 0. Init leaves the index at 0, so the first call selects attack 1, not attack 0.
        m_currentAttackIndex = ++m_currentAttackIndex%m_currentPhase.AttackList.Length;
        AttackBasic = m_currentPhase.AttackList [m_currentAttackIndex];
        AttackBasicCooldown = m_currentPhase.TimeBetweenActions;
    }

    protected void Start()
    {
        // Fires as soon as the boss object starts, whether or not StartBoss has been called.
        GameEventController.FireEvent(GameEventType.WallFall, gameObject);
    }

    public override void Update()
    {
        // Until StartBoss is called, neither phase selection nor the base character update runs.
        if (!m_startBoss)
        {
            return;
        }
        BossPhase phase = GetNextPhase();
        if (phase != null)
        {
            // Saves the outgoing phase's progress. The cooldown is read from m_attackBasicCooldown
            // here, while the restore below writes through AttackBasicCooldown.
            m_savedCooldown[m_currentPhase ?? m_dummyPhase] = m_attackBasicCooldown;
            m_savedAttackIndex [m_currentPhase ?? m_dummyPhase] = m_currentAttackIndex;

            m_currentPhase = phase;
            // Init added a key for every non-null phase, so this lookup finds an entry.
            int attackIndex = m_savedAttackIndex[phase];
            m_currentAttackIndex = attackIndex;
            AttackBasic = phase.AttackList [attackIndex];
            float cooldown = m_savedCooldown[phase];
            // A saved cooldown of 0 or less is replaced by the phase's TimeBetweenActions, so
            // entering a phase for the first time, or with its cooldown used up, still waits one
            // full interval.
            AttackBasicCooldown = cooldown > 0 ? cooldown : m_currentPhase.TimeBetweenActions;
        }
        base.Update();
    }

    public override void UpdateAttackTarget()
    {
        // A missing, invalid or hero target is always replaced by whatever GetAttackTarget
        // returns.
        if (m_targetCharacter == null || !IsValidTarget(m_targetCharacter) || m_targetCharacter.SelfCharacterType == CharacterType.Hero)
        {
            m_targetCharacter = GetAttackTarget();
        }
        else if (m_targetCharacter.TargetCharacter != this)
        {
            // When the current target is busy with someone else, the boss switches only if the
            // candidate is targeting the boss; otherwise it keeps its current target.
            Character c = GetAttackTarget();
            if (c.TargetCharacter == this)
            {
                m_targetCharacter = c;
            }
        }
    }

    /// <summary>
    /// Threshold phases (HealthPercent &gt; 0) qualify once health divided by max health is at or
    /// below HealthPercent / 100, and a qualifying threshold phase outranks any phase without a
    /// threshold. Among threshold phases the lowest threshold wins: at 20% health, phases at 50 and
    /// 30 both qualify, and 30 is chosen in either order. Ranged phases need a target strictly
    /// closer than MaximumRange, and the smallest range wins.
    /// </summary>
    private BossPhase GetNextPhase()
    {
        BossPhase nextPhase = null;
        foreach (BossPhase phase in BossPhases)
        {
            if (phase == null)
            {
                continue;
            }
            if (phase.HealthPercent > 0)
            {
                // On verifie si on est dans la bonne tranche de points de vie
                if (CurrentStats.Health / GetMaxHealth() <= phase.HealthPercent / 100)
                {
                    // On verifie d'abord si le seuil d'évolution est plus bas (plus "évolué")
                    if (nextPhase != null)
                    {
                        // Skips a threshold higher than the current pick's; an earlier pick
                        // without a threshold does not block this phase.
                        if (nextPhase.HealthPercent > 0 && phase.HealthPercent > nextPhase.HealthPercent)
                        {
                            continue;
                        }
                    }

                    // Puis on verifie si la phase a une portee
                    if (phase.MaximumRange > 0)
                    {
                        // On verifie que la portee est correcte
                        if (TargetCharacter == null)
                        {
                            continue;
                        }
                        if (phase.MaximumRange > Vector3.Distance(TargetCharacter.transform.position, transform.position))
                        {
                            // La portee est correcte, on verifie si c'est la plus proche
                            if (nextPhase != null)
                            {
                                if (nextPhase.MaximumRange > 0 && phase.MaximumRange > nextPhase.MaximumRange)
                                {
                                    // La portee n'est pas la plus proche
                                    continue;
                                }
                            }
                            nextPhase = phase;
                        }
                    }
                    else
                        // ...sinon OK
                    {
                        nextPhase = phase;
                    }
                }
            }
            else
            {
                // La phase actuelle n'a pas de seuil d'évolution
                if (nextPhase != null)
                {
                    if (nextPhase.HealthPercent > 0)
                    {
                        continue; // On fait une évolution en priorité
                    }
                }
                // On verifie si la phase a une portee
                if (phase.MaximumRange > 0)
                {
                    // On verifie que la portee est correcte
                    if (TargetCharacter == null)
                    {
                        continue;
                    }
                    if (phase.MaximumRange > Vector3.Distance(TargetCharacter.transform.position, transform.position))
                    {
                        // La portee est correcte, on verifie si c'est la plus proche
                        if (nextPhase != null)
                        {
                            if (nextPhase.MaximumRange > 0 && phase.MaximumRange > nextPhase.MaximumRange)
                            {
                                // La portee n'est pas la plus proche
                                continue;
                            }
                        }
                        nextPhase = phase;
                    }
                }
                else
                    // ...sinon OK
                {
                    // Acts only as a default: it never replaces an earlier pick, but a later
                    // ranged or threshold phase can still replace it.
                    if (nextPhase == null)
                    {
                        nextPhase = phase;
                    }
                }
            }
        }
        // Null means keep the current phase, both when the winner is already current and when
        // nothing qualifies, so once the boss has a phase it never drops back to none.
        return (nextPhase == m_currentPhase) ? null : nextPhase;
    }

    public void StartBoss()
    {
        m_startBoss = true;
    }
}
