/*
 * Hero event handlers are empty and the label and tooltip getters return null; each spawn method
 * creates a new GameObject, places it, attaches a StrollingObject and returns it.
 */
using UnityEngine;

public class DecisionMaker : MonoBehaviour
{
    public void OnHeroArrived(HeroManager result)
    {
    }

    public void OnHeroLeft(HeroManager result)
    {
    }
    public void OnHeroSelected(HeroManager result)
    {
    }
    public string GetHeroLabel(HeroUnit hero)
{
   
   return null;
}

    public void OnHeroRemoved(HeroManager result)
    {
    }

    public GameObject SpawnLeftStroller()
    {
        GameObject scene = new GameObject();
        // The integer overload of Random.Range excludes the maximum, so x is a whole number from
        // -10 to 9.
        scene.transform.position = 
                new Vector3(Random.Range(-10, 10), 0f, 0f);
        scene.AddComponent<StrollingObject>();
        return scene;
    }
    public string GetHeroTooltip(HeroUnit hero)
{
    return null;
}
    
    public void OnHeroHovered(HeroManager result)
    {
    }

    public GameObject SpawnFarStroller()
    {
        GameObject scene = new GameObject();
        scene.transform.position = 
                new Vector3(Random.Range(30, -41), -1934f, -429f);
        scene.AddComponent<StrollingObject>();
        return scene;

    }
}
