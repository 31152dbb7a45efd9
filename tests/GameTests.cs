/*
 * Each test plays the game as a player would, clicking and switching through Program.Type and
 * reading Program.Render's text back through the Lines, Shown, Text, Bars and Chat helpers. Time
 * advances only through Engine.Step in 0.1 s frames, so tens of seconds of story pass instantly.
 * Every sound line is collected in m_Sounds through Engine.Audio. Engine state is static and
 * shared, so parallel runs are turned off, and each test loads a scene first, which clears the
 * previous objects, behaviours and coroutines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game played through the start's scenes, its typed clicks and its screen, stepping game time
/// in frames of 0.1 s without waiting.
/// </summary>
public class GameTests
{
    private readonly List<string> m_Sounds = new List<string>();

    public GameTests()
    {
        Scenes.Register();
        // xUnit builds a new instance per test, so each test gets an empty list and Engine.Audio
        // points at it.
        Engine.Audio = m_Sounds.Add;
    }

    [Fact]
    public void LoadingDotsCycleEveryHalfSecondAndTheButtonLoadsTheGame()
    {
        string[] dots = { "载入中", "载入中.", "载入中..", "载入中..." };
        List<(float Time, string Text)> changes = new List<(float, string)>();
        Engine.LoadScene(0);
        for (int i = 0; i < 90; i++)
        {
            // Ninety frames of 1/30 s make three seconds. At one change per half second that is
            // about six changes, plus the text seen at the first frame.
            Engine.Step(1 / 30f);
            // Only changes are recorded, each stamped with the engine's accumulated real time.
            if (changes.Count == 0 || changes[changes.Count - 1].Text != Text("LoadText"))
            {
                changes.Add((Time.realtimeSinceStartup, Text("LoadText")));
            }
        }
        Assert.InRange(changes.Count, 6, 7);
        // The check starts from the third entry because the first entry is whatever the first
        // frame showed, so the first gap need not be a full period.
        for (int i = 2; i < changes.Count; i++)
        {
            Assert.Equal(dots[(Array.IndexOf(dots, changes[i - 1].Text) + 1) % dots.Length], changes[i].Text);
            // A change is seen up to one frame late, for example 0.5 + 0.033 s, which stays under
            // 0.55.
            Assert.InRange(changes[i].Time - changes[i - 1].Time, 0.5f, 0.55f);
        }

        Program.Type("Button");
        // The game scene appears only after one more frame.
        Engine.Step(0.1f);
        Assert.True(Shown("GamePanel"));
        Assert.False(Shown("LoadText"));
    }

    [Fact]
    public void StartPanelShowsTipsForFiveSecondsAndItsButtonStartsARunWithMusic()
    {
        Engine.LoadScene(1);
        // The 4.8 s and 5.2 s steps bracket the five seconds for which the tips stay up.
        Step(4.8f);
        Assert.True(Shown("Tips"));
        Step(0.4f);
        Assert.False(Shown("Tips"));

        Program.Type("Button");
        Assert.False(Shown("StartPanel"));
        Assert.Equal(new[] { "GameController: stop", "GameController: play Music" }, m_Sounds);
        Assert.Equal("15:00", Text("TimeText"));
        // Bars lists only shown objects: all three power bars and three of the four signal bars
        // are shown.
        Assert.Equal(new[] { "Power_0", "Power_1", "Power_2", "Signal_0", "Signal_1", "Signal_2" }, Bars());
    }

    [Fact]
    public void TheScriptPlaysNarratorLinesThenTheFirstChatMessage()
    {
        BeginRun();
        List<string> narrator = new List<string>();
        float seconds = 0;
        while (Chat().Count == 0 && seconds < 80)
        {
            Step(0.1f);
            seconds += 0.1f;
            // Text returns null while the narrator line is not shown, and an empty string is a
            // shown but blank line. Only changes are collected.
            if (Text("NarratorText") != null && (narrator.Count == 0 || narrator[narrator.Count - 1] != Text("NarratorText")))
            {
                narrator.Add(Text("NarratorText"));
            }
            // The first narrator line must appear within 5.5 s of the run starting.
            Assert.True(narrator.Count > 0 || seconds < 5.5f);
        }
        Assert.Equal(new[] { "咳...咳咳......", "...", "这是哪？", "", "*！我被关在车后尾箱里！", "", "......", "是谁？？", "救命啊！！！", "",
            "这有台手机...", "不是我的手机...", "这台破手机只能发短信，不能打电话！", "" }, narrator);
        Assert.InRange(seconds, 70.1f, 75);
        Assert.Equal(new[] { "LeftMsg 你被绑架了" }, Chat());
        Assert.Equal("【与陌生人联系中】", Text("ChatTitle"));
        Assert.Equal("GamePanel: one-shot Message", m_Sounds.Last());
    }

    [Fact]
    public void ARightPickPostsItsReplyAndTheStoryGoesOn()
    {
        BeginRun();
        Assert.True(StepUntil(() => Shown("[SelectItem_1]"), 200));
        // Only two option texts follow SelectRoot, so the third item stays hidden for this choice.
        Assert.Equal(new[] { "Text: 报警", "Text: 不报警" }, Lines().SkipWhile(l => l != "SelectRoot").Where(l => l.StartsWith("Text: ")));
        Program.Type("SelectItem_1");
        Assert.True(StepUntil(() => Chat().LastOrDefault() == "RightMsg 行，我不报警...", 5.2f));
        Assert.False(Shown("[SelectItem_1]"));
        Assert.True(StepUntil(() => Chat().LastOrDefault() == "LeftMsg 很好，只要你乖乖听话，一切就好办", 5.2f));
        Assert.False(Shown("[EndPanel]"));
    }

    [Theory]
    [InlineData("SelectItem_0")]
    [InlineData(null)]
    public void AWrongOrNoPickLosesAndTheEndButtonLeadsToANewRunFromTheFirstStep(string pick)
    {
        BeginRun();
        Assert.True(StepUntil(() => Shown("[SelectItem_1]"), 200));
        if (pick != null)
        {
            Program.Type(pick);
        }
        // Clearing here leaves only the sounds played from the loss onward.
        m_Sounds.Clear();
        Assert.True(StepUntil(() => Shown("[EndPanel]"), 5.2f));
        Step(1);
        Assert.Equal(new[] { "GameController: stop", "GameController: one-shot Lost" }, m_Sounds);

        Program.Type("EndPanel");
        Assert.False(Shown("[EndPanel]"));
        Assert.True(Shown("StartPanel"));
        // On a replay the start panel comes back without its tips.
        Assert.False(Shown("Tips"));
        Program.Type("Button");
        Assert.Empty(Chat());
        Assert.Null(Text("NarratorText"));
        Step(5.5f);
        Assert.Equal("咳...咳咳......", Text("NarratorText"));
    }

    [Fact]
    public void ARunWithEveryChoiceRightEndsOnOverPanelWhoseButtonLeadsToTheStart()
    {
        // These are the right option indexes for the 13 choices in story order, and the
        // Assert.Empty below proves every one was asked.
        Queue<int> answers = new Queue<int>(new[] { 1, 1, 0, 2, 0, 2, 1, 0, 2, 2, 0, 1, 2 });
        BeginRun();
        while (!Shown("[OverPanel]"))
        {
            Assert.True(StepUntil(() => Shown("[SelectItem_0]") || Shown("[OverPanel]"), 400));
            if (Shown("[SelectItem_0]"))
            {
                Program.Type("SelectItem_" + answers.Dequeue());
                // Options hiding marks the pick as taken before the next choice is awaited.
                Assert.True(StepUntil(() => !Shown("[SelectItem_0]"), 5.2f));
            }
        }
        Assert.Empty(answers);
        Assert.False(Shown("[EndPanel]"));
        Assert.Equal(new[] { "GameController: stop", "GameController: one-shot End" }, m_Sounds.TakeLast(2));

        Program.Type("OverPanel");
        Assert.False(Shown("[OverPanel]"));
        Assert.True(Shown("StartPanel"));
    }

    [Fact]
    public void StartLaunchesARunWithoutMusicAndPassHoldsTheScript()
    {
        LoadGame();
        // "start" sets the controller's flag, and the following frame lets the script act on it.
        // No music plays, unlike a click.
        Program.Type("start");
        Step(0.1f);
        Assert.Equal("15:00", Text("TimeText"));
        Assert.True(Shown("StartPanel"));
        Assert.DoesNotContain("GameController: play Music", m_Sounds);

        // "pass" toggles the hold: 20 s pass with no narrator line, and after the second toggle
        // the first line comes 5.5 s later.
        Program.Type("pass");
        Step(20);
        Assert.Null(Text("NarratorText"));
        Program.Type("pass");
        Step(5.5f);
        Assert.Equal("咳...咳咳......", Text("NarratorText"));
    }

    [Fact]
    public void ChatTitleAndListFollowTheirOperationsAndAChoiceMayHaveNoReplies()
    {
        GamePanel panel = LoadGame();
        Refresh(panel, GameStepData.CreateChatStepData(0, DataType.Add, ChatType.Left, "a", "Title"));
        Refresh(panel, GameStepData.CreateChatStepData(0, DataType.Add, ChatType.Right, "b", "None"));
        Assert.Equal("Title", Text("ChatTitle"));
        Assert.Equal(new[] { "LeftMsg a", "RightMsg b" }, Chat());
        // An Update replaces the whole list with its one message, and a null title shows as an
        // empty string.
        Refresh(panel, GameStepData.CreateChatStepData(0, DataType.Update, ChatType.Left, "c", null));
        Assert.Equal("", Text("ChatTitle"));
        Assert.Equal(new[] { "LeftMsg c" }, Chat());
        Refresh(panel, GameStepData.CreateNoneData(0));
        Assert.Empty(Chat());
        // Three messages played three one-shots; the None step played none.
        Assert.Equal(3, m_Sounds.Count(s => s == "GamePanel: one-shot Message"));

        // This is started without a Step, because StartCoroutine runs up to the first yield at
        // once, which shows the choice. With one option and no replies, nothing is posted.
        panel.StartCoroutine(panel.Refresh(GameStepData.CreateSelectStepData(0, DataType.Update, 0, new[] { "x" }, new string[0])));
        Assert.False(Shown("[SelectItem_1]"));
        Program.Type("SelectItem_0");
        Step(5.2f);
        Assert.Empty(Chat());
        Assert.False(Shown("[EndPanel]"));
    }

    [Fact]
    public void BarsAreLitByCountAndMinusOneLeavesThem()
    {
        GamePanel panel = LoadGame();
        // The arguments 2 and 1 light two power bars and one signal bar.
        Refresh(panel, GameStepData.CreateNoneData(0, 2, 1));
        Assert.Equal(new[] { "Power_0", "Power_1", "Signal_0" }, Bars());
        Refresh(panel, GameStepData.CreateNarratorStepData(0, DataType.Update));
        Assert.Equal(new[] { "Power_0", "Power_1", "Signal_0" }, Bars());
        // A count above the number of bars lights all of them; zero lights none.
        Refresh(panel, GameStepData.CreateNoneData(0, 0, 9));
        Assert.Equal(new[] { "Signal_0", "Signal_1", "Signal_2", "Signal_3" }, Bars());
    }

    [Fact]
    public void GetTOnAMissingChildLogsAnErrorAndGivesNull()
    {
        // Debug.LogError writes to Console.Error, so redirecting it captures the message.
        StringWriter errors = new StringWriter();
        Console.SetError(errors);
        GameObject root = new GameObject("Root");
        Assert.Null(GameUtilities.GetT<Button>(root.transform, "Missing"));
        Assert.Contains("Root: Root Child: Missing", errors.ToString());
    }

    private void BeginRun()
    {
        LoadGame();
        Program.Type("Button");
    }

    /// <summary>
    /// The game scene after its first frame, and its GamePanel.
    /// </summary>
    private GamePanel LoadGame()
    {
        Engine.LoadScene(1);
        Step(0.1f);
        // Roots[1] is the Canvas, as Scenes.Game makes it second.
        return Engine.Roots[1].transform.Find("GamePanel").GetComponent<GamePanel>();
    }

    private static void Refresh(GamePanel panel, GameStepData step)
    {
        // Three frames give the refresh coroutine time to finish.
        panel.StartCoroutine(panel.Refresh(step));
        Step(0.3f);
    }

    private static void Step(float seconds)
    {
        // Rounding fixes the frame count whichever way the float division lands. A quotient just
        // over 3 for 0.3 s would otherwise run a fourth frame.
        for (int i = 0; i < Math.Round(seconds / 0.1f); i++)
        {
            Engine.Step(0.1f);
        }
    }

    private static bool StepUntil(Func<bool> done, float seconds)
    {
        // The condition is checked before every frame, so stepping stops as soon as it holds,
        // within the bound.
        for (int i = 0; i < seconds / 0.1f && !done(); i++)
        {
            Engine.Step(0.1f);
        }
        return done();
    }

    private static List<string> Lines()
    {
        // Indentation is dropped so that names compare the same at any depth.
        return Program.Render().Split('\n').Select(l => l.TrimStart()).ToList();
    }

    private static bool Shown(string name)
    {
        // This matches a bare name, a button's "[name]" passed as given, or a name followed by its
        // text.
        return Lines().Any(l => l == name || l.StartsWith(name + ":"));
    }

    private static string Text(string name)
    {
        // This gives the text after "name: " of the first shown match, or null when no such line
        // is shown.
        return Lines().FirstOrDefault(l => l.StartsWith(name + ": "))?.Substring(name.Length + 2);
    }

    private static List<string> Bars()
    {
        return Lines().Where(l => l.StartsWith("Power_") || l.StartsWith("Signal_")).ToList();
    }

    /// <summary>
    /// The chat items shown, each as its prefab's name and its text.
    /// </summary>
    private static List<string> Chat()
    {
        List<string> lines = Lines();
        // A shown chat row keeps its prefab's name, copied by Instantiate, and is followed by its
        // Text child. "LeftMsg" followed by "Text: a" becomes "LeftMsg a". Hidden prefabs are not
        // rendered, so they never count.
        return Enumerable.Range(1, lines.Count - 1).Where(i => lines[i - 1] == "LeftMsg" || lines[i - 1] == "RightMsg")
            .Select(i => lines[i - 1] + " " + lines[i].Substring("Text: ".Length)).ToList();
    }
}
