// The game's own namespaces, named by `using` lines.
namespace HF_Utilities { }
namespace HappyFunTools { }
