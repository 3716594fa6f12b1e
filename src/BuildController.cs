/*
 * Runs one placement session at a time. EnterBuildingEditMode stores the object and its ghost,
 * marks whether this is a move or a new object, and switches input to build mode; FollowMouse then
 * slides the ghost each frame. OnBuildClick or CancelBuild ends the session, and both go through
 * ExitBuildingEditMode, which drops the ghost and returns input to scene mode. Every handler
 * checks isEditing and currentBuilding first. BuildDecorate and RecycleDecorate work outside a
 * session, restoring saved decorations and removing placed ones.
 */
using UnityEngine;

/// <summary>
/// 建造模式：放置新建筑/装饰，或移动已放置的装饰。
/// The object being placed (a building, decoration or the altar: an IBuildingPlacer) follows the mouse with its
/// ghost (the preview, whose ColliderBuildBoxEvent tells whether the spot is taken); a left click places it there,
/// a right click or Esc cancels.
/// </summary>
public class BuildController : MonoBehaviour
{
    /// <summary>
    /// Set by the latest Awake; BuildMoveScene reaches the controller through it after a null
    /// check.
    /// </summary>
    public static BuildController Instance { get; private set; }

    /// <summary>the object being placed or moved</summary>
    public GameObject currentBuilding;
    /// <summary>the ghost that shows the footprint</summary>
    public GameObject previewObject;
    /// <summary>
    /// True when a placed object is being moved: a click only repositions it and a cancel puts it
    /// back; false for a new object, which a cancel destroys.
    /// </summary>
    public bool isReplace;
    public bool isEditing;

    /// <summary>
    /// Read only when a move is cancelled.
    /// </summary>
    private Vector3 startPosition;
    /// <summary>
    /// The click, right-button and Esc callbacks are added once and kept across sessions; outside a
    /// session the handlers do nothing because isEditing is false.
    /// </summary>
    private bool listenersAdded;

    void Awake()
    {
        Instance = this;
    }

    public void BuildObject(GameObject building, GameObject preview, bool replace) => EnterBuildingEditMode(building, preview, replace);

    public void EnterBuildingEditMode(GameObject building, GameObject preview, bool replace)
    {
        // Starting a new session ends the running one first, so an unplaced new object is
        // destroyed and a moved one goes back.
        if (isEditing)
        {
            CancelBuild();
        }
        currentBuilding = building;
        previewObject = preview;
        isReplace = replace;
        isEditing = true;
        startPosition = building.transform.position;

        // the ghost only shows where the object goes: its own game scripts stay off
        if (preview != null)
        {
            foreach (MonoBehaviour script in preview.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (script is IBuildingPlacer)
                {
                    script.enabled = false;
                }
            }
        }

        IBuildingPlacer placer = building.GetComponent<IBuildingPlacer>();
        // Half transparent during the session; a placement or a cancelled move restores full
        // alpha.
        placer.SetAlpha(0.5f);

        PlayerInputHandler input = MainController.Instance.playerInputHandler;
        if (!listenersAdded)
        {
            input.AddOnLeftMouseBuildClick(OnBuildClick);
            input.AddOnRightMouseBuildDown(OnBuildCancel);
            input.AddOnKeyEscPress(OnEscPress);
            listenersAdded = true;
        }
        input.SetInputMode(GameplayMode.BuildMode);
        UIController.Instance.HideAllPanels();
    }

    /// <summary>
    /// 跟随鼠标（建造模式每帧，由 BuildMoveScene 调用）
    /// </summary>
    public void FollowMouse()
    {
        if (!isEditing || currentBuilding == null)
        {
            return;
        }
        // the ghost stands on the ground where its prefab puts it; the object goes where the ghost is
        float x = CommonUtility.GetMouseWorldPos(currentBuilding.transform).x;
        // Example: with the ghost at y 2 and the mouse at world x 14, the ghost goes to (14, 2, z)
        // and the object is set to that same point.
        Transform ground = previewObject != null ? previewObject.transform : currentBuilding.transform;
        ground.position = new Vector3(x, ground.position.y, ground.position.z);
        currentBuilding.GetComponent<IBuildingPlacer>().SetPreviewPosition(ground.position);
    }

