/*
 * Drives a grave object in town that the player can click or drag. Every third click either turns
 * it into a heroic spirit, when a stone sword decoration is attached, or breaks it into a gold
 * drop. Holding the press longer than 0.13 seconds grabs it instead; it then follows the pointer
 * each frame until ThrowObject launches it with the pointer's last movement. Gold comes from
 * SetHeroGold or SetGoldAndHero, and Update switches a pulsing golden tint on or off depending on
 * the decoration.
 */
using System.Collections;
using UnityEngine;

public class Tomb : MonoBehaviour, ISpriteHeight
{
    public int gold;

    public int click_time = 0;

    public float mouseDownTime;

    public bool isMouseDown;

    public bool isGrab;

    public float throwForce = 11f;

    private Vector3 mousePosition;

    [SerializeField]
    public HeroUnit heroUnit;

    [SerializeField]
    private float _spriteHeight;

    private Coroutine flashCoroutine;

    private Material material;

    public DecorateStoneSword decorateStoneSword = null;

    /// <summary>
    /// This is an explicit interface property backed by the serialized field, so the class reads it
    /// through an ISpriteHeight cast.
    /// </summary>
    float ISpriteHeight.SpriteHeight
    {
        get
        {
            return _spriteHeight;
        }
        set
        {
            _spriteHeight = value;
        }
    }

    private IEnumerator TintRoutine()
    {
        Color glowColor = new Color(1f, 0.888f, 0.323f);
        Color baseColor = Color.white;
        float speed = 4f;
        while (true)
        {
            // T swings between 0 and 1 with a period of about 1.57 seconds (2π divided by speed
            // 4), fading the tint between gold and white.
            float t = (Mathf.Sin(Time.time * speed) + 1f) / 2f;
            Color color = Color.Lerp(glowColor, baseColor, t);
            material.SetColor("_FlashColor", color);
            yield return null;
        }
    }

    public void Update()
    {
        if (!isGrab && isMouseDown && Time.time - mouseDownTime > 0.13f)
        {
            isGrab = true;
            --click_time;
        }
        UpdateTint();
        if (!isGrab)
            return;
        FollowMouse();
    }

