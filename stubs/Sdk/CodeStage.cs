// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredTypes: the game only imports the namespace, so it holds one empty type.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt { }
}
