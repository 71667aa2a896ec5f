/// <summary>
/// ProjectNode is a node in the tree of projects you can buy.  This isn't
/// automatically pulled from anywhere at the moment.
/// </summary>

using System.Collections.Generic;

public class ProjectNode
{
    public enum MajorBenefit
    {
        NewOrbit, NewPart, LowerCost, NewBuilding, Other,
    }
    public MajorBenefit benefit;
    public string benefitText; // Old benefit text.

    public string shortName = "Proj";
    public string displayName = "Project";
    public string description;
    public int xpCost;

    public List<string> prereqs;
    public List<string> altPrereqs;

    // Cost factors to pass along to the orbit map.
    public Dictionary<Orbit.ID, float> costFactors;

    // Internal use for tree position.
    public int depth = 0;
    public int row;

    // Constructor; our wee-peewee lists don't start that big.
    public ProjectNode()
    {
        prereqs = new List<string>();
        altPrereqs = new List<string>();
        costFactors = new Dictionary<Orbit.ID, float>();
    }

    public override string ToString()
    {
        return "Project: " + shortName;
    }

    // Returns true if this object lists the passed node as a prereq.
    public bool DirectlyRequires(ProjectNode other)
    {
        return prereqs.Contains(other.shortName) || altPrereqs.Contains(other.shortName);
    }

    // Returns true if either all prereqs or all altPrereqs are met and
    // xpCost is affordable given our current XP total.
    public bool Available()
    {
        // Can't afford it?  Not available.
        if (xpCost > GlobalGameState.unspentXP) return false;

        // Either all `prereqs` or all `altPrereqs` must be met.
        bool ok = true;
        foreach (string prereq in prereqs)
        {
            if (!GlobalGameState.HasProject(prereq))
            {
                ok = false;
            }
        }
        if (ok) return ok;

        if (altPrereqs != null && altPrereqs.Count > 0)
        {
            ok = true;
            foreach (string prereq in altPrereqs)
            {
                if (!GlobalGameState.HasProject(prereq))
                {
                    ok = false;
                }
            }

            if (ok) return ok;
        }
        return false;
    }
}
