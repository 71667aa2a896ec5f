/*
 * Keeps a UI arrow on the screen edge, pointing toward a map point that is off screen, and
 * destroys the arrow after lifetime seconds. Each frame the target's world position is projected
 * into the viewport. If it lies outside, the code walks from the map point under the screen centre
 * toward the target in 5-unit map steps, projecting each step, until a step crosses the viewport
 * edge, and places and rotates the arrow at that crossing. While the target is on screen, the
 * arrow sits on it unrotated. MoveTo retargets the arrow, and a zero worldPos means Update must
 * resolve it once CityGlobals.instance exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An arrow that points to an off-screen event.
/// </summary>
public class EventPointer : MonoBehaviour
{
    public Vector2 mapPos;   // must be public to be notified
    /// <summary>
    /// Zero means not yet computed, so a target whose ground point is exactly the origin is
    /// recomputed every frame.
    /// </summary>
    public Vector3 worldPos;

    DimensionMap dmap;
    /// <summary>
    /// Seconds from Start until the arrow destroys itself.
    /// </summary>
    public float lifetime = 90;
    float startTime;

	// Use this for initialization
	void Start()
	{
        // Start needs a main camera with a CityCamControl component.
        dmap = Camera.main.GetComponent<CityCamControl>().dimensionMap;
        startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update()
	{
        // Checked first, so an expired arrow is removed even while CityGlobals.instance is
        // missing.
        if (Time.time - startTime > lifetime)
        {
            Destroy(gameObject);
            return;
        }

        CityGlobals cg = CityGlobals.instance;
        if (cg == null)
        {
            // not ready yet
            return;
        }
        if (worldPos == Vector3.zero)
        {
            // Recompute the world position using the city's height at this point
            worldPos = cg.MapToGroundPoint(mapPos, 20f);
        }

        // Viewport space runs from 0 to 1 across the screen. A negative z means the point is
        // behind the camera, so it counts as off screen even if x and y fall inside the range.
        Vector3 vpPos = Camera.main.WorldToViewportPoint(worldPos);
        // Off screen, this becomes the direction from the screen centre to the edge point plus 90
        // degrees; for example, the right-edge midpoint (1, 0.5) gives 90.
        float imageAngle = 0f;
        if (vpPos.z < 0 || vpPos.x < 0 || vpPos.x > 1 || vpPos.y < 0 || vpPos.y > 1)
        {
            // The destination is outside the bounds of the screen.
            // Find the perimeter of the screen pointing at the target in a smooth
            // and uniform way, by stepping in fixed map-coordinate intervals towards
            // the map point from the map point at the center of the screen, testing
            // for intersection with the screen perimeter at each step.

            // Determine the point at the center of the screen in map coordinates
            Vector2 tempMapPos;
            Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
            // Mask 1 limits the ray to the Default layer.
            LayerMask layermask = 1;
            RaycastHit hit;
            // If the ray hits nothing, the walk starts from the map position of the world origin.
            Vector3 fromWorldPos = Vector3.zero;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layermask))
            {
                fromWorldPos = hit.point;
            }
            tempMapPos = dmap.MapPos(fromWorldPos);

            // A wrapping map can pick the copy of the target nearest the start, so the walk goes
            // the short way, while BellMap only clamps the target into range. The result is stored
            // back into mapPos.
            mapPos = dmap.WrapToClosest(mapPos, tempMapPos);

            Vector3 oldVpPos = new Vector3(0.5f, 0.5f, 0);
            // The walk starts from the screen centre, so the first step is judged from there.
            vpPos = oldVpPos;
            Vector3 oldWorldPos = fromWorldPos;
            // The loop allows at most 1000 steps, which is 5000 map units. If no crossing is
            // found, the last projected step is used as it is.
            for(int i=0; i<1000; i++)
            {
                // MoveTowards never overshoots, so once the walk is within 5 units it lands on the
                // target and stays there.
                tempMapPos = Vector2.MoveTowards(tempMapPos, mapPos, 5f);
                Vector3 testWorldPos = cg.MapToGroundPoint(tempMapPos, 20f);

                // Keeps the previous viewport point, so the crossing can be interpolated between
                // the two.
                oldVpPos = vpPos;
                vpPos = Camera.main.WorldToViewportPoint(testWorldPos);
                // Shows the walk in the Scene view for one frame, visible through geometry.
                Debug.DrawLine(oldWorldPos, testWorldPos, Color.yellow, 0, false);
                oldWorldPos = testWorldPos;

                if (vpPos.z < 0)
                {
                    // We're now behind the camera, so keep stepping in order to wrap around and
                    // head towards the target from the correct direction
                    continue;
                }

                // Keep stepping until we pass to the other side of the edge of
                // the screen, so we know what angle to point the arrow

                bool foundEdge = false;
                // Example: old x 0.2 and new x -0.2 give t = 0.2 / 0.4 = 0.5, so y lands halfway
                // between the two y values.
                if (vpPos.x < 0.0)
                {
                    // Back up to the edge of the screen
                    vpPos.y = Mathf.Lerp(oldVpPos.y, vpPos.y, oldVpPos.x / (oldVpPos.x - vpPos.x));
                    vpPos.x = 0;
                    foundEdge = true;
                }
                // Same interpolation, against the line x = 1.
                if (vpPos.x > 1.0)
                {
                    // Back up to the edge of the screen
                    vpPos.y = Mathf.Lerp(oldVpPos.y, vpPos.y, (1-oldVpPos.x) / (vpPos.x - oldVpPos.x));
                    vpPos.x = 1;
                    foundEdge = true;
                }
                // A corner crossing can pass both an x test and a y test; the y test then works
                // from the already clamped point.
                if (vpPos.y < 0.0)
                {
                    vpPos.x = Mathf.Lerp(oldVpPos.x, vpPos.x, oldVpPos.y / (oldVpPos.y - vpPos.y));
                    vpPos.y = 0;
                    foundEdge = true;
                }
                if (vpPos.y > 1.0)
                {
                    vpPos.x = Mathf.Lerp(oldVpPos.x, vpPos.x, (1-oldVpPos.y) / (vpPos.y - oldVpPos.y));
                    vpPos.y = 1;
                    foundEdge = true;
                }
                if (foundEdge)
                    break;
                // (otherwise keep stepping)
            }

            // Make the image point away from the point where we hit the edge
            imageAngle = Mathf.Atan2(vpPos.y - 0.5f, vpPos.x - 0.5f) * Mathf.Rad2Deg + 90.0f;
        }

        // The conversion drops z. The viewport point, clamped to the edge when the target is off
        // screen, becomes both anchors.
        Vector2 perimPoint = vpPos;
        RectTransform rt = transform as RectTransform;
        // With equal anchors and a zero anchored position, the pivot sits exactly at that fraction
        // of the parent rect.
        rt.anchoredPosition = Vector2.zero;
        rt.anchorMin = perimPoint;
        rt.anchorMax = perimPoint;
        transform.localRotation = Quaternion.Euler(0, 0, imageAngle);
	}

    /// <summary>
    /// Stores the target and resolves its world position now if CityGlobals.instance exists;
    /// otherwise it leaves zero as the marker that Update checks.
    /// </summary>
    public void MoveTo(Vector2 mapPos)
    {
        this.mapPos = mapPos;
        CityGlobals cg = CityGlobals.instance;
        if (cg == null)
        {
            worldPos = Vector3.zero;    // recompute world pos on Update
        }
        else
        {
            // Recompute the world position using the city's height at this point
            worldPos = cg.MapToGroundPoint(mapPos, 20f);
        }
    }
}
