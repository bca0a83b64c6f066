using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// Represents a collection of tab pages within an <see cref="XTabControl"/>, supporting both indexed and keyed access, addition, removal,
    /// and enumeration of tab pages.
    /// </summary>
    /// <remarks>XTabPageCollection provides methods for managing tab pages similar to those in standard Windows Forms collections,
    /// including support for adding, inserting, removing, and searching for tab pages by index or key. All modifications are reflected in the
    /// associated XTabControl's display.</remarks>
    public class XTabPageCollection : IList
    {
        /// <summary>
        /// Every operation goes straight to this control's Controls collection; the collection
        /// holds no list of its own, so indexes here are child-control indexes.
        /// </summary>
        private XTabControl owner;

        /// <summary>
        /// Initializes a new instance of the XTabPageCollection class that is associated with the specified tab control.
        /// </summary>
        /// <remarks>The XTabPageCollection provides methods for managing tab pages within the specified
        /// tab control. All modifications to the collection are reflected in the associated XTabControl
        /// instance.</remarks>
        /// <param name="owner">The XTabControl instance that owns this tab page collection. Cannot be null.</param>
        public XTabPageCollection(XTabControl owner)
        {
            // Null check
            if (owner is null)
            {
                // Throw exception
                throw new ArgumentNullException(nameof(owner));
            }

            // Store owner
            this.owner = owner;
        }

        /// <summary>
        /// Gets the number of visible tab pages in the collection.
        /// </summary>
        [Browsable(false)]
        public int Count
        {
            // Only pages whose TabPageType is VisiblePage are counted, so Count can be smaller
            // than CountAll and must not be used to bound an index into this collection.
            get
            {
                // Count
                int count = 0;

                // Each child is cast to XTabPage, so any other control type added to the owner
                // makes this getter throw InvalidCastException.
                foreach (var page in owner.Controls)
                    // Check page type
                    if (((XTabPage)page).TabPageType == XTabPageType.VisiblePage)
                        // Increase count
                        count++;

                // Return count
                return count;
            }
        }

        /// <summary>
        /// Gets the total number of tab pages contained in the collection, including hidden and disabled pages.
        /// </summary>
        /// <remarks>The count includes all tab pages, regardless of their visibility or enabled state.
        /// Use this property to determine how many pages are present in the collection at any given time.</remarks>
        [Browsable(false)]
        public int CountAll => owner.Controls.Count;

        /// <summary>
        /// Gets the total number of tab pages for collection consumers, matching the range of the indexer and CopyTo.
        /// </summary>
        int ICollection.Count => CountAll;

        /// <summary>
        /// Gets a value indicating whether access to the associated collection is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized => false;

        /// <summary>
        /// Gets an object that can be used to synchronize access to the collection.
        /// </summary>
        public object SyncRoot => this;

        /// <summary>
        /// Gets a value indicating whether the collection has a fixed size.
        /// </summary>
        public bool IsFixedSize => false;

        /// <summary>
        /// Gets a value indicating whether the collection is read-only.
        /// </summary>
        public bool IsReadOnly => false;

        /// <summary>
        /// Gets or sets the tab page at the specified index within the tab control.
        /// </summary>
        /// <param name="index">The zero-based index of the tab page to get or set.</param>
        /// <returns>The tab page located at the specified index.</returns>
        public virtual XTabPage this[int index]
        { 
            // The index runs over all child controls, hidden pages included, so valid values are 0
            // to CountAll - 1, not 0 to Count - 1.
            get => (XTabPage)(owner.Controls[index]);
            // Removal happens before insertion, so the old page at index leaves the controls
            // first; an out-of-range index throws in RemoveAt before anything is inserted.
            set
            {
                // Remove
                this.RemoveAt(index);

                // Insert
                this.Insert(index, value);
            }
        }
        /// <summary>
        /// Gets or sets the tab page associated with the specified key.
        /// </summary>
        /// <param name="key">The unique identifier of the tab page to retrieve or assign. Cannot be null.</param>
        /// <returns>The tab page associated with the specified key.</returns>
        public virtual XTabPage this[string key]
        {
            // Null or empty keys and keys with no match give null rather than throwing, unlike the
            // integer indexer.
            get
            {
                // Null/Empty check
                if (string.IsNullOrEmpty(key)) 
                    // Return
                    return null;

                // Get index of key
                var index = IndexOfKey(key);

                // Index check
                if (IsValidIndex(index)) 
                    // Return
                    return this[index];

                // Return
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the tab page at the specified index within the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the tab page to get or set.</param>
        /// <returns>An object representing the tab page at the specified index.</returns>
        object IList.this[int index] 
        { 
                // The untyped indexer forwards to the typed one, so it has the same range rules.
                get => this[index];
                // A null value or a value that is not an XTabPage is rejected with
                // ArgumentNullException before anything is removed, so the collection is not
                // changed in that case.
                set
                {
                    // Value convert
                    var xTabPage = value as XTabPage;

                    // Null check
                    if (xTabPage is null)
                    {
                        // Throw new exception
                        throw new ArgumentNullException(nameof(value));
                    }

                    // Set
                    this[index] = xTabPage;
                }
        }

        /// <summary>
        /// Adds a new tab page with the specified text to the collection.
        /// </summary>
        /// <param name="text">The text to display on the new tab page.</param>
        public void Add(string text)
        {
            // Create new
            XTabPage xTabPage = new XTabPage();

            // Set text
            xTabPage.Text = text;

            // Add to self
            Add(xTabPage);
        }

        /// <summary>
        /// Adds the specified tab page to the collection.
        /// </summary>
        /// <param name="value">The tab page to add to the collection. Cannot be null.</param>
        public void Add(XTabPage value)
        {
            // Null check
            if (value is null)
            {
                // Adding a null control to the owner is never attempted; the check stops it here.
                throw new ArgumentNullException(nameof(value));
            }

            // Add to controls
            owner.Controls.Add(value);
        }

        /// <summary>
        /// Adds a new tab page with the specified key and text to the collection.
        /// </summary>
        /// <param name="key">The unique key to assign to the new tab page. This key can be used to retrieve the tab page later.</param>
        /// <param name="text">The text to display for the new tab page.</param>
        public void Add(string key, string text)
        {
            // Create new
            XTabPage xTabPage = new XTabPage();

            // Set name
            xTabPage.Name = key;

            // Set text
            xTabPage.Text = text;

            // Add
            Add(xTabPage);
        }

        /// <summary>
        /// Adds a new tab page with the specified key, text, and image displayed at the specified index to the collection.
        /// </summary>
        /// <param name="key">The unique key to assign to the new tab page.</param>
        /// <param name="text">The text to display on the new tab page.</param>
        /// <param name="imageIndex">The zero-based index of the image in the image list to associate with the tab page.</param>
        public void Add(string key, string text, int imageIndex)
        {
            // Create new
            XTabPage xTabPage = new XTabPage();

            // Set name
            xTabPage.Name = key;

            // Set text
            xTabPage.Text = text;

            // Set 
            xTabPage.ImageIndex = imageIndex;

            // Add
            Add(xTabPage);
        }

        /// <summary>
        /// Adds a new tab page with the specified key, text, and image to the collection.
        /// </summary>
        /// <param name="key">The unique key to assign to the new tab page.</param>
        /// <param name="text">The text to display on the tab page.</param>
        /// <param name="imageKey">The key of the image to display on the tab page.</param>
        public void Add(string key, string text, string imageKey)
        {
            // Create new
            XTabPage xTabPage = new XTabPage();

            // Set name
            xTabPage.Name = key;

            // Set text
            xTabPage.Text = text;

            // Set 
            xTabPage.ImageKey = imageKey;

            // Add
            Add(xTabPage);
        }

        /// <summary>
        /// Adds a range of tab pages to the collection.
        /// </summary>
        /// <param name="pages">An array of XTabPage objects to add. Each element must not be null.</param>
        /// <exception cref="ArgumentNullException">Thrown if the pages array is null.</exception>
        public void AddRange(XTabPage[] pages)
        {
            // Only a null array is rejected here; a null element is caught by Add, which throws.
            if (pages is null)
            {
                // Pages added before a throwing element stay in the collection, because no
                // rollback is done.
                throw new ArgumentNullException(nameof(pages));
            }

            // Pages go in one by one in array order, so each lands after the pages already
            // present.
            foreach (XTabPage page in pages)
            {
                // Each page goes through the null-checked Add, so one null element stops the loop.
                Add(page);
            }
        }

        /// <summary>
        /// Removes all tab pages from the collection.
        /// </summary>
        public virtual void Clear() => owner.Controls.Clear();

        /// <summary>
        /// Removes all tab pages except the specified one from the collection.
        /// </summary>
        /// <remarks>This method leaves only the specified tab page in the collection and removes all
        /// others. If the specified tab page is not present in the collection, all tab pages will be
        /// removed.</remarks>
        /// <param name="tabPage">The tab page to retain in the collection. All other tab pages will be removed.</param>
        public void ClearExcept(XTabPage tabPage)
        {
            // Controls collection
            Control.ControlCollection controls = owner.Controls;

            // Get count
            var count = controls.Count;

            // Index of the next page to remove
            int removeIndex = 0;

            // Loop
            for (int i = 0; i < count; i++)
            {
                // Check
                if (controls[removeIndex] == tabPage)
                {
                    // Keep the page, remove the ones after it
                    removeIndex = 1;
                    // Once the kept page sits at slot 0, later removals must target slot 1 so the
                    // kept page is skipped. The loop runs count times and removes count - 1 pages,
                    // leaving only the kept page. If tabPage is absent, every pass removes slot 0
                    // and the collection ends empty.
                    continue;
                }

                // Remove
                controls.RemoveAt(removeIndex);
            }

        }
        /// <summary>
        /// Removes all tab pages except the one whose name matches the specified value.
        /// </summary>
        /// <remarks>All tab pages whose names do not match <paramref name="name"/> will be removed. The
        /// matching is case-sensitive and applies to the tab page's Name property.</remarks>
        /// <param name="name">The name of the tab page to retain. All other tab pages will be removed.</param>
        public void ClearExcept(string name)
        {
            // Controls collection
            Control.ControlCollection controls = owner.Controls;

            // Get count
            var count = controls.Count;

            // Index of the next page to remove
            int removeIndex = 0;

            // Loop
            for (int i = 0; i < count; i++)
            {
                // Check
                if (controls[removeIndex].Name == name)
                {
                    // Keep the page, remove the ones after it
                    removeIndex = 1;
                    // Works as the page-based overload does: the first page whose Name equals name
                    // is kept and the rest are removed. Equality is ordinal, so the match is
                    // case-sensitive. If no name matches, all pages are removed.
                    continue;
                }

                // Remove
                controls.RemoveAt(removeIndex);
            }
        }

        /// <summary>
        /// Removes all items from the collection except the one at the specified index.
        /// </summary>
        /// <remarks>All elements except the one at <paramref name="index"/> are removed from the
        /// collection. This operation modifies the collection in place.</remarks>
        /// <param name="index">The zero-based index of the element to retain in the collection. All other elements will be removed.</param>
        public void ClearExcept(int index)
        {
            // Controls collection
            Control.ControlCollection controls = owner.Controls;

            // Get count
            var count = controls.Count;

            // Index of the next page to remove
            int removeIndex = 0;

            // Loop
            for (int i = 0; i < count; i++)
            {
                // Check
                if (i == index)
                {
                    // Keep the page, remove the ones after it
                    removeIndex = 1;
                    // Here i counts passes, not live positions, so it is compared with the
                    // original index. Example with count 4 and index 2: passes 0 and 1 remove slot
                    // 0, pass 2 keeps the page now at slot 0, and pass 3 removes slot 1. An index
                    // outside 0..count-1 removes every page.
                    continue;
                }

                // Remove
                controls.RemoveAt(removeIndex);
            }
        }

        /// <summary>
        /// Determines whether the specified tab page is contained in the collection.
        /// </summary>
        /// <param name="page">The tab page to locate in the collection. Cannot be null.</param>
        /// <returns>true if the specified tab page is found in the collection; otherwise, false.</returns>
        public bool Contains(XTabPage page)
        {
            // Null check
            if (page is null)
            {
                // Throw
                throw new ArgumentNullException(nameof(page));
            }

            // Get index
            int index = IndexOf(page);

            // Return
            return (index != -1);
        }

        /// <summary>
        /// Determines whether the collection contains a tab page with the specified key.
        /// </summary>
        /// <param name="key">The key of the tab page to locate in the collection. Cannot be null.</param>
        /// <returns>true if the collection contains a tab page with the specified key; otherwise, false.</returns>
        public virtual bool ContainsKey(string key) => IsValidIndex(IndexOfKey(key));
        
        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An IEnumerator object that can be used to iterate through the collection.</returns>
        public IEnumerator GetEnumerator() => owner.Controls.GetEnumerator();

        /// <summary>
        /// Returns the zero-based index of the specified XTabPage within the collection.
        /// </summary>
        /// <param name="page">The XTabPage to locate in the collection.</param>
        /// <returns>The zero-based index of the specified page if found; otherwise, -1.</returns>
        public int IndexOf(XTabPage page) => owner.Controls.IndexOf(page);

        /// <summary>
        /// Returns the zero-based index of the first tab page with the specified key.
        /// </summary>
        /// <param name="key">The name of the tab page to locate. The comparison is case-insensitive.</param>
        /// <returns>The zero-based index of the first tab page whose name matches the specified value; or -1 if no matching tab page
        /// is found.</returns>
        public virtual int IndexOfKey(string key) => owner.Controls.IndexOfKey(key);

        /// <summary>
        /// Inserts a new tab page with the specified text at the given index position.
        /// </summary>
        /// <param name="index">The zero-based index at which the new tab page should be inserted. Must be between 0 and the number of tab
        /// pages inclusive.</param>
        /// <param name="text">The text to display on the new tab page.</param>
        public void Insert(int index, string text)
        {
            // Create new page
            XTabPage xTabPage = new XTabPage();

            // Set text
            xTabPage.Text = text;

            // Insert
            Insert(index, xTabPage);
        }

        /// <summary>
        /// Inserts the specified tab page at the zero-based index position within the collection.
        /// </summary>
        /// <remarks>If the specified index is less than zero or greater than the number of tab pages,
        /// the tab page is inserted at the end of the collection.</remarks>
        /// <param name="index">The zero-based index at which the tab page should be inserted. If the index is less than zero or greater than
        /// the number of tab pages, the tab page is added to the end of the collection.</param>
        /// <param name="tabPage">The XTabPage instance to insert into the collection. Cannot be null.</param>
        public void Insert(int index, XTabPage tabPage)
        {
            // Add
            this.owner.Controls.Add(tabPage);

            // Index check
            if (IsValidIndex(index))
            {
                // Set child index
                owner.Controls.SetChildIndex(tabPage, index);
            }
        }

        /// <summary>
        /// Inserts a new tab page with the specified key and text at the given index in the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which the new tab page should be inserted. Must be between 0 and the number of
        /// tab pages inclusive.</param>
        /// <param name="key">The unique key to assign to the new tab page. This key can be used to retrieve the tab page later.</param>
        /// <param name="text">The text to display on the new tab page.</param>
        public void Insert(int index, string key, string text)
        {
            // Create new
            XTabPage xTabPage = new XTabPage();

            // Set name
            xTabPage.Name = key;

            // Set text
            xTabPage.Text = text;

            // Insert
            Insert(index, xTabPage);
        }

        /// <summary>
        /// Inserts a new tab page with the specified key, text, and image at the given index in the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which the new tab page should be inserted. Must be between 0 and the number of
        /// tab pages inclusive.</param>
        /// <param name="key">The unique key to assign to the new tab page. This key can be used to retrieve the tab page later.</param>
        /// <param name="text">The text to display on the new tab page.</param>
        /// <param name="imageIndex">The zero-based index of the image in the image list to associate with the tab page.</param>
        public void Insert(int index, string key, string text, int imageIndex)
        {
            // Create new
            XTabPage xTabPage = new XTabPage();

            // Set name
            xTabPage.Name = key;

            // Set text
            xTabPage.Text = text;

            // Insert
            Insert(index, xTabPage);

            // Set image
            xTabPage.ImageIndex = imageIndex;
        }

        /// <summary>
        /// Inserts a new tab page with the specified key, text, and image at the given index in the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which the new tab page should be inserted. Must be between 0 and the number of
        /// tab pages inclusive.</param>
        /// <param name="key">The unique key to assign to the new tab page. This key can be used to retrieve the tab page later.</param>
        /// <param name="text">The text to display on the new tab page.</param>
        /// <param name="imageKey">The key of the image to display on the tab page.</param>
        public void Insert(int index, string key, string text, string imageKey)
        {
            // Create new
            XTabPage xTabPage = new XTabPage();

            // Set name
            xTabPage.Name = key;

            // Set text
            xTabPage.Text = text;

            // Insert
            Insert(index, xTabPage);

            // Set image
            xTabPage.ImageKey = imageKey;
        }

        /// <summary>
        /// Removes the specified tab page from the collection.
        /// </summary>
        /// <param name="value">The tab page to remove. Cannot be null.</param>
        /// <exception cref="ArgumentNullException">Thrown if the value parameter is null.</exception>
        public void Remove(XTabPage value)
        {
            // Null check
            if (value is null)
            {
                // Remove on a page that is not a child is passed on to the controls collection,
                // which does nothing in that case; only null is rejected here.
                throw new ArgumentNullException(nameof(value));
            }

            // Remove
            owner.Controls.Remove(value);
        }

        /// <summary>
        /// Removes the tab page at the specified index from the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the tab page to remove. Must be greater than or equal to 0 and less than the total
        /// number of tab pages.</param>
        public void RemoveAt(int index) => owner.Controls.RemoveAt(index);

        /// <summary>
        /// Removes the tab page with the specified key from the collection.
        /// </summary>
        /// <remarks>If no tab page with the specified key exists, the method does nothing. After removal,
        /// the indices of the remaining tab pages are updated accordingly.</remarks>
        /// <param name="key">The key of the tab page to remove. Cannot be null or empty.</param>
        public virtual void RemoveByKey(string key)
        {
            // Get index
            int index = IndexOfKey(key);

            // Index check
            if (IsValidIndex(index))
            {
                // Remove
                RemoveAt(index);
            }
        }

        /// <summary>
        /// Returns a copy of all tab pages in the collection as an array.
        /// </summary>
        /// <remarks>Modifying the returned array does not affect the original collection.</remarks>
        /// <returns>An array of <see cref="XTabPage"/> objects representing the tab pages currently in the collection.</returns>
        public XTabPage[] ToArray()
        {
            // XTabPage array
            XTabPage[] array = new XTabPage[CountAll];

            // Copy
            ((ICollection)this).CopyTo(array, 0);

            // Return array
            return array;
        }

        /// <summary>
        /// Copies all tab pages from the collection to the specified array, starting at the given index.
        /// </summary>
        /// <param name="array">The destination array to which the tab pages are copied. Must be one-dimensional and compatible with the tab
        /// page type.</param>
        /// <param name="index">The zero-based index in the destination array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // The guard skips the copy when there are no pages, so an empty collection leaves the
            // destination array as it was. ToArray sizes its array with CountAll so hidden pages
            // fit.
            if (CountAll > 0)
            {
                // Copy
                owner.Controls.CopyTo(array, index);
            }
        }

        /// <summary>
        /// Adds an XTabPage object to the associated XTabControl and returns the index of the newly added tab page.
        /// </summary>
        /// <param name="value">The XTabPage instance to add. Cannot be null.</param>
        /// <returns>The zero-based index of the added XTabPage within the collection.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="value"/> is null.</exception>
        public int Add(object value)
        {
            // Value convert
            var xTabPage = value as XTabPage;

            // Null check
            if (xTabPage is null)
            {
                // Throw
                throw new ArgumentNullException(nameof(value));
            }

            // Add
            Add(xTabPage);

            // Return
            return IndexOf(xTabPage);
        }

        /// <summary>
        /// Determines whether the specified value exists in the collection.
        /// </summary>
        /// <param name="value">The value to locate in the collection. Must be of type XTabPage.</param>
        /// <returns>true if the specified value is found in the collection; otherwise, false.</returns>
        public bool Contains(object value)
        {
            // Value convert
            var xTabPage = value as XTabPage;

            // Return
            return xTabPage is not null && Contains(xTabPage);
        }
        /// <summary>
        /// Returns the zero-based index of the specified XTabPage in the collection.
        /// </summary>
        /// <param name="value">The XTabPage to locate in the collection.</param>
        /// <returns>The zero-based index of the specified XTabPage if it is found in the collection; otherwise, -1.</returns>
        public int IndexOf(object value)
        {
            // Value convert
            var xTabPage = value as XTabPage;

            // Null check
            if (xTabPage is not null)
            {
                // Get index of page
                return IndexOf(xTabPage);
            }

            // Return
            return -1;
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which the element should be inserted.</param>
        /// <param name="value">The element to insert. Must be a non-null XTabPage instance.</param>
        /// <exception cref="ArgumentNullException">Thrown if the specified value is null.</exception>
        void IList.Insert(int index, object value)
        {
            // Value convert
            var xTabPage = value as XTabPage;

            // Null check
            if (xTabPage is null)
            {
                // Throw
                throw new ArgumentNullException(nameof(value));
            }

            // Insert into 
            Insert(index, xTabPage);
        }

        /// <summary>
        /// Removes the specified object from the collection if it is an XTabPage.
        /// </summary>
        /// <param name="value">The object to remove from the collection. Must be of type XTabPage.</param>
        public void Remove(object value)
        {
            // Value convert
            var page = value as XTabPage;

            // Null check
            if (page is not null)
            {
                // Remove
                Remove(page);
            }
        }
        /// <summary>
        /// Determines whether the specified index is within the valid range for the collection.
        /// </summary>
        /// <param name="index">The zero-based index to validate against the collection bounds.</param>
        /// <returns>true if the index is greater than or equal to zero and less than the total number of items in the collection;
        /// otherwise, false.</returns>
        private bool IsValidIndex(int index) => index >= 0 && index < CountAll;
    }
}
