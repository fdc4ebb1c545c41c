// The start: a console host that plays the engine's part and no more. It builds the Stage and CharaEdit
// scenes with the objects that the game's scripts find by name (as the editor's scene files would hold
// them), a Main Camera and the Prefabs/NumberRect prefab, then reads input lines, each a thing a player
// or the device does, and runs the frames each one takes. The commands are listed in README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Program {

    /// <summary>
    /// The loaded scene's objects by name, inactive ones included.
    /// </summary>
    private static readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();

    public static void Main() {
        Setup();
        string line;
        while ((line = Console.ReadLine()) != null) {
            Console.WriteLine("> " + line);
            Run(line);
        }
    }

    public static void Setup() {
        SceneManager.builders["Stage"] = BuildStage;
        SceneManager.builders["CharaEdit"] = BuildCharaEdit;
        GameObject cell = Make("NumberRect");
        cell.AddComponent<SpriteRenderer>();
        cell.AddComponent<NumberRect>();
        Make("Fixed", cell);
        Make("Highlight", cell);
        for (int i = 1; i <= 9; i++) {
            Make("Temp" + i, cell).AddComponent<SpriteRenderer>();
        }
        Resources.AddPrefab("Prefabs/NumberRect", cell);
    }

    private static GameObject Make(string name, GameObject parent = null) {
        var obj = new GameObject(name);
        obj.transform.SetParent(parent?.transform);
        objects[name] = obj;
        return obj;
    }

    private static void BuildScene() {
        objects.Clear();
        Make("Main Camera").AddComponent<Camera>().orthographicSize = 4.5f;
    }

    private static void BuildStage() {
        BuildScene();
        GameObject board = Make("Board");
        board.AddComponent<SpriteRenderer>().bounds = new Bounds { size = new Vector3(9, 9, 0) };
        board.AddComponent<Board>();
        Make("CharaName").AddComponent<Text>();
        Make("Pointer");
        Make("InputMode").AddComponent<Toggle>();
        for (int i = 1; i <= 9; i++) {
            Make("Complete" + i, Make("No" + i)).AddComponent<Image>();
        }
    }

    private static void BuildCharaEdit() {
        BuildScene();
        var manager = Make("CharaEditManager").AddComponent<CharaEditManager>();
        Make("FromChara").AddComponent<Image>();
        Make("ToChara").AddComponent<Image>();
        Make("FromName").AddComponent<Text>();
        Make("ToName").AddComponent<Text>();
        Make("Update").AddComponent<Button>();
        Make("GroupList").AddComponent<Dropdown>().onValueChanged.AddListener(index => manager.OnValueChangedGroupList());
        for (int i = 1; i <= 9; i++) {
            GameObject slot = Make("No" + i);
            slot.AddComponent<Image>();
            slot.AddComponent<CharaFrom>();
            Make("BoldNo" + i, slot);
        }
        for (int i = 1; i <= 12; i++) {
            GameObject chara = Make("Chara" + i);
            chara.AddComponent<Image>();
            chara.AddComponent<CharaTo>();
            Make("Bold" + i, chara);
        }
    }

    /// <summary>
    /// Runs one input line, then the frames it takes: the pending scene load, Start of new objects,
    /// coroutines to their end, and at least one Update.
    /// </summary>
    public static void Run(string line) {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try {
            switch (words.FirstOrDefault()) {
            case null:
                return;
            case "scene":
                if (2 < words.Length) {
                    Data.instance.stageId = int.Parse(words[2]);
                }
                SceneManager.LoadScene(words[1]);
                break;
            case "tap":
                var eventData = new PointerEventData { position = new Vector2(float.Parse(words[1]), float.Parse(words[2])) };
                UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().OfType<IPointerClickHandler>().First().OnPointerClick(eventData);
                break;
            case "press":
                Press(words[1], words[2], words.Skip(3).ToArray());
                break;
            case "toggle":
                GameObject.Find(words[1]).GetComponent<Toggle>().isOn ^= true;
                break;
            case "select":
                GameObject.Find(words[1]).GetComponent<Dropdown>().value = int.Parse(words[2]);
                break;
            case "key":
                Input.releasedKey = Enum.Parse<KeyCode>(words[1]);
                break;
            case "platform":
                Application.platform = Enum.Parse<RuntimePlatform>(words[1]);
                break;
            case "show":
                if (GameObject.Find("Board") != null) {
                    ShowStage();
                } else if (GameObject.Find("CharaEditManager") != null) {
                    ShowCharaEdit();
                }
                return;
            default:
                throw new ArgumentException("unknown command " + words[0]);
            }
            do {
                MonoBehaviour.RunFrame();
            } while (MonoBehaviour.isBusy);
        } catch (Exception e) {
            Console.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
    }

    /// <summary>
    /// Calls a public method of a scene object's component, else of a class: static, or of its static
    /// instance. Prints the result.
    /// </summary>
    private static void Press(string target, string method, string[] args) {
        object self = GameObject.Find(target)?.GetComponent<MonoBehaviour>();
        Type type = self?.GetType() ?? typeof(Board).Assembly.GetType(target) ?? throw new ArgumentException("no " + target);
        self ??= type.GetField("instance")?.GetValue(null);
        MethodInfo info = type.GetMethods().First(m => m.Name == method && m.GetParameters().Length == args.Length);
        if (self == null && !info.IsStatic) {
            throw new ArgumentException("no " + target + " in this scene");
        }
        ParameterInfo[] parameters = info.GetParameters();
        object result = info.Invoke(self, args.Select((arg, i) => Convert.ChangeType(arg, parameters[i].ParameterType)).ToArray());
        if (info.ReturnType != typeof(void)) {
            Console.WriteLine(result is IEnumerable items && !(result is string) ? string.Join(" ", items.Cast<object>()) : result ?? "null");
        }
    }

    private static string SpriteName(Sprite sprite) {
        return sprite == null ? "none" : sprite.name.Replace("Sprites/block/", "").Replace("Sprites/", "");
    }

    /// <summary>
    /// The column and row under a world position: the board is 9 units wide at the origin, row 0 on top.
    /// </summary>
    private static (int, int) CellAt(Vector3 position) {
        return ((int)Math.Floor(position.x + 4.5f), (int)Math.Floor(4.5f - position.y));
    }

    private static bool Active(string name, int child) {
        return objects[name].transform.GetChild(child).gameObject.activeSelf;
    }

    /// <summary>
    /// The grid row by row: each cell's character (. for blank), * for a given, # for a highlight;
    /// then the pencil marks by column and row, the pointer's cell, the name label and the completion
    /// marks shown.
    /// </summary>
    private static void ShowStage() {
        var grid = new string[9, 9];
        var marks = new List<string>();
        foreach (NumberRect rect in UnityEngine.Object.FindObjectsOfType<NumberRect>()) {
            Transform cell = rect.transform;
            (int x, int y) = CellAt(cell.position);
            var value = rect.GetComponent<SpriteRenderer>();
            grid[x, y] = (value.enabled ? SpriteName(value.sprite) : "  .  ")
                + (cell.GetChild(0).gameObject.activeSelf ? "*" : " ") + (cell.GetChild(1).gameObject.activeSelf ? "#" : " ");
            var temps = Enumerable.Range(1, 9).Where(i => cell.GetChild(i + 1).GetComponent<SpriteRenderer>().enabled);
            if (temps.Any()) {
                marks.Add("marks " + x + "," + y + ": " + string.Join(" ", temps));
            }
        }
        for (int y = 0; y < 9; y++) {
            Console.WriteLine(string.Join(" ", Enumerable.Range(0, 9).Select(x => grid[x, y])));
        }
        marks.ForEach(Console.WriteLine);
        (int pointerX, int pointerY) = CellAt(objects["Pointer"].transform.position);
        Console.WriteLine("pointer: " + pointerX + "," + pointerY);
        Console.WriteLine("name: " + objects["CharaName"].GetComponent<Text>().text);
        var complete = Enumerable.Range(1, 9).Where(i => objects["Complete" + i].GetComponent<Image>().enabled);
        Console.WriteLine("complete: " + string.Join(" ", complete));
    }

    /// <summary>
    /// The slots (* chosen), the group and its options, the candidates (- hidden, * chosen), both
    /// previews and whether Update is enabled.
    /// </summary>
    private static void ShowCharaEdit() {
        Console.WriteLine("slots: " + string.Join("  ", Enumerable.Range(1, 9).Select(i => i + ":"
            + SpriteName(objects["No" + i].GetComponent<Image>().sprite) + " "
            + objects["No" + i].GetComponent<CharaFrom>().GetName() + (Active("No" + i, 0) ? "*" : ""))));
        var groupList = objects["GroupList"].GetComponent<Dropdown>();
        Console.WriteLine("group: " + groupList.captionText.text + " (" + string.Join(", ", groupList.options) + ")");
        Console.WriteLine("candidates: " + string.Join("  ", Enumerable.Range(1, 12).Select(i => i + ":"
            + (!objects["Chara" + i].activeSelf ? "-" : SpriteName(objects["Chara" + i].GetComponent<Image>().sprite) + " "
            + objects["Chara" + i].GetComponent<CharaTo>().GetName() + (Active("Chara" + i, 0) ? "*" : "")))));
        Console.WriteLine("from: " + SpriteName(objects["FromChara"].GetComponent<Image>().sprite) + " " + objects["FromName"].GetComponent<Text>().text);
        Console.WriteLine("to: " + (objects["ToChara"].activeSelf
            ? SpriteName(objects["ToChara"].GetComponent<Image>().sprite) + " " + objects["ToName"].GetComponent<Text>().text : "hidden"));
        Console.WriteLine("update: " + (objects["Update"].GetComponent<Button>().interactable ? "enabled" : "disabled"));
    }
}
