/*
 * Deletes one app request through the Graph API. The inherited Process sends HTTP DELETE to "/"
 * plus the request ID, e.g. "/123". Constructors taking a FacebookRequest use its GetID, and the
 * callback is optional.
 */
using UnityEngine;
using Facebook;

namespace FacebookAPIs {
    [System.Serializable]
    public class DeleteRequest : FacebookAPI {
        private string mRequestID;
        public DeleteRequest(FacebookRequest iRequest) : this(iRequest.GetID()) {}

        public DeleteRequest(FacebookRequest iRequest, ST_Event<FacebookAPI> iCallback) : this(iRequest.GetID(), iCallback) {}

        public DeleteRequest(string iRequestID) : this(iRequestID, null) {}

        public DeleteRequest(string iRequestID, ST_Event<FacebookAPI> iCallback) : base("FacebookAPI.DeleteRequest", HttpMethod.DELETE, iCallback) {
            mRequestID = iRequestID;
        }

        public string GetRequestID() {
            return mRequestID;
        }

        protected override string GetEndpoint() {
            return string.Format("/{0}", mRequestID);
        }
    }
}
