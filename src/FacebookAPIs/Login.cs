/*
 * Logs in through the Facebook SDK with the given permission string. It replaces the Graph call in
 * Process. When already logged in it succeeds at once; otherwise it calls FB.Login and waits for
 * OnResult, whose parsed reply sets IsLoggedIn.
 */
using UnityEngine;
using System.Collections;
using Facebook;

namespace FacebookAPIs {
    [System.Serializable]
    public class Login : FacebookAPI {
        private string mPermissions;
        private bool mIsLoggedIn;
        public Login(string iPermissions) : this(iPermissions, null) {}

        /// <summary>
        /// The HTTP method is unused because Process never calls FB.API.
        /// </summary>
        public Login(string iPermissions, ST_Event<FacebookAPI> iCallback) : base("FacebookAPI.Login", default(HttpMethod), iCallback) {
            mPermissions = iPermissions;
            mIsLoggedIn = false;
        }

        public bool IsLoggedIn() {
            return mIsLoggedIn;
        }

        protected override IEnumerator Process() {
            if (FB.IsLoggedIn) {
                mIsLoggedIn = true;
            } else {
                FB.Login(mPermissions, OnResult);
                while (!IsResult()) {
                    yield return null;
                }
            }
        }

        protected override void OnResponse(ST_JSONParameters iParameters) {
            // A missing key reads as not logged in; on an SDK error OnResponse is not reached and
            // the flag stays false.
            mIsLoggedIn = iParameters.Is("is_logged_in") && iParameters.GetBool("is_logged_in");
        }
    }
}
