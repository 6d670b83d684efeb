/*
 * Receives named animation events as strings through SendAnimationEvent and turns each into an
 * action on the linked Character: a projectile, a melee or area hit, a minion spawn, a summon
 * attack, a buff, or a hero's return to base. Unknown names fall through the switch and do
 * nothing, and no event has any effect while _character is unassigned. Start must run before any
 * EVENT_ATTACK_SUMMON arrives, because the queue is created there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExSpriteAnimationEventListener : MonoBehaviour {

    public Character _character;

    private Queue<AttackData> _attackData;

	// Use this for initialization
	public void Start () 
    {
        _attackData = new Queue<AttackData>();	
	}
	
	// Do attack from animation event 
    private void DoAttackSummon()
    {
        // Takes the oldest queued entry, which is the one just added, since each summon event
        // enqueues and dequeues in the same call.
        if (_attackData.Count > 0) {
            _character.AttackSummon(_attackData.Dequeue());
        }
    }

    public void SendAnimationEvent(string p_event)
    {
        if (_character == null) {
            return;
        }
    
        switch (p_event) {
            case "EVENT_SHOOT":
                _character.ThrowProjectile();
                break;
            case "EVENT_MELEE_ATTACK":
                // A positive Area turns the melee hit into an area hit centred on the attacker's
                // own position. Otherwise only TargetCharacter is hit, so it must be set when a
                // non-area melee event fires.
                if (_character.CurrentAttackData.Area > 0)
                {
                    GameController.OnAreaHit(_character.CurrentAttackData, _character, _character.transform.position);
                }
                else
                {
                    if (_character.TargetCharacter.gameObject.activeInHierarchy)
                    {
                        _character.TargetCharacter.OnHit(_character.CurrentAttackData, _character);
                    }
                    else
                    {
                        // An inactive target is dropped instead of being hit.
                        _character.TargetCharacter = null;
                    }
                }
                break;
            case "EVENT_SPAWN":
                _character.SpawnMinions();
                break;
            case "EVENT_ATTACK_SUMMON":
                if (_character.CurrentAttackData != null) {
                    // Queued and then dequeued at once, so the queue is empty again afterwards
                    // unless AttackSummon throws.
                    _attackData.Enqueue(_character.CurrentAttackData);
                    this.DoAttackSummon();
                }
                break;
            case "EVENT_BUFF":
                _character.ApplyAttackEffect(null);
                break;
            case "EVENT_RETURN":
                // Only Hero characters react to EVENT_RETURN; for any other character the cast
                // yields null and the event is ignored.
                var hero = _character as Hero;
                if(hero != null)
                {
                    hero.ReturnToBase();
                }
                break;
        }
    }
}
