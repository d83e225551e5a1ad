// Stand-in for MadLevelManager, a store asset that can't be had here: the game names it only in
// `using` lines, so the namespace is all it needs (a namespace is seen only with a type in it).
namespace MadLevelManager
{
	internal class MadLevelManagerNamespace { }
}
