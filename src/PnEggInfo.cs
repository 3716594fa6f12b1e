/*
 * Egg detail panel. ShowPanel hides every other panel and binds the egg and its hatch button.
 * Update then redraws genes, parents and hatch progress each frame, and closes the panel once the
 * egg reference turns null.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 蛋的信息面板（点击蛋或其头像）：父母基因、品质、孵化进度，以及孵化按钮（BtnEggHatch）
/// </summary>
public class PnEggInfo : MonoBehaviour
{
    public EggManager egg;
    public TextMeshProUGUI t_gene;
    public TextMeshProUGUI t_parents;
    public TextMeshProUGUI t_hatch;
    public BtnEggHatch btn_hatch;

    public void ShowPanel(EggManager eggManager)
    {
        // All other panels are hidden first, so this panel is the only one open.
        UIController.Instance.HideAllPanels();
        egg = eggManager;
        btn_hatch.target = eggManager.gameObject;
        gameObject.SetActive(true);
        RefreshData();
    }

    void Update()
    {
        if (egg == null)
        {
            ClosePanel();
            return;
        }
        RefreshData();
    }

    public void RefreshData()
    {
        EggUnit unit = egg.eggUnit;
        t_gene.text = unit.egg_gene;
        t_parents.text = unit.parent1_gene + " (" + unit.parent1_quality + ") + " + unit.parent2_gene + " (" + unit.parent2_quality + ")";
        // Progress is floored: 45 s into a 60 s hatch shows "75%", and a finished egg shows
        // "100%".
        t_hatch.text = unit.isHatchFinished ? "100%" : Mathf.FloorToInt(100f * unit.hatch_time / egg.hatchDuration) + "%";
        // The hatch button is visible only once hatching has finished.
        btn_hatch.gameObject.SetActive(unit.isHatchFinished);
    }

    public void ClosePanel()
    {
        egg = null;
        gameObject.SetActive(false);
    }
}
