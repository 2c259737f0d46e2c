using System.Text.RegularExpressions;
using UnityEngine.UIElements;

public static class FluidNameStyle
{
	public static void Apply(Label label, FluidPrototypeId id)
	{
		// "NaniteFluid" -> "Nanite Fluid"
		label.text = Regex.Replace(id.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
		// The game data holds no fluid colours: each fluid gets its own hue.
		label.style.color = Utils.HSVToRGB((int)id * 137.5f % 360f, 0.6f, 1f);
		label.AddToClassList("fluid-name");
	}
}
