/*
 * Fetches a user's friend list with a GET on "/{user}/friends", where the user defaults to "me".
 * OnResponse turns each map in the reply's "data" list into a FacebookUser. GetFacebookUsers
 * returns that array once the call has finished.
 */
using UnityEngine;
using Facebook;

namespace FacebookAPIs {
    [System.Serializable]
    public class GetFriends : FacebookAPI {
        private string mUserID;
        private FacebookUser[] mFriends;
        public GetFriends() : this("me") {}

        public GetFriends(ST_Event<FacebookAPI> iCallback) : this("me", iCallback) {}

        public GetFriends(string iUserID) : this(iUserID, null) {}

        public GetFriends(string iUserID, ST_Event<FacebookAPI> iCallback) : base("FacebookAPI.GetFriends", HttpMethod.GET, iCallback) {
            mUserID = iUserID;
            mFriends = null;
        }

        public FacebookUser[] GetFacebookUsers() {
            return mFriends;
        }

        protected override string GetEndpoint() {
            return string.Format("/{0}/friends", mUserID);
        }

        protected override void OnResponse(ST_JSONParameters iParameters) {
            // Without a "data" key, or on error, mFriends stays null. An empty list gives an empty
            // array, and an entry lacking id or name stays a cleared user whose Is() is false.
            if (iParameters.Is("data")) {
                ST_JSONList aResult = iParameters.GetList("data");
                int aCount = aResult.GetCount();
                mFriends = new FacebookUser[aCount];
                for (int i = 0;i < aCount;i++) {
                    mFriends[i] = new FacebookUser();
                    mFriends[i].FromJSON(aResult.GetMap(i));
                }
            }
        }
    }
}
