/*
 * Shows a hover panel for a tomb and the hero stored in it. InitIdolDescrip stores the tomb,
 * checks its hero data, fills in the texts and gene icons, shows the panel and starts a short
 * close timer. Each LateUpdate calls UpdateMouseTomb again, so the panel's position and texts
 * follow the tomb, and then advances the interaction circle's fill. Update counts the timer down
 * and closes the panel about 0.1 seconds after the last ResetCloseTime or InitIdolDescrip call, so
 * a caller must keep calling one of them to keep it open. A tomb whose hero has an empty gene
 * table is closed, removed from TownMng's tomb list and destroyed.
 */
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;
using Newtonsoft.Json;
using UnityEngine.EventSystems;

public class PnTombInfo : MonoBehaviour
{
    //-------refrence------
    public GameObject child_bg;
    public GameObject heroName;
    public GameObject heroAge;
    public GameObject heroLevel;
    public GameObject heroAtk;
    /// <summary>
    /// The tomb being shown; ClosePanel sets it to null, and every refresh reads its heroUnit.
    /// </summary>
    public Tomb cur_tomb;
    public Transform gene_contentTrans;
    public GameObject gene_icon_prefab;
    public Sprite gene_a;
    public Sprite gene_b;
    public Sprite gene_c;
    public Sprite gene_d;
    public Sprite gene_e;
    public Sprite gene_f;
    public Sprite gene_xy;
    public Button btn_heroic_spirit;
    //------------value---------
    public GameObject interact_circle;
    /// <summary>
    /// Seconds since the circle fill started, capped at interact_time.
    /// </summary>
    float progess;
    bool isprogressRunning;
    /// <summary>
    /// Becomes true only when a fill finishes; ShowInteractProgress and HideInteractProgress both
    /// set it back to false.
    /// </summary>
    public bool mouseEnter_interactable;
    /// <summary>
    /// Seconds left before the panel closes itself; zero or less means no close is pending.
    /// </summary>
    float time4close;
    const float CloseTime = 0.1f;
    float interact_time = 0.2f;

    #region 这是优化新增代码
    public void init()
    {
    }
    #endregion

    void Update()
    {
        // The timer only counts while it is positive, so each reset leads to at most one
        // ClosePanel call.
        if (time4close > 0f)
        {
            time4close -= Time.deltaTime;
            if (time4close <= 0f)
            {
                ClosePanel();
            }
        }
    }

    void LateUpdate()
    {
        UpdateMouseTomb();
        InteractProgress();
    }

    public void ClosePanel()
    {
        this.gameObject.SetActive(false);
        // With cur_tomb null, UpdateMouseTomb returns early.
        cur_tomb = null;
        UIController.instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
        UIController.instance.ScreenGuidArrow.GetComponent<SceneGuidArrow>().RemoveTarget(this.gameObject);
    }

    //--------快乐分割------
    private bool CheckCurTombAndHeroUnit()
    {
        if (cur_tomb == null || cur_tomb.heroUnit == null)
        {
            return false;
        }

        // A non-empty gene table counts as valid hero data; anything else means the tomb's data no
        // longer matches.
        if (!string.IsNullOrEmpty(cur_tomb.heroUnit.geneTable))
        {
            return true;
        }

        // The tomb is copied first because ClosePanel sets cur_tomb to null, and the copy is still
        // needed to remove and destroy the tomb.
        Tomb tomb = cur_tomb;
        Debug.Log("坟墓对应的英雄数据和之前对不上了，刷新出里面封装的英雄" + tomb.name + "即可独立推出");
        ClosePanel();

        if (tomb != null)
        {
            TownMng.Instance.tombs.Remove(tomb.gameObject);
            GameObject.Destroy(tomb.gameObject);
        }

        return false;
    }

    public void UpdatePnPos()
    {
        // Maps the tomb's "PnTombInfoPos" child through the objects camera and the render texture,
        // then moves the panel 30 units lower.
        this.transform.position = CommonUtility.ComputeOffsetPosition(this.transform, cur_tomb.transform.Find("PnTombInfoPos"), MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform) + new Vector3(0, -30, 0);
    }

    /// <summary>
    /// 特色面板，根据坟墓里的数据显示面板
    /// </summary>
    /// <param name="tomb"></param>
    public void InitIdolDescrip(Tomb tomb)
    {
        // Set before the check, because CheckCurTombAndHeroUnit reads cur_tomb.
        this.cur_tomb = tomb;

        //1.被墓碑封装的神格英雄的数据不能为空，防止数据缺失时始终在每帧输出一些信息
        if (!CheckCurTombAndHeroUnit())
        {
            return;
        }

        UpdateMouseTomb();
        InitGene();

        this.gameObject.SetActive(true);    //激活面板
        ResetCloseTime();
    }

    public void ResetCloseTime()
    {
        time4close = CloseTime;
    }

    //---------------------------------------
    public void InteractProgress()
    {
        if (isprogressRunning)
        {
            progess += Time.deltaTime;
            // With interact_time 0.2, after 0.05 seconds progess is 0.05 and the fill is 0.25; it
            // reaches 1 after 0.2 seconds.
            interact_circle.transform.Find("ディスク変化中").GetComponent<Image>().fillAmount = progess / interact_time;
            if (progess >= interact_time)
            {
                // Capped so the fill ends at exactly 1, then the changing disc is swapped for the
                // dim one and the circle becomes interactable.
                progess = interact_time;
                DisEnableInteractCricle();
            }
        }
    }

