/*
 * Graph update contract: threading choice, initialisation and area update per object.
 */
namespace Pathfinding
{
	public interface IUpdatableGraph
	{
		void UpdateArea(GraphUpdateObject o);

		GraphUpdateThreading CanUpdateAsync(GraphUpdateObject o);

		void UpdateAreaInit(GraphUpdateObject o);
	}
}
