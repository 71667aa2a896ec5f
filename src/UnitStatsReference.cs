/*
 * Points at a UnitStats, letting objects share another object's stats.
 */
using UnityEngine;

public class UnitStatsReference : MonoBehaviour
{
	public UnitStats unitStats;
}
