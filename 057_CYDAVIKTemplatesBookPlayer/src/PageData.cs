using UnityEngine;
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// The <see cref="PageData"/> class stores information regarding a page in the book as well as it's linked page features
    /// </summary>
    [JsonObjectAttribute(MemberSerialization.OptIn)]
    public class PageData : ICardData
    {
        /// <summary>
        /// The <see cref="Id"/> property keeps track of what Id is associated with this Page
        /// </summary>
        public int Id => _id;

        /// <summary>
        /// The <see cref="AddressableKey"/> property holds a reference to the prefab that is loaded in for this specific Page
        /// </summary>
        public string AddressableKey => _addressableKey;

        /// <summary>
        /// The <see cref="NextPageId"/> property keeps track of the Id of the Page to go next
        /// </summary>
        public int NextPageId => _nextPageId;

        /// <summary>
        /// The <see cref="PreviousPageId"/> property keeps track of the Id of the Page to go to as the previous one
        /// </summary>
        public int PreviousPageId => _previousPageId;

        /// <summary>
        /// The <see cref="HasSeen"/> flag is a toggle for determining if this page has been viewed already
        /// </summary>
        public bool HasSeen { get; set; }

        /// <summary>
        /// The <see cref="HasFinishedReading"/> flag is whether all or current reading iteration has finished
        /// </summary>
        public bool HasFinishedReading { get; set; }

        /// <summary>
        /// The <see cref="HasFinishedAll"/> flag is whether all iterations have been completed. This allows for the next
        /// page navigation arrow to appear.
        /// </summary>
        public bool HasFinishedAll { get; set; }

        /// <summary>
        /// The <see cref="HasCollectedProgress"/> flag is whether the progress of this page has been recorded.
        /// </summary>
        public bool HasCollectedProgress { get; set; }

        /// <summary>
        /// The <see cref="IsFirstPage"/> flag is telling you whether this page index is is first in the (list )
        /// </summary>
        public bool IsFirstPage { get; private set; }

        /// <summary>
        /// The <see cref="IsLastPage"/> flag is telling you whether this page index is last in the (list )
        /// </summary>
        public bool IsLastPage { get; private set; }

        /// <summary>
        /// The <see cref="ShouldPersist"/> property flags whether this page should be held between data initial setup and being played.
        /// Mostly for save/resume purposes.  
        /// </summary>
        public bool ShouldPersist { get; set; }

        /// <summary>
        /// Initializes this instance to prepare for being used within
        /// a sequence of pages.
        /// </summary>
        /// <param name="index"> The 0-based index of this page within the page order. </param>
        /// <param name="totalPageCount"> The total number of pages in the page order. </param>
        public void Initialize(int index, int totalPageCount)
        {
            // The position flags come from the index in page order, not from Id. With a single
            // page, both flags are true.
            IsFirstPage = index == 0;
            // Example: with totalPageCount 5, only index 4 is the last page.
            IsLastPage = index == totalPageCount - 1;
        }

        /// <summary>
        /// Because of MemberSerialization.OptIn, only members marked JsonProperty are read from
        /// JSON. The runtime flags such as HasSeen, HasFinishedAll and HasCollectedProgress always
        /// start false.
        /// </summary>
        [JsonProperty(nameof(Id))]
        protected int _id = -1;

        /// <summary>
        /// When the JSON omits this field, the key stays an empty string.
        /// </summary>
        [JsonProperty(nameof(AddressableKey))]
        protected string _addressableKey = string.Empty;

        /// <summary>
        /// When the JSON omits these links, they keep the default of -1.
        /// </summary>
        [JsonProperty(nameof(NextPageId))]
        protected int _nextPageId = -1;

        [JsonProperty(nameof(PreviousPageId))]
        protected int _previousPageId = -1;
    }
}
