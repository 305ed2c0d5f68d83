/*
 * State machine tied to one VGameObject. It can fan an animator progress notification out to its
 * trunk state and to every branch state that is a VGameObjectState.
 */
using UnityEngine;
using Dalmevia;

namespace Dalmevia
{
    public class VGameObjectMachine : VStateMachine
    {
        protected VGameObject _gameobject;

        public VGameObjectMachine(VGameObject gb)
        {
            _gameobject = gb;
        }

        public VGameObject gameobject
        {
            get { return _gameobject; }
        }

        public T GetGameObject<T>() where T : VGameObject
        {
            // Returns null when the held object isn't a T.
            return _gameobject as T;
        }

        protected void OnAnimatorNormalizedUpdate(bool isInTransition, int layer, AnimatorStateInfo info)
        {
            if (trunkState is VGameObjectState)
                (trunkState as VGameObjectState).OnAnimatorNormalizedUpdate(isInTransition, layer, info);

            // max is read once, so branches added during a notification aren't reached in this
            // pass.
            for (int i = 0, max = _branchStates.Count; i < max; i++)
            {
                if (_branchStates[i] is VGameObjectState)
                    (_branchStates[i] as VGameObjectState).OnAnimatorNormalizedUpdate(isInTransition, layer, info);
            }
        }
    }
}
