/*
 * Each frame, while the start-point object is active, stretches the line's LineRenderer from that
 * point to the weapon object; on disable, it collapses both ends onto the start point.
 */
using UnityEngine;

public class FXLaser : MonoBehaviour
{
    public GameObject laser_start_point_fx;
    public GameObject line_fx;
    public GameObject weaponCol;

    private void Update()
    {
        LaserControl();
    }

    private void LaserControl()
    {
        if (laser_start_point_fx.activeSelf)
        {
            // Both endpoints keep the line object's own z, so only x and y follow the two tracked
            // objects.
            line_fx.GetComponent<LineRenderer>().SetPosition(0, new Vector3(laser_start_point_fx.transform.position.x, laser_start_point_fx.transform.position.y, line_fx.transform.position.z));
            line_fx.GetComponent<LineRenderer>().SetPosition(1, new Vector3(weaponCol.transform.position.x, weaponCol.transform.position.y, line_fx.transform.position.z));
        }
    }

    private void OnDisable()
    {
        line_fx.GetComponent<LineRenderer>().SetPosition(0, laser_start_point_fx.transform.position);
        line_fx.GetComponent<LineRenderer>().SetPosition(1, laser_start_point_fx.transform.position);
    }
}
