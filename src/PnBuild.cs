/*
 * Drives a world-space build progress panel that follows one BuildingController, showing a slider
 * for the fraction of build time elapsed and a minutes-and-seconds countdown. SetBuilding binds a
 * building and shows the panel, LateUpdate and several refresh wrappers all funnel into
 * RefreshView, and the hide methods detach or hide it. RefreshView caches the last slider value,
 * last text and last position so UI components are only written when the change is large enough.
 */
using OPS.Obfuscator.Attribute;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
public class PnBuild : MonoBehaviour
{
    /// <summary>
    /// Cached countdown text; a new string is written to the label only when it differs from this.
    /// </summary>
    private string lastTimeText = Strings.StringTable.GetString114();

    /// <summary>
    /// Starts at -1 so the first RefreshView always differs by more than 0.01 and writes the
    /// slider.
    /// </summary>
    private float lastProgress = -1f;

    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject Slider;

    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject Text;

    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Button btn_debug_finish;

    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public BuildingController buildingController;

    /// <summary>
    /// Accumulates Time.deltaTime across RefreshView calls; every call adds the frame's delta, so
    /// several calls in one frame advance it several times.
    /// </summary>
    private float refreshTimer;

    private const float RefreshInterval = 0.1f;

    private Vector3 lastPosition;

    /// <summary>
    /// Minimum distance, in world units, the computed position must move before the panel's
    /// transform is updated.
    /// </summary>
    private const float MoveThreshold = 0.5f;

    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public void LateUpdate()
    {
        RefreshView();
    }

    public void RefreshProgress()
    {
        RefreshView();
    }

    [NotObfuscatedCauseAttribute("Because the method might be a gui method.")]
    public void init()
    {
        // Each call adds another listener, as do RegisterDebugFinish and WireDebugFinish; with
        // several registrations one click runs DebugFinishBuild once per registration, each
        // setting the same value.
        btn_debug_finish.onClick.AddListener(delegate { DebugFinishBuild(); });
    }

    public void RefreshStatus()
    {
        RefreshView();
    }

    public void RefreshStatusNow()
    {
        RefreshView();
    }

    public void DebugFinishBuild()
    {
        // Leaves 0.1 of build time remaining, so progress becomes close to 1 and the countdown
        // shows almost nothing left.
        buildingController.buildingUnit.build_time = RefreshInterval;
    }

    public void RegisterDebugFinish()
    {
        btn_debug_finish.onClick.AddListener(delegate { DebugFinishBuild(); });
    }

    public void HideIfBuilding(BuildingController bController = null)
    {
        // A matching building hides the panel and clears the reference; a different non-null
        // building leaves the panel untouched.
        if ((bController != null) && (bController == buildingController))
        {
            base.gameObject.SetActive(false);
            buildingController = null;
        }

        // With no argument the panel is hidden but keeps its building, so reactivating it resumes
        // tracking the same one.
        if (bController == null)
        {
            base.gameObject.SetActive(false);
        }
    }

    public void RefreshView()
    {
        // The debug button's visibility is updated on every call, even when no building is bound.
        if (MainController.Instance.isDebugMode && MainController.Instance.isOpenDebugMode)
        {
            btn_debug_finish.gameObject.SetActive(true);
        }
        else
        {
            btn_debug_finish.gameObject.SetActive(false);
        }

        if (buildingController == null)
        {
            return;
        }

        // Fraction elapsed, treating build_time as time remaining: 30 remaining of a computed 120
        // gives 1 - 0.25 = 0.75.
        float num = 1f - buildingController.buildingUnit.build_time / buildingController.ComputeBuildTime();
        // Skips slider writes for changes of 1% or less, e.g. 0.750 to 0.758.
        if (Mathf.Abs(num - lastProgress) > 0.01f)
        {
            Slider.GetComponent<Slider>().value = num;
            lastProgress = num;
        }

        refreshTimer += Time.deltaTime;
        // Limits countdown formatting to about ten times per second rather than every frame.
        if (refreshTimer >= RefreshInterval)
        {
            refreshTimer = 0f;
            string text = CommonUtility.FormatMinutesSeconds(buildingController.buildingUnit.build_time);
            if (text != lastTimeText)
            {
                Text.GetComponent<TextMeshProUGUI>().text = text;
                lastTimeText = text;
            }
        }

        FollowMarkerCenter();
    }

    public void WireDebugFinish()
    {
        btn_debug_finish.onClick.AddListener(delegate { DebugFinishBuild(); });
    }

    [NotObfuscatedCauseAttribute("Because the method might be a gui method.")]
    [NotObfuscatedCauseAttribute("Because the method might be a method called through reflection.")]
    public void ClosePanel(BuildingController bController = null)
    {
        if ((bController != null) && (bController == buildingController))
        {
            base.gameObject.SetActive(false);
            buildingController = null;
        }

        if (bController == null)
        {
            base.gameObject.SetActive(false);
        }
    }

    public void HideIfMatches(BuildingController bController = null)
    {
        if ((bController != null) && (bController == buildingController))
        {
            base.gameObject.SetActive(false);
            buildingController = null;
        }

        if (bController == null)
        {
            base.gameObject.SetActive(false);
        }
    }

    public void FollowMarkerCenter()
    {
        // Needs a bound buildingController; RefreshView only reaches this after its null check.
        // The offset is computed from the building's named child transform through the objects
        // camera and render texture.
        Vector3 vector = CommonUtility.ComputeOffsetPosition(base.transform, buildingController.transform.Find(Strings.StringTable.rj()), MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);
        if (Vector3.Distance(vector, this.lastPosition) > MoveThreshold)
        {
            base.transform.position = vector;
            this.lastPosition = vector;
        }
    }

    public void HideOnBuildingChange(BuildingController bController = null)
    {
        if ((bController != null) && (bController == buildingController))
        {
            base.gameObject.SetActive(false);
            buildingController = null;
        }

        if (bController == null)
        {
            base.gameObject.SetActive(false);
        }
    }

    public void RefreshTick()
    {
        RefreshView();
    }

    public void SetBuilding(BuildingController a)
    {
        buildingController = a;
        // Writes slider and text directly without updating lastProgress or lastTimeText, so the
        // next RefreshView compares against the previous building's cached values.
        Slider.GetComponent<Slider>().value = 1f - a.buildingUnit.build_time / a.ComputeBuildTime();
        Text.GetComponent<TextMeshProUGUI>().text = CommonUtility.FormatMinutesSeconds(a.buildingUnit.build_time);
        // Activating the panel lets Unity start calling LateUpdate, which keeps it refreshed from
        // then on.
        base.gameObject.SetActive(value: true);
    }
}
