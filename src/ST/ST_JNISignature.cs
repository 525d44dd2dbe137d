/// <summary>
/// Builds JNI type signatures: Class("a/b/C") is "La/b/C;", Function("V", "J") is "(J)V".
/// </summary>
public static class ST_JNISignature {
    public static string Class(string iClassPath) {
        return "L" + iClassPath.Replace('.', '/') + ";";
    }

    public static string Function(string iReturnType, params string[] iArgumentTypes) {
        return "(" + string.Concat(iArgumentTypes) + ")" + iReturnType;
    }
}
