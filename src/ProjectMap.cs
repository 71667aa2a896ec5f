/// <summary>
/// ProjectMap watches ProjectNode and draws the node map.
///
/// For starters, I'm going to say that all nodes are the same size.  Larger
/// projects, more of them, will effect how many rows are needed and how far
/// out we put the final nodes.  We'll basically calculate how many we need
/// and use a believeable layout so we can do something moderately reasonable
/// in all cases.
///
/// Anything less than perfect is completely acceptable here for a first, and
/// honestly, probably second, run at this.
///
/// Clicking a node will display details on the right.
/// </summary>

using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

public class ProjectMap : MonoBehaviour
{
    public GameObject nodeUIPrototype;
    public RectTransform hLinePrototype, vLinePrototype;
    public RectTransform arrowheadPrototype;
    public Text projNameText, requirementsText, descriptionText;
    public Text availXPText;
    public SpriteTextButton buyButton;

    // For now, we'll make this easy to change at runtime.
    public Color selectedBorderColor = Color.white;
    public Color deselectedBorderColor = Color.gray;
    public Colors colors;

    // Colors for benefits, because that looks cool and gosh-knows we need that.
    [Serializable]
    public struct Colors
    {
        public Color newOrbit, newPart, lowerCost, newBuilding, other;

        public Color Get(ProjectNode.MajorBenefit benefit)
        {
            switch (benefit)
            {
                case ProjectNode.MajorBenefit.NewOrbit:
                    return newOrbit;
                case ProjectNode.MajorBenefit.NewPart:
                    return newPart;
                case ProjectNode.MajorBenefit.LowerCost:
                    return lowerCost;
                case ProjectNode.MajorBenefit.NewBuilding:
                    return newBuilding;
                case ProjectNode.MajorBenefit.Other:
                    return other;
            }
            return Color.black;
        }
    }

    // Current format string for "{0} XP Avail" to fill in value.
    private string availXPFormat;

    // Mapping back from a node's displayed UI to his orignal object.
    private Dictionary<GameObject, ProjectNode> displayToNode;
    private Dictionary<ProjectNode, GameObject> nodeToDisplay;

    // Currently selected node, if any.
    private ProjectNode selectedNode;

    // Number of nodes currently placed per depth.
    private int[] countAtDepth;

    static Vector2 nodeSize;

    // Called by Unity on startup; do setup and configuration and whatnot.
    void Start()
    {
        // Remember the "X XP avail" text.
        availXPFormat = availXPText.text;

        // Calculate size and locations for our nodes, based on lowest depths
        // first and such, because we're lame like that.  This should really
        // be imported from somewhere and such!
        displayToNode = new Dictionary<GameObject, ProjectNode>();
        nodeToDisplay = new Dictionary<ProjectNode, GameObject>();
        nodeSize = nodeUIPrototype.GetComponent<RectTransform>().sizeDelta;
        countAtDepth = new int[32];
    
        // We'll need the size of the actual tree area for adding lines and stuff
        // later.
        Vector2 treeSize = new Vector2(300, 200);

        // Our Protos are all sized enough to hold one minumum sized Title fine
        // in each case (as of this writing).  Now we fill in the text and
        // such for each node in the tree at last!
        foreach (ProjectNode node in ProjectTree.AllNodes(true))
        {
            GameObject display = Instantiate(nodeUIPrototype);
            display.transform.SetParent(transform, true);
            display.name = node.shortName;

            Text title = display.GetComponentInChildren<Text>();
            title.text = node.displayName;

            Graphic bg = display.GetComponent<Graphic>();
            bg.color = colors.Get(node.benefit);

            // Find placement of the node, and remember it both in the ProjectNode
            // and in our index mapping back to the GameObject.
            RectTransform rect = display.GetComponent<RectTransform>();

            node.row = countAtDepth[node.depth]++;
            rect.anchoredPosition = NodePos(node.depth, node.row);

            nodeToDisplay[node] = display;
            displayToNode[display] = node;

            SetBorderColor(node, deselectedBorderColor);

            // Expand our area for the lines to fill.
            float nodeMaxX = rect.anchoredPosition.x + nodeSize.x;
            float nodeMaxY = -rect.anchoredPosition.y + nodeSize.y;
            treeSize = Vector2.Max(treeSize, new Vector2(nodeMaxX, nodeMaxY));
        }

        // Set the size of the tree area so it's big enough.
        transform.GetComponent<RectTransform>().sizeDelta = treeSize;

        // Remove the prototypes -- all done using them as reference.
        nodeUIPrototype.SetActive(false);
        hLinePrototype.gameObject.SetActive(false);
        vLinePrototype.gameObject.SetActive(false);
        arrowheadPrototype.gameObject.SetActive(false);

        // Finally, stick our top-level display up to date.
        UpdateAvailXP();
        UpdateBuyButton();
        UpdateProjStatus();
    }

