/*
 * Sends app requests through the SDK's request dialog rather than a Graph call. Process passes all
 * settings to FB.AppRequest and polls IsResult until OnResult has parsed the reply. The recipient
 * IDs in the reply's "to" list are then available from GetSentIDs. The constructors chain down to
 * the full one, filling what they omit with defaults.
 */
using UnityEngine;
using System.Collections;
using Facebook;

namespace FacebookAPIs {
    [System.Serializable]
    public class SendRequest : FacebookAPI {
        private string mMessage;
        private string[] mUserIDs;
        private string mFilters;
        private string[] mExcludeIDs;
        /// <summary>
        /// Nullable so that no limit can be passed to the SDK.
        /// </summary>
        private int? mMaxRecipients;
        private string mData;
        private string mTitle;
        /// <summary>
        /// Filled only from the reply; null until then, and null if the reply has no "to" list.
        /// </summary>
        private string[] mSentIDs;
        public SendRequest(string iMessage, string iData, string iTitle) : this(iMessage, iData, iTitle, null) {}

        public SendRequest(string iMessage, string iData, string iTitle, ST_Event<FacebookAPI> iCallback) : this(iMessage, null, iData, iTitle, iCallback) {}

        public SendRequest(string iMessage, string[] iUserIDs, string iData, string iTitle) : this(iMessage, iUserIDs, iData, iTitle, null) {}

        public SendRequest(string iMessage, string[] iUserIDs, string iData, string iTitle, ST_Event<FacebookAPI> iCallback) : this(iMessage, iUserIDs, null, iData, iTitle, iCallback) {}

        /// <summary>
        /// Every shorter form ends here. Filters become an empty string and the recipient limit
        /// stays null. Forms without user IDs or exclude IDs pass null for them.
        /// </summary>
        public SendRequest(string iMessage, string[] iUserIDs, string[] iExcludeIDs, string iData, string iTitle, ST_Event<FacebookAPI> iCallback) : this(iMessage, iUserIDs, string.Empty, iExcludeIDs, null, iData, iTitle, iCallback) {}

        public SendRequest(string iMessage, string[] iUserIDs, string iFilters, string[] iExcludeIDs, int? iMaxRecipients, string iData, string iTitle) : this(iMessage, iUserIDs, iFilters, iExcludeIDs, iMaxRecipients, iData, iTitle, null) {}

        /// <summary>
        /// HttpMethod.GET only satisfies the base constructor; the overridden Process does not use
        /// it.
        /// </summary>
        public SendRequest(string iMessage, string[] iUserIDs, string iFilters, string[] iExcludeIDs, int? iMaxRecipients, string iData, string iTitle, ST_Event<FacebookAPI> iCallback) : base("FacebookAPI.SendRequest", HttpMethod.GET, iCallback) {
            mMessage = iMessage;
            mUserIDs = iUserIDs;
            mFilters = iFilters;
            mExcludeIDs = iExcludeIDs;
            mMaxRecipients = iMaxRecipients;
            mData = iData;
            mTitle = iTitle;
            mSentIDs = null;
        }

        public string[] GetSentIDs() {
            return mSentIDs;
        }

        protected override IEnumerator Process() {
            FB.AppRequest(mMessage, mUserIDs, mFilters, mExcludeIDs, mMaxRecipients, mData, mTitle, OnResult);
            while (!IsResult()) {
                yield return null;
            }
        }

        protected override void OnResponse(ST_JSONParameters iParameters) {
            if (iParameters.Is("to")) {
                ST_JSONList aResult = iParameters.GetList("to");
                int aCount = aResult.GetCount();
                mSentIDs = new string[aCount];
                for (int i = 0;i < aCount;i++) {
                    mSentIDs[i] = aResult.GetString(i);
                }
            }
        }
    }
}
