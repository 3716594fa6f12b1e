// The save, tutorial and UI hub part of the scene: the save-slot cards and the confirm popup, the altar's speech
// bubble that the tutorial and the hints talk through, the top bar and the resource panel texts, the activity-event
// button, the debug panel's inputs and buttons. Buttons get the persistent listeners that the inspector sets.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class SceneBuilder
    {
        static partial void BuildSaveAndTutorial()
        {
            // The save-slot cards: the card loads or starts its slot, its delete button asks first.
            foreach (var card in ui.pnSetting.GetComponentsInChildren<BtnSave>(true))
            {
                card.gameObject.AddComponent<Button>().onClick.AddListener(card.OnClick);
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

            // The debug panel: its input fields, a button per command (the sane copy of each), and the tutorial tester.
            var debug = ui.pnDebug.transform;
            DebugButton("btn_hot_level", debug, () => TownMng.Instance.TownHotLevelDebug());
            DebugButton("btn_build", debug, () => TownMng.Instance.BuildDebug());
            DebugButton("btn_monster", debug, () => TownMng.Instance.MonsterJoinDebug());
            DebugButton("btn_decor", debug, () => MenuDataManager.Instance.DebugUnlockDecorateAlt());
            DebugButton("btn_item", debug, () => MenuDataManager.Instance.DebugAddItemHighRange());
            Ui("TutorialTester", debug).AddComponent<TutorialTester>();
        }

        static void DebugButton(string name, Transform parent, UnityEngine.Events.UnityAction command) =>
            Ui(name, parent).AddComponent<Button>().onClick.AddListener(command);
    }
}
