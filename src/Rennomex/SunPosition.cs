/*
 * Computes the sun's azimuth and altitude, both in radians, from a time converted to UTC and a
 * latitude and longitude in degrees. A day count yields sidereal time and the sun's ecliptic
 * longitude, which become right ascension and declination and then horizontal coordinates through
 * the hour angle, while CorrectAngle keeps intermediate angles within 0..2π.
 */
using System;

namespace Rennomex
{

	public static class SunPosition
	{
		private const double Deg2Rad = Math.PI / 180.0;
		private const double Rad2Deg = 180.0 / Math.PI;

		public static void CalculateSunPosition(DateTime dateTime, double latitude, double longitude, out double outAzimuth, out double outAltitude)
		{			
			// Every time-of-day term below assumes UTC, and ToUniversalTime treats an Unspecified
			// DateTime as local time.
			dateTime = dateTime.ToUniversalTime();
			
			// Number of days from J2000.0.
			double julianDate = 367 * dateTime.Year -
				(int)((7.0 / 4.0) * (dateTime.Year + (int)((dateTime.Month + 9.0) / 12.0))) +
				(int)((275.0 * dateTime.Month) / 9.0) +
				dateTime.Day - 730531.5;

			// The day count still holds only the date at midnight, so this sidereal time is taken
			// at 0h UT and the time of day is added next.
			double julianCenturies = julianDate / 36525.0;

			// Sidereal Time
			double siderealTimeHours = 6.6974 + 2400.0513 * julianCenturies;

			double siderealTimeUT = siderealTimeHours + (366.2422 / 365.2422) * dateTime.TimeOfDay.TotalHours;

			// Hours times 15 gives degrees, and longitude is added directly, so east counts as
			// positive.
			double siderealTime = siderealTimeUT * 15 + longitude;

			// Refine to number of days (fractional) to specific time.
			julianDate += dateTime.TimeOfDay.TotalHours / 24.0;
			// This is recomputed after adding the fractional day, so the solar coordinates use the
			// exact instant and not midnight.
			julianCenturies = julianDate / 36525.0;

			// Solar Coordinates
			double meanLongitude = CorrectAngle(Deg2Rad * (280.466 + 36000.77 * julianCenturies));

			double meanAnomaly = CorrectAngle(Deg2Rad * (357.529 + 35999.05 * julianCenturies));

			double equationOfCenter = Deg2Rad * ((1.915 - 0.005 * julianCenturies) * Math.Sin(meanAnomaly) + 0.02 * Math.Sin(2 * meanAnomaly));

			double elipticalLongitude = CorrectAngle(meanLongitude + equationOfCenter);

			double obliquity = (23.439 - 0.013 * julianCenturies) * Deg2Rad;

			// Right Ascension
			double rightAscension = Math.Atan2(Math.Cos(obliquity) * Math.Sin(elipticalLongitude), Math.Cos(elipticalLongitude));

			double declination = Math.Asin(Math.Sin(elipticalLongitude) * Math.Sin(obliquity));

			// Horizontal Coordinates
			double hourAngle = CorrectAngle(siderealTime * Deg2Rad) - rightAscension;

			// CorrectAngle gives 0..2π and Atan2 gives -π..π, so the difference spans -π..3π, and
			// this step brings it into -π..π.
			if (hourAngle > Math.PI)
				hourAngle -= 2 * Math.PI;

			double altitude = Math.Asin(Math.Sin(latitude * Deg2Rad) * Math.Sin(declination) + Math.Cos(latitude * Deg2Rad) * Math.Cos(declination) * Math.Cos(hourAngle));

			// Nominator and denominator for calculating Azimuth
			// angle. Needed to test which quadrant the angle is in.
			double aziNom = -Math.Sin(hourAngle);
			double aziDenom = Math.Tan(declination) * Math.Cos(latitude * Deg2Rad) - Math.Sin(latitude * Deg2Rad) * Math.Cos(hourAngle);

			// Atan alone returns only -π/2..π/2, and the checks below put the result in 0..2π; for
			// example, aziNom 1 and aziDenom -1 give -π/4, plus π, which is 3π/4.
			double azimuth = Math.Atan(aziNom / aziDenom);
		    
			if (aziDenom < 0) // In 2nd or 3rd quadrant
				azimuth += Math.PI;
			else if (aziNom < 0) // In 4th quadrant
				azimuth += 2 * Math.PI;

		    
			outAltitude = altitude;
		    outAzimuth = azimuth;
		}

		/// <summary>
		/// Wraps a radian angle into 0..2π; for example, -π/2 becomes 2π - π/2 = 3π/2, and 5π
		/// becomes π.
		/// </summary>
		private static double CorrectAngle(double angleInRadians)
		{
			if (angleInRadians < 0)
				return 2 * Math.PI - (Math.Abs(angleInRadians) % (2 * Math.PI));
			else if (angleInRadians > 2 * Math.PI)
				return angleInRadians % (2 * Math.PI);
			else
				return angleInRadians;
		}
	}
}
