namespace ObdaZa
{
    using System.Collections.Generic;
    using UnityEngine;

    public class FSMSystem
    {
        private List<FSMStateBase> statelist;

        /// <summary>
        /// ID 0 is reserved: it is never a real state, and a 0 from GetOutputState means no target.
        /// </summary>
        private ushort currentStateID;
        public ushort CurrentStateID { get { return currentStateID; } }

        private FSMStateBase currentState;
        public FSMStateBase CurrentState { get { return currentState; } }


        public FSMSystem()
        {
            statelist = new List<FSMStateBase>();
        }

        /// <summary>
        /// This method places new states inside the FSM,
        /// or prints an ERROR message if the state was already inside the List.
        /// First state added is also the initial state.
        /// </summary>
        public void AddState(params FSMStateBase[] states)
        {
            // Only the first batch added to an empty FSM picks the initial state, which is entered
            // at once; later batches never change the current state.
            FSMStateBase firstState = null;

            if(states == null)
            {
                Debug.LogError("FSM ERROR: Null reference is not allowed");
                return;
            }

            // When the FSM is empty, states must hold at least one element.
            if (statelist.Count == 0)
            {
                firstState = states[0];
            }

            for (ushort i = 0; i < states.Length; ++i)
            {
                AddState(states[i]);
            }

            if (firstState != null)
            {
                currentState = firstState;
                currentStateID = firstState.ID;

                firstState.DoEnter();
            }
        }

        /// <summary>
        /// A duplicate ID is logged and skipped, so the state added first with that ID stays.
        /// </summary>
        private void AddState(FSMStateBase s)
        {
            // Check whether a state with the same ID was already added
            for (int i = 0; i < statelist.Count; ++i)
            {
                if (statelist[i].ID == s.ID)
                {
                    Debug.LogError("FSM ERROR: Impossible to add state " + s.ID.ToString() +
                                   " because state has already been added");
                    return;
                }
            }

            statelist.Add(s);
        }

        /// <summary>
        /// This method delete a state from the FSM List if it exists, 
        /// or prints an ERROR message if the state was not on the List.
        /// </summary>
        public void DeleteState(ushort id)
        {
            // Check for NullTransition
            if (id == 0)
            {
                Debug.LogError("FSM ERROR: NullStateID is not allowed for a real state");
                return;
            }

            // Search the List and delete the state if it's inside it
            for (int i = 0; i < statelist.Count; ++i)
            {
                // AddState keeps IDs unique, so removing the first match removes the only one.
                if (statelist[i].ID == id)
                {
                    statelist.Remove(statelist[i]);
                    return;
                }
            }
            Debug.LogError("FSM ERROR: Impossible to delete state " + id.ToString() +
                           ". It was not on the list of states");
        }

        /// <summary>
        /// This method tries to change the state the FSM is in based on
        /// the current state and the transition passed. If current state
        /// doesn't have a target state for the transition passed  
        /// an ERROR message is printed.
        /// </summary>
        public void PerformTransition(ushort transid)
        {
            // Check for NullTransition
            if (transid == 0)
            {
                // A zero transition is only logged and the lookup below still runs; currentState
                // must already exist, which needs an earlier AddState.
                Debug.LogError("FSM ERROR: NullTransition is not allowed for a real transition");
            }

            // Check if the currentState has the transition passed as argument
            ushort id = currentState.GetOutputState(transid);
            // No target for this transition, so the current state is left as it is.
            if (id == 0)
            {
                Debug.LogWarning("FSM Warning: State " + currentStateID.ToString() + 
                    " does not have a target state  for transition " + transid.ToString());
                return;
            }

            // Update the currentStateID and currentState            
            currentStateID = id;
            // The ID is updated before the search; if no listed state has it, currentStateID
            // changes but currentState stays.
            foreach (FSMStateBase state in statelist)
            {
                if (state.ID == currentStateID)
                {
                    // Do the post processing of the state before setting the new one
                    currentState.DoBeforeLeaving();

                    // The new state copies data after the old one has run its leaving logic and
                    // before the new one is entered.
                    state.CopyStateData(currentState);

                    currentState = state;

                    // Reset the state to its desired condition before it can reason or act
                    currentState.DoEnter();
                    break;
                }
            }
        }

        /// <summary>
        /// Afterwards the list is null, so any further AddState, DeleteState or PerformTransition
        /// call throws.
        /// </summary>
        public void release()
        {
            for(int i = 0; i < statelist.Count; ++i)
            {
                statelist[i] = null;
            }
            statelist.Clear();
            statelist = null;
        }
    }
}
