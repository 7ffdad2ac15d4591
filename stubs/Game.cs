// Stand-in for Stick Fight: The Game's own classes, with the members the plugin reads.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Controller : MonoBehaviour
{
    public int playerID;
}

public class ControllerHandler : MonoBehaviour
{
    public static ControllerHandler Instance;
    public List<Controller> players = new List<Controller>();
    public Material[] colors;

    void Awake() { Instance = this; }
}

public class CharacterInformation : MonoBehaviour
{
    public bool isDead;
}

public class Torso : MonoBehaviour { }

public class SetColorWhenDamaged : MonoBehaviour
{
    public Color startColor;
}

public static class PauseManager
{
    public static bool isPaused;
}

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    public static bool inFight;
    public static bool stillInMenu;
    public TextMeshProUGUI winText;

    void Awake() { Instance = this; }
}
