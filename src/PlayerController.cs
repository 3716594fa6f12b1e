using UnityEngine;

// The player's hand in the town (added by MainController): follows the mouse in world space, presses the hero, monster
// or tomb under it, and on release drops what it holds on the altar, the bar, a building or another hero (team), or
// throws it. A hero is grabbed by HeroManager itself once the mouse has been held on it; a plain click selects it.
// A click on the altar, a decoration or a building (pressed and released over it) is that object's click.
public class PlayerController : MonoBehaviour
{
    public Vector3 mousePosition;       // the mouse in world space; what is held follows it
    [System.NonSerialized] public GameObject GrabGobj;         // what the hand holds: a hero, a monster (also one bought in the shop) or a tomb
    [System.NonSerialized] public GameObject mouseDownHero;    // the hero pressed, by the mouse or from a portrait
    GameObject heldAtPress;             // what was already held when the mouse went down
    Tomb mouseDownTomb;
    Component pressedPlace;             // the altar, decoration or building pressed

    void Start()
    {
        MainController.Instance.playerInputHandler.AddOnLeftMouseSceneDown(OnLeftMouseDown);
        MainController.Instance.playerInputHandler.AddOnLeftMouseSceneUp(screenPos => OnMouseRelease());
    }

    void Update()
    {
        mousePosition = CommonUtility.GetMouseWorldPos(transform);
    }

    void OnLeftMouseDown(Vector3 screenPos)
    {
        mousePosition = CommonUtility.GetMouseWorldPos(transform);
        if (UIController.Instance.UIMagic.GetComponent<UIMagic>().is_cast_ready) { UIController.Instance.UIMagic.GetComponent<UIMagic>().CastMagicGroundLane(); return; }
        heldAtPress = GrabGobj;
        if (GrabGobj != null)
        {
            return;
        }
        HeroManager hero = Under<HeroManager>(null);
        if (hero != null && !hero.heroUnit.isInHouse && !hero.heroUnit.isInBar && !hero.heroUnit.isCrystal)
        {
            mouseDownHero = hero.gameObject;
            hero.BeginMouseHold(false);
            return;
        }
        MonsterManager monster = Under<MonsterManager>(null);
        if (monster != null && (!monster.monsterUnit.isDead || monster.monsterType == MonsterKind.theif))
        {
            monster.EnterGrabState();
            GrabGobj = heldAtPress = monster.gameObject;
            return;
        }
        mouseDownTomb = Under<Tomb>(null);
        if (mouseDownTomb != null)
        {
            mouseDownTomb.PressDown();
            return;
        }
        pressedPlace = Place();
    }

    public void BeginGrab(HeroManager hero)
    {
        mouseDownHero = hero.gameObject;
    }

    public void FloatHero(HeroManager hero) => BeginGrab(hero);

    public void OnMouseRelease()
    {
        GameObject held = GrabGobj;
        HeroManager hero = mouseDownHero != null ? mouseDownHero.GetComponent<HeroManager>() : null;
        mouseDownHero = null;
        if (hero != null)
        {
            GrabGobj = null;
            bool grabbed = hero.isGrab || held == hero.gameObject;
            hero.ReleaseThrow(false);
            if (grabbed)
            {
                DropHero(hero);
            }
            else
            {
                hero.OnSelected();
            }
        }
        else if (held != null && held == heldAtPress && held.GetComponent<MonsterManager>() != null)
        {
            MonsterManager monster = held.GetComponent<MonsterManager>();
            if (monster.isPurchase)
            {
                monster.PurchaseMonster();     // a refused purchase keeps it in the hand; a made one hands over the next
            }
            else
            {
                GrabGobj = null;
                monster.ThrowGrabbedMonster(); Under<DecorateController>(held)?.OnChildRemoved(held);
            }
        }
        if (mouseDownTomb != null)
        {
            mouseDownTomb.isMouseDown = false;
            if (mouseDownTomb.isGrab)
            {
                GrabGobj = null;
                mouseDownTomb.ThrowObject();
            }
            mouseDownTomb.OnClickTomb();    // Tomb.Update takes the click back when a press turns into a grab
            mouseDownTomb = null;
        }
        if (pressedPlace != null && pressedPlace == Place())
        {
            Click(pressedPlace);
        }
        pressedPlace = null;
        heldAtPress = null;
    }

    public void CancelGrab() => OnMouseRelease();
    public void FloatToGround() => OnMouseRelease();

    // A hero let go over another hero joins its team; over the altar, the bar or a building it goes in.
    void DropHero(HeroManager hero)
    {
        HeroManager other = Under<HeroManager>(hero.gameObject);
        AltarController altar = Under<AltarController>(hero.gameObject);
        DecorateBar bar = Under<DecorateBar>(hero.gameObject);
        BuildingController building = Under<BuildingController>(hero.gameObject);
        if (altar != null)
        {
            altar.CheckHeroAndSetToAltar(hero.gameObject);
        }
        else if (bar != null)
        {
            hero.SitInDecorateBar(bar);
        }
        else if (building != null)
        {
            building.TryAssignHero(hero.gameObject);
        }
        else if (other != null && !other.heroUnit.isInHouse && !other.heroUnit.isInBar)
        {
            hero.heroUnit.targetTeamHeroGuid = other.heroUnit.guid;
            hero.JoinTeam();
        }
    }

    Component Place()
    {
        Component place = Under<AltarController>(null);
        if (place == null)
        {
            place = Under<DecorateController>(null);
        }
        if (place == null)
        {
            place = Under<BuildingController>(null);
        }
        return place;
    }

    void Click(Component place)
    {
        if (place is AltarController altar)
        {
            altar.OnClickAltar();
        }
        else if (place is DecorateController decorate)
        {
            decorate.OnClickDecorate();
        }
        else
        {
            ((BuildingController)place).OnClick();
        }
    }

    // The nearest object under the mouse that carries T, other than the one given.
    T Under<T>(GameObject except) where T : Component
    {
        T found = null;
        float nearest = float.MaxValue;
        foreach (RaycastHit hit in Physics.RaycastAll(new Vector3(mousePosition.x, mousePosition.y, -1000f), Vector3.forward))
        {
            T t = hit.collider.GetComponentInParent<T>();
            if (t != null && t.gameObject != except && hit.distance < nearest)
            {
                found = t;
                nearest = hit.distance;
            }
        }
        return found;
    }
}
