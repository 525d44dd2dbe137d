/*
 * Logs out through the SDK only when a session exists, finishing in its first step; no reply is
 * awaited, so OnResult never runs.
 */
using UnityEngine;
using System.Collections;
using Facebook;

namespace FacebookAPIs {
    [System.Serializable]
    public class Logout : FacebookAPI {
        public Logout() : this(null) {}

        public Logout(ST_Event<FacebookAPI> iCallback) : base("FacebookAPI.Logout", default(HttpMethod), iCallback) {}

        protected override IEnumerator Process() {
            if (FB.IsLoggedIn) {
                FB.Logout();
            }
            yield break;
        }
    }
}
