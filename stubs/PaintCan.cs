// Stand-in for the PaintCan mod: its plugin and the API Offscreen Arrows calls by reflection.
using System.Collections.Generic;
using BepInEx;
using UnityEngine;

namespace PaintCan
{
    [BepInPlugin("stickfight.paintcan", "PaintCan", "1.0.0")]
    public class Plugin : BaseUnityPlugin { }

    public static class PaintCanApi
    {
        // Each fighter's pattern; a fighter without one is painted as usual.
        public static readonly Dictionary<Controller, Sprite> Patterns = new Dictionary<Controller, Sprite>();
        public static readonly List<Sprite> Prepared = new List<Sprite>();

        public static Sprite PatternedSprite(Controller c, Sprite shape)
        {
            Sprite pattern;
            return Prepared.Contains(shape) && Patterns.TryGetValue(c, out pattern) ? pattern : null;
        }

        public static void PrepareSprite(Sprite shape) { Prepared.Add(shape); }
    }
}
