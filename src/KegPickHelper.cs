/*
 * Keeps the pick-one screen state shared between StateHandler and the frame loop. Listen stores
 * the offered cards and the carousel, registers for the end of the cards' entry animation, and
 * swaps in the credit text. OnAnimEnded then appends each card's coloured rating to its owned
 * label. While listening, Update checks the hovered objects and shows the hovered card's advice,
 * or the credit text when no card's advice applies. Until SetCardWeight supplies the ratings, no
 * card has any.
 */
using GwentUnity;
using GwentUnity.InputV1;
using TMPro;
using UnityEngine;
using GwentCore;
using GwentTools;
using System.Collections.Generic;
using System;

namespace MiteVo
{
    static class KegPickHelper
    {
        private static List<TextMeshProUGUI> cardCountTexts = new List<TextMeshProUGUI>();
        const String newDescription = "<color=#ee9a49>Keg Helper by</color> <color=#8fbc8f>Team Torreliomen</color>";
        private static bool listening = false;
        private static List<CardView> cardsToPickFrom;
        private static UICardPollenCarouselKegOpening carousel;
        private static TextMeshProUGUI windowDescription;
        private static InputManager inputManager = null;
        /// <summary>
        /// Accumulates frame time. It is reset to 0 after every refresh and the test is only
        /// greater than 0, so any frame with positive delta time runs the hover check.
        /// </summary>
        private static float refreshRate = 0.5f;

        private static List<CardData> cardWeight = new List<CardData>();

        public static void Listen(List<CardView> cards, UICardPollenCarouselKegOpening carousel)
        {
            listening = true;
            KegPickHelper.carousel = carousel;
            // Removing the handler before adding it keeps a single OnAnimEnded registration when
            // Listen runs again for a later pick.
            carousel.CallWhenCardsToPickEnteredAnimEnded.RemoveListener(OnAnimEnded);
            carousel.CallWhenCardsToPickEnteredAnimEnded.AddListener(OnAnimEnded, false);
            cardsToPickFrom = cards;
            cardCountTexts.Clear();
            // Requires a scene object named WindowDescription that has a text component.
            windowDescription = GameObject.Find("WindowDescription").GetComponent<TextMeshProUGUI>();
            windowDescription.text = newDescription;
            inputManager = GameObject.FindObjectOfType<InputManager>();
        }

        /// <summary>
        /// Labels are cleared in Listen, so they don't pile up across picks. After the reverse,
        /// index i of cardCountTexts must be the label of cardsToPickFrom[i].
        /// </summary>
        public static void OnAnimEnded(BaseInputActionData input)
        {
            UnityEngine.Object[] obj = GameObject.FindObjectsOfType(typeof(TextMeshProUGUI));
            foreach (TextMeshProUGUI textMesh in obj)
            {
                if (textMesh.gameObject.name.Equals("OwnedLabel"))
                {
                    cardCountTexts.Add(textMesh);
                }
            }
            cardCountTexts.Reverse();
            // Exactly three offered cards are indexed. Every CardData with a matching templateId
            // appends, so a duplicate id appends twice. Example: label text T with weight 85
            // becomes T followed by " / <color=green>85</color>".
            for(int i = 0; i < 3; i++)
            {
                foreach(CardData cd in cardWeight)
                {
                    if(cardsToPickFrom[i].CardInstance.TemplateID == cd.templateId)
                    {
                        TextMeshProUGUI textMesh = cardCountTexts[i];
                        textMesh.text = textMesh.text + " / " + ColorizeWeight(cd.weight);
                    }
                }                               
            }
        }

        /// <summary>
        /// Exactly one band matches any int: above 70 is green, 31 to 70 is yellow, and 30 or less
        /// is red, including negatives. For example, 71 gives green, 70 gives yellow and 30 gives
        /// red.
        /// </summary>
        private static string ColorizeWeight(int weight)
        {
            string s = "<color=";
            if(weight > 70)
            {
                s += "green>";
            }
            if(weight <= 70 && weight > 30)
            {
                s += "yellow>";
            }
            if(weight <= 30)
            {
                s += "red>";
            }
            return s + weight.ToString() + "</color>";
        }

        public static void Deafen()
        {
            listening = false;
        }

        public static void OnGUI()
        {
        }

        /// <summary>
        /// Only the first hovered object with a CardView ancestor decides the text, because the
        /// outer loop breaks there even when no rating matches. The credit text is shown when
        /// nothing matched.
        /// </summary>
        public static void Update()
        {
            if (!listening) { return;  }

            refreshRate += Time.deltaTime;
            if(refreshRate > 0)
            {
                MouseState mouseState = inputManager.GetCurrentMouseState();
                bool found = false;
                for(int i = 0; i < mouseState.NumHoveredObjects; i++)
                {
                    Transform t = mouseState.HoveredObjects[i].transform;
                    if(t != null)
                    {
                        CardView cardView = t.GetComponentInParent<CardView>();
                        if(cardView != null)
                        {
                            foreach (CardData cd in cardWeight)
                            {
                                if (cd.templateId == cardView.CardInstance.TemplateID)
                                {
                                    windowDescription.text = cd.description;
                                    found = true;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }

                if (!found)
                {
                    windowDescription.text = newDescription;
                }

                refreshRate = 0;
            }
        }

        public static void SetCardWeight(List<CardData> list)
        {
            cardWeight = list;
        }
    }
}
