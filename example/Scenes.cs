// The two scenes of the build, made as their scene files would make them: the objects, their
// components and the serialized fields, private ones included. Clips are blank, named placeholders.
using System;
using System.Linq;
using System.Reflection;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scenes.Game creates the GameController root first and the Canvas root second, so Engine.Roots[1]
/// is the Canvas, and the tests' LoadGame helper depends on that order.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Registers the scenes with the engine in build order: 0 loading, 1 game.
    /// </summary>
    public static void Register()
    {
        // The array index is the build index: Program.Main opens index 0, and LoadScene or
        // LoadSceneAsync with 1 builds Game.
        Engine.Scenes = new Action[] { Loading, Game };
    }

    private static void Loading()
    {
        // The root is made directly rather than through Ui, because Ui needs a parent. Listing
        // RectTransform among the types still gives the root a RectTransform.
        GameObject root = new GameObject("SceneManager", typeof(RectTransform), typeof(SceneManager));
        SceneManager sceneManager = root.GetComponent<SceneManager>();
        Set(sceneManager, "loadText", Ui("LoadText", root, typeof(Text)).GetComponent<Text>());
        // The listener is attached while the scene is built, so typing "Button" in the loading
        // scene calls LoadGame.
        Ui("Button", root, typeof(Button)).GetComponent<Button>().onClick.AddListener(sceneManager.LoadGame);
    }

    private static void Game()
    {
        // With no RectTransform in the list, this root gets a plain Transform.
        GameObject controllerObject = new GameObject("GameController", typeof(GameController), typeof(AudioSource));
        controllerObject.GetComponent<AudioSource>().clip = new AudioClip("Music");
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));

        GameObject gamePanel = Ui("GamePanel", canvas, typeof(GamePanel), typeof(AudioSource));
        GamePanel panel = gamePanel.GetComponent<GamePanel>();
        Set(panel, "m_AudioSource", gamePanel.GetComponent<AudioSource>());
        Set(panel, "m_AudioClip", new AudioClip("Message"));
        Set(panel, "m_TimeText", Ui("TimeText", gamePanel, typeof(Text)).GetComponent<Text>());
        // The fields receive the GameObjects themselves, not their Image components. Set would
        // throw if the script's field type did not accept a GameObject array.
        Set(panel, "powers", Enumerable.Range(0, 3).Select(i => Ui("Power_" + i, gamePanel, typeof(Image))).ToArray());
        Set(panel, "signals", Enumerable.Range(0, 4).Select(i => Ui("Signal_" + i, gamePanel, typeof(Image))).ToArray());
        Set(panel, "m_ChatTitle", Ui("ChatTitle", gamePanel, typeof(Text)).GetComponent<Text>());
        // The 720 height is the space that LoopListView2 fills with rows, so it limits how many
        // chat messages are shown at once.
        GameObject chatList = Ui("ChatList", gamePanel, typeof(LoopListView2));
        ((RectTransform)chatList.transform).sizeDelta = new Vector2(640, 720);
        // The prefabs are children of the list itself and are looked up by name, so
        // NewListViewItem("LeftMsg") and NewListViewItem("RightMsg") depend on these exact names.
        Set(chatList.GetComponent<LoopListView2>(), "m_ItemPrefabs", new[] { Message("LeftMsg", chatList), Message("RightMsg", chatList) });
        Set(panel, "m_ChatListView", chatList.GetComponent<LoopListView2>());
        Set(panel, "m_NarratorText", Ui("NarratorText", gamePanel, typeof(Text)).GetComponent<Text>());
        GameObject selectRoot = Ui("SelectRoot", gamePanel);
        for (int i = 0; i < 3; i++)
        {
            // The inner Ui makes each clickable item with its Image, and the outer one gives it a
            // child named "Text". The Button's listener is not set in this builder.
            Ui("Text", Ui("SelectItem_" + i, selectRoot, typeof(Button), typeof(Image)), typeof(Text));
        }
        // This is deactivated while the load flag is set, so nothing wakes. LoadScene then skips
        // inactive children, so the item scripts wake only when the root is shown.
        selectRoot.SetActive(false);
        Set(panel, "m_SelectRoot", selectRoot);
        Set(panel, "m_SelectMask", Ui("SelectMask", gamePanel, typeof(Image)));

        GameObject startPanel = Ui("StartPanel", canvas, typeof(StartPanel));
        // This Button gets no listener here; the builder adds only the Tips image.
        Ui("Button", startPanel, typeof(Button));
        Set(startPanel.GetComponent<StartPanel>(), "tipsRoot", Ui("Tips", startPanel, typeof(Image)));
        // The panel is itself the Button, so typing "EndPanel" clicks it. The same holds for
        // "OverPanel".
        GameObject endPanel = Ui("EndPanel", canvas, typeof(EndPanel), typeof(Button));
        endPanel.SetActive(false);
        GameObject overPanel = Ui("OverPanel", canvas, typeof(OverPanel), typeof(Button));
        overPanel.SetActive(false);

        GameController controller = controllerObject.GetComponent<GameController>();
        Set(controller, "m_GamePanel", panel);
        // The string must match the field name exactly as it is spelled, or GetField returns null
        // and Set throws.
        Set(controller, "m_StratPanel", startPanel.GetComponent<StartPanel>());
        Set(controller, "m_EndPanel", endPanel.GetComponent<EndPanel>());
        Set(controller, "m_OverPanel", overPanel.GetComponent<OverPanel>());
        Set(controller, "m_AudioSource", controllerObject.GetComponent<AudioSource>());
        // The clip names are what the audio lines print, for example "GameController: one-shot
        // Lost".
        Set(controller, "m_LostAudioClip", new AudioClip("Lost"));
        Set(controller, "m_EndAudioClip", new AudioClip("End"));
    }

    /// <summary>
    /// A chat item prefab, kept hidden under the list: a 640 wide row with a 480 wide Text child
    /// whose height follows its text.
    /// </summary>
    private static GameObject Message(string name, GameObject list)
    {
        // The LoopListViewItem2 component is what NewListViewItem returns after copying this
        // prefab.
        GameObject item = Ui(name, list, typeof(LoopListViewItem2));
        ((RectTransform)item.transform).sizeDelta = new Vector2(640, 36);
        // The Text is 480 wide inside a 640 row. Its ContentSizeFitter wraps at 480 when it sets
        // the height.
        GameObject text = Ui("Text", item, typeof(Text), typeof(ContentSizeFitter));
        ((RectTransform)text.transform).sizeDelta = new Vector2(480, 36);
        text.GetComponent<Text>().fontSize = 28;
        // Hidden, the prefab never shows in Render and its scripts never wake. NewListViewItem
        // activates each copy.
        item.SetActive(false);
        return item;
    }

    private static GameObject Ui(string name, GameObject parent, params Type[] components)
    {
        // Every UI object gets a RectTransform, which the casts to RectTransform here and in the
        // list view depend on.
        GameObject gameObject = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        // Parenting removes the object from Engine.Roots, so only explicitly made roots stay
        // roots.
        gameObject.transform.SetParent(parent.transform);
        return gameObject;
    }

    private static void Set(object component, string field, object value)
    {
        // The flags find public and private instance fields declared on the type, plus inherited
        // public ones. A private field declared in a base class is not found.
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
    }
}
