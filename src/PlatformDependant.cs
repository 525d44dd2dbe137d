// The game's namespace PlatformDependant. Thirteen social and server scripts import it and use nothing from it, so
// it is declared empty: that is enough for their `using`, because they are in the same compilation (from another
// assembly a namespace is seen only through a type in it).
namespace PlatformDependant {}
