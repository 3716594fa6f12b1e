// Stand-in for the open-source LoopScrollRect plug-in (UnityEngine.UI): a scroll list whose cells come from a
// prefab source and are filled by a data source. Nothing is scrolled on screen, so RefillCells gives back the cells
// it holds and then makes one cell per item (totalCount) under the content, each filled through the data source.
// The cells are the content's children.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface LoopScrollPrefabSource
    {
        GameObject GetObject(int index);
        void ReturnObject(Transform trans);
    }

    public interface LoopScrollDataSource
    {
        void ProvideData(Transform transform, int idx);
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LoopScrollRectBase : UIBehaviour
    {
        [SerializeField] protected RectTransform m_Content;
        [NonSerialized] public LoopScrollPrefabSource prefabSource;
        [NonSerialized] public LoopScrollDataSource dataSource;
        public int totalCount;

        public RectTransform content { get => m_Content; set => m_Content = value; }

        // No scene file wires the content: a live list without one gets a "Content" child, as a scroll view has.
        private void Awake()
        {
            if (m_Content != null) return;
            var go = new GameObject("Content");
            go.transform.SetParent(transform, false);
            m_Content = go.AddComponent<RectTransform>();
        }

        // The scroll position along the list, 0 at the start and 1 at the end.
        public float normalizedPosition { get; set; }

        public void RefillCells(int startItem = 0, float contentOffset = 0f)
        {
            for (int i = m_Content.childCount - 1; i >= 0; i--) prefabSource.ReturnObject(m_Content.GetChild(i));
            for (int i = Math.Max(0, startItem); i < totalCount; i++)
            {
                Transform cell = prefabSource.GetObject(i).transform;
                cell.SetParent(m_Content, false);
                dataSource.ProvideData(cell, i);
            }
        }
    }

    public class LoopScrollRect : LoopScrollRectBase { }
}
