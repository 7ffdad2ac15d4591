using System;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using InControl;
using UnityEngine;

namespace SFQoL
{
    // Optional cooperation with StickRounds, looked up by reflection so neither mod
    // depends on the other. These shared members are the whole contract.
    internal static class Compat
    {
        static bool searched;
        static FieldInfo roundsActive;
        static PropertyInfo roundsArmed;
        static FieldInfo cardPicking;
        static bool cardSearched;

        static Type RoundsType(string name)
        {
            PluginInfo info;
            if (!Chainloader.PluginInfos.TryGetValue("stickfight.stickrounds", out info) || info.Instance == null)
                return null;
            // Returns null rather than throwing when the type is absent.
            return info.Instance.GetType().Assembly.GetType(name, false);
        }

        static void Find()
        {
            if (searched) return;
            var rounds = RoundsType("StickRounds.RoundsMode");
            // During the first frame a miss is retried, since the other plugin may not be
            // registered yet. After that a miss is final.
            searched = rounds != null || Time.frameCount > 1;   // absence is cached too
            if (rounds == null) return;
            // Non-public statics are included, so visibility changes on the other side don't hide
            // them.
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
            roundsActive = rounds.GetField("Active", all);
            roundsArmed = rounds.GetProperty("Armed", all);
        }

        // Armed covers the mode-pick and card screens, which are not 'in a fight'.
        public static bool Rounds
        {
            get
            {
                Find();
                try
                {
                    if (roundsArmed != null && (bool)roundsArmed.GetValue(null, null)) return true;
                    if (roundsActive != null && (bool)roundsActive.GetValue(null)) return true;
                }
                catch { }
                return false;
            }
        }

        // The between-round card/perk screen.
        public static bool CardScreen
        {
            get
            {
                if (!cardSearched)
                {
                    var card = RoundsType("StickRounds.CardPick");
                    // Same retry rule as Find: misses are retried only during the first frame.
                    cardSearched = card != null || Time.frameCount > 1;
                    if (card != null)
                        cardPicking = card.GetField("Picking",
                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                }
                try { return cardPicking != null && (bool)cardPicking.GetValue(null); }
                catch { return false; }
            }
        }

        // A rounds session is active and a match is under way.
        public static bool RoundsMatch
        {
            get
            {
                Find();
                try { return roundsActive != null && (bool)roundsActive.GetValue(null)
                        && !GameManager.stillInMenu; }
                catch { return false; }
            }
        }

        // True for a seat a bot is driving.
        public static bool IsBotDevice(InputDevice d)
        {
            // Matched by type name, so no reference to the bot's assembly is needed.
            return d != null && d.GetType().Name == "BotDevice";
        }
    }
}