    public void ShowInteractProgress()
    {
        interact_circle.SetActive(true);
        // Each call restarts the fill from zero.
        progess = 0;
        isprogressRunning = true;
        interact_circle.transform.Find("ディスク変化中").gameObject.SetActive(true);
        interact_circle.transform.Find("ディスク淡").gameObject.SetActive(false);
        mouseEnter_interactable = false;
    }

    public void HideInteractProgress()
    {
        interact_circle.SetActive(false);
        isprogressRunning = false;
        interact_circle.transform.Find("ディスク変化中").gameObject.SetActive(false);
        interact_circle.transform.Find("ディスク淡").gameObject.SetActive(true);
        mouseEnter_interactable = false;
    }

    public void DisEnableInteractCricle()
    {
        interact_circle.transform.Find("ディスク変化中").gameObject.SetActive(false);
        interact_circle.transform.Find("ディスク淡").gameObject.SetActive(true);
        mouseEnter_interactable = true;
    }

    public void UpdateMouseTomb()
    {
        if (cur_tomb == null)
        {
            return;
        }

        if (!CheckCurTombAndHeroUnit())
        {
            return;
        }

        UpdatePnPos();

        // Both background halves and the name use the hero's quality color.
        child_bg.transform.Find("Bg上").gameObject.GetComponent<Image>().color = ColorPalette.ColorForQuality(cur_tomb.heroUnit.quality);
        child_bg.transform.Find("Bg下").gameObject.GetComponent<Image>().color = ColorPalette.ColorForQuality(cur_tomb.heroUnit.quality);

        //2.姓名
        if (cur_tomb.heroUnit.custom_name == "Unknown")
        {
            // A custom name of "Unknown" falls back to the translated base hero name.
            heroName.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(cur_tomb.heroUnit.heroName, heroName);
        }
        else
        {
            heroName.GetComponent<TextMeshProUGUI>().text = cur_tomb.heroUnit.custom_name;
        }

        heroName.GetComponent<TextMeshProUGUI>().color = ColorPalette.ColorForQuality(cur_tomb.heroUnit.quality);

        #region 年龄
        //3.定义了当前存储样式
        if (cur_tomb.heroUnit.age >= 999)
        {
            // An age of 999 or more is shown as "???".
            heroAge.GetComponent<TextMeshProUGUI>().text = "???";
        }
        else
        {
            // Language 0 writes the number and then "Year" (age 25 gives 25 plus the translated
            // "Year"); other languages put the translated "Age" in front.
            if (UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.language == 0)
            {
                heroAge.GetComponent<TextMeshProUGUI>().text = cur_tomb.heroUnit.age + "" +
                    MainController.Instance.i18N_Controller.Translate("Year", null);
            }
            else
            {
                heroAge.GetComponent<TextMeshProUGUI>().text =
                    MainController.Instance.i18N_Controller.Translate("Age", null) + "" +
                    cur_tomb.heroUnit.age +
                    "" + MainController.Instance.i18N_Controller.Translate("Year", null);
            }
        }
        #endregion

        #region 级数
        //3.级数
        heroLevel.GetComponent<TextMeshProUGUI>().text = (cur_tomb.heroUnit.level).ToString();
        #endregion

        //4.攻击力
        heroAtk.GetComponent<TextMeshProUGUI>().text = Mathf.Round(cur_tomb.heroUnit.Attack).ToString();
    }


    #region 根据个人数据更改状态    加载gene新增代码
    public void InitGene()
    {
        //先清空gene
        foreach (Transform item in gene_contentTrans)
        {
            // Every old icon is destroyed first, so repeated calls do not add more icons.
            GameObject.Destroy(item.gameObject);
        }

        // The check runs after the clearing, so a stale tomb leaves no icons behind.
        if (!CheckCurTombAndHeroUnit())
        {
            return;
        }

        //gene的类型
        string curGeneLine = cur_tomb.heroUnit.geneTable;

        foreach (char item in curGeneLine)
        {
            Sprite _geneSprite = null;
            // Matching ignores case, 'x' and 'y' share one sprite, and any other character adds no
            // icon; "AbX" gives the a, b and xy icons.
            switch (char.ToLowerInvariant(item))
            {
                case 'a':
                    _geneSprite = gene_a;
                    break;
                case 'b':
                    _geneSprite = gene_b;
                    break;
                case 'c':
                    _geneSprite = gene_c;
                    break;
                case 'd':
                    _geneSprite = gene_d;
                    break;
                case 'e':
                    _geneSprite = gene_e;
                    break;
                case 'f':
                    _geneSprite = gene_f;
                    break;
                case 'x':
                    _geneSprite = gene_xy;
                    break;
                case 'y':
                    _geneSprite = gene_xy;
                    break;
            }

            //再添加
            if (_geneSprite != null)
            {
                // One icon is added for each recognized character, in string order.
                var curGene = GameObject.Instantiate(gene_icon_prefab, gene_contentTrans);
                curGene.GetComponent<Image>().sprite = _geneSprite;
            }
        }
    }
    #endregion

}
