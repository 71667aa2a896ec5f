/*
 * Models one tree in the city. Its saved variant number picks the display name and the prefab
 * "trees/tree0N", and its services, overlays and height all scale with the tree's vertical local
 * scale. Whether a water supplier is set decides how it dries out or recovers each update and
 * whether it helps or hurts property values and fire hazard. Destroying it plays a falling sound,
 * tips it over in a coroutine and removes the containing object once the clip ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GRFON;

public class CityPartTree : CityPart {

    /// <summary>
    /// Guards against starting the fall animation and delayed destroy a second time.
    /// </summary>
    private bool beingDestroyed;
    /// <summary>
    /// Variant 1 to 4 for random trees; a save without the key gives 0, the generic name and prefab
    /// "trees/tree00".
    /// </summary>
    private int treeType;
    /// <summary>
    /// Index into the shared tree materials: 0 is fully watered, and it rises one step per update
    /// while unwatered.
    /// </summary>
    private int drynessLevel;
	public CityPartTree()
	{
	}

    protected override void AddSaveData(GrfonCollection data)
    {
        data["treeType"] = treeType;
    }

    public override string GetDisplayName()
    {
        switch (treeType)
        {
            case 1:
                return "Birch Tree";
            case 2:
                return "Oak Tree";
            case 3:
                return "Aspen Tree";
            case 4:
                return "Ash Tree";
            default:
                return "Tree";
        }
    }

    protected override float Height()
    {
        return GetComponent<MeshFilter>().mesh.bounds.size.y * transform.localScale.y;
    }

    protected override List<string> GetInfoLines()
    {
        List<string> lines = base.GetInfoLines();
        lines.Add(string.Empty);
        lines.Add("Height:\t" + TextUtils.Length(Height()));
        return lines;
    }

    public override LayerMask GetLayerMask()
    {
        return LayerMask.NameToLayer("Trees");
    }

    public override Services GetServices(Colony colony)
    {
        Services services = new Services();
        services.ambiance = 1;
        services.waterUsePerDay = 66 * transform.localScale.y; // Base behavior waters them; this is how much they cost.
        // Uptake scales with the colony's CO2 share against 0.04%, clamped to 0..3, or 1 with no
        // colony; e.g. 0.08% gives 2, so a scale-1 tree removes 40 kg a year.
        float colonyModifier = colony == null ? 1 : Mathf.Clamp(colony.percentCO2 / 0.04f, 0f, 3f);
        services.kgCO2perYear = -20 * transform.localScale.y * colonyModifier;
        return services;
    }

    public override void AddIncomeTo(DailyIncome income)
    {
        income.upkeep--;
    }

    public override float OverlayRadius(CityGlobals.OverlayType type)
    {
        if (type == CityGlobals.OverlayType.PropertyValues)
            return 30 * transform.localScale.y;
        if (type == CityGlobals.OverlayType.FireHazard)
            return 15 * transform.localScale.y;
        return 0;
    }

    public override float OverlayValue(CityGlobals.OverlayType type)
    {
        if (type == CityGlobals.OverlayType.PropertyValues)
            return (waterSupplier == null) ? -0.05f : (0.1f * transform.localScale.y);
        if (type == CityGlobals.OverlayType.FireHazard)
            return ((waterSupplier == null) ? 0.5f : 0.05f) * transform.localScale.y;
        return 0f;
    }

    protected override string GetPrefabName()
    {
        return "trees/tree0" + treeType;
    }

    protected override void InitFromSaveData(GrfonCollection saveData)
    {
        treeType = saveData.GetInt("treeType", 0);
    }

    public override void DoUpdate()
    {
        // Dry out without a water supplier.
        if (waterSupplier == null)
        {
            drynessLevel++;
            // Adjust tree material.
            Material[] mats = Skins.instance.treeMats;
            // Clamp so a tree left dry for many updates stays on the driest material instead of
            // indexing past the array.
            if (drynessLevel >= mats.Length)
                drynessLevel = mats.Length - 1;
            GetComponent<Renderer>().material = mats[drynessLevel];
        }
        else if (drynessLevel > 0)
        {
            drynessLevel--;
            // Adjust tree material.
            Material[] mats = Skins.instance.treeMats;
            GetComponent<Renderer>().material = mats[drynessLevel];
        }
    }

    public override int GetDestroyCost()
    {
        return 100;
    }

    public override void AnimatedDestroy(GameObject containingObject)
    {
        if (beingDestroyed)
            return;
        beingDestroyed = true;
        (GetComponent<AmbientNoise>()).enabled = false;
        AudioSource audioSrc = GetComponent<AudioSource>();
        audioSrc.clip = GlobalProperties.instance.treeFallingSound;
        audioSrc.pitch = Random.Range(.9f, 1.1f);
        audioSrc.Play();
        StartCoroutine(FallOver());
        // Removal waits for the clip length so the sound and the FallOver coroutine can play out;
        // the coroutine turns 180 degrees a second, so the fall takes about half a second.
        Destroy(containingObject, audioSrc.clip.length);
    }

    public static CityPartTree NewRandomTree()
    {
        GrfonCollection data = new GrfonCollection();
        data["class"] = typeof(CityPartTree).Name;
        // Integer Random.Range excludes the upper bound, so this yields 1 to 4, the named cases in
        // GetDisplayName.
        int treeType = Random.Range(1, 5);
        data["treeType"] = treeType;
        data["prefab"] = "trees/tree0" + treeType;
        // Builds the tree through the same save-data path used for loading, so InitFromSaveData
        // reads the treeType set here.
        return CityPart.CreateFromSaveData(data) as CityPartTree;
    }

	#region Private Methods

    private IEnumerator FallOver()
    {
        float angle = 0f;
        while (angle < 90f) {
            float deltaAngle = 90f * Time.deltaTime / 0.5f;
            angle += deltaAngle;
            transform.Rotate(Vector3.right * deltaAngle);
            yield return null;
        }
    }

	#endregion
}
