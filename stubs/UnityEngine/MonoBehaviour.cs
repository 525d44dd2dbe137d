// Part of the stand-in for Unity's engine: script components, with coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> running;
        internal Messages.ForType messages;

        /// <summary>Runs the routine to its first yield now; null (with an error) if the object is inactive.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (destroyed || go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Scheduler.Start(this, routine);
        }
        public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(this, routine, null); }
        public void StopCoroutine(Coroutine routine) { Scheduler.Stop(this, null, routine); }
        public void StopAllCoroutines() { Scheduler.Stop(this, null, null); }
    }
}
