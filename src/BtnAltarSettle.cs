/*
 * Click shows the altar result panel, and pointer enter and exit show and hide the visit info
 * panel, all through UIController.instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnAltarSettle : MonoBehaviour
{
    public void OnClick()
    {
        UIController.instance.pnAltar.GetComponent<PnAltarDefault>().ShowPnResult();
        // Resets the hover flag on InfoMouseEvent after the click.
        GetComponent<InfoMouseEvent>().IsPointerInside = false;
    }


    /// <summary>
    /// Registers all three handlers; a missing Button or InfoMouseEvent makes this throw on load.
    /// </summary>
    void Awake()
    {
        this.GetComponent<Button>().onClick.AddListener(OnClick);
        this.GetComponent<InfoMouseEvent>().OnEnterChanged += OnMouseEnter;
        this.GetComponent<InfoMouseEvent>().OnExitChanged += OnMouseExit;
    }

    public void OnMouseExit()
    {
        UIController.instance.pnAltarVisitInfo.GetComponent<PnAltarVisitInfo>().ClosePanel();
    }

    public void OnMouseEnter()
    {
        UIController.instance.pnAltarVisitInfo.GetComponent<PnAltarVisitInfo>().SetPanel();
    }
}
