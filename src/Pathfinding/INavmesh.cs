/*
 * Navmesh contract: GetNodes takes a node delegate that returns bool.
 */
namespace Pathfinding
{
	public interface INavmesh
	{
		void GetNodes(GraphNodeDelegateCancelable del);
	}
}
