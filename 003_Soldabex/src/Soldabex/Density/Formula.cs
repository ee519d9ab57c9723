using System;
using System.Linq;
using Soldabex.Color;

namespace Soldabex.Density
{
	/// <summary>
	/// Density and print formulas. Densities are ISO 5-3 reflection densities of spectra whose values are fractions;
	/// tone values, contrast, hue error, grayness and trapping are returned in percent.
	/// </summary>
	public static class Formula
	{
		/// <summary>
		/// Densities whose red, green and blue filter values lie within this range of each other count as neutral,
		/// so the automatic colour is K (the rule of python-colormath's auto density, which reads the visual density).
		/// </summary>
		private const double NeutralDensityRange = 0.08;

		public static StandardIlluminant Illuminant { get; private set; } = StandardIlluminant.D50;

		public static StandardObserver Observer { get; private set; } = StandardObserver.CIE1931;

		/// <summary>
		/// Sets the illuminant and observer held for the density code; the ints are StandardIlluminant and
		/// StandardObserver values.
		/// </summary>
		public static void SetIllumObserTordaro(int illuminant, int observer)
		{
			Illuminant = (StandardIlluminant)illuminant;
			Observer = (StandardObserver)observer;
		}

		/// <summary>
		/// The C, M, Y and K densities of the spectrum under the status: C, M and Y through the red, green and blue
		/// filters, K through the visual function. autoColor is the requested colour when that is C to K; otherwise
		/// the colour of the highest of C, M and Y, or K when those three lie within 0.08 of each other.
		/// </summary>
		public static void CalculateDensity(ISpectralData spectrum, DensityStatus status, DensityColor color,
			out DensityColor autoColor, out double[] densities)
		{
			densities = new double[4];
			for (int filter = 0; filter < 3; filter++)
				densities[filter] = CalculateWeightedDensity(spectrum, DensityWeightings.Column(status, filter));
			densities[3] = CalculateWeightedDensity(spectrum, DensityWeightings.VisualColumn);

			if (color >= DensityColor.C && color <= DensityColor.K)
			{
				autoColor = color;
				return;
			}
			var cmy = densities.Take(3).ToArray();
			if (cmy.Max() - cmy.Min() <= NeutralDensityRange)
				autoColor = DensityColor.K;
			else
				autoColor = DensityColor.C + Array.IndexOf(cmy, cmy.Max());
		}

		/// <summary>
		/// D = -log10(sum(w * R) / sum(w)) over the wavelengths of the spectrum that the weighting table holds.
		/// </summary>
		private static double CalculateWeightedDensity(ISpectralData spectrum, int column)
		{
			var table = DensityWeightings.Table;
			double weighted = 0, weights = 0;
			for (int row = 0; row < table.GetLength(0); row++)
			{
				int wavelength = (int)table[row, 0];
				int offset = wavelength - spectrum.WavelengthBegin;
				if (offset < 0 || offset % spectrum.WavelengthInterval != 0 || offset / spectrum.WavelengthInterval >= spectrum.Count)
					continue;
				weighted += table[row, column] * spectrum[wavelength];
				weights += table[row, column];
			}
			return -Math.Log10(weighted / weights);
		}

		/// <summary>
		/// The highest single-wavelength density of the spectrum, and its wavelength.
		/// </summary>
		public static double CalculateSpotDensity(ISpectralData spectrum, out int wavelength)
		{
			wavelength = spectrum.WavelengthBegin;
			double density = double.NegativeInfinity;
			for (int i = 0; i < spectrum.Count; i++)
			{
				int current = spectrum.WavelengthBegin + i * spectrum.WavelengthInterval;
				double d = CalculateSpecificSpotDensity(spectrum, current);
				if (d > density)
				{
					density = d;
					wavelength = current;
				}
			}
			return density;
		}

		/// <summary>
		/// The density -log10 R at one wavelength.
		/// </summary>
		public static double CalculateSpecificSpotDensity(ISpectralData spectrum, int wavelength)
		{
			return -Math.Log10(spectrum[wavelength]);
		}

		/// <summary>
		/// Murray-Davies tone value from absolute densities of paper, solid and tint.
		/// </summary>
		public static double CalculateToneValueByMurrayDavies(double paper, double solid, double tint)
		{
			return CalculateToneValueByMurrayDavies(solid - paper, tint - paper);
		}

		/// <summary>
		/// Murray-Davies tone value from densities relative to paper: 100 (1 - 10^-Dt) / (1 - 10^-Ds).
		/// </summary>
		public static double CalculateToneValueByMurrayDavies(double solid, double tint)
		{
			return 100 * (1 - Math.Pow(10, -tint)) / (1 - Math.Pow(10, -solid));
		}

