/*
 * Shared pathfinding enumerations and two node delegates: neighbour counts, ray directions,
 * heuristics, collider shapes, update threading, path states, logging, debug views and thread
 * counts.
 */
using System;
using UnityEngine;
using Pathfinding.Util;

namespace Pathfinding
{
	public enum NumNeighbours
	{
		Four,
		Eight,
		Six
	}

	public enum RayDirection
	{
		Up,
		Down,
		Both
	}

	public enum Heuristic
	{
		Manhattan,
		DiagonalManhattan,
		Euclidean,
		None
	}

	public enum HeuristicOptimizationMode
	{
		None,
		Random,
		RandomSpreadOut,
		Custom
	}

	public enum ColliderType
	{
		Sphere,
		Capsule,
		Ray
	}

	public enum GraphUpdateThreading
	{
		UnityThread,
		SeparateThread,
		SeparateAndUnityInit
	}

	public enum PathCompleteState
	{
		NotCalculated,
		Error,
		Complete,
		Partial
	}

	public enum PathLog
	{
		None,
		Normal,
		Heavy,
		InGame,
		OnlyErrors
	}

	public delegate void GraphNodeDelegate(GraphNode node);

	public delegate bool GraphNodeDelegateCancelable(GraphNode node);

	public enum PathState
	{
		Created,
		PathQueue,
		Processing,
		ReturnQueue,
		Returned
	}

	public enum GraphDebugMode
	{
		Areas,
		G,
		H,
		F,
		Penalty,
		Connections,
		Tags
	}

	public enum ThreadCount
	{
		/// <summary>
		/// The automatic modes are negative and None is 0, so One through Eight take the values 1
		/// to 8 by implicit increment.
		/// </summary>
		AutomaticLowLoad = -1,
		AutomaticHighLoad = -2,
		None = 0,
		One,
		Two,
		Three,
		Four,
		Five,
		Six,
		Seven,
		Eight
	}
}
