/*
 * Converts oven temperatures between Celsius, Fahrenheit and gas mark. A static table, filled once
 * by the static constructor, lists for each source unit the target units it can reach. Convert
 * reads only the keys of each target map to decide which formulas to run; the numbers stored
 * beside those keys take no part in the arithmetic. The dictionary overload computes every listed
 * target and adds the source unit itself, and the three-argument overload picks one entry from
 * that result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelteDex.Shared
{
    public class TemperatureConverter
    {
        /// <summary>
        /// Entry for one unit: a display name, an abbreviation, its own unit type, and a map whose
        /// keys are the units it converts to.
        /// </summary>
        public class TemperatureMeasurement
        {
            public String Name { get; set; }
            public string Abbreviation { get; set; }
            public Dictionary<TemperatureTypes, Double> EquivalentValues { get; set; }

            /// <summary>
            /// Abbreviation defaults to the name, and the three-argument constructor overrides it
            /// after chaining here. EquivalentValues starts empty, and the static table replaces it
            /// through an object initializer.
            /// </summary>
            public TemperatureMeasurement(String name, TemperatureTypes measureType)
            {
                Name = name;
                Abbreviation = name;
                UnitSystem = measureType;
                EquivalentValues = new Dictionary<TemperatureTypes, Double>();
            }

            public TemperatureMeasurement(String name, String abbreviation, TemperatureTypes measureType)
                : this(name, measureType)
            {
                this.Abbreviation = abbreviation;
            }

            /// <summary>
            /// For example, the Celcius entry with two targets prints "Celcius (Celcius), 2
            /// conversions possible".
            /// </summary>
            public override string ToString()
            {
                return String.Format("{0} ({1}), {2} conversions possible", Name ?? String.Empty, UnitSystem.ToString(), EquivalentValues.Count);
            }

            public TemperatureTypes UnitSystem { get; set; }
        }

        public enum TemperatureSystems
        {
            Fahrenheit,
            Celcius,
            GasMark,
            Auto
        }

        /// <summary>
        /// Keyed by source unit. Convert maps any unit missing from this table, such as Auto,
        /// straight to the input value.
        /// </summary>
        public static Dictionary<TemperatureTypes, TemperatureMeasurement> SupportedMeasurements;

        static TemperatureConverter()
        {
            // Three entries, each listing the other two units as targets, which is what makes
            // Convert compute both of them.
            SupportedMeasurements = new Dictionary<TemperatureTypes, TemperatureMeasurement> 
                {
                    
{TemperatureTypes.Celcius, new TemperatureMeasurement("Celcius", "º" + "C", TemperatureTypes.Celcius)
                    { EquivalentValues = new Dictionary<TemperatureTypes, Double>
                       {
                        { TemperatureTypes.Fahrenheit,   33.8 },
                        { TemperatureTypes.GasMark, 15.337783 }
                     }
                }},
                    
{TemperatureTypes.Fahrenheit, new TemperatureMeasurement("Fahrenheit", "º" + "F", TemperatureTypes.Fahrenheit)
                    { EquivalentValues = new Dictionary<TemperatureTypes, Double>
                       {
                        { TemperatureTypes.Celcius,      -17.222 },
                        { TemperatureTypes.GasMark, 15.337783 }
                     }
                }},
                {TemperatureTypes.GasMark, new TemperatureMeasurement("GasMark", "º" + "C", TemperatureTypes.GasMark)
                    { EquivalentValues = new Dictionary<TemperatureTypes, Double>
                       {
                        { TemperatureTypes.Fahrenheit, 275 },                      
                        { TemperatureTypes.Celcius, 137 }                       
                     }
                }}
            };
        }

        public static Dictionary<TemperatureTypes, Double> Convert(Double temperature, TemperatureTypes fromUnit)
        {
            // For an unknown source unit, every unit including Auto maps to the unchanged input,
            // so a later lookup by any of these keys succeeds.
            if(!SupportedMeasurements.ContainsKey(fromUnit))
                return new Dictionary<TemperatureTypes, double>() 
                    { { TemperatureTypes.Celcius, temperature }, 
                        { TemperatureTypes.Fahrenheit, temperature },
                        { TemperatureTypes.GasMark, temperature }, 
                        { TemperatureTypes.Auto, temperature } };
                      
            // The indexer cannot miss here, because the check above has already returned for
            // unknown units.
            TemperatureMeasurement measurement = SupportedMeasurements[fromUnit];
            Dictionary<TemperatureTypes, Double> converted = new Dictionary<TemperatureTypes, double>();

            // Walks the source unit's targets. The number stored in each pair is never read; only
            // the key selects a formula.
            foreach (KeyValuePair<TemperatureTypes, Double> conversion in measurement.EquivalentValues)
            {
                Double result = 0;

                switch (fromUnit)
                {
                    case TemperatureTypes.GasMark:
                        switch (conversion.Key) 
                        {
                            case TemperatureTypes.GasMark:
                                result = temperature;
                                break;
                            case TemperatureTypes.Fahrenheit:
                                // Gas mark to Fahrenheit is linear: 275 °F at mark 1 plus 25 °F
                                // per mark. Mark 4 gives 275 + 100 - 25 = 350.
                                result = 275 + (temperature * 25) - 25;
                                break;
                            case TemperatureTypes.Celcius:
                            default:
                                // Celsius is derived from that same Fahrenheit value, so mark 4
                                // gives (350 - 32) / 1.8 ≈ 176.7. Any other key also lands here.
                                result = ((275 + (temperature * 25) - 25) - 32) / 1.8;
                                break;
                        }
                        break;
                    case TemperatureTypes.Fahrenheit:

                        switch (conversion.Key)
                        {
                            case TemperatureTypes.GasMark:
                                // This reverses the linear rule from 275 °F upward, without
                                // rounding: 350 gives 4 and 290 gives 1.6. Below that come bands:
                                // 260 gives 0.5, 220 gives 0.25 and 150 gives 0. Exactly 200 fits
                                // no band and reaches the final else, so it gives 1, as does NaN.
                                if ((temperature >= 275))
                                    result = ((temperature - 275) / 25) + 1;
                                else if (temperature < 275 && temperature >= 250)
                                    result = 0.5;
                                else if (temperature < 250 && temperature > 200)
                                    result = 0.25;
                                else if (temperature < 200)
                                    result = 0;
                                else
                                    result = 1;    // Range not known, fallback to gas mark 1.
                                break;
                            case TemperatureTypes.Fahrenheit:
                                result = temperature;
                                break;
                            case TemperatureTypes.Celcius:
                            default:
                                // Computes (F - 32) / 9 * 5, so 212 gives 100.
                                result = ((temperature - 32) / 9) * 5;
                                break;

                        }
                        break;

                    
                    case TemperatureTypes.Celcius:
                        switch (conversion.Key)
                        {
                            case TemperatureTypes.GasMark:
                                // Celsius converts to Fahrenheit first and then uses the same
                                // bands as above: 180 °C gives 356 °F, which is mark (356 - 275) /
                                // 25 + 1 = 4.24.
                                Double far = (temperature * 1.8) + 32;

                                if((far >= 275))
                                    result = ((far - 275) / 25) + 1;
                                else if (far < 275 && far >= 250)
                                    result = 0.5;
                                else if (far < 250 && far > 200)
                                    result = 0.25;
                                else if (far < 200)
                                    result = 0;
                                else
                                    result = 1;    // Range not known, fallback to gas mark 1.
                                break;
                            case TemperatureTypes.Fahrenheit:
                                // 100 gives 212.
                                result = (temperature * 1.8) + 32;
                                break;
                            case TemperatureTypes.Celcius:
                            default:
                                result = temperature;
                                break;                          
                }
                        break;
                }
                // Each target key gets exactly one computed value.
                converted[conversion.Key] = result;
            }
            // Add original value
            if (!converted.ContainsKey(measurement.UnitSystem))
                converted[measurement.UnitSystem] = temperature;

            // No table entry lists its own unit, so for a known source the result always holds
            // three keys: the input under its own unit and two converted values, with no Auto key.
            return converted;
        }

        /// <summary>
        /// Builds the full map and picks one unit from it. For a known source, asking for Auto
        /// finds no key and the indexer throws KeyNotFoundException; for an unknown source, every
        /// unit including Auto returns the input.
        /// </summary>
        public static Double Convert(Double temperature, TemperatureTypes fromUnit, TemperatureTypes toUnit)
        {
            Dictionary<TemperatureTypes, Double> converted = Convert(temperature, fromUnit);
            Double result = converted[toUnit];

            return result;
        }
    }
}
