/*
 * Defines achievements loaded from GRFON data, tests them against game actions, and shows unlocked
 * ones in a queued popup. Each Achievement holds parsed Condition rules. Achieve checks the action
 * type against checkOn, then prerequisites and projects through Available, then every Condition,
 * and marks the achievement once. Conditions read their value from the design or colony carried by
 * the action. The orbit comes from the colony or, for design changes, from HabDesigner's analysis
 * orbit. AchievementDisplay listens for achievementUnlocked, queues each achievement and plays one
 * scale-in, hold and scale-out animation at a time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Achievement {
    /// <summary>
    /// Selects which action type triggers a check; SimDay has no case in the type filter, so a
    /// SimDay achievement is evaluated for any action.
    /// </summary>
    public enum CheckOn {
        DesignChange,
        SimDay,
        Build,
    }

    public enum ConditionLHS {
        Orbit,
        PartCount,
        LivablePartCount,
        Temperature,
        Population,
        Residents,
        Visitors,
        Income,
    }
    public enum ConditionOp { LT, LTE, EQ, GT, GTE, NEQ }

    public string key;
    public string title;
    public string description;
    public int xp;
    public CheckOn checkOn;
    public List<string> prereqs;
    public List<string> projects;
    public List<Condition> conditions;

    public bool achieved;
    public DateTime date;

    public class Condition {
        ConditionLHS lhs;
        ConditionOp op;
        float rhsValue;
        string rhsString;

        static Dictionary<string, int> opsBySymbol = new Dictionary<string, int> {
            { "<", (int) ConditionOp.LT },
            { "<=", (int) ConditionOp.LTE },
            { "=", (int) ConditionOp.EQ },
            { "==", (int) ConditionOp.EQ },
            { ">",  (int) ConditionOp.GT },
            { ">=", (int) ConditionOp.GTE },
            { "<>", (int) ConditionOp.NEQ },
            { "!=", (int) ConditionOp.NEQ },
        };

        /// <summary>
        /// Parses one "LHS OP RHS" string such as "Population &gt;= 100" into lhs Population, op
        /// GTE, rhsString "100" and rhsValue 100.
        /// </summary>
        public static Condition Load(string s) {
            // The limit of 3 keeps any spaces inside the right-hand side; a string with fewer than
            // three parts throws on the indexing below.
            var parts = s.Split(new char[]{' '}, 3);
            var cond = new Condition();

            // The left-hand name is matched case-insensitively, and Enum.Parse throws on an
            // unknown name.
            cond.lhs = (ConditionLHS)Enum.Parse (typeof(ConditionLHS), parts [0], true);
            // The right-hand text is lowercased so orbit names compare case-insensitively; a
            // non-numeric value leaves rhsValue at 0.
            cond.rhsString = parts [2].ToLower ();
            float.TryParse (cond.rhsString, out cond.rhsValue);

            // An operator that is not listed leaves op at its default, LT.
            switch (parts[1]) {
            case "<": cond.op = ConditionOp.LT; break;
            case "<=": cond.op = ConditionOp.LTE; break;
            case "=": cond.op = ConditionOp.EQ; break;
            case "==": cond.op = ConditionOp.EQ; break;
            case ">": cond.op = ConditionOp.GT; break;
            case ">=": cond.op = ConditionOp.GTE; break;
            case "<>": cond.op = ConditionOp.NEQ; break;
            case "!=": cond.op = ConditionOp.NEQ; break;
            }

            return cond;
        }

        /// <summary>
        /// Evaluates the rule for one action: it picks a design, colony and orbit from the action,
        /// then compares either the orbit name or a numeric value from AchivementCondValue.
        /// </summary>
        public bool SatisfiedBy(Action.Base action) {
            float value = 0;

            HabDesign design = null;
            Colony colony = null;
            Orbit orbit = null;

            if (action is Action.DesignChange) {
                design = (action as Action.DesignChange).design;
                orbit = HabDesigner.Instance.analysisOrbit;
            }
            if (action is Action.SimDay)
                colony = (action as Action.SimDay).colony;
            if (action is Action.Build)
                colony = (action as Action.Build).colony;
                
            // A colony serves as the design for SimDay and Build actions; any other action type
            // gives no design and fails.
            if (design == null)
                design = colony;
            if (design == null)
                return false;

            // A colony's own orbit overrides the analysis orbit.
            if (colony != null)
                orbit = colony.orbit;

            if (lhs == ConditionLHS.Orbit) {
                // Orbit rules need a colony, so they never pass on design changes.
                if (colony == null)
                    return false;
                
                var orbitName = orbit.identifier.ToString ().ToLower ();
                
                switch (op) {
                case ConditionOp.EQ:
                    // The right-hand side may list alternatives separated by '|': "a|b" passes EQ
                    // when the orbit name is a or b, and passes NEQ only when it is neither.
                    var choices = rhsString.Split(new char[]{'|'});
                    foreach (var str in choices) {
                        if (orbitName == str)
                            return true;
                    }
                    return false;

                case ConditionOp.NEQ:
                    choices = rhsString.Split(new char[]{'|'});
                    foreach (var str in choices) {
                        if (orbitName == str)
                            return false;

                    }
                    return true;

                default:
                    Debug.LogError ("Orbit conditions must be == or !=");
                    return false;
                }
            }

            // All other left-hand sides compare a number from the design, given the chosen orbit,
            // against rhsValue.
            value = design.AchivementCondValue (lhs, orbit);

            switch (op) {
            // Equality uses Mathf.Approximately so small float error still counts as equal; the
            // ordered operators compare exactly.
            case ConditionOp.EQ:
                    return Mathf.Approximately (value, rhsValue);
            case ConditionOp.GT:
                    return value > rhsValue;
            case ConditionOp.GTE:
                    return value >= rhsValue;
            case ConditionOp.LT:
                    return value < rhsValue;
            case ConditionOp.LTE:
                    return value <= rhsValue;
            case ConditionOp.NEQ:
                    return ! Mathf.Approximately (value, rhsValue);
            }

            return false;
        }
    }

    /// <summary>
    /// Builds an achievement from a GRFON collection; returns null when key or title is missing or
    /// empty.
    /// </summary>
    public static Achievement Load(GRFON.GrfonCollection data) {
        var achievement = new Achievement();

        achievement.key = data.GetString("key", String.Empty);
        achievement.title = data.GetString("title", String.Empty);
        achievement.description = data.GetString("desc", String.Empty);
        // checkOn is parsed case-insensitively and throws when missing or unknown, before the key
        // and title check below is reached.
        achievement.checkOn = (CheckOn) Enum.Parse(typeof(CheckOn), data.GetString("checkOn", String.Empty), true);
        // Experience defaults to 1 when xp is absent.
        achievement.xp = data.GetInt("xp", 1);
        achievement.prereqs = data.GetStringList ("prereq", false);
        achievement.projects = data.GetStringList ("project", false);

        if (String.IsNullOrEmpty(achievement.key) || String.IsNullOrEmpty(achievement.title))
            return null;

        achievement.conditions = new List<Condition>();
        // A condition entry may be a single string or a collection of strings, each parsed into
        // one Condition; with none, conditions stays an empty list and always passes.
        if (data.ContainsKey("condition")) {
            var node = data["condition"];
            if (node is GRFON.GrfonCollection) {
                foreach (var conditionNode in node as GRFON.GrfonCollection) {
                    achievement.conditions.Add(Condition.Load(conditionNode.ToString()));
                }                
            } else {
                achievement.conditions.Add(Condition.Load(node.ToString()));
            }
        }

        return achievement;
    }

    /// <summary>
    /// True when every known prerequisite is achieved and every listed project is present; a
    /// prerequisite key that AchievementWatcher.GetByKey does not find does not block.
    /// </summary>
    public bool Available() {
        if (prereqs != null) {
            foreach (var prereqKey in prereqs) {
                var prereq = AchievementWatcher.GetByKey (prereqKey);
                if (prereq != null && !prereq.achieved)
                    return false;
            }
        }

        if (projects != null) {
            foreach (var projectKey in projects) {
                if (! GlobalGameState.HasProject(projectKey))
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true only on the call that first unlocks the achievement; later calls return false
    /// at once.
    /// </summary>
    public bool Achieve(Action.Base action) {
        if (achieved)
            return false;

        if (! SatisfiedBy(action))
            return false;

        MarkAchieved ();

        return true;
    }

    protected bool MarkAchieved() {
        achieved = true;
        date = System.DateTime.Now;
        Debug.Log ("ACHIEVED: " + title);

        return true;
    }

    protected bool SatisfiedBy(Action.Base action) {
        // Filters by action type for DesignChange and Build only; SimDay falls through with no
        // type check.
        switch (this.checkOn) {
        case CheckOn.DesignChange:
                if (!(action is Action.DesignChange))
                    return false;
                    break;

        case CheckOn.Build:
                if (!(action is Action.Build))
                    return false;
                    break;
        }

        // Availability is rechecked on every evaluation, so prerequisites and projects gained
        // since loading take effect.
        if (! Available ())
            return false;

        // All conditions must pass, and the first failing one stops the check.
        foreach (var condition in conditions) {
            if (! condition.SatisfiedBy(action))
                return false;
        }

        return true;
    }
}

/// <summary>
/// Popup that shows unlocked achievements one at a time; it needs a CanvasGroup on the same
/// GameObject.
/// </summary>
public class AchievementDisplay : MonoBehaviour {
    public StringEvent setText;
    public StringEvent setXPDisplay;

    public string textFormat = "<color=yellow>{0}</color>: {1}";
    public string xpDisplayFormat = "+{0} XP";

    /// <summary>
    /// Achievements waiting their turn, in unlock order.
    /// </summary>
    List<Achievement> queuedAchievements = new List<Achievement>();
    /// <summary>
    /// The achievement on screen, or null when idle; it decides whether a new unlock starts the
    /// popup at once.
    /// </summary>
    Achievement showing = null;
	
	void Start () {
        GlobalEventRelay.instance.achievementUnlocked.AddListener(HandleAchievementUnlocked);
	}

    /// <summary>
    /// New unlocks always queue and show immediately only when nothing is on screen; otherwise the
    /// finishing callback of the current animation picks them up.
    /// </summary>
    void HandleAchievementUnlocked(Achievement ach) {
        queuedAchievements.Add (ach);
        if (showing == null)
            ShowNext ();
    }

    /// <summary>
    /// Takes the oldest queued achievement first; with an empty queue the popup stays hidden.
    /// </summary>
    void ShowNext () {
        if (queuedAchievements.Count == 0)
            return;

        var toShow = queuedAchievements [0];
        queuedAchievements.RemoveAt (0);

        Show (toShow);
    }

    void Show (Achievement ach) {
        showing = ach;

        setText.Invoke (String.Format (textFormat, ach.title, ach.description));
        setXPDisplay.Invoke (String.Format (xpDisplayFormat, ach.xp));

        var cg = this.GetComponent<CanvasGroup>();
        cg.alpha = 1.0f;
        // Starts from the same squashed scale the closing tween ends on.
        cg.transform.localScale = new Vector3 (0.5f, 0.2f, 0.2f);
        // Timeline: grow to 1.2 in 0.3 s, settle to 1 in 0.1 s, hold for 3 s, pop to 1.2 in 0.1 s,
        // then shrink back in 0.3 s, about 3.8 s in total.
        var sequence = DG.Tweening.DOTween.Sequence ();
        sequence.Append(cg.transform.DOScale (new Vector3 (1.2f, 1.2f, 1.0f), 0.3f));
        sequence.Append(cg.transform.DOScale (Vector3.one, 0.1f));
        sequence.AppendInterval(3.0f);
        sequence.Append(cg.transform.DOScale (new Vector3 (1.2f, 1.2f, 1.0f), 0.1f));            
        sequence.Append(cg.transform.DOScale (new Vector3 (0.5f, 0.2f, 0.2f), 0.3f));
        // Runs when the sequence ends: hides the popup, clears showing and chains to the next
        // queued achievement.
        sequence.AppendCallback (() => {
            cg.alpha = 0.0f;
            showing = null;
            ShowNext ();
        });
    }
}
