/// <summary>
/// ProjectTree is a manager for the ProjectNode objects we need that tell the
/// user what's up with their biz.  At the moment this is *really* tied to one
/// idea for the project map, but in theory we could extend this to satisfy
/// other notions by changing the causation map.
/// </summary>

using UnityEngine;
using System;
using System.Collections.Generic;

public static class ProjectTree
{
    // Global nodes and how to set them up.  These are set up from mods and
    // Reload has to be called whenever adding to the global tree.  We "init"
    // ourselves when needed if nothing else has done so.
    static Dictionary<string, ProjectNode> nodes;
    public static void Reload()
    {
        nodes = new Dictionary<string, ProjectNode>();

        // Iterate over all mods then all nodes, but memoize for perf.  Also
        // remember to force-recalc our depths, we'll need those again!
        foreach (ProjectMod mod in ModManager.ProjectMods())
        {
            foreach (ProjectNode node in mod.nodes)
            {
                node.depth = -1;
                nodes[node.shortName] = node;
            }
        }

        foreach (ProjectNode node in nodes.Values)
        {
            if (node.depth < 0)
            {
                CalcDepth(node.shortName);
            }
        }
    }

    // Get a specific node.
    public static ProjectNode Get(string shortName)
    {
        if (nodes == null) Reload();

        return nodes[shortName];
    }

    // Get all nodes; pass true to sort by displayName (but makes a copy just for fun!)
    public static List<ProjectNode> AllNodes(bool sort = false)
    {
        if (nodes == null) Reload();

        var l = new List<ProjectNode>(nodes.Values);
        if (sort)
        {
            l.Sort((n1,n2) => n1.displayName.CompareTo(n2.displayName));
        }
        return l;
    }

    // Calc depth of a named node; this is called recursively, so it's optimized
    // to save away the depth when found.
    static int CalcDepth(string name)
    {
        ProjectNode node = nodes[name];
        if (node.depth >= 0) return node.depth;

        node.depth = 0;
        foreach (string prereq in node.prereqs.ToArray())
        {
            if (!nodes.ContainsKey(prereq))
            {
                Debug.LogWarning(name + " has prereq " + prereq + ", which does not exist");
                node.prereqs.Remove(prereq);
                continue;
            }
            int depth = CalcDepth(prereq);
            if (depth >= node.depth)
            {
                node.depth = depth + 1;
            }
        }

        foreach (string prereq in node.altPrereqs.ToArray())
        {
            if (!nodes.ContainsKey(prereq))
            {
                Debug.LogWarning(name + " has altreq " + prereq + ", which does not exist");
                node.altPrereqs.Remove(prereq);
                continue;
            }

            int depth = CalcDepth(prereq);
            if (depth >= node.depth)
            {
                node.depth = depth + 1;
            }
        }

        Debug.Log("Node " + node.shortName + " has depth " + node.depth);
        return node.depth;
    }
}
