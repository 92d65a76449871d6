/*
 * Parses speed strings of the form "number unit" into a nullable value plus a unit, and orders
 * speeds by converting each to km/h before comparing. Parsing never throws on bad text; it falls
 * back to a speed with no value. Comparison puts missing values first, then compares the converted
 * numbers.
 */
using System;
using System.Globalization;
using Lantedor.Synergis.Reporting.AutoVu.Enumerations;

namespace Lantedor.Synergis.Reporting.AutoVu.Items
{
    /// <summary>
    /// A class holding vehicle speed and unit information.
    /// </summary>
    public class VehicleSpeed : IComparable
    {
        /// <summary>
        /// Gets or sets the speed.
        /// </summary>
        /// <value>The speed.</value>
        public double? Speed { get; set; }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        /// <value>The unit.</value>
        public VehicleSpeedUnit Unit { get; set; }

        /// <summary>
        /// Parses the vehicle speed.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static VehicleSpeed ParseVehicleSpeed(string data)
        {
            // Splitting on a single space means "60 km/h" gives two parts, while "60  km/h" (two
            // spaces) gives three and falls through to the empty result.
            string[] split = data.Split(' ');
            double speed = 0;
            VehicleSpeedUnit unit = VehicleSpeedUnit.Unknown;

            // Invariant culture makes "60.5" parse the same on every machine. A unit that is
            // neither text below keeps the number with Unknown as its unit.
            if (split.Length == 2 && double.TryParse(split[0], NumberStyles.Float, CultureInfo.InvariantCulture, out speed))
            {
                if (split[1].Equals("km/h", StringComparison.InvariantCultureIgnoreCase))
                {
                    unit = VehicleSpeedUnit.Kmh;
                }

                if (split[1].Equals("mph", StringComparison.InvariantCultureIgnoreCase))
                {
                    unit = VehicleSpeedUnit.Mph;
                }

                return new VehicleSpeed { Speed = speed, Unit = unit };
            }

            // Input that could not be parsed yields a speed with no value, which CompareTo sorts
            // before every parsed speed.
            return new VehicleSpeed();
        }

        public int CompareTo(object obj)
        {
            // A null argument ranks below this instance, and so does a speed with no value.
            if (obj == null)
            {
                return 1;
            }

            if (!(obj is VehicleSpeed vSpeed))
            {
                throw new ArgumentException("obj must be of type " + GetType().Name);
            }

            if (!Speed.HasValue && !vSpeed.Speed.HasValue)
            {
                return 0;
            }

            if (!Speed.HasValue)
            {
                return -1;
            }

            if (!vSpeed.Speed.HasValue)
            {
                return 1;
            }

            // Convert both to kmh
            return AsKmh().Speed.GetValueOrDefault().CompareTo(vSpeed.AsKmh().Speed.GetValueOrDefault());
        }

        /// <summary>
        /// Converts this vehicle's speed to kmh
        /// </summary>
        /// <returns></returns>
        public VehicleSpeed AsKmh()
        {
            if (Speed == null)
            {
                return new VehicleSpeed() { Unit = VehicleSpeedUnit.Kmh };
            }
            switch (Unit)
            {
                case VehicleSpeedUnit.Kmh:
                    return this;
                case VehicleSpeedUnit.Mph:
                    // Each mile is 1.609344 km, so 50 mph becomes 80.4672 km/h.
                    return new VehicleSpeed() { Speed = this.Speed * 1.609344, Unit = VehicleSpeedUnit.Kmh };
            }
            // An Unknown unit is returned unchanged, so its raw number is compared as if it were
            // km/h.
            return this;
        }
    }
}
