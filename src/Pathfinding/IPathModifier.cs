/*
 * Path modifier contract: an Order value plus PreProcess and Apply hooks.
 */
using UnityEngine;

namespace Pathfinding
{
	public interface IPathModifier
	{
		int Order { get; }

		void Apply(Path p);

		void PreProcess(Path p);
	}
}