		/// <summary>
		/// Yule-Nielsen tone value with factor n: Murray-Davies with the paper-relative densities divided by n.
		/// </summary>
		public static double CalculateToneValueByYuleNielsen(double paper, double solid, double tint, double n)
		{
			return CalculateToneValueByMurrayDavies((solid - paper) / n, (tint - paper) / n);
		}

		/// <summary>
		/// Spot colour tone value (ISO 20654): 100 |V(tint) - V(paper)| / |V(solid) - V(paper)| with V = (Vx, Vy, Vz),
		/// Vi = 116 f(i / i_n) - 16 for the tristimulus values X, Y, Z under the illuminant and observer and f the
		/// CIELAB function. These are CIELAB's terms: Vy = L*, Vx = L* + 116 a* / 500, Vz = L* - 116 b* / 200.
		/// </summary>
		public static double CalculateToneValueBySctv(ISpectralData paper, ISpectralData solid, ISpectralData tint,
			StandardIlluminant illuminant, StandardObserver observer)
		{
			var formula = new Soldabex.Color.Formula(illuminant, observer);
			var p = GetSctvValues(formula.CalculateLab(paper));
			var s = GetSctvValues(formula.CalculateLab(solid));
			var t = GetSctvValues(formula.CalculateLab(tint));
			return 100 * GetDistance(t, p) / GetDistance(s, p);
		}

		private static double[] GetSctvValues(CIELAB lab)
		{
			return new[] { lab.L + 116 * lab.a / 500, lab.L, lab.L - 116 * lab.b / 200 };
		}

		private static double GetDistance(double[] u, double[] v)
		{
			return Math.Sqrt(u.Zip(v, (x, y) => (x - y) * (x - y)).Sum());
		}

		/// <summary>
		/// Tone value increase: the measured tone value minus the film (nominal) value.
		/// </summary>
		public static double CalculateToneValueIncrease(int film, double measured)
		{
			return measured - film;
		}

		/// <summary>
		/// The film value the measured tone value grew from: the largest film value not above it (the smallest film
		/// value when it is below them all), or 100 (solid) when it is 100 or more.
		/// </summary>
		public static int MatchFilmToneValues(int[] films, double measured)
		{
			if (measured >= 100)
				return 100;
			return films.Where(x => x <= measured).DefaultIfEmpty(films.Min()).Max();
		}

		/// <summary>
		/// Print contrast: 100 (Ds - Dt) / Ds.
		/// </summary>
		public static double CalculateContrast(double solid, double tint)
		{
			return 100 * (solid - tint) / solid;
		}

		/// <summary>
		/// Preucil hue error from the C, M, Y densities: 100 (middle - lowest) / (highest - lowest).
		/// </summary>
		public static double CalculateHueError(double[] cmy)
		{
			var d = cmy.OrderBy(x => x).ToArray();
			return 100 * (d[1] - d[0]) / (d[2] - d[0]);
		}

		/// <summary>
		/// Preucil grayness from the C, M, Y densities: 100 lowest / highest.
		/// </summary>
		public static double CalculateGrayness(double[] cmy)
		{
			return 100 * cmy.Min() / cmy.Max();
		}

		/// <summary>
		/// Preucil trapping: 100 (Dop - D1) / D2, with densities relative to paper, all read through the filter of
		/// the second ink.
		/// </summary>
		public static double CalculateTrappingByPreucil(double paper, double first, double second, double overprint)
		{
			return 100 * ((overprint - paper) - (first - paper)) / (second - paper);
		}

		/// <summary>
		/// Brunner trapping: Preucil's ratio taken on absorptances 1 - 10^-D instead of densities,
		/// 100 (10^-D1 - 10^-Dop) / (1 - 10^-D2), with densities relative to paper.
		/// </summary>
		public static double CalculateTrappingByBrunner(double paper, double first, double second, double overprint)
		{
			return 100 * (Math.Pow(10, -(first - paper)) - Math.Pow(10, -(overprint - paper)))
				/ (1 - Math.Pow(10, -(second - paper)));
		}

		/// <summary>
		/// Ritz trapping: 100 (1 - 10^-(Dop - D1)) / (1 - 10^-D2), with D2 relative to paper.
		/// </summary>
		public static double CalculateTrappingByRitz(double paper, double first, double second, double overprint)
		{
			return 100 * (1 - Math.Pow(10, -(overprint - first))) / (1 - Math.Pow(10, -(second - paper)));
		}
	}
}
