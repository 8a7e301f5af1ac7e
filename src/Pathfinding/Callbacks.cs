/*
 * Delegate types for graph, path, scan-progress and whole-scan callbacks.
 */
namespace Pathfinding
{
	public delegate void OnGraphDelegate(NavGraph graph);

	public delegate void OnPathDelegate(Path p);

	public delegate void OnScanStatus(Progress progress);

	public delegate void OnScanDelegate(AstarPath script);
}
