/*
 * Places the town's left, right and top walls to match the altar level and the screen resolution,
 * and keeps units inside them. RefreshWallLayout scales the side walls by the altar level's wall
 * scale, sets the scene camera's move area and puts the top wall above the objects camera.
 * ConfineUnitsToWalls moves each hero, monster, egg and item that lies past a wall back 10 units
 * inside it. LateUpdate repeats that confinement about every updateTime seconds, using the walls'
 * current positions.
 */
using UnityEngine;

public class WallAutoAdapter : MonoBehaviour
{
    public GameObject Wall_L;
    public GameObject Wall_R;
    public GameObject Wall_T;
    /// <summary>
    /// Scales the side walls' ±960 offset; RefreshWallLayout replaces it with the altar level's
    /// wall scale.
    /// </summary>
    public float wallPositionMultiFix = 1f;

    /// <summary>
    /// Seconds counted since the last timed confinement.
    /// </summary>
    float updateDelta = 0;
    float updateTime = 10; // 10초



    /// <summary>
    /// Callers cast wall positions to int, which truncates them toward zero. A unit past a wall is
    /// set 10 units inside it: with wall_R 960, an x of 1000 becomes 950. There is no lower y
    /// bound, and z is kept.
    /// </summary>
    public void ConfineUnitsToWalls(int wall_L, int wall_R, int wall_y )
    {
        // Null entries are removed from the shared hero and monster lists before the loops read
        // their transforms.
        TownMng.Instance.heros.RemoveAll(x => x == null);
        TownMng.Instance.monsters.RemoveAll(x => x == null);
        foreach (var g in TownMng.Instance.heros)
        {
            if(g == null)
            {
                continue;
            }

            if (g.transform.position.x < wall_L)
            {
                g.transform.position = new Vector3(wall_L + 10, g.transform.position.y, g.transform.position.z);
            }
            if (g.transform.position.x > wall_R)
            {
                g.transform.position = new Vector3(wall_R - 10, g.transform.position.y, g.transform.position.z);
            }
            if (g.transform.position.y > wall_y)
            {
                g.transform.position = new Vector3(g.transform.position.x, wall_y - 10, g.transform.position.z);
            }
        }
        foreach (var g in TownMng.Instance.monsters)
        {
            if (g == null)
            {
                continue;
            }

            if (g.transform.position.x < wall_L)
            {
                g.transform.position = new Vector3(wall_L + 10, g.transform.position.y, g.transform.position.z);
            }
            if (g.transform.position.x > wall_R)
            {
                g.transform.position = new Vector3(wall_R - 10, g.transform.position.y, g.transform.position.z);
            }
            if (g.transform.position.y > wall_y)
            {
                g.transform.position = new Vector3(g.transform.position.x, wall_y - 10, g.transform.position.z);
            }
        }
        foreach (var g in TownMng.Instance.eggs)
        {
            if (g.transform.position.x < wall_L)
            {
                g.transform.position = new Vector3(wall_L + 10, g.transform.position.y, g.transform.position.z);
            }
            if (g.transform.position.x > wall_R)
            {
                g.transform.position = new Vector3(wall_R - 10, g.transform.position.y, g.transform.position.z);
            }
            if (g.transform.position.y > wall_y)
            {
                g.transform.position = new Vector3(g.transform.position.x, wall_y - 10, g.transform.position.z);
            }
        }
        foreach (var g in TownMng.Instance.items)
        {
            if (g.transform.position.x < wall_L)
            {
                g.transform.position = new Vector3(wall_L + 10, g.transform.position.y, g.transform.position.z);
            }
            if (g.transform.position.x > wall_R)
            {
                g.transform.position = new Vector3(wall_R - 10, g.transform.position.y, g.transform.position.z);
            }
            if (g.transform.position.y > wall_y)
            {
                g.transform.position = new Vector3(g.transform.position.x, wall_y - 10, g.transform.position.z);
            }
        }



    }



    void Start()
    {
    }

    public void RefreshWallLayout()
    {
        // float.Parse throws if the config text is not a number, which leaves the walls where they
        // were.
        this.wallPositionMultiFix = float.Parse(AltarLevelTable.GetConfig(TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.level.ToString()).GetWallScale());

        var resloX = (int)MainController.Instance.resolutionChange.fix_user_resolution.x;
        var resloY = (int)MainController.Instance.resolutionChange.fix_user_resolution.y;

        if (resloX > 2000)
        {
            MainController.Instance.sceneCamera.moveArea = new Vector2(0, 0);
            Wall_L.transform.position = new Vector3(-960 * this.wallPositionMultiFix, 0, 0);
            Wall_R.transform.position = new Vector3(960 * this.wallPositionMultiFix, 0, 0);
        }
        else
        {
            // The range is ±(960 − half the screen width), and resloX/2 is integer division, so a
            // width of 1280 gives (-320, 320). Above 2000 the move area is zero instead.
            MainController.Instance.sceneCamera.moveArea = new Vector2((int)(-(960 - resloX / 2)), (int)(960 - resloX / 2));
            Wall_L.transform.position = new Vector3(-960 * this.wallPositionMultiFix, 0, 0);
            Wall_R.transform.position = new Vector3(960 * this.wallPositionMultiFix, 0, 0);
            // Wall_T moves only after this call, so the top bound here is its previous position.
            // The wide-screen branch skips confinement.
            ConfineUnitsToWalls((int)Wall_L.transform.position.x, (int)Wall_R.transform.position.x, (int)Wall_T.transform.position.y);
        }

        // Puts the top wall half a screen height above the objects camera.
        Wall_T.transform.position = new Vector3(0, MainController.Instance.ObjectsCamera.transform.position.y + resloY / 2, 0);
    }


    // Update is called once per frame
    void LateUpdate()
    {
        updateDelta += Time.deltaTime;
        // Resetting to 0 drops any overshoot, so each interval is at least updateTime seconds.
        if (updateDelta >= updateTime)
        {
            ConfineUnitsToWalls((int)Wall_L.transform.position.x, (int)Wall_R.transform.position.x, (int)Wall_T.transform.position.y);
            updateDelta = 0;
        }
    }
}
