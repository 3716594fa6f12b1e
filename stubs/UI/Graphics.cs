// Stand-in for Unity's UI graphics: UnityEngine.UI.Graphic, MaskableGraphic, Image, RawImage, Text and VertexHelper,
// and UnityEngine.UIVertex and CanvasRenderer. They hold their state (colour, sprite, fill, texture, text); nothing
// is drawn, so marking a graphic dirty does nothing and OnPopulateMesh is only a hook for subclasses.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color color;   // Color32 in Unity; Color is what callers assign
        public static UIVertex simpleVert = new UIVertex { position = Vector3.zero, color = new Color(1f, 1f, 1f, 1f) };
    }

    public sealed class CanvasRenderer : Component { }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> verts = new List<UIVertex>();
        private readonly List<int> indices = new List<int>();

        public void Clear() { verts.Clear(); indices.Clear(); }
        public void AddVert(UIVertex v) => verts.Add(v);
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = new Color(1f, 1f, 1f, 1f);
        [SerializeField] private bool m_RaycastTarget = true;
        [SerializeField] private Material m_Material;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }

        public virtual void SetNativeSize() { }
        public virtual void SetVerticesDirty() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = value < 0f ? 0f : value > 1f ? 1f : value; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }
}
