/*
 * Fetches app requests addressed to a user with a GET on "/{user}/apprequests", the user
 * defaulting to "me". The type parameter lets callers receive their own FacebookRequest subclass.
 * Each "data" entry is built with new T_REQUEST() and filled by FromJSON, which also runs that
 * subclass's OnUpdate. The reply's paging cursors are kept in mPaging.
 */
using UnityEngine;
using Facebook;

namespace FacebookAPIs {
    [System.Serializable]
    public class GetRequests<T_REQUEST> : FacebookAPI where T_REQUEST : FacebookRequest, new() {
        private string mUserID;
        private T_REQUEST[] mRequests;
        /// <summary>
        /// Created once and never null. Each response clears it first, so a reply without "paging"
        /// leaves both cursors null.
        /// </summary>
        private FacebookPaging mPaging;
        public GetRequests() : this("me") {}

        public GetRequests(ST_Event<FacebookAPI> iCallback) : this("me", iCallback) {}

        public GetRequests(string iUserID) : this(iUserID, null) {}

        public GetRequests(string iUserID, ST_Event<FacebookAPI> iCallback) : base("FacebookAPI.GetRequests", HttpMethod.GET, iCallback) {
            mUserID = iUserID;
            mRequests = null;
            mPaging = new FacebookPaging();
        }

        public T_REQUEST[] GetFacebookRequests() {
            return mRequests;
        }

        public FacebookPaging GetPaging() {
            return mPaging;
        }

        protected override string GetEndpoint() {
            return string.Format("/{0}/apprequests", mUserID);
        }

        protected override void OnResponse(ST_JSONParameters iParameters) {
            // mRequests stays null when "data" is absent or the call failed.
            if (iParameters.Is("data")) {
                ST_JSONList aResult = iParameters.GetList("data");
                int aCount = aResult.GetCount();
                mRequests = new T_REQUEST[aCount];
                for (int i = 0;i < aCount;i++) {
                    mRequests[i] = new T_REQUEST();
                    mRequests[i].FromJSON(aResult.GetMap(i));
                }
            }
            mPaging.Clear();
            if (iParameters.Is("paging")) {
                mPaging.FromJSON(iParameters.GetMap("paging"));
            }
        }
    }
}
