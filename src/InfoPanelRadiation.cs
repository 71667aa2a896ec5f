/*
 * Shows yearly radiation doses outside and inside a habitat for the designer's analysis orbit.
 * Show attaches the panel to a fresh holder, and Init stores an optional part. DrawContent picks a
 * shielding value per square metre from the given part, from the least-shielded hab module, or
 * from a default. It then prints a note for the orbit and passes zero and that value to the
 * orbit's dose functions.
 */
using UnityEngine;

public class InfoPanelRadiation : InfoPanelBase
{
	HabPart habPart;
	/// <summary>
	/// Note printed at the bottom. It is set only when no part is given, and it says where the
	/// shielding figure came from.
	/// </summary>
	string postScript;

	public void Init(Rect pointAt, HabPart part)
	{
		Init("Radiation", new Vector2(320, 410), pointAt);
		habPart = part;
	}

	public static void Show(Rect pointAt, HabPart part)
	{
		InfoPanelRadiation panel = InfoPanelBase.GetFreshHolder().AddComponent<InfoPanelRadiation>();
		panel.Init(pointAt, part);
	}

	protected override void DrawContent()
	{
		Orbit orbit = GetDesigner().analysisOrbit;
        GUIStyle infoStyle = GUI.skin.GetStyle("Info Panel Text");

		GUILayout.BeginVertical();

		GUILayout.Label("Radiation consists of high-energy particles from the Sun or outer space.", infoStyle);
		GUILayout.Space(8);

		float shield = 0f;
		
		if(habPart != null)
		{
			shield = habPart.TotalShieldPerM2();
		}
		else
		{
			// Find the least-shielded habitat that houses people.
			HabPart least = null;
			// Parts that are not hab modules are skipped. The first hab module sets the starting
			// minimum, so the initial shield of zero does not hide it.
			foreach(HabPart h in GetDesign().parts)
			{
				if(!h.IsHabModule())
				{
					continue;
				}
				float habShield = h.TotalShieldPerM2();
				if(least == null || habShield < shield)
				{
					least = h;
					shield = habShield;
				}
			}

			// With no hab modules in the design, doses are computed for 1000, the one-ton-per-m²
			// figure that the note mentions.
			if(least == null)
			{
				postScript = "(Figures above assume 1 ton of shielding per m².)";
				shield = 1000;
			}
			else
			{
				postScript = "(Figures above are for your least-protected habitation module.)";
			}
			GUILayout.Space(8);
		}

		// Any orbit ID without its own case gets the generic deep-space note.
		switch (orbit.identifier)
		{
			case Orbit.ID.LEO:
				GUILayout.Label("Low Earth Orbit (LEO) is protected by the Earth's magnetic field, so radiation levels here are naturally low.", infoStyle);
				break;
			case Orbit.ID.LLO:
				GUILayout.Label("In Low Lunar Orbit (LLO), you get some protection from the Moon, but radiation levels are still rather high.", infoStyle);
				break;
			case Orbit.ID.MercuryLow:
				GUILayout.Label("Mercury has no magnetic field, but being this close to a planet always provides some protection.", infoStyle);
				break;
			case Orbit.ID.MercuryHigh:
				GUILayout.Label("Away from the planet, you get full cosmic rays, and being this close to the Sun means heavy low-energy radiation too.", infoStyle);
				break;
			case Orbit.ID.VenusLow:
				GUILayout.Label("Venus has no magnetic field, but being this close to a planet always provides some protection.", infoStyle);
				break;
			case Orbit.ID.VenusHigh:
				GUILayout.Label("Away from the planet, radiation levels are quite high. You'll need substantial shielding here.", infoStyle);
				break;
			default:
				GUILayout.Label("Away from the Earth and Moon, radiation levels are quite high. You'll need substantial shielding here.", infoStyle);
				break;
		}

        GUILayout.Space(8);

		// A shield of zero gives the outside dose, and the chosen shield value gives the inside
		// dose.
		GUILayout.Label("High-energy particles:\n   Outside: " + TextUtils.Format(orbit.HighEnergyDosePerYear(0)) + " rem/yr" + 
			"\n    Inside: " + TextUtils.Format(orbit.HighEnergyDosePerYear(shield)) + " rem/yr", infoStyle);
		GUILayout.Space(8);

		GUILayout.Label("Low-energy particles:\n   Outside: " + TextUtils.Format(orbit.LowEnergyDosePerYear(0)) + " rem/yr" + 
			"\n    Inside: " + TextUtils.Format(orbit.LowEnergyDosePerYear(shield)) + " rem/yr", infoStyle);
		GUILayout.Space(8);

		GUILayout.Label("To be comparable to Earth, radiation exposure must be kept below 0.5 rem per year.", infoStyle);

		if(!string.IsNullOrEmpty(postScript))
		{
			GUILayout.Space(8);
			GUILayout.Label(postScript, infoStyle);
		}

		GUILayout.EndVertical();
	}
}
