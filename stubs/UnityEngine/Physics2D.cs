// Stand-in for the Unity engine's 2D physics (not the real engine): box colliders answer point
// queries; nothing moves or collides.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
    }

    public static class Physics2D
    {
        // Enabled box colliders on active objects in the layer mask whose world box holds the point.
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = -1)
        {
            var hits = new List<Collider2D>();
            foreach (var g in GameObject.all)
            {
                if (!g.activeInHierarchy || (layerMask & 1 << g.layer) == 0)
                    continue;
                Vector3 pos = g.transform.position, scale = g.transform.lossyScale;
                foreach (var c in g.components)
                {
                    if (c is BoxCollider2D box && box.enabled
                        && Math.Abs(point.x - pos.x - box.offset.x * scale.x) <= Math.Abs(box.size.x * scale.x) / 2
                        && Math.Abs(point.y - pos.y - box.offset.y * scale.y) <= Math.Abs(box.size.y * scale.y) / 2)
                        hits.Add(box);
                }
            }
            return hits.ToArray();
        }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName) => layerName == "UI" ? 5 : layerName == "Default" ? 0 : -1;
    }
}
