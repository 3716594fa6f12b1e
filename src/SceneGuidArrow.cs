/*
 * Shows a left or right arrow while any tracked target lies horizontally outside the visible area.
 * Start caches the settings panel and the canvas, render texture, camera and button transforms,
 * then registers with UpdateManager. Each OnUpdate recomputes both arrows from the current
 * targets. OnDestroy detaches from UpdateManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SceneGuidArrow : MonoBehaviour, IUpdatable
{
    public GameObject leftArrow;
    public GameObject rightArrow;

    public List<GameObject> targets;


    PnSetting pnSetting;
    Transform CanvasTra;
    Transform RenderTextureTra;
    Transform ObjCameraTra;
    Transform BottonTra;

    private void Start()
    {
        pnSetting = UIController.Instance.pnSetting.GetComponent<PnSetting>();
        CanvasTra = MainController.Instance.canvas.transform;
        RenderTextureTra = MainController.Instance.RenderTexture.transform;
        ObjCameraTra = MainController.Instance.ObjectsCamera.transform;
        BottonTra = CanvasTra.Find(SceneRef.TouchController.NormalController);

        if (UpdateManager.Instance != null)
            UpdateManager.Instance.AddUpdatable(this);
    }

    private void OnDestroy()
    {
        if (UpdateManager.Instance != null)
            UpdateManager.Instance.DetachUpdatable(this);
    }

    public void OnUpdate()
    {
        UpdateArrowsDefault();
    }


    /// <summary>
    /// The top and bottom flags are ORed across all targets, so a single target outside the area is
    /// enough to show an arrow. Top drives the left arrow and bottom drives the right arrow.
    /// </summary>
    public void UpdateArrowsDefault()
    {
        if (targets.Count == 0)
        {
            HideLeftArrow();
            HideRightArrow();
            return;
        }

        // This retries the lookup made in Start. If the panel is still missing, the method returns
        // and leaves both arrows as they were.
        if (pnSetting == null)
        {
            pnSetting = UIController.Instance.pnSetting.GetComponent<PnSetting>();
            if (pnSetting == null)
                return;
        }


        bool top = false;//框外往上
        bool bottom = false;//框外往下

        //如果是迷你框，判断算写特殊效果
        bool isMini = pnSetting.settingData.isMiniScreen;
        Vector3 pos03 = Vector3.zero;
        float miniSceenHVFix = 0;//迷你框下的获取上下的值得浮动范围
        if (isMini)
        {
            pos03 = pnSetting.GetUISlidePos();
            // The allowed range is the slide position plus or minus half the mini width. For
            // example, with a width of 400 and a slide x of 100, the range is -100 to 300, so a
            // posX of 350 sets bottom.
            miniSceenHVFix = pnSetting.settingData.MiniScreenWidth / 2;
        }


        float posX = 0;
        foreach (GameObject go in targets)
        {
            // Items are placed through the objects camera and render texture, so their x is
            // remapped into this object's space. Other targets use their world x directly.
            if (go.GetComponent<ItemManager>() != null)
                posX = CommonUtility.ComputeOffsetPosition(transform, go.transform, ObjCameraTra, RenderTextureTra).x;
            else
                posX = go.transform.position.x;

            if (isMini)
            {
                //按横向来判断
                if (Math.Abs(posX - pos03.x) > miniSceenHVFix)
                {
                    if (posX > pos03.x)
                        bottom = true;
                    else
                        top = true;
                }
            }
            else
            {
                float headOffset = BottonTra != null ? BottonTra.position.x : 0; //头部UI需要留空
                float CanvasCameraPosX = MainController.Instance.resolutionChange.fix_user_resolution.x / 2;//以屏幕中点算，posX是外界传进来的
                // This compares against half the resolution width around the screen centre, minus
                // the button x. For example, with a width of 1920 and a button x of 0, a posX of
                // -1000 gives 1000 > 960, which sets top.
                if (System.Math.Abs(posX) - headOffset > CanvasCameraPosX)
                {
                    if (posX > 0)
                        bottom = true;
                    else
                        top = true;
                }
            }
        }

        if (top)
            ShowLeftArrow();
        else
            HideLeftArrow();

        if (bottom)
            ShowRightArrow();
        else
            HideRightArrow();

    }


    /// <summary>
    /// Duplicates are ignored, so each target is counted once.
    /// </summary>
    public void AddTarget(GameObject go)
    {
        if (targets.Contains(go) == false)
            targets.Add(go);
    }

    public void ShowLeftArrow()
    {
        leftArrow.SetActive(true);
    }

    public void ShowRightArrow()
    {
        rightArrow.SetActive(true);
    }

    public void HideLeftArrow()
    {
        leftArrow.SetActive(false);
    }

    public void RemoveTarget(GameObject go)
    {
        if (targets.Contains(go) == true)
            targets.Remove(go);
    }


    public void HideRightArrow()
    {
        rightArrow.SetActive(false);
    }
}
