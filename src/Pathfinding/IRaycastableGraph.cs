/*
 * Graph line-of-sight queries. Each overload adds one input to the last: a start-node hint, then
 * an out hit result, then a list that receives traced nodes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Pathfinding
{
	public interface IRaycastableGraph
	{
		bool Linecast(Vector3 start, Vector3 end);

		bool Linecast(Vector3 start, Vector3 end, GraphNode hint);

		bool Linecast(Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit);

		bool Linecast(Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit, List<GraphNode> trace);
	}
}
