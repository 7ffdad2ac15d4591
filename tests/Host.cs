// The host's part for the tests: a fresh scene each test, the plugin loaded as BepInEx loads it,
// frames run as Unity runs them. The stand-in mods stay registered, as Compat and Arrows cache their look-ups.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using OffscreenArrows;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class Host
{
    protected const string Cfg = "BepInEx/config/stickfight.offscreenarrows.cfg";
    static readonly GameObject Mods = new GameObject("Mods");
    protected ControllerHandler Handler;

    static Host()
    {
        Chainloader.PluginInfos["stickfight.stickrounds"] = new PluginInfo { Instance = Mods.AddComponent<StickRounds.Plugin>() };
        Chainloader.PluginInfos["stickfight.paintcan"] = new PluginInfo { Instance = Mods.AddComponent<PaintCan.Plugin>() };
    }

    protected Host()
    {
        // This wipes everything but Mods. Destroying a parent also destroys its children, and a
        // second Destroy of the same object is ignored.
        foreach (var go in Resources.FindObjectsOfTypeAll<GameObject>())
            if (go != Mods) Object.Destroy(go);
        PauseManager.isPaused = GameManager.stillInMenu = false;
        GameManager.inFight = true;
        StickRounds.RoundsMode.Active = StickRounds.RoundsMode.Armed = StickRounds.CardPick.Picking = false;
        Camera.main = new GameObject("Main Camera").AddComponent<Camera>();
        Camera.main.orthographicSize = 10f;
        Handler = new GameObject("ControllerHandler").AddComponent<ControllerHandler>();
        // There are two slot colours, and the second is half transparent. The tests expect slot
        // colours to come out opaque, and white past the end.
        Handler.colors = new[] { new Material { color = new Color(1f, 0f, 0f) }, new Material { color = new Color(0f, 0f, 1f, 0.5f) } };
        Directory.CreateDirectory(Path.GetDirectoryName(Cfg));
        // With no config file, each Load starts from defaults unless it is given text.
        File.Delete(Cfg);
    }

    protected static Plugin Load(string cfg = null)
    {
        if (cfg != null) File.WriteAllText(Cfg, cfg);
        var plugin = new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        Chainloader.PluginInfos[Plugin.Guid] = new PluginInfo { Instance = plugin };
        return plugin;
    }

    // A fighter with its torso at x,y in world units; body is its colour as the game keeps it, if any.
    protected Controller Fighter(float x, float y, Color? body = null)
    {
        var c = new GameObject("Player").AddComponent<Controller>();
        // playerID is the fighter's index in Handler.players.
        c.playerID = Handler.players.Count;
        c.gameObject.AddComponent<CharacterInformation>();
        var torso = new GameObject("Torso").AddComponent<Torso>();
        torso.transform.SetParent(c.transform, false);
        torso.transform.position = new Vector3(x, y, 0f);
        if (body != null)
            torso.gameObject.AddComponent<SpriteRenderer>().gameObject.AddComponent<SetColorWhenDamaged>().startColor = body.Value;
        Handler.players.Add(c);
        return c;
    }

    // One frame; each step is a whole number of heartbeats, so pins are at their plain size.
    protected static void Frame()
    {
        Time.frameCount++;
        Time.unscaledTime += Mathf.PI / 3f;
        foreach (var b in Resources.FindObjectsOfTypeAll<MonoBehaviour>())
        {
            // Only non-public LateUpdate methods run here.
            var late = b.GetType().GetMethod("LateUpdate", BindingFlags.Instance | BindingFlags.NonPublic);
            if (late != null) late.Invoke(b, null);
        }
    }

    protected static Dictionary<Controller, Image> Pins()
    {
        return Traverse.Create(GameObject.Find("OffscreenArrows").GetComponent<Arrows>()).Field("arrows").GetValue<Dictionary<Controller, Image>>();
    }

    // The fighter's pin while it shows, else null.
    protected static Image Pin(Controller c)
    {
        Image pin;
        // pin != null uses Unity's null rule, so a destroyed image counts as no pin.
        return Pins().TryGetValue(c, out pin) && pin != null && pin.gameObject.activeSelf ? pin : null;
    }
}
