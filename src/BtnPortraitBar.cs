/*
 * Drives one portrait button in a hero bar. Start wires the pointer events of the img child's
 * InfoMouseEvent to the hover, press and release handlers here. Hovering shows a highlight and a
 * read-only info panel for the target hero. Pressing records the hero and the time; Update turns a
 * hold of LongPressDelay seconds into a grab through PnDecorateDefault, and OnMouseUp handles an
 * earlier release as a short press. Update also refreshes the level label on a timer, while clicks
 * and the ActivateTarget methods select the target or forward to an egg.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class BtnPortraitBar :MonoBehaviour
{
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting \'Obfuscate Public unity fields\' is deactivated.")]
    public GameObject target;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting \'Obfuscate Public unity fields\' is deactivated.")]
    public GameObject quality_frame;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting \'Obfuscate Public unity fields\' is deactivated.")]
    public GameObject levelLabelObject;
    private TextMeshProUGUI levelText;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting \'Obfuscate Public unity fields\' is deactivated.")]
    public GameObject highlight;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting \'Obfuscate Public unity fields\' is deactivated.")]
    public GameObject img;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting \'Obfuscate Public unity fields\' is deactivated.")]
    public GameObject fx_finger;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting \'Obfuscate Public unity fields\' is deactivated.")]
    public GameObject pnDecorateDefault;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting \'Obfuscate Public unity fields\' is deactivated.")]
    public GameObject c_GrabHero;
    /// <summary>
    /// Press state shared by OnMouseDown, OnMouseUp and Update. It is set together with
    /// pressStartTime and pressedHero, and each path that ends a press clears isPressing and
    /// pressedHero together so the next press starts fresh.
    /// </summary>
    private bool isPressing = false;
    private float pressStartTime = 0;
    /// <summary>
    /// Seconds a press must last before Update converts it into a grab; OnMouseUp treats a shorter
    /// hold as a short press.
    /// </summary>
    private const float LongPressDelay= 0.16f;
    private HeroManager pressedHero = null;
    /// <summary>
    /// Accumulates Time.deltaTime. With an interval of 0.1 seconds the level label is rewritten
    /// about ten times per second instead of every frame.
    /// </summary>
    private float levelRefreshTimer = 0;
    private const float LevelRefreshInterval= 0.1f;
    void OnRightClickBar()
    {

    }

    /// <summary>
    /// Raised by the pointer-enter event. The highlight turns on even when there is no target, so
    /// empty slots still react to hover.
    /// </summary>
    void ShowHoverInfo()
    {
        ShowHighlight();

        if (target == null)
        {
            return;
        }

        // c_GrabHero takes the player's mouse-down hero only when that hero's heroUnit is not
        // waiting to register; otherwise it is cleared.
        if (MainController.Instance.playerController.mouseDownHero != null && !MainController.Instance.playerController.mouseDownHero.GetComponent<HeroManager>().heroUnit.isWaitToRegister)
        {
            c_GrabHero = MainController.Instance.playerController.mouseDownHero;
        } else
        {
            c_GrabHero = null;
        }

        if (target != null && target.GetComponent<HeroManager>() != null)
        {
            HeroManager heroNow = target.GetComponent<HeroManager>();
            // The info panel is anchored to this button's transform so it appears next to the
            // portrait.
            UIController.Instance.pnHeroInfo.GetComponent<PnHeroInfo>().ShowHeroReadOnlyAnchored(heroNow, true, transform);
        }
    }

    void HideHighlight()
    {
        highlight.SetActive(false);
    }

    /// <summary>
    /// Raised by the pointer-exit event, and also called from Update after a long press returns a
    /// hero from the bar.
    /// </summary>
    void HideHoverInfo()
    {
        HideHighlight();
        UIController.Instance.pnHeroInfo.GetComponent<PnHeroInfo>().ClosePanel();
    }

    void ShowHighlight()
    {
        highlight.SetActive(true);
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public void OnMouseDown()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (target == null)
            {
                return;
            }

            if (target.GetComponent<HeroManager>() != null)
            {
                HeroManager heroNow = target.GetComponent<HeroManager>();
                if (heroNow == null)
                {
                    return;
                }
                // Starting the press here lets Update measure the hold against pressStartTime on
                // later frames.
                isPressing = true;
                pressStartTime = Time.time;
                pressedHero = heroNow;
            }
        }
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a gui method.")]
    public void OnClick()
    {
        if (target == null)
        {
            UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.TryTranslate("你没有选中任何角色哦！", null), "OPS Not Found Text.", null, 0f);
            return;
        }

        if (target.GetComponent<HeroManager>() != null)
        {
            HeroManager heroNow = target.GetComponent<HeroManager>();
            heroNow.OnSelected();
        }
        else if (target.GetComponent<EggManager>() != null)
        {
            target.GetComponent<EggManager>().OnMouseDown();
        }
    }

    /// <summary>
    /// Caches levelText once so Update does not look it up on every refresh; Unity runs Start
    /// before the first Update that reads it.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    // Use this for initialization
    void Start()
    {
        img.GetComponent<InfoMouseEvent>().OnEnterChanged += ShowHoverInfo;
        img.GetComponent<InfoMouseEvent>().OnExitChanged += HideHoverInfo;
        img.GetComponent<InfoMouseEvent>().OnRightClick += OnRightClickBar;
        img.GetComponent<InfoMouseEvent>().OnPointerDownChanged += OnMouseDown;
        img.GetComponent<InfoMouseEvent>().OnPointerUpChanged += OnMouseUp;
        levelText = levelLabelObject.GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void Update()
    {
        // Checked every frame, so releasing the left button anywhere, even away from this button,
        // ends the press and calls ReleaseThrow(false) on the held hero.
        if (Input.GetMouseButtonUp(0))
        {
            if (pressedHero != null)
            {
                pressedHero.ReleaseThrow(false);
            }
            isPressing = false;
            pressedHero = null;
        }

        // Example: a press that starts at time 10.00 becomes a grab on the first Update where
        // Time.time is 10.16 or later, provided the button was not released first.
        if (isPressing && pressedHero != null && Time.time - pressStartTime >= LongPressDelay)
        {
            // Short-circuiting means ReturnToBarSpot(false) runs only for a hero whose heroUnit
            // exists and is in the bar; when it returns true the residents list is refreshed and
            // the hover panel closed.
            if (pressedHero.heroUnit != null && pressedHero.heroUnit.isInBar && pressedHero.ReturnToBarSpot(false) && pnDecorateDefault != null)
            {
                pnDecorateDefault.GetComponent<PnDecorateDefault>().RefreshResidents();
                HideHoverInfo();
            }
            if (pnDecorateDefault != null)
            {
                // Hands the held hero to the decorate panel, then sets its mousePortraitDownTime
                // one second before the current time.
                pnDecorateDefault.GetComponent<PnDecorateDefault>().GrabHero(pressedHero);
                pressedHero.mousePortraitDownTime = Time.time - 1f;
            }
            // Clearing the press here makes the grab fire once per press and makes the later
            // OnMouseUp return early.
            isPressing = false;
            pressedHero = null;
        }

        levelRefreshTimer += Time.deltaTime;

        if (levelRefreshTimer >= LevelRefreshInterval)
        {
            // Resetting to zero drops any time beyond the interval, so refreshes run no faster
            // than once per 0.1 seconds.
            levelRefreshTimer = 0;
            // The label is shown only for a hero target; an egg or an empty slot hides it.
            if (target != null && target.GetComponent<HeroManager>() != null)
            {
                levelLabelObject.SetActive(true);
                levelText.text = target.GetComponent<HeroManager>().heroUnit.level.ToString();
            }
            else
            {
                levelLabelObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Uses the same target dispatch as OnClick; only the final ShowTips argument differs when
    /// there is no target.
    /// </summary>
    public void ActivateTarget()
    {
        if (target == null)
        {
            UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.TryTranslate("暂时没有选择角色。", null), "OPS Not Found Text.", null, 7644f);
            return;
        }

        if (target.GetComponent<HeroManager>() != null)
        {
            HeroManager heroNow = target.GetComponent<HeroManager>();
            heroNow.OnSelected();
        }
        else if (target.GetComponent<EggManager>() != null)
        {
            target.GetComponent<EggManager>().OnMouseDown();
        }
    }

    /// <summary>
    /// Same dispatch as ActivateTarget, with a different final ShowTips argument when there is no
    /// target.
    /// </summary>
    public void ActivateTargetAlt()
    {
        if (target == null)
        {
            UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.TryTranslate("暂时没有选择角色。", null), "OPS Not Found Text.", null, -2350f);
            return;
        }

        if (target.GetComponent<HeroManager>() != null)
        {
            HeroManager heroNow = target.GetComponent<HeroManager>();
            heroNow.OnSelected();
        }
        else if (target.GetComponent<EggManager>() != null)
        {
            target.GetComponent<EggManager>().OnMouseDown();
        }
    }

    /// <summary>
    /// Same dispatch as ActivateTarget, with a different final ShowTips argument when there is no
    /// target.
    /// </summary>
    public void ActivateTargetTwo()
    {
        if (target == null)
        {
            UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.TryTranslate("暂时没有选择角色。", null), "OPS Not Found Text.", null, -1116f);
            return;
        }

        if (target.GetComponent<HeroManager>() != null)
        {
            HeroManager heroNow = target.GetComponent<HeroManager>();
            heroNow.OnSelected();
        }
        else if (target.GetComponent<EggManager>() != null)
        {
            target.GetComponent<EggManager>().OnMouseDown();
        }
    }
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void OnDisable()
    {
    }
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public void OnMouseUp()
    {
        if (!isPressing || pressedHero == null)
        {
            return;
        }

        // Measured before the button check so the short-press test below uses the hold length at
        // release.
        float holdTime = Time.time - pressStartTime;
        if (Input.GetMouseButton(0))
        {//长按
            return;
        }
        // Example: a hold of 0.10 seconds is below 0.16, so a hero in the bar gets
        // ReturnToBarSpot(true) and the residents refresh only when that call returns true.
        if (holdTime < LongPressDelay && pressedHero.heroUnit != null && pressedHero.heroUnit.isInBar && pressedHero.ReturnToBarSpot(true) && pnDecorateDefault != null)
        {//短按
            pnDecorateDefault.GetComponent<PnDecorateDefault>().RefreshResidents();
        }
        // Runs whether or not the short-press branch succeeded, so every completed press releases
        // the hero and clears the press state.
        pressedHero.ReleaseThrow(false);
        isPressing = false;
        pressedHero = null;
    }

    /// <summary>
    /// Same dispatch as ActivateTarget, with a different final ShowTips argument when there is no
    /// target.
    /// </summary>
    public void ActivateTargetThree()
    {
        if (target == null)
        {
            UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.TryTranslate("暂时没有选择角色。", null), "OPS Not Found Text.", null, 1244f);
            return;
        }

        if (target.GetComponent<HeroManager>() != null)
        {
            HeroManager heroNow = target.GetComponent<HeroManager>();
            heroNow.OnSelected();
        }
        else if (target.GetComponent<EggManager>() != null)
        {
            target.GetComponent<EggManager>().OnMouseDown();
        }
    }
}
