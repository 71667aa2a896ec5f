/*
 * Keeps a population of dwellers walking between city parts once Init has supplied the map data.
 * Update aims for about a tenth of residents plus visitors, capped by total typical population and
 * at least one while anyone lives there. It dispatches at most one dweller per tick and waits
 * longer as the count nears the target. DispatchDweller draws two parts weighted by typical
 * population and paths between them. It parents the new dweller under a container whose child
 * count is the live count.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Collections.ObjectModel;

public class CityDwellerManager : MonoBehaviour
{
    void Awake()
    {
        GameObject gobj = new GameObject();
        gobj.name = "City Dwellers";
        dwellerContainer = gobj.transform;
        dwellerContainer.SetParent(transform);
    }

    void Update()
    {
        if (internalDetail == null)
        {
            return;
        }
        if (Time.time > nextDispatchTime)
        {
            int popCount = colony.residents + colony.visitors;
            // With 180 people and a weight total of 500, the target is 18. Before the first
            // dispatch the total is still 0, so the floor below raises the target to 1.
            float targetDwellerQty = Mathf.Min(popCount, cityPartWeightTotal) * .1f;
            if (targetDwellerQty <= 1f && popCount > 0)
            {
                targetDwellerQty = 1;
            }
            float dwellerCount = dwellerContainer.childCount;
            if (dwellerCount < targetDwellerQty)
            {
                DispatchDweller();
            }
            // The wait runs from 1 s with no dwellers to 10 s at or above the target; 9 of 18
            // waits 5.5 s. With no population the wait is 5 s, and jitter adds -0.1 to 0.5 s.
            float dispatchWait = targetDwellerQty > 0 ? Mathf.Lerp(1, 10, dwellerCount/targetDwellerQty) : 5;
            nextDispatchTime = Time.time + dispatchWait + Random.Range(-.1f, .5f);
        }
    }

    public void Init(HabPart.InternalDetail internalDetail, TransportGraph transportGraph, DimensionMap dimensionMap)
    {
        this.internalDetail = internalDetail;
        this.transportGraph = transportGraph;
        this.dimensionMap = dimensionMap;
        colony = GetComponent<ManageSceneGlobals>().colony;
        nextDispatchTime = Time.time + 1;
    }

    private void DispatchDweller()
    {
        // Weights are rebuilt on the first call and whenever the part count no longer matches the
        // cached weights.
        if (cityParts == null || cityParts.Count != cityPartWeights.Count)
        {
            cityParts = internalDetail.cityParts;
            cityPartWeights = new List<float>(cityParts.Count);
            foreach (CityPart cityPart in cityParts)
            {
                cityPartWeights.Add(cityPart.GetServices(colony).typicalPopulation);
            }
            cityPartWeightTotal = cityPartWeights.Sum();
        }

        if (cityParts == null || cityParts.Count == 0)
        {
            return;
        }
        // The two draws are independent, so with weights 3 and 1 both land on one part 62.5% of
        // the time and no dweller leaves.
        CityPart cityPart1 = cityParts[ListUtils.WeightedRandomIndex(cityPartWeights, cityPartWeightTotal)];
        CityPart cityPart2 = cityParts[ListUtils.WeightedRandomIndex(cityPartWeights, cityPartWeightTotal)];
        if (cityPart1 == cityPart2)
        {
            return; // remain home
        }

        Vector2 mapPt1 = dimensionMap.MapPos(cityPart1.transform.position);
        Vector2 mapPt2 = dimensionMap.MapPos(cityPart2.transform.position);
        List<Vector2> path = transportGraph.FindPath(mapPt1, mapPt2);
        if (path == null || path.Count == 0)
        {
            return; // no path to requested building
        }

        // Start runs on a later frame, so the path assigned here is in place when it reads
        // path[1].
        CityDweller cityDweller = CityDweller.Create(path[0]);
        cityDweller.path = path;
        cityDweller.transform.SetParent(dwellerContainer);
    }

    /// <summary>
    /// Set by Init. Update does nothing until internalDetail is assigned.
    /// </summary>
    HabPart.InternalDetail internalDetail;
    TransportGraph transportGraph;
    Colony colony;
    DimensionMap dimensionMap;
    float nextDispatchTime;
    Transform dwellerContainer;
    ReadOnlyCollection<CityPart> cityParts;
    List<float> cityPartWeights;
    float cityPartWeightTotal;
}
