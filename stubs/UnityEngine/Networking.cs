// Engine stand-in: UnityEngine.Networking — nothing in it is used; it holds only what makes the namespace exist (plain; draws nothing).
namespace UnityEngine.Networking {
	/// <summary>
	/// A namespace with no types is not written into the assembly, and then the game's
	/// `using UnityEngine.Networking;` fails to build. This internal, empty type keeps the namespace
	/// without adding anything the game can call.
	/// </summary>
	internal static class NamespaceAnchor {
	}
}