    public void SelectNode(GameObject display)
    {
        if (selectedNode != null) SetBorderColor(selectedNode, deselectedBorderColor);

        selectedNode = displayToNode[display];
        SetBorderColor(selectedNode, selectedBorderColor);

        ProjectNode curNode = displayToNode[display];
        ClearLines();
        foreach (ProjectNode other in ProjectTree.AllNodes(false))
        {
            // Draw lines _from_ other nodes that lead to this one.
            if (curNode.DirectlyRequires(other))
            {
                DrawConnection(other, curNode, false);
            }
            // And also _to_ other nodes that this one leads to.
            if (other.DirectlyRequires(curNode))
            {
                DrawConnection(curNode, other, true);
            }
        }

        projNameText.text = curNode.displayName;
        descriptionText.text = Describe(curNode);
        requirementsText.text = DescribeRequirements(curNode);
        UpdateBuyButton();
    }

    public void BuySelected()
    {
        if (selectedNode == null) return;
        if (!GlobalGameState.SpendXP(selectedNode.xpCost)) return;
        GlobalGameState.projectsDone.Add(selectedNode.shortName);

        // XP availability changed, be sure to save.
        GlobalGameState.Save();

        // Update the XP display because we've changed things up a bit.
        UpdateAvailXP();
        SelectNode(nodeToDisplay[selectedNode]);

        // Change layout because oh snap is something done now.
        UpdateProjStatus();

        UseLogger.Log("BuyProject", "proj_key", selectedNode.shortName);
    }

    void SetBorderColor(ProjectNode node, Color color)
    {
        GameObject gobj = nodeToDisplay[node];
        Graphic border = gobj.transform.FindChild("Border").GetComponent<Graphic>();
        border.color = color;
    }

    string Describe(ProjectNode proj)
    {
        string descr = "<size=11>Primary Benefit:";

        Color c = colors.Get(proj.benefit);
        descr += string.Format("<color=\"#{0}\">{1}</color>", ColorUtility.ToHtmlStringRGB(c),
                               StringUtils.CamelCaseToWords(proj.benefit.ToString()));

        descr += "</size>\n\n" + proj.description;

        return descr;
    }

    string DescribeRequirements(ProjectNode proj)
    {
        string req = string.Empty;
        if (proj.prereqs != null && proj.prereqs.Count > 0)
        {
            req = "Requires: " + string.Join(", ", proj.prereqs.Select(x => ProjectTree.Get(x).displayName).ToArray());
        }
        // Currently a way to say "or" just to have it.  For debugging we show it
        // flat-out if available.
        if (proj.altPrereqs != null && proj.altPrereqs.Count > 0)
        {
            req += "\nor: " + string.Join(", ", proj.altPrereqs.Select(x => ProjectTree.Get(x).displayName).ToArray());
        }
        req += "\n\n" + string.Format("Cost: {0} XP", proj.xpCost);

        return req;
    }

    Vector2 NodePos(float column, float row)
    {
        return new Vector2(112 + 220 * column, -62 + -80 * row);
    }

    void DrawConnection(ProjectNode fromNode, ProjectNode toNode, bool bendNearSource)
    {
        List<Vector2> points = new List<Vector2>();

        float jogPos;
        if (!bendNearSource)
        {
            jogPos = fromNode.row + ((toNode.row > fromNode.row) ? .5f : -.5f); 
        }
        else
        {
            jogPos = toNode.row + ((fromNode.row > toNode.row) ? .5f : -.5f);
        }

        if (fromNode.row == toNode.row && toNode.depth == fromNode.depth + 1)
        {
            jogPos = fromNode.row;
        }

        points.Add(NodePos(fromNode.depth, fromNode.row) + new Vector2(nodeSize.x / 2 - 12, 0));
        if (fromNode.row != jogPos)
        {
            points.Add(NodePos(fromNode.depth + 0.5f, fromNode.row));
            points.Add(NodePos(fromNode.depth + 0.5f, jogPos));
        }
        if (jogPos != toNode.row)
        {
            points.Add(NodePos(toNode.depth - 0.5f, jogPos));
            points.Add(NodePos(toNode.depth - 0.5f, toNode.row));
        }
        points.Add(NodePos(toNode.depth, toNode.row) - new Vector2(nodeSize.x / 2 - 4, 0));

        Multiline(points);
        var arrowhead = Instantiate<RectTransform>(arrowheadPrototype);
        arrowhead.SetParent(arrowheadPrototype.parent);
        arrowhead.gameObject.SetActive(true);
        arrowhead.anchoredPosition = points[points.Count-1];
    }

