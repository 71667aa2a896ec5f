/*
 * Keeps a feed of short resident messages ("squawks") and draws it as a window at the bottom of
 * the screen that can collapse and be dragged. Squawk holds one message and turns it into a
 * tab-separated line and back. SquawkerNames makes random user IDs. SquawkerUI keeps one static
 * list, newest first, shared by every instance. Add puts messages in, SaveToFile and LoadFromFile
 * carry them through a file, and OnGUI runs a four-state slide animation before it draws the frame
 * and the rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// base class so we can save/load all different squawk message contents in
//  a single list/file without knowing particular types
public class Squawk
{
    /// <summary>
    /// Each icon name is also the Resources texture name used to draw a row, and the token Pickle
    /// writes. Renaming a member breaks both its texture and saved feeds.
    /// </summary>
    public enum Icon {
        FaceGrr,
        FaceHappy,
        FaceLaughing,
        FaceNeutral,
        FaceSad,
        FaceShouting,
        FaceUpset,
        FaceSick,
        FaceScared,
        FaceWorried,
        FaceTerrified,
        Info
    };
    public String userID;
    public String message;
    public Icon icon;
    
    public Squawk(String userID, String message, Icon icon) {
        this.userID = userID;
        this.message = message;
        this.icon = icon;
    }
    
    /// <summary>
    /// The sender gets a freshly made random user ID.
    /// </summary>
    public Squawk(String message, Icon icon) {
        this.userID = SquawkerNames.Generate();
        this.message = message;
        this.icon = icon;
    }

    /// <summary>
    /// Matches names without regard to case, so "facesad" gives FaceSad. Any other text gives
    /// defaultValue. The (Icon)i cast works because the members have no explicit values and so run
    /// 0, 1, 2… in the order declared.
    /// </summary>
    static public Icon IconFromString(String str, Icon defaultValue = Icon.FaceNeutral)
    {
        String[] names = Enum.GetNames(typeof(Icon));
        for (int i = 0; i < names.Length; ++i)
        {
            if (String.Equals(str, names[i], StringComparison.OrdinalIgnoreCase))
            {
                return (Icon)i;
            }
        }
        return defaultValue;
    }

    static public String RandomUserID() {
        return SquawkerNames.Generate();
    }

    /// <summary>
    /// Unity's integer Random.Range leaves out the top bound, so every member, Info too, can be
    /// chosen.
    /// </summary>
    static public Icon RandomIcon() {
        System.Array icons = Enum.GetValues(typeof(Icon));
        return (Icon)icons.GetValue(UnityEngine.Random.Range(0, icons.Length));
    }
    
    /// <summary>
    /// The icon is written by name, then the user ID, then the message, with a tab between each.
    /// </summary>
    public String Pickle() {
        return String.Format("{0}\t{1}\t{2}", icon, userID, message);
    }
    
    /// <summary>
    /// Enum.Parse here matches case exactly and throws on an unknown icon name. A line with fewer
    /// than three tab-separated fields throws on the index. LoadFromFile catches both.
    /// </summary>
    static public Squawk Unpickle(String pickle) {     // same string created by Pickle
        String[] splits = pickle.Split(new char[]{'\t'}, 3);  // a tab in the message stays in it
        Icon squawkIcon = (Icon)Enum.Parse(typeof(Squawk.Icon), splits[0]);
        return new Squawk(splits[1], splits[2], squawkIcon);  // different order than Pickle for constructor args
    }
}


public static class SquawkerNames {
    /// <summary>
    /// One unseeded generator shared by every name made in the game, so names differ from run to
    /// run.
    /// </summary>
    static System.Random rnd = new System.Random();
    static List<string> names = new List<string>() {
        "James","Mary","John","Pat","Bobby","Jennifer","Mike","Liz","Will","Linda","David","Barb","Rick","Susan","Joe","Marge","Charlie", "Jessie", "Tom", "Dorothy", "Chris", "Sarah", "Danny", "Karen",
        "Matt", "Nancy", "Don", "Betty", "Tony", "Lisa", "Paul", "Sandy", "Mark", "Helen", "George", "Ashley", "Steve", "Donna", "Ken", "Kim", "Andrew", "Carol",
        "Edward", "Shelly", "Josh", "Emily", "Brian", "Amanda", "Kevin", "Melissa", "Ron", "Deb", "Tim", "Laura", "Jason", "Stephanie", "Jeff", "Rebecca", "Gary", "Sharon",
        "Ryan", "Cynthia", "Nick", "Kathy", "Eric", "Ruth", "Jacob", "Anna", "Stephen", "Shirley", "Jon", "Amy", "Larry", "Angela", "Frank", "Virginia", "Scott", "Brenda",
        "Justin", "Pamela", "Brandon", "Cathie", "Ray", "Kathy", "Greg", "Nicole", "Sam", "Ben", "Janet", "Pat", "Debra", "Jack", "Sam", "Dennis", "Carolyn", "Jerry", "Rachel",
        "Alex", "Heather", "Jeb", "Bill", "Bob", "Taro", "Sakura", "Hibito", "Mutta", "Erin"
    };
    static List<string> things = new List<string>() {
        "Boy","Girl","Man","Dude","Pie","X","Cat","Dawg","Tree","Chick","Gal",
        "Guy","Llama","Penguin","Fish","Pig","Lizard","Frood","Bunny","Bird","Stick",
        "Machine", "Gazer", "Dreamer", "Geezer", "Dood", "Babe", "Lion", "Lamb"
    };
    static List<string> adj = new List<string>() {
        "Space","Crazy","Moon","Galaxy","Cool","Awesome","Rocket","Star","Big","Good","Bad"
    };
    static List<string> occ = new List<string>() {
        "Cook", "Janitor", "Plumber", "Waiter", "Waitress", "Assistant", "Clerk", "Boss", "Player",
        "Blogger", "Duster", "Hacker", "Coder", "Spacer", "Pilot", "Flyer", "Rider", "Engineer",
        "Writer", "Actor", "Companion", "Builder", "Planner", "Mgr"
    };

    /// <summary>
    /// Chooses one of four name patterns with equal odds; Next(4) returns only 0 to 3, so a case
    /// always matches.
    /// </summary>
    static public string Generate() {   
        switch(rnd.Next(4))
        {
        case 0:
            return UsernameNameNumber();
        case 1:
            return UsernameAdjThing();
        case 2:
            return UsernameAdjOcc();
        case 3:
            return UsernameOccThing();
        }
        return null; // can't ever happen
    }
    /// <summary>
    /// A first name followed by a number below 5000, e.g. "Mary" + "1234" gives "Mary1234".
    /// </summary>
    static private string UsernameNameNumber() {
        String s = names[rnd.Next(names.Count)];
        s += rnd.Next(5000).ToString();
        return s;
    }
    /// <summary>
    /// e.g. "Space" + "Cat" + "42" gives "SpaceCat42".
    /// </summary>
    static private string UsernameAdjThing() {
        String s = adj[rnd.Next(adj.Count)];
        s += things[rnd.Next(things.Count)];
        s += rnd.Next(100).ToString();
        return s;
    }
    static private string UsernameAdjOcc() {
        String s = adj[rnd.Next(adj.Count)];
        s += occ[rnd.Next(occ.Count)];
        s += rnd.Next(500).ToString();
        return s;
    }
    static private string UsernameOccThing() {
        String s = occ[rnd.Next(occ.Count)];
        s += things[rnd.Next(things.Count)];
        s += rnd.Next(100).ToString();
        return s;
    }
}


/// <summary>
/// Draws the feed with immediate-mode GUI. It is anchored to the bottom of the screen at xposition,
/// and its height is size.y.
/// </summary>
public class SquawkerUI : MonoBehaviour {
    public String title = "Squawker";
    public GUISkin skin;
    public Vector2 size = new Vector2(160, 400);
    public float xposition = 500;

    //internal state
    enum State { Collapsed, Collapsing, Expanding, Expanded };
    bool draggingTitle;
    private State state = State.Expanded;
    /// <summary>
    /// Time.time at the last Expand or Collapse; the slide fraction in OnGUI is measured from it.
    /// </summary>
    private float stateChangeTime;
    private float nextRandomSquawkTime;
    private bool wasExpanded;               // used to auto-reopen after FavoriteDialog is closed, so it doesn't interfere with normal use

    // static stuff not in Unity object
    static List<Squawk> squawks = new List<Squawk>();

    /// <summary>
    /// Inserts at the front so index 0 is always the newest. The list holds at most 40; the oldest
    /// entry is dropped.
    /// </summary>
    public static void Add(Squawk squawk) {
        squawks.Insert(0, squawk);
        if (squawks.Count > 40)
            squawks.RemoveAt(squawks.Count - 1);
    }

    /// <summary>
    /// Writes the newest entries first, up to limit lines. LoadFromFile appends lines in file
    /// order, so a save followed by a load keeps newest-first order.
    /// </summary>
    public static void SaveToFile(string fullPath, int limit = 10) {
        Stream s = FileUtils.WriteStreamForPath(fullPath);
        try {
            StreamWriter w = new StreamWriter(s);
            int count = 0;
            foreach (Squawk item in squawks)
            {
                w.WriteLine(item.Pickle());
                count += 1;
                if (count >= limit)
                    break;
            }
            // The StreamWriter buffers text and is never disposed. It must be flushed into the
            // stream before the stream is flushed and released.
            w.Flush();
            s.Flush();
        } finally {
            FileUtils.Dispose(s);
        }
    }
    /// <summary>
    /// The list is cleared before reading. If a line fails partway, the catch leaves only the
    /// entries parsed before it, not the list held before the call.
    /// </summary>
    public static void LoadFromFile(string fullPath) {
        squawks.Clear();
        try{
            Stream s = FileUtils.ReadStreamForPath(fullPath);
            try{
                StreamReader r = new StreamReader(s);
                while (!r.EndOfStream)
                {
                    String line = r.ReadLine();
                    squawks.Add(Squawk.Unpickle(line));
                }
            } finally {
                FileUtils.Dispose(s);
            }
        } catch (Exception) {
            // no error; if file is wrong format, just keep existing squawks
        }
    }

    // Use this for initialization
    void Start () {
        // Puts back the saved position and height before the first OnGUI.
        AdjustPosition();
    }
    
    void OnGUI () {
        //theme
        GUI.skin = skin;
        //position / size
        // We support scaling of log window height, and positioning of the x coord.
        // There is no good desktop equivalent to dragging (with or without modifiers)
        //  on the title bar in the mobile UI, so in cross-platform code we have to do
        //  something like what these windowing systems do.
        Rect wholeR = new Rect(xposition, Screen.height - size.y, size.x, size.y);
        // animFrac runs from 0 (fully shown) to 1 (slid down so only a 24-pixel bar shows). For
        // example, 0.15 s into a collapse gives 0.5. In Collapsed the elapsed time stays above 0.3
        // s, so it stays pinned at 1.
        float animFrac = 0;
        if (state == State.Collapsing || state == State.Collapsed) {
            animFrac = (Time.time - stateChangeTime) / .3f;
            if (animFrac > 1) {
                animFrac = 1;
                state = State.Collapsed;
            }
        } else if (state == State.Expanding) {
            animFrac = 1 - (Time.time - stateChangeTime) / .3f;
            if (animFrac < 0) {
                animFrac = 0;
                state = State.Expanded;
            }
        }
        if (animFrac > 0) {
            // For example, with Screen.height 800 and size.y 400, y starts at 400. At animFrac 1
            // it becomes 400 + (776 - 400) = 776, leaving the top 24 pixels on screen.
            wholeR.y += (Screen.height-24 - wholeR.y) * animFrac;
        }

        //draw area
        GUI.BeginGroup(wholeR);
        Rect contentR = DoFrame();
        // During both animations the rows are still drawn; the group clips them. They are skipped
        // only once fully collapsed.
        if (state != State.Collapsed) {
            DoContent(contentR);
        }
        GUI.EndGroup();

        //eat mouse clicks so we don't click through the log window to other buttons.
        if ((Event.current.type == EventType.mouseDown) && wholeR.Contains(Event.current.mousePosition)) {
            Event.current.Use();
        }
    }

    // helper methods for OnGUI -----------------
    void AdjustPosition() {
        // If the saved x would push the right edge past a narrower screen, the window is moved
        // back so it fits.
        xposition = SavedPositions.LoadFloat("squawker.x", xposition);
        size.y = SavedPositions.LoadFloat("squawker.height", size.y);
        if (xposition + size.x > Screen.width)
            xposition = Screen.width - size.x;
    }
    void SavePosition() {
        SavedPositions.SaveFloat("squawker.x", xposition);
        SavedPositions.SaveFloat("squawker.height", size.y);
        SavedPositions.SaveToDisk();
    }
    
    // Also implements dragging the top handle to adjust the window
    // Returns contentR for the inner contents
    Rect DoFrame() {
        //title heading / title bar
        GUIStyle headingStyle = GUI.skin.GetStyle ("Palette Title");
        // The extra 32 pixels of width leave room for the 16-pixel close box placed at x = 8.
        Vector2 headingSize = headingStyle.CalcSize(new GUIContent(title)) + new Vector2(32, 6);
        Rect titleBarR = new Rect (0, 0, headingSize.x, headingSize.y);
        GUI.Label (titleBarR, title, headingStyle);

        //close button
        if (state == State.Expanded) {
            // The close box is centred vertically on the title bar and shows only when fully
            // expanded.
            Rect closeR = new Rect(8, headingSize.y/2 - 8, 16, 16);
            if (GUI.Button(closeR, string.Empty, GUI.skin.GetStyle("Closebox-D"))) {
                Collapse();
            }
        }
        //overall background
        Rect overallR = new Rect (0, headingSize.y, size.x, size.y - headingSize.y);
        GUI.Box (overallR, String.Empty, GUI.skin.GetStyle("Box"));

        //some insets so the bar doesn't touch everything
        Rect contentR = new Rect (10, overallR.y + 2, size.x - 20, overallR.height - 4);

        //drag handling logic -- drag from the title area to move the window
        Event e = Event.current;
        // A press on the title bar of a collapsed window expands it and consumes the event. On an
        // open window the press starts a drag.
        if (e.type == EventType.MouseDown) {
            Vector2 mouseP = Event.current.mousePosition;
            if (state == State.Collapsed) {
                if (titleBarR.Contains(mouseP)) {
                    Expand();
                    Event.current.Use();
                }
            } else {
                if (titleBarR.Contains(mouseP)) {
                    draggingTitle = true;
                }
            }
        } else if (Event.current.type == EventType.MouseUp || !Input.GetMouseButton(0)) {
            if (draggingTitle) {
                draggingTitle = false;
                SavePosition();
            }
        } else if (draggingTitle && Event.current.type == EventType.MouseDrag) {
            // The window is anchored at the bottom, so dragging up (negative delta.y) makes it
            // taller. For example, delta.y -10 adds 10 pixels. Height is then clamped to 90 to
            // Screen.height, and x so the window stays on screen.
            size.y -= Event.current.delta.y;
            xposition += Event.current.delta.x;
            size.y = Mathf.Clamp(size.y, 90, Screen.height);
            xposition = Mathf.Clamp(xposition, 0, Screen.width - size.x);
        }

        return contentR;
    }
    
    /// <summary>
    /// Stacks 48-pixel rows upward from the bottom of the content area, newest (index 0) at the
    /// bottom.
    /// </summary>
    void DoContent(Rect contentR) {
        GUI.BeginGroup (contentR);
        contentR.x = 0;
        contentR.y = 0;
        
        GUIStyle rowStyle = GUI.skin.GetStyle("Squawk Row");
        GUIStyle lastRowStyle = rowStyle;
        float y = contentR.yMax - 48;
        bool firstTime = true;
        foreach (var squawk in squawks) {
            var rowR = new Rect(contentR.x, y, contentR.width, 48);
            GUI.BeginGroup(rowR);
            // The user ID is shown in grey before the message. The icon texture is loaded from
            // Resources by icon name every time a row is drawn.
            GUIContent squawkContent = new GUIContent("<color=#808080ff>" + squawk.userID + "</color>: " + squawk.message,
                                                        Resources.Load<Texture2D>(squawk.icon.ToString()));
            GUI.Box(new Rect(0, 0, rowR.width, rowR.height), squawkContent, firstTime ? lastRowStyle : rowStyle);
            GUI.EndGroup();
            
            y -= 48;
            // With a 200-pixel area, rows are drawn at y 152, 104, 56, 8 and -40 (that last one
            // clipped). Then y is -88 and -88 + 48 < 0 ends the loop.
            if (y + 48 < contentR.yMin)      // Stop early at the top since we clip the inside
                break;
            firstTime = false;
        }
        GUI.EndGroup();
    }

    /// <summary>
    /// The slide starts from fully collapsed, whatever the current state is.
    /// </summary>
    public void Expand() {
        state = State.Expanding;
        stateChangeTime = Time.time;
    }
    /// <summary>
    /// wasExpanded is true only if the window was fully expanded. A window caught in mid-expand
    /// still collapses, but it will not reopen through ExpandIfWasExpanded.
    /// </summary>
    public void Collapse() {
        wasExpanded = state == State.Expanded;
        if (wasExpanded || state == State.Expanding) {
            state = State.Collapsing;
            stateChangeTime = Time.time;
        }
    }
    public void ExpandIfWasExpanded() {
        if (wasExpanded)
            Expand();
    }
}
