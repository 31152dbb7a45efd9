// Stand-in for the SuperScrollView list view, outside code that no registry serves: a small
// working replacement with only what GamePanel calls. The item prefabs are set on the view by the
// scene, as in the Inspector, each known by its name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SuperScrollView
{
    public class LoopListViewItem2 : MonoBehaviour
    {
        public bool IsInitHandlerCalled { get; set; }
    }

    /// <summary>
    /// A vertical list as tall as its RectTransform; it shows the items that fit, each made through
    /// the getter, and takes down those that leave the view.
    /// </summary>
    public class LoopListView2 : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] m_ItemPrefabs;
        private readonly List<LoopListViewItem2> m_Items = new List<LoopListViewItem2>();
        private Func<LoopListView2, int, LoopListViewItem2> m_OnGetItemByIndex;
        private int m_ItemTotalCount;
        private int m_ShownIndex;

        public void InitListView(int itemTotalCount, Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex)
        {
            m_OnGetItemByIndex = onGetItemByIndex;
            m_ItemTotalCount = itemTotalCount;
            MovePanelToItemIndex(0, 0);
        }

        public void SetListItemCount(int itemCount, bool resetPos)
        {
            m_ItemTotalCount = itemCount;
            MovePanelToItemIndex(resetPos ? 0 : m_ShownIndex, 0);
        }

        /// <summary>
        /// A new copy of the named prefab under the list.
        /// </summary>
        public LoopListViewItem2 NewListViewItem(string itemPrefabName)
        {
            GameObject item = Instantiate(m_ItemPrefabs.First(p => p.name == itemPrefabName), transform);
            item.SetActive(true);
            return item.GetComponent<LoopListViewItem2>();
        }

        /// <summary>
        /// Puts the item at offset from the top and fills the rest of the view with the items below
        /// and then above it, so that after a move to the last index the newest is at the bottom. An
        /// index out of range shows nothing.
        /// </summary>
        public void MovePanelToItemIndex(int itemIndex, float offset)
        {
            foreach (LoopListViewItem2 shown in m_Items)
            {
                Destroy(shown.gameObject);
            }
            m_Items.Clear();
            m_ShownIndex = itemIndex;
            if (itemIndex < 0 || itemIndex >= m_ItemTotalCount)
            {
                return;
            }
            float space = ((RectTransform)transform).sizeDelta.y - offset;
            for (int i = itemIndex; i < m_ItemTotalCount && space > 0; i++)
            {
                space -= Show(i, false);
            }
            space += offset;
            for (int i = itemIndex - 1; i >= 0 && space > 0; i--)
            {
                space -= Show(i, true);
            }
        }

        private float Show(int index, bool above)
        {
            LoopListViewItem2 item = m_OnGetItemByIndex(this, index);
            if (item == null)
            {
                return 0;
            }
            m_Items.Add(item);
            if (above)
            {
                item.transform.SetAsFirstSibling();
            }
            return ((RectTransform)item.transform).sizeDelta.y;
        }
    }
}
