// Part of the UIMeshLine plugin (moved beside its stand-in): one point of a line, with its curve handles.
using System;
using UnityEngine;

[Serializable]
public class LinePoint
{
	public Vector2 point;

	public bool isNextCurve;
	public Vector2 nextCurveOffset;

	public bool isPrvCurve;
	public Vector2 prvCurveOffset;

	/// <summary>
	/// Position of the control points in world space.
	/// </summary>
	public Vector2 nextCurvePoint
	{
		get
		{
			return nextCurveOffset + point;
		}
		set
		{
			nextCurveOffset = value - point;
		}
	}

	public Vector2 prvCurvePoint
	{
		get
		{
			return prvCurveOffset + point;
		}
		set
		{
			prvCurveOffset = value - point;
		}
	}

}
