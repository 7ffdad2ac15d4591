// Does the host's part, as BepInEx inside Stick Fight would, on the stand-ins in stubs/:
// a scene with one fighter per argument (torso x,y in world units), the plugin loaded, a few frames run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using OffscreenArrows;
using UnityEngine;
using UnityEngine.UI;

var positions = new List<Vector3>();
foreach (var arg in args)
{
    var xy = arg.Split(',');
    float x, y;
    // Any malformed argument empties the list so the usage is printed. Parsing uses the invariant
    // culture, so "1.5,2" means x 1.5, y 2 under any locale.
    if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
        || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
    {
        positions.Clear();
        break;
    }
    positions.Add(new Vector3(x, y, 0f));
}
if (positions.Count == 0)
{
    Console.WriteLine("usage: dotnet run --project example -- x,y [x,y ...]   (each a fighter's torso position in world units)");
    return 1;
}

// The scene: a main camera at the origin, size 10, and one fighter per argument.
var cam = new GameObject("Main Camera").AddComponent<Camera>();
cam.orthographicSize = 10f;
Camera.main = cam;
var ch = new GameObject("ControllerHandler").AddComponent<ControllerHandler>();
// Slot colours repeat past four fighters, so fighter 4 takes slot 0's colour again.
var slots = new[] { new Color(1f, 0.85f, 0.2f), new Color(0.2f, 0.4f, 1f), new Color(1f, 0.2f, 0.2f), new Color(0.2f, 0.8f, 0.2f) };
ch.colors = new Material[positions.Count];
for (int i = 0; i < positions.Count; i++)
{
    var c = new GameObject("Player" + i).AddComponent<Controller>();
    c.playerID = i;
    c.gameObject.AddComponent<CharacterInformation>();
    var torso = new GameObject("Torso").AddComponent<Torso>();
    torso.transform.SetParent(c.transform, false);
    torso.transform.position = positions[i];
    var body = new GameObject("Body").AddComponent<SpriteRenderer>();
    body.transform.SetParent(c.transform, false);
    body.gameObject.AddComponent<SetColorWhenDamaged>().startColor = slots[i % slots.Length];
    ch.colors[i] = new Material { color = slots[i % slots.Length] };
    ch.players.Add(c);
}
// Pins show only during a fight or in the menu.
GameManager.inFight = true;

// Load the plugin as the chainloader does.
var plugin = new GameObject("BepInEx_Manager").AddComponent<Plugin>();
Chainloader.PluginInfos[Plugin.Guid] = new PluginInfo { Instance = plugin };

// A few frames: advance time, then LateUpdate on each live behaviour.
for (int frame = 0; frame < 3; frame++)
{
    Time.frameCount++;
    Time.unscaledTime += 1f / 60f;
    // This finds LateUpdate whether it is public or not.
    foreach (var b in Resources.FindObjectsOfTypeAll<MonoBehaviour>())
    {
        var late = b.GetType().GetMethod("LateUpdate", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (late != null) late.Invoke(b, null);
    }
}

// Traverse reads the field by its name, so renaming the field breaks this line.
var pins = Traverse.Create(GameObject.Find("OffscreenArrows").GetComponent<Arrows>()).Field("arrows").GetValue<Dictionary<Controller, Image>>();
foreach (var c in ch.players)
{
    Image pin;
    // playerID equals the fighter's index, and every argument became a fighter, so args[playerID]
    // is that fighter's own argument.
    var at = "fighter " + c.playerID + " at " + args[c.playerID];
    if (!pins.TryGetValue(c, out pin) || !pin.gameObject.activeSelf)
        Console.WriteLine(at + ": no pin");
    else
        Console.WriteLine(at + ": pin at " + pin.rectTransform.anchoredPosition + ", size "
            + pin.rectTransform.sizeDelta.y.ToString("F1", CultureInfo.InvariantCulture) + ", angle "
            + pin.rectTransform.localRotation.eulerAngles.z.ToString("F1", CultureInfo.InvariantCulture)
            + ", colour " + SFQoL.Ui.Hex(pin.color));
}
return 0;
