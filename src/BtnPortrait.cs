/*
 * Drives one portrait button that stands for a hero or an egg, looked up by ID through TownMng.
 * SetPortrait picks the sprite and the target object, and UpdateCachedComponents turns that target
 * into cached HeroManager/EggManager references, which each handler refreshes before use. Pointer
 * events raised by the InfoMouseEvent on img feed hover, right-click, press and release handlers.
 * A left press selects at once and records a press time. Update turns a hold past HOLD_THRESHOLD
 * into a grab, swaps the gray material and blessed frame only when state flips, and refreshes
 * level and HP every 0.1 seconds.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BtnPortrait : MonoBehaviour, IDragHandler, IBeginDragHandler
{
    /// <summary>
    /// The scene object this portrait stands for; null means no hero or egg was found, and the
    /// level and HP widgets are then hidden.
    /// </summary>
    public GameObject target;
    public GameObject quality_frame;
    public GameObject hp_slider_gobj;
    /// <summary>
    /// Filled in Start from hp_slider_gobj and written by Update; it is null until Start has run.
    /// </summary>
    Slider hpSlider;
    public GameObject lv;
    TextMeshProUGUI lvTMP;
    public GameObject highlight;
    public GameObject img;
    /// <summary>
    /// After a hover this holds the spawned finger effect instance rather than the assigned prefab,
    /// and exit, click and disable destroy it.
    /// </summary>
    public GameObject fx_finger;
    public GameObject pnBuildingPortrait;
    /// <summary>
    /// Holds the object PlayerController reports as mouseDownHero at the moment the pointer enters;
    /// it is null when there is none or that hero is waiting to register.
    /// </summary>
    public GameObject c_GrabHero;

    public Transform gene_content;
    public GameObject gene_icon_prefab;

    // Portrait拖拽检测
    private bool isPortraitDown = false;
    /// <summary>
    /// Time.time captured on a left press; Update and OnMouseUp subtract it from the current time
    /// to measure how long the button has been held.
    /// </summary>
    private float portraitPressDownTime = 0f;
    private const float HOLD_THRESHOLD = 0.16f;  // 整体抓取判定时间
    /// <summary>
    /// Set on press and cleared when the press ends, so it is non-null only while a press on this
    /// portrait is being tracked.
    /// </summary>
    private HeroManager pressedHero = null;
    
    // 缓存变量来优化性能
    private HeroManager heroManager;
    private EggManager eggManager;
    /// <summary>
    /// Last target the cached managers were resolved from; a differing target triggers a new
    /// GetComponent lookup.
    /// </summary>
    private GameObject cachedTarget;

    private bool showGenesOnHover = false;
    private float hpSliderTimer = 0f;  // HP滑动条更新计时器
    private const float HP_SLIDER_UPDATE_INTERVAL = 0.1f;  // HP滑动条更新频率降低至每0.1秒

    // 材质控制
    public Material material_gray;
    public Material material_color;
    
    // 性能优化：缓存 Dead 状态以避免每帧设置 material
    public bool CacheDeadState = false;
    
    // 祝福状态相关 - 品质框切换缓存
    private bool isBlessed = false;
    /// <summary>
    /// The three frame fields are filled once by CacheQualitySprites, and Update swaps between the
    /// two sprites without reloading them.
    /// </summary>
    private Image quality_frame_image = null;
    private Sprite cached_quality_sprite = null;
    private Sprite cached_blessed_quality_sprite = null;

    /// <summary>
    /// Tries a hero first, then an egg, and falls back to a default sprite when the ID is empty or
    /// matches neither. Each path sets target and then calls UpdateCachedComponents so the cached
    /// managers match it. Only the hero path recolours the quality frame, so for an egg or an empty
    /// slot the frame keeps its previous colour. showGenesOnHover takes generate_gene on every
    /// call, including the empty and unmatched cases.
    /// </summary>
    public void SetPortrait(string ID, bool generate_gene = true)
    {
        showGenesOnHover = generate_gene;
        
        if (string.IsNullOrEmpty(ID))
        {
            // 设置默认图片
            if (img != null)
            {
                Image image = img.GetComponent<Image>();
                if (image != null)
                {
                    image.sprite = Resources.Load<Sprite>("ArtRes/Unit/Portraits/MA40");
                }
            }
            target = null;
            UpdateCachedComponents();
            return;
        }

        HeroManager heroManager = TownMng.Instance.GetHeroById(ID);
        if (heroManager != null)
        {
            if (img != null)
            {
                Image image = img.GetComponent<Image>();
                if (image != null && heroManager.heroUnit != null)
                {
                    image.sprite = Resources.Load<Sprite>(heroManager.heroUnit.portrait_img_path);
                }
            }

            if (quality_frame != null && heroManager.heroUnit != null)
            {
                Image q_frame_img = quality_frame.GetComponent<Image>();
                if (q_frame_img != null)
                {
                    q_frame_img.color = ColorPalette.ColorForQuality(heroManager.heroUnit.quality);
                }
            }

            target = heroManager.gameObject;
            UpdateCachedComponents();
            return;
        }

        EggManager eggManager = TownMng.Instance.FindEgg2(ID);
        if (eggManager != null)
        {
            if (img != null)
            {
                Image image = img.GetComponent<Image>();
                if (image != null && eggManager.eggUnit != null)
                {
                    image.sprite = Resources.Load<Sprite>(eggManager.eggUnit.portrait_img_path);
                }
            }
            target = eggManager.gameObject;
            UpdateCachedComponents();
            return;
        }
        
        if (img != null)
        {
            Image image = img.GetComponent<Image>();
            if (image != null)
            {
                image.sprite = Resources.Load<Sprite>("ArtRes/Unit/Portraits/MA40");
            }
        }
        target = null;
        UpdateCachedComponents();
    }

    // 显示高亮
    private void Highlight()
    {
        highlight.SetActive(true);
    }

    private void HideHighlight()
    {
        highlight.SetActive(false);
    }

    // 初始化组件
    void Start()
    {
        // Each handler below runs only through these InfoMouseEvent subscriptions, so img must
        // carry that component or Start throws.
        img.GetComponent<InfoMouseEvent>().OnEnterChanged += OnPointerEnter;
        img.GetComponent<InfoMouseEvent>().OnExitChanged += OnPointerExit;
        img.GetComponent<InfoMouseEvent>().OnRightClick += OnRightClick;
        img.GetComponent<InfoMouseEvent>().OnPointerDownChanged += OnMouseDown;
        img.GetComponent<InfoMouseEvent>().OnPointerUpChanged += OnMouseUp;

        hpSlider = hp_slider_gobj.GetComponent<Slider>();
        lvTMP = lv.GetComponent<TextMeshProUGUI>();

        // SetPortrait may already have run before Start, so the cache is refreshed here rather
        // than assumed empty.
        UpdateCachedComponents();
        
        // 性能优化：缓存祝福状态的品质框和精灵
        CacheQualitySprites();
    }

    // 更新缓存的组件引用以提高性能（仅当目标改变时）
    private void UpdateCachedComponents()
    {
        // Ensures GetComponent runs only when the target changes, not on every frame or event that
        // calls this.
        if (target != cachedTarget)
        {
            cachedTarget = target;
            if (target != null)
            {
                heroManager = target.GetComponent<HeroManager>();
                eggManager = target.GetComponent<EggManager>();
            }
            else
            {
                heroManager = null;
                eggManager = null;
            }
        }
    }

    // 鼠标进入事件
    private void OnPointerEnter()
    {
        Highlight();
        if (pnBuildingPortrait != null)
        {
            // Hovering restarts the panel's hide timer with 99, and leaving restarts it with 2, so
            // the panel stays up while the pointer is over the portrait.
            pnBuildingPortrait.GetComponent<PnBuildingPortrait>().RestartHideTimer(99f);
        }
        
        UpdateCachedComponents();
        if (target == null)
        {
            return;
        }
        
        if (heroManager != null)
        {
            // The effect is parented to the hero's bubble anchor, and genes are shown only when
            // SetPortrait was called with generate_gene true.
            fx_finger = FXController.Instance.SpawnUnderParent(FXController.Instance.fx_finger, heroManager.bubbleAnchor);
            if (showGenesOnHover)
            {
                ShowGene();
            }
        }
        
        if (eggManager != null)
        {
            fx_finger = FXController.Instance.SpawnUnderParent(FXController.Instance.fx_finger, eggManager.bubbleAnchor);
        }
        
        if (MainController.Instance.playerController.mouseDownHero != null)
        {
            HeroManager hero_manager = MainController.Instance.playerController.mouseDownHero.GetComponent<HeroManager>();
            // A held hero is recorded only when it exists and is not waiting to register; in every
            // other case c_GrabHero is cleared.
            if (hero_manager != null && !hero_manager.heroUnit.isWaitToRegister)
            {
                c_GrabHero = MainController.Instance.playerController.mouseDownHero;
            }
            else
            {
                c_GrabHero = null;
            }
        }
        else
        {
            c_GrabHero = null;
        }
    }

    // 展示基因
    private void ShowGene()
    {
        UpdateCachedComponents();
        if (heroManager == null)
        {
            return;
        }

        gene_content.gameObject.SetActive(true);
        GenerateGene();
    }

    /// <summary>
    /// Reuses existing children of gene_content and instantiates more only when the germ string is
    /// longer. For example, "ABC" with five children reuses children 0 to 2 and hides 3 and 4. With
    /// one child, it reuses child 0, instantiates two more, and hides none.
    /// </summary>
    void GenerateGene()
    {
        UpdateCachedComponents();
        if (heroManager == null)
        {
            return;
        }

        string germ_data = heroManager.heroUnit.germ;

        int p_child_count = gene_content.childCount;
        int s_child_count = 0;

        foreach (char qua_char in germ_data)
        {
            Transform icon;
            if (s_child_count < p_child_count)
            {
                icon = gene_content.GetChild(s_child_count).transform;
                icon.gameObject.SetActive(true);
            }
            else
            {
                icon = Instantiate(gene_icon_prefab, gene_content).transform;
                p_child_count++;
            }
            // Each character of the germ string is appended to the sprite path, so one icon is
            // shown per character, in string order.
            icon.Find("icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("ArtRes/Unit/Germ/" + qua_char);
            s_child_count++;
        }

        for (int index = s_child_count; index < p_child_count; index++)
        {
            gene_content.GetChild(index).gameObject.SetActive(false);
        }
    }

    // 鼠标退出事件
    private void OnPointerExit()
    {
        HideHighlight();
        if (pnBuildingPortrait != null)
        {
            pnBuildingPortrait.GetComponent<PnBuildingPortrait>().RestartHideTimer(2f);
        }

        gene_content.gameObject.SetActive(false);
        if (fx_finger != null)
        {
            Destroy(fx_finger);
        }
    }

    // 鼠标抬起事件
    public void OnMouseUp()
    {
        // 只做拖拽状态的清理，点击导航已在OnClick中直接处理
        if (!isPortraitDown || pressedHero == null)
        {
            // Release is handled only for a press tracked by OnMouseDown on a hero.
            return;
        }
        
        // 检查是否仍然按住左键
        if (Input.GetMouseButton(0))  // 仍然按住左键
        {
            // If the left button is still down, this release belongs to another input, and Update
            // keeps tracking the hold.
            return;
        }
        
        // 左键已松开，检查是点击还是拖拽
        float pressHoldTime = Time.time - portraitPressDownTime;
        
        // For example, pressing at 5.00 and releasing at 5.10 gives 0.10, under the 0.16
        // threshold, so it counts as a short press.
        if (pressHoldTime < HOLD_THRESHOLD)
        {
            // 短按：只清除拖拽准备状态，保留对话框
            if (pressedHero.isMouseDown)
            {
                pressedHero.ReleaseThrow(false); // 只恢复状态，不触发OnExitMouse
            }
        }
        else
        {
            // 整体拖拽：恢复原状态
            PlayerController pc = MainController.Instance.playerController;
            if (pressedHero.isGrab || pressedHero.isMouseDown)
            {
                pressedHero.ReleaseThrow(false);
            }

            if(pc != null)
            {
                // OnMouseRelease is called only when the controller is still holding this same
                // hero, either as mouseDownHero or as GrabGobj.
                if(pc.mouseDownHero == pressedHero.gameObject || pc.GrabGobj == pressedHero.gameObject)
                {
                    pc.OnMouseRelease();
                }
            }

            pc.GrabGobj = null;
        }
        
        // 重置拖拽检测
        isPortraitDown = false;
        pressedHero = null;
    }

    // 处理拖拽事件
    public void OnDrag(PointerEventData eventData)
    {
    }

    // 开始拖拽
    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    // 设置品质框（仅第一次缓存，之后只切换）
    private void CacheQualitySprites()
    {
        // Runs once, because quality_frame_image stays set afterwards; the original sprite kept is
        // whatever the Image shows at Start.
        if (quality_frame != null && quality_frame_image == null)
        {
            quality_frame_image = quality_frame.GetComponent<Image>();
            if (quality_frame_image != null)
            {
                // 缓存原始品质框精灵
                cached_quality_sprite = quality_frame_image.sprite;
                // 加载并缓存祝福品质框精灵
                cached_blessed_quality_sprite = Resources.Load<Sprite>("ArtRes/Town_and_Building/Truck_Portrait/Portrait_Q_Truck_blessed");
            }
        }
    }

    // 帧更新 - 优化HP条更新频率
    private void Update()
    {
        UpdateCachedComponents();
        
        // 【性能优化】仅在状态改变时设置 material，不每帧设置
        if (heroManager != null && heroManager.heroUnit != null)
        {
            bool curIsDead = heroManager.heroUnit.isDead;
            bool curIsBlessed = heroManager.heroUnit.isBlessed;
            
            // 仅在 Dead 状态改变时才设置 material（大幅降低GC Alloc）
            if (curIsDead && !CacheDeadState)
            {
                // Material is assigned only on a transition, so a hero that stays dead costs one
                // assignment rather than one per frame.
                SetHeroGray(true);
                CacheDeadState = true;
            }
            else if (!curIsDead && CacheDeadState)
            {
                SetHeroGray(false);
                CacheDeadState = false;
            }
            
            // 祝福状态检查 - 比较后切换品质框
            if (quality_frame_image != null)
            {
                // Sprites swap only when the hero's blessed flag differs from the local isBlessed,
                // and the flag is updated even if the blessed sprite failed to load.
                if (curIsBlessed && !isBlessed)
                {
                    // 状态改变：从原品质变为祝福
                    if (cached_blessed_quality_sprite != null)
                    {
                        quality_frame_image.sprite = cached_blessed_quality_sprite;
                    }
                    isBlessed = true;
                }
                else if (!curIsBlessed && isBlessed)
                {
                    // 状态改变：从祝福变为原品质
                    if (cached_quality_sprite != null)
                    {
                        quality_frame_image.sprite = cached_quality_sprite;
                    }
                    isBlessed = false;
                }
            }
        }
        else
        {
            // 无hero时，确保material为正常
            if (CacheDeadState)
            {
                // When the portrait loses its hero, the colour material and the original frame are
                // restored so the next occupant starts from a normal look.
                SetHeroGray(false);
                CacheDeadState = false;
            }
            
            // 无hero时，确保品质框显示原始品质
            if (isBlessed && quality_frame_image != null && cached_quality_sprite != null)
            {
                quality_frame_image.sprite = cached_quality_sprite;
                isBlessed = false;
            }
        }
        
        // Polls the press each frame because the hold threshold has to be crossed while the button
        // is still down, before any release event.
        if (isPortraitDown && pressedHero != null)
        {
            float pressHoldTime = Time.time - portraitPressDownTime;
            
            // 如果左键已松开，清除拖拽准备状态后直接返回
            if (!Input.GetMouseButton(0))
            {
                // A release noticed here ends tracking before OnMouseUp runs, and OnMouseUp then
                // returns early because isPortraitDown is already false.
                if (pressedHero.isMouseDown)
                {
                    pressedHero.ReleaseThrow(false);
                }
                isPortraitDown = false;
                pressedHero = null;
                return;
            }
            
            // 持续按住时检测是否超过阈值
            if (pressHoldTime >= HOLD_THRESHOLD)
            {
                // 检测是否是Dead状态
                if (pressedHero.heroUnit != null && pressedHero.heroUnit.isDead)
                {
                    // 死亡的英雄不允许拖出来
                    isPortraitDown = false;
                    pressedHero = null;
                    return;
                }
                // 整体拖拽 - 在房屋中时不拖出来
                if (pressedHero.heroUnit == null || !pressedHero.heroUnit.isInHouse)
                {
                    // isMouseDown is set once the hold begins, so BeginMouseHold and the
                    // controller setup run once per press even though this block runs every frame.
                    if (!pressedHero.isMouseDown)
                    {
                        // 准备进入拖拽状态
                        pressedHero.BeginMouseHold(true);
                        
                        // 设置PlayerController的mouseDownHero
                        PlayerController pc = MainController.Instance.playerController;
                        if (pc != null)
                        {
                            pc.mouseDownHero = pressedHero.gameObject;
                            // Together the two branches set GrabGobj whenever the hero is not in
                            // the bar, whether or not it is in the house.
                            if (!pressedHero.heroUnit.isInHouse && !pressedHero.heroUnit.isInBar)
                            {
                                pc.GrabGobj = pressedHero.gameObject;
                            }
                            else if (!pressedHero.heroUnit.isInBar)
                            {
                                pc.GrabGobj = pressedHero.gameObject;
                            }
                        }

                        // Stores a time 0.54 seconds earlier than now; at Time.time 10.00 it
                        // writes 9.46.
                        pressedHero.mousePortraitDownTime = Time.time - 0.54f;
                    }
                }
            }
        }
        
        // HP滑动条和等级定时更新
        hpSliderTimer += Time.deltaTime;
        // The timer resets to zero instead of subtracting the interval, so each refresh happens at
        // least 0.1 seconds after the previous one.
        if (hpSliderTimer >= HP_SLIDER_UPDATE_INTERVAL)
        {
            hpSliderTimer = 0f;
            
            if (target != null && heroManager != null && heroManager.heroUnit != null)
            {
                lvTMP.gameObject.SetActive(true);
                hpSlider.gameObject.SetActive(true);
                
                lvTMP.text = heroManager.heroUnit.level.ToString();
                // The slider shows hp as a fraction of the property read from the hero; hp 30
                // against 120 gives 0.25.
                hpSlider.value = heroManager.heroUnit.hp / heroManager.heroUnit.GetProperty(Strings.StringTable.StringAt761());
            }
            else
            {
                lvTMP.gameObject.SetActive(false);
                hpSlider.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Right-click only moves the camera to a hero; eggs and empty portraits ignore it.
    /// </summary>
    private void OnRightClick()
    {
        UpdateCachedComponents();
        if (heroManager != null)
        {
            heroManager.FocusCamera();
        }
    }

    // 设置头像灰色（死亡状态）
    private void SetHeroGray(bool isDead)
    {
        // Both materials come from the inspector, and the swap applies only to img's Image,
        // leaving the frame and sliders unchanged.
        if (isDead)
        {
            img.GetComponent<Image>().material = material_gray;
        }
        else
        {
            img.GetComponent<Image>().material = material_color;
        }
    }

    public void OnClick()
    {
        if (fx_finger != null)
        {
            Destroy(fx_finger);
        }
        
        UpdateCachedComponents();
        // Clicking an empty portrait shows a translated alert instead of selecting anything.
        if (target == null)
        {
            UIController.Instance.CreatAlert(MainController.Instance.i18N_Controller.Translate("i18n_43", null), "", null, 0f);
            return;
        }
        
        // A target with both components is treated as a hero, so the egg handler runs only when no
        // HeroManager is present.
        if (heroManager != null)
        {
            heroManager.OnSelected();
        }
        else if (eggManager != null)
        {
            eggManager.OnMouseDown();
        }
    }

    // 鼠标按下检测
    public void OnMouseDown()
    {
        // 在OnClick中直接处理左键按下的导航
        if (Input.GetMouseButtonDown(0))
        {
            // Only a fresh left-button press counts, so right-clicks and held buttons that arrive
            // here neither select nor start drag tracking.
            UpdateCachedComponents();
            if (target == null)
            {
                return;
            }
            // 直接执行OnClick，不等OnMouseUp
            OnClick();
            
            // 同时启动拖拽检测状态跟踪 
            if (heroManager != null)
            {
                // Drag tracking starts only for heroes, after OnClick has already selected, so a
                // later grab works on the hero that is already selected.
                isPortraitDown = true;
                portraitPressDownTime = Time.time;
                pressedHero = heroManager;
            }
        }
    }
    
    /// <summary>
    /// GameObject禁用时触发 - 清理残留的基因链和fx_finger
    /// </summary>
    private void OnDisable()
    {
        // 清理基因链显示
        gene_content.gameObject.SetActive(false);
        // 清理残留的fx_finger
        if (fx_finger != null)
        {
            Destroy(fx_finger);
        }
    }
}
