namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A state of an RGStateMachine. Begin runs on entry and End on exit; each machine update
    /// calls Reason (which may change state) and then Update of the current state.
    /// </summary>
    public abstract class RGState<T>
    {
        protected RGStateMachine<T> _machine;
        protected T _context;

        internal void SetMachineAndContext(RGStateMachine<T> machine, T context)
        {
            _machine = machine;
            _context = context;
        }

        public virtual void Begin()
        {
        }

        public virtual void Reason()
        {
        }

        public abstract void Update(float deltaTime);

        public virtual void End()
        {
        }
    }
}
