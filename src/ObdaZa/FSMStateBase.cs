// ObdaZa's FSM state base: a ushort state id (0 = none) and a transition -> target-state table.
using System.Collections.Generic;
using UnityEngine;

namespace ObdaZa
{
    /// <summary>
    /// Subclasses set stateID in their own code; the base never assigns it, so it stays 0 until
    /// they do.
    /// </summary>
    public abstract class FSMStateBase
    {
        protected Dictionary<ushort, ushort> map = new Dictionary<ushort, ushort>();
        protected ushort stateID;
        public ushort ID { get { return stateID; } }

        public void AddTransition(ushort trans, ushort id)
        {
            // 0 means none for both transitions and states, and GetOutputState returns 0 for a
            // missing transition, so a stored 0 could not be told apart from no entry.
            if (trans == 0 || id == 0)
            {
                Debug.LogError("FSMState ERROR: NullTransition/NullStateID is not allowed");
                return;
            }
            // The first target registered for a transition stays; later ones are logged and
            // dropped.
            if (map.ContainsKey(trans))
            {
                Debug.LogError("FSMState ERROR: State " + stateID + " already has transition " + trans);
                return;
            }
            map.Add(trans, id);
        }

        /// <summary>
        /// The casts keep the values, so DownloaderTranID.stop and timeout both become 5, and
        /// adding both to one state logs the duplicate error.
        /// </summary>
        public void AddTransition(DownloaderTranID trans, DownloaderStateID id) { AddTransition((ushort)trans, (ushort)id); }

        public void AddTransition(ResHandlerTranID trans, ushort id) { AddTransition((ushort)trans, id); }

        /// <summary>The state the FSM goes to on this transition, or 0 if there is none.</summary>
        public ushort GetOutputState(ushort trans)
        {
            ushort id;
            return map.TryGetValue(trans, out id) ? id : (ushort)0;
        }

        public virtual void DoEnter() { }
        public virtual void DoBeforeLeaving() { }
        public virtual void CopyStateData(FSMStateBase state) { }
        public virtual void Reason() { }
        public virtual void Act() { }
    }
}
