/*
 * Shifts each RGB channel of a color up or down by a fixed amount and clamps it to 0–255. The
 * result is always fully opaque, whatever the input alpha. Darkening just negates the amount and
 * reuses the same helper.
 */
using System.Drawing;

namespace BradeNor.Windows.Forms
{
	public static class ColorModifier
	{
		public static Color LightenColor(Color originalColor, int changeAmount)
		{
			return Color.FromArgb(255, AdjustColorValue(originalColor.R, changeAmount),
				AdjustColorValue(originalColor.G, changeAmount),
				AdjustColorValue(originalColor.B, changeAmount));
		}

		public static Color DarkenColor(Color originalColor, int changeAmount)
		{
			changeAmount = changeAmount * -1;

			return Color.FromArgb(255, AdjustColorValue(originalColor.R, changeAmount),
				AdjustColorValue(originalColor.G, changeAmount),
				AdjustColorValue(originalColor.B, changeAmount));

		}

		static int AdjustColorValue(int original, int changeAmount)
		{
			int workingColor = 0;

			workingColor = original + changeAmount;

			// Clamping example: 250 + 10 = 260 becomes 255, and 5 - 10 = -5 becomes 0.
			if (workingColor < 0)
				workingColor = 0;
			else if (workingColor > 255)
				workingColor = 255;

			return workingColor;
		}
	}
}
