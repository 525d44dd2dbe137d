/*
 * Reads one user's profile with a GET on "/{user}", the user defaulting to "me", and fills the
 * FacebookUser made in the constructor.
 */
using UnityEngine;
using Facebook;

namespace FacebookAPIs {
    [System.Serializable]
    public class GetUser : FacebookAPI {
        private string mUserID;
        private FacebookUser mUser;

        public GetUser() : this("me") {}

        public GetUser(ST_Event<FacebookAPI> iCallback) : this("me", iCallback) {}

        public GetUser(string iUserID) : this(iUserID, null) {}

        public GetUser(string iUserID, ST_Event<FacebookAPI> iCallback) : base("FacebookAPI.GetUser", HttpMethod.GET, iCallback) {
            mUserID = iUserID;
            mUser = new FacebookUser();
        }

        public FacebookUser GetFacebookUser() {
            return mUser;
        }

        protected override string GetEndpoint() {
            return string.Format("/{0}", mUserID);
        }

        protected override void OnResponse(ST_JSONParameters iParameters) {
            // The whole reply is the user map; without id and name the user stays cleared and Is()
            // returns false.
            mUser.FromJSON(iParameters);
        }
    }
}
