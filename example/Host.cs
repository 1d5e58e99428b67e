// The host's part: plays the Unity engine for this game. Unity builds each scene and prefab from files
// that are not in this repository; here each scene is built in code with the objects, components,
// fields and wiring the scene would give, then the stand-in's frame driver runs it.
using System;
using System.Collections.Generic;
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public static class Host
{
    static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>
    {
        { "MapPage", MapScene.Build },
        { "Level1", Level1Scene.Build },
        { "Level2", Level2Scene.Build },
        { "Level3", Level3Scene.Build },
        { "Level4", Level4Scene.Build },
        { "Level5", Level5Scene.Build },
        { "Level6", Level6Scene.Build },
    };

    static GameObject _prefabs;
    static List<GameObject> _roots = new List<GameObject>();

    public static IEnumerable<string> SceneNames => Scenes.Keys;
    public static bool HasScene(string name) => Scenes.ContainsKey(name);
    public static string CurrentScene => SceneManager.GetActiveScene().name;

    /// <summary>Clears the engine, registers the prefabs and loads the scene as the engine does.</summary>
    public static void Start(string scene)
    {
        FrameDriver.Reset();
        _prefabs = new GameObject("Prefabs");
        _prefabs.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(_prefabs);
        CommonPrefabs.Register();
        Level1Scene.RegisterPrefabs();
        Level2Scene.RegisterPrefabs();
        Level3Scene.RegisterPrefabs();
        Level4Scene.RegisterPrefabs();
        Level5Scene.RegisterPrefabs();
        Level6Scene.RegisterPrefabs();
        SceneManager.sceneLoaded += (s, mode) => BuildScene(s.name);
        SceneManager.LoadScene(scene);
    }

    static void BuildScene(string name)
    {
        _roots.Clear();
        Debug.Log("scene loaded: " + name);
        Scenes[name]();
        // The scene's fields are all set before any Awake runs, as when Unity loads a scene file.
        foreach (var root in _roots)
        {
            root.SetActive(true);
        }
    }

    public static void Run(float seconds) => FrameDriver.Run(seconds);

    /// <summary>A scene root, kept inactive until the whole scene is built.</summary>
    public static GameObject Root(string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        _roots.Add(go);
        return go;
    }

    /// <summary>A prefab root registered for Resources.Load under path.</summary>
    public static GameObject Prefab(string path)
    {
        var go = Obj(path.Substring(path.LastIndexOf('/') + 1), _prefabs.transform);
        Resources.Register(path, go);
        return go;
    }

    public static GameObject Obj(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>A UI object at (x, y) of its parent.</summary>
    public static RectTransform Rect(string name, Transform parent, float x, float y, bool active = true)
    {
        var rect = (RectTransform)Obj(name, parent, active).transform;
        rect.anchoredPosition = new Vector2(x, y);
        return rect;
    }

    public static T Add<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    public static T Add<T>(Component to) where T : Component => to.gameObject.AddComponent<T>();

    /// <summary>An armature that plays the clips anims, with its animator.</summary>
    public static Armature Arm(string name, Transform parent, params string[] anims)
    {
        var arm = Add<Armature>(name, parent);
        arm.animator = Add<Animator>(arm);
        arm.anims = anims;
        return arm;
    }

    /// <summary>A box collider at local (x, y), size wide and height high (a square where height is 0).</summary>
    public static BoxCollider2D Box(string name, Transform parent, float x, float y, float size = 1, float height = 0)
    {
        var box = Add<BoxCollider2D>(name, parent);
        box.transform.localPosition = new Vector3(x, y, 0);
        box.size = new Vector2(size, height > 0 ? height : size);
        return box;
    }

    /// <summary>A dragged tool at (x, y) of its parent showing the sprite of its name: each drag step whose trigger
    /// point is over one of the targets raises hover.</summary>
    public static CollisionTriggerTool Tool(string name, Transform parent, float x, float y, UnityAction<CollisionTriggerTool> hover,
        params Collider2D[] targets)
    {
        var rect = Rect(name, parent, x, y);
        Add<Image>(rect).sprite = Sprite(name);
        Add<UGUIDrag>(rect);
        var tool = Add<CollisionTriggerTool>(rect);
        tool.targets = targets;
        tool.onHover.AddListener(hover);
        return tool;
    }

    /// <summary>A story of count lines: line i says text + i in the voice voice + i, the heads taking turns.</summary>
    public static T Story<T>(string name, Transform parent, StoryBottomText bottom, Sprite[] heads, string voice, string text, int count,
        bool active = true) where T : LevelStoryBase
    {
        var story = Add<T>(name, parent, active);
        story.bottomText = bottom;
        story.headIcons = heads;
        story.lines = new List<SoundTimeLinePlayer.TimeLineData>();
        for (var i = 1; i <= count; i++)
        {
            story.lines.Add(new SoundTimeLinePlayer.TimeLineData { filePath = voice + i, text = text + i, timeLine = i % heads.Length + 1 });
        }
        return story;
    }

    /// <summary>The board a paint popup's stickers sit on: a UI-layer collider (a sticker dropped off it goes)
    /// holding the sticker container.</summary>
    public static Transform Board(Transform parent)
    {
        var board = Obj("Board", parent);
        board.layer = LayerMask.NameToLayer("UI");
        board.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
        return Obj("Stickers", board.transform).transform;
    }

    /// <summary>A button on the object, wired as the scene file wires it: a click raises the call. A call on the
    /// prefab's own objects points into each copy made of it.</summary>
    public static Button Button(Component on, UnityAction call)
    {
        var button = on.gameObject.AddComponent<Button>();
        button.onClick.AddListener(call);
        return button;
    }

    public static Button Button(string name, Transform parent, UnityAction call) => Button(Obj(name, parent).transform, call);

    /// <summary>A bar of n buttons named prefix1..n, each with a child "Icon" showing the sprite prefix1..n; a click on
    /// one raises the call with it.</summary>
    public static RectTransform Buttons(string name, Transform parent, string prefix, int n, UnityAction<GameObject> call)
    {
        var bar = Rect(name, parent, 0, 0);
        bar.sizeDelta = new Vector2(100, 100 * n);
        for (var i = 1; i <= n; i++)
        {
            var button = Rect(prefix + i, bar, 0, 100 * (1 - i));
            Add<Image>("Icon", button).sprite = Sprite(prefix + i);
            Button(button, () => call(button.gameObject));
        }
        return bar;
    }

    /// <summary>A paint popup's parts under root: its canvas (returned), pattern, sticker board, the pattern and
    /// sticker buttons, each handing its icon's sprite on, and the close button.</summary>
    public static RenderTexturePainter PaintParts(PaintPopUp paint, Transform root)
    {
        var canvas = Add<RenderTexturePainter>("Canvas", root);
        paint.pattern = Add<SpriteRenderer>("Pattern", root);
        paint.stickerContainer = Board(root);
        Buttons("Patterns", root, "Pattern", 3, b => paint.ChangePattern(Icon(b)));
        Buttons("Stickers", root, "Sticker", 3, b => paint.AddSticker(Icon(b)));
        Button("CloseBtn", root, paint.Close);
        return canvas;
    }

    static Sprite Icon(GameObject button) => button.transform.Find("Icon").GetComponent<Image>().sprite;

    /// <summary>A story's bottom text: the head icon at (headX, 0), the text, and its next button.</summary>
    public static StoryBottomText BottomText(Transform parent, float headX = 0)
    {
        var bottom = Add<StoryBottomText>("BottomText", parent);
        bottom.headIcon = Add<Image>("HeadIcon", bottom.transform);
        bottom.headIcon.transform.localPosition = new Vector3(headX, 0, 0);
        bottom.text = Add<Text>("Text", bottom.transform);
        Button("NextBtn", bottom.transform, bottom.OnNextBtnClick);
        return bottom;
    }

    public static Sprite Sprite(string name)
    {
        var sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one * 0.5f);
        sprite.name = name;
        return sprite;
    }

    /// <summary>A player's drag of a tool from where it is to a world point, one drag step a frame (30 by default:
    /// half a second, a finger's pace).</summary>
    public static void Drag(Component tool, Vector3 to, int steps = 30)
    {
        var from = tool.transform.position;
        Move(tool, Enumerable.Range(1, steps).Select(i => Vector3.Lerp(from, to, (float)i / steps)));
    }

    /// <summary>A player's rub: the tool taken to each point in turn and rubbed there for some frames, one drag step a
    /// frame, then let go.</summary>
    public static void Rub(Component tool, int frames, params Vector3[] points)
    {
        Move(tool, points.SelectMany(p => Enumerable.Range(0, frames).Select(i => p + new Vector3(i % 2 * 0.1f, 0, 0))));
    }

    // The finger down on the tool, through the path one frame a step, then up. As in Unity, a tool that got
    // deactivated meanwhile gets no more drag events.
    static void Move(Component tool, IEnumerable<Vector3> path)
    {
        if (!Reaches(tool))
            return;
        var data = new PointerEventData { position = tool.transform.position };
        foreach (var h in tool.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
        foreach (var point in path)
        {
            data.position = point;
            Input.mousePosition = point;
            if (tool.gameObject.activeInHierarchy) foreach (var h in tool.GetComponents<IDragHandler>()) h.OnDrag(data);
            FrameDriver.RunFrame();
        }
        if (tool.gameObject.activeInHierarchy) foreach (var h in tool.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
    }

    /// <summary>As with Unity's event system: nothing is reached that is hidden or under the block layer (only a popup
    /// opened after it lies above it), nor an image whose raycast is off.</summary>
    static bool Reaches(Component target)
    {
        var graphic = target.GetComponent<Graphic>();
        if (!target.gameObject.activeInHierarchy || (graphic && !graphic.raycastTarget))
            return false;
        var block = (GameObject.Find("BlockLayer") ?? GameObject.Find("BlockLayer2"))?.transform;
        for (var t = target.transform; block && t; t = t.parent)
            if (t.parent == block.parent)
                return t.GetSiblingIndex() > block.GetSiblingIndex();
        return !block;
    }

    /// <summary>A player's tap on an object: pointer down, up and click.</summary>
    public static void Tap(Component target)
    {
        if (!Reaches(target))
            return;
        var data = new PointerEventData { position = target.transform.position };
        Input.mousePosition = data.position;
        foreach (var h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
        foreach (var h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
        foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
    }
}
