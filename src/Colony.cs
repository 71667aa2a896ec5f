/*
 * Holds a habitat's colony state: its orbit, population, cash, CO2, water deficit and day count,
 * saved and loaded with the design. After loading, DataLoaded finds the livable parts and sets the
 * air mass, CO2 share and temperature, then starts the ship and comment timers. Simulate is driven
 * with elapsed seconds and runs three timers. Ship arrivals change population, comment timers
 * produce one resident comment, and every 10 seconds one simulated day updates CO2, water and cash
 * from the parts' services and income. Saving writes a temporary file first and then replaces the
 * real one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using DG.Tweening;
using GRFON;

[Serializable]
public class Colony : HabDesign {

    public Orbit orbit;

    public int residents;
    public int visitors;
    public float kgCO2;
    public float percentCO2;
    public long cash;
    /// <summary>
    /// Daily water shortfall set by SimulateOneDay from services plus grass watering, and used by
    /// the comment logic.
    /// </summary>
    public float waterDeficit;
    public int simDays;
    /// <summary>
    /// Zero means unset; LoadData then draws a fresh nonzero seed.
    /// </summary>
    public int smallBodySeed;

    public float livableArea;
    public float totalAirMass;
    /// <summary>
    /// Set when population changes or a save loads nothing new; cleared only after Save finishes
    /// without an exception.
    /// </summary>
    public bool changedSinceSave;
    public float temperature;
    public BuildingMod lastFailedBuilding;
    private float timeToNextSquawk = 1f;
    private float timeToNextShip;
    private float timeToNextDay = 10f;
    private CommentGenerator commentor;
    private DailyIncome dailyIncome;
    /// <summary>
    /// Parts with air and positive livable area, sorted by design height in DataLoaded; population
    /// and comments sample from this list.
    /// </summary>
    private List<HabPart> livableParts;

    /// <summary>
    /// Real time of the last SimDay usage log, used to limit that logging to once a minute.
    /// </summary>
    private float lastDayLogTime;

    /// <summary>
    /// Deck of ship names drawn from by AnnounceShip and rebuilt once empty.
    /// </summary>
    private List<string> shuffledShipNames;

	protected override void AddFileData(GrfonCollection data)
	{
		base.AddFileData(data);
        data["orbit"] = orbit.identifier.ToString();
        data["residents"] = residents;
        data["visitors"] = visitors;
        data["kgCO2"] = kgCO2;
        // Cash is stored as a string and read back with long.TryParse, so the full long value
        // round-trips.
        data["cash"] = cash.ToString();
        data["waterDeficit"] = waterDeficit;
        data["simDays"] = simDays;
        data["smallBodySeed"] = smallBodySeed;
	}

	protected override void LoadData(GrfonCollection data)
	{
		if (data.ContainsKey("orbit"))
			orbit = Orbit.Get(data.GetString("orbit", string.Empty));
        residents = data.GetInt("residents", 0);
        visitors = data.GetInt("visitors", 0);
        kgCO2 = data.GetFloat("kgCO2", 0f);
        percentCO2 = kgCO2 / totalAirMass * 100f;
        long.TryParse(data.GetString("cash", "0"), out cash);
        waterDeficit = data.GetFloat("waterDeficit", 0f);
        simDays = data.GetInt("simDays", 0);
        smallBodySeed = data.GetInt("smallBodySeed", 0);
        // Integer Random.Range excludes Int32.MaxValue, so the new seed lies in
        // 1..Int32.MaxValue-1 and can never again be read as unset.
        if (smallBodySeed == 0)
            smallBodySeed = UnityEngine.Random.Range(1, Int32.MaxValue);
	}
    protected override void DataLoaded()
    {
        bool badLoc = false;
        // A save whose orbit is missing or unknown is placed in LEO, and the OldFileError dialog
        // is shown below.
        if (orbit == null)
        {
            badLoc = true;
            orbit = Orbit.Get(Orbit.ID.LEO);
        }
        livableParts = new List<HabPart>();
        livableArea = 0f;
        // For now, any parts that are airless are non-livable.
        foreach (HabPart part in parts)
        {
            // Parts below 0.1 atmospheres never count as livable, whatever their area.
            if (part.atmospheres < 0.1f)
                continue;
            float area = part.LivableArea(45f, 0.5f, 1.1f);
            if (area > 0)
            {
                livableArea += area;
                livableParts.Add(part);
                totalAirMass += part.AirMass();
            }
        }
        // A colony with no stored CO2 starts at 0.04% of its air mass, so percentCO2 comes out as
        // 0.04.
        if (kgCO2 == 0)
            kgCO2 = totalAirMass * 0.0004f;
        percentCO2 = totalAirMass > 0 ? kgCO2 / totalAirMass * 100f : 0f;	// no air, no CO2
        temperature = CalcSmartTemperature(orbit);

        livableParts = livableParts.OrderBy(o => o.designPos.y).ToList();
        
        Debug.Log(string.Format("Found {0} livable parts with a total area of {1}", livableParts.Count, livableArea));
        if (badLoc)
        {
            GameObject dialog = GameObject.Find("OldFileError");
            if (dialog != null)
                dialog.GetComponent<MessageBox>().visible = true;
        }

        // A negative part index in the scene data turns on external mode, so the first ship also
        // gets an arrival animation.
        ScheduleNextShip(SceneChangeData.Find().partIndex < 0);
        ScheduleNextSquawk();
    }

    public bool IsBrandNew()
    {
        return residents == 0 && visitors == 0 && simDays == 0;
    }

    public override float AchivementCondValue(Achievement.ConditionLHS lhs, Orbit orbit)
    {
        switch (lhs)
        {
            case Achievement.ConditionLHS.Population:
                return residents + visitors;
            case Achievement.ConditionLHS.Residents:
                return residents;
            case Achievement.ConditionLHS.Visitors:
                return visitors;
            case Achievement.ConditionLHS.Income:
                // Yearly income is the cached daily total times 365, or 0 before any income has
                // been computed.
                return dailyIncome == null ? 0f : dailyIncome.Total() * 365;
        }
        return base.AchivementCondValue(lhs, this.orbit);
    }

    private void UpdatePopulation()
    {
        Services services = TotalServices();
        // Target population is 1.2 times the smaller of housing and jobs, plus 20. Each factor
        // below can only shrink it.
        float max = Mathf.Min(services.housing, services.jobs) * 1.2f + 20;
        HabPart part = RandomLivablePart();
        if (part == null)
            return;

        float dose = orbit.CalcDosePerYear(part.TotalShieldPerM2());
        // Radiation factor min(1, e^(-0.2(dose-0.5))): a dose of 0.5 or less keeps it at 1, while
        // 5.5 gives about 0.37.
        max *= Mathf.Min(1f, 1f / Mathf.Exp(0.2f * (dose - 0.5f)));
        // Tilt factor (91 - tilt)/91: level is 1, while 90 degrees leaves 1/91.
        max *= (91f - part.TiltDegrees()) / 91f;

        float temp = temperature;
        if (temp < -50)
            max = 0;
        else if (temp < 0)
            max *= 0.25f;
        else if (temp < 10)
            max *= 0.6f;
        if (temp > 100)
            max = 0;
        else if (temp > 40)
            max *= 0.1f;
        else if (temp > 30)
            max *= 0.6f;
        
        int population = residents + visitors;
        int direction = population < max ? 1 : -1;
        // Growth closes 1% of the gap and decline 10%, rounded up. E.g. target 1000 and 500 people
        // gives +5, while 500 people and target 300 gives -20.
        int change = Mathf.CeilToInt(Mathf.Abs(max - population) * (direction > 0 ? 0.01f : 0.1f));
        // Integer ranges: 50..149 people per step with docks, 5..14 without.
        int maxChange = UnityEngine.Random.Range(50, 150);
        if (!parts.Any(t => t is HabPartDocks))
            maxChange = UnityEngine.Random.Range(5, 15);
        if (change > maxChange)
            change = maxChange;

		// Apply a consistent bias to the ratio of residents and visitors people shift between.
	  float residentVisitorRatioBias = 0.13f;
		// About 87% of the change goes to residents and 13% to visitors. E.g. a change of 100 adds
		// 87 residents and 13 visitors, before the visitor noise of -10..9.
		residents += direction * Mathf.RoundToInt(change * (1 - residentVisitorRatioBias));
		if (residents < 0)
			residents = 0;
		visitors += direction * Mathf.RoundToInt(change * residentVisitorRatioBias) + UnityEngine.Random.Range(-10, 10);
		if (visitors < 0)
            visitors = 0;
        // Visitor noise alone does not mark the colony as changed.
        if (change != 0)
            changedSinceSave = true;
    }

    private HabPart RandomPart()
    {
        if (parts.Count == 0)
            return null;
        return parts[UnityEngine.Random.Range(0, parts.Count)];
    }

    private HabPart RandomLivablePart()
    {
        if (livableParts.Count == 0)
            return null;
        return livableParts[UnityEngine.Random.Range(0, livableParts.Count)];
    }
    
    private void GenerateSquawk() {
      if(commentor == null)
        commentor = new CommentGenerator();
      commentor.ClearSquawks();
      // The last failed build is always offered as a topic, even with no parts.
      commentor.SquawkAboutBuildFailure(lastFailedBuilding);
      HabPart randLivablePart = RandomLivablePart();
      // Falls back to any part when none is livable, so airless builds still get comments.
      if(randLivablePart == null) randLivablePart = RandomPart();
      if(randLivablePart != null) {
        commentor.NoteTopicLevel(CommentGenerator.Topic.General, CommentGenerator.Level.AboutRight, CommentGenerator.Attitude.Neutral, this, randLivablePart);

        CommentGenerator.Level setting = CommentGenerator.Level.AboutRight;
        if(randLivablePart.atmospheres < 0.5f) setting = CommentGenerator.Level.WayTooLow;
        else if(randLivablePart.atmospheres < 0.75f) setting = CommentGenerator.Level.TooLow;
        commentor.NoteTopicLevel(CommentGenerator.Topic.Air, setting, CommentGenerator.Attitude.Neutral, this, randLivablePart);

        setting = CommentGenerator.Level.AboutRight;
        if(percentCO2 < 0.01f) setting = CommentGenerator.Level.WayTooLow;
        else if(percentCO2 < 0.03f) setting = CommentGenerator.Level.TooLow;
        if(percentCO2 > 5f) setting = CommentGenerator.Level.WayTooHigh;
        else if(percentCO2 > 1f) setting = CommentGenerator.Level.TooHigh;
        commentor.NoteTopicLevel(CommentGenerator.Topic.CO2, setting, CommentGenerator.Attitude.Neutral, this, randLivablePart);

        setting = CommentGenerator.Level.AboutRight;
        // A water shortage on the sampled part overrides the grass-based TooLow.
        if(waterDeficit > 1 && randLivablePart.grassFraction > 0.1) setting = CommentGenerator.Level.TooLow;
        if(randLivablePart.HasWaterShortages()) setting = CommentGenerator.Level.WayTooLow;
        commentor.NoteTopicLevel(CommentGenerator.Topic.Water, setting, CommentGenerator.Attitude.Neutral, this, randLivablePart);

        setting = CommentGenerator.Level.AboutRight;
        if(randLivablePart.TiltDegrees() > 45) setting = CommentGenerator.Level.WayTooHigh;
        else if(randLivablePart.TiltDegrees() > 5) setting = CommentGenerator.Level.TooHigh;
        commentor.NoteTopicLevel(CommentGenerator.Topic.Tilt, setting, CommentGenerator.Attitude.Neutral, this, randLivablePart);

        setting = CommentGenerator.Level.AboutRight;
        if(randLivablePart.spinRPM > 4) setting = CommentGenerator.Level.WayTooHigh;
        else if(randLivablePart.spinRPM > 3) setting = CommentGenerator.Level.TooHigh;
        if(randLivablePart.spinRPM < 1) setting = CommentGenerator.Level.WayTooLow;
        else if(randLivablePart.spinRPM < 2) setting = CommentGenerator.Level.TooLow;
        commentor.NoteTopicLevel(CommentGenerator.Topic.Spin, setting, CommentGenerator.Attitude.Neutral, this, randLivablePart);

        float rangeLow;
        float rangeHigh;
        // A g value drawn from the part's livable range can rate as high. A range topping out
        // below 0.8 overrides that and rates as low.
        randLivablePart.GetLivableGRange(out rangeLow, out rangeHigh, 45f);
        float randG = UnityEngine.Random.Range(rangeLow, rangeHigh);
        setting = CommentGenerator.Level.AboutRight;
        if(randG > 1.07f) setting = CommentGenerator.Level.WayTooHigh;
        else if(randG > 1.03f) setting = CommentGenerator.Level.TooHigh;
        if(rangeHigh < 0.6f) setting = CommentGenerator.Level.WayTooLow;
        else if(rangeHigh < 0.8f) setting = CommentGenerator.Level.TooLow;
        commentor.NoteTopicLevel(CommentGenerator.Topic.Gravity, setting, CommentGenerator.Attitude.Neutral, this, randLivablePart);

        float dose = orbit.CalcDosePerYear(randLivablePart.TotalShieldPerM2());
        setting = CommentGenerator.Level.AboutRight;
        if(dose > 99) setting = CommentGenerator.Level.WayTooHigh;
        else if(dose > 10) setting = CommentGenerator.Level.TooHigh;
        if(dose < 0.1f) setting = CommentGenerator.Level.WayTooLow;
        else if(dose < 0.5f) setting = CommentGenerator.Level.TooLow;
        commentor.NoteTopicLevel(CommentGenerator.Topic.Radiation, setting, CommentGenerator.Attitude.Neutral, this, randLivablePart);

        setting = CommentGenerator.Level.AboutRight;
        CommentGenerator.Attitude tempAttitude = CommentGenerator.Attitude.Neutral;
        // Recomputed from the orbit here rather than read from the cached temperature field.
        float tempC = CalcSmartTemperature(orbit);
        if(tempC < 0) {
          setting = CommentGenerator.Level.WayTooLow;
          if(tempC < -50) tempAttitude = CommentGenerator.Attitude.Scared;
        }
        else if(tempC < 10) setting = CommentGenerator.Level.TooLow;
        if(tempC > 40) setting = CommentGenerator.Level.WayTooHigh;
        else if(tempC > 30) setting = CommentGenerator.Level.TooHigh;
        commentor.NoteTopicLevel(CommentGenerator.Topic.Temperature, setting, tempAttitude, this, randLivablePart);

        if (!parts.Any(t => t is HabPartDocks))
            commentor.NoteTopicLevel(CommentGenerator.Topic.Docks, CommentGenerator.Level.WayTooLow, CommentGenerator.Attitude.Neutral, this, randLivablePart);

        // Comm surface needed: 50 m² in LEO, otherwise 1000, scaled by (1 + |AU - 1|)² unless
        // SpaceNet is done. E.g. 2 AU without it needs 4000, and over twice that is rated too
        // high.
        float commRarityFactor = 1000;
        if (orbit.identifier == Orbit.ID.LEO)
            commRarityFactor = 50;
        else if (!GlobalGameState.HasProject("SpaceNet"))
        {
            float dist = Mathf.Abs(orbit.AUs() - 1);
            commRarityFactor = 1000 * (1 + dist) * (1 + dist);
        }
        float totalCommSurface = parts.Sum(t => t is HabPartCommDish ? t.SurfaceArea() : 0);
        if (totalCommSurface < 10)
            setting = CommentGenerator.Level.WayTooLow;
        else if(totalCommSurface < commRarityFactor)
            setting = CommentGenerator.Level.TooLow;
        else if (totalCommSurface > commRarityFactor * 2)
            setting = CommentGenerator.Level.TooHigh;
        else
          setting = CommentGenerator.Level.AboutRight;
        commentor.NoteTopicLevel(CommentGenerator.Topic.Communication, setting, CommentGenerator.Attitude.Neutral, this, randLivablePart);


        setting = CommentGenerator.Level.AboutRight;
        // The darker threshold comes second, so below 0.25 WayTooLow replaces TooLow.
        if(randLivablePart.lightLevel < 0.7) setting = CommentGenerator.Level.TooLow;
        if(randLivablePart.lightLevel < 0.25) setting = CommentGenerator.Level.WayTooLow;
        commentor.NoteTopicLevel(CommentGenerator.Topic.Light, setting, CommentGenerator.Attitude.Neutral, this, randLivablePart);

        commentor.AddModSquawks(this, randLivablePart);

      }
    
      // Many topics are noted, but at most one comment is shown per call.
      Squawk sq = commentor.SelectSquawk();
      if (sq != null)
      {
        sq.message = sq.message.Replace("$COLONYNAME", name); // note that $COLONYNAME can appear in module comments or elsewhere, so do it here, not in sq.message building.
        SquawkerUI.Add(sq);
      }

    }

    public Services TotalServices(bool updatingNow = false)
    {
        Services services = new Services();
        foreach (HabPart part in parts)
        {
            // With updatingNow each part recomputes its services before they are summed; otherwise
            // the last computed values are used.
            if (updatingNow)
                part.UpdateServices(this);
            services += part.services;
        }
        return services;
    }

    public float TotalGrassArea()
    {
        float result = 0f;
        foreach (HabPart part in parts)
        {
            result += part.LivableArea(45f, 0.5f, 1.1f) * part.grassFraction;
        }
        return result;
    }

    public DailyIncome TotalDailyIncome(bool updatingNow = false)
    {
        // The first call always computes, so callers never get an empty cache.
        if (dailyIncome == null) {
          dailyIncome = new DailyIncome();
          updatingNow = true;
        }
      
        if (updatingNow) {
            dailyIncome.ResetToZero();
            foreach (HabPart part in parts) {
                part.UpdateIncome(this);
                dailyIncome.Add(part.dailyIncome);
            }

            Services services = TotalServices();
            // taxBasis/36500 is 1% a year split over 365 days.
            dailyIncome.propertyTax += (services.taxBasis)/36500;
            // Trade net
            int unfilledNeeds = residents + visitors - services.food;
            // Each person beyond the food supply is imported at 3 times the orbit's cost per kg
            // plus 10; e.g. cost 5 and 10 short gives -250.
            if (unfilledNeeds > 0) {
                float importPrice = orbit.costPerKg * 3 + 10f;
                dailyIncome.food -= Mathf.RoundToInt(unfilledNeeds * importPrice);
            } else {
                float exportPrice = orbit.costPerKg * 2f;
                int surplus = -unfilledNeeds;
                // Exports are capped at one unit per resident, so surplus capacity beyond that
                // earns nothing.
                if (surplus > residents)
                    surplus = residents;
                dailyIncome.food += Mathf.RoundToInt(surplus * exportPrice);
            }
            dailyIncome.incomeTax += residents * 100;
            float municipalShare = services.totalJobs > 0 ? (float)services.municipalJobs / services.totalJobs : 0f;
            // Residents are counted as municipal staff in the same share municipal jobs have of
            // all jobs, and each costs 400 a day.
            int municipalEmployed = Mathf.RoundToInt(residents * municipalShare);
            dailyIncome.payroll = -municipalEmployed * 400;
            dailyIncome.tourism += visitors * 200;
        }

        return dailyIncome;
    }

    public void Save()
    {
        string finalPath = FileUtils.PathForColonyFile(name);
        // Writing to a side file and then replacing the real one keeps the old save intact if
        // writing fails.
        string tempPath = finalPath + "-new";
        System.IO.Stream stream = FileUtils.WriteStreamForPath(tempPath);
        try
        {
            WriteToStream(stream);
            FileUtils.Dispose(stream);
            // Nulling after disposal stops the finally block from disposing the stream twice.
            stream = null;
            FileUtils.Replace(tempPath, finalPath);
        }
        finally
        {
            if (stream != null)
                FileUtils.Dispose(stream);
        }
        changedSinceSave = false;
    }

    public void SetAnimation(bool animate)
    {
        foreach (HabPart part in parts)
            part.animate = animate;
    }

    public bool Simulate(float dt, bool externalMode)
    {
        bool needsUpdate = false;

        timeToNextShip -= dt;
        // Population only changes when this ship timer fires, whether or not docks exist; the
        // arrival message needs docks.
        if (timeToNextShip <= 0f)
        {
            if (parts.Find(t => t is HabPartDocks) != null) // i.e. there are docks on the build
                AnnounceShip();
            UpdatePopulation();
            needsUpdate = true;
            ScheduleNextShip(externalMode);
        }

        timeToNextSquawk -= dt;
        if (timeToNextSquawk <= 0f)
        {
            GenerateSquawk();
            ScheduleNextSquawk();
        }

        timeToNextDay -= dt;
        if (timeToNextDay <= 0f)
        {
            SimulateOneDay(externalMode);
            // Adding 10 instead of resetting keeps any overshoot, so day length stays 10 seconds
            // on average at any step size.
            timeToNextDay += 10f;
            needsUpdate = true;
        }

        return needsUpdate;
    }

    private void SimulateOneDay(bool externalMode)
    {
        simDays++;
        Debug.Log("At start of day, kgCO2 = " + kgCO2);

        // People produce CO2 (1 kg/day).
        int population = residents + visitors;
        // Everyone exhales 1 kg of CO2 per day.
        kgCO2 += population * 1f;
        Debug.Log("After population exhalation, kgCO2 = " + kgCO2);

        // Grass consumes CO2 (1g per m^2).
        float grassArea =  TotalGrassArea();
		  // Uptake is 1 g per m² per day, scaled by the previous day's CO2 share against 0.04% and
		  // capped at full rate.
		  kgCO2 -= grassArea * 0.001f
            * Mathf.Clamp01(percentCO2 / 0.04f); // grass gets less effective at less than .04% co2.
		  Debug.Log("After grass, kgCO2 = " + kgCO2);

        // Trees, CO2 scrubbers, anything.
        Services services = TotalServices(true);
        float serviceCO2 = services.kgCO2perYear;
        kgCO2 += serviceCO2 / 365f;
        Debug.Log("After services (trees/buildings), kgCO2 = " + kgCO2);

        // Can't go negative.
        if (kgCO2 < 0)
            kgCO2 = 0;
        percentCO2 = totalAirMass > 0 ? kgCO2 / totalAirMass * 100f : 0f;

        // Grass adds 0.7 water units per m² a day (2.8/4) on top of the services' water use.
        waterDeficit = services.waterUsePerDay + grassArea * 2.8f / 4f;
		  DailyIncome income = TotalDailyIncome(true);
		  // Interest is computed on cash before today's income is added.
		  cash += income.Total() + income.Interest(cash);

        Debug.Log(string.Format("It's a new day, and we now have {0} kg of CO2 in the air, or {1}%; and a water deficit of {2}", kgCO2, percentCO2, waterDeficit));
        ActionWatcher.Note(new Action.SimDay(this));

        // log only every 60 seconds, regardless of how fast time is passing.
        if (Time.time - lastDayLogTime > 60.0f)
        {
            GrfonCollection columns = new GrfonCollection();
            columns["population"] = population;
            columns["cash"] = (float)cash;
            columns["percentCO2"] = percentCO2;
            columns["waterDeficit"] = waterDeficit;
            UseLogger.Log("SimDay", columns);
            lastDayLogTime = Time.time;
        }
    }

    public void GetCO2Details(List<string> producers, List<string> consumers, out float netKgPerDay)
    {
        netKgPerDay = 0f;

        int population = residents + visitors;
        producers.Add(string.Format("People: {0:0}", population*1f));
        netKgPerDay += population*1f;

        float grassArea = TotalGrassArea();
        // Uses the same people and grass formulas as SimulateOneDay; trees, buildings and other
        // sources come per part from GetDailyCO2.
        float co2Consumption = grassArea * 0.001f * Mathf.Clamp01(percentCO2 / 0.04f);
        consumers.Add(string.Format("Grass: {0:0}", co2Consumption));
        netKgPerDay -= co2Consumption;

        float treeKgPerDay = 0f, buildingKgPerDay = 0f, miscKgPerDay = 0f;
        foreach (HabPart part in parts)
            part.GetDailyCO2(this, ref treeKgPerDay, ref buildingKgPerDay, ref miscKgPerDay);
        if (treeKgPerDay != 0f)
        {
            // Tree values are negative for uptake, so they are negated to show as a positive
            // consumption.
            consumers.Add(string.Format("Trees (*): {0:0}", -treeKgPerDay));
        }
        if (buildingKgPerDay > 0f)
        {
            producers.Add(string.Format("Buildings (*): {0:0}", buildingKgPerDay));
        }
        else if (buildingKgPerDay < 0f)
        {
            consumers.Add(string.Format("Buildings (*): {0:0}", -buildingKgPerDay));
        }
        if (miscKgPerDay > 0f)
        {
            producers.Add(string.Format("Other: {0:0}", miscKgPerDay));
        }
        else if (miscKgPerDay < 0f)
        {
            consumers.Add(string.Format("Other: {0:0}", -miscKgPerDay));
        }
        netKgPerDay += treeKgPerDay + buildingKgPerDay + miscKgPerDay;
    }

    private void ScheduleNextShip(bool externalMode)
    {
        // Ships are 5 to 25 seconds apart. In external mode the animation is timed to arrive as
        // this timer runs out.
        timeToNextShip = UnityEngine.Random.Range(5f, 25f);
        if (externalMode)
            ScheduleShipAnimation(timeToNextShip);
    }

    private void ScheduleNextSquawk()
    {
        float populationFactor = (residents + visitors) / 10000f;
        // The interval falls from 10 seconds at no population to 2 at 10,000 or more, since Lerp
        // clamps, then is scaled by 0.5..2. E.g. 5000 people gives 6 seconds, so 3 to 12.
        timeToNextSquawk = Mathf.Lerp(10, 2, populationFactor) * UnityEngine.Random.Range(0.5f, 2f);
    }

    public void ScheduleShipAnimation(float inTime)
    {
        List<HabPart> docks = parts.FindAll(t => t is HabPartDocks);
        if (docks == null || docks.Count == 0)
            return;
        HabPartDocks partDocks = (HabPartDocks)docks.RandomElement();
        Vector3 localPos;
        Quaternion localRot;
        if (!partDocks.DockingPort(UnityEngine.Random.Range(0, partDocks.DockingPortCount()), out localPos, out localRot))
            return;
        Vector3 dockPos = partDocks.transform.TransformPoint(localPos);
        Quaternion dockRot = partDocks.transform.rotation * localRot;

        float kShipSpeed = 300f;
        Vector3 shipDir = (dockPos - partDocks.transform.position).normalized;
        // The ship starts 300 units per second of lead time out along the line from the docks'
        // centre through the port, so it arrives as the timer runs out. E.g. 10 seconds starts it
        // 3000 units away.
        float shipDist = kShipSpeed * inTime;
        Vector3 shipPos = dockPos + shipDir * shipDist;
        GameObject obj = Resources.Load<GameObject>("Prefabs/HFPassengerShip");
        GameObject ship = UnityEngine.Object.Instantiate(obj);
        ship.transform.position = shipPos;
        ship.transform.rotation = dockRot;

        Sequence seq = DOTween.Sequence();
        seq.Append(ship.transform.DOLocalMove(dockPos, inTime));
        // Add 180 degree rotation after docking, and then move.
        seq.AppendInterval(2.5f);
        seq.Append(ship.transform.DOLocalMove(dockPos + shipDir * kShipSpeed * 10, 10f));
        // The half-turn starts 3.5 seconds after arrival, one second into the 10-second departure,
        // so the ship turns as it leaves.
        seq.Insert(inTime + 3.5f, ship.transform.DOLocalRotate(new Vector3(0, 180, 0), 3f).SetRelative());
        seq.OnComplete(() =>
        {
          UnityEngine.Object.Destroy(ship.gameObject);
        }
        );
        seq.SetAutoKill();
    }

    private void AnnounceShip()
    {
        // Names are dealt from a shuffled deck, which is refilled once empty, so repeats only come
        // after the deck runs out.
        if (shuffledShipNames == null || shuffledShipNames.Count == 0) {
            shuffledShipNames = new List<string> { "S.S. Robots Dreams", "S.S. Varnholt", "S.S. Corwin Tasseley", "S.S. Pops", "S.S. Edward Snowden", "S.S. Brightmoor", "S.S. Herbert", "S.S. Marla Quist Deverell", "S.S. SolSeed", "S.S. Asimov", "S.S. Heinlein", "S.S. Von Braun", "S.S. Goddard", "S.S. Armstrong", "S.S. O'Neill" };
            shuffledShipNames.Shuffle();
        }

        string shipName = shuffledShipNames.Pop();
        string msg = "The " + shipName + " has arrived.";
        Squawk sq = new Squawk("Dock", msg, Squawk.Icon.Info);
        SquawkerUI.Add(sq);
    }

    public System.Collections.Generic.IList<HabPart> LivableParts()
    {
        // Read-only view, so callers cannot change the livable list that DataLoaded builds.
        return livableParts.AsReadOnly();
    }
}
