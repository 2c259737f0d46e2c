using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// HUD row for a discovered sector: a hex icon with a level monogram, the sector's current and next level,
/// and the time left until the next level-up. Level 0 shows a grey dormant hex, never hidden.
/// </summary>
public class SectorRowElement : IconStatusRowElement
{
	/// <summary>
	/// At or above this level the row shows MAX and no timer.
	/// </summary>
	private const int        MAX_LEVEL            = 7;

	// Zero-level tint — a desaturated grey the per-sector color only replaces once that sector
	// actually has a level.
	private static readonly Color ZeroLevelColor = new Color(0.5f, 0.5f, 0.5f, 0.6f);

	// Shared across all sector rows — loaded once and reused.
	private static VectorImage _hexImage;
	/// <summary>
	/// Loaded lazily on first use and then shared by all instances.
	/// </summary>
	private static VectorImage _hexOutlineImage;

	public readonly SectorId    sector;

	private readonly Label      _hexMonogram;
	private readonly Color      _sectorColor;

	/// <summary>
	/// -1 marks a row that has never been updated; the first UpdateRow reveals it.
	/// </summary>
	private int                 _lastLevel = -1;

	public SectorRowElement(SectorId sector) : base(LoadHex(), LoadHexOutline(), "sector-hex-icon")
	{
		this.sector = sector;
		Color color;
		// Sectors missing from sectorColors fall back to gray.
		_sectorColor = Constants.sectorColors.TryGetValue(sector, out color) ? color : Color.gray;

		icon.AddToClassList("discoverable");
		// No sector color before the sector has a level — the zero-level hex reads as dormant grey.
		icon.SetTint(ZeroLevelColor);
		icon.SetRingTint(_sectorColor);
		icon.tooltip = Constants.sectorNames[(int)sector];

		// Monogram inside the hex: first letter of the sector name followed by the level.
		_hexMonogram = new Label(Constants.sectorNames[(int)sector].Substring(0, 1) + "0");
		_hexMonogram.AddToClassList("sector-hex-monogram");
		icon.IconElement.Add(_hexMonogram);

		// Hidden until the first update reveals the row.
		box.AddToClassList("collapsed");
		box.style.display = DisplayStyle.None;

		SetAccentColor(_sectorColor);
	}

	private static VectorImage LoadHex()
	{
		return _hexImage ?? (_hexImage = Resources.Load<VectorImage>("Icons/sector_hex"));
	}

	private static VectorImage LoadHexOutline()
	{
		return _hexOutlineImage ?? (_hexOutlineImage = Resources.Load<VectorImage>("Icons/sector_hex_outline"));
	}

	public void UpdateRow(int level, ulong nextLevelUpTick, int lastEffort, ulong currentTick, bool shouldPulse)
	{
		bool firstUpdate = _lastLevel < 0;

		string sectorCaps = Constants.sectorNames[(int)sector].ToUpper();
		if (level >= MAX_LEVEL)
		{
			keyLabel.text = sectorCaps + " — MAX";
			valueLabel.text = "";
		}
		else
		{
			keyLabel.text = $"{sectorCaps} {level} -> {level + 1}";
			// ulong.MaxValue or no effort means no level-up is scheduled, so no countdown is
			// shown.
			if (nextLevelUpTick == ulong.MaxValue || lastEffort == 0)
			{
				valueLabel.text = "IDLE";
			}
			else
			{
				// Clamped to 0 because subtracting a later currentTick from a ulong would wrap
				// around.
				ulong remainingTicks = nextLevelUpTick > currentTick ? nextLevelUpTick - currentTick : 0UL;
				double secs = remainingTicks / (double)Constants.TICKS_PER_SECOND;
				valueLabel.text = Utils.formatSecondsAsTimeCompact(secs);
			}
		}

		icon.tooltip = $"{Constants.sectorNames[(int)sector]} — LV {level}";

		_hexMonogram.text = sectorCaps.Substring(0, 1) + level.ToString();
		// Level 0 = dormant (grey); the sector's own color arrives with level 1.
		icon.SetTint(level > 0 ? _sectorColor : ZeroLevelColor);

		if (firstUpdate)
		{
			// First update: reveal the row and pop the icon.
			box.style.display = DisplayStyle.Flex;
			// The 50 ms delay makes removing "collapsed" happen after the display change rather
			// than in the same step.
			box.schedule.Execute(() => box.RemoveFromClassList("collapsed")).StartingIn(50);
			icon.AddToClassList("discovered");
			icon.FlashPop();
		}
		else if (level > _lastLevel)
		{
			FlashValue();
		}

		_lastLevel = level;
		icon.SetPulsing(shouldPulse);
	}

	/// <summary>Snap the row back to its undiscovered state, hidden until the next update.</summary>
	public void ResetForRespawn()
	{
		box.AddToClassList("collapsed");
		box.style.display = DisplayStyle.None;
		icon.RemoveFromClassList("discovered");
		// Restoring -1 makes the next UpdateRow run the reveal path again.
		_lastLevel = -1;
		icon.SetPulsing(false);
	}
}
