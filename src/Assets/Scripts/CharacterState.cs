/*
 * Base state for a Character state machine. Init only forwards to Fsm<Character>.StateBase, and
 * the attack, damage, interrupt and destroy hooks are empty virtuals for concrete states to
 * override.
 */
using UnityEngine;

/// <summary>
/// Generic states for Character State Machine.
/// </summary>
public class CharacterState : Fsm<Character>.StateBase
{
    public override void Init(Character owner, Fsm<Character> fsm)
    {
        base.Init(owner, fsm);
    }

    public virtual void SpecialAttack() { }

    public virtual void InterruptState() { }

    public virtual void Attack() { }

    public virtual void Attacked() { }

    public virtual void Damage(int p_damage) { }

    public virtual void Destroy() { }
}
