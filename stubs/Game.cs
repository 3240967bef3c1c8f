/*
 * Stand-in for the game: the types of its own that the add-on uses, with what a host needs to set
 * the game up (card pool, translations, states, the pick-one screen, hovered objects). It lets the
 * add-on's code run and does no more; a popup is written to standard output.
 */
using System;
using System.Collections.Generic;
using GwentUnity.InputV1;
using UnityEngine;

namespace GwentTools
{
    /// <summary>An event whose handlers have the delegate type D.</summary>
    public class GameEvent<D> where D : Delegate
    {
        D handlers;

        public void AddListener(D handler, bool once) => handlers = (D)Delegate.Combine(handlers, handler);
        public void RemoveListener(D handler) => handlers = (D)Delegate.Remove(handlers, handler);
        public void Invoke(params object[] args) => handlers?.DynamicInvoke(args);
    }

    public interface IBaseState
    {
        FiniteStateMachine SubStateMachine { get; }
    }

    /// <summary>A state whose ToString is its name.</summary>
    public class BaseState : IBaseState
    {
        readonly string name;

        public BaseState(string name) => this.name = name;
        public FiniteStateMachine SubStateMachine { get; set; }
        public override string ToString() => name;
    }

    public class FiniteStateMachine
    {
        readonly List<IBaseState> states = new List<IBaseState>();
        IBaseState current;
        public readonly GameEvent<Action<IBaseState, IBaseState>> OnStateChanged = new GameEvent<Action<IBaseState, IBaseState>>();

        public void RegisterState(IBaseState state) => states.Add(state);
        public List<IBaseState> GetRegisteredStates() => states;
        public IBaseState GetCurrentState() => current;

        public void ChangeState(IBaseState state)
        {
            var old = current;
            current = state;
            OnStateChanged.Invoke(old, state);
        }
    }

    public static class Singleton<T> where T : new()
    {
        public static readonly T Instance = new T();
    }
}

namespace GwentCore
{
    public enum Rarity { Common, Leader }

    public class ValueWrapper<T>
    {
        public T Value;
    }

    public class CardDefinition
    {
        public readonly ValueWrapper<int> AvailabilityWrapper;
        public readonly ValueWrapper<Rarity> RarityWrapper;

        public CardDefinition(int availability, Rarity rarity)
        {
            AvailabilityWrapper = new ValueWrapper<int> { Value = availability };
            RarityWrapper = new ValueWrapper<Rarity> { Value = rarity };
        }
    }

    public class CardDefinitions
    {
        public readonly List<CardDefinition> DefinitionList = new List<CardDefinition>();
    }

    public class CardTemplate
    {
        public int templateId;
        public readonly CardDefinitions cardDefinitions = new CardDefinitions();

        public string GetCardNameTextKey() => "card_name_" + templateId;
    }

    public class CardInstance
    {
        public int TemplateID;
    }
}

namespace GwentUnity
{
    using GwentCore;
    using GwentTools;

    public class CardTemplateDatabase
    {
        public readonly Dictionary<int, CardTemplate> CardTemplates = new Dictionary<int, CardTemplate>();
    }

    public class GwentGlobalObjectsRegistry : MonoBehaviour
    {
        public static GwentGlobalObjectsRegistry Instance => FindObjectOfType<GwentGlobalObjectsRegistry>();
        public static GwentGlobalObjectsRegistry GwentInstance => Instance;
        public readonly CardTemplateDatabase CardTemplates = new CardTemplateDatabase();
    }

    public class ApplicationFlowController : MonoBehaviour
    {
        public readonly FiniteStateMachine StateMachine = new FiniteStateMachine();

        public static ApplicationFlowController Singleton() => FindObjectOfType<ApplicationFlowController>();
    }

    public class CardView : MonoBehaviour
    {
        public CardInstance CardInstance;
    }

    public class UICardPollenCarouselKegOpening : MonoBehaviour
    {
        public readonly GameEvent<Action<BaseInputActionData>> CallWhenCardsToPickEnteredAnimEnded = new GameEvent<Action<BaseInputActionData>>();
    }

    public class AppCardPackOpenPickOneState : BaseState
    {
        public List<CardView> CardsToPickFrom;
        public UICardPollenCarouselKegOpening Carousel;

        public AppCardPackOpenPickOneState() : base("Card Pack Pick One") { }
    }

    public enum PopupButtonTypes { }
    public enum PopupTypes { }
    public enum PopupBackgroundType { }

    public class UIManager
    {
        public void SpawnMessagePopup(string title, string text, PopupButtonTypes buttons, bool modal, int priority,
            Action onConfirm, Action onCancel, PopupTypes type, bool closable, PopupBackgroundType background)
        {
            Console.WriteLine("[Popup] " + title + ": " + text);
        }
    }
}

namespace GwentUnity.InputV1
{
    public class BaseInputActionData { }

    public class MouseState
    {
        public readonly List<GameObject> HoveredObjects = new List<GameObject>();
        public int NumHoveredObjects => HoveredObjects.Count;
    }

    public class InputManager : MonoBehaviour
    {
        public readonly MouseState MouseState = new MouseState();

        public MouseState GetCurrentMouseState() => MouseState;
    }
}

namespace Localization
{
    public class LocalizationManager
    {
        public static readonly LocalizationManager Instance = new LocalizationManager();
        public readonly Dictionary<string, string> Texts = new Dictionary<string, string>();

        public string GetTranslationText(string key) => Texts[key];
    }
}
