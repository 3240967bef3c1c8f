/*
 * Defines the rating record and the component that drives the add-on once attached. Awake routes
 * exceptions whose stack trace mentions MiteVo to a native console and starts state listening.
 * Start shows a load popup and downloads the rating list, which is handed to KegPickHelper when
 * the request finishes. Each frame forwards Update and OnGUI to KegPickHelper and watches two
 * hotkeys: Ctrl+Alt+F1 writes a zero-weight template of eligible cards to the desktop, and F1 logs
 * the scene paths of texts that mention owned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GwentCore;
using GwentTools;
using GwentUnity;
using UnityEngine;
using TMPro;
using System.IO;
using System.Text;


namespace MiteVo
{
    /// <summary>
    /// One rating entry. templateId is matched against CardInstance.TemplateID, weight is shown in
    /// colour beside the offered card, and description replaces the window text while that card is
    /// hovered.
    /// </summary>
    [Serializable]
    public class CardData
    {
        public int templateId;
        public string name;
        public int weight;
        public string description;
    }

    internal class Hook : MonoBehaviour
    {
        private static Hook _self;

        /// <summary>
        /// Native console output. WriteConsole wraps this call and appends the trailing newline.
        /// </summary>
        [DllImport("mono_hook.dll", EntryPoint = "consolePrint")]
        internal static extern void ConsolePrint(string arg);
        /// <summary>
        /// Whenever Listen throws, calls itself again on the next frame, with no retry limit, until
        /// a Listen call completes without an exception.
        /// </summary>
        void TryStateListening()
        {
            try
            {
                StateHandler.Listen();
            }
            catch (Exception)
            {
                Invoke(nameof(TryStateListening), 0);
                return;
            }
        }

       
        
        public static void WriteConsole(string s)
        {
            ConsolePrint(s + "\n");
        }

        /// <summary>
        /// Subscribes to both the main-thread and the threaded log events. State listening starts
        /// here, before Start has requested the ratings.
        /// </summary>
        void Awake()
        {
            _self = this;
            Application.logMessageReceived += HandleException;
            Application.logMessageReceivedThreaded += HandleException;
            TryStateListening();
        }

        /// <summary>
        /// Waits for the download, then parses the body as a JSON list of CardData. If parsing
        /// throws, SetCardWeight is never reached and the ratings stay unset.
        /// </summary>
        public System.Collections.IEnumerator WaitForCardWeight(WWW www)
        {
            yield return www;
            KegPickHelper.SetCardWeight(Utility.Deserialize(typeof(List<CardData>), www.text) as List<CardData>);
        }

        void Start()
        {
            Singleton<UIManager>.Instance.SpawnMessagePopup("Torreliomen Keg Picker", "Torreliomen Keg Picker succesfully loaded. Enjoy!\n\nPowered by www.torreliomen.example", (PopupButtonTypes)1, true, 0, null, null, (PopupTypes)1, true, (PopupBackgroundType)1);
            // The list is fetched once per launch. It has the same CardData shape as the exported
            // desktop template, so a filled-in template matches what is parsed here.
            WWW w = new WWW(Environment.GetEnvironmentVariable("KEG_PICKER_WEIGHTS_URL") ?? @"https://cdn.torreliomen.example/keg-picker/CardWeight.json");
            StartCoroutine(WaitForCardWeight(w));
        }

        void HandleException(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                // Only exceptions whose stack trace contains the text MiteVo are echoed. Each
                // one produces two console lines: the message, then the trace.
                if (stackTrace.Contains("MiteVo"))
                {
                    WriteConsole(condition);
                    WriteConsole(stackTrace);
                }
            }
        }

        void Update()
        {
            // If any exception occurs during the export, a popup asks the player to retry from the
            // card collection or the deck builder.
            if(Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.F1))
            {
                try
                {
                    GenerateExternalFile(true);
                }
                catch
                {
                    Singleton<UIManager>.Instance.SpawnMessagePopup("KegPickHelper Error", "Please try again in card collection or deck builder.", (PopupButtonTypes)1, true, 0,
                    null, null, (PopupTypes)1, true, (PopupBackgroundType)0);
                }
            }
            // Diagnostic that logs the hierarchy path of every text containing owned or OWNED. It
            // also fires together with Ctrl+Alt+F1, because that combination presses F1 as well.
            if (Input.GetKeyDown(KeyCode.F1))
            {
                WriteConsole("searching");
                UnityEngine.Object[] obj = UnityEngine.Object.FindObjectsOfType(typeof(TextMeshProUGUI));

                foreach (TextMeshProUGUI o in obj)
                {
                    if (o.text.Contains("owned") || o.text.Contains("OWNED"))
                    {
                        WriteConsole(Utility.GetGameObjectPath(o.gameObject));
                    }
                }
            }
            KegPickHelper.Update();            
        }

        void OnGUI()
        {
            KegPickHelper.OnGUI();
        }

        /// <summary>
        /// Adds one entry per template, with weight 0 and an empty description, based on the first
        /// card definition. A card is kept when its availability isn't zero or it is a leader, and
        /// its name is localized in the current language.
        /// </summary>
        private void GenerateExternalFile(bool tell)
        {
            List<CardData> cardsList = new List<CardData>();
            foreach (KeyValuePair<int, CardTemplate> card in GwentUnity.GwentGlobalObjectsRegistry.GwentInstance.CardTemplates.CardTemplates)
            {
                CardTemplate value = card.Value;
                CardDefinition cardDefinition = value.cardDefinitions.DefinitionList[0];
                if(cardDefinition.AvailabilityWrapper.Value != 0 || cardDefinition.RarityWrapper.Value == Rarity.Leader)
                {
                    CardData data = new CardData();
                    data.templateId = value.templateId;
                    data.name = Localization.LocalizationManager.Instance.GetTranslationText(value.GetCardNameTextKey());
                    data.description = "";
                    data.weight = 0;
                    cardsList.Add(data);
                }
            }
            // Builds the path with a backslash separator. Each export overwrites any earlier file
            // and writes it as UTF-8.
            String path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\CardWeight.json";
            System.IO.File.WriteAllText(path, Utility.Serialize(cardsList.GetType(), cardsList), Encoding.UTF8);
            if (tell)
            {
                Singleton<UIManager>.Instance.SpawnMessagePopup("KegPickHelper Information", "Saved weight file to " + path, (PopupButtonTypes)1, true, 0,
                    null, null, (PopupTypes)1, true, (PopupBackgroundType)0);
            }
        }
    }
}