    void Multiline(List<Vector2> points)
    {
        for(int i = 0; i < points.Count-1; i++)
        {
            if (points[i].y == points[i+1].y)
            {
                HLine(points[i], points[i+1]);
            }
            else if (points[i].x == points[i+1].x)
            {
                VLine(points[i], points[i+1]);
            }
            else
            {
                Debug.LogError("Can't draw line from " + points[i] + " to " + points[i+1]);
            }
        }
    }

    void HLine(Vector2 p0, Vector2 p1)
    {
        Sort(ref p0.x, ref p1.x);

        RectTransform line = Instantiate<RectTransform>(hLinePrototype);
        line.SetParent(hLinePrototype.parent);
        line.anchoredPosition = (p0 + p1) * 0.5f;
        line.sizeDelta = new Vector2(p1.x - p0.x + 8, line.sizeDelta.y);
        line.gameObject.SetActive(true);
        line.gameObject.name = "Line from " + p0 + " to " + p1;
    }

    void VLine(Vector2 p0, Vector2 p1)
    {
        Sort(ref p0.y, ref p1.y);

        RectTransform line = Instantiate<RectTransform>(vLinePrototype);
        line.SetParent(vLinePrototype.parent);
        line.anchoredPosition = (p0 + p1) * 0.5f;
        line.sizeDelta = new Vector2(line.sizeDelta.x, p1.y - p0.y + 8);
        line.gameObject.SetActive(true);
        line.gameObject.name = "Line from " + p0 + " to " + p1;
    }

    void ClearLines()
    {
        Transform parent = hLinePrototype.transform.parent;
        for (int i = parent.childCount - 1; i >= 0; --i)
        {
            Transform child = parent.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            Destroy(child.gameObject);
        }
    }

    void UpdateAvailXP()
    {
        availXPText.text = string.Format(availXPFormat, GlobalGameState.unspentXP);
    }

    void UpdateBuyButton()
    {
        if (selectedNode == null || GlobalGameState.IsSandbox())
        {
            buyButton.gameObject.SetActive(false);
            return;
        }

        buyButton.gameObject.SetActive(true);
        Text buttonText = buyButton.GetComponentInChildren<Text>();
        if (GlobalGameState.HasProject(selectedNode.shortName))
        {
            buttonText.text = "Completed";
            buyButton.Disable();
        }
        else
        {
            buttonText.text = "Do It!";
            if (selectedNode.Available())
            {
                buyButton.Enable();
            }
            else
            {
                buyButton.Disable();
            }
        }
    }

    void UpdateProjStatus()
    {
        // Literally all nodes.  Yeah, it might get slow someday and have to be
        // hurried up.
        foreach (ProjectNode node in nodeToDisplay.Keys)
        {
            GameObject obj = nodeToDisplay[node];
            CanvasGroup group = obj.GetComponent<CanvasGroup>();

            GameObject checkDisplay = obj.transform.Find("DoneIndicator").gameObject;

            // Toggle visibility based on if we have it or not.
            if (GlobalGameState.HasProject(node.shortName))
            {
                group.alpha = 1.0f;
                checkDisplay.SetActive(true);
            }
            else
            {
                if (node.Available())
                {
                    group.alpha = 1.0f;
                    checkDisplay.SetActive(false);
                }
                else
                {
                    group.alpha = 0.5f;
                    checkDisplay.SetActive(false);
                }
            }
        }
    }

    void Sort(ref float f1, ref float f2)
    {
        if (f1 > f2)
        {
            float t = f1;
            f1 = f2;
            f2 = t;
        }
    }
}
