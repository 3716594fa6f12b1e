/*
 * Static picking helpers: each turns the mouse into a world point with
 * CommonUtility.GetMouseWorldPos on MainController's transform, usually adds a fixed offset, casts
 * with Physics.RaycastAll and reduces the hits to the first tagged hit, the nearest hit, or the
 * nearest hit per tag. The per-tag methods share one static dictionary and frame stamp, so in a
 * frame the first of them to find anything fills the cache and the later ones return it unchanged,
 * whatever their offset. The lookup methods only read that cache.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ObjectRaycaster
{
    /// <summary>
    /// Creates the shared cache empty and stamps it with frame -1, which Time.frameCount never
    /// equals, so the first per-tag call always casts.
    /// </summary>
    static ObjectRaycaster()
    {
        nearestByTag = new Dictionary<string, GameObject>();
        cachedFrame = -1;
    }

    private static RectTransform renderTextureRect;
    /// <summary>
    /// Tag to nearest hit object, rebuilt in place by the per-tag methods and returned by
    /// reference; a caller holding it sees it cleared and refilled on the next refresh.
    /// </summary>
    private static Dictionary<string, GameObject> nearestByTag;
    /// <summary>
    /// Time.frameCount of the last refresh; together with a non-empty cache it lets repeat calls in
    /// the same frame skip the ray cast.
    /// </summary>
    private static int cachedFrame;
    /// <summary>
    /// Collects every hit whose collider tag equals tag, in the order RaycastAll returns them,
    /// which Unity does not sort by distance. An empty list means no tagged hit; the cache is
    /// neither read nor written.
    /// </summary>
    public static List<GameObject> GetObjectsWithTag(Camera camera, string tag)
    {
        renderTextureRect = MainController.Instance.RenderTexture.transform.GetComponent<RectTransform>();
        Vector3 vector3 = CommonUtility.GetMouseWorldPos(MainController.Instance.transform);
        Ray ray = new Ray(vector3, vector3 + new Vector3(0f, 0f, 1000f));
        // No max distance is passed, so the cast has unlimited length and returns every collider
        // along it on the default raycast layers.
        RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction);
        List<GameObject> toReturn = new List<GameObject>();
        if (hits.Length > 0)
        {
            foreach (RaycastHit hit in hits)
            {
                // Compares the tag of the collider's own object, not of a parent, and adds that
                // object.
                if (hit.collider.tag == tag)
                {
                    toReturn.Add(hit.collider.gameObject);
                }
            }
        }
        return toReturn;
    }

    /// <summary>
    /// Per-tag variant with the origin shifted by a fixed offset. The cache check ignores which
    /// variant filled the cache, so a call after another per-tag method in the same frame returns
    /// that method's results.
    /// </summary>
    public static Dictionary<string, GameObject> GetNearestPerTagOffset(Camera camera)
    {
        // An empty result is never treated as cached, so in a frame where nothing was hit every
        // call casts again.
        if (cachedFrame == Time.frameCount && nearestByTag.Count > 0)
        {
            return nearestByTag;
        }

        // Cleared and stamped before casting, so a frame with no hits leaves the cache empty
        // rather than holding the previous frame's objects.
        nearestByTag.Clear();
        cachedFrame = Time.frameCount;
        
        renderTextureRect = MainController.Instance.RenderTexture.transform.GetComponent<RectTransform>();
        Vector3 vector3 = CommonUtility.GetMouseWorldPos(MainController.Instance.transform) + new Vector3(-1274f, -7628f, 8341f);
        Ray ray = new Ray(vector3, vector3 + new Vector3(3859f, -2613f, 1084f));
        RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction);
        if (hits.Length > 0)
        {
            // Keeps one hit per tag, replacing it only with a strictly closer one; on equal
            // distance the hit seen first stays. Hits tagged A at 12 and 5 and B at 8 leave A at 5
            // and B at 8.
            Dictionary<string, RaycastHit> tempHits = new Dictionary<string, RaycastHit>();
            foreach (RaycastHit hit in hits)
            {
                string tag = hit.collider.tag;
                if (tempHits.ContainsKey(tag))
                {
                    if (hit.distance < tempHits[tag].distance)
                    {
                        tempHits[tag] = hit;
                    }
                }
                else
                {
                    tempHits[tag] = hit;
                }
            }
            
            // Copies only the objects into the shared cache, dropping the hit details such as
            // distance.
            foreach (var kvp in tempHits)
            {
                nearestByTag[kvp.Key] = kvp.Value.collider.gameObject;
            }
        }
        
        return nearestByTag;
    }

    /// <summary>
    /// Returns the closest hit's object regardless of tag, or null with a log message when the ray
    /// hits nothing. The cache is not touched.
    /// </summary>
    public static GameObject GetNearestHitObject(Camera camera)
    {
        renderTextureRect = MainController.Instance.RenderTexture.transform.GetComponent<RectTransform>();

        // 移动摄像头前的位置
        Vector3 origin = CommonUtility.GetMouseWorldPos(MainController.Instance.transform) + new Vector3(0, 0, -15);

        Ray ray = new Ray(origin, origin + new Vector3(0f, 0f, 99999f));
        RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction);

        if (hits.Length>0)
        {

            // A default RaycastHit has no collider, which marks that no candidate has been taken
            // yet; the first hit fills it and later ones replace it only when strictly closer.
            RaycastHit closestHit = new RaycastHit();
            foreach (RaycastHit item in hits)
            {
                if (closestHit.collider==null)
                {
                    closestHit = item;
                    continue;
                }


                if (item.distance<closestHit.distance)
                {
                    closestHit = item;
                }

            }
            // Hits returned by RaycastAll carry a collider, so with at least one hit this branch
            // is taken.
            if (closestHit.collider!=null)
            {
                Debug.Log("Hit the gameObject " + closestHit.collider.gameObject.name);
                return closestHit.collider.gameObject;
            }
            else
            {
                return null;
            }
        }
        else
        {
            Debug.Log("No hit :(");
            return null;
        }
    }


    /// <summary>
    /// 从摄像头位置发射射线 Tag
    /// </summary>
    public static Dictionary<string, GameObject> GetNearestPerTag(Camera camera)
    {
        if (cachedFrame == Time.frameCount && nearestByTag.Count > 0)
        {
            return nearestByTag;
        }

        nearestByTag.Clear();
        cachedFrame = Time.frameCount;
        renderTextureRect = MainController.Instance.RenderTexture.transform.GetComponent<RectTransform>();
        
        // The same -15 z shift as GetNearestHitObject, so both start from the same point.
        Vector3 vector3 = CommonUtility.GetMouseWorldPos(MainController.Instance.transform) + new Vector3(0, 0, -15); ;
        Ray ray = new Ray(vector3, vector3 + new Vector3(0f, 0f, 99999f));
        RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction);

        if (hits.Length > 0)
        {
            Dictionary<string, RaycastHit> tempHits = new Dictionary<string, RaycastHit>();
            foreach (RaycastHit hit in hits)
            {
                string tag = hit.collider.tag;
                if (tempHits.ContainsKey(tag))
                {
                    if (hit.distance < tempHits[tag].distance)
                    {
                        tempHits[tag] = hit;
                    }
                }
                else
                {
                    tempHits[tag] = hit;
                }
            }
            

            foreach (var kvp in tempHits)
            {
                nearestByTag[kvp.Key] = kvp.Value.collider.gameObject;
            }
        }
        
        return nearestByTag;
    }
    
    /// <summary>
    /// 从摄像头位置发射射线 Tag
    /// </summary>
    public static GameObject FindFirstWithTag(Camera camera, string tag)
    {
        renderTextureRect = MainController.Instance.RenderTexture.transform.GetComponent<RectTransform>();
        Vector3 vector3 = CommonUtility.GetMouseWorldPos(MainController.Instance.transform) + new Vector3(0, 0, -15); ;
        Ray ray = new Ray(vector3, vector3 + new Vector3(0f, 0f, 99999f));
        RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction);

        if (hits.Length > 0)
        {
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.tag == tag)
                {
                    return hit.collider.gameObject;
                    
                }
            }
        }
        else
        {
            return null;
        }

        // Reached when hits exist but none carries tag; the caller gets the same null as for no
        // hits at all.
        return null;
    }
    /// <summary>
    /// Same first-tagged search as FindFirstWithTag, from an origin shifted by a fixed offset and
    /// with its own fixed direction argument.
    /// </summary>
    public static GameObject FindFirstTaggedOffsetA(Camera camera, string tag)
    {
        renderTextureRect = MainController.Instance.RenderTexture.transform.GetComponent<RectTransform>();
        Vector3 vector3 = CommonUtility.GetMouseWorldPos(MainController.Instance.transform) + new Vector3(-3839f, 7160f, 762f); ;
        Ray ray = new Ray(vector3, vector3 + new Vector3(2179f, 1517f, -8408f));
        RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction);

        if (hits.Length > 0)
        {
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.tag == tag)
                {
                    return hit.collider.gameObject;
                    
                }
            }
        }
        else
        {
            return null;
        }

        return null;
    }
    /// <summary>
    /// Nearest-hit search like GetNearestHitObject from a differently offset origin; it logs the
    /// hit object's name or a no-hit message.
    /// </summary>
    public static GameObject GetNearestHitLogged(Camera camera)
    {
        renderTextureRect = MainController.Instance.RenderTexture.transform.GetComponent<RectTransform>();
        Vector3 vector3 = CommonUtility.GetMouseWorldPos(MainController.Instance.transform) + new Vector3(-893f, 9918f, 6235f); ;
        Ray ray = new Ray(vector3, vector3 + new Vector3(-6347f, -8778f, -446f));
        RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction);

        if (hits.Length>0)
        {

            RaycastHit closestHit = new RaycastHit();
            foreach (RaycastHit item in hits)
            {
                if (closestHit.collider==null)
                {
                    closestHit = item;
                    continue;
                }


                if (item.distance<closestHit.distance)
                {
                    closestHit = item;
                }

            }
            if (closestHit.collider!=null)
            {
                Debug.Log("Hit the gameObject " + closestHit.collider.gameObject.name);
                return closestHit.collider.gameObject;
            }
            else
            {
                return null;
            }
        }
        else
        {
            Debug.Log("No hit :(");
            return null;
        }
    }
    /// <summary>
    /// Another per-tag cache fill from a fixed-offset origin; if any per-tag method already filled
    /// the cache this frame, that result is returned instead.
    /// </summary>
    public static Dictionary<string, GameObject> GetNearestPerTagSecondary(Camera camera)
    {
        if (cachedFrame == Time.frameCount && nearestByTag.Count > 0)
        {
            return nearestByTag;
        }

        nearestByTag.Clear();
        cachedFrame = Time.frameCount;
        
        renderTextureRect = MainController.Instance.RenderTexture.transform.GetComponent<RectTransform>();
        Vector3 vector3 = CommonUtility.GetMouseWorldPos(MainController.Instance.transform) + new Vector3(-48f, 1664f, 5517f);
        Ray ray = new Ray(vector3, vector3 + new Vector3(1001f, 1084f, -3924f));
        RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction);
        if (hits.Length > 0)
        {
            Dictionary<string, RaycastHit> tempHits = new Dictionary<string, RaycastHit>();
            foreach (RaycastHit hit in hits)
            {
                string tag = hit.collider.tag;
                if (tempHits.ContainsKey(tag))
                {
                    if (hit.distance < tempHits[tag].distance)
                    {
                        tempHits[tag] = hit;
                    }
                }
                else
                {
                    tempHits[tag] = hit;
                }
            }
            
            foreach (var kvp in tempHits)
            {
                nearestByTag[kvp.Key] = kvp.Value.collider.gameObject;
            }
        }
        
        return nearestByTag;
    }
    
    /// <summary>
    /// Reads the cache as last filled, without casting or checking the frame, so the object can
    /// come from an earlier frame; null when the tag was not hit on that fill.
    /// </summary>
    public static GameObject GetCachedObject(string tag)
    {
        if (nearestByTag.TryGetValue(tag, out GameObject result))
        {
            return result;
        }
        return null;
    }
    
    /// <summary>
    /// Per-tag fill from yet another fixed-offset origin, with the same frame stamp and
    /// empty-result rule.
    /// </summary>
    public static Dictionary<string, GameObject> CacheNearestPerTag(Camera camera)
    {
        if (cachedFrame == Time.frameCount && nearestByTag.Count > 0)
        {
            return nearestByTag;
        }

        nearestByTag.Clear();
        cachedFrame = Time.frameCount;
        
        renderTextureRect = MainController.Instance.RenderTexture.transform.GetComponent<RectTransform>();
        Vector3 vector3 = CommonUtility.GetMouseWorldPos(MainController.Instance.transform) + new Vector3(-4927f, 3785f, -6877f);
        Ray ray = new Ray(vector3, vector3 + new Vector3(3677f, 9733f, -2301f));
        RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction);
        if (hits.Length > 0)
        {
            Dictionary<string, RaycastHit> tempHits = new Dictionary<string, RaycastHit>();
            foreach (RaycastHit hit in hits)
            {
                string tag = hit.collider.tag;
                if (tempHits.ContainsKey(tag))
                {
                    if (hit.distance < tempHits[tag].distance)
                    {
                        tempHits[tag] = hit;
                    }
                }
                else
                {
                    tempHits[tag] = hit;
                }
            }
            
            foreach (var kvp in tempHits)
            {
                nearestByTag[kvp.Key] = kvp.Value.collider.gameObject;
            }
        }
        
        return nearestByTag;
    }
    
    /// <summary>
    /// Same cache read as GetCachedObject; call a per-tag method first in the frame to get current
    /// results.
    /// </summary>
    public static GameObject GetCachedObjectOrNull(string tag)
    {
        if (nearestByTag.TryGetValue(tag, out GameObject result))
        {
            return result;
        }
        return null;
    }
    
    /// <summary>
    /// Same cache read; a null tag makes TryGetValue throw ArgumentNullException.
    /// </summary>
    public static GameObject FindCachedObject(string tag)
    {
        if (nearestByTag.TryGetValue(tag, out GameObject result))
        {
            return result;
        }
        return null;
    }
    
    /// <summary>
    /// Same cache read; the dictionary uses the default string comparer, so tags must match
    /// exactly, including case.
    /// </summary>
    public static GameObject LookupCachedObject(string tag)
    {
        if (nearestByTag.TryGetValue(tag, out GameObject result))
        {
            return result;
        }
        return null;
    }
    /// <summary>
    /// First-tagged search from a fixed-offset origin; like the other first-tagged methods it
    /// returns on the first match in unsorted hit order.
    /// </summary>
    public static GameObject FindTaggedHitNear(Camera camera, string tag)
    {
        renderTextureRect = MainController.Instance.RenderTexture.transform.GetComponent<RectTransform>();
        Vector3 vector3 = CommonUtility.GetMouseWorldPos(MainController.Instance.transform) + new Vector3(825f, 5494f, 292f); ;
        Ray ray = new Ray(vector3, vector3 + new Vector3(4617f, 56f, 1217f));
        RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction);

        if (hits.Length > 0)
        {
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.tag == tag)
                {
                    return hit.collider.gameObject;
                    
                }
            }
        }
        else
        {
            return null;
        }

        return null;
    }
    /// <summary>
    /// Same first-tagged search with a different fixed offset; it neither reads nor writes the
    /// cache.
    /// </summary>
    public static GameObject FindTaggedHitFar(Camera camera, string tag)
    {
        renderTextureRect = MainController.Instance.RenderTexture.transform.GetComponent<RectTransform>();
        Vector3 vector3 = CommonUtility.GetMouseWorldPos(MainController.Instance.transform) + new Vector3(2428f, 2545f, 5827f); ;
        Ray ray = new Ray(vector3, vector3 + new Vector3(2770f, -1758f, -3268f));
        RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction);

        if (hits.Length > 0)
        {
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.tag == tag)
                {
                    return hit.collider.gameObject;
                    
                }
            }
        }
        else
        {
            return null;
        }

        return null;
    }
    /// <summary>
    /// Another cache read, returning null both for a tag absent from the last fill and when the
    /// last fill found nothing.
    /// </summary>
    public static GameObject ResolveCachedObject(string tag)
    {
        if (nearestByTag.TryGetValue(tag, out GameObject result))
        {
            return result;
        }
        return null;
    }
    /// <summary>
    /// Last of the first-tagged variants; each call casts afresh, so two calls in one frame cost
    /// two ray casts.
    /// </summary>
    public static GameObject FindTaggedHitMid(Camera camera, string tag)
    {
        renderTextureRect = MainController.Instance.RenderTexture.transform.GetComponent<RectTransform>();
        Vector3 vector3 = CommonUtility.GetMouseWorldPos(MainController.Instance.transform) + new Vector3(-9200f, 2372f, -7910f); ;
        Ray ray = new Ray(vector3, vector3 + new Vector3(3549f, 9054f, -7360f));
        RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction);

        if (hits.Length > 0)
        {
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.tag == tag)
                {
                    return hit.collider.gameObject;
                    
                }
            }
        }
        else
        {
            return null;
        }

        return null;
    }
}
