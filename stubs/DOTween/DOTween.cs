// Replacement for the DOTween tween library (DG.Tweening): only the local rotation tween and DOKill that the doors call.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public static class ShortcutExtensions
    {
        class Tween
        {
            public Transform target;
            public Vector3 from, to;
            public float duration, elapsed;
        }

        // The hidden behaviour that steps every tween once a frame.
        class TweenRunner : MonoBehaviour
        {
            void Update()
            {
                foreach (Tween t in tweens.ToArray())
                {
                    t.elapsed += Time.deltaTime;
                    float k = Mathf.Min(t.elapsed / t.duration, 1f);
                    t.target.localEulerAngles = t.from + (t.to - t.from) * k;
                    if (k >= 1f)
                    {
                        tweens.Remove(t);
                    }
                }
            }
        }

        static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner runner;

        // FastBeyond360: from the current local euler angles by the whole difference, no shortest path.
        // Fast: the shortest way, each angle turning by at most 180 degrees.
        public static void DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            Vector3 from = target.localEulerAngles;
            if (mode == RotateMode.Fast)
            {
                endValue = from + new Vector3(Shortest(endValue.x - from.x), Shortest(endValue.y - from.y), Shortest(endValue.z - from.z));
            }
            if (runner == null)
            {
                tweens.Clear();
                runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }
            tweens.Add(new Tween { target = target, from = from, to = endValue, duration = duration });
        }

        static float Shortest(float angle) => Mathf.Repeat(angle + 180, 360) - 180;

        public static void DOKill(this Transform target)
        {
            tweens.RemoveAll(t => t.target == target);
        }
    }
}
