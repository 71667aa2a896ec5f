/*
 * Gathers weighted candidate chat messages from three sources (habitat conditions, build failures
 * and mods) into one table, then draws one at random in proportion to its weight, with a fixed
 * extra chance of drawing nothing. NoteTopicLevel maps each topic and level to a fixed urgency and
 * calls a private Comment method, which builds a fresh list of templated lines and hands it to
 * Pick. Pick chooses one line and runs its text through TextUtils.Collapse. Entries stay in the
 * table across SelectSquawk calls until ClearSquawks empties it, so without clearing, old
 * candidates keep competing with new ones. RandomTopic and RandomAttitude give uniform picks for
 * callers deciding what to report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Each instance keeps its own candidate table, so separate instances draw independently; only Pick
/// is static and touches no instance state.
/// </summary>
public class CommentGenerator
{
    /// <summary>
    /// Maps each candidate squawk to its integer weight, which is both its band width in
    /// SelectSquawk and, measured against the fixed 10 for a blank draw, its odds of being shown.
    /// Keys compare by whatever equality Squawk defines, so re-adding an equal squawk overwrites
    /// its weight rather than adding a second entry.
    /// </summary>
    private Dictionary<Squawk, int> squawkUrgency;

    public CommentGenerator()
    {
        // Starts empty, and SelectSquawk on an empty table returns null every time.
        squawkUrgency = new Dictionary<Squawk, int>();
    }

    public void ClearSquawks()
    {
        // Without this, candidates noted in earlier rounds stay in the table and keep their share
        // of every later draw.
        squawkUrgency.Clear();
    }

    /// <summary>
    /// Levels run from lowest to highest, but NoteTopicLevel and the Comment methods test them only
    /// by exact value, never by their order.
    /// </summary>
    public enum Level { WayTooLow, TooLow, AboutRight, TooHigh, WayTooHigh }
    /// <summary>
    /// Only Scared changes anything in this class: it doubles temperature urgency and swaps the
    /// WayTooLow temperature lines. Every other attitude is accepted and ignored.
    /// </summary>
    public enum Attitude { Cheerful, Neutral, Sarcastic, Sad, Angry, Scared }
    /// <summary>
    /// Twelve topics, each with its own case in NoteTopicLevel; RandomTopic draws among all of them
    /// with equal odds.
    /// </summary>
    public enum Topic
    {
        Gravity, Spin, Radiation, Air, CO2, Water, Tilt, Temperature, Docks,
        Communication, Light, General
    }

    /// <summary>
    /// Queues a build-failure notice that names the building. A null mod queues nothing.
    /// </summary>
    public void SquawkAboutBuildFailure(BuildingMod bm)
    {
        if (bm == null) return;

        // Two phrasings with different icons; the bracketed alternatives go through
        // TextUtils.Collapse when Pick chooses one.
        Squawk a = new Squawk(
            "[I|We] [wanted|tried] to [build|develop] " + bm.InfoTitle() +
                ", but couldn't [find|locate] a [good|suitable] [site|place|location].",
            Squawk.Icon.FaceSad);

        Squawk b = new Squawk(
            "No [place|site|location] [good|suitable|appropriate] for building " +
                bm.InfoTitle() + " [to|can] be found.",
            Squawk.Icon.FaceNeutral);

        // Fixed weight 10 equals the blank share in SelectSquawk, so with nothing else queued this
        // notice shows in 10 of 20 draws, about half the time.
        AddSquawkWithUrgency(Pick(new List<Squawk>() { a, b }), 10);
    }

    /// <summary>
    /// Turns one observed condition into a weighted candidate: the switch sets an urgency for the
    /// topic and level, and the matching Comment method supplies the text. Comment methods return
    /// null for levels they have nothing to say about (for example Air at AboutRight), and
    /// AddSquawkWithUrgency then drops the call without adding anything.
    /// </summary>
    public void NoteTopicLevel(Topic topic, Level level, Attitude attitude,
        Colony colony, HabPart habPart)
    {
        // Default weight for any level a case leaves alone, e.g. Gravity at TooLow or AboutRight,
        // or Spin at its low levels.
        int urgency = 10;
        switch (topic)
        {
            // Air has text only for the two low levels. Other levels keep weight 10, but
            // CommentAir returns null for them, so nothing is queued.
            case Topic.Air:
                if (level == Level.TooLow) urgency = 50;
                if (level == Level.WayTooLow) urgency = 90;
                AddSquawkWithUrgency(CommentAir(level, attitude), urgency);
                break;
            // CO2 is weighted in both directions, and high readings outrank the matching low ones
            // (50 and 90 against 20 and 40). AboutRight gets no text.
            case Topic.CO2:
                if (level == Level.TooLow) urgency = 20;
                if (level == Level.WayTooLow) urgency = 40;
                if (level == Level.TooHigh) urgency = 50;
                if (level == Level.WayTooHigh) urgency = 90;
                AddSquawkWithUrgency(CommentCO2(level, attitude), urgency);
                break;
            // Water has text only for the low levels; the rest return null.
            case Topic.Water:
                if (level == Level.TooLow) urgency = 20;
                if (level == Level.WayTooLow) urgency = 40;
                AddSquawkWithUrgency(CommentWater(level, attitude), urgency);
                break;
            // Spin produces text at every level; the two low levels and AboutRight stay at weight
            // 10.
            case Topic.Spin:
                if (level == Level.TooHigh) urgency = 30;
                if (level == Level.WayTooHigh) urgency = 50;
                AddSquawkWithUrgency(CommentSpin(level, attitude), urgency);
                break;
            // Gravity is asymmetric: WayTooLow scores 30 but TooLow keeps the default 10, while
            // high gravity climbs to 40 and then 80.
            case Topic.Gravity:
                if (level == Level.TooHigh) urgency = 40;
                if (level == Level.WayTooHigh) urgency = 80;
                if (level == Level.WayTooLow) urgency = 30;
                AddSquawkWithUrgency(CommentGravity(level, attitude), urgency);
                break;
            // Radiation produces text at every level; the low levels and AboutRight keep the
            // default 10.
            case Topic.Radiation:
                if (level == Level.TooHigh) urgency = 35;
                if (level == Level.WayTooHigh) urgency = 60;
                AddSquawkWithUrgency(CommentRadiation(level, attitude), urgency);
                break;
            // Tilt has text only for the high levels, so lower readings queue nothing.
            case Topic.Tilt:
                if (level == Level.TooHigh) urgency = 40;
                if (level == Level.WayTooHigh) urgency = 85;
                AddSquawkWithUrgency(CommentTilt(level, attitude), urgency);
                break;
            case Topic.Temperature:
                if (level == Level.TooHigh) urgency = 20;
                if (level == Level.WayTooHigh) urgency = 55;
                if (level == Level.TooLow) urgency = 15;
                if (level == Level.WayTooLow) urgency = 40;
                // Doubling applies after the level weight, the default included: Scared at
                // WayTooHigh gives 55 * 2 = 110, and Scared at AboutRight gives 10 * 2 = 20.
                if (attitude == Attitude.Scared) urgency *= 2;
                AddSquawkWithUrgency(CommentTemperature(level, attitude), urgency);
                break;
            // Docks complain only at low levels, with 12 and 11 just above the blank draw's 10;
            // other levels return null.
            case Topic.Docks:
                if (level == Level.WayTooLow) urgency = 12;
                if (level == Level.TooLow) urgency = 11;
                AddSquawkWithUrgency(CommentDocks(level, attitude), urgency);
                break;
            // The only case written as an else chain, so every level gets an explicit weight.
            // AboutRight, TooHigh and WayTooHigh all get 1, which makes bandwidth praise rare next
            // to the blank draw's 10.
            case Topic.Communication:
                if (level == Level.WayTooLow) urgency = 11;
                else if (level == Level.TooLow) urgency = 5;
                else urgency = 1;
                AddSquawkWithUrgency(CommentCommunication(level, attitude), urgency);
                break;
            // Light has text only for the low levels; brighter readings queue nothing.
            case Topic.Light:
                if (level == Level.WayTooLow) urgency = 55;
                if (level == Level.TooLow) urgency = 35;
                AddSquawkWithUrgency(CommentLight(level, attitude), urgency);
                break;
            // General ignores level and always uses the default 10. It is the only case that
            // passes colony and habPart on.
            case Topic.General:
                AddSquawkWithUrgency(CommentGeneral(attitude, colony, habPart), urgency);
                break;
            // All twelve named topics have cases, so this branch runs only for a Topic value cast
            // from an integer outside them, and nothing is queued.
            default:
                Debug.LogError("Hey, go add a case to CommentGenerator.NoteTopicLevel!");
                break;
        }
    }

    /// <summary>
    /// Asks every registered mod for one manage-mode squawk, reusing a single context object for
    /// all of them. Each mod's returned weight becomes its urgency as is, so mod weights compete on
    /// the same scale as the built-in ones, where 10 is the blank draw's share.
    /// </summary>
    public void AddModSquawks(Colony colony, HabPart part)
    {
        SquawkMod.ContextData cd = new SquawkMod.ContextData(colony, part);
        foreach (SquawkMod sm in ModManager.SquawkMods())
        {
            int weight;
            Squawk squawk = sm.GetSquawk(SquawkMod.Context.ManageMode, cd, out weight);
            // A mod that returns null opts out, and the weight it set is ignored.
            if (squawk != null)
            {
                AddSquawkWithUrgency(squawk, weight);
            }
        }
    }

    /// <summary>
    /// Draws one candidate with probability weight / (total + 10) and returns null for the
    /// remaining 10 / (total + 10). Example: weights 50 and 10 give sum 70 and r from 0 to 69.
    /// Below 50 picks the first, 50 to 59 the second, and 60 to 69 falls off the end as null. A
    /// drawn candidate stays in the table.
    /// </summary>
    public Squawk SelectSquawk()
    {
        int sum = squawkUrgency.Values.Sum();
        sum += 10; // a blank one is an option, too
        // Integer Random.Range excludes its upper bound, so r runs from 0 to sum - 1 and the blank
        // band is exactly 10 values wide.
        int r = UnityEngine.Random.Range(0, sum);
        // Dictionary enumeration order is unspecified. That changes which r values map to which
        // entry, but not any entry's odds.
        foreach (var entry in squawkUrgency)
        {
            if (r < entry.Value) return entry.Key;
            // Subtracting each passed weight shifts r into the next entry's band, so every entry
            // wins for exactly as many r values as its weight.
            r -= entry.Value;
        }
        // Reached when r lands in the extra 10 values added to the sum; the caller gets null as
        // the blank choice.
        return null;
    }

    /// <summary>
    /// Ignores null so Comment results can be passed straight in. Indexer assignment means a later
    /// add for an equal key replaces the earlier weight instead of summing with it.
    /// </summary>
    private void AddSquawkWithUrgency(Squawk squawk, int urgency)
    {
        if (squawk == null) return;
        squawkUrgency[squawk] = urgency;
    }

    /// <summary>
    /// Enum.GetValues lists every declared value and the integer Random.Range upper bound is
    /// exclusive, so each of the twelve topics, General included, has a 1 in 12 chance.
    /// </summary>
    public Topic RandomTopic()
    {
        Array values = Enum.GetValues(typeof(Topic));
        return (Topic)values.GetValue(UnityEngine.Random.Range(0, values.Length));
    }

    /// <summary>
    /// Same uniform draw over the six attitudes; only Scared has any effect in this class.
    /// </summary>
    public Attitude RandomAttitude()
    {
        Array values = Enum.GetValues(typeof(Attitude));
        return (Attitude)values.GetValue(UnityEngine.Random.Range(0, values.Length));
    }

    /// <summary>
    /// Air text exists only for the two low levels; every other level returns null, which the add
    /// in NoteTopicLevel ignores.
    /// </summary>
    private Squawk CommentAir(Level level, Attitude attitude)
    {
        //no attitude difference
        if (level == Level.WayTooLow)
            return Pick(new List<Squawk> {
                new Squawk("Can't... breathe...", Squawk.Icon.FaceSick),
                new Squawk("I hate having to [wear|use] an [air|oxygen] mask!", Squawk.Icon.FaceGrr),
                new Squawk("Why [is it|does it feel] like Mt. Everest here?!?", Squawk.Icon.FaceUpset),
                new Squawk("Air... I need air...", Squawk.Icon.FaceWorried),
            });
        else if (level == Level.TooLow)
            return Pick(new List<Squawk>
            {
                new Squawk("I have got a [SERIOUS|TERRIBLE|NASTY] headache!", Squawk.Icon.FaceUpset),
                new Squawk("Can't get enough air!", Squawk.Icon.FaceGrr),
                new Squawk("[Geez|Man|Sheesh|Oi], I'm [always|constantly] out of breath here.", Squawk.Icon.FaceSad),
                new Squawk("Gasp... wheeze...", Squawk.Icon.FaceWorried),
            });
        return null;
    }

    /// <summary>
    /// Has text for both directions, and the high lists reuse several Air lines. AboutRight returns
    /// null.
    /// </summary>
    private Squawk CommentCO2(Level level, Attitude attitude)
    {
        //no attitude difference
        if (level == Level.WayTooHigh) //insufficient ventilation
            return Pick(new List<Squawk> {
                new Squawk("Can't... breathe...", Squawk.Icon.FaceWorried),
                new Squawk("I hate having to [wear|use] an [air|oxygen] mask!", Squawk.Icon.FaceGrr),
                new Squawk("[Where am I|What is this place]?!?", Squawk.Icon.FaceUpset),
                new Squawk("What's [going on|happening]?!?", Squawk.Icon.FaceScared),
                new Squawk("Air... I need air...", Squawk.Icon.FaceSick),
            });
        // The ifs are not chained, but each one returns, so at most one list is built.
        if (level == Level.TooHigh) //insufficient ventilation
            return Pick(new List<Squawk>
            {
                new Squawk("I have got a [SERIOUS|TERRIBLE|NASTY] headache!", Squawk.Icon.FaceUpset),
                new Squawk("I don't [know|understand] why I can't catch my breath.", Squawk.Icon.FaceSick),
                new Squawk("[Geez|Man|Sheesh|Oi], I'm [always|constantly] out of breath here.", Squawk.Icon.FaceSad),
                new Squawk("Gasp... wheeze...", Squawk.Icon.FaceWorried),
            });
        if (level == Level.TooLow) //too many plants
            return Pick(new List<Squawk>
            {
                new Squawk("Hmm, my [tomatoes|peppers|daisies] [appear|seem] to be wilting.", Squawk.Icon.FaceWorried),
                new Squawk("That's [weird|odd|strange], the [leaves|trees|plants] are all starting to [wilt|turn brown].", Squawk.Icon.FaceWorried),
                new Squawk("Why can't I seem to grow anything these days?", Squawk.Icon.FaceSad),
                new Squawk("My [tomatoes|peppers|daisies|gardon] just won't grow!", Squawk.Icon.FaceUpset),
            });
        if (level == Level.WayTooLow) //too many plants
            return Pick(new List<Squawk>
            {
                new Squawk("Argh!  My [tomatoes|peppers|daisies] are completely [wilted|dead|brown]!", Squawk.Icon.FaceGrr),
                new Squawk("All the [leaves|trees|plants] are [wilted|dead|brown]!", Squawk.Icon.FaceUpset),
                new Squawk("What is [up|going on|the deal] with the [plants|foliage]?!?", Squawk.Icon.FaceTerrified),
                new Squawk("It looks [like winter|dead|very goth|so desolate] in here.", Squawk.Icon.FaceSad),
            });
        // AboutRight and any out-of-range value end here with nothing to say.
        return null;
    }

    /// <summary>
    /// Only low water levels produce text.
    /// </summary>
    private Squawk CommentWater(Level level, Attitude attitude)
    {
        //no attitude difference
        if (level == Level.WayTooLow)
            return Pick(new List<Squawk> {
                new Squawk("[Ugh|Yuck|Ick], I don't think [this|the] water is [quite|very] clean!", Squawk.Icon.FaceSick),
                new Squawk("Why [don't they|doesn't somebody|doesn't someone] do something about the water?!", Squawk.Icon.FaceGrr),
                new Squawk("I[ really| sure|] wish there [was|were] enough water [to go around|for everybody|for everyone]!", Squawk.Icon.FaceUpset),
                new Squawk("Water, water, everywhere... [wait|oh|but no], actually [no|not|not so much].", Squawk.Icon.FaceWorried),
                new Squawk("Water [shortages|outages|limits|rationing]?  [Really|Seriously]?", Squawk.Icon.FaceUpset),
                new Squawk("I can't do [this|my job|anything] without [clean|fresh|enough] water!", Squawk.Icon.FaceGrr),
                new Squawk("So much water [all over|in|around] the Solar System... but not enough for [us|me].", Squawk.Icon.FaceSad),
                new Squawk("[Uh-oh|Oh dear|Oh my]... I hope they [fix|upgrade|improve] the water [systems|supply] soon!", Squawk.Icon.FaceWorried),
            });
        // TooLow lines complain about dry greenery, while WayTooLow lines are about water for
        // people.
        if (level == Level.TooLow)
            return Pick(new List<Squawk>
            {
                new Squawk("The grass [looks|seems|appears] [awfully|pretty|rather|a bit] [dry|parched][ here.|, doesn't it?]", Squawk.Icon.FaceSad),
                new Squawk("The plants [look|seem|appear] [awfully|pretty|rather|a bit] [dry|parched][ here.|, don't they?]", Squawk.Icon.FaceSad),
                new Squawk("Well, at least there's enough water for [us|people|the buildings].", Squawk.Icon.FaceNeutral),
                new Squawk("I wish [the grass|the lawn|the greenery] didn't look so [dry|brown|thirsty].", Squawk.Icon.FaceNeutral),
            });
        return null;
    }

    /// <summary>
    /// Ignores attitude; only the two high levels produce text.
    /// </summary>
    private Squawk CommentTilt(Level level, Attitude attitude)
    {
        if (level == Level.WayTooHigh)
            return Pick(new List<Squawk> {
                new Squawk("AAAAAAAAH!", Squawk.Icon.FaceTerrified),
                new Squawk("My house is [falling|sliding] [sideways|over]!", Squawk.Icon.FaceGrr),
                new Squawk("Why is [everything|the world] sideways?!?", Squawk.Icon.FaceUpset),
                new Squawk("[Whee|Wahoo|Woot]!  [I'm|We're] [standing|sitting] on the wall!", Squawk.Icon.FaceLaughing),
            });
        if (level == Level.TooHigh)
            return Pick(new List<Squawk>
            {
                new Squawk("WHAT is going on with the gravity?!?", Squawk.Icon.FaceWorried),
                new Squawk("Dude, didn't this street used to be level?", Squawk.Icon.FaceWorried),
                new Squawk("Why can't I get this picture to hang straight?", Squawk.Icon.FaceSick),
                new Squawk("Why do my plates keep sliding off the table?", Squawk.Icon.FaceWorried),
                new Squawk("Is it me, or is the world wobbling?", Squawk.Icon.FaceSick),
                new Squawk("Make it stop, I swear I'll never drink again!", Squawk.Icon.FaceSick),
                new Squawk("Augh! I can't believe the ground is tilting!", Squawk.Icon.FaceUpset),
            });
        // Lower tilt levels return null, so NoteTopicLevel queues nothing for them.
        return null;
    }

    /// <summary>
    /// All five levels have a list, so the fallback at the end is reached only for values outside
    /// the enum.
    /// </summary>
    private Squawk CommentGravity(Level level, Attitude attitude)
    {
        //no attitude difference
        if (level == Level.WayTooLow)
            return Pick(new List<Squawk> {
                new Squawk("I'm [flying|floating]!!!", Squawk.Icon.FaceLaughing),
                new Squawk("I can leap tall buildings in a single bound!", Squawk.Icon.FaceLaughing),
                new Squawk("This low gravity is [fun|neat], but I worried about my bones...", Squawk.Icon.FaceNeutral),
                new Squawk("I think my [bones|muscles] are getting weak.", Squawk.Icon.FaceWorried),
                new Squawk("I need to get more exercise.", Squawk.Icon.FaceWorried),
                new Squawk("I don't know if I can ever [go back|return] to Earth.", Squawk.Icon.FaceSick),
                new Squawk("Oi, I think my bones are turning to [jelly|rubber].", Squawk.Icon.FaceSad),
            });
        if (level == Level.TooLow)
            return Pick(new List<Squawk>
            {
                new Squawk("I lost [45|30|20] pounds just by moving here.", Squawk.Icon.FaceLaughing),
                new Squawk("This gravity puts a real [bounce|spring] in my step.", Squawk.Icon.FaceHappy),
                new Squawk("Man, I can't raise [a family|kids] here!", Squawk.Icon.FaceSad),
                new Squawk("I don't think it's [OK|safe] for kids to grow up here.", Squawk.Icon.FaceWorried),
            });
        if (level == Level.AboutRight)
            return Pick(new List<Squawk>
            {
                new Squawk("Feels just like [home|Earth].", Squawk.Icon.FaceNeutral),
                new Squawk("My kids love it here!", Squawk.Icon.FaceHappy),
                new Squawk("This [seems|feels] like a good place to raise [a family|kids].", Squawk.Icon.FaceHappy),
                new Squawk("I appreciate the gravity of the situation.", Squawk.Icon.FaceLaughing),
                new Squawk("At least my [bones|muscles] aren't going to [atrophy|get weak]!", Squawk.Icon.FaceNeutral),
                new Squawk("Well, I guess my bones won't get [weak|brittle] here.", Squawk.Icon.FaceHappy),
                new Squawk("I wish the gravity were [just |]a [little|bit|hair] lighter.  I'm tired!", Squawk.Icon.FaceWorried),
            });
        if (level == Level.TooHigh)
            return Pick(new List<Squawk>
            {
                new Squawk("Oi, I get tired just [walking|standing] here!", Squawk.Icon.FaceGrr),
                new Squawk("The gravity here is a drag.", Squawk.Icon.FaceSad),
                new Squawk("This place is like, [super |]heavy, man.", Squawk.Icon.FaceWorried),
                new Squawk("My kids are going to grow up super-strong!", Squawk.Icon.FaceLaughing),
                new Squawk("My [daughter broke her|son broke his] [hand|wrist] just falling down.", Squawk.Icon.FaceUpset),
            });
        if (level == Level.WayTooHigh)
            return Pick(new List<Squawk>
            {
                new Squawk("Oi, I get tired just walking here!", Squawk.Icon.FaceGrr),
                new Squawk("The gravity here is too strong!", Squawk.Icon.FaceShouting),
                new Squawk("Even being [a couch potato|lazy] is too much work here!", Squawk.Icon.FaceWorried),
                new Squawk("If I ever go back home, I'm going to be super-strong!", Squawk.Icon.FaceLaughing),
                new Squawk("I can barely lift my [hands|arms] to type this message.", Squawk.Icon.FaceSad),
            });
        // Unlike Air or Water, this never returns null, so a gravity report always queues
        // something.
        return new Squawk("How 'bout that gravity!", Squawk.Icon.FaceWorried);
    }

    /// <summary>
    /// Builds one base list shared by both low levels and adds extra lines only for WayTooLow.
    /// </summary>
    private Squawk CommentSpin(Level level, Attitude attitude)
    {
        //no attitude differences
        if (level == Level.WayTooLow || level == Level.TooLow)
        {
            List<Squawk> lowStuff = new List<Squawk> {
                new Squawk("Love how stable it feels here!", Squawk.Icon.FaceHappy),
                new Squawk("I hardly notice the spin.", Squawk.Icon.FaceHappy),
                new Squawk("Nice stable ground.  I like that!", Squawk.Icon.FaceLaughing)
            };
            // Example: TooLow picks from 3 lines and WayTooLow from those 3 plus 2, so each base
            // line's chance drops from one in three to one in five.
            if (level == Level.WayTooLow)
                lowStuff.AddRange(new List<Squawk>
                {
                    new Squawk("Hey, I can actually catch a ball!", Squawk.Icon.FaceLaughing),
                    new Squawk("I can hardly tell we're moving at all.", Squawk.Icon.FaceHappy),
                });
            return Pick(lowStuff);
        }
        if (level == Level.AboutRight)
            return Pick(new List<Squawk>
            {
                new Squawk("Coriolis force is [interesting|kinda neat].", Squawk.Icon.FaceNeutral),
                new Squawk("The [spin|rotation] isn't [bugging|bothering] me.", Squawk.Icon.FaceNeutral),
                new Squawk("I [love|like|dig] how when you throw [a ball|something], it doesn't [fly|go] straight!", Squawk.Icon.FaceLaughing),
                new Squawk("[You get|I got] used to the spin pretty [quick|fast|soon].", Squawk.Icon.FaceHappy),
                new Squawk("[Yeah|Yes], it's [spinning|rotating], but it's not too [bad|noticeable|terrible].", Squawk.Icon.FaceHappy),
            });
        if (level == Level.TooHigh)
            return Pick(new List<Squawk>
            {
                new Squawk("I think I'm going to [ralph|barf].", Squawk.Icon.FaceSick),
                new Squawk("Ugh, I'm feeling [sick|nauseous].", Squawk.Icon.FaceSick),
                new Squawk("So. Dizzy.", Squawk.Icon.FaceUpset),
                new Squawk("This does NOT feel like Earth[ at all|].", Squawk.Icon.FaceSad),
                new Squawk("I'm getting motion sick", Squawk.Icon.FaceSick),
                new Squawk("Please stop I'm too dizzy", Squawk.Icon.FaceUpset),
                new Squawk("WHEEE!!!", Squawk.Icon.FaceLaughing),
                new Squawk("Round and round the space colony...", Squawk.Icon.FaceLaughing),
            });
        if (level == Level.WayTooHigh)
            return Pick(new List<Squawk>
            {
                new Squawk("UGG this is worse than those spin rides at [fairs|parks].", Squawk.Icon.FaceSick),
                new Squawk("OMG I just lost my lunch.", Squawk.Icon.FaceSick),
                new Squawk("WHEEE!!!", Squawk.Icon.FaceLaughing),
                new Squawk("BLEEAGGHH!!!", Squawk.Icon.FaceUpset),
                new Squawk("HELP I'm trapped in a centrifuge!", Squawk.Icon.FaceWorried),
                new Squawk("This is NOT supposed to feel like a wheel", Squawk.Icon.FaceShouting),
                new Squawk("I CANT DO ANYTHING BECAUSE IM TOO DIZZY!!!", Squawk.Icon.FaceGrr),
                new Squawk("Want a challenge? try walking in a straight line.", Squawk.Icon.FaceSad),
                new Squawk("The spin rate is much to high to allow productive habitation", Squawk.Icon.FaceSad),
                new Squawk("Stop the ride, I want to get off!", Squawk.Icon.FaceUpset),
            });
        // Fallback only for values outside the enum; every named level returns earlier.
        return new Squawk("How 'bout that spin?", Squawk.Icon.FaceLaughing);
    }

    /// <summary>
    /// Same layout as spin: a shared low list of 4 lines, which grows to 9 for WayTooLow.
    /// </summary>
    private Squawk CommentRadiation(Level level, Attitude attitude)
    {
        if (level == Level.WayTooLow || level == Level.TooLow)
        {
            List<Squawk> lowStuff = new List<Squawk> {
                new Squawk("There's even less radiation here than on Earth!", Squawk.Icon.FaceHappy),
                new Squawk("I [love|dig|like] how [low|tiny] the radiation level[ is|s are] here.", Squawk.Icon.FaceHappy),
                new Squawk("[Hah|Hee hee], no cancer for me!", Squawk.Icon.FaceLaughing),
                new Squawk("No [worries|concerns] about radiation here.", Squawk.Icon.FaceHappy),
            };
            if (level == Level.WayTooLow)
                lowStuff.AddRange(new List<Squawk> {
                    new Squawk("Is [my|this] dosimeter [even working|broken]?!", Squawk.Icon.FaceWorried),
                    new Squawk("I think [my|this] dosimeter is broken!", Squawk.Icon.FaceLaughing),
                    new Squawk("Your dosimeter's [fine|OK]; radiation here really <i>is</i> that low!", Squawk.Icon.FaceHappy),
                    new Squawk("Who even needs a dosimeter here anyway?", Squawk.Icon.FaceLaughing),
                    new Squawk("My [kids|family] will be safe from radiation here.", Squawk.Icon.FaceHappy)
                });
            return Pick(lowStuff);
        }
        if (level == Level.AboutRight)
            return Pick(new List<Squawk>
            {
                new Squawk("Radiation here's about the same as Earth.", Squawk.Icon.FaceNeutral),
                new Squawk("Can't complain about the radiation.  Much.", Squawk.Icon.FaceHappy),
                new Squawk("Shielding here seems pretty good.", Squawk.Icon.FaceHappy),
                new Squawk("My dosimeter reads about the same as back home.", Squawk.Icon.FaceNeutral),
                new Squawk("My kids'll be safe enough from radiation here.", Squawk.Icon.FaceHappy),
            });
        if (level == Level.TooHigh)
            return Pick(new List<Squawk>
            {
                new Squawk("Oi, I don't like what my dosimeter's [saying|reading]!", Squawk.Icon.FaceSad),
                new Squawk("What's up with this radiation?!?", Squawk.Icon.FaceGrr),
                new Squawk("My [goldfish|hamster] got cancer.", Squawk.Icon.FaceSad),
                new Squawk("I'd be afraid to raise [kids|a family] here.  Too many rads.", Squawk.Icon.FaceWorried),
                new Squawk("Why didn't they add more shielding here?", Squawk.Icon.FaceUpset),
                new Squawk("You guys are a bunch of wimps... radiation makes you strong!", Squawk.Icon.FaceLaughing),
            });
        if (level == Level.WayTooHigh)
            return Pick(new List<Squawk>
            {
                new Squawk("Dosimeter's going crazy!", Squawk.Icon.FaceWorried),
                new Squawk("[Ugh|Yuck|Oog].  I feel [awful|terrible].", Squawk.Icon.FaceSick),
                new Squawk("Every[body|one]'s getting radiation poisoning!", Squawk.Icon.FaceGrr),
                new Squawk("We can't [live|stay] here, we'll get cancer for sure!", Squawk.Icon.FaceUpset),
                new Squawk("My [hamster|gerbil|pet lizard] just [died of|got] radiation poisoning.", Squawk.Icon.FaceSad),
                new Squawk("[Whoa|Geez|Man|Yikes], the radiation here is [way|much] too high!", Squawk.Icon.FaceWorried),
            });
        // Reached only for values outside the five levels, so radiation reports always queue
        // something.
        return new Squawk("Radiation stinks.", Squawk.Icon.FaceNeutral);
    }

    /// <summary>
    /// The only Comment method that reads attitude, and only at WayTooLow.
    /// </summary>
    private Squawk CommentTemperature(Level level, Attitude attitude)
    {
        if (level == Level.WayTooLow)
        {
            // Scared gets the alarmed lines. Every other attitude falls through to the mixed list
            // below, which NoteTopicLevel weights without doubling.
            if (attitude == Attitude.Scared)
                return Pick(new List<Squawk> {
                    new Squawk("OMG it is [STUPIDLY|CRAZY|DANGEROUSLY] cold [out there|in here]!", Squawk.Icon.FaceShouting),
                    new Squawk("I can't [step|walk|go] out of my [house|home|apartment] without a [space suit|parka]!", Squawk.Icon.FaceGrr),
                    new Squawk("It's [instant|lethal] frostbite out there. I'm afraid to leave my [house|home|apartment].", Squawk.Icon.FaceScared),
                    new Squawk("Why didn't they [plan|build|provide] [enough|sufficiet] [power|energy|juice] for the heaters?!?", Squawk.Icon.FaceSad),
                    new Squawk("Well this [sucks|stinks|is awful|is terrible]. I'm moving some[place|where] [warmer|not freezing].", Squawk.Icon.FaceGrr),
                });
            return Pick(new List<Squawk> {
                new Squawk("YAY Snow! I can [build a snowman|go skiing|have a snowball fight]!", Squawk.Icon.FaceLaughing),
                new Squawk("WHY is there FROST on my [windows|lawn|garden]?!?", Squawk.Icon.FaceGrr),
                new Squawk("[Augh|Man|Geez]!  [I can't|Can you] believe how COLD it is!?!", Squawk.Icon.FaceShouting),
                new Squawk("All the [sidewalks|roads|paths] are [covered|coated] in ice.", Squawk.Icon.FaceSad),
                new Squawk("Brr! [I'm|It's] [cold|freezing]!", Squawk.Icon.FaceSad),
            });
        }
        if (level == Level.TooLow)
            return Pick(new List<Squawk> {
                new Squawk("Be cool[,|...] real cool.", Squawk.Icon.FaceLaughing),
                new Squawk("Who needs a fridge when it's this cold out?", Squawk.Icon.FaceGrr),
                new Squawk("Is it [supposed|OK for it|normal for it] to be [chilly|cool|cold] in here?", Squawk.Icon.FaceScared),
                new Squawk("[Whew|Brr|Goodness], it's chilly!", Squawk.Icon.FaceWorried),
            });
        // The $COLONYNAME token stays in the message as written; nothing in this class replaces
        // it.
        if (level == Level.AboutRight)
            return Pick(new List<Squawk>
            {
                new Squawk("[Nice|Pleasant] temperature here.", Squawk.Icon.FaceNeutral),
                new Squawk("It's always a [nice|beautiful|perfect] day here!", Squawk.Icon.FaceHappy),
                new Squawk("Another [pleasant|great|perfect|nice] day in $COLONYNAME!", Squawk.Icon.FaceHappy),
                new Squawk("[Perfect|Ideal] weather.  [Again|As usual].", Squawk.Icon.FaceLaughing),
                new Squawk("Sure, it's [nice|comfy|pleasant], but... I [miss|wish there was] snow.", Squawk.Icon.FaceWorried),
            });
        if (level == Level.TooHigh)
            return Pick(new List<Squawk> {
                new Squawk("It's warm outside.", Squawk.Icon.FaceNeutral),
                new Squawk("I don't like this heat",Squawk.Icon.FaceUpset),
            });
        if (level == Level.WayTooHigh)
            return Pick(new List<Squawk> {
                new Squawk("So. Hot.",Squawk.Icon.FaceGrr),
                new Squawk("My [dad|mom|son|neighbour] just got heat stroke.",Squawk.Icon.FaceSad),
            });
        // Fallback only for values outside the five levels.
        return new Squawk("Temperature!", Squawk.Icon.FaceWorried);
    }

    /// <summary>
    /// Both low levels share one list; anything else returns null, so docks never produce praise.
    /// </summary>
    private Squawk CommentDocks(Level level, Attitude attitude)
    {
        //no attitude difference
        if (level == Level.WayTooLow || level == Level.TooLow)
            return Pick(new List<Squawk> {
                new Squawk("[Sad that|Too bad|It's a shame that] [we don't have|there aren't] any docking ports.", Squawk.Icon.FaceNeutral),
                new Squawk("Why didn't they include any docks in this [colony|settlement]?", Squawk.Icon.FaceWorried),
                new Squawk("[Tourists|People|Folks|Visitors] could [come and go|arrive and leave|visit] a lot easier if [we had|there were] some docks!", Squawk.Icon.FaceSad),
                new Squawk("[I like|It's nice] that we don't get [a lot of|many] [tourists|visitors] here.", Squawk.Icon.FaceHappy),
            });
        return null;
    }

    /// <summary>
    /// Only the two low levels produce text; brighter levels return null.
    /// </summary>
    private Squawk CommentLight(Level level, Attitude attitude)
    {
        //no attitude difference
        if (level == Level.WayTooLow)
            return Pick(new List<Squawk>
                                {
                new Squawk("I feel like [I'm|we're] living in \"Heart of Darkness\".", Squawk.Icon.FaceLaughing),
                new Squawk("[Wow|Dood|Hey], it's [so|very]... goth.", Squawk.Icon.FaceLaughing),
                new Squawk("It's [almost|practically] [like|dark as] a [cave|cavern] in here!", Squawk.Icon.FaceGrr),
                new Squawk("Was this [colony|hab|habitat] [designed|intended] for vampires?", Squawk.Icon.FaceGrr),
                new Squawk("[Augh|Man|Geez]!  [I can't|Can you] believe how DARK it is!?!", Squawk.Icon.FaceShouting),
                new Squawk("Dark.  All the time.  I'm so [depressed|sad].", Squawk.Icon.FaceSad),
                new Squawk("Why is it [so|this|always] dark in here?", Squawk.Icon.FaceSad),
});
        if (level == Level.TooLow)
            return Pick(new List<Squawk>
                                {
                new Squawk("It's [always|eternal] twilight here... angsty [teens|yoots] must [love|dig] it.", Squawk.Icon.FaceLaughing),
                new Squawk("[Rather|Very] \"goth\" around here, [isn't it|don't you think]?", Squawk.Icon.FaceNeutral),
                new Squawk("I [guess|see] I don't need [my|any] [sunglasses|shades] here!", Squawk.Icon.FaceLaughing),
                new Squawk("Why didn't [they|the builders] design this [place|hab|colony] to have [a bit |some |]more light?", Squawk.Icon.FaceGrr),
                new Squawk("Is it [supposed|OK for it|normal for it] to be this dim in here?", Squawk.Icon.FaceScared),
                new Squawk("What's with the dim [light|lighting]? Is [everything OK|something wrong] with the [windows|mirrors]?", Squawk.Icon.FaceWorried),
                new Squawk("I've been [depressed|down|sad] since I [got here|arrived], [but|and] I don't [know|understand] why.", Squawk.Icon.FaceSad),
});
        return null;
    }

    /// <summary>
    /// Every named level has text. Both high levels share one upbeat list, which NoteTopicLevel
    /// weights at 1.
    /// </summary>
    private Squawk CommentCommunication(Level level, Attitude attitude)
    {
        //no attitude difference
        if (level == Level.WayTooLow)
            return Pick(new List<Squawk>
            {
                new Squawk("[Man|Geez|Sheesh], the bandwidth to [Earth|other colonies] is [terrible|awful]!", Squawk.Icon.FaceGrr),
                new Squawk("[18|20|22] minutes to download a [movie|vid|game]?!?", Squawk.Icon.FaceUpset),
                new Squawk("What's up with the [slow|glacial|lousy] [net|transfer|network] [speeds|rate] to [Earth|other colonies]?", Squawk.Icon.FaceSad),
                new Squawk("[Video|Bandwidth]'s [awful|terrible|lousy] here, but at least we can Squawk!", Squawk.Icon.FaceLaughing),
            });
        if (level == Level.TooLow)
            return Pick(new List<Squawk>
            {
                new Squawk("The bandwidth to [Earth|other colonies] [is poor|could be better]!", Squawk.Icon.FaceGrr),
                new Squawk("[4|5|6] minutes to download a [movie|vid|game]?", Squawk.Icon.FaceNeutral),
                new Squawk("I wish the bandwidth were a bit higher.", Squawk.Icon.FaceSad),
                new Squawk("[Video|Bandwidth]'s [poor|not great] here, but at least we can Squawk!", Squawk.Icon.FaceLaughing),
            });
        if (level == Level.AboutRight)
            return Pick(new List<Squawk>
            {
                new Squawk("The bandwidth to [Earth|other colonies] is [pretty good|not bad|decent]!", Squawk.Icon.FaceHappy),
                new Squawk("Under a minute to download a [movie|vid|game]!", Squawk.Icon.FaceLaughing),
                new Squawk("[Video|Bandwidth|Download speed] is [decent|pretty good|not bad|all right] here.", Squawk.Icon.FaceHappy),
            });
        if (level == Level.TooHigh || level == Level.WayTooHigh)
            return Pick(new List<Squawk>
            {
                new Squawk("The bandwidth to [Earth|other colonies] is [great|amazing|awesome|super|fantastic|the best]!", Squawk.Icon.FaceLaughing),
                new Squawk("[3|5|10] seconds to download a [movie|vid|game]!", Squawk.Icon.FaceLaughing),
                new Squawk("Our [bandwidth|internet|net speed] [rocks|is amazing|is great]!", Squawk.Icon.FaceHappy),
                new Squawk("[Video|Bandwidth|Download speed] is [great|amazing|awesome|super|fantastic|the best] here!", Squawk.Icon.FaceHappy),
            });
        // Reached only for values outside the five levels.
        return null;
    }

    /// <summary>
    /// Ignores attitude. The set of options grows with the tree count of the given part.
    /// </summary>
    private Squawk CommentGeneral(Attitude attitude, Colony colony, HabPart part)
    {
        // Eleven fixed lines; the last three use the Squawk constructor that takes an extra
        // leading string before the message.
        List<Squawk> stuff = new List<Squawk> {
            new Squawk("Any[one|body] [tried|seen|checked out] the new [coffee shop|bookstore|game shop|theater|club]?", Squawk.Icon.FaceHappy),
            new Squawk("Grass, [trees|shrubs|ponds], and [birds|squirrels|chipmunks]... in SPACE!!", Squawk.Icon.FaceLaughing),
            new Squawk("[I dig|I admire|I like|Like|Dig] the [rustic yet modern|modern yet rustic] architecture.", Squawk.Icon.FaceHappy),
            new Squawk("Hey, who [swiped|stole] my [monowheel|newsleaf|reader|digipad]?", Squawk.Icon.FaceGrr),
            new Squawk("[Who's|Anybody] going to the [concert|show|lecture] tonight?", Squawk.Icon.FaceLaughing),
            new Squawk("Any[body|one] want to get together for some [Chess|Checkers|LAN fun|gaming]?", Squawk.Icon.FaceHappy),
            new Squawk("It's not [a great|the best|a super] job, but it's in SPACE!!", Squawk.Icon.FaceLaughing),
            new Squawk("Dear Grand[ma|pa]: having a [great|super|wonderful] time, wish you were here.", Squawk.Icon.FaceHappy),
            new Squawk("VoidDrifter", "In space there are no limits.", Squawk.Icon.FaceHappy),
            new Squawk("Bayou1950", "Deck us all with Boston Charlie! Walla walla wash, 'an Kalamazoo!", Squawk.Icon.FaceLaughing),
            new Squawk("Reefhound", "Tam and Rory offer you their protection.", Squawk.Icon.FaceHappy)
        };
        // Counted in the passed part on every call. The three checks below are independent, so
        // several of them can add lines together.
        int numTrees = part.CountPartsOfType<CityPartTree>();
        // Example: 0 trees adds only this line, for 12 options; 12 trees passes all three checks,
        // for 11 + 1 + 1 + 2 = 15; 60 trees skips this one, for 14.
        if (numTrees < 50)
            stuff.Add(new Squawk("The best time to plant a tree is 20 years ago; the second best time is now. Come plant a tree with us.", Squawk.Icon.FaceHappy));
        // More than one tree keeps the count plural; the same number fills both {0} slots.
        if (numTrees > 1)
            stuff.Add(new Squawk(String.Format("That's {0}!  {0} trees!  Ha, ha, ha!", numTrees), Squawk.Icon.FaceLaughing));
        if (numTrees > 10)
        {
            stuff.Add(new Squawk("GreenSprout7",
                "[Trees! In space! I can't get over how awesome that is.|I love you, space trees. Here, have some tasty carbon dioxide.]",
                                                        Squawk.Icon.FaceLaughing));
            // Counts down to the total: 12 trees gives "...10, 11, 12." and then the total again
            // in the closing phrase.
            stuff.Add(new Squawk(String.Format("...{0}, {1}, {2}.  [I see|I count|I find|That's] {2} trees!", numTrees - 2, numTrees - 1, numTrees), Squawk.Icon.FaceHappy));
        }
        // Each tree-dependent line is one more option, so adding lines lowers the chance of each
        // fixed one.
        return Pick(stuff);
    }

    /// <summary>
    /// Chooses one option through the RandomElement extension, overwrites that object's message
    /// with TextUtils.Collapse applied to it, and returns the same object. The chosen squawk is
    /// changed in place, which is why every caller in this class builds its list fresh on each
    /// call, so no shared template gets rewritten.
    /// </summary>
    static public Squawk Pick(List<Squawk> options)
    {
        Squawk squawk = options.RandomElement();
        squawk.message = TextUtils.Collapse(squawk.message);
        return squawk;
    }
}
