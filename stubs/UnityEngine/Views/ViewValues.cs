// Part of the stand-in for Unity's engine: the field values of prefabs, which Unity's serializer would fill from the
// editor's data; here they come from the views (JSON) that ViewLoader reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Turns view values into field values; the field's type decides. Numbers, strings, booleans;
    /// enums by name (or number); Vector2/Vector3 [x, y(, z)], Quaternion [x, y, z, w] or Euler
    /// [x, y, z], Color [r, g, b(, a)]; arrays and lists of any of these; a plain [Serializable]
    /// class or an asset (AnimationClip, Material, ...) as an object of its members. An object
    /// reference is a path in the same view ("Group/Start", "." for the root) or another view
    /// ("@Objects/MeteorPool"); a GameObject field gets the object, a Transform field its
    /// transform, a component field that component of it. A script field the view leaves out
    /// gets Unity's default (empty string, empty array or list, a new serializable object), and
    /// a prefab reference left out (GameObject, Transform or a component) gets a blank
    /// placeholder object named after the field (missing art); write null to leave it empty.
    /// </summary>
    static class ViewValues {
        private const BindingFlags MEMBERS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Unity stops filling nested serializable objects at this depth.
        /// </summary>
        private const int DEPTH_MAX = 7;
        private const string VIEW_PREFIX = "@";
        private const string ROOT = ".";
        private static readonly Assembly sEngine = typeof(Object).Assembly;
        private static readonly string[] SYSTEM_PREFIXES = { "System", "Microsoft", "netstandard", "mscorlib" };
        private static Dictionary<string, List<Type>> sTypes;
        private static int sAssemblyCount;
        private static bool sIsAllLoaded;

        /// <summary>
        /// The view being built: its path (for messages) and root (for references).
        /// </summary>
        internal sealed class Context {
            public readonly string Path;
            public readonly GameObject Root;

            public Context(string iPath, GameObject iRoot) {
                Path = iPath;
                Root = iRoot;
            }
        }

        /// <summary>
        /// Sets the component's members from iValues, then Unity's defaults and placeholders for the
        /// script fields left out. A value that does not fit is reported and skipped.
        /// </summary>
        internal static void Apply(Component iComponent, JsonElement iValues, Context iContext, string iWhere) {
            HashSet<string> aGiven = SetMembers(iComponent, iValues, iContext, iWhere);
            FillDefaults(iComponent, aGiven, iContext, true, 0);
        }

        /// <summary>
        /// Gives each serialized script field that is null and not in iGiven Unity's default, or with
        /// iIsPlaceholder a placeholder prefab for a reference.
        /// </summary>
        internal static void FillDefaults(object iTarget, HashSet<string> iGiven, Context iContext, bool iIsPlaceholder, int iDepth) {
            for (Type aType = iTarget.GetType(); aType != null && aType != typeof(object); aType = aType.BaseType) {
                if (aType.Assembly == sEngine) {
                    // Engine parts keep their own state; only scripts are serialized this way.
                    break;
                }
                foreach (FieldInfo aField in aType.GetFields(MEMBERS)) {
                    if (!IsSerialized(aField) || iGiven.Contains(aField.Name) || !IsNull(aField.GetValue(iTarget))) {
                        continue;
                    }
                    object aValue = CreateDefault(aField.FieldType, aField.Name, iContext, iIsPlaceholder, iDepth);
                    if (aValue != null) {
                        aField.SetValue(iTarget, aValue);
                    }
                }
            }
        }

        /// <summary>
        /// The component type with this simple (or full) name in the loaded assemblies.
        /// </summary>
        internal static Type FindComponentType(string iName) {
            Type aType = FindType(iName);
            if (aType == null && !sIsAllLoaded) {
                sIsAllLoaded = true;
                // Assemblies load on first use; the one holding the type may not be in yet.
                LoadReferencedAssemblies();
                aType = FindType(iName);
            }
            return aType;
        }

        private static HashSet<string> SetMembers(object iTarget, JsonElement iValues, Context iContext, string iWhere) {
            HashSet<string> aGiven = new HashSet<string>();
            if (iValues.ValueKind != JsonValueKind.Object) {
                if (iValues.ValueKind != JsonValueKind.Null) {
                    Debug.LogError("Resources: " + iWhere + ": the values must be a JSON object.");
                }
                return aGiven;
            }
            foreach (JsonProperty aProperty in iValues.EnumerateObject()) {
                aGiven.Add(aProperty.Name);
                try {
                    SetMember(iTarget, aProperty.Name, aProperty.Value, iContext, iWhere);
                } catch (Exception aException) when (!(aException is OutOfMemoryException)) {
                    Debug.LogError("Resources: " + iWhere + "." + aProperty.Name + ": " + aException.Message);
                }
            }
            return aGiven;
        }

        /// <summary>
        /// A script's serialized field (what Instantiate copies), or any field or property with a
        /// setter of an engine part.
        /// </summary>
        private static void SetMember(object iTarget, string iName, JsonElement iValue, Context iContext, string iWhere) {
            for (Type aType = iTarget.GetType(); aType != null && aType != typeof(object); aType = aType.BaseType) {
                FieldInfo aField = aType.GetField(iName, MEMBERS);
                if (aField != null && !aField.IsInitOnly && !aField.IsLiteral) {
                    if (aType.Assembly != sEngine && !IsSerialized(aField)) {
                        throw new FormatException("not a serialized field (public or [SerializeField]), so Instantiate would not copy it.");
                    }
                    aField.SetValue(iTarget, Convert(iValue, aField.FieldType, iContext, iWhere + "." + iName));
                    return;
                }
                PropertyInfo aProperty = aType.GetProperty(iName, MEMBERS);
                if (aProperty != null && aProperty.GetIndexParameters().Length == 0) {
                    MethodInfo aSetter = aProperty.GetSetMethod(aType.Assembly == sEngine);
                    if (aSetter == null) {
                        throw new FormatException("the property cannot be set.");
                    }
                    aSetter.Invoke(iTarget, new object[] { Convert(iValue, aProperty.PropertyType, iContext, iWhere + "." + iName) });
                    return;
                }
            }
            throw new FormatException("no such field in " + iTarget.GetType().Name + ".");
        }

        private static object Convert(JsonElement iValue, Type iType, Context iContext, string iWhere) {
            if (iValue.ValueKind == JsonValueKind.Null) {
                return iType.IsValueType ? Activator.CreateInstance(iType) : null;
            }
            if (iType == typeof(string)) {
                return (iValue.ValueKind == JsonValueKind.String) ? iValue.GetString() : iValue.GetRawText();
            }
            if (iType == typeof(bool)) {
                return iValue.GetBoolean();
            }
            if (iType.IsEnum) {
                return (iValue.ValueKind == JsonValueKind.String)
                    ? Enum.Parse(iType, iValue.GetString())
                    : Enum.ToObject(iType, iValue.GetInt64());
            }
            if (iType.IsPrimitive) {
                return ToNumber(iValue, iType);
            }
            if (typeof(Object).IsAssignableFrom(iType)) {
                return ToObject(iValue, iType, iContext, iWhere);
            }
            if (iType.IsArray) {
                Type aElementType = iType.GetElementType();
                Array aArray = Array.CreateInstance(aElementType, iValue.GetArrayLength());
                int aIndex = 0;
                foreach (JsonElement aItem in iValue.EnumerateArray()) {
                    aArray.SetValue(Convert(aItem, aElementType, iContext, iWhere + "[" + aIndex + "]"), aIndex);
                    ++aIndex;
                }
                return aArray;
            }
            if (iType.IsGenericType && iType.GetGenericTypeDefinition() == typeof(List<>)) {
                Type aElementType = iType.GetGenericArguments()[0];
                IList aList = (IList)Activator.CreateInstance(iType);
                int aIndex = 0;
                foreach (JsonElement aItem in iValue.EnumerateArray()) {
                    aList.Add(Convert(aItem, aElementType, iContext, iWhere + "[" + aIndex + "]"));
                    ++aIndex;
                }
                return aList;
            }
            if (iValue.ValueKind == JsonValueKind.Array) {
                return ToVector(iValue, iType);
            }
            if (iType == typeof(LayerMask) && iValue.ValueKind == JsonValueKind.Number) {
                LayerMask aMask = new LayerMask();
                aMask.value = iValue.GetInt32();
                return aMask;
            }
            if (iValue.ValueKind == JsonValueKind.Object) {
                return ToInstance(iValue, iType, iContext, iWhere);
            }
            throw new FormatException("cannot make a " + iType.Name + " of " + iValue.GetRawText() + ".");
        }

        private static object ToNumber(JsonElement iValue, Type iType) {
            if (iValue.ValueKind == JsonValueKind.True || iValue.ValueKind == JsonValueKind.False) {
                throw new FormatException("a " + iType.Name + " cannot be " + iValue.GetRawText() + ".");
            }
            double aNumber = (iValue.ValueKind == JsonValueKind.String)
                ? double.Parse(iValue.GetString(), CultureInfo.InvariantCulture)
                : iValue.GetDouble();
            if (iType == typeof(float) || iType == typeof(double)) {
                return System.Convert.ChangeType(aNumber, iType, CultureInfo.InvariantCulture);
            }
            if (aNumber != Math.Floor(aNumber)) {
                throw new FormatException("a " + iType.Name + " cannot be " + aNumber.ToString(CultureInfo.InvariantCulture) + ".");
            }
            return System.Convert.ChangeType(aNumber, iType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Vector2, Vector3, Quaternion (Euler angles when three numbers) and Color (alpha 1 when
        /// three numbers) from an array.
        /// </summary>
        private static object ToVector(JsonElement iValue, Type iType) {
            List<float> aNumbers = new List<float>();
            foreach (JsonElement aItem in iValue.EnumerateArray()) {
                aNumbers.Add(aItem.GetSingle());
            }
            int aCount = aNumbers.Count;
            if (iType == typeof(Vector2) && aCount == 2) {
                return new Vector2(aNumbers[0], aNumbers[1]);
            }
            if (iType == typeof(Vector3) && (aCount == 2 || aCount == 3)) {
                return new Vector3(aNumbers[0], aNumbers[1], (aCount == 3) ? aNumbers[2] : 0.0f);
            }
            if (iType == typeof(Quaternion) && aCount == 3) {
                return Quaternion.Euler(aNumbers[0], aNumbers[1], aNumbers[2]);
            }
            if (iType == typeof(Quaternion) && aCount == 4) {
                return new Quaternion(aNumbers[0], aNumbers[1], aNumbers[2], aNumbers[3]);
            }
            if (iType == typeof(Color) && (aCount == 3 || aCount == 4)) {
                return new Color(aNumbers[0], aNumbers[1], aNumbers[2], (aCount == 4) ? aNumbers[3] : 1.0f);
            }
            throw new FormatException("cannot make a " + iType.Name + " of " + aCount + " numbers.");
        }

        /// <summary>
        /// A reference ("path", "@view"), or an asset written as an object of its members.
        /// </summary>
        private static Object ToObject(JsonElement iValue, Type iType, Context iContext, string iWhere) {
            if (iValue.ValueKind == JsonValueKind.Object) {
                if (iType == typeof(GameObject) || typeof(Component).IsAssignableFrom(iType)) {
                    throw new FormatException("an object of the scene is referred to by its path, not written out.");
                }
                return (Object)ToInstance(iValue, iType, iContext, iWhere);
            }
            if (iValue.ValueKind != JsonValueKind.String) {
                throw new FormatException("a " + iType.Name + " is a path string, not " + iValue.GetRawText() + ".");
            }
            string aText = iValue.GetString();
            if (aText.StartsWith(VIEW_PREFIX, StringComparison.Ordinal)) {
                string aPath = aText.Substring(VIEW_PREFIX.Length);
                if (ViewLoader.IsViewType(iType)) {
                    return Found(ViewLoader.Pick(ViewLoader.LoadView(aPath), iType), iType, aText);
                }
                Object aAsset = Resources.Load(aPath, iType);
                return (aAsset != null) ? aAsset : CreateAsset(iType, aPath.Substring(aPath.LastIndexOf('/') + 1));
            }
            if (!ViewLoader.IsViewType(iType)) {
                throw new FormatException("a " + iType.Name + " is another view (\"@path\") or an object of its members.");
            }
            Transform aTransform = FindInView(iContext.Root.transform, aText);
            if (aTransform == null) {
                throw new FormatException("no object \"" + aText + "\" in the view.");
            }
            return Found(ViewLoader.Pick(aTransform.gameObject, iType), iType, aText);
        }

        private static Object Found(Object iObject, Type iType, string iReference) {
            if (iObject == null) {
                throw new FormatException(iReference + " has no " + iType.Name + ".");
            }
            return iObject;
        }

        /// <summary>
        /// The path from the root; a path that starts with the root's own name is accepted too.
        /// </summary>
        private static Transform FindInView(Transform iRoot, string iPath) {
            if (iPath == ROOT || iPath.Length == 0) {
                return iRoot;
            }
            Transform aFound = iRoot.Find(iPath);
            if (aFound == null && iPath.StartsWith(iRoot.name + "/", StringComparison.Ordinal)) {
                aFound = iRoot.Find(iPath.Substring(iRoot.name.Length + 1));
            }
            if (aFound == null && iPath == iRoot.name) {
                aFound = iRoot;
            }
            return aFound;
        }

        /// <summary>
        /// A new object of iType with the members given, the rest at Unity's defaults.
        /// </summary>
        private static object ToInstance(JsonElement iValue, Type iType, Context iContext, string iWhere) {
            object aInstance = CreateInstance(iType);
            if (aInstance == null) {
                throw new FormatException("cannot make a " + iType.Name + ".");
            }
            HashSet<string> aGiven = SetMembers(aInstance, iValue, iContext, iWhere);
            FillDefaults(aInstance, aGiven, iContext, false, 1);
            return aInstance;
        }

        private static object CreateDefault(Type iType, string iName, Context iContext, bool iIsPlaceholder, int iDepth) {
            if (iType == typeof(string)) {
                return string.Empty;
            }
            if (iType.IsArray) {
                return Array.CreateInstance(iType.GetElementType(), 0);
            }
            if (iType.IsGenericType && iType.GetGenericTypeDefinition() == typeof(List<>)) {
                return Activator.CreateInstance(iType);
            }
            if (typeof(Object).IsAssignableFrom(iType)) {
                if (!iIsPlaceholder || !(iType == typeof(GameObject) || typeof(Component).IsAssignableFrom(iType)) || iType.IsAbstract) {
                    return null;
                }
                GameObject aPlaceholder = ViewLoader.CreatePlaceholder(iName, (iType == typeof(GameObject)) ? null : iType);
                return ViewLoader.Pick(aPlaceholder, iType);
            }
            if (iDepth < DEPTH_MAX && IsSerializableClass(iType)) {
                object aInstance = CreateInstance(iType);
                if (aInstance != null) {
                    FillDefaults(aInstance, new HashSet<string>(), iContext, false, iDepth + 1);
                }
                return aInstance;
            }
            return null;
        }

        /// <summary>
        /// A missing asset (texture, material, ...) named after its path: missing art.
        /// </summary>
        private static Object CreateAsset(Type iType, string iName) {
            Object aAsset = CreateInstance(iType) as Object;
            if (aAsset == null) {
                throw new FormatException("no " + iType.Name + " " + iName + ".");
            }
            aAsset.name = iName;
            return aAsset;
        }

        private static object CreateInstance(Type iType) {
            if (iType.IsAbstract || iType.IsInterface || iType.ContainsGenericParameters) {
                return null;
            }
            if (iType.IsValueType) {
                return Activator.CreateInstance(iType);
            }
            ConstructorInfo aConstructor = iType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return (aConstructor != null) ? aConstructor.Invoke(null) : null;
        }

        /// <summary>
        /// What Unity serializes in a script: public or [SerializeField] instance fields that are not
        /// readonly, constant or [NonSerialized].
        /// </summary>
        private static bool IsSerialized(FieldInfo iField) {
            if (iField.IsStatic || iField.IsInitOnly || iField.IsLiteral || iField.IsDefined(typeof(NonSerializedAttribute), false)) {
                return false;
            }
            return iField.IsPublic || iField.IsDefined(typeof(SerializeField), false);
        }

        private static bool IsSerializableClass(Type iType) {
            return iType.IsClass && !iType.IsAbstract && !iType.IsGenericType && !typeof(Object).IsAssignableFrom(iType)
                && !typeof(Delegate).IsAssignableFrom(iType) && iType.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>
        /// Unity's null: no object, or a destroyed one.
        /// </summary>
        private static bool IsNull(object iValue) {
            Object aObject = iValue as Object;
            return (aObject != null) ? aObject == null : iValue == null;
        }

        private static Type FindType(string iName) {
            Assembly[] aAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (sTypes == null || aAssemblies.Length != sAssemblyCount) {
                sTypes = new Dictionary<string, List<Type>>();
                sAssemblyCount = aAssemblies.Length;
                foreach (Assembly aAssembly in aAssemblies) {
                    if (!IsScriptAssembly(aAssembly)) {
                        continue;
                    }
                    foreach (Type aType in GetTypes(aAssembly)) {
                        if (!typeof(Component).IsAssignableFrom(aType) || aType.IsAbstract || aType.IsGenericTypeDefinition) {
                            continue;
                        }
                        AddType(aType.Name, aType);
                        if (aType.FullName != aType.Name) {
                            AddType(aType.FullName, aType);
                        }
                    }
                }
            }
            List<Type> aFound;
            if (!sTypes.TryGetValue(iName, out aFound)) {
                return null;
            }
            if (aFound.Count > 1) {
                Debug.LogWarning("Resources: component name " + iName + " is ambiguous (" + aFound[0].FullName + ", " + aFound[1].FullName + "); give the full name.");
            }
            return aFound[0];
        }

        private static void AddType(string iName, Type iType) {
            List<Type> aList;
            if (!sTypes.TryGetValue(iName, out aList)) {
                aList = new List<Type>();
                sTypes.Add(iName, aList);
            }
            if (!aList.Contains(iType)) {
                aList.Add(iType);
            }
        }

        /// <summary>
        /// The engine and the assemblies built on it: only these can hold components.
        /// </summary>
        private static bool IsScriptAssembly(Assembly iAssembly) {
            if (iAssembly == sEngine) {
                return true;
            }
            if (iAssembly.IsDynamic) {
                return false;
            }
            string aEngine = sEngine.GetName().Name;
            foreach (AssemblyName aName in iAssembly.GetReferencedAssemblies()) {
                if (aName.Name == aEngine) {
                    return true;
                }
            }
            return false;
        }

        private static bool IsSystemAssembly(AssemblyName iName) {
            foreach (string aPrefix in SYSTEM_PREFIXES) {
                if (iName.Name.StartsWith(aPrefix, StringComparison.Ordinal)) {
                    return true;
                }
            }
            return false;
        }

        private static IEnumerable<Type> GetTypes(Assembly iAssembly) {
            if (iAssembly.IsDynamic) {
                return Type.EmptyTypes;
            }
            try {
                return iAssembly.GetTypes();
            } catch (ReflectionTypeLoadException aException) {
                return Array.FindAll(aException.Types, iType => iType != null);
            }
        }

        /// <summary>
        /// Loads every assembly that the loaded ones refer to, as far as they reach (the platform's
        /// own assemblies aside).
        /// </summary>
        private static void LoadReferencedAssemblies() {
            HashSet<string> aSeen = new HashSet<string>();
            Queue<Assembly> aQueue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (aQueue.Count > 0) {
                Assembly aAssembly = aQueue.Dequeue();
                if (aAssembly.IsDynamic || !aSeen.Add(aAssembly.FullName)) {
                    continue;
                }
                foreach (AssemblyName aName in aAssembly.GetReferencedAssemblies()) {
                    if (aSeen.Contains(aName.FullName) || IsSystemAssembly(aName)) {
                        continue;
                    }
                    try {
                        aQueue.Enqueue(Assembly.Load(aName));
                    } catch (Exception aException) when (aException is System.IO.IOException || aException is BadImageFormatException) {
                        aSeen.Add(aName.FullName);
                    }
                }
            }
        }
    }
}
