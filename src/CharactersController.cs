/*
 * Spawns hero prefabs loaded from Resources under "Hero/". Each spawn method instantiates a
 * different prefab and passes the launcher string, two false flags and a text label to the new
 * object's HeroManager. A static Instance property finds the scene's controller lazily.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharactersController : MonoBehaviour
{
    public static CharactersController _instance;
    public List<GameObject> heros = new List<GameObject>();

    public static CharactersController Instance{
        get{
            // The scene is searched only while no instance is cached, so Instance stays null if no
            // CharactersController exists.
            if(_instance == null){
                _instance = FindObjectOfType<CharactersController>();
            }
            return _instance;
        }
        set{_instance = value;}
    }

    /// <summary>
    /// 生成浪人
    /// </summary>
    public void SpawnHeroFromBundle(string launcher)
    {
        // If no prefab exists at that path, Load returns null and Instantiate throws.
        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Hero/" + "Ronin")) as GameObject;
        // The prefab's root must carry a HeroManager, or GetComponent yields null here.
        go.GetComponent<HeroManager>().InitializeHero(launcher, false, false, "CharactersController.InstantiateRonin()");
    }

    public void SpawnHeroFromCache(string launcher){
        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Hero/" + "TwoHandSword")) as GameObject;
        go.GetComponent<HeroManager>().InitializeHero(launcher, false, false, "CharactersController.SwordOfRonin()");
    }
    public void SpawnHeroFromSource(string launcher)
    {
        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Hero/" + "ElitePaladin")) as GameObject;
        go.GetComponent<HeroManager>().InitializeHero(launcher, false, false, "CharactersController.InstantiateElitePaladin()");
    }

    public void SpawnHeroFromRoster(string launcher)
    {
        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Hero/" + "Alive")) as GameObject;
        go.GetComponent<HeroManager>().InitializeHero(launcher, false, false, "CharactersController.InstantiateAlive()");

    }
}
