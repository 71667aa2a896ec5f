/*
 * Reacts to crimes on the map. Starting one places a crime event marker through the CityGlobals
 * component on the same object and posts a randomly picked complaint. A police arrival schedules
 * the removal of nearby markers, found under a shared lookup key. Awake must run before either
 * call, since it sets both the static instance and the CityGlobals reference.
 */
using System.Collections.Generic;
using UnityEngine;
using GRFON;

public class CrimeManager : MonoBehaviour
{
    CityGlobals cityGlobals;
    public string crimeEventPointerKey = "EventPointerCrime";

    /// <summary>
    /// Each Awake overwrites this, so the instance that woke most recently is the one returned.
    /// </summary>
    static CrimeManager _instance;
    public static CrimeManager instance  { get { return _instance; } }

    void Awake()
    {
        _instance = this;
        cityGlobals = GetComponent<CityGlobals>();
    }

    public void StartCrime(CityPart part, Vector2 mapPos)
    {
        EventPointer pointer = cityGlobals.AddEventMarker(CityGlobals.EmergencyType.Crime, mapPos);

        SquawkerUI.Add(CommentGenerator.Pick(new List<Squawk>() {
            new Squawk("[Help|Hey|Oh no]! I've been [robbed|mugged|assaulted|swindled]!", Squawk.Icon.FaceScared),
            new Squawk("That [guy|man|woman|person] just [stole|snatched|swiped] my [wallet|purse|bag|tablet]!", Squawk.Icon.FaceGrr),
            new Squawk("[Help! |Call the] [police|cops|law]!  A [crime|robbery] is [happening|in progress|going on]!", Squawk.Icon.FaceUpset),
        }));
        Debug.Log("Crime occurring in " + part.name + " at " + mapPos + "; " + crimeEventPointerKey + " objects: " +
                  ActiveObjectList.ObjectsForKey(crimeEventPointerKey, true).Count);
    }

    public void NotePoliceArrived(Vector2 mapPos)
    {
        Debug.Log("Police arrived at " + mapPos + "; " + crimeEventPointerKey + " objects: " +
                  ActiveObjectList.ObjectsForKey(crimeEventPointerKey, true).Count);
        // Each object under the key must carry an EventPointer component, because its map position
        // is read without a null check.
        foreach (GameObject obj in ActiveObjectList.ObjectsForKey(crimeEventPointerKey, true))
        {
            EventPointer pointer = obj.GetComponent<EventPointer>();
            float dist = Vector2.Distance(pointer.mapPos, mapPos);
            // Markers farther than 100 map units in straight-line distance are left alone.
            if (dist > 100)     // 100km
                continue;

            // Several seconds before the crime is cleaned up.
            float delay = Mathf.Lerp(0, 20, (dist / 100));
            Destroy(pointer.gameObject, delay);
        }
    }
}
