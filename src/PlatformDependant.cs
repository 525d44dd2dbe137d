// The game's own namespace PlatformDependant (not a stand-in). Thirteen social and server scripts import it and use
// nothing from it; its types were not given. An empty declaration is enough for their `using`, because they are in
// the same compilation (from another assembly a namespace is seen only through a type in it).
namespace PlatformDependant {}
