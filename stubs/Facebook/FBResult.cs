// Stand-in for the Facebook SDK 5.x's FBResult: what a callback receives, the response body and an error message
// (null on success).
public class FBResult {
    private readonly string mText;
    private readonly string mError;

    public FBResult(string iText, string iError = null) {
        mText = iText;
        mError = iError;
    }

    public string Text { get { return mText; } }
    public string Error { get { return mError; } }
}
