// Stand-in for the StickRounds mod: its plugin and the static state Compat reads by reflection.
using BepInEx;

namespace StickRounds
{
    [BepInPlugin("stickfight.stickrounds", "StickRounds", "1.0.0")]
    public class Plugin : BaseUnityPlugin { }

    public static class RoundsMode
    {
        public static bool Active;
        public static bool Armed { get; set; }
    }

    public static class CardPick
    {
        public static bool Picking;
    }
}
