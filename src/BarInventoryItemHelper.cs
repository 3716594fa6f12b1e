/*
 * Unity component with one public Transform field, read or assigned elsewhere.
 */
using UnityEngine;

public class BarInventoryItemHelper : MonoBehaviour
{
    // 保存该子物体原先的父级
    public Transform originalParent;
}
