/*
 * Presents the child controls of an XTabControl as a list of XTabPage objects, with no storage of
 * its own. Every add, insert, removal, lookup and enumeration is delegated to the owner's Controls
 * collection, so order and membership are whatever that collection holds. Children are cast to
 * XTabPage on access, so a child of another type makes Count and the indexer throw
 * InvalidCastException. There are two sizes: Count keeps only Normal pages, while CountAll covers
 * every child and bounds all index checks through IsValidIndex. Overloads taking a key or text
 * build a new XTabPage and route it through Add or Insert.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obrovio
{
    public class XTabPageCollection : ICollection, IList
    {
        #region Constructor

        /// <summary>
        /// The owner is required and stays fixed for the life of the collection; a null owner
        /// throws ArgumentNullException.
        /// </summary>
        public XTabPageCollection(XTabControl owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            _owner = owner;
        }

        #endregion

        #region Public Members

        [Browsable(false)]
        public int Count
        {
            get
            {
                // Counts only pages whose TabPageType is Normal, so Count can be lower than
                // CountAll and must not be used to check indexes against Controls.
                int count = 0;
                foreach (XTabPage page in _owner.Controls)
                    if (page.TabPageType == XTabPageType.Normal) count++;
                return count;
            }
        }
        /// <summary>
        /// Counts every child control regardless of page type; this is the bound used by
        /// IsValidIndex and ToArray.
        /// </summary>
        [Browsable(false)]
        public int CountAll => _owner.Controls.Count;
        // Collection consumers get every page, the range of the indexer and CopyTo.
        int ICollection.Count => CountAll;
        public bool IsSynchronized => false;
        /// <summary>
        /// SyncRoot is the collection itself and IsSynchronized reports false; no locking is done
        /// here.
        /// </summary>
        public object SyncRoot => this;
        public bool IsFixedSize => false;
        public bool IsReadOnly => false;
        /// <summary>
        /// Indexes run over all children in Controls order, including pages that Count leaves out.
        /// The setter replaces a page by removing the old one and then inserting the new one at the
        /// same index, so the old page has already left Controls when the new one goes in.
        /// </summary>
        public virtual XTabPage this[int index]
        {
            get
            {
                return (XTabPage)_owner.Controls[index];
            }
            set
            {
                RemoveAt(index);
                Insert(index, value);
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the key is null, empty or matches no child;
        /// otherwise returns the page at the index IndexOfKey gives.
        /// </summary>
        public virtual XTabPage this[string key]
        {
            get
            {
                if (!string.IsNullOrEmpty(key))
                {
                    int index = IndexOfKey(key);
                    if (IsValidIndex(index))
                        return this[index];
                }
                return null;
            }
        }

        public void Add(string text)
        {
            var item = new XTabPage() { Text = text };
            Add(item);
        }

        /// <summary>
        /// Null is rejected here; every other Add overload ends in this call, so a new page is
        /// always appended at the end of Controls.
        /// </summary>
        public void Add(XTabPage value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            _owner.Controls.Add(value);
        }

        /// <summary>
        /// The key becomes the control's Name, which is what IndexOfKey, the string indexer and
        /// RemoveByKey match against.
        /// </summary>
        public void Add(string key, string text)
        {
            var item = new XTabPage();
            item.Name = key;
            item.Text = text;
            Add(item);
        }

        public void Add(string key, string text, int imageIndex)
        {
            var item = new XTabPage();
            item.Name = key;
            item.Text = text;
            item.ImageIndex = imageIndex;
            Add(item);
        }

        public void Add(string key, string text, string imageKey)
        {
            var item = new XTabPage();
            item.Name = key;
            item.Text = text;
            item.ImageKey = imageKey;
            Add(item);
        }

        /// <summary>
        /// Pages are added one at a time in array order; a null element is rejected by
        /// Add(XTabPage) after the earlier elements have already been added.
        /// </summary>
        public void AddRange(XTabPage[] pages)
        {
            if (pages == null)
                throw new ArgumentNullException("pages");

            foreach (var page in pages)
                Add(page);
        }

        /// <summary>
        /// Removes every child, Normal or not.
        /// </summary>
        public virtual void Clear()
        {
            _owner.Controls.Clear();
        }

        /// <summary>
        /// Leaves tabPage as the only child. j is the slot to remove from: it is 0 until the kept
        /// page turns up at slot 0, then 1, so later pages are removed from behind it. The loop
        /// runs the original count of times because each pass either removes one page or steps past
        /// the kept one. If tabPage is not a child, every page is removed.
        /// </summary>
        public void ClearExcept(XTabPage tabPage)
        {
            var controls = _owner.Controls;
            int count = controls.Count;
            int j = 0;
            for (int i = 0; i < count; i++)
                if (controls[j] != tabPage)
                    controls.RemoveAt(j);
                else j = 1;
        }

        /// <summary>
        /// Same walk as the page overload, keeping a child whose Name equals name under ==, which
        /// is case-sensitive; when no child has that name, every page is removed.
        /// </summary>
        public void ClearExcept(string name)
        {
            var controls = _owner.Controls;
            int count = controls.Count;
            int j = 0;
            for (int i = 0; i < count; i++)
                if (controls[j].Name != name)
                    controls.RemoveAt(j);
                else j = 1;
        }

        /// <summary>
        /// Keeps only the page originally at index. Example with four pages and index 2: passes 0
        /// and 1 remove slot 0 twice, pass 2 meets the kept page at slot 0 and sets j to 1, and
        /// pass 3 removes the last page from slot 1. An index outside 0..CountAll-1 removes every
        /// page.
        /// </summary>
        public void ClearExcept(int index)
        {
            var controls = _owner.Controls;
            int count = controls.Count;
            int j = 0;
            for (int i = 0; i < count; i++)
                if (i != index)
                    controls.RemoveAt(j);
                else j = 1;
        }

        /// <summary>
        /// Unlike Contains(object), a null page throws instead of returning false.
        /// </summary>
        public bool Contains(XTabPage page)
        {
            if (page == null)
                throw new ArgumentNullException("page");

            return (IndexOf(page) != -1);
        }

        /// <summary>
        /// Searches every child, not just Normal pages; a key with no match gives false.
        /// </summary>
        public virtual bool ContainsKey(string key)
        {
            return IsValidIndex(IndexOfKey(key));
        }

        /// <summary>
        /// Enumerates every child control, including pages that Count leaves out.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _owner.Controls.GetEnumerator();
        }

        public int IndexOf(XTabPage page)
        {
            return _owner.Controls.IndexOf(page);
        }

        public virtual int IndexOfKey(string key)
        {
            return _owner.Controls.IndexOfKey(key);
        }

        public void Insert(int index, string text)
        {
            var item = new XTabPage() { Text = text };
            Insert(index, item);
        }

        /// <summary>
        /// The page is appended first and then moved with SetChildIndex. The range check runs after
        /// the append, so an index outside the new range leaves the page at the end instead of
        /// throwing. Example: with 3 pages, Insert(1, p) appends p at slot 3, CountAll becomes 4, 1
        /// is valid, so p moves to slot 1 and the old pages at slots 1 and 2 shift to 2 and 3.
        /// </summary>
        public void Insert(int index, XTabPage tabPage)
        {
            _owner.Controls.Add(tabPage);
            if (IsValidIndex(index))
                _owner.Controls.SetChildIndex(tabPage, index);
        }

        public void Insert(int index, string key, string text)
        {
            var item = new XTabPage();
            item.Name = key;
            item.Text = text;
            Insert(index, item);
        }

        /// <summary>
        /// ImageIndex here, and ImageKey in the next overload, are set after the page is placed in
        /// Controls, whereas the matching Add overloads set them before adding.
        /// </summary>
        public void Insert(int index, string key, string text, int imageIndex)
        {
            var item = new XTabPage();
            item.Name = key;
            item.Text = text;
            Insert(index, item);
            item.ImageIndex = imageIndex;
        }

        public void Insert(int index, string key, string text, string imageKey)
        {
            var item = new XTabPage();
            item.Name = key;
            item.Text = text;
            Insert(index, item);
            item.ImageKey = imageKey;
        }

        public void Remove(XTabPage value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            _owner.Controls.Remove(value);
        }

        public void RemoveAt(int index)
        {
            _owner.Controls.RemoveAt(index);
        }

        /// <summary>
        /// A key with no match is ignored rather than throwing.
        /// </summary>
        public virtual void RemoveByKey(string key)
        {
            int index = IndexOfKey(key);
            if (IsValidIndex(index))
                RemoveAt(index);
        }

        /// <summary>
        /// Sized by CountAll, so the array holds every child, not only the pages that Count counts.
        /// </summary>
        public XTabPage[] ToArray()
        {
            XTabPage[] controls = new XTabPage[CountAll];
            CopyTo(controls, 0);
            return controls;
        }

        /// <summary>
        /// With no children it returns before touching array, so in that case neither array nor
        /// index is checked.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            if (CountAll <= 0) return;
            _owner.Controls.CopyTo(array, index);
        }

        /// <summary>
        /// Any value that is not an XTabPage, not only null, throws ArgumentNullException; the
        /// returned position is looked up after the append.
        /// </summary>
        public int Add(object value)
        {
            XTabPage tabPage = value as XTabPage;
            if (tabPage == null)
                throw new ArgumentNullException("value");

            Add(tabPage);
            return IndexOf(tabPage);
        }

        /// <summary>
        /// Null and non-pages give false, because the throwing Contains(XTabPage) is reached only
        /// with a real page.
        /// </summary>
        public bool Contains(object value)
        {
            XTabPage tabPage = value as XTabPage;
            return (tabPage != null ? Contains(tabPage) : false);
        }

        public int IndexOf(object value)
        {
            XTabPage tabPage = value as XTabPage;
            if (tabPage != null)
                return IndexOf(tabPage);

            return -1;
        }

        /// <summary>
        /// Null and non-pages are ignored without error.
        /// </summary>
        public void Remove(object value)
        {
            XTabPage tabPage = value as XTabPage;
            if (tabPage != null)
                Remove(tabPage);
        }

        #endregion

        #region Explicit Interface Implementation

        /// <summary>
        /// Same type rule as Add(object): anything that is not an XTabPage throws
        /// ArgumentNullException before any insert happens.
        /// </summary>
        void IList.Insert(int index, object value)
        {
            XTabPage tabPage = value as XTabPage;
            if (tabPage == null)
                throw new ArgumentNullException("value");

            Insert(index, tabPage);
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                XTabPage page = value as XTabPage;
                if (page == null)
                    throw new ArgumentNullException("value");

                this[index] = page;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Bounds checks use CountAll, so an index counts every child, matching the indexer over
        /// Controls.
        /// </summary>
        private bool IsValidIndex(int index)
        {
            return ((index >= 0) && (index < CountAll));
        }

        #endregion

        #region Private Members

        /// <summary>
        /// The XTabControl whose Controls hold the pages; assigned once, by the constructor.
        /// </summary>
        private XTabControl _owner;

        #endregion
    }
}
