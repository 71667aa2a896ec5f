/*
 * Fills a set of named Text children with the colony's yearly income and expense figures. Start
 * looks up the scene globals object by name. UpdateValues needs that lookup to have succeeded; it
 * reads today's income and writes each line through the two Set overloads.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPanelIncome : MonoBehaviour
{
	ManageSceneGlobals manageSceneGlobals;
	// Use this for initialization
	void Start ()
	{
		GameObject o = GameObject.Find("ManageSceneGlobals");
		if(o != null)
		{
			manageSceneGlobals = o.GetComponent<ManageSceneGlobals>();
		}

		if(manageSceneGlobals == null)
		{
			Debug.LogError("Couldn't find ManageSceneGlobals");
		}
	}

	public void UpdateValues()
	{
		Colony colony = manageSceneGlobals.colony;
		DailyIncome todayIncome = colony.TotalDailyIncome(false);
		long interest = todayIncome.Interest(colony.cash);

		Set("PropertyTaxValue", todayIncome.propertyTax);
		Set("IncomeTaxValue", todayIncome.incomeTax);
		Set("TourismValue", todayIncome.tourism);

		// Interest is signed. A positive value is shown as savings income, and a negative one,
		// negated, as debt interest; the unused row is set to N/A.
		if(interest > 0)
		{
			Set("SavingsInterestValue", (int)interest);
		}
		else
		{
			Set("SavingsInterestValue", "N/A");
		}

		if(todayIncome.food > 0)
		{
			Set("ExportsValue", todayIncome.food);
			Set("ExportsLabel", "Exports");
		}
		else
		{
			Set("ExportsValue", string.Empty);
			Set("ExportsLabel", string.Empty);
		}

		Set("UpkeepValue", -todayIncome.upkeep);
		Set("PayrollValue", -todayIncome.payroll);

		if(interest < 0)
		{
			Set("DebtInterestValue", -(int)interest);
		}
		else
		{
			Set("DebtInterestValue", "N/A");
		}

		if(todayIncome.food < 0)
		{
			Set("ImportsValue", -todayIncome.food);
			Set("ImportsLabel", "Imports");
		}
		else
		{
			Set("ImportsValue", string.Empty);
			Set("ImportsLabel", string.Empty);

		}

		Set("TotalValue", todayIncome.Total() + (int)interest);
	}

	void Set(string textName, int dailyValue)
	{
		Transform t = transform.FindChild(textName);
		if(t == null)
		{
			Debug.LogError("Unable to find Text object: " + textName);
			return;
		}
		// Turns a daily amount into a yearly one before formatting, so 10 per day shows as 3650.
		t.GetComponent<Text>().text = TextUtils.Dollars(dailyValue * 365);
	}

	void Set(string textName, string valueStr)
	{
		Transform t = transform.FindChild(textName);
		t.GetComponent<Text>().text = valueStr;
	}
}
