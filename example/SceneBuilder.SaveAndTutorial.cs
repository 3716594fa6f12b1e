// The save, tutorial and UI hub part of the scene: the save-slot cards, the altar's speech bubble that the tutorial
// and the hints talk through, the activity-event button, the debug panel's command buttons and tutorial tester.
// Buttons get the persistent listeners that the inspector sets.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class SceneBuilder
    {
        static partial void BuildSaveAndTutorial()
        {
            // The save-slot cards: the card loads or starts its slot, its delete button asks first; the summary texts
            // sit in existObj, shown instead of newGameObj when the slot has a save.
            foreach (var card in ui.pnSetting.GetComponentsInChildren<BtnSave>(true))
            {
                card.gameObject.AddComponent<Button>().onClick.AddListener(card.OnClick);
                card.newGameObj = Ui("newGameObj", card.transform);
                card.existObj = Ui("existObj", card.transform);
                TextMeshProUGUI Text(string name) => Ui(name, card.existObj.transform).AddComponent<TextMeshProUGUI>();
                card.saveTime = Text("saveTime");
                card.hot_level_name = Text("hot_level_name");
                card.hot_level = Text("hot_level");
                card.honor = Text("honor");
                card.coin = Text("coin");
                card.gem = Text("gem");
                card.gameTime = Text("gameTime");
                card.buildingCount = Text("buildingCount");
                card.heroCount = Text("heroCount");
                card.btn_delete = Ui("btn_delete", card.transform);
                card.btn_delete.AddComponent<Button>().onClick.AddListener(card.OnClickDelete);
            }

            // The altar's speech bubble: the line types into talk_msg_text inside bg.
            var talk = ui.pnAltarTalk.GetComponent<PnAltarTalk>();
            if (talk.talk_msg_text == null)
            {
                talk.bg = Ui("bg", talk.transform);
                talk.talk_msg_text = Ui("talk_msg_text", talk.bg.transform);
                talk.talk_msg_text.AddComponent<TextMeshProUGUI>();
            }

            // The activity-event button (event_1 of the table): its click starts the event, its debug button re-adds it.
            var activity = Button<BtnActivityEvent>("BtnActivityEvent", sceneUI);
            activity.ActivityEventId = "event_1";
            activity.btn_debug = Ui("btn_debug", activity.transform);
            activity.btn_debug.AddComponent<Button>();

            // The debug panel (its input fields are placeholders): a button per command, the sane copy of each (the hero
            // summon whose spawn offset and id range are not corrupted), and the tutorial tester with its step list, event
            // list and buttons. A debug-only button of the scene opens it and its close button hides it.
            var debug = ui.pnDebug.transform;
            var townMng = main.GetComponent<TownMng>();
            DebugButton("btn_hot_level", debug, townMng.TownHotLevelDebug);
            DebugButton("btn_hero", debug, townMng.HeroJoinDebug);
            DebugButton("btn_build", debug, townMng.BuildDebug);
            DebugButton("btn_monster", debug, townMng.MonsterJoinDebug);
            DebugButton("btn_decor", debug, () => MenuDataManager.Instance.DebugUnlockDecorate());
            DebugButton("btn_item", debug, () => MenuDataManager.Instance.DebugAddItem());
            DebugButton("btn_close", debug, () => ui.pnDebug.SetActive(false));
            var tester = Ui("TutorialTester", debug).AddComponent<TutorialTester>();
            tester.stepSelector = Ui("stepSelector", tester.transform).AddComponent<Dropdown>();
            tester.eventSelector = Ui("eventSelector", tester.transform).AddComponent<Dropdown>();
            Button TesterButton(string name) => Ui(name, tester.transform).AddComponent<Button>();
            tester.triggerEventButton = TesterButton("triggerEventButton");
            tester.startTutorialButton = TesterButton("startTutorialButton");
            tester.nextStepButton = TesterButton("nextStepButton");
            tester.resetTutorialButton = TesterButton("resetTutorialButton");
            DebugButton("btn_debug_panel", sceneUI, () => ui.pnDebug.SetActive(true)).gameObject.SetActive(main.isDebugMode && main.isOpenDebugMode);

            // The developer's log file and memory figures: the log filter writes the game's lines into the save folder;
            // the memory monitor's three texts show in debug mode.
            Obj("LogFileFilter").AddComponent<LogFileFilter>();
            var monitor = Ui("MemoryMonitor", sceneUI).AddComponent<MemoryMonitor>();
            monitor.memoryText = Ui("memoryText", monitor.transform).AddComponent<TextMeshProUGUI>();
            monitor.cacheText = Ui("cacheText", monitor.transform).AddComponent<TextMeshProUGUI>();
            monitor.objectCountText = Ui("objectCountText", monitor.transform).AddComponent<TextMeshProUGUI>();
            monitor.gameObject.SetActive(main.isDebugMode && main.isOpenDebugMode);
        }

        static Button DebugButton(string name, Transform parent, UnityEngine.Events.UnityAction command)
        {
            var button = Ui(name, parent).AddComponent<Button>();
            button.onClick.AddListener(command);
            return button;
        }
    }
}
