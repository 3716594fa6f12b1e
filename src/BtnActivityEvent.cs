/*
 * Runs one activity-event button. Hovering shows a localized hint and clears the event's new-mark.
 * Clicking starts the event through the activity event manager, except during a Boss or Defense
 * wave or while the event is still summoning. A separate debug button, visible only in open debug
 * mode, adds the event by its key.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BtnActivityEvent : MonoBehaviour
{
    public string ActivityEventId;

    /// <summary>
    /// The key is looked up through the localization table on every access and is never cached.
    /// </summary>
    public string EventKey => ActivityEventLabel.Localization.GetString(ActivityEventId).Id;
    public Image btn_img;

    public GameObject mark;
    public GameObject btn_debug;

    public TextMeshProUGUI text_name;
    void Start()
    {

        this.gameObject.GetComponent<Button>().onClick.AddListener(OnClick);
        // InfoMouseEvent must sit on the same object. Otherwise GetComponent returns null and this
        // subscription throws.
        GetComponent<InfoMouseEvent>().OnEnterChanged += OnMouseEnter;
        GetComponent<InfoMouseEvent>().OnExitChanged += OnMouseExit;

        btn_debug.GetComponent<Button>().onClick.AddListener(onClickDebug);

    }

    void OnDestroy()
    {

    }

    private void OnMouseEnter()
    {
        UIController.instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.GetString(ActivityEventLabel.Localization.GetString(ActivityEventId).Name), Strings.StringTable.GetString114(), this.transform.position + new Vector3(0,10,0));
        MainController.Instance.activityEventManager.eventDict[EventKey].isNew = false;
        mark.SetActive(false);
    }

    private void OnMouseExit()
    {
        UIController.instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
    }

    private void OnClick()
    {

        // During Boss or Defense waves no event is started, and a message is shown instead.
        if (TownMng.Instance.game_mode == WaveType.Boss || TownMng.Instance.game_mode == WaveType.Defense)
        {
            
            UIController.instance.ShowMessage(MainController.Instance.i18N_Controller.GetString("EvCt_Attack"), Strings.StringTable.GetString154(), null);
            return;
        }
        // A click while the event is still summoning does nothing, so the event is not started or
        // counted twice.
        if (MainController.Instance.activityEventManager.eventDict[EventKey].summoning)
        {

            return;
        }
        MainController.Instance.activityEventManager.startActivityEvent(EventKey);


        // A started event greys the button to 60% brightness and shows the name label.
        btn_img.color = new Color(0.6f,0.6f,0.6f,1);
        text_name.gameObject.SetActive(true);

        TownMng.Instance.townData.IncrementEventCount();

        SteamAchievementMng.Instance.CheckActivityEventStarted(EventKey);

    }
    void onClickDebug()
    {

        MainController.Instance.activityEventManager.addActivityEventById(EventKey);
    }

    void UpdateDebug()
    {
        // This runs every frame, so the debug button follows both flags as soon as either changes.
        if (MainController.Instance.isDebugMode && MainController.Instance.isOpenDebugMode)
        {

            btn_debug.SetActive(true);
        }
        else
        {

            btn_debug.SetActive(false);
        }
    }
    void Update()
    {
        UpdateDebug();
    }
}
