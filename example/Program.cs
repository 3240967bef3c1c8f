// The host's part: sets the game up through the stand-ins, starts the add-on as the injector does,
// and plays the player's steps on the pick-one screen, printing the screen's texts after each.
using System;
using System.Collections.Generic;
using System.Linq;
using GwentCore;
using GwentTools;
using GwentUnity;
using GwentUnity.InputV1;
using Localization;
using TMPro;
using UnityEngine;

public class Game
{
    public readonly GwentGlobalObjectsRegistry Registry;
    public readonly ApplicationFlowController Flow;
    public readonly BaseState Menu = new BaseState("Main Menu");
    public readonly BaseState Pack = new BaseState("Card Pack") { SubStateMachine = new FiniteStateMachine() };
    public readonly AppCardPackOpenPickOneState PickOne = new AppCardPackOpenPickOneState { CardsToPickFrom = new List<CardView>() };
    public readonly TextMeshProUGUI Window;
    public readonly InputManager Mouse;
    public readonly List<TextMeshProUGUI> Labels = new List<TextMeshProUGUI>();

    /// <summary>The card pool: id, name, availability and rarity.</summary>
    public static readonly (int, string, int, Rarity)[] Pool =
    {
        (1, "Archer", 1, Rarity.Common), (2, "Knight", 2, Rarity.Common), (3, "Catapult", 1, Rarity.Common),
        (4, "Old Banner", 0, Rarity.Common), (5, "Warlord", 0, Rarity.Leader),
    };

    /// <summary>Builds the game in Main Menu, with the pick-one screen offering the three ids.</summary>
    public Game(int[] offered)
    {
        // The player's machine has a desktop, where the export goes.
        System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop, Environment.SpecialFolderOption.Create));
        Registry = new GameObject("Registry").AddComponent<GwentGlobalObjectsRegistry>();
        foreach (var (id, name, availability, rarity) in Pool)
        {
            var template = new CardTemplate { templateId = id };
            template.cardDefinitions.DefinitionList.Add(new CardDefinition(availability, rarity));
            Registry.CardTemplates.CardTemplates[id] = template;
            LocalizationManager.Instance.Texts[template.GetCardNameTextKey()] = name;
        }
        Flow = new GameObject("ApplicationFlow").AddComponent<ApplicationFlowController>();
        Flow.StateMachine.RegisterState(Menu);
        Flow.StateMachine.RegisterState(Pack);
        Pack.SubStateMachine.RegisterState(PickOne);
        Flow.StateMachine.ChangeState(Menu);

        Window = new GameObject("WindowDescription").AddComponent<TextMeshProUGUI>();
        Mouse = new GameObject("Input").AddComponent<InputManager>();
        PickOne.Carousel = new GameObject("Carousel").AddComponent<UICardPollenCarouselKegOpening>();
        for (int i = 0; i < offered.Length; i++)
        {
            var card = new GameObject("Card " + (i + 1)).AddComponent<CardView>();
            card.CardInstance = new CardInstance { TemplateID = offered[i] };
            var label = new GameObject("OwnedLabel").AddComponent<TextMeshProUGUI>();
            label.text = "OWNED 1";
            label.transform.parent = card.transform;
            PickOne.CardsToPickFrom.Add(card);
            Labels.Add(label);
        }
    }

    public void EnterPickOne()
    {
        Engine.Frame(() => Flow.StateMachine.ChangeState(Pack));
        Engine.Frame(() => Pack.SubStateMachine.ChangeState(PickOne));
        Engine.Frame(() => PickOne.Carousel.CallWhenCardsToPickEnteredAnimEnded.Invoke(new BaseInputActionData()));
    }

    /// <summary>Hovers the label of offered card i, or nothing when i is -1, for one frame.</summary>
    public void Hover(int i)
    {
        Mouse.MouseState.HoveredObjects.Clear();
        if (i >= 0) Mouse.MouseState.HoveredObjects.Add(Labels[i].gameObject);
        Engine.Frame();
    }

    public static void Press(params KeyCode[] keys)
    {
        foreach (var key in keys) Input.Hold(key);
        Engine.Frame();
        foreach (var key in keys) Input.Release(key);
    }

    /// <summary>Starts the add-on as the injector does and runs frames until the rating list is read.</summary>
    public static void StartAddOn()
    {
        MiteVo.Main.Start();
        do Engine.Frame(); while (Engine.Waiting);
    }

    public string Screen() => "  window: " + Window.text + "\n" + string.Concat(Labels.Select(l => "  label: " + l.text + "\n"));

    static void Main(string[] args)
    {
        var game = new Game(args.Select(int.Parse).ToArray());
        Game.StartAddOn();
        void Step(string what)
        {
            Console.WriteLine("== " + what + "\n" + game.Screen());
        }
        Step("Main Menu, rating list loaded");
        game.EnterPickOne();
        Step("Pick One, entry animation ended");
        for (int i = 0; i < game.Labels.Count; i++)
        {
            game.Hover(i);
            Step("hovering card " + (i + 1));
        }
        game.Hover(-1);
        Step("hovering nothing");
        Press(KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.F1);
        Step("Ctrl+Alt+F1 pressed");
        Engine.Frame(() => game.Flow.StateMachine.ChangeState(game.Menu));
        game.Hover(0);
        Step("back in Main Menu, hovering card 1");
    }
}
