// Stand-in for the Facebook SDK for Unity 5.x, namespace Facebook: the callback delegates and the Graph HTTP method.
namespace Facebook {
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod { GET, POST, DELETE }
}
