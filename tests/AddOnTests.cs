using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GwentTools;
using GwentUnity;
using MiteVo;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// The add-on keeps static state, so the tests run one at a time, each from a cleared scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AddOnTests
{
    readonly StringWriter popups = new StringWriter();

    public AddOnTests()
    {
        Engine.Clear();
        Console.SetOut(popups);
    }

    /// <summary>Writes the rating list to a file and returns its file:// address.</summary>
    static string Ratings(string json)
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, json);
        return "file://" + path;
    }

    static Game Started(string json)
    {
        Environment.SetEnvironmentVariable("KEG_PICKER_WEIGHTS_URL", Ratings(json));
        var game = new Game(new[] { 1, 2, 3 });
        Game.StartAddOn();
        return game;
    }

    /// <summary>Runs the built example, whose native console writes to its standard output.</summary>
    static string RunExample(string json)
    {
        var start = new ProcessStartInfo("dotnet", "Example.dll 1 2 3") { RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
        start.Environment["KEG_PICKER_WEIGHTS_URL"] = Ratings(json);
        using var process = Process.Start(start);
        return process.StandardOutput.ReadToEnd();
    }

    [Fact]
    public void LoadWaitsForTheRegistryAndAFlowStateThenAttachesHook()
    {
        var flow = new GameObject("ApplicationFlow").AddComponent<ApplicationFlowController>();
        var menu = new BaseState("Main Menu");
        flow.StateMachine.ChangeState(menu);
        Main.Start();
        Engine.Frame();
        flow.StateMachine.ChangeState(null);
        new GameObject("Registry").AddComponent<GwentGlobalObjectsRegistry>();
        Engine.Frame();
        Assert.True(Main.loadObject);

        flow.StateMachine.ChangeState(menu);
        Engine.Frame();
        Assert.False(Main.loadObject);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)), b => b.GetType().Name == "Hook" && ((Component)b).gameObject == flow.gameObject);
    }

    [Fact]
    public void HookThatWakesBeforeTheFlowExistsListensOnceItDoes()
    {
        Environment.SetEnvironmentVariable("KEG_PICKER_WEIGHTS_URL", Ratings("[{ \"templateId\": 1, \"weight\": 80 }]"));
        var hook = typeof(Main).Assembly.GetType("MiteVo.Hook");
        typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(hook).Invoke(new GameObject("Early"), null);
        Engine.Frame();
        var game = new Game(new[] { 1, 2, 3 });
        do Engine.Frame(); while (Engine.Waiting);
        game.EnterPickOne();
        Assert.Equal("OWNED 1 / <color=green>80</color>", game.Labels[0].text);
    }

    [Theory]
    [InlineData(71, "green")]
    [InlineData(70, "yellow")]
    [InlineData(31, "yellow")]
    [InlineData(30, "red")]
    public void PickOneLabelsGetTheRatingInItsBandColour(int weight, string colour)
    {
        var game = Started("[{ \"templateId\": 1, \"weight\": " + weight + " }]");
        game.EnterPickOne();
        Assert.Equal($"OWNED 1 / <color={colour}>{weight}</color>", game.Labels[0].text);
        Assert.Equal("OWNED 1", game.Labels[1].text);
    }

    [Fact]
    public void HoverShowsTheCardsAdviceElseTheCreditUntilTheScreenIsLeft()
    {
        var game = Started("[{ \"templateId\": 1, \"weight\": 80, \"description\": \"Take it\" }]");
        game.EnterPickOne();
        game.Hover(0);
        Assert.Equal("Take it", game.Window.text);
        game.Hover(1);
        Assert.StartsWith("<color=#ee9a49>Keg Helper by", game.Window.text);

        Engine.Frame(() => game.Flow.StateMachine.ChangeState(game.Menu));
        game.Hover(0);
        Assert.StartsWith("<color=#ee9a49>Keg Helper by", game.Window.text);
    }

    [Fact]
    public void CtrlAltF1ExportsTheZeroWeightTemplateAndAFailedExportAsksToRetry()
    {
        var game = Started("[]");
        Game.Press(KeyCode.F1);
        Assert.DoesNotContain("Saved weight file", popups.ToString());
        Game.Press(KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.F1);
        var path = popups.ToString().Split("Saved weight file to ")[1].Split(Environment.NewLine)[0];
        var cards = JsonConvert.DeserializeObject<List<CardData>>(File.ReadAllText(path));
        Assert.Equal(new[] { "1 Archer 0 ", "2 Knight 0 ", "3 Catapult 0 ", "5 Warlord 0 " },
            cards.Select(c => $"{c.templateId} {c.name} {c.weight} {c.description}"));

        game.Registry.CardTemplates.CardTemplates[6] = new GwentCore.CardTemplate { templateId = 6 };
        Game.Press(KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.F1);
        Assert.Contains("KegPickHelper Error: Please try again", popups.ToString());
    }

    [Fact]
    public void NativeConsoleGetsStatesAndTheF1Search()
    {
        var output = RunExample("[]");
        Assert.Contains("Initialized\n", output);
        Assert.Contains("State: Card Pack\nState: Card Pack Pick One\n", output);
        Assert.Contains("searching\n/Card 3/OwnedLabel\n/Card 2/OwnedLabel\n/Card 1/OwnedLabel\n", output);
    }

    [Fact]
    public void MalformedRatingListThrowsAndTheExceptionReachesTheNativeConsole()
    {
        var output = RunExample("[{ not json");
        Assert.Contains("at MiteVo.Hook.WaitForCardWeight", output);
        Assert.DoesNotContain("at MiteVo.KegPickHelper", output);
    }

    class Target
    {
        int count = 1;
        int Count => count;
        void Bump() => count++;
        int Twice(int x) => 2 * x;
    }

    [Fact]
    public void ReflectorReachesNonPublicMembers()
    {
        var target = new Target();
        var field = Reflector.FindField<int>(target, "count");
        field.Set(5);
        Reflector.FindMethod(target, "Bump").Call();
        Assert.Equal(6, field.Get());
        Assert.Equal(12, Reflector.FindMethod(target, "Twice").Call<int>(new object[] { 6 }));
        Assert.Equal(6, Reflector.FindProperty<int>(target, "Count").Get());
        Assert.Equal("Field not found", Assert.Throws<Exception>(() => Reflector.FindField<int>(target, "missing")).Message);
    }
}
