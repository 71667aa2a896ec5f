/*
 * Keeps one day's money flow as six signed per-category amounts. These can be summed, accumulated
 * from another record, and saved to or loaded from a GRFON collection. Saving and loading use
 * fixed keys that the two conversion methods must share.
 */
using UnityEngine;
using GRFON;

// Holds the income in a given day, broken down by category.
public class DailyIncome
{
    public int upkeep;
    public int food;
    public int payroll;
    public int tourism;
    public int incomeTax;
    public int propertyTax;


    public DailyIncome()
    {
    }

    public void ResetToZero()
    {
        upkeep = 0;
        food = 0;
        payroll = 0;
        tourism = 0;
        incomeTax = 0;
        propertyTax = 0;
    }

    public int Total()
    {
        return upkeep + food + payroll + tourism + incomeTax + propertyTax;
    }

    public void Add(DailyIncome other)
    {
        upkeep += other.upkeep;
        food += other.food;
        payroll += other.payroll;
        tourism += other.tourism;
        incomeTax += other.incomeTax;
        propertyTax += other.propertyTax;
    }

    /// <summary>
    /// Uses only the cash argument, not this record's fields. Integer division truncates toward
    /// zero, so cash of 365,000 earns 1 per day and anything less earns 0. A debt of -91,250 costs
    /// -10 per day.
    /// </summary>
    public long Interest(long cash)
    {
        // Debt costs 40 times the rate that cash earns.
        const long DAYS_PER_YEAR = 365;
        if (cash > 0)
            return cash / (DAYS_PER_YEAR * 1000);    // Cash.

        return cash / (DAYS_PER_YEAR * 25);  // Debt.
    }

    public GrfonCollection ToGRFON()
    {
        return new GrfonCollection()
        {
            ["upkeep"] = upkeep,
            ["food"] = food,
            ["payroll"] = payroll,
            ["tourism"] = tourism,
            ["incomeTax"] = incomeTax,
            ["propertyTax"] = propertyTax,
        };
    }

    public static DailyIncome FromGRFON(GrfonNode node)
    {
        DailyIncome inc = new DailyIncome();
        // A node that is not a collection, including null, yields an all-zero record rather than
        // an error.
        GrfonCollection coll = node as GrfonCollection;
        if (coll == null)
            return inc;

        inc.upkeep = coll.GetInt("upkeep");
        inc.food = coll.GetInt("food");
        inc.payroll = coll.GetInt("payroll");
        inc.tourism = coll.GetInt("tourism");
        inc.incomeTax = coll.GetInt("incomeTax");
        inc.propertyTax = coll.GetInt("propertyTax");
        return inc;
    }

}
