using System;
using System.Collections.Generic;
using UnityEngine;

// available game events
public enum GameEventType
{
	/// <summary>
	/// Values double as indices into the receiver array, so each must stay small and non-negative.
	/// </summary>
	OnGameStarted      = 0,
	OnGameOver		   = 1,
	OnScoreChanged     = 2,
    OnLevelFailed	   = 3,
    OnLevelStart	   = 4,
	OnHintReady		   = 5,
	OnAchievement      = 6,
	OnLifeLost         = 7,
    OnAnimationCompleted = 8,
    OnDifficultyChanged = 9,
    OnFBPost           = 10,
    OnFBInvite         = 11,
    OnSharePressed     = 12,
    OnPowerAttackEnd   = 13,
    OnPowerAttackStart = 14,
    OnRestartPressed = 15,
    OnPause = 16,
    OnResume = 17,
    OnReviewButtonPressed = 18,
    OnHintCooldown = 19,
    OnFBShare = 20,
    OnLevelRestart = 21,
    /// <summary>
    /// 22 is unused. Names after All number on from 24, so WallFall is 24 and SpecialAttack is 41.
    /// </summary>
    OnAny = 23,
    All = OnAny,
    WallFall, MinionKilled, TowerDestroyed, BaseDestroyed, BossKilled, HeroDeath, LevelUp, HeroSwap, GameWon, GameCompleted,
    TutorialStep, TutorialFinished, Move, TowerRepaired, AchievementUnlocked, SettingsChanged, Score3Stars, SpecialAttack
}

/// <summary>
/// This is a game object that allows you to bind certain game events to methods
/// 
/// This is to minimize the need to couple multiple objects to each other
/// </summary>
public class GameEventController : MonoBehaviour
{
    /// <summary>
    /// Struct that holds our event handling info for each game event type.
    /// </summary>
    class GameEventHandler
    {
        /// <summary>
        /// Held as a plain reference, so a destroyed target stays registered until it is
        /// unregistered.
        /// </summary>
        public GameObject Target;
        public string Message;

        public GameEventHandler(GameObject p_target, string p_message)
        {
            Target = p_target;
            Message = p_message;
        }

        public void Invoke(object[] p_params)
        {
            if (Target != null)
            {
                // The whole array arrives as one object[] argument. DontRequireReceiver means a
                // target without the method is silently ignored.
                Target.SendMessage(Message, p_params, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    // store a reference to each receiver of a particular event
    static List<GameEventHandler>[] m_eventReceivers;

    /// <summary>
    /// Static constructor
    /// </summary>
    static GameEventController()
    {
        // The array is sized by the largest value plus one, not by the number of names, because
        // values have gaps. With SpecialAttack = 41 that gives 42 lists.
        int count = 0;
        foreach( GameEventType val in Enum.GetValues(typeof(GameEventType)) )
        {
            if((int)val > count)
            {
                count = (int)val;
            }
        }
        count++;

        m_eventReceivers = new List<GameEventHandler>[count];

        for (int i = 0; i < m_eventReceivers.Length; ++i)
        {
            m_eventReceivers[i] = new List<GameEventHandler>();
        }
    }

    /// <summary>
    /// Registers an object to receive game events.
    /// </summary>
    /// <param name="p_target">The object to receive notifications.</param>
    /// <param name="p_type">The type of event to receive.</param>
    /// <param name="p_messageToSend">Message to send to the object when the event fires</param>
    public static void RegisterForEvent(GameObject p_target, GameEventType p_type, string p_messageToSend = null)
    {
        // The default message is the enum name, so OnPause calls a method named "OnPause".
        if (string.IsNullOrEmpty(p_messageToSend))
        {
            p_messageToSend = p_type.ToString();
        }

        // Duplicates are not checked. Registering twice invokes the target twice per fire.
        m_eventReceivers[(int)p_type].Add(new GameEventHandler(p_target, p_messageToSend));
    }

    /// <summary>
    /// Removes the game object as an event listener.
    /// </summary>
    /// <param name="p_target">The object to remove as a listener.</param>
    /// <param name="p_type">The type of event to stop listening for.</param>
    public static void UnregisterForEvent(GameObject p_target, GameEventType p_type)
    {
        // Every handler for this target on this event is dropped, whatever its message.
        m_eventReceivers[(int)p_type].RemoveAll((GameEventHandler handler) => handler.Target == p_target);
    }

    /// <summary>
    /// Fires an event.  This will execute the message associated by the registration for the event.
    /// </summary>
    /// <param name="p_event">Game event to fire.</param>  
    public static void FireEvent(GameEventType p_event, params object[] p_params)
    {
        // Count is re-read each pass, so handlers added during dispatch run in the same call.
        for (int i = 0; i < m_eventReceivers[(int)p_event].Count; ++i)
        {
            GameEventHandler handler = m_eventReceivers[(int)p_event][i];
            handler.Invoke( p_params );
        }
        
        // OnAny receivers get every fired event, with its type prepended.
        for(int i = 0; i < m_eventReceivers[(int)GameEventType.OnAny].Count; ++i)
        {
            // A null params array becomes empty so the copy below has a length.
            if (p_params == null)
            {
                p_params = new object[0];
            }

            // For example, FireEvent(OnScoreChanged, 10) sends [OnScoreChanged, 10] to OnAny
            // receivers.
            object[] newParams = new object[p_params.Length + 1];

            newParams[0] = p_event;
            Array.Copy(p_params, 0, newParams, 1, p_params.Length);
            GameEventHandler handler = m_eventReceivers[(int)GameEventType.OnAny][i];
            handler.Invoke( newParams );
        }
    }
}
