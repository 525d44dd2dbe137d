// Stand-in for the namespaces of the later Facebook SDK (7.x) that NativeDialogModes/eModes.cs imports and uses
// nothing from. A namespace is seen from another assembly only through a type in it, so each holds an internal,
// unused placeholder.
namespace Facebook.Unity { internal static class Placeholder {} }
namespace Facebook.Unity.Canvas { internal static class Placeholder {} }
namespace Facebook.Unity.Settings { internal static class Placeholder {} }
