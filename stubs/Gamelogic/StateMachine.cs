// Stand-in for the Gamelogic extensions' state machine, written from GameController's calls.
using System;
using System.Collections.Generic;

namespace Gamelogic.Extensions
{
    public class StateMachine<TLabel>
    {
        class State
        {
            public Action onStart, onUpdate, onStop;
        }

        readonly Dictionary<TLabel, State> states = new Dictionary<TLabel, State>();
        TLabel current;
        bool hasState;

        public void AddState(TLabel label, Action onStart, Action onUpdate = null, Action onStop = null)
        {
            states[label] = new State { onStart = onStart, onUpdate = onUpdate, onStop = onStop };
        }

        // Stops the old state, then starts the new one; a label never added runs nothing.
        public TLabel CurrentState
        {
            get { return current; }
            set
            {
                if (hasState) Run(current, s => s.onStop);
                current = value;
                hasState = true;
                Run(current, s => s.onStart);
            }
        }

        public void Update()
        {
            Run(current, s => s.onUpdate);
        }

        void Run(TLabel label, Func<State, Action> handler)
        {
            State state;
            if (states.TryGetValue(label, out state) && handler(state) != null) handler(state)();
        }
    }
}
