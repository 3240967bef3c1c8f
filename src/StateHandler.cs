/*
 * Subscribes one change handler to the application flow state machine and to every nested
 * sub-machine, and dispatches on the ToString text of the new state. Listen builds the
 * name-to-handler map and registers only the pick-one handler, which passes the offered cards and
 * carousel to KegPickHelper. Every transition to an unmapped state turns the helper off.
 */
using GwentCore;
using GwentTools;
using GwentUnity;
using System;
using System.Collections.Generic;

namespace MiteVo
{
    static class StateHandler
    {
        private static FiniteStateMachine fsm;
        /// <summary>
        /// Keys are state names as returned by ToString. AddListener replaces any handler already
        /// stored under the same key.
        /// </summary>
        private static Dictionary<String, Action<IBaseState, IBaseState>> map;

        /// <summary>
        /// Recurses through registered states, so sub-machines are bound at any nesting depth.
        /// </summary>
        public static void BindStateMachines(FiniteStateMachine fsm)
        {
            fsm.OnStateChanged.AddListener(OnStateChangedMaster, false);
            foreach(IBaseState subState in fsm.GetRegisteredStates())
            {
                if(subState.SubStateMachine != null)
                {
                    BindStateMachines(subState.SubStateMachine);
                }
            }
        }

        public static void Listen()
        {
            Hook.WriteConsole("Initialized");
            fsm = ApplicationFlowController.Singleton().StateMachine;
            map = new Dictionary<String, Action<IBaseState, IBaseState>>();
            BindStateMachines(fsm);
            AddListener("Card Pack Pick One", OnPickOne);            
        }

        public static void Deafen()
        {
            map.Clear();
        }

        static void OnPickOne(IBaseState _old, IBaseState _new)
        {
            AppCardPackOpenPickOneState state = _new as AppCardPackOpenPickOneState;
            List<CardView> cardsToPickFrom = state.CardsToPickFrom;
            UICardPollenCarouselKegOpening carousel = state.Carousel;
            KegPickHelper.Listen(cardsToPickFrom, carousel);
        }
        

        public static void AddListener(String id, Action<IBaseState, IBaseState> handler)
        {
            map[id] = handler;
        }

        /// <summary>
        /// Logs every new state name. Any exception raised by the lookup or a handler, such as a
        /// failed cast or a missing scene object, is caught and discarded here.
        /// </summary>
        static void OnStateChangedMaster(IBaseState _old, IBaseState _new)
        {
            try
            {
                Hook.WriteConsole("State: " + _new.ToString());
                if (map.TryGetValue(_new.ToString(), out var func))
                {
                    func(_old, _new);
                }
                else
                {
                    KegPickHelper.Deafen();
                }

            }
            catch (Exception)
            {
                
            }

        }
        
    }
}
