/*
 * Builds a circle or ring mesh for Unity UI. OnPopulateMesh clears the VertexHelper, then adds
 * either a filled triangle fan or a ring strip from radius, segments and thickness. The mesh is
 * centred on the local origin and uses the graphic's color. Properties and Set methods mark
 * vertices dirty so the mesh is rebuilt. Writing the public fields directly from code skips both
 * the redraw and the segment minimum.
 */
using UnityEngine.UI;
using UnityEngine;

public class UICircleRenderer : MaskableGraphic
{
    [SerializeField] public float radius = 50f;      // 圆环半径（从 Inspector 可调）
    [SerializeField] public int segments = 64;       // 圆滑度
    [SerializeField] public float thickness = 2f;   // 厚度（单位：像素）
    [SerializeField] public bool filled = false;     // 是否实心

    /// <summary>
    /// 圆的半径
    /// </summary>
    public float CircleRadius
    {
        get { return radius; }
        set
        {
            radius = value;
            SetVerticesDirty();
        }
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // Triangle indices below count from zero, so earlier vertices must be cleared first.
        vh.Clear();
        if (filled)
        {
            DrawFilledCircle(vh);
        }
        else
        {
            DrawRingCircle(vh);
        }
    }
    public bool IsFilled
    {
        get => filled;
        set
        {
            filled = value;
            SetVerticesDirty();
        }
    }

    public void SetRadius(float Raidus)
    {
        this.CircleRadius = Raidus;
    }

    public void SetSegments(int Segments)
    {
        // Going through SegmentCount applies its minimum of three.
        this.SegmentCount = Segments;
    }

    public void SetThickness(float Thickness)
    {
        this.LineThickness = Thickness;
    }

    public bool GetFilledFlag()
    {
        return filled;
    }
    public int GetSegmentCount()
    {
        return SegmentCount;
    }

    /// <summary>
    /// 实心多边形
    /// </summary>
    /// <param name="vh"></param>
    void DrawFilledCircle(VertexHelper vh)
    {
        UIVertex center = UIVertex.simpleVert;
        center.position = Vector3.zero;
        center.color = color;
        vh.AddVert(center);

        // Center is index 0 and rim vertex i is index i+1. The loop runs to segments inclusive, so
        // the last rim vertex repeats the first at 2π and closes the fan; segments 4 gives 6
        // vertices and 4 triangles.
        for (int i = 0; i <= segments; i++)
        {
            float angle = ((float)i / segments) * 2f * Mathf.PI;
            float x = Mathf.Cos(angle) * radius;
            float y = Mathf.Sin(angle) * radius;
            UIVertex vert = UIVertex.simpleVert;
            vert.position = new Vector3(x, y, 0);
            vert.color = color;
            vh.AddVert(vert);

            // Joins the center with rim vertices i-1 and i, at indices i and i+1.
            if (i > 0)
                vh.AddTriangle(0, i, i + 1);
        }
    }
    public void SetFilled(bool Filled)
    {
        filled = Filled;
        SetVerticesDirty();
    }

    public float LineThickness
    {
        get { return thickness; }
        set
        {
            thickness = value;
            SetVerticesDirty();
        }
    }

    /// <summary>
    /// 画空心圆圈
    /// </summary>
    /// <param name="vh"></param>
    void DrawRingCircle(VertexHelper vh)
    {
        // The band straddles the radius; radius 50 and thickness 2 give inner 49 and outer 51.
        float inner = radius - thickness * 0.5f;
        float outer = radius + thickness * 0.5f;

        for (int i = 0; i <= segments; i++)
        {
            float angle = (float)i / segments * 2f * Mathf.PI;
            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);

            UIVertex v1 = UIVertex.simpleVert;
            v1.position = new Vector3(cos * inner, sin * inner, 0);
            v1.color = color;
            vh.AddVert(v1);

            UIVertex v2 = UIVertex.simpleVert;
            v2.position = new Vector3(cos * outer, sin * outer, 0);
            v2.color = color;
            vh.AddVert(v2);

            if (i > 0)
            {
                // Each step adds inner at index 2i and outer at 2i+1. For i=1, idx 0 gives
                // triangles (0,2,1) and (2,3,1), one quad.
                int idx = (i - 1) * 2;
                vh.AddTriangle(idx, idx + 2, idx + 1);
                vh.AddTriangle(idx + 2, idx + 3, idx + 1);
            }
        }
    }

    public void ApplyColor(Color color)
    {
        // Setting the inherited color property lets Graphic mark the mesh for rebuild.
        this.color = color;
    }

    public float GetThickness()
    {
        return LineThickness;
    }
    public int SegmentCount
    {
        get { return segments; }
        set
        {
            // Three is the smallest closed polygon, and the floor keeps the angle division
            // nonzero.
            segments = Mathf.Max(3, value);
            SetVerticesDirty();
        }
    }

    public float GetRadius()
    {
        return CircleRadius;
    }
}