    public void OnClickTomb()
    {
        Debug.Log("Tomb Clicked");
        ++click_time;
        TweenHelper.RewindAndPlayTween(gameObject, "+1");
        // Every third click resolves the tomb and resets the counter, while earlier clicks only
        // play the +1 tween.
        if (click_time < 3)
            return;
        click_time = 0;
        if (decorateStoneSword != null)
        {
            RecruitSpirit();
        }
        else
        {
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_spirite, transform, 15f);
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, transform, 15f);
            // Gold spawns 10 units above the tomb, and the tomb leaves TownMng's list before it is
            // destroyed, so the list does not keep a destroyed object.
            TownMng.Instance.SpawnItem("gold (weak)", gold, transform.position + new Vector3(0.0f, 10f, 0.0f), null, "object_attack_item_grave");
            TownMng.Instance.tombs.Remove(gameObject);
            Destroy(gameObject);
        }
    }

    public void OpenInfoPanel()
    {
        UIController.Instance.pnTombInfo.GetComponent<PnTombInfo>().InitIdolDescrip(this);
    }

    public void ShowInfoPanel()
    {
        UIController.Instance.pnTombInfo.GetComponent<PnTombInfo>().ResetCloseTime();
    }

    public void PressDown()
    {
        mouseDownTime = Time.time;
        isMouseDown = true;
    }

    public void ThrowObject()
    {
        isGrab = false;
        GetComponent<Rigidbody>().useGravity = true;
        Vector3 vector3 = MainController.Instance.playerController.mousePosition - mousePosition;
        // Velocity is the pointer's movement since the last FollowMouse call times throwForce; a
        // delta of (1, 2, 0) gives (11, 22, 0) with the default of 11.
        GetComponent<Rigidbody>().velocity = vector3 * throwForce;
    }

    private void UpdateTint()
    {
        if (decorateStoneSword != null)
            ApplyGlow();
        else
            ClearTint();
    }

    public void RecruitSpirit()
    {
        // SecondDataField is parsed as the spirit capacity and FirstDataField as a float passed to
        // the spawn; int.Parse and float.Parse throw on text that is not a number.
        if (TownMng.Instance.heroicSpirits.Count < int.Parse(decorateStoneSword.SecondDataField))
        {
            TownMng.Instance.SpawnHeroicSpirit2(heroUnit, transform.position, float.Parse(GetComponent<Tomb>().decorateStoneSword.FirstDataField));
            TownMng.Instance.tombs.Remove(gameObject);
            Destroy(gameObject);
            UIController.Instance.pnTombInfo.GetComponent<PnTombInfo>().ClosePanel();
        }
        else
            UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.Translate("text_no_space_for_spirit", null), "text_cancel", null, 0.0f);
    }

    private void FollowMouse()
    {
        // The position is stored before clamping, so ThrowObject measures from the unclamped
        // pointer.
        mousePosition = MainController.Instance.playerController.mousePosition;
        // Keeps the pointer at least half a sprite height above the canvas and writes the clamp
        // back into the player controller; with canvas y 0 and height 20, pointer y 4 becomes 10
        // and the tomb sits at 10 - 10 + 5 = 5.
        if (MainController.Instance.playerController.mousePosition.y < MainController.Instance.GameScene.transform.Find("Canvas").position.y + ((ISpriteHeight)this).SpriteHeight / 2f)
            MainController.Instance.playerController.mousePosition.y = MainController.Instance.GameScene.transform.Find("Canvas").position.y + ((ISpriteHeight)this).SpriteHeight / 2f;
        transform.position = new Vector3(MainController.Instance.playerController.mousePosition.x, MainController.Instance.playerController.mousePosition.y - ((ISpriteHeight)this).SpriteHeight / 2f + 5f, transform.position.z);
        MainController.Instance.playerController.GrabGobj = gameObject;
    }


    public void SetGoldAndHero(int gold, HeroUnit heroUnit)
    {
        this.gold = gold;
        this.heroUnit = heroUnit;
    }

    public void SetHeroGold(HeroUnit heroUnit)
    {
        // With more heroes than stage records, gold falls back to 0 and heroUnit is left
        // unchanged.
        if (TownMng.Instance.heros.Count > DataRecordTable.GetAll().Count)
        {
            Debug.LogError("Error: Not enough StageData");
            gold = 0;
        }
        else
        {
            // The stage record key is the hero count minus one, floored at 0.
            int num = TownMng.Instance.heros.Count - 1 > 0 ? TownMng.Instance.heros.Count - 1 : 0;
            this.heroUnit = heroUnit;
            Debug.Log("hero coin: " + heroUnit.coin.ToString() + " level " + (heroUnit.level / 100f + 0.1f).ToString());
            Debug.Log("stage data gold: " + float.Parse(DataRecordTable.Get(num.ToString()).GetValue()).ToString());
            // Gold is coin plus level/100 × 0.2 × stage value, floored; coin 50, level 200 and
            // stage value 100 give 50 + 2 × 0.2 × 100 = 90.
            gold = (int)System.Math.Floor(heroUnit.coin + heroUnit.level / 100f * 0.2f * float.Parse(DataRecordTable.Get(num.ToString()).GetValue()));
        }
    }

    public void ApplyGlow()
    {
        // The material is fetched once and then reused by the tint coroutine and ClearTint.
        if (material == null)
            material = GetComponent<SpriteRenderer>().material;
        material.SetFloat("_IsFlashing", 1f);
        if (flashCoroutine != null)
            StopCoroutine(flashCoroutine);
        // Any running pulse is stopped before a new one starts, so at most one TintRoutine runs
        // per tomb.
        flashCoroutine = StartCoroutine(TintRoutine());
    }

    public void ClearTint()
    {
        if (flashCoroutine != null)
        {
            StopCoroutine(flashCoroutine);
            flashCoroutine = null;
        }
        // Without a fetched material there is no shader state to reset.
        if (material == null)
            return;
        material.SetFloat("_IsFlashing", 0.0f);
        material.SetColor("_FlashColor", Color.white);
    }
}