    public bool IsSpotTaken()
    {
        // Without a ghost, or a ghost without a ColliderBuildBoxEvent, the spot counts as free.
        if (previewObject == null)
        {
            return false;
        }
        ColliderBuildBoxEvent box = previewObject.GetComponentInChildren<ColliderBuildBoxEvent>();
        return box != null && box.IsOccupied;
    }

    private void OnBuildClick(Vector3 mousePosition)
    {
        if (!isEditing || currentBuilding == null)
        {
            return;
        }
        // Brings the position up to the click before the check and the placement.
        FollowMouse();
        if (IsSpotTaken())
        {
            Debug.Log("BuildController: the spot is taken");
            // The session stays open, so the player can try another spot.
            return;
        }

        // Kept in locals because ExitBuildingEditMode clears currentBuilding before the decoration
        // bars are refreshed.
        GameObject building = currentBuilding;
        IBuildingPlacer placer = building.GetComponent<IBuildingPlacer>();
        Vector3 pos = building.transform.position;
        if (isReplace)
        {
            placer.SetPreviewPosition(pos);
            DecorateController decorate = building.GetComponent<DecorateController>();
            if (decorate != null)
            {
                // A moved decoration rebuilds its state at the new spot; a new object goes through
                // PlaceBuilding instead.
                decorate.RebuildState();
            }
        }
        else
        {
            placer.PlaceBuilding(pos);
        }
        placer.SetAlpha(1f);
        ExitBuildingEditMode();
        if (placer.GetBuildType() == BuildType.Decorate)
        {
            RefreshDecorateBars();
        }
    }

    private void OnBuildCancel(Vector3 mousePosition)
    {
        CancelBuild();
    }

    private void OnEscPress(KeyCode key)
    {
        CancelBuild();
    }

    /// <summary>
    /// 取消建造：移动的放回原处，新建的删除
    /// </summary>
    public void CancelBuild()
    {
        if (!isEditing)
        {
            return;
        }
        GameObject building = currentBuilding;
        if (building != null)
        {
            IBuildingPlacer placer = building.GetComponent<IBuildingPlacer>();
            if (isReplace)
            {
                placer.SetPreviewPosition(startPosition);
                placer.SetAlpha(1f);
            }
            else
            {
                // A new object is taken out of TownMng's building list and registry before it is
                // destroyed.
                TownMng.Instance.buildings.Remove(building);
                TownMng.Instance.UnregisterUnit2(building);
                Destroy(building);
            }
        }
        ExitBuildingEditMode();
    }

    private void ExitBuildingEditMode()
    {
        if (previewObject != null)
        {
            Destroy(previewObject);
        }
        previewObject = null;
        currentBuilding = null;
        isEditing = false;
        MainController.Instance.playerInputHandler.SetInputMode(GameplayMode.SceneMode);
    }

    /// <summary>
    /// 读档时把已建造的装饰放回场景
    /// </summary>
    public GameObject BuildDecorate(DecorateData data)
    {
        // Instantiates the blueprint prefab named by the BuildDataTable row for data.id under the
        // scene's "decorate" child, then applies the saved position and data.
        GameObject go = Instantiate(Resources.Load<GameObject>(BuildDataTable.Find(data.id.ToString()).GetBlueprintPrefabPath()), MainController.Instance.GameScene.transform.Find("decorate"));
        go.transform.position = data.build_pos;
        go.GetComponent<DecorateController>().LoadData(data, true);
        TownMng.Instance.decorates.Add(go);
        TownMng.Instance.RegisterObject(go);
        return go;
    }

    /// <summary>
    /// 拆除装饰（装饰列表的回收按钮）
    /// </summary>
    public void RecycleDecorate(string decorateId)
    {
        // An unknown id does nothing.
        GameObject go = TownMng.Instance.FindDecorate(decorateId);
        if (go == null)
        {
            return;
        }
        DecorateController decorate = go.GetComponent<DecorateController>();
        decorate.RecycleBuilding();
        // The saved data is marked unbuilt, and the object is destroyed only while TownMng still
        // lists it as a decoration; the bars refresh either way.
        decorate.data.is_build = false;
        if (TownMng.Instance.decorates.Contains(go))
        {
            decorate.DestroySelf();
        }
        RefreshDecorateBars();
    }

    private void RefreshDecorateBars()
    {
        UIController.Instance.pnDecorate.GetComponent<PnDecorate>().RefreshBars();
    }
}
