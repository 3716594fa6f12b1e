/*
 * Contract for a building being placed: preview movement, fading, highlighting, placing or
 * recycling, and reporting its BuildType.
 */
using UnityEngine;

/// <summary>
/// 建造业务组件
/// </summary>
internal interface IBuildingPlacer
{
    void SetAlpha(float speed);

    /// <summary>放置建筑</summary>
    void PlaceBuilding(Vector3 position);

    void SetPreviewPosition(Vector3 position);

    /// <summary>
    /// 回收建筑
    /// </summary>
    void RecycleBuilding();

    BuildType GetBuildType();

    void EnterPlacementMode();

    void HighlightOn();

    void HighlightOff();
}
