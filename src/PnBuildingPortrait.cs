/*
 * Runs a floating UI panel that tracks a building on screen and shows one portrait slot for each
 * unit of the building's capacity. ShowForBuilding binds the building, makes the panel visible and
 * can start a timed hide. LateUpdate keeps the panel on the building and, every third frame,
 * rebuilds the slots when capacity or the resident count changes. GrabHero and Update form a
 * press-and-release pair: GrabHero lifts a hero from a slot, and releasing the left mouse button
 * drops it. Visibility is set through a CanvasGroup, so the object stays active and its update
 * loops keep running while the panel is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PnBuildingPortrait : MonoBehaviour
{
    /// <summary>
    /// Slot objects built by RebuildResidentFrames, in the same order as the building unit's
    /// residents list.
    /// </summary>
    public List<GameObject> residents_frame = new List<GameObject>();

    public bool isOpen;

    public GameObject Resident_prefab;

    public GameObject Resident_Content;

    /// <summary>
    /// Set by GrabHero and cleared by ReleasePressedHero; together with the next field it marks a
    /// hero being dragged from this panel.
    /// </summary>
    private bool hasPressedHeroForDrag;

    private HeroManager pressedHeroForDrag;

    /// <summary>
    /// Handle to the pending ScheduleHide coroutine, so a newer show or restart can stop the old
    /// timer.
    /// </summary>
    private Coroutine showPanelRoutine;

    public GameObject building;

    public GameObject Resident_ScrollVeiw;

    /// <summary>
    /// Capacity read at the last rebuild, which sets how many slots were created.
    /// </summary>
    private int residentsNumTemp;

    public bool mouseEnter;

    private CanvasGroup canvasGroup;

    /// <summary>
    /// Last position applied by RepositionToBuilding, used to skip moves smaller than half a unit.
    /// </summary>
    private Vector3 lastPosTemp;

    private const float MoveDelta = 0.5f;

    private int refreshCounter;

    private const int RefreshInterval = 3;

    public void ClosePanel()
    {
        if (showPanelRoutine != null)
        {
            StopCoroutine(showPanelRoutine);
            showPanelRoutine = null;
        }

        SetPanelVisible(isVisible: false);
    }

    private void Update()
    {
        if (hasPressedHeroForDrag && pressedHeroForDrag != null && Input.GetMouseButtonUp(0))
        {
            ReleasePressedHero();
        }
    }

    /// <summary>
    /// The parameter shadows the field. The field is set only when nothing is bound yet, so a panel
    /// that already follows a building keeps that building.
    /// </summary>
    public void ShowForBuilding(BuildingController building, float showDelay = 0f)
    {
        if (building == null)
        {
            Debug.LogError(Strings.StringTable.uzs());
            return;
        }

        if (this.building == null)
        {
            BindBuilding(building);
        }

        if (!base.gameObject.activeSelf)
        {
            base.gameObject.SetActive(value: true);
        }

        SetPanelVisible(isVisible: true);

        // Slots are rebuilt only when no hide timer is pending and the filled slots no longer
        // match the residents count.
        if (showPanelRoutine == null && !AllResidentsAssigned())
        {
            RebuildResidentFrames();
        }

        if (showPanelRoutine != null)
        {
            StopCoroutine(showPanelRoutine);
        }

        // The alpha check passes here because the panel was just made visible. With showDelay 2
        // and a building that is not always shown, the panel hides 2 seconds later.
        if (!building.isPortraitAlways && showDelay > 0f && canvasGroup != null && canvasGroup.alpha > 0f)
        {
            if (base.gameObject.activeInHierarchy)
            {
                showPanelRoutine = StartCoroutine(ScheduleHide(showDelay));
            }
            else
            {
                SetPanelVisible(isVisible: false);
                showPanelRoutine = null;
            }
        }

        // A delay of exactly 0.1f hides the panel at once and clears the timer handle.
        if (!building.isPortraitAlways && showDelay == 0.1f)
        {
            SetPanelVisible(isVisible: false);
            showPanelRoutine = null;
        }
    }

    public void LateUpdate()
    {
        if (building != null)
        {
            RepositionToBuilding();
        }
        else if (building == null && canvasGroup != null && canvasGroup.alpha > 0f)
        {
            UIController.Instance.ClosePortraitRb(this);
            return;
        }
        else if (building == null)
        {
            return;
        }

        refreshCounter++;

        // With RefreshInterval 3, the checks below run on every third LateUpdate.
        if (refreshCounter >= RefreshInterval)
        {
            refreshCounter = 0;
            if (building.GetComponent<BuildingController>().buildingUnit.CurrentCapacity != residents_frame.Count)
            {
                RebuildResidentFrames();
            }

            int existingCount = 0;
            foreach (GameObject slot in residents_frame)
            {
                if (slot.GetComponent<BtnPortrait>().target != null)
                {
                    existingCount++;
                }
            }

            // For example, with 4 slots, 2 filled and 3 residents, the counts differ and the slots
            // are rebuilt.
            if (existingCount != building.GetComponent<BuildingController>().buildingUnit.residents.Count)
            {
                RebuildResidentFrames();
            }
        }
    }

    private IEnumerator ScheduleHide(float delay)
    {
        yield return new WaitForSeconds(delay);
        SetPanelVisible(isVisible: false);
        showPanelRoutine = null;
    }

    /// <summary>
    /// Counts the slots that have a target and compares that count with the residents count. It
    /// reads the bound building, so a building must be bound first.
    /// </summary>
    public bool AllResidentsAssigned()
    {
        int existingCount = 0;
        foreach (GameObject slot in residents_frame)
        {
            if (slot.GetComponent<BtnPortrait>().target != null)
            {
                existingCount++;
            }
        }

        if (existingCount != building.GetComponent<BuildingController>().buildingUnit.residents.Count)
        {
            return false;
        }

        return true;
    }

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = base.gameObject.AddComponent<CanvasGroup>();
        }

        SetPanelVisible(isVisible: false);
    }

    private void ReleasePressedHero()
    {
        if (!hasPressedHeroForDrag || pressedHeroForDrag == null)
        {
            return;
        }

        // The hero is dropped only if the player controller still holds this same hero as its
        // mouse-down or grabbed object. In every case the drag state is cleared.
        PlayerController playerController = MainController.Instance.playerController;
        if (playerController != null &&
            (playerController.mouseDownHero == pressedHeroForDrag.gameObject || playerController.GrabGobj == pressedHeroForDrag.gameObject))
        {
            playerController.FloatToGround();
        }

        hasPressedHeroForDrag = false;
        pressedHeroForDrag = null;
    }

    public void RepositionToBuilding()
    {
        if (building == null)
        {
            return;
        }

        // Places the panel at a named child anchor of the building, projected through the objects
        // camera and the render texture.
        Vector3 screenPos = CommonUtility.ComputeOffsetPosition(base.transform, building.transform.Find(Strings.StringTable.rj()), MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);
        // Moves under 0.5 units are ignored. The scroll view moves only together with the panel,
        // to its own anchor.
        if (Vector3.Distance(screenPos, lastPosTemp) > 0.5f)
        {
            base.transform.position = screenPos;
            Resident_ScrollVeiw.transform.position = CommonUtility.ComputeOffsetPosition(Resident_ScrollVeiw.transform, building.transform.Find(Strings.StringTable.uzt()), MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);
            lastPosTemp = screenPos;
        }
    }

    public void BindBuilding(BuildingController building)
    {
        this.building = building.gameObject;
    }

    private void SetPanelVisible(bool isVisible)
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = base.gameObject.AddComponent<CanvasGroup>();
            }
        }

        canvasGroup.alpha = isVisible ? 1f : 0f;
        canvasGroup.interactable = isVisible;
        canvasGroup.blocksRaycasts = isVisible;
    }

    public void RestartHideTimer(float hideDelay = 2f)
    {
        if (showPanelRoutine != null)
        {
            StopCoroutine(showPanelRoutine);
        }

        // Buildings marked as always shown never get a hide timer.
        if (building != null && !building.GetComponent<BuildingController>().isPortraitAlways)
        {
            // StartCoroutine fails on an inactive object, so an inactive panel is hidden right
            // away.
            if (base.gameObject.activeInHierarchy)
            {
                showPanelRoutine = StartCoroutine(ScheduleHide(hideDelay));
            }
            else
            {
                SetPanelVisible(isVisible: false);
                showPanelRoutine = null;
            }
        }
    }

    public void RebuildResidentFrames()
    {
        if (building == null)
        {
            return;
        }

        RepositionToBuilding();

        foreach (GameObject item in residents_frame)
        {
            // Old slots are destroyed and the list is cleared, so the list never holds references
            // to removed slots.
            Object.Destroy(item);
        }

        residents_frame.Clear();
        residentsNumTemp = building.GetComponent<BuildingController>().buildingUnit.CurrentCapacity;

        if (residents_frame.Count < residentsNumTemp)
        {
            // With capacity 3 and residents "a" and "b", the slots show a, b and an empty
            // portrait. A capacity of zero creates no slots.
            for (int i = 0; i < residentsNumTemp; i++)
            {
                GameObject newSlot = Object.Instantiate(Resident_prefab, Resident_Content.transform);
                BtnPortrait portrait = newSlot.GetComponent<BtnPortrait>();
                portrait.pnBuildingPortrait = base.gameObject;
                residents_frame.Add(newSlot);

                List<string> residents = building.GetComponent<BuildingController>().buildingUnit.residents;
                string heroUnit = null;
                if (i < residents.Count && residents[i] != null)
                {
                    heroUnit = residents[i];
                }

                portrait.SetPortrait(heroUnit, true);
            }
        }

        for (int i = 0; i < residentsNumTemp; i++)
        {
            residents_frame[i].SetActive(value: true);
        }
    }

    public void GrabHero(HeroManager heroManager)
    {
        if (heroManager == null)
        {
            return;
        }

        if (heroManager.heroUnit != null && heroManager.heroUnit.isInHouse)
        {
            return;
        }

        PlayerController playerController = MainController.Instance.playerController;
        if (playerController == null)
        {
            return;
        }

        // The drag state is set before the hero is floated, so the next left-button release in
        // Update calls ReleasePressedHero. Null heroes and heroes in a house are ignored before
        // this point.
        hasPressedHeroForDrag = true;
        pressedHeroForDrag = heroManager;
        heroManager.OnSelected();
        heroManager.BeginMouseHold(true);
        playerController.FloatHero(heroManager);
    }
}
