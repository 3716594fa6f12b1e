/*
 * Lets a UI button hatch the egg on a target object and show hatch details while the pointer
 * hovers over it. Awake connects the Button click and the InfoMouseEvent enter/exit events to the
 * three handlers. A click closes both egg panels, then calls Hatch on the target's EggManager.
 * Entering opens the hatch panel for that egg, and exiting closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnEggHatch : MonoBehaviour
{
    /// <summary>
    /// Needs an EggManager component. If it is null or lacks one, click and hover only log a
    /// warning.
    /// </summary>
    public GameObject target;
    void Awake()
    {
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(OnClick);
        }
        else
        {
            Debug.LogError(Strings.StringTable.ubw());
        }

        // Without this component, hovering never opens the panel, but clicking still works.
        InfoMouseEvent mouseEvent = GetComponent<InfoMouseEvent>();
        if (mouseEvent != null)
        {
            mouseEvent.OnEnterChanged += OnMouseEnter;
            mouseEvent.OnExitChanged += OnMouseExit;
        }
        else
        {
            Debug.LogError(Strings.StringTable.ubx());
        }
    }


    public void OnClick()
    {
        // Both panels are closed before the target is checked, so a click closes them even when
        // nothing hatches.
        UIController.Instance.pnEggInfo.GetComponent<PnEggInfo>().ClosePanel();
        UIController.Instance.pnEggHatchInfo.GetComponent<PnEggHatchInfo>().ClosePanel();

        if (target == null)
        {
            Debug.LogWarning(Strings.StringTable.ubm());
            return;
        }

        EggManager egg = target.GetComponent<EggManager>();
        if (egg == null)
        {
            Debug.LogWarning(Strings.StringTable.ubn()
                       + target.name
                       + Strings.StringTable.ubo());
            return;
        }

        egg.Hatch();

    }


    public void OnMouseEnter()
    {    	
    	if (target == null)
        {
            Debug.LogWarning(Strings.StringTable.ubp());
            return;
        }

        EggManager egg = target.GetComponent<EggManager>();
        if (egg == null)
        {
            Debug.LogWarning(Strings.StringTable.ubq()
                       + target.name
                       + Strings.StringTable.ubo());
            return;
        }

        UIController.Instance.pnEggHatchInfo.GetComponent<PnEggHatchInfo>().ShowPanel(egg);
    }


    public void OnMouseExit()
    {
    	// Has no target check, so leaving the button always closes the hatch panel.
    	UIController.Instance.pnEggHatchInfo.GetComponent<PnEggHatchInfo>().ClosePanel();
    }
}
