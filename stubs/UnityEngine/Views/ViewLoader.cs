// Part of the stand-in for Unity's engine: prefabs. Unity builds them in the editor; here each one is a view, a JSON
// file Resources/<path>.json beside the program, which Resources.Load turns into a prefab.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Loads views as prefabs: template objects (assets) that get no Awake or Update and are not in
    /// the scene, until Instantiate copies them. A view is
    /// {"name": "...", "active": false, "layer": 8, "tag": "...", "components": {"Type": {"Field": value}},
    /// "children": [ ... ]}, every key optional; component types are found by simple name in the
    /// loaded assemblies. The values are applied after the whole tree exists, so they may refer
    /// to any object of the view (ViewValues). A path with no file loads as a blank placeholder
    /// object named after it (missing art); a view that cannot be read loads as null. Views are
    /// cached per path.
    /// </summary>
    static class ViewLoader {
        private const string FOLDER = "Resources";
        private const string EXTENSION = ".json";
        private const string KEY_NAME = "name";
        private const string KEY_ACTIVE = "active";
        private const string KEY_LAYER = "layer";
        private const string KEY_TAG = "tag";
        private const string KEY_COMPONENTS = "components";
        private const string KEY_CHILDREN = "children";
        private static readonly Dictionary<string, GameObject> sViews = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        private static readonly JsonDocumentOptions sOptions = new JsonDocumentOptions {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
        };

        /// <summary>
        /// One component waiting for its values, with the names the view gave it.
        /// </summary>
        private sealed class Pending {
            public Component Component;
            public JsonElement Values;
            public string Where;
        }

        /// <summary>
        /// Whether Resources.Load of this type reads views: GameObject, a component, or a plain Object.
        /// </summary>
        internal static bool IsViewType(Type iType) {
            return iType == typeof(Object) || iType == typeof(GameObject) || typeof(Component).IsAssignableFrom(iType);
        }

        /// <summary>
        /// The view at iPath as iType: the root object, or the root's component of that type (null
        /// when the root has none). Null for other types.
        /// </summary>
        internal static Object Load(string iPath, Type iType) {
            if (!IsViewType(iType)) {
                return null;
            }
            return Pick(LoadView(iPath), iType);
        }

        /// <summary>
        /// The root of the view at iPath, loaded once.
        /// </summary>
        internal static GameObject LoadView(string iPath) {
            GameObject aView;
            if (sViews.TryGetValue(iPath, out aView)) {
                return aView;
            }
            string aFile = FindFile(iPath);
            if (aFile == null) {
                Debug.LogWarning("Resources: no view " + iPath + "; a blank placeholder stands in.");
                aView = CreatePlaceholder(LastName(iPath), null);
                sViews[iPath] = aView;
                return aView;
            }
            JsonDocument aDocument;
            try {
                aDocument = JsonDocument.Parse(File.ReadAllText(aFile), sOptions);
            } catch (JsonException aException) {
                Debug.LogError("Resources: view " + iPath + " is not JSON: " + aException.Message);
                sViews[iPath] = null;
                return null;
            }
            using (aDocument) {
                try {
                    return Build(iPath, aDocument.RootElement);
                } catch (Exception aException) when (aException is FormatException || aException is InvalidOperationException) {
                    Debug.LogError("Resources: view " + iPath + " cannot be read: " + aException.Message);
                    sViews[iPath] = null;
                    return null;
                }
            }
        }

        /// <summary>
        /// Forgets the loaded views (Engine.Reset).
        /// </summary>
        internal static void Reset() {
            sViews.Clear();
        }

        /// <summary>
        /// The object, its transform or its component of iType.
        /// </summary>
        internal static Object Pick(GameObject iObject, Type iType) {
            if (iObject == null) {
                return null;
            }
            if (iType.IsAssignableFrom(typeof(GameObject))) {
                return iObject;
            }
            if (iType == typeof(Transform)) {
                return iObject.transform;
            }
            return typeof(Component).IsAssignableFrom(iType) ? iObject.GetComponent(iType) : null;
        }

        /// <summary>
        /// A blank asset object for missing art; with iComponent, the object carries that component
        /// (and what it requires), its serialized fields at Unity's defaults.
        /// </summary>
        internal static GameObject CreatePlaceholder(string iName, Type iComponent) {
            bool aWasLoading = Engine.LoadingAssets;
            Engine.LoadingAssets = true;
            try {
                GameObject aObject = new GameObject(iName);
                if (iComponent != null && iComponent != typeof(Transform)) {
                    Component aComponent = aObject.AddComponent(iComponent);
                    if (aComponent != null) {
                        ViewValues.FillDefaults(aComponent, new HashSet<string>(), null, false, 0);
                    }
                }
                return aObject;
            } finally {
                Engine.LoadingAssets = aWasLoading;
            }
        }

        private static GameObject Build(string iPath, JsonElement iRoot) {
            bool aWasLoading = Engine.LoadingAssets;
            Engine.LoadingAssets = true;
            try {
                List<Pending> aPending = new List<Pending>();
                GameObject aRoot = CreateTree(iPath, iRoot, null, LastName(iPath), aPending);
                // Cached before the values are set, so a view that refers back to itself gets this root.
                sViews[iPath] = aRoot;
                ViewValues.Context aContext = new ViewValues.Context(iPath, aRoot);
                foreach (Pending aItem in aPending) {
                    ViewValues.Apply(aItem.Component, aItem.Values, aContext, aItem.Where);
                }
                return aRoot;
            } finally {
                Engine.LoadingAssets = aWasLoading;
            }
        }

        private static GameObject CreateTree(string iPath, JsonElement iElement, Transform iParent, string iDefaultName, List<Pending> oPending) {
            if (iElement.ValueKind != JsonValueKind.Object) {
                throw new FormatException("an object must be a JSON object, not " + iElement.ValueKind + ".");
            }
            JsonElement aValue;
            string aName = iElement.TryGetProperty(KEY_NAME, out aValue) && aValue.ValueKind == JsonValueKind.String ? aValue.GetString() : iDefaultName;
            GameObject aObject = new GameObject(aName);
            if (iParent != null) {
                aObject.transform.parent = iParent;
            }
            string aWhere = iPath + ":" + GetPath(aObject.transform);
            foreach (JsonProperty aProperty in iElement.EnumerateObject()) {
                switch (aProperty.Name) {
                case KEY_NAME:
                    break;
                case KEY_ACTIVE:
                    aObject.SetActive(aProperty.Value.ValueKind != JsonValueKind.False);
                    break;
                case KEY_LAYER:
                    aObject.layer = aProperty.Value.GetInt32();
                    break;
                case KEY_TAG:
                    aObject.tag = aProperty.Value.GetString();
                    break;
                case KEY_COMPONENTS:
                    AddComponents(aObject, aProperty.Value, aWhere, oPending);
                    break;
                case KEY_CHILDREN:
                    foreach (JsonElement aChild in aProperty.Value.EnumerateArray()) {
                        CreateTree(iPath, aChild, aObject.transform, "GameObject", oPending);
                    }
                    break;
                default:
                    Debug.LogWarning("Resources: " + aWhere + ": unknown key \"" + aProperty.Name + "\" ignored.");
                    break;
                }
            }
            return aObject;
        }

        /// <summary>
        /// Adds each named component (Unity keeps going past a missing script, and so does this),
        /// leaving its values for later.
        /// </summary>
        private static void AddComponents(GameObject iObject, JsonElement iComponents, string iWhere, List<Pending> oPending) {
            foreach (JsonProperty aProperty in iComponents.EnumerateObject()) {
                Type aType = ViewValues.FindComponentType(aProperty.Name);
                if (aType == null) {
                    Debug.LogWarning("Resources: " + iWhere + ": no component type " + aProperty.Name + " (missing script).");
                    continue;
                }
                // A component that an earlier one required is already there.
                Component aComponent = null;
                foreach (Component aExisting in iObject.GetComponents<Component>()) {
                    if (aExisting.GetType() == aType) {
                        aComponent = aExisting;
                        break;
                    }
                }
                if (aComponent == null) {
                    aComponent = iObject.AddComponent(aType);
                }
                if (aComponent == null) {
                    continue;
                }
                Pending aPending = new Pending();
                aPending.Component = aComponent;
                aPending.Values = aProperty.Value;
                aPending.Where = iWhere + " " + aType.Name;
                oPending.Add(aPending);
            }
        }

        private static string GetPath(Transform iTransform) {
            string aPath = iTransform.name;
            for (Transform aParent = iTransform.parent; aParent != null; aParent = aParent.parent) {
                aPath = aParent.name + "/" + aPath;
            }
            return aPath;
        }

        private static string LastName(string iPath) {
            int aSlash = iPath.LastIndexOf('/');
            return (aSlash >= 0) ? iPath.Substring(aSlash + 1) : iPath;
        }

        /// <summary>
        /// Resources/&lt;path&gt;.json beside the program, the file name matched without regard to case.
        /// </summary>
        private static string FindFile(string iPath) {
            string aDirectory = Path.Combine(AppContext.BaseDirectory, FOLDER, Path.GetDirectoryName(iPath) ?? string.Empty);
            if (!Directory.Exists(aDirectory)) {
                return null;
            }
            string aName = LastName(iPath) + EXTENSION;
            if (File.Exists(Path.Combine(aDirectory, aName))) {
                return Path.Combine(aDirectory, aName);
            }
            string[] aFiles = Directory.GetFiles(aDirectory, "*" + EXTENSION);
            Array.Sort(aFiles, StringComparer.Ordinal);
            foreach (string aFile in aFiles) {
                if (string.Equals(Path.GetFileName(aFile), aName, StringComparison.OrdinalIgnoreCase)) {
                    return aFile;
                }
            }
            return null;
        }
    }
}
