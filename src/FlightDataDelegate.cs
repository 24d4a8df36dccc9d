/*
 * Callback that hands over a whole list of FlightData entries in one call.
 */
using System.Collections.Generic;

public delegate void FlightDataDelegate(List<FlightData> flights);
