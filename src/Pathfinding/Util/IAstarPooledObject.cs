/*
 * Pooled-object contract with a single OnEnterPool method taking no arguments.
 */
using UnityEngine;
namespace Pathfinding.Util
{
	public interface IAstarPooledObject
	{
		void OnEnterPool();
	}
#pragma warning restore 1591
}
