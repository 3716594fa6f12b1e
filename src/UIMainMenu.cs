/*
 * Drives a draggable main-menu side bar that opens one content panel at a time, such as monster,
 * codex, setting, guild, stats, decorate and inventory. Tab clicks first slide the panel area in
 * with a forward tween if it is closed, then the matching Show method closes every panel through
 * ClearAllPanels before enabling its own and setting the localized title. The hide button on the
 * parent toggles the whole menu, and it can be dragged vertically. The shared psdTime counter
 * tells a quick tap from a drag: it is reset on pointer down and grows each frame. A dragged
 * height is kept in PlayerPrefs and restored on start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using Strings;

public class UIMainMenu : MonoBehaviour
{
    public Button monsterTab;
    public GameObject monster_red_point;
    public Button CodexTab;
    public Button settingTab;
	public Button backBtn;
	public Button guildTab;
	public Button statsTab;
	public Button decorateTab;
	public Button inventoryTab;
    public Button heroManagerTab;
    public GameObject decorate_red_point;
    public Button btn_mainMenuHide;
    public GameObject summon_num;
    public GameObject t_title;
    public Button btn_wishlist;
	/// <summary>
	/// True while the panel area is slid in; the Open*Tab methods set it and HidePanel clears it,
	/// and it decides whether the forward tween must play first.
	/// </summary>
	public bool isOpenPanel = false;
	public static string FoodItemId = StringTable.GetString284(); // the item that the tutorial gives as food: coins

	DOTweenAnimation blockTween;
	/// <summary>
	/// Tracks whether the whole menu is slid out; ToggleHideButton flips it together with the
	/// forward or reversed menu tween.
	/// </summary>
	bool isOpenMainMenu;//主菜单在哪的问题

    private RectTransform rectTransform;
    private Canvas canvas;
    /// <summary>
    /// Seconds since the last pointer down on the hide button, added to every frame in Update;
    /// values above 0.15 count as a drag rather than a tap.
    /// </summary>
    private float psdTime;

    private enum MenuPanel
	{
		None,Monster,Codex,Setting,Guild,Stats,Decorate,Inventory
	}

	/// <summary>
	/// The panel currently shown, so a Show method can skip a repeat click on the tab already open;
	/// ClearAllPanels puts it back to None.
	/// </summary>
	MenuPanel whichOpenPanel = MenuPanel.None;

	void Start () 
	{
		blockTween = GetComponent<DOTweenAnimation>();
		monsterTab.onClick.AddListener(OpenMonsterTabClicked);
		CodexTab.onClick.AddListener(OpenCodexTabClicked);
		backBtn.onClick.AddListener(HidePanel);
		settingTab.onClick.AddListener(OpenSettingTab);
		guildTab.onClick.AddListener(OpenGuildTab);
		decorateTab.onClick.AddListener(OpenDecorateTab);
		statsTab.onClick.AddListener(OpenStatsTab);
		btn_mainMenuHide.onClick.AddListener(ToggleHideButton);
		btn_wishlist.onClick.AddListener(OpenWishlistLink);
		inventoryTab.onClick.AddListener(OpenInventoryTab);

		rectTransform = (RectTransform)GetComponent<RectTransform>();
		canvas = MainController.Instance.canvas;

	   // The three blocks look up the same component, so only the first may add an EventTrigger
	   // and the later two reuse it, leaving down, drag and up entries on one trigger.
	   UnityEngine.EventSystems.EventTrigger eventTrigger1 = btn_mainMenuHide.gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>() ;  //获取绑定组件的游戏对象  
       if (eventTrigger1 == null)
        {
            eventTrigger1 = btn_mainMenuHide.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
        }
        UnityEngine.EventSystems.EventTrigger.Entry entry1 = new UnityEngine.EventSystems.EventTrigger.Entry();
        entry1.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;    //设置 响应事件类型   
        entry1.callback.AddListener(OnPointerDownMainMenuBtnEvent);   //添加响应方法  
        eventTrigger1.triggers.Add(entry1);


         UnityEngine.EventSystems.EventTrigger eventTrigger2 = btn_mainMenuHide.gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>();  //获取绑定组件的游戏对象  
        if (eventTrigger2 == null)
        {
            eventTrigger2 = btn_mainMenuHide.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
        }
        UnityEngine.EventSystems.EventTrigger.Entry entry2 = new UnityEngine.EventSystems.EventTrigger.Entry();
        entry2.eventID = UnityEngine.EventSystems.EventTriggerType.Drag;    //设置 响应事件类型   
        entry2.callback.AddListener(OnDragMainMenuBtnEvent);   //添加响应方法  
        eventTrigger2.triggers.Add(entry2);

        UnityEngine.EventSystems.EventTrigger eventTrigger3 = btn_mainMenuHide.gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>();  //获取绑定组件的游戏对象  
        if (eventTrigger3 == null)
        {
            eventTrigger3 = btn_mainMenuHide.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
        }
        UnityEngine.EventSystems.EventTrigger.Entry entry3 = new UnityEngine.EventSystems.EventTrigger.Entry();
        entry3.eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp;    //设置 响应事件类型   
        entry3.callback.AddListener(OnPointerUpMainMenuBtnEvent);   //添加响应方法  
        eventTrigger3.triggers.Add(entry3);

		// Runs after canvas is assigned so the saved height can be clamped to the canvas height.
		LoadMainMenuBtnHeight();
	}

    private void Update()
    {
        psdTime += Time.deltaTime;

        // Checked every frame, so the hero manager tab appears or disappears as soon as the altar
        // level crosses 3.
        if (TownMng.Instance.altarController.altarUnit.level >= 3)
        {
            heroManagerTab.gameObject.SetActive(true);
        }
        else
        {
            heroManagerTab.gameObject.SetActive(false);
        }

    }

	#region//按钮响应事件

	//Decorate按钮响应事件
	public void OpenDecorateTab()
	{
		// A second tab click while the area is already open only swaps panels; the forward tween
		// plays just once per opening.
		if (isOpenPanel)
		{
			ShowDecoratePanel();
		}
		else
		{
			TweenHelper.PlayForwardTweenLogged(gameObject, StringTable.GetString148());
			isOpenPanel = true;
			ShowDecoratePanel();
		}
	}

	public void OpenGuildTab()
	{
		if (isOpenPanel)
		{
			ShowGuildPanel();
		}
		else
		{
			TweenHelper.PlayForwardTweenLogged(gameObject, StringTable.GetString148());
			isOpenPanel = true;
			ShowGuildPanel();
		}
	}

	public void OpenMonsterTabClicked()
	{
		// The red-dot manager may be absent, so the category is marked read only when an instance
		// exists.
		if (RedDotManager.Instance != null)
		{
			RedDotManager.Instance.MarkCategoryRead(StringTable.GetString211());
		}
		if (isOpenPanel)
		{
			ShowMonsterPanel();
			return;
		}
		TweenHelper.PlayForwardTweenLogged(gameObject, StringTable.GetString148());
		isOpenPanel = true;
		ShowMonsterPanel();
	}

	public void OpenCodexTabClicked()
	{
		if (isOpenPanel)
		{
			ShowCodexPanel();
			return;
		}
		TweenHelper.PlayForwardTweenLogged(gameObject, StringTable.GetString148());
		isOpenPanel = true;
		ShowCodexPanel();
	}

	public void OpenSettingTab()
	{
		if (isOpenPanel)
		{
			ShowSettingPanel();
			return;
		}
		TweenHelper.PlayForwardTweenLogged(gameObject, StringTable.GetString148());
		isOpenPanel = true;
		ShowSettingPanel();
	}

	public void OpenStatsTab()
	{
		if (isOpenPanel) { ShowStatsView(); return; }
		TweenHelper.PlayForwardTweenLogged(gameObject, StringTable.GetString148());
		isOpenPanel = true;
		ShowStatsView();
	}

	public void OpenInventoryTab()
	{
		if (isOpenPanel)
		{
			ShowInventoryPanel();
			return;
		}
		TweenHelper.PlayForwardTweenLogged(gameObject, StringTable.GetString148());
		isOpenPanel = true;
		ShowInventoryPanel();
	}

	public void ToggleHideButton()
    {
        // A press held longer than 0.15 s was a drag of the button, not a tap, so the toggle is
        // skipped and the timer reset.
        if (psdTime > 0.15f)
        {
          psdTime = 0;  
          return;
        }

		if (!isOpenMainMenu)
		{
			// With a panel open, this tap closes only that panel and leaves isOpenMainMenu
			// unchanged; a later tap opens the menu.
			if (isOpenPanel)
			{
				HidePanel();
				return;
			}
			TweenHelper.PlayForwardTweenLogged(gameObject, StringTable.MainMenuTweenId());
			isOpenMainMenu = true;
			isOpenPanel = false;
			// Opening the menu always starts with no panel shown and isOpenPanel cleared.
			ClearAllPanels();
		}
		else
		{
			TweenHelper.ReverseTweenById(gameObject, StringTable.MainMenuTweenId());
			isOpenMainMenu = false;
		}
    }

	public void HidePanel()
	{
		// Does nothing when no panel is open, so the reverse tween never plays twice in a row.
		if(isOpenPanel)
		{
			TweenHelper.ReverseTweenById(gameObject, StringTable.GetString148());

			isOpenPanel = false;
			ClearAllPanels();
		}
	}

	public void OpenWishlistLink()
	{
		Application.OpenURL(StringTable.WishlistUrl());
	}

	#endregion

	#region//页面切换
	public void ShowMonsterPanel()
	{
		// Returning early keeps a repeat click from closing and reopening the same panel; every
		// other Show method uses the same guard.
		if (whichOpenPanel == MenuPanel.Monster) return;
		// Clearing first resets whichOpenPanel to None, so it is set again only after the new
		// panel is shown.
		ClearAllPanels();
		UIController.Inst.pnMonster.SetActive(true);
		t_title.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.GetValueByKey(StringTable.MonsterTitleKey(),t_title);
		whichOpenPanel = MenuPanel.Monster;
	}

	public void ShowCodexPanel()
	{
		if (whichOpenPanel == MenuPanel.Codex) return;
		ClearAllPanels();
		UIController.Inst.pnCodex.GetComponent<PnCodex>().RefreshDisplay();
		t_title.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.GetValueByKey(StringTable.CodexTitleKey(),t_title);
		whichOpenPanel = MenuPanel.Codex;
	}

	public void ShowSettingPanel()
	{
		if (whichOpenPanel == MenuPanel.Setting) return;
		ClearAllPanels();
		UIController.Inst.pnSetting.GetComponent<PnSetting>().RefreshDisplay();
		t_title.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.GetValueByKey(StringTable.SettingTitleKey(),t_title);
		whichOpenPanel = MenuPanel.Setting;
	}

	public void ShowGuildPanel()
	{
		if (whichOpenPanel == MenuPanel.Guild) return;
		ClearAllPanels();
		UIController.Inst.pnGuild.GetComponent<PnGuild>().RefreshDisplay();
		t_title.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.GetValueByKey(StringTable.GuildTitleKey(),t_title);
		whichOpenPanel = MenuPanel.Guild;
	}

	public void ShowStatsView()
	{
		if (whichOpenPanel == MenuPanel.Stats) return;
		ClearAllPanels();
		UIController.Inst.pnStats.GetComponent<PnStats>().RefreshDisplay();
		t_title.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.GetValueByKey(StringTable.StatsTitleKey(),t_title);
		whichOpenPanel = MenuPanel.Stats;
	}

	public void ShowDecoratePanel()
	{
		if (whichOpenPanel == MenuPanel.Decorate) return;
		ClearAllPanels();
		UIController.Inst.pnDecorate.GetComponent<PnDecorate>().ShowDecorateFull();
		t_title.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.GetValueByKey(StringTable.DecorateTitleKey(),t_title);
		whichOpenPanel = MenuPanel.Decorate;
	}

	public void ShowInventoryPanel()
	{
		if (whichOpenPanel == MenuPanel.Inventory) return;
		ClearAllPanels();
		UIController.Inst.pnInventory.GetComponent<PnInventory>().OpenPanel();
		t_title.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.GetValueByKey(StringTable.InventoryTitleKey(),t_title);
		whichOpenPanel = MenuPanel.Inventory;
	}

	// 关闭页面
	public void ClearAllPanels()
	{
		// Decorate is closed through its own ClosePanel when that component exists, otherwise its
		// object is simply deactivated.
		if (UIController.Inst.pnDecorate.GetComponent<PnDecorate>() != null)
		{
			UIController.Inst.pnDecorate.GetComponent<PnDecorate>().ClosePanel();
		}
		else
		{
        UIController.Inst.pnDecorate.SetActive(false);
        }
		
		UIController.Inst.pnMonster.SetActive(false);
		UIController.Inst.pnCodex.SetActive(false);
		UIController.Inst.pnSetting.SetActive(false);
		UIController.Inst.pnGuild.SetActive(false);
		UIController.Inst.pnStats.SetActive(false);
		UIController.Inst.pnInventory.SetActive(false);
		whichOpenPanel = MenuPanel.None;
	}
	#endregion

	#region // 召唤数量 显示隐藏
	public void ShowSummonCount()
    {
        summon_num.SetActive(true);
        // The counter shows the remaining generation count read from MenuDataManager at the moment
        // of the call.
        summon_num.GetComponent<SummomNum>().SetSummonCount(MenuDataManager.Instance.genMonsterData.gen_count_remain);
    }

	public void DismissSummonEffect()
    {
        // The mouse-follow effect object is destroyed before the counter is hidden, so a later
        // ShowSummonCount has no effect object left to reuse.
        Object.Destroy((Object) this.summon_num.GetComponent<SummomNum>().fx_mouse_follow_obj);
        summon_num.SetActive(false);
    }
	#endregion

	#region//主菜单按钮 按下 拖动 弹起
	private void OnPointerDownMainMenuBtnEvent(BaseEventData data)
	{
		ResetPressTimer((PointerEventData)data);
	}

	private void OnDragMainMenuBtnEvent(BaseEventData data)
	{
		ClampPanelToCanvas((PointerEventData)data);
	}

	private void OnPointerUpMainMenuBtnEvent(BaseEventData data)
	{
		SaveScrollPosition((PointerEventData)data);
	}

	public void ResetPressTimer(PointerEventData eventData)
	{
		// Pointer down starts the tap-or-drag timing window that ToggleHideButton,
		// ClampPanelToCanvas and SaveScrollPosition all read.
		psdTime = 0;
	}

	public void ClampPanelToCanvas(PointerEventData eventData)
    {
        Vector2 localPos;       
		// Dragging moves the menu only after 0.15 s of holding, and only when the pointer maps
		// into the canvas rectangle.
		if (psdTime>0.15f&&RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, eventData.position, eventData.pressEventCamera, out localPos))
		{
           // Only y is changed; the x of the parent's anchored position is copied back unchanged.
           Vector2 oriBtnPos = this.transform.parent.GetComponent<RectTransform>().anchoredPosition;
		   // With a canvas pivot in the middle, adding half the height turns the pointer y into a
		   // height above the bottom, plus a 130 offset; for height 1920 and local y -800 this
		   // gives -800+960+130 = 290.
		   oriBtnPos.y = localPos.y + canvas.GetComponent<RectTransform>().rect.height/2 + 130;
		   // The parent is kept between 150 and the canvas height; local y -950 gives 140, which
		   // is raised to 150.
		   if(oriBtnPos.y<150)
			{
				oriBtnPos.y = 150;
			};
		   if(oriBtnPos.y>canvas.GetComponent<RectTransform>().rect.height)
			{
				oriBtnPos.y = canvas.GetComponent<RectTransform>().rect.height;
			};
           this.transform.parent.GetComponent<RectTransform>().anchoredPosition = oriBtnPos;
        }
	}

	public void SaveScrollPosition(PointerEventData eventData)
	{
		// Only a drag-length press stores a new height, so a quick tap never overwrites the saved
		// position.
		if (psdTime > 0.15f)
		{
			float oriY = this.transform.parent.GetComponent<RectTransform>().anchoredPosition.y;

			// LoadMainMenuBtnHeight reads this key on the next start.
			PlayerPrefs.SetFloat(StringTable.MenuButtonPosYKey(), oriY);
			PlayerPrefs.Save();
			psdTime = 0;
		}
	}
	#endregion

	#region//Save MainMenu Position
	//Read MainMenu
	private void LoadMainMenuBtnHeight()
	{
		// With no saved key the parent keeps its layout position.
		if (PlayerPrefs.HasKey(StringTable.MenuButtonPosYKey()))
		{
			float mainMenuBtnHeight = PlayerPrefs.GetFloat(StringTable.MenuButtonPosYKey());
			
			Vector2 oriBtnPos = this.transform.parent.GetComponent<RectTransform>().anchoredPosition;
			oriBtnPos.y = mainMenuBtnHeight;
		   
			// The same 150 lower bound as dragging; the upper bound is applied only when a canvas
			// was found, so with a null canvas the saved value can stay above the screen height.
			if(oriBtnPos.y<150)
			{
				oriBtnPos.y = 150;
			};
		   if(canvas != null && oriBtnPos.y>canvas.GetComponent<RectTransform>().rect.height)
			{
				oriBtnPos.y = canvas.GetComponent<RectTransform>().rect.height;
			};
		   
			this.transform.parent.GetComponent<RectTransform>().anchoredPosition = oriBtnPos;
		}
	}
	#endregion

}
