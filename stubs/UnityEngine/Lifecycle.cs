// Part of the stand-in for Unity's engine: Awake on activation, coroutine stops on deactivation, and destruction.
namespace UnityEngine
{
    static class Lifecycle
    {
        /// <summary>A component's object became active in the scene: Awake once, then its enable hook.</summary>
        internal static void Activate(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken)
            {
                b.awoken = true;
                // Scripts get Awake here but no OnEnable. Deactivation below only stops
                // coroutines, with no OnDisable. Unity calls OnEnable right after Awake, and
                // OnDisable when an enabled script's object stops being active in the hierarchy.
                Messages.Call(b, Messages.Of(b).Awake);
            }
            if (!c.destroyed && c.go.activeInHierarchy) c.OnActivated();
        }

        /// <summary>The object's activeInHierarchy flipped; passes it down to the children it affects.</summary>
        internal static void ActiveChanged(GameObject g, bool nowActive)
        {
            if (g.isAsset || g.destroyed) return;
            foreach (var c in g.components.ToArray())
            {
                if (c.destroyed) continue;
                if (nowActive) { if (!g.activeInHierarchy) return; Activate(c); }
                else if (c is MonoBehaviour b) b.StopAllCoroutines();
            }
            foreach (var child in g.transform.children.ToArray())
                if (child.go.active) ActiveChanged(child.go, nowActive);
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted; destroy the game object instead."); return; }
            var owner = obj as GameObject ?? (obj as Component)?.go;
            if (owner != null && owner.isAsset && !Engine.LoadingAssets) { Debug.LogError("Destroying assets is not permitted: " + obj.name); return; }
            if (!Engine.pending.Contains(obj)) Engine.pending.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (var c in g.components.ToArray()) if (c is MonoBehaviour b) Ending(b);
                foreach (var child in g.transform.children.ToArray()) DestroyNow(child.go);
                foreach (var c in g.components) c.destroyed = true;
                g.destroyed = true;
                g.transform.parentT?.children.Remove(g.transform);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b) Ending(b);
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Ending(MonoBehaviour b)
        {
            if (b.destroyed) return;
            b.StopAllCoroutines();
            // Only OnDestroy runs here. Unity calls OnDisable before OnDestroy on an enabled
            // script whose object is active.
            if (b.awoken) Messages.Call(b, Messages.Of(b).OnDestroy);
        }
    }
}
