/*
 * Movement data for passenger characters. A route lists optional stops among shop, tavern and
 * blacksmith, plus an end point and a spawn index. Runtime data holds a recruit flag, a moving
 * flag, a speed multiplier and a dust effect object. Both structs are internal to the assembly.
 */
using System.Collections.Generic;
using UnityEngine;

public enum OptionalWaypoint
{
   Shop = 0,
   Tavern = 1,
   BlackSmith = 2
}

public enum EndPoint
{
   Leave = 0, // Exit,
   Tavern = 1 // Back to Tavern Inside
}

internal struct PassengerRoute
{
   public List<OptionalWaypoint> Waypoints;
   public EndPoint EndPoint;
   public int SpawnIndex;
}

internal struct PassengerRuntimeData
{
   public bool IsTavernRecruit;
   public bool IsMoving;
   public float SpeedMultiplier;
   public GameObject RunningDustFx;
}
