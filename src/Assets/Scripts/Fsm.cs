/// <summary>
/// State machine: the next state is set, then entered (the current one left, even if the same) by ChangeState
/// or by the next Update.
/// </summary>
public class Fsm<T>
{
    public class StateBase
    {
        protected T m_owner;
        protected Fsm<T> m_fsm;

        public virtual void Init(T owner, Fsm<T> fsm)
        {
            m_owner = owner;
            m_fsm = fsm;
        }

        public virtual void Enter() { }

        public virtual void Update() { }

        public virtual void Exit() { }
    }

    private StateBase m_current;
    private StateBase m_next;

    public StateBase CurrentState
    {
        get { return m_current; }
    }

    public Fsm(T p_owner, StateBase[] p_states, StateBase p_first)
    {
        foreach (StateBase state in p_states)
        {
            state.Init(p_owner, this);
        }
        m_next = p_first;
    }

    public void SetNextState(StateBase p_state)
    {
        m_next = p_state;
    }

    public void ChangeState()
    {
        StateBase next = m_next;
        m_next = null;
        if (next == null)
        {
            return;
        }
        if (m_current != null)
        {
            m_current.Exit();
        }
        m_current = next;
        m_current.Enter();
    }

    public void Update()
    {
        ChangeState();
        if (m_current != null)
        {
            m_current.Update();
        }
    }
}
