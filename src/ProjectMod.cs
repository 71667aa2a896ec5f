/*
 * A project mod: a set of research projects for the project tree (ProjectTree gathers the nodes
 * of every project mod). Each unkeyed entry of the mod file is one project with the fields of
 * ProjectNode: shortName, displayName, description, xpCost, benefit, benefitText, prereqs,
 * altPrereqs and costFactors (part cost multipliers keyed by Orbit.ID name).
 */
using System;
using System.Collections.Generic;
using GRFON;
using UnityEngine;

public class ProjectMod : Mod {

	public List<ProjectNode> nodes = new List<ProjectNode>();

	public ProjectMod(GrfonCollection data, string source) : base(source) {
		foreach (GrfonNode entry in data) {
			GrfonCollection proj = entry as GrfonCollection;
			if (proj == null) {
				continue;
			}
			ProjectNode node = ReadNode(proj);
			if (node != null) {
				nodes.Add(node);
			}
		}
	}

	// Reads one project; null (with a warning) when it has no shortName.
	private ProjectNode ReadNode(GrfonCollection proj) {
		string shortName = proj.GetString("shortName", string.Empty);
		if (string.IsNullOrEmpty(shortName)) {
			Debug.LogWarning(source + ": project on line " + proj.lineNum + " has no shortName");
			return null;
		}

		ProjectNode node = new ProjectNode();
		node.shortName = shortName;
		node.displayName = proj.GetString("displayName", shortName);
		node.description = proj.GetString("description", string.Empty);
		node.xpCost = proj.GetInt("xpCost", 0);
		node.benefitText = proj.GetString("benefitText", string.Empty);

		ProjectNode.MajorBenefit benefit;
		string benefitName = proj.GetString("benefit", "Other");
		if (Enum.TryParse(benefitName, true, out benefit) && Enum.IsDefined(typeof(ProjectNode.MajorBenefit), benefit)) {
			node.benefit = benefit;
		}
		else {
			Debug.LogWarning(source + ": project " + shortName + " has unknown benefit " + benefitName);
			node.benefit = ProjectNode.MajorBenefit.Other;
		}

		// a list {A; B} or a single name
		node.prereqs.AddRange(proj.GetStringList("prereqs", true));
		node.altPrereqs.AddRange(proj.GetStringList("altPrereqs", true));

		// costFactors: { LEO: 0.8; HEO: 0.9 }
		GrfonCollection factors = proj.GetCollection("costFactors");
		if (factors != null) {
			foreach (string orbitName in factors.Keys) {
				Orbit.ID id;
				if (Enum.TryParse(orbitName, true, out id) && Enum.IsDefined(typeof(Orbit.ID), id)) {
					node.costFactors[id] = factors.GetFloat(orbitName, 1);
				}
				else {
					Debug.LogWarning(source + ": project " + shortName + " has a cost factor for unknown orbit " + orbitName);
				}
			}
		}
		return node;
	}
}
